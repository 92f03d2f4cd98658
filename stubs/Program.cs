// Stand-in for the community website, which can't be had here: a small program that plays
// mailchecker.php and notemplate.php on 127.0.0.1 with real state in memory (accounts, one-time
// pairing codes, tokens, messages), releases from releases.txt and a generated installer. The
// addresses under /site/ stand for what a person does on the website. It is not the website.
using System.Net;
using System.Security.Cryptography;
using System.Text;

var port = args.Length > 0 ? int.Parse(args[0]) : 8731;
var site = new Site(Path.Combine(AppContext.BaseDirectory, "releases.txt"));
using var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"Stand-in website op http://127.0.0.1:{port}/ (Ctrl+C stopt)");
while (true)
{
    var context = await listener.GetContextAsync();
    try
    {
        site.Handle(context, $"http://127.0.0.1:{port}");
    }
    catch (Exception ex)
    {
        Console.WriteLine("Fout: " + ex.Message);
        context.Response.StatusCode = 500;
    }
    context.Response.Close();
}

sealed class Site(string releasesPath)
{
    private sealed record Message(string Sender, string Subject, DateTime Date)
    {
        public bool Read { get; set; }
    }

    private readonly object _lock = new();
    private readonly Dictionary<string, List<Message>> _mail = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, (string User, DateTime Expires)> _codes = new();
    private readonly Dictionary<string, string> _tokens = new();

    public void Handle(HttpListenerContext context, string baseUrl)
    {
        var request = context.Request;
        var query = request.QueryString;
        var path = request.Url!.AbsolutePath.ToLowerInvariant();
        Console.WriteLine($"{request.HttpMethod} {request.Url.PathAndQuery}");
        lock (_lock)
        {
            if (path == "/mailchecker.php" && request.HttpMethod == "POST")
            {
                using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
                var form = System.Web.HttpUtility.ParseQueryString(reader.ReadToEnd());
                Text(context, MailChecker(form["actie"], form["code"], form["token"]));
            }
            else if (path == "/notemplate.php")
                Text(context, Updates(query["progid"], query["actie"], query["versie"], query["beta"] == "1", query["alpha"] == "1", baseUrl));
            else if (path.StartsWith("/download/") && path.EndsWith(".exe"))
                Installer(context, Path.GetFileName(request.Url.AbsolutePath));
            else if (path == "/site/koppelcode" && query["gebruiker"] is { Length: > 0 } user)
                Text(context, $"Koppelcode voor {user}: {NewCode(user)} (10 minuten geldig, één keer te gebruiken)\n");
            else if (path == "/site/bericht" && query["aan"] is { Length: > 0 } to)
            {
                Box(to).Add(new Message(query["van"] ?? "beheerder", query["onderwerp"] ?? "(geen onderwerp)", DateTime.Now));
                Text(context, $"Bericht verstuurd aan {to}; ongelezen: {Box(to).Count(m => !m.Read)}\n");
            }
            else if (path == "/site/gelezen" && query["gebruiker"] is { Length: > 0 } reader)
            {
                Box(reader).ForEach(m => m.Read = true);
                Text(context, $"Alle berichten van {reader} zijn gelezen.\n");
            }
            else if (path == "/site/intrekken" && query["gebruiker"] is { Length: > 0 } owner)
            {
                var revoked = _tokens.Where(t => string.Equals(t.Value, owner, StringComparison.OrdinalIgnoreCase)).Select(t => t.Key).ToList();
                revoked.ForEach(t => _tokens.Remove(t));
                Text(context, $"{revoked.Count} koppeling(en) van {owner} ingetrokken.\n");
            }
            else
            {
                context.Response.StatusCode = 404;
                Text(context, "<html><body>Niet gevonden</body></html>", "text/html");
            }
        }
    }

    private List<Message> Box(string user)
    {
        if (!_mail.TryGetValue(user, out var box))
            _mail[user] = box = [];
        return box;
    }

