/*
 * Turns a JSON string from the page into one typed HostMessage record, or into null when the input
 * is malformed or unsupported. Parse checks the size, reads the "type" string and dispatches on
 * it. Str and Int read properties loosely: a missing field or one of the wrong kind gives null or
 * a fallback. Account validates the optional account, and Clean filters preview text before it
 * reaches notifications. Out-of-range numbers are clamped instead of rejected, but an invalid
 * account, email or password rejects the whole message.
 */
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace BrivoFen.Core;

public static class HostMessageParser
{
    // Alignés sur la page : maximum de 3 éléments et des longueurs bornées déjà
    // à l'entrée du coin — la WebView est un contenu tiers potentiellement
    // compromis, et rien ne doit atteindre les notifications
    // sans avoir été nettoyé ici.
    public const int MaxCount = 99_999;
    public const int MaxFresh = 50;
    public const int MaxItems = 3;
    public const int MaxFrom = 120;
    public const int MaxSubject = 200;
    public const int MaxJsonLength = 16 * 1024;

    private static readonly Regex IdRe = new("^[A-Za-z0-9_-]{1,255}$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    private static readonly Regex AccountRe = new("^[a-z0-9][a-z0-9._%+\\-]{0,63}@courriel\\.example$", RegexOptions.Compiled | RegexOptions.CultureInvariant);

    /// <summary>Renvoie le message ou null s'il est malformé/non supporté (la page est non fiable).</summary>
    public static HostMessage? Parse(string json)
    {
        // A blank string or one over 16 KiB returns null before any JSON parsing is attempted.
        if (string.IsNullOrWhiteSpace(json) || json.Length > MaxJsonLength)
            return null;
        try
        {
            // Values are read from the document inside this block, before the using declaration
            // disposes it.
            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement;
            if (root.ValueKind != JsonValueKind.Object) return null;
            if (!root.TryGetProperty("type", out var typeEl) || typeEl.ValueKind != JsonValueKind.String) return null;
            switch (typeEl.GetString())
            {
                case "ready":
                    // A missing or non-numeric version gives 0, and a value above 1000 becomes
                    // 1000.
                    return new ReadyMessage(Int(root, "version", 0, 0, 1000));
                case "unread":
                {
                    var acc = Account(root);
                    // An empty account (the single-account case) is accepted here, but new-mail
                    // below rejects it.
                    if (acc == null) return null;
                    return new UnreadMessage(acc, Int(root, "count", 0, 0, MaxCount));
                }
                case "new-mail":
                {
                    var acc = Account(root);
                    if (acc is null or "") return null;
                    var items = new List<MailItem>();
                    if (root.TryGetProperty("items", out var arr) && arr.ValueKind == JsonValueKind.Array)
                    {
                        foreach (var it in arr.EnumerateArray())
                        {
                            // The limit counts only accepted items, so skipped entries do not use
                            // up any of the three slots.
                            if (items.Count >= MaxItems) break;
                            if (it.ValueKind != JsonValueKind.Object) continue;
                            var id = Str(it, "id");
                            // An entry whose id is not 1–255 letters, digits, underscores or
                            // hyphens is skipped silently.
                            if (id == null || !IdRe.IsMatch(id)) continue;
                            items.Add(new MailItem(id, Clean(Str(it, "from"), MaxFrom), Clean(Str(it, "subject"), MaxSubject)));
                        }
                    }
                    // fresh defaults to the number of items, is clamped to 0..50 and is never
                    // below that number. For example, two items with "fresh": 1 give 2, and no
                    // items with no fresh field give 0, so the message is dropped.
                    var fresh = Math.Max(items.Count, Int(root, "fresh", items.Count, 0, MaxFresh));
                    if (fresh == 0) return null;
                    return new NewMailMessage(acc, Int(root, "count", 0, 0, MaxCount), fresh, items);
                }
                case "signed-out":
                    return new SignedOutMessage();
                case "login-required":
                    return new LoginRequiredMessage();
                case "logged-out":
                    return new LoggedOutMessage();
                case "login-open":
                    return new LoginOpenMessage();
                case "signup-open":
                    return new SignupOpenMessage();
                case "signup-done":
                    return new SignupDoneMessage();
                case "account-created":
                {
                    // La page envoie les identifiants d'un compte qu'elle a elle-même
                    // créé : ils viennent du serveur, bornés avant réception. Toute
                    // valeur inattendue ne range rien.
                    var email = Str(root, "email") ?? "";
                    var password = Str(root, "password");
                    // Both checks must pass. A missing email becomes "", which fails the pattern.
                    if (!AccountRe.IsMatch(email) ||
                        !CredentialRules.IsPasswordUsable(password))
                        return null;
                    return new AccountCreatedMessage(email, password!);
                }
                default:
                    return null;
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>Compte optionnel de la page : chaîne vide (compte unique) ou une
    /// adresse @courriel.example. Toute autre valeur rend le message invalide.</summary>
    private static string? Account(JsonElement root)
    {
        var account = Str(root, "account") ?? "";
        // For example, a missing account gives "" and is kept, while an address at another domain
        // gives null.
        return account.Length == 0 || AccountRe.IsMatch(account) ? account : null;
    }

    private static string? Str(JsonElement o, string name)
        => o.TryGetProperty(name, out var p) && p.ValueKind == JsonValueKind.String ? p.GetString() : null;

    /// <summary>
    /// TryGetInt64 fails for fractional or too-large numbers such as 1.5 or 1e30, which then fall
    /// back. A value such as -5 is clamped to min. The cast cannot overflow after clamping to int
    /// bounds.
    /// </summary>
    private static int Int(JsonElement o, string name, int fallback, int min, int max)
        => o.TryGetProperty(name, out var p) && p.ValueKind == JsonValueKind.Number && p.TryGetInt64(out var n)
            ? (int)Math.Clamp(n, min, max) : fallback;

    /// <summary>Nettoyage : uniquement des caractères d'information visible.</summary>
    public static string Clean(string? s, int max)
    {
        if (string.IsNullOrEmpty(s)) return "";
        var sb = new StringBuilder(Math.Min(s.Length, max + 8));
        // Starting as true drops leading whitespace instead of emitting a space.
        var lastSpace = true;
        foreach (var rune in s.EnumerateRunes())
        {
            var cat = Rune.GetUnicodeCategory(rune);
            // Runs of whitespace, separators and control characters collapse to one space. For
            // example, "a\r\n\tb" becomes "a b".
            if (Rune.IsWhiteSpace(rune) || cat == UnicodeCategory.LineSeparator || cat == UnicodeCategory.ParagraphSeparator || cat == UnicodeCategory.Control)
            {
                if (!lastSpace) sb.Append(' ');
                lastSpace = true;
                continue;
            }
            // Invisible format characters are dropped except U+200C and U+200D, which change how
            // neighbouring characters join.
            if (cat == UnicodeCategory.Format && rune.Value != 0x200C && rune.Value != 0x200D) continue;
            if (cat == UnicodeCategory.Surrogate || cat == UnicodeCategory.PrivateUse) continue;
            sb.Append(rune.ToString());
            lastSpace = false;
            // Length is checked after appending, in UTF-16 units, so a final two-unit rune can
            // leave max + 1.
            if (sb.Length >= max) break;
        }
        // Trim removes a space left behind by a collapse at the end of the text or just before a
        // truncation.
        return sb.ToString().Trim();
    }
}
