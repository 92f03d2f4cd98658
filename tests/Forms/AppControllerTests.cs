/*
 * Drives the app controller against a queue of canned HTTP replies, covering pairing, mail checks,
 * a lost link and failed checks. Every request the controller makes takes the next reply factory
 * from the queue, so each test queues exactly the replies its calls will use, in order. Settings
 * live in a temporary folder per test instance, which lets a test reload them from disk to prove
 * what was saved. Linking through LinkAsync comes first in every test that checks mail.
 */
using MailChecker.Core;
using MailChecker.Core.Settings;

namespace MailChecker.Tests.Forms;

public class AppControllerTests : IDisposable
{
    private readonly TempFolder _temp = new();
    /// <summary>
    /// A factory is queued instead of a response so that an entry can throw and stand in for a
    /// failed connection. A request made with an empty queue makes Dequeue throw.
    /// </summary>
    private readonly Queue<Func<HttpResponseMessage>> _answers = new();
    private readonly AppController _controller;

    public AppControllerTests()
    {
        _controller = new AppController(new SettingsStore(_temp.Path), TestConfig.Server(), TestConfig.BuiltInSkins,
            new FakeHandler(_ => _answers.Dequeue()()));
    }

    public void Dispose()
    {
        // The controller is disposed before its settings folder is deleted.
        _controller.Dispose();
        _temp.Dispose();
    }

    private void Answer(string body) => _answers.Enqueue(() => FakeHandler.Reply(body));

    private async Task LinkAsync()
    {
        // Pairing reply that the later asserts read back as token "tok" and user "anna".
        Answer("2|tok|anna");
        Assert.True((await _controller.PairAsync("CODE")).IsOk);
    }

    [Fact]
    public async Task PairingGoodEmptyAndRefused()
    {
        // Nothing is queued yet, so an empty code that reached the handler would hit an empty
        // queue.
        var empty = await _controller.PairAsync("");
        Answer("0|Onbekende code.");
        var refused = await _controller.PairAsync("FOUT");
        Assert.Equal(Teksten.KoppelcodeLeeg, empty.Message);
        Assert.Equal("Onbekende code.", refused.Message);
        Assert.False(_controller.Settings.IsLinked);
        Assert.Equal(UiText.NotLinkedClick, _controller.State.Status);

        await LinkAsync();

        Assert.Equal("anna", _controller.Settings.UserName);
        // A fresh store reading the token from disk proves pairing saved it, not just kept it in
        // memory.
        Assert.Equal("tok", new SettingsStore(_temp.Path).Load("").GetToken(new PlainBase64Protector()));
        // Right after pairing the first check is already due.
        Assert.True(_controller.NextCheckAt <= DateTime.Now);
    }

    [Fact]
    public async Task CheckAnnouncesOnlyNewMessages()
    {
        await LinkAsync();
        var announced = new List<int>();
        _controller.NewMessages += announced.Add;

        // Announcements carry the number of new messages. Going from 0 to 2 announces 2, going
        // from 2 to 3 announces 1, and dropping to 1 announces nothing, which gives { 2, 1 }.
        Answer("2|2|Hoi|bob|1-1-2026");
        await _controller.CheckMailAsync();
        Answer("2|3|Nog een|carla|2-1-2026");
        await _controller.CheckMailAsync();
        Answer("2|1|Nog een|carla|2-1-2026");
        await _controller.CheckMailAsync();

        Assert.Equal(new[] { 2, 1 }, announced);
        Assert.Equal((1, "carla", "Nog een"), (_controller.State.Unread, _controller.State.Sender, _controller.State.Subject));
        // Allows one second of countdown to pass before the status is read.
        Assert.Equal(string.Format(UiText.NextCheckIn, "5:00"), _controller.State.Status.Replace("4:59", "5:00"));
    }

    [Fact]
    public async Task LostLinkDropsTheToken()
    {
        await LinkAsync();
        var lost = false;
        _controller.LinkLost += (_, _) => lost = true;

        Answer("3|KOPPELING|Ingetrokken.");
        await _controller.CheckMailAsync();

        Assert.True(lost);
        Assert.False(_controller.Settings.IsLinked);
        Assert.False(new SettingsStore(_temp.Path).Load("").IsLinked);
        Assert.True(_controller.State.StatusClickable);
        // MaxValue means no further check is scheduled until the app is linked again.
        Assert.Equal(DateTime.MaxValue, _controller.NextCheckAt);
    }

    [Fact]
    public async Task FailedCheckShowsTheErrorAndRetriesSooner()
    {
        await LinkAsync();

        _answers.Enqueue(() => throw new HttpRequestException("weg"));
        await _controller.CheckMailAsync();
        var offline = _controller.State.Status;
        Answer("0|Onderhoud.");
        await _controller.CheckMailAsync();

        // A thrown request error and a refusal from the server get different status texts.
        Assert.StartsWith(UiText.NoConnection + ", opnieuw over ", offline);
        Assert.StartsWith(UiText.ErrorShort + ", opnieuw over ", _controller.State.Status);
        Assert.True(_controller.State.StatusIsError);
        Assert.Equal("Onderhoud.", _controller.LastError);
        // The retry comes within about a minute, not after the normal interval, and the error
        // leaves the link in place.
        Assert.InRange(_controller.NextCheckAt, DateTime.Now.AddSeconds(50), DateTime.Now.AddSeconds(61));
        Assert.True(_controller.Settings.IsLinked);
    }
}
