namespace BrivoFen.Core.Tests;

public class NotificationTests
{
    [Fact]
    public void HostFlow_TrustedNewMailGivesToastAndBadge()
    {
        var policy = new NavigationPolicy(NavigationPolicy.ProductionUrl);
        const string source = "https://webmail.courriel.example/real";
        var message = HostMessageParser.Parse("""
            {"type":"new-mail","account":"ana@courriel.example","count":3,"fresh":1,
             "items":[{"id":"m42","from":"Bob","subject":"Réunion"}]}
            """);
        Assert.True(policy.IsTrustedSource(source));
        Assert.True(HostMessagePolicy.Accepts(message!, policy.IsSignupPage(source)));
        var m = Assert.IsType<NewMailMessage>(message);
        Assert.Equal(new Toast("Bob", "Réunion", "m42"), NotificationPlanner.Plan(m));
        Assert.Equal("3", Badge.Text(m.Count));
    }

    private static NewMailMessage Mail(int fresh, params MailItem[] items) => new("", fresh, fresh, items);

    [Theory]
    [InlineData(5, "Ana — Salut\nBob — Re\net 3 autres")]
    [InlineData(3, "Ana — Salut\nBob — Re\net 1 autre")]
    public void Plan_SeveralMessages_ListsLinesAndRest(int fresh, string body)
        => Assert.Equal(new Toast($"{fresh} nouveaux messages", body, null),
            NotificationPlanner.Plan(Mail(fresh, new MailItem("a1", "Ana", "Salut"), new MailItem("b2", "Bob", "Re"))));

    [Fact]
    public void Plan_CutsLongTextAndFillsEmptyFields()
    {
        var single = NotificationPlanner.Plan(Mail(1, new MailItem("a1", new string('x', 100), " ")))!;
        Assert.Equal(new string('x', 59) + "…", single.Title);
        Assert.Equal("(Sans objet)", single.Body);
        Assert.Equal(new Toast("Nouveau message", "Message", "a1"), NotificationPlanner.Plan(Mail(1, new MailItem("a1", "", "Message"))));
        Assert.Equal("Expéditeur inconnu — (Sans objet)\nAna — Salut",
            NotificationPlanner.Plan(Mail(2, new MailItem("a1", "", ""), new MailItem("a2", "Ana", "Salut")))!.Body);
    }

    [Theory]
    [InlineData(0, "", "BrivoFen")]
    [InlineData(1, "1", "BrivoFen — 1 message non lu")]
    [InlineData(99, "99", "BrivoFen — 99 messages non lus")]
    [InlineData(100, "99+", "BrivoFen — 100 messages non lus")]
    [InlineData(200_000, "99+", "BrivoFen — 99999 messages non lus")]
    public void Badge_ShowsCountAndTooltip(int count, string text, string tooltip)
        => Assert.Equal((text, tooltip), (Badge.Text(count), Badge.Tooltip(count)));

    private static readonly string Wav = Path.Combine(Path.GetTempPath(), "sons", "a.WAV");

    public static TheoryData<string?, string?, string, string?> Sounds => new()
    {
        { "windows", Wav, "windows", null },
        { "fichier", Wav, "fichier", Wav },
        { "fichier", "a.wav", "plume", null },
        { "bulle", Wav, "bulle", null },
        { "Pop", null, "plume", null },
    };

    [Theory]
    [MemberData(nameof(Sounds))]
    public void Normalize_KeepsKnownSoundsAndSafeFiles(string? sound, string? file, string expectedSound, string? expectedFile)
        => Assert.Equal((expectedSound, expectedFile), NotificationSounds.Normalize(sound, file));

    public static TheoryData<string, bool> Files => new()
    {
        { Wav, true },
        { Path.Combine("sons", "a.wav"), false },
        { Path.ChangeExtension(Wav, ".ogg"), false },
        { Wav.Replace("a.WAV", "a\0.wav"), false },
        { Path.Combine(Path.GetTempPath(), new string('a', 260) + ".wav"), false },
    };

    [Theory]
    [MemberData(nameof(Files))]
    public void IsPlayableFile_NeedsRootedShortSoundPath(string path, bool expected)
        => Assert.Equal(expected, NotificationSounds.IsPlayableFile(path));

    [Theory]
    [InlineData(0, true, "inconnu")]
    [InlineData(5, true, "accepte les notifications")]
    [InlineData(6, false, "ne pas déranger")]
    [InlineData(42, false, "inconnu")]
    public void UserState_AllowsSoundAndDescribes(int state, bool allows, string description)
        => Assert.Equal((allows, description),
            (UserNotificationState.AllowsSound(state), UserNotificationState.Describe(state)));
}