    private string NewCode(string user)
    {
        const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        var code = new string(Enumerable.Range(0, 8).Select(_ => letters[RandomNumberGenerator.GetInt32(letters.Length)]).ToArray());
        _codes[code] = (user, DateTime.Now.AddMinutes(10));
        Box(user);
        return code;
    }

    /// <summary>mailchecker.php: koppelen, controleren, ontkoppelen. Texts are HTML-encoded, a bar included.</summary>
    private string MailChecker(string? action, string? code, string? token)
    {
        switch (action)
        {
            case "koppelen":
                var key = (code ?? "").Trim().ToUpperInvariant();
                if (!_codes.Remove(key, out var entry) || entry.Expires < DateTime.Now)
                    return "0|" + Encode("De koppelcode is onbekend, al gebruikt of verlopen. Maak een nieuwe code aan.");
                var newToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();
                _tokens[newToken] = entry.User;
                return $"2|{newToken}|{Encode(entry.User)}";
            case "controleren":
                if (token is null || !_tokens.TryGetValue(token, out var user))
                    return "3|KOPPELING|" + Encode("Deze koppeling is niet (meer) geldig.");
                var box = Box(user);
                var unread = box.Count(m => !m.Read);
                if (box.Count == 0)
                    return $"2|{unread}";
                var last = box[^1];
                return $"2|{unread}|{Encode(last.Subject)}|{Encode(last.Sender)}|{last.Date:d-M-yyyy HH:mm}";
            case "ontkoppelen":
                if (token is null || !_tokens.Remove(token))
                    return "3|KOPPELING|" + Encode("Deze koppeling is niet (meer) geldig.");
                return "1|" + Encode("Mail Checker is ontkoppeld.");
            default:
                return "0|" + Encode("Onbekende actie.");
        }
    }

    /// <summary>notemplate.php: versiecontrole and changelog from releases.txt.</summary>
    private string Updates(string? progId, string? action, string? version, bool beta, bool alpha, string baseUrl)
    {
        var releases = File.ReadAllLines(releasesPath)
            .Where(l => l.Length > 0 && !l.StartsWith('#'))
            .Select(l => l.Split('|', 6))
            .Where(r => r[0] == progId && (r[3] == "release" || (r[3] == "beta" && beta) || (r[3] == "alpha" && alpha)))
            .OrderBy(r => int.Parse(r[1]))
            .ToList();
        if (releases.Count == 0)
            return "TEXT|ERROR|Dit programma is niet bekend bij de versiecontrole.";
        if (action == "changelog")
            return "CHANGELOG|" + string.Join("\n\n", releases.Select(r => $"Versie {r[2]} ({r[4]})\n- {r[5]}"));
        if (action != "versiecontrole")
            return "TEXT|ERROR|Onbekende actie.";
        var newest = releases[^1];
        if (!int.TryParse(version, out var current) || int.Parse(newest[1]) <= current)
            return "TEXT|CHKMARK|Je gebruikt de nieuwste versie van Mail Checker.";
        var file = "MailChecker-" + newest[2].Replace(' ', '-') + "-Setup.exe";
        return $"DOWNLOAD|INFO|Versie {newest[2]} van Mail Checker is beschikbaar.\n{newest[5]}|{baseUrl}/download/{file}";
    }

    /// <summary>A generated installer stand-in: "MZ" and then padding, 64 kB in all.</summary>
    private static void Installer(HttpListenerContext context, string name)
    {
        var bytes = new byte[65536];
        bytes[0] = (byte)'M';
        bytes[1] = (byte)'Z';
        Encoding.ASCII.GetBytes("Stand-in installer of the test website; it installs nothing.").CopyTo(bytes, 64);
        context.Response.ContentType = "application/octet-stream";
        context.Response.AddHeader("Content-Disposition", $"attachment; filename=\"{name}\"");
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes);
    }

    private static string Encode(string text) => WebUtility.HtmlEncode(text).Replace("|", "&#124;");

    private static void Text(HttpListenerContext context, string text, string type = "text/plain")
    {
        var bytes = Encoding.UTF8.GetBytes(text);
        context.Response.ContentType = type + "; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes);
    }
}
