using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MailChecker.Core.Util;

namespace MailChecker.Core.Protocol;

/// <summary>
/// Client voor het API-eindpunt (mailchecker.php): koppelen met een koppelcode, controleren op
/// berichten en ontkoppelen. Elk formulier wordt gepost; het antwoord is <c>code|deel1|deel2...</c>.
/// </summary>
public sealed class MailCheckerClient : IDisposable
{
    private const int MaxReplyBytes = 64 * 1024;

    private readonly ServerConfig _config;
    private readonly HttpClient _http;

    public MailCheckerClient(ServerConfig config, HttpMessageHandler? handler = null)
    {
        _config = config;
        _http = handler is null ? new HttpClient() : new HttpClient(handler, disposeHandler: false);
        _http.Timeout = TimeSpan.FromSeconds(30);
    }

    public void Dispose() => _http.Dispose();

    /// <summary>Wisselt een koppelcode in voor een token; antwoord <c>2|token|gebruikersnaam</c>.</summary>
    public async Task<PairResult> PairAsync(string code, string deviceName, CancellationToken ct = default)
    {
        if (string.IsNullOrWhiteSpace(code))
            return new PairResult { Message = Teksten.KoppelcodeLeeg };
        var (reply, error) = await PostAsync(ct, ("actie", "koppelen"), ("code", code.Trim()), ("apparaat", deviceName));
        if (reply is null)
            return new PairResult { Message = error! };
        if (reply.Code == ReplyCode.Data && reply.Parts.Count >= 2 && reply.Parts[0].Trim().Length > 0)
            return new PairResult { IsOk = true, Token = reply.Parts[0].Trim(), UserName = ApiReply.Decode(reply.Parts[1].Trim()) ?? "" };
        return new PairResult { LinkInvalid = reply.Code == ReplyCode.LinkInvalid, Message = MessageOf(reply) };
    }

    /// <summary>
    /// Vraagt het aantal ongelezen berichten en het laatste bericht op: <c>2|ongelezen|titel|afzender|datum</c>,
    /// of <c>2|ongelezen</c> als er nog geen enkel bericht is.
    /// </summary>
    public async Task<CheckResult> CheckAsync(string? token, CancellationToken ct = default)
    {
        if (string.IsNullOrEmpty(token))
            return new CheckResult { Message = Teksten.NietGekoppeld };
        var (reply, error) = await PostAsync(ct, ("actie", "controleren"), ("token", token!));
        if (reply is null)
            return new CheckResult { Message = error! };
        if (reply.Code == ReplyCode.Data
            && int.TryParse(reply.Parts[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var unread))
        {
            var result = new CheckResult { IsOk = true, Unread = Math.Max(0, unread) };
            if (reply.Parts.Count >= 4)
            {
                result.HasMessage = true;
                result.Subject = ApiReply.Decode(reply.Parts[1].Trim()) ?? "";
                result.Sender = ApiReply.Decode(reply.Parts[2].Trim()) ?? "";
                result.Date = ApiReply.Decode(reply.Parts[3].Trim()) ?? "";
            }
            return result;
        }
        return new CheckResult { LinkInvalid = reply.Code == ReplyCode.LinkInvalid, Message = MessageOf(reply) };
    }

    /// <summary>Trekt het token in op de website; antwoord <c>1|melding</c>.</summary>
    public async Task<ApiResult> UnpairAsync(string? token, CancellationToken ct = default)
    {
        if (string.IsNullOrEmpty(token))
            return new ApiResult { Message = Teksten.NietGekoppeld };
        var (reply, error) = await PostAsync(ct, ("actie", "ontkoppelen"), ("token", token!));
        if (reply is null)
            return new ApiResult { Message = error! };
        return new ApiResult
        {
            IsOk = reply.Code == ReplyCode.Ok,
            LinkInvalid = reply.Code == ReplyCode.LinkInvalid,
            Message = ApiReply.Decode(reply.Text) ?? "",
        };
    }

    /// <summary>De tekst van de website bij een weigering, of een standaardzin als die ontbreekt.</summary>
    private static string MessageOf(ApiReply reply)
    {
        var text = (ApiReply.Decode(reply.Text) ?? "").Trim();
        if (text.Length > 0 && reply.Code is ReplyCode.Error or ReplyCode.LinkInvalid)
            return text;
        return reply.Code == ReplyCode.LinkInvalid ? Teksten.KoppelingOngeldig : Teksten.OnverwachtAntwoord;
    }

    private async Task<(ApiReply? Reply, string? Error)> PostAsync(CancellationToken ct, params (string Key, string Value)[] fields)
    {
        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, _config.MailCheckerUri);
            request.Headers.TryAddWithoutValidation("User-Agent", _config.MailCheckerUserAgent);
            var form = new List<KeyValuePair<string, string>>();
            foreach (var (key, value) in fields)
                form.Add(new KeyValuePair<string, string>(key, value ?? ""));
            request.Content = new FormUrlEncodedContent(form);
            using var response = await _http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                return (null, Teksten.HttpStatus((int)response.StatusCode));

            var text = await HttpFailure.ReadLimitedTextAsync(response, MaxReplyBytes, ct).ConfigureAwait(false);
            var reply = ApiReply.TryParse(text);
            if (reply is not null)
                return (reply, null);
            return text.TrimStart('\uFEFF', ' ', '\r', '\n', '\t').StartsWith("<", StringComparison.Ordinal)
                ? (null, Teksten.AntwoordIsWebpagina)
                : (null, Teksten.OnverwachtAntwoord);
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested) { throw; }
        catch (InvalidDataException e) { return (null, e.Message); }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or TimeoutException or IOException)
        {
            Log.Error("Fout bij de verbinding met de website", e);
            return (null, HttpFailure.Describe(e));
        }
    }
}

/// <summary>Uitkomst van een aanvraag bij mailchecker.php.</summary>
public class ApiResult
{
    public bool IsOk { get; init; }

    /// <summary>De website kent het token niet (meer): code 3.</summary>
    public bool LinkInvalid { get; init; }

    /// <summary>De zin voor de gebruiker bij een fout of weigering.</summary>
    public string Message { get; init; } = "";
}

public sealed class PairResult : ApiResult
{
    public string Token { get; init; } = "";
    public string UserName { get; init; } = "";
}

public sealed class CheckResult : ApiResult
{
    public int Unread { get; init; }

    /// <summary>Onwaar als er nog nooit een bericht is ontvangen.</summary>
    public bool HasMessage { get; set; }
    public string Subject { get; set; } = "";
    public string Sender { get; set; } = "";
    public string Date { get; set; } = "";
}
