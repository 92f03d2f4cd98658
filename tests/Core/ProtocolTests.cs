/*
 * Checks how the client reads the site's pipe-separated replies: ApiReply.TryParse picks out the
 * leading code, and MailCheckerClient turns replies into pairing, check and unpair results. Each
 * client test gives the client a FakeHandler that returns a fixed body and records the requests,
 * so a test can assert both the parsed result and the exact form body that was posted. Texts in
 * replies arrive HTML-encoded and are expected back decoded, with &#124; standing for a literal
 * bar. Failed transport, bad statuses and oversized or code-less bodies are expected as fixed
 * Teksten sentences in the result's Message.
 */
using System.Net;
using MailChecker.Core;
using MailChecker.Core.Protocol;

namespace MailChecker.Tests.Core;

public class ProtocolTests
{
    /// <summary>
    /// The parser tolerates a byte-order mark and a leading space, and also text ahead of the line
    /// that holds the code: a warning line printed before 3|KOPPELING still reads as LinkInvalid.
    /// </summary>
    [Theory]
    [InlineData("0|fout", ReplyCode.Error)]
    [InlineData("1|klaar", ReplyCode.Ok)]
    [InlineData("\uFEFF 2|3|a|b", ReplyCode.Data)]
    [InlineData("Warning: iets\n3|KOPPELING|weg", ReplyCode.LinkInvalid)]
    public void ApiReplyReadsItsCodes(string body, ReplyCode code) => Assert.Equal(code, ApiReply.TryParse(body)!.Code);

    /// <summary>
    /// A code needs a known digit followed by a bar: 4 is refused, as are an empty code, an HTML
    /// page and an empty body, all giving null.
    /// </summary>
    [Theory]
    [InlineData("4|x")]
    [InlineData("|x")]
    [InlineData("<html>")]
    [InlineData("")]
    public void ApiReplyRefusesWhatHasNoCode(string body) => Assert.Null(ApiReply.TryParse(body));

    private static MailCheckerClient Client(FakeHandler handler) => new(TestConfig.Server(), handler);

    [Fact]
    public async Task PairingAcceptedPostsTheCodeAndGivesTokenAndName()
    {
        // Code 2, then the token, then the HTML-encoded user name; &amp; must come back as a plain
        // ampersand.
        var handler = FakeHandler.Text("2|abc123|Anna &amp; Bob");

        // The code is given with spaces around it; the posted body below shows it trimmed to X7K2,
        // with the device name sent as apparaat.
        var result = await Client(handler).PairAsync(" X7K2 ", "pc");

        Assert.True(result.IsOk);
        Assert.Equal("abc123", result.Token);
        Assert.Equal("Anna & Bob", result.UserName);
        // Single also proves that exactly one request was sent.
        var (request, body) = handler.Requests.Single();
        Assert.Equal(HttpMethod.Post, request.Method);
        Assert.Equal("https://site.test/mailchecker.php", request.RequestUri!.ToString());
        Assert.Equal("actie=koppelen&code=X7K2&apparaat=pc", body);
        Assert.StartsWith("Example Portal Mailchecker/1.1.0", request.Headers.UserAgent.ToString());
    }

    [Fact]
    public async Task PairingRefusedOrEmptyGivesTheMessage()
    {
        // The site's refusal text is decoded, so &quot; becomes a double quote.
        var refused = await Client(FakeHandler.Text("0|Code &quot;X&quot; is verlopen.")).PairAsync("X", "pc");
        var handler = FakeHandler.Text("2|nooit");
        // A blank code is refused before any request: the handler would answer 2|nooit, but
        // Requests stays empty and the message is KoppelcodeLeeg.
        var empty = await Client(handler).PairAsync("  ", "pc");

        Assert.False(refused.IsOk);
        Assert.Equal("Code \"X\" is verlopen.", refused.Message);
        Assert.Equal(Teksten.KoppelcodeLeeg, empty.Message);
        Assert.Empty(handler.Requests);
    }

