using System.Text;

namespace BrivoFen.Core;

/// <summary>
/// Messages envoyés par le JavaScript de la page web à l'application hôte.
/// La page est un contenu tiers : ces messages sont TOUJOURS explicites, minces,
/// et validés. Jamais d'accès brut au navigateur.
/// </summary>
public abstract record HostMessage;

/// <summary>La page est chargée et parle la version donnée du protocole.</summary>
public sealed record ReadyMessage(int Version) : HostMessage;

/// <summary>Nombre de messages non lus d'un compte (vide : compte unique).</summary>
public sealed record UnreadMessage(string Account, int Count) : HostMessage;

/// <summary>Arrivée de messages : non lus, nouveaux et jusqu'à trois aperçus.</summary>
public sealed record NewMailMessage(string Account, int Count, int Fresh, IReadOnlyList<MailItem> Items) : HostMessage;

/// <summary>Aperçu nettoyé d'un message arrivé.</summary>
public sealed record MailItem(string Id, string From, string Subject);

/// <summary>La session du webmail est fermée.</summary>
public sealed record SignedOutMessage : HostMessage;

/// <summary>La page demande une connexion.</summary>
public sealed record LoginRequiredMessage : HostMessage;

/// <summary>L'utilisateur s'est déconnecté.</summary>
public sealed record LoggedOutMessage : HostMessage;

/// <summary>La page de connexion est ouverte.</summary>
public sealed record LoginOpenMessage : HostMessage;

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
