using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MailChecker.Core.Util;

namespace MailChecker.Core.Updates;

/// <summary>
/// Client for the self-update service (notemplate.php), which returns one text value.
/// </summary>
public sealed class UpdateClient : IDisposable
{
    private const int MaxTextBytes = 1024 * 1024;
    private const long MaxInstallerBytes = 262_144_000;
    private const long MinInstallerBytes = 51_200;

    private readonly ServerConfig _config;
    private readonly HttpClient _http;

    public UpdateClient(ServerConfig config, HttpMessageHandler? handler = null)
    {
        _config = config;
        _http = handler is null ? new HttpClient() : new HttpClient(handler, disposeHandler: false);
        _http.Timeout = TimeSpan.FromSeconds(30);
    }

    public void Dispose() => _http.Dispose();

    public Uri BuildUri(string action, bool alpha, bool beta)
    {
        var url = _config.UpdateBaseUri + $"?p=11&progid={_config.ProgId}&actie={action}&versie={_config.VersionId}";
        if (beta) url += "&beta=1";
        if (alpha) url += "&alpha=1";
        return new Uri(url);
    }

    public async Task<UpdateCheckResult> CheckAsync(bool alpha, bool beta, CancellationToken ct = default)
    {
        var (text, error) = await GetTextAsync(BuildUri("versiecontrole", alpha, beta), ct).ConfigureAwait(false);
        if (text is null)
            return new UpdateCheckResult { Kind = UpdateKind.Error, Icon = UpdateIcon.Error, Message = error ?? Teksten.UpdateGeenGegevens };

        var result = UpdateParser.ParseCheck(text);
        if (result.Kind == UpdateKind.Download && UpdateParser.ResolveDownloadUri(result.DownloadUrl, _config.UpdateBaseUri) is null)
            return new UpdateCheckResult { Kind = UpdateKind.Error, Icon = UpdateIcon.Error, Message = Teksten.UpdateGeenDownloadlink };
        return result;
    }

    public async Task<(string? Text, string? Error)> GetChangelogAsync(bool alpha, bool beta, CancellationToken ct = default)
    {
        var (text, error) = await GetTextAsync(BuildUri("changelog", alpha, beta), ct).ConfigureAwait(false);
        if (text is null) return (null, error);
        var changelog = UpdateParser.ParseChangelog(text);
        if (changelog is null)
        {
            var check = UpdateParser.ParseCheck(text);
            return check.Kind == UpdateKind.Text ? (check.Message, null) : (null, Teksten.UpdateOnbekendeData);
        }
        return (changelog.Length == 0 ? Teksten.UpdateGeenChangelog : changelog, null);
    }

    private async Task<(string? Text, string? Error)> GetTextAsync(Uri uri, CancellationToken ct)
    {
        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, uri);
            request.Headers.TryAddWithoutValidation("User-Agent", _config.UpdateUserAgent);
            using var response = await _http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                return (null, Teksten.HttpStatus((int)response.StatusCode));

            var text = await Protocol.HttpFailure.ReadLimitedTextAsync(response, MaxTextBytes, ct).ConfigureAwait(false);
            return text.TrimStart('\uFEFF', ' ', '\r', '\n', '\t').StartsWith("<", StringComparison.Ordinal)
                ? (null, Teksten.AntwoordIsWebpagina)
                : (text, null);
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested) { throw; }
        catch (InvalidDataException e) { return (null, e.Message); }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or TimeoutException or IOException)
        {
            Log.Error("Fout bij de versiecontrole", e);
            return (null, Protocol.HttpFailure.Describe(e));
        }
    }

    public async Task<string> DownloadInstallerAsync(
        string downloadUrl,
        string tempFolder,
        IProgress<(long Done, long Total)>? progress,
        CancellationToken ct = default)
    {
        var uri = UpdateParser.ResolveDownloadUri(downloadUrl, _config.UpdateBaseUri)
            ?? throw new InvalidDataException(Teksten.UpdateGeenDownloadlink);

        if (Directory.Exists(tempFolder))
        {
            try { Directory.Delete(tempFolder, recursive: true); }
            catch (IOException) { /* folder in use — reuse it */ }
            catch (UnauthorizedAccessException) { /* folder not writable — reuse it */ }
        }
        Directory.CreateDirectory(tempFolder);

        using var request = new HttpRequestMessage(HttpMethod.Get, uri);
        request.Headers.TryAddWithoutValidation("User-Agent", _config.UpdateUserAgent);
        using var response = await _http
            .SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct)
            .ConfigureAwait(false);

        if (!response.IsSuccessStatusCode)
            throw new HttpRequestException(Teksten.HttpStatus((int)response.StatusCode));
        if ((response.Content.Headers.ContentType?.MediaType ?? "").StartsWith("text/", StringComparison.OrdinalIgnoreCase))
            throw new InvalidDataException(Teksten.UpdateDownloadIsTekst);

        var total = response.Content.Headers.ContentLength ?? -1;
        if (total > MaxInstallerBytes)
            throw new InvalidDataException(Teksten.UpdateDownloadGeenProgramma);
        var fileName = FileNameFrom(response, uri);
        var path = Path.Combine(tempFolder, fileName);
        try
        {
            using (var source = await response.Content.ReadAsStreamAsync(ct).ConfigureAwait(false))
            using (var target = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                var buffer = new byte[81920];
                long done = 0;
                int read;
                while ((read = await source.ReadAsync(buffer.AsMemory(0, buffer.Length), ct).ConfigureAwait(false)) > 0)
                {
                    await target.WriteAsync(buffer.AsMemory(0, read), ct).ConfigureAwait(false);
                    done += read;
                    if (done > MaxInstallerBytes)
                        throw new InvalidDataException(Teksten.UpdateDownloadGeenProgramma);
                    progress?.Report((done, total));
                }
            }
            ValidateInstaller(path);
        }
        catch
        {
            TryDelete(path);
            throw;
        }
        return path;
    }

    /// <summary>A valid Windows installer has the MZ executable signature and a plausible size.</summary>
    public static void ValidateInstaller(string path)
    {
        var info = new FileInfo(path);
        if (!info.Exists || info.Length < MinInstallerBytes)
            throw new InvalidDataException(Teksten.UpdateDownloadGeenProgramma);
        using var stream = File.OpenRead(path);
        Span<byte> signature = stackalloc byte[2];
        var read = stream.Read(signature);
        if (read != 2 || signature[0] != (byte)'M' || signature[1] != (byte)'Z')
            throw new InvalidDataException(Teksten.UpdateDownloadGeenProgramma);
    }

    private static string FileNameFrom(HttpResponseMessage response, Uri uri)
    {
        var disposition = response.Content.Headers.ContentDisposition;
        var name = disposition?.FileNameStar ?? disposition?.FileName;
        if (string.IsNullOrWhiteSpace(name))
            name = Path.GetFileName(uri.LocalPath);
        name = (name ?? "").Trim('"', ' ');
        foreach (var invalid in Path.GetInvalidFileNameChars())
            name = name.Replace(invalid, '_');
        return name.Length > 0 && name.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)
            ? name : "Mail Checker-Setup.exe";
    }

    private static void TryDelete(string path)
    {
        try { if (File.Exists(path)) File.Delete(path); }
        catch (Exception) { /* best effort cleanup */ }
    }
}

