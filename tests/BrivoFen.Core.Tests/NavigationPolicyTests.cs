namespace BrivoFen.Core.Tests;

public class NavigationPolicyTests
{
    private readonly NavigationPolicy _policy = new(NavigationPolicy.ProductionUrl);

    [Theory]
    [InlineData("https://webmail.courriel.example/real", false)]
    [InlineData("http://localhost:5000/real", true)]
    [InlineData("http://127.0.0.1/", true)]
    public void Constructor_AcceptsProductionAndLocalWhenAllowed(string url, bool allowLocal)
        => Assert.Equal(new Uri(url).AbsoluteUri, new NavigationPolicy(url, allowLocal).StartUrl);

    [Theory]
    [InlineData("http://webmail.courriel.example/real", true)]
    [InlineData("https://autre.example/real", true)]
    [InlineData("http://localhost:5000/real", false)]
    public void Constructor_RefusesOtherStartUrls(string url, bool allowLocal)
        => Assert.Throws<ArgumentException>(() => new NavigationPolicy(url, allowLocal));

    [Theory]
    [InlineData("https://webmail.courriel.example/boite/12", true)]
    [InlineData("about:blank", true)]
    [InlineData("http://webmail.courriel.example/real", false)]
    [InlineData("https://webmail.courriel.example:8443/real", false)]
    [InlineData("https://ana@webmail.courriel.example/real", false)]
    [InlineData("https://autre.example/real", false)]
    [InlineData(null, false)]
    public void IsInApp_KeepsSameSchemeHostAndPort(string? url, bool expected)
        => Assert.Equal(expected, _policy.IsInApp(url));

    [Fact]
    public void SignupUrl_IsBesideStartPage()
        => Assert.Equal("https://webmail.courriel.example/inscription/", _policy.SignupUrl);

    [Theory]
    [InlineData("https://webmail.courriel.example/inscription", true)]
    [InlineData("https://webmail.courriel.example/Inscription/etape2", true)]
    [InlineData("https://webmail.courriel.example/inscriptionX", false)]
    [InlineData("https://autre.example/inscription/", false)]
    public void IsSignupPage_MatchesPathAndBelow(string url, bool expected)
        => Assert.Equal(expected, _policy.IsSignupPage(url));

    [Theory]
    [InlineData("https://webmail.courriel.example/real", true)]
    [InlineData("about:blank", false)]
    public void IsTrustedSource_RefusesAboutBlank(string url, bool expected)
        => Assert.Equal(expected, _policy.IsTrustedSource(url));

    [Theory]
    [InlineData("http://autre.example/page", "http://autre.example/page")]
    [InlineData("https://autre.example", "https://autre.example/")]
    [InlineData("mailto:ana@courriel.example", null)]
    [InlineData("javascript:alert(1)", null)]
    [InlineData("https://ana:secret@autre.example/", null)]
    public void ExternalTarget_OpensOnlyPlainWebLinks(string url, string? expected)
        => Assert.Equal(expected, NavigationPolicy.ExternalTarget(url));
}
