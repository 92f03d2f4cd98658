/*
 * Checks UpdateClient, which asks notemplate.php for the newest version or the changelog and
 * downloads an installer. Answers are pipe-separated: a kind (TEXT, DOWNLOAD, CHANGELOG), an icon
 * and a text, and for DOWNLOAD also a link. Each test gives the client a FakeHandler with a fixed
 * reply. Failed checks come back as fixed Teksten sentences in Message, while failed downloads
 * throw, after which no file may be left in the download folder.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Security.Authentication;
using MailChecker.Core;
using MailChecker.Core.Updates;

namespace MailChecker.Tests.Core;

public class UpdateClientTests
{
    private static UpdateClient Client(FakeHandler handler) => new(TestConfig.Server(), handler);

    [Fact]
    public async Task CheckFindsADownloadOnTheAskedChannels()
    {
        // The relative link /download/setup.exe is accepted, and only the first line of the text
        // becomes FirstLine.
        var handler = FakeHandler.Text("DOWNLOAD|INFO|Versie 1.2.0 is er.\nMeer tekst|/download/setup.exe");

        var result = await Client(handler).CheckAsync(alpha: false, beta: true);

        Assert.Equal(UpdateKind.Download, result.Kind);
        Assert.Equal(UpdateIcon.Info, result.Icon);
        Assert.Equal("Versie 1.2.0 is er.", result.FirstLine);
        // The query carries the program id, the action, the version field 110 and beta=1; alpha is
        // left out when false.
        Assert.Equal("https://site.test/notemplate.php?p=11&progid=3&actie=versiecontrole&versie=110&beta=1",
            handler.Requests.Single().Request.RequestUri!.ToString());
    }

    /// <summary>
    /// A DOWNLOAD with an ftp link is refused as an error, and so is a CHANGELOG reply to a version
    /// check.
    /// </summary>
    [Theory]
    [InlineData("TEXT|CHKMARK|Je hebt de nieuwste versie.", UpdateKind.Text, UpdateIcon.CheckMark)]
    [InlineData("TEXT|ERROR|Onbekend programma.", UpdateKind.Text, UpdateIcon.Error)]
    [InlineData("DOWNLOAD|INFO|Zonder link|ftp://x/setup.exe", UpdateKind.Error, UpdateIcon.Error)]
    [InlineData("CHANGELOG|niet hier", UpdateKind.Error, UpdateIcon.Error)]
    public async Task CheckReadsTheOtherAnswers(string body, UpdateKind kind, UpdateIcon icon)
    {
        var result = await Client(FakeHandler.Text(body)).CheckAsync(false, false);

        Assert.Equal(kind, result.Kind);
        Assert.Equal(icon, result.Icon);
    }

    [Fact]
    public async Task ChangelogIsTheTextAfterTheMarker()
    {
        // Everything after the CHANGELOG marker is the text, newlines included; an empty text is
        // replaced by UpdateGeenChangelog.
        var (text, error) = await Client(FakeHandler.Text("CHANGELOG|Versie 1.0\n- eerste")).GetChangelogAsync(false, false);
        var (empty, _) = await Client(FakeHandler.Text("CHANGELOG|")).GetChangelogAsync(false, false);

        Assert.Null(error);
        Assert.Equal("Versie 1.0\n- eerste", text);
        Assert.Equal(Teksten.UpdateGeenChangelog, empty);
    }

    [Fact]
    public async Task ConnectionFailuresAndSizeBecomeSentences()
    {
        async Task<string> Check(FakeHandler handler) => (await Client(handler).CheckAsync(false, false)).Message;

        // A cancellation counts as a timeout. An HttpRequestException is a TLS failure when an
        // AuthenticationException is found in its inner exceptions, here two levels down, and
        // otherwise it means no connection.
        Assert.Equal(Teksten.TijdOverschreden, await Check(new FakeHandler(_ => throw new TaskCanceledException())));
        Assert.Equal(Teksten.HttpsFout, await Check(new FakeHandler(_ =>
            throw new HttpRequestException("tls", new WebException("tls", new AuthenticationException("handshake"))))));
        Assert.Equal(Teksten.GeenVerbinding, await Check(new FakeHandler(_ => throw new HttpRequestException("dns"))));
        // 1 MB of text is over the size limit.
        Assert.Equal(Teksten.AntwoordTeGroot, await Check(FakeHandler.Text("TEXT|INFO|" + new string('x', 1024 * 1024))));
        Assert.Equal(Teksten.AntwoordIsWebpagina, await Check(FakeHandler.Text("<html></html>", "text/html")));
    }

    private static FakeHandler Binary(byte[] bytes, string type = "application/octet-stream") => new(_ =>
    {
        var content = new ByteArrayContent(bytes);
        content.Headers.ContentType = new MediaTypeHeaderValue(type);
        // The file name is sent quoted and with a space; the saved file must be named Setup
        // 1.2.exe, without the quotes.
        content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = "\"Setup 1.2.exe\"" };
        return new HttpResponseMessage(HttpStatusCode.OK) { Content = content };
    });

    [Fact]
    public async Task DownloadSavesTheInstallerAndReportsProgress()
    {
        using var temp = new TempFolder();
        // 60,000 bytes beginning with MZ pass the program check, and the last progress report must
        // give the full length for both done and total.
        var bytes = new byte[60_000];
        bytes[0] = (byte)'M';
        bytes[1] = (byte)'Z';
        var reports = new List<(long Done, long Total)>();

        var path = await Client(Binary(bytes)).DownloadInstallerAsync("/download/x.exe", temp.File("update"),
            new SyncProgress(reports.Add));

        Assert.Equal("Setup 1.2.exe", Path.GetFileName(path));
        Assert.Equal(bytes, File.ReadAllBytes(path));
        Assert.Equal((60_000L, 60_000L), reports.Last());
    }

    [Fact]
    public async Task DownloadRefusesTextAndFilesThatAreNoProgram()
    {
        using var temp = new TempFolder();
        var folder = temp.File("update");

        var text = await Assert.ThrowsAsync<InvalidDataException>(() =>
            Client(FakeHandler.Text("<html>login</html>", "text/html")).DownloadInstallerAsync("/x.exe", folder, null));
        var noProgram = await Assert.ThrowsAsync<InvalidDataException>(() =>
            Client(Binary(new byte[60_000])).DownloadInstallerAsync("/x.exe", folder, null));
        var status = await Assert.ThrowsAsync<HttpRequestException>(() =>
            Client(new FakeHandler(_ => new HttpResponseMessage(HttpStatusCode.NotFound))).DownloadInstallerAsync("/x.exe", folder, null));
        // The absolute http link is refused as not a download link, although the body is the same
        // MZ-less binary as before, so the link is judged before any content.
        var plain = await Assert.ThrowsAsync<InvalidDataException>(() =>
            Client(Binary(new byte[60_000])).DownloadInstallerAsync("http://site.test/x.exe", folder, null));

        Assert.Equal(Teksten.UpdateDownloadIsTekst, text.Message);
        Assert.Equal(Teksten.UpdateDownloadGeenProgramma, noProgram.Message);
        Assert.Equal(Teksten.HttpStatus(404), status.Message);
        Assert.Equal(Teksten.UpdateGeenDownloadlink, plain.Message);
        // None of the failed downloads may leave a file behind.
        Assert.Empty(Directory.GetFiles(folder));
    }

    /// <summary>Progress that reports at once, on the calling thread.</summary>
    private sealed class SyncProgress(Action<(long, long)> report) : IProgress<(long Done, long Total)>
    {
        /// <summary>
        /// Unlike Progress&lt;T&gt;, which posts reports to the captured context or the thread
        /// pool, this finishes every report before DownloadInstallerAsync returns, which
        /// reports.Last() relies on.
        /// </summary>
        public void Report((long Done, long Total) value) => report(value);
    }
}
