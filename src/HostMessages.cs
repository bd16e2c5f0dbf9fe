using System.Text;
using System.Text.Json;

namespace BrivoFen.Core;

/// <summary>
/// Messages envoyés par le JavaScript de la page web à l'application hôte.
/// La page est un contenu tiers : ces messages sont TOUJOURS explicites, minces,
/// et validés. Jamais d'accès brut au navigateur.
/// </summary>
/// <summary>Action publique sur /inscription/ (chaque clic renvoie un message).</summary>
public sealed record SignupOpenMessage : HostMessage;

/// <summary>Inscription réussie : identifiants rangés dans le coffre-fort.</summary>
public sealed record AccountCreatedMessage(string Email, string Password) : HostMessage
{
    /// <summary>
    /// Replaces the generated record printing, so ToString and logging show the email but never the
    /// password.
    /// </summary>
    protected override bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Email = ").Append(Email).Append(", Password = ***");
        return true;
    }
}

/// <summary>Retour explicite vers la connexion sans envoyer de formulaire.</summary>
public sealed record SignupDoneMessage : HostMessage;

/// <summary>Quels messages sont admissibles selon la page d'origine.</summary>
public static class HostMessagePolicy
{
    /// <summary>
    /// Account-created and signup-done messages are accepted only from the signup page, and every
    /// other message type only from pages that are not the signup page.
    /// </summary>
    public static bool Accepts(HostMessage message, bool fromSignupPage)
        => (message is AccountCreatedMessage or SignupDoneMessage) == fromSignupPage;
}
