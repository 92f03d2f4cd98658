using System.Net;
using System.Text;

// The forms tests share one UI thread, so nothing runs side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MailChecker.Tests;

/// <summary>Answers every request with what the test hands it, and keeps the requests.</summary>
internal sealed class FakeHandler : HttpMessageHandler
{
    private readonly Func<HttpRequestMessage, HttpResponseMessage> _answer;

    public FakeHandler(Func<HttpRequestMessage, HttpResponseMessage> answer) => _answer = answer;

    public List<(HttpRequestMessage Request, string Body)> Requests { get; } = [];

    public static FakeHandler Text(string body, string type = "text/plain") => new(_ => Reply(body, type));

    public static HttpResponseMessage Reply(string body, string type = "text/plain", HttpStatusCode status = HttpStatusCode.OK) =>
        new(status) { Content = new StringContent(body, Encoding.UTF8, type) };

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
    {
        Requests.Add((request, request.Content is null ? "" : await request.Content.ReadAsStringAsync()));
        return _answer(request);
    }
}

/// <summary>A fresh folder under the temp path, removed afterwards.</summary>
internal sealed class TempFolder : IDisposable
{
    public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "mc-test-" + Guid.NewGuid().ToString("N"));

    public TempFolder() => Directory.CreateDirectory(Path);

    public string File(string name) => System.IO.Path.Combine(Path, name);

    public void Dispose()
    {
        try { Directory.Delete(Path, true); } catch (IOException) { }
    }
}

internal static class TestConfig
{
    public static MailChecker.Core.ServerConfig Server() => new("https://site.test", 3, 110, "1.1.0", null);

    /// <summary>The built-in skins as the program ships them beside the exe.</summary>
    public static string BuiltInSkins => System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "skins");
}