public sealed class UpdateCheckResult
{
    public UpdateKind Kind { get; init; }
    public string Message { get; init; } = "";
    public UpdateIcon Icon { get; init; }

    /// <summary>Only set for DOWNLOAD.</summary>
    public string DownloadUrl { get; init; } = "";

    public string FirstLine
    {
        get
        {
            var normalized = Message.Replace("\r\n", "\n");
            var index = normalized.IndexOf('\n');
            return index < 0 ? normalized : normalized[..index];
        }
    }
}

/// <summary>Pure, unit-testable parsing of the update service response.</summary>
public static class UpdateParser
{
    private static readonly string[] Markers = ["TEXT|", "DOWNLOAD|", "CHANGELOG|"];

    private static (string Kind, string Remainder)? Find(string raw)
    {
        var text = raw.Replace("\uFEFF", "").Trim();
        int best = -1;
        string found = null!;
        foreach (var m in Markers)
        {
            var index = text.IndexOf(m, StringComparison.Ordinal);
            if (index >= 0 && (best < 0 || index < best)) { best = index; found = m; }
        }
        return found is null ? null : (found.TrimEnd('|'), text[(best + found.Length)..]);
    }

    /// <summary>
    /// TEXT carries an icon and its own following text. DOWNLOAD carries display text and
    /// download URL; the URL remains internal.
    /// </summary>
    public static UpdateCheckResult ParseCheck(string raw)
    {
        var found = Find(raw);
        if (found is null || found.Value.Kind == "CHANGELOG")
            return new UpdateCheckResult { Kind = UpdateKind.Error, Icon = UpdateIcon.Error, Message = Teksten.UpdateOnbekendeData };
        var (kind, rest) = found.Value;

        var first = rest.IndexOf('|');
        if (first < 0)
            return new UpdateCheckResult { Kind = UpdateKind.Error, Icon = UpdateIcon.Error, Message = Teksten.UpdateOnbekendeData };

        var icon = ParseIcon(rest[..first]);
        var payload = rest[(first + 1)..];

        if (kind == "TEXT")
        {
            var nextEntry = payload.IndexOf("TEXT|", StringComparison.Ordinal);
            if (nextEntry >= 0) payload = payload[..nextEntry];
            return new UpdateCheckResult
            {
                Kind = UpdateKind.Text,
                Icon = icon,
                Message = payload.Trim(),
            };
        }

        var separator = payload.LastIndexOf('|');
        if (separator < 0)
            return new UpdateCheckResult { Kind = UpdateKind.Error, Icon = UpdateIcon.Error, Message = Teksten.UpdateGeenDownloadlink };

        var text = payload[..separator].Trim();
        var url = payload[(separator + 1)..].Trim();
        return new UpdateCheckResult { Kind = UpdateKind.Download, Icon = icon, Message = text, DownloadUrl = url };
    }

    public static string? ParseChangelog(string raw)
    {
        var found = Find(raw);
        return found is null || found.Value.Kind != "CHANGELOG"
            ? null
            : found.Value.Remainder.Trim();
    }

    private static UpdateIcon ParseIcon(string value) => value.Trim().ToUpperInvariant() switch
    {
        "CHKMARK" => UpdateIcon.CheckMark,
        "ERROR" => UpdateIcon.Error,
        _ => UpdateIcon.Info,
    };

    /// <summary>Resolves the URL against the update service and accepts only https, or http on
    /// this computer (a test site): the installer is run, so it never comes over an open network.</summary>
    public static Uri? ResolveDownloadUri(string url, Uri baseUri)
    {
        if (string.IsNullOrWhiteSpace(url)) return null;
        if (!Uri.TryCreate(baseUri, url.Trim(), out var resolved)) return null;
        return resolved.Scheme == "https" || (resolved.Scheme == "http" && resolved.IsLoopback) ? resolved : null;
    }
}
