namespace BrivoFen.Core;

/// <summary>Règles des identifiants reçus de la page avant de les ranger.</summary>
public static class CredentialRules
{
    /// <summary>Longueur maximale d'un mot de passe accepté.</summary>
    private const int MaxPassword = 256;

    /// <summary>Vrai pour un mot de passe non vide, borné et sans caractère de contrôle.</summary>
    public static bool IsPasswordUsable(string? password)
        => !string.IsNullOrWhiteSpace(password)
            && password.Length <= MaxPassword
            && !password.Any(char.IsControl);
}