    [Fact]
    public async Task CheckGivesCountAndTheLastMessage()
    {
        // Fields after code 2 are unread count, subject, sender and date; the subject's &#124;
        // decodes to a bar without splitting the fields, and the trailing newline is ignored.
        var handler = FakeHandler.Text("2|3|Hallo &#124; daar|bob|1-2-2026 10:00\n");

        var result = await Client(handler).CheckAsync("tok");

        Assert.True(result.IsOk);
        Assert.Equal(3, result.Unread);
        Assert.True(result.HasMessage);
        Assert.Equal("Hallo | daar", result.Subject);
        Assert.Equal("bob", result.Sender);
        Assert.Equal("1-2-2026 10:00", result.Date);
        Assert.Equal("actie=controleren&token=tok", handler.Requests.Single().Body);
    }

    [Fact]
    public async Task CheckWithoutAnyMessage()
    {
        // With only a count and no message fields the result is still OK, but HasMessage is false.
        var result = await Client(FakeHandler.Text("2|0")).CheckAsync("tok");

        Assert.True(result.IsOk);
        Assert.Equal(0, result.Unread);
        Assert.False(result.HasMessage);
    }

    /// <summary>
    /// Code 3 is a lost link with or without the KOPPELING marker; when the text after the marker
    /// is empty, the fixed KoppelingOngeldig sentence takes its place.
    /// </summary>
    [Theory]
    [InlineData("3|KOPPELING|Token ingetrokken", "Token ingetrokken")]
    [InlineData("3|Token ingetrokken", "Token ingetrokken")]
    [InlineData("3|KOPPELING|", Teksten.KoppelingOngeldig)]
    public async Task CodeThreeIsALostLink(string body, string message)
    {
        var result = await Client(FakeHandler.Text(body)).CheckAsync("tok");

        Assert.True(result.LinkInvalid);
        Assert.False(result.IsOk);
        Assert.Equal(message, result.Message);
    }

    [Fact]
    public async Task CodeZeroCarriesTheSitesMessage()
    {
        // Code 0 is a failure but not a lost link, and the site's own text is passed on.
        var result = await Client(FakeHandler.Text("0|Even onderhoud.")).CheckAsync("tok");

        Assert.False(result.IsOk);
        Assert.False(result.LinkInvalid);
        Assert.Equal("Even onderhoud.", result.Message);
    }

    [Fact]
    public async Task FailuresBecomeSentences()
    {
        // Wraps one fixed response in a client and returns only the message of a check.
        async Task<string> Check(HttpResponseMessage response) =>
            (await Client(new FakeHandler(_ => response)).CheckAsync("tok")).Message;

        // Each failure has its own sentence: status 503 gives HttpStatus(503), an HTML page gives
        // AntwoordIsWebpagina, text without a code or with a count that is not a number gives
        // OnverwachtAntwoord, a 70,000-character body gives AntwoordTeGroot, and a thrown
        // HttpRequestException gives GeenVerbinding.
        Assert.Equal(Teksten.HttpStatus(503), await Check(FakeHandler.Reply("", status: HttpStatusCode.ServiceUnavailable)));
        Assert.Equal(Teksten.AntwoordIsWebpagina, await Check(FakeHandler.Reply("<!DOCTYPE html><p>login</p>", "text/html")));
        Assert.Equal(Teksten.OnverwachtAntwoord, await Check(FakeHandler.Reply("onzin")));
        Assert.Equal(Teksten.OnverwachtAntwoord, await Check(FakeHandler.Reply("2|geen getal")));
        Assert.Equal(Teksten.AntwoordTeGroot, await Check(FakeHandler.Reply("2|" + new string('x', 70_000))));
        Assert.Equal(Teksten.GeenVerbinding,
            (await Client(new FakeHandler(_ => throw new HttpRequestException("weg"))).CheckAsync("tok")).Message);
    }

    [Fact]
    public async Task UnpairSendsTheToken()
    {
        var handler = FakeHandler.Text("1|Ontkoppeld.");

        // Unpair posts the token with action ontkoppelen, and a code 1 reply counts as OK.
        var result = await Client(handler).UnpairAsync("tok");

        Assert.True(result.IsOk);
        Assert.Equal("actie=ontkoppelen&token=tok", handler.Requests.Single().Body);
    }
}
