namespace BrivoFen.Core.Tests;

public class HostMessageTests
{
    private const string Ana = "ana@courriel.example";

    public static TheoryData<string, HostMessage> Messages => new()
    {
        { """{"type":"ready","version":3}""", new ReadyMessage(3) },
        { """{"type":"unread","account":"ana@courriel.example","count":4}""", new UnreadMessage(Ana, 4) },
        { """{"type":"unread"}""", new UnreadMessage("", 0) },
        { """{"type":"signed-out"}""", new SignedOutMessage() },
        { """{"type":"login-required"}""", new LoginRequiredMessage() },
        { """{"type":"logged-out"}""", new LoggedOutMessage() },
        { """{"type":"login-open"}""", new LoginOpenMessage() },
        { """{"type":"signup-open"}""", new SignupOpenMessage() },
        { """{"type":"signup-done"}""", new SignupDoneMessage() },
    };

    [Theory]
    [MemberData(nameof(Messages))]
    public void Parse_GivesEachMessageType(string json, HostMessage expected)
        => Assert.Equal(expected, HostMessageParser.Parse(json));

    [Fact]
    public void Parse_NewMail_SkipsBadItemsKeepsThreeAndCleans()
    {
        var m = Assert.IsType<NewMailMessage>(HostMessageParser.Parse("""
            {"type":"new-mail","account":"ana@courriel.example","count":7,"fresh":1,"items":[
              5,{"id":"bad id"},{"id":"a1","from":" Ana\n\tBé ","subject":"Sa\u200Blut"},{"id":"a2"},{"id":"a3"},{"id":"a4"}]}
            """));
        Assert.Equal((Ana, 7, 3), (m.Account, m.Count, m.Fresh));
        Assert.Equal(["a1", "a2", "a3"], m.Items.Select(i => i.Id));
        Assert.Equal(new MailItem("a1", "Ana Bé", "Salut"), m.Items[0]);
    }

    [Theory]
    [InlineData("""[{"id":"a1"}]""", "", 1)]
    [InlineData("[]", ""","fresh":80""", 50)]
    [InlineData("[]", ""","fresh":0""", null)]
    public void Parse_NewMail_BoundsFresh(string items, string fresh, int? expected)
    {
        var json = """{"type":"new-mail","account":"ana@courriel.example","items":""" + items + fresh + "}";
        Assert.Equal(expected, (HostMessageParser.Parse(json) as NewMailMessage)?.Fresh);
    }

    public static TheoryData<string> Rejected => new()
    {
        "{\"type\":",
        "[\"ready\"]",
        """{"type":"inconnu"}""",
        """{"type":"ready","pad":" """ + new string('x', HostMessageParser.MaxJsonLength) + "\"}",
        """{"type":"unread","account":"ana@ailleurs.example","count":1}""",
        """{"type":"new-mail","account":"","fresh":2}""",
    };

    [Theory]
    [MemberData(nameof(Rejected))]
    public void Parse_RejectsBadInput(string json) => Assert.Null(HostMessageParser.Parse(json));

    [Theory]
    [InlineData("  a \t\n b\u0001\u0002c  ", 50, "a b c")]
    [InlineData("a\u200Bb\u200Cc\u200Dd\u00ADe", 50, "ab\u200Cc\u200Dde")]
    [InlineData("abcdef", 3, "abc")]
    public void Clean_KeepsOnlyVisibleText(string input, int max, string expected)
        => Assert.Equal(expected, HostMessageParser.Clean(input, max));

    [Fact]
    public void Parse_AccountCreated_HidesPassword()
    {
        var m = Assert.IsType<AccountCreatedMessage>(HostMessageParser.Parse(Created(Ana, "s3cret-Pass")));
        Assert.Equal((Ana, "s3cret-Pass"), (m.Email, m.Password));
        Assert.Contains(Ana, m.ToString());
        Assert.DoesNotContain("s3cret", m.ToString());
    }

    [Theory]
    [InlineData("mot de passe")]
    [InlineData("Été-à-Noël")]
    public void Parse_AccountCreated_AcceptsSpacesAndAccents(string password)
        => Assert.IsType<AccountCreatedMessage>(HostMessageParser.Parse(Created(Ana, password)));

    public static TheoryData<string> RefusedCredentials => new()
    {
        Created("ana@ailleurs.example", "s3cret-Pass"),
        """{"type":"account-created","email":"ana@courriel.example"}""",
        Created(Ana, ""),
        Created(Ana, "   "),
        Created(Ana, new string('p', 257)),
        Created(Ana, "abc\\u0007def"),
    };

    [Theory]
    [MemberData(nameof(RefusedCredentials))]
    public void Parse_AccountCreated_RefusesForeignEmailAndUnusablePassword(string json)
        => Assert.Null(HostMessageParser.Parse(json));

    private static string Created(string email, string password)
        => $$"""{"type":"account-created","email":"{{email}}","password":"{{password}}"}""";

    public static TheoryData<HostMessage, bool, bool> Admissions => new()
    {
        { new AccountCreatedMessage(Ana, "p"), true, true },
        { new AccountCreatedMessage(Ana, "p"), false, false },
        { new SignupDoneMessage(), false, false },
        { new UnreadMessage("", 1), true, false },
        { new SignupOpenMessage(), false, true },
    };

    [Theory]
    [MemberData(nameof(Admissions))]
    public void Policy_AdmitsSignupMessagesOnlyFromSignupPage(HostMessage message, bool fromSignupPage, bool expected)
        => Assert.Equal(expected, HostMessagePolicy.Accepts(message, fromSignupPage));
}
