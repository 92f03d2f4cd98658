namespace MailChecker.Skinning;

/// <summary>Wat het hoofdvenster toont: het aantal ongelezen berichten, het laatste bericht en de statusregel.</summary>
internal sealed class MailState
{
    public int Unread { get; set; }

    /// <summary>False while the account has no message at all; the subject then shows UiText.NoMessagesYet.</summary>
    public bool HasMessage { get; set; }
    public string Subject { get; set; } = "";
    public string Sender { get; set; } = "";
    public string Date { get; set; } = "";

    /// <summary>De tekst van de statusregel (volgende controle, bezig, fout).</summary>
    public string Status { get; set; } = "";
    public bool StatusIsError { get; set; }

    /// <summary>True when a click on the status line opens the pair dialog.</summary>
    public bool StatusClickable { get; set; }

    /// <summary>Voorbeeldgegevens voor de skin-editor.</summary>
    public static MailState Sample() => new()
    {
        Unread = 2,
        HasMessage = true,
        Subject = "Voorbeeld van een melding",
        Sender = "bob",
        Date = DateTime.Now.ToString("d-M-yyyy HH:mm"),
        Status = string.Format(UiText.NextCheckIn, "4:59"),
    };
}
