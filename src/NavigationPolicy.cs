namespace BrivoFen.Core;

/// <summary>
/// Seules les pages du webmail EldeVo sont autorisées dans le coin.
/// Tout domaine inconnu ouvre le navigateur système — jamais dans le coin.
/// </summary>
public sealed class NavigationPolicy
{
    public const string ProductionHost = "webmail.courriel.example";
    public const string ProductionUrl = "https://webmail.courriel.example/real";
    private readonly string _host;
    private readonly int _port;
    private readonly string _scheme;

    public NavigationPolicy(string startUrl, bool allowLocal = false)
    {
        var u = new Uri(startUrl);
        var ok = (u.Scheme == Uri.UriSchemeHttps && u.Host.Equals(ProductionHost, StringComparison.OrdinalIgnoreCase))
              || (allowLocal && u.Scheme == Uri.UriSchemeHttp && (u.Host == "localhost" || u.Host == "127.0.0.1"));
        if (!ok)
            throw new ArgumentException("Adresse de départ non autorisée : " + startUrl);
        // IsInApp compares against these values, so a different scheme or port on the same host
        // counts as outside.
        _host = u.Host.ToLowerInvariant();
        _port = u.Port;
        _scheme = u.Scheme;
        StartUrl = u.AbsoluteUri;
    }

    public string StartUrl { get; }

    /// <summary>Page d'inscription du webmail, directement adjacente à /real.</summary>
    public string SignupUrl => new Uri(new Uri(StartUrl), "/inscription/").AbsoluteUri;

    public bool IsInApp(string? url)
    {
        if (string.IsNullOrWhiteSpace(url)) return false;
        // about:blank stays in the view, but IsTrustedSource still refuses it as a message source.
        if (url.Equals("about:blank", StringComparison.OrdinalIgnoreCase)) return true;
        if (!Uri.TryCreate(url, UriKind.Absolute, out var u)) return false;
        return u.Scheme == _scheme
            && u.Host.Equals(_host, StringComparison.OrdinalIgnoreCase)
            && u.Port == _port
            && string.IsNullOrEmpty(u.UserInfo);
    }

    /// <summary>
    /// Adresse sûre d'un lien à ouvrir dans le navigateur système (http ou https,
    /// sans identifiants dans l'adresse), ou null si elle n'est pas ouvrable telle quelle.
    /// </summary>
    public static string? ExternalTarget(string? url)
    {
        // Blank URLs or URLs over 8192 chars never open anything.
        if (string.IsNullOrWhiteSpace(url) || url.Length > 8192) return null;
        if (!Uri.TryCreate(url, UriKind.Absolute, out var u)) return null;
        if (u.Scheme != Uri.UriSchemeHttp && u.Scheme != Uri.UriSchemeHttps) return null;
        if (!string.IsNullOrEmpty(u.UserInfo)) return null;
        return u.AbsoluteUri;
    }

    /// <summary>Vraie pour la page d'inscription du webmail (/inscription et ce
    /// qui se trouve en dessous).</summary>
    public bool IsSignupPage(string? url)
    {
        if (!IsInApp(url) || !Uri.TryCreate(url, UriKind.Absolute, out var u)) return false;
        var p = u.AbsolutePath;
        // "/inscriptionX" does not match. Only the exact path or paths beneath it count.
        return p.Equals("/inscription", StringComparison.OrdinalIgnoreCase)
            || p.StartsWith("/inscription/", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Vraie pour une source de message admissible : une page de
    /// l'application, jamais un document <c>about:blank</c>.</summary>
    public bool IsTrustedSource(string? source)
        => IsInApp(source) && !string.Equals(source, "about:blank", StringComparison.OrdinalIgnoreCase);
}
