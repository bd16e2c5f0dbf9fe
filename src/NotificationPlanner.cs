namespace BrivoFen.Core;

/// <summary>Une notification Windows planifiée, avec l'identifiant éventuel du
/// message à ouvrir.</summary>
public sealed record Toast(string Title, string Body, string? OpenMessageId);

/// <summary>
/// Planification pure d'une notification à partir d'une arrivée. L'identifiant
/// du message à ouvrir n'est gardé que pour un message unique.
/// </summary>
public static class NotificationPlanner
{
    public const int MaxTitle = 60;   // une ligne claire
    public const int MaxBody = 250;

    /// <summary>null = rien à notifier.</summary>
    public static Toast? Plan(NewMailMessage m)
    {
        if (m.Fresh <= 0) return null;
        // Only one fresh message with exactly one item gives a sender/subject toast that can open
        // that message. All other cases carry no id.
        if (m.Fresh == 1 && m.Items.Count == 1)
        {
            var it = m.Items[0];
            var from = string.IsNullOrWhiteSpace(it.From) ? "Nouveau message" : it.From;
            var subject = string.IsNullOrWhiteSpace(it.Subject) ? "(Sans objet)" : it.Subject;
            return new Toast(Cut(from, MaxTitle), Cut(subject, MaxBody), it.Id);
        }
        var lines = m.Items.Select(i =>
            (string.IsNullOrWhiteSpace(i.From) ? "Expéditeur inconnu" : Cut(i.From, 40)) + " — " +
            (string.IsNullOrWhiteSpace(i.Subject) ? "(Sans objet)" : Cut(i.Subject, MaxTitle))).ToList();
        // Counts arrivals without details. For example, Fresh 5 with 3 items adds "et 2 autres".
        var rest = m.Fresh - m.Items.Count;
        if (rest > 0) lines.Add(rest == 1 ? "et 1 autre" : $"et {rest} autres");
        return new Toast($"{m.Fresh} nouveaux messages", Cut(string.Join("\n", lines), MaxBody), null);
    }

    private static string Cut(string s, int max)
        => s.Length > max ? s[..Math.Max(0, max - 1)].TrimEnd() + "…" : s;
}
