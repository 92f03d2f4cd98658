/*
 * Holds the fixed Dutch sentences shown to users when a website request, account link or update
 * check goes wrong, plus a mapping from HTTP status codes to a sentence; callers pick a constant
 * or call HttpStatus and show the text as is.
 */
using MailChecker.Core.Util;

namespace MailChecker.Core;

/// <summary>
/// Standard user-facing Dutch text. Every message is a complete sentence for a non-technical user.
/// </summary>
public static class Teksten
{
    /// <summary>
    /// The connection, timeout and HTTPS messages each end with a next step for the user.
    /// </summary>
    public const string GeenVerbinding =
        "Er kon geen verbinding met de website worden gemaakt. " +
        "Controleer je internetverbinding.";

    public const string TijdOverschreden =
        "De website reageerde niet binnen de tijd (time-out). " +
        "Probeer het later nog eens.";

    public const string HttpsFout =
        "De beveiligde verbinding met de website is mislukt. " +
        "Controleer de datum en tijd van je computer.";

    public const string OnverwachtAntwoord =
        "De website gaf een antwoord dat Mail Checker niet begrijpt.";

    public const string AntwoordIsWebpagina =
        "Het antwoord van de website was een webpagina in plaats van gegevens voor Mail Checker.";

    public const string AntwoordTeGroot =
        "Het antwoord van de website is groter dan verwacht en is genegeerd.";

    /// <summary>
    /// Account-link messages: not linked yet, a link that is no longer valid, and an empty link
    /// code.
    /// </summary>
    public const string NietGekoppeld = "Mail Checker is nog niet gekoppeld aan je account.";

    public const string KoppelingOngeldig =
        "De koppeling met je account is niet (meer) geldig. Koppel Mail Checker opnieuw.";

    public const string KoppelcodeLeeg = "Voer eerst de koppelcode in.";

    /// <summary>
    /// Messages from the update check and the installer download.
    /// </summary>
    public const string UpdateGeenGegevens = "Er is geen versie-informatie ontvangen van de website.";
    public const string UpdateOnbekendeData = "Onbekende gegevens ontvangen van de versiecontrole.";
    public const string UpdateGeenDownloadlink = "Er is geen geldige downloadlink ontvangen.";
    public const string UpdateDownloadGeenProgramma =
        "Het gedownloade bestand is geen installatieprogramma. De download is verwijderd.";
    public const string UpdateDownloadIsTekst =
        "De downloadlink gaf een webpagina in plaats van een installatieprogramma.";
    public const string UpdateGeenChangelog = "Er is geen changelog informatie beschikbaar.";

    /// <summary>
    /// Known codes get a fixed sentence with the code in brackets; any other value falls through to
    /// the generic text, so 418 gives a sentence ending in "(418).".
    /// </summary>
    public static string HttpStatus(int status) => status switch
    {
        400 => "Foute aanvraag (400).",
        401 => "Onvoldoende toegangsrechten (401).",
        403 => "Verboden toegang (403).",
        404 => "De pagina op de website is niet gevonden (404).",
        405 => "Methode niet toegestaan (405).",
        429 => "De website krijgt te veel aanvragen (429). Probeer het later nog eens.",
        500 => "Interne fout op de website (500).",
        502 => "Bad gateway (502).",
        503 => "De website is tijdelijk niet beschikbaar (503).",
        504 => "Gateway time-out (504).",
        _ => $"De website gaf een onverwachte statuscode ({status}).",
    };
}
