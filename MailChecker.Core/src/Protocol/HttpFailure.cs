using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace MailChecker.Core.Protocol;

/// <summary>
/// Gedeelde afhandeling van HTTP-antwoorden en -fouten, zodat elke client dezelfde zinnen uit
/// <see cref="Teksten"/> toont.
/// </summary>
public static class HttpFailure
{
    /// <summary>
    /// Reads the body as text in the charset the response names (UTF-8 otherwise). More than
    /// maxBytes throws an InvalidDataException carrying Teksten.AntwoordTeGroot.
    /// </summary>
    public static async Task<string> ReadLimitedTextAsync(HttpResponseMessage response, int maxBytes, CancellationToken ct)
    {
        if (response.Content.Headers.ContentLength > maxBytes)
            throw new InvalidDataException(Teksten.AntwoordTeGroot);
        using var source = await response.Content.ReadAsStreamAsync(ct).ConfigureAwait(false);
        using var buffer = new MemoryStream();
        var chunk = new byte[8192];
        int read;
        while ((read = await source.ReadAsync(chunk, 0, chunk.Length, ct).ConfigureAwait(false)) > 0)
        {
            if (buffer.Length + read > maxBytes)
                throw new InvalidDataException(Teksten.AntwoordTeGroot);
            buffer.Write(chunk, 0, read);
        }
        Encoding encoding;
        try
        {
            var charset = response.Content.Headers.ContentType?.CharSet?.Trim('"', ' ');
            encoding = string.IsNullOrEmpty(charset) ? Encoding.UTF8 : Encoding.GetEncoding(charset);
        }
        catch (ArgumentException)
        {
            encoding = Encoding.UTF8;
        }
        return encoding.GetString(buffer.GetBuffer(), 0, (int)buffer.Length);
    }

    /// <summary>Een begrijpelijke zin voor een mislukte aanvraag: time-out, https-fout of geen verbinding.</summary>
    public static string Describe(Exception exception)
    {
        for (var e = exception; e != null; e = e.InnerException)
        {
            if (e is TaskCanceledException or TimeoutException
                || e is WebException { Status: WebExceptionStatus.Timeout })
                return Teksten.TijdOverschreden;
            if (e is AuthenticationException
                || e is WebException { Status: WebExceptionStatus.TrustFailure or WebExceptionStatus.SecureChannelFailure })
                return Teksten.HttpsFout;
        }
        return Teksten.GeenVerbinding;
    }
}
