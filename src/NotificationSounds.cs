namespace BrivoFen.Core;

/// <summary>Ce que l'utilisateur choisit comme son de notification : le silence,
/// le son système, un son d'application ou un fichier sont tous possibles.</summary>
public static class NotificationSounds
{
    /// <summary>Sons livrés avec l'application.</summary>
    public static readonly IReadOnlyList<(string Key, string Label)> Builtin =
        new[]
        {
            ("plume", "Plume"),
            ("pop", "Pop"),
            ("bulle", "Bulle"),
            ("oiseau", "Oiseau"),
        };

    /// <summary>Son proposé par défaut.</summary>
    public const string Default = "plume";
    /// <summary>Son système du bureau Windows.</summary>
    public const string Windows = "windows";
    /// <summary>Aucun son.</summary>
    public const string None = "aucun";
    /// <summary>Son choisi par l'utilisateur dans un fichier. La clé stockée est
    /// « fichier » et le chemin voyage à part.</summary>
    public const string File = "fichier";

    /// <summary>Extensions de fichier acceptées pour un son personnalisé
    /// (points, casse ignorée).</summary>
    public static readonly string[] FileExtensions = [".wav", ".mp3", ".wma"];

    /// <summary>
    /// Ordinal, case-sensitive match, so "Pop" or null is not built-in.
    /// </summary>
    public static bool IsBuiltin(string? key) => Builtin.Any(b => b.Key == key);

    /// <summary>Un chemin mémorisé n'est joué que s'il a l'allure d'un son sûr :
    /// extension courante, non vide, chemin absolu.</summary>
    public static bool IsPlayableFile(string? path)
    {
        // Null, blank, over 260 chars or containing NUL are refused before any Path call.
        if (string.IsNullOrWhiteSpace(path) || path.Length > 260 || path.IndexOf('\0') >= 0)
            return false;
        try
        {
            // "C:\sons\a.WAV" passes; a relative path or ".ogg" does not.
            return System.IO.Path.IsPathRooted(path)
                && FileExtensions.Contains(System.IO.Path.GetExtension(path), StringComparer.OrdinalIgnoreCase);
        }
        catch (ArgumentException)
        {
            return false;
        }
    }

    /// <summary>Nettoie un son venu des réglages : inconnu → défaut ; un fichier
    /// sans chemin lisible → défaut ; « fichier » n'est gardé que s'il est
    /// accompagné d'un chemin sûr.</summary>
    public static (string Sound, string? File) Normalize(string? sound, string? file)
    {
        // The system sound and silence discard any stored file path.
        if (sound == Windows || sound == None)
            return (sound!, null);
        if (sound == File)
            return IsPlayableFile(file) ? (File, file) : (Default, null);
        // Unknown keys, null and wrong-case keys all become "plume".
        return IsBuiltin(sound) ? (sound!, null) : (Default, null);
    }
}

/// <summary>États du bureau (Windows) comparés au son.</summary>
public static class UserNotificationState
{
    public const int NotPresent = 1;
    public const int Busy = 2;
    public const int RunningD3dFullScreen = 3;
    public const int PresentationMode = 4;
    /// <summary>L'état où l'utilisateur accepte les notifications.</summary>
    public const int AcceptsNotifications = 5;
    public const int QuietTime = 6;
    public const int App = 7;

    /// <summary>Vrai quand l'utilisateur accepte les notifications, ou quand l'état
    /// n'est pas connu (0) ; dans les autres états il ne doit rien se passer.</summary>
    public static bool AllowsSound(int state) => state == 0 || state == AcceptsNotifications;

    /// <summary>
    /// Any unlisted value, including 0, is described as "inconnu".
    /// </summary>
    public static string Describe(int state) => state switch
    {
        NotPresent => "absent",
        Busy => "occupé",
        RunningD3dFullScreen => "jeu ou plein écran",
        PresentationMode => "présentation",
        AcceptsNotifications => "accepte les notifications",
        QuietTime => "ne pas déranger",
        App => "application plein écran",
        _ => "inconnu",
    };
}
