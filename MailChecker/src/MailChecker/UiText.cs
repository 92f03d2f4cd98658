/*
 * Collects the app's Dutch interface text as compile-time string constants, grouped by screen:
 * general buttons, the error dialog, menus and tray, the main window, the status line,
 * notifications, pairing, settings, updates, the about window, what's-new content and the skin
 * editor. Because the values are const, the compiler copies them into each place they are used, so
 * they must stay literals or concatenations of literals. Entries with {0} or {1} are
 * composite-format templates that need matching arguments when formatted. An & inside menu text
 * marks the letter that follows it as an access key.
 */
namespace MailChecker;

/// <summary>
/// Alle in de app getoonde Nederlandse tekst staat hier op één plaats.
/// </summary>
internal static class UiText
{
    // Algemeen
    public const string Ok = "OK";
    /// <summary>
    /// These plain labels have no placeholders or access keys, so they can be used exactly as
    /// written.
    /// </summary>
    public const string Cancel = "Annuleren";
    public const string Close = "Sluiten";
    public const string Save = "Opslaan";
    public const string Copy = "Kopiëren";

    // Foutvenster
    public const string UnexpectedError = "Er is een onverwachte fout opgetreden.";
    /// <summary>
    /// The three literals joined with + are folded by the compiler into one constant. Each doubled
    /// backslash is a C# escape that produces a single backslash in the folder path the user sees.
    /// </summary>
    public const string CrashMessage =
        "Er is een onverwachte fout opgetreden in Mail Checker. Mail Checker blijft draaien, maar " +
        "controleer of alles nog werkt. Meer informatie staat in het logbestand in je map " +
        "%AppData%\\Praatplein\\Mail Checker.";

    // Menu en systeemvak
    public const string MenuFile = "&Bestand";
    /// <summary>
    /// In Windows Forms menu text, &amp; underlines the next letter as the access key, so "Nu
    /// &amp;controleren" is reached with C. A literal ampersand has to be written as &amp;&amp;.
    /// </summary>
    public const string MenuCheckNow = "Nu &controleren";
    public const string MenuSettings = "&Instellingen...";
    /// <summary>
    /// This is only display text for the shortcut. Nothing in this class binds Ctrl and comma to
    /// opening settings, so editing this string does not change the key.
    /// </summary>
    public const string MenuSettingsShortcut = "Ctrl+,";
    public const string MenuExit = "&Afsluiten";
    public const string MenuHelp = "&Help";
    public const string MenuDocumentation = "&Documentatie";
    public const string MenuProductPage = "Website &Mail Checker";
    public const string MenuVelbeVel = "Website &Praatplein";
    public const string MenuUpdates = "Controleren op &updates...";
    /// <summary>
    /// This combines an access key on O with a {0} placeholder. Formatting with "Mail Checker"
    /// gives "&amp;Over Mail Checker...".
    /// </summary>
    public const string MenuAbout = "&Over {0}...";

    public const string TrayShow = "Venster &tonen";
    /// <summary>
    /// The singular form has no placeholder and suits a count of one. TrayManyUnread takes the
    /// count, so 3 gives "3 ongelezen berichten".
    /// </summary>
    public const string TrayOneUnread = "1 ongelezen bericht";
    public const string TrayManyUnread = "{0} ongelezen berichten";
    public const string RunningInTray =
        "Mail Checker is gestart en draait op de achtergrond in het systeemvak.";

    // Hoofdvenster
    public const string LastMessageHeader = "LAATSTE BERICHT";
    public const string NoMessagesYet = "Je hebt nog geen berichten in je Mail.";
    public const string CheckNow = "Nu controleren";
    /// <summary>
    /// The singular and plural wording share one string, with the singular before the vertical bar
    /// and the plural after it.
    /// </summary>
    public const string UnreadDefaultTemplate = "ongelezen bericht|ongelezen berichten";

    // Statusregel
    public const string NotLinkedShort = "nog niet gekoppeld";
    public const string NotLinkedClick = "Niet gekoppeld - klik om te koppelen";
    public const string Checking = "Controleren...";
    public const string NextCheckIn = "Volgende controle over {0}";
    /// <summary>
    /// This text begins in lower case, unlike NextCheckIn. Its {0} takes the waiting time, which is
    /// inserted as given.
    /// </summary>
    public const string RetryIn = "opnieuw over {0}";
    public const string NoConnection = "Geen verbinding";
    public const string ErrorShort = "Foutmelding";

    // Melding en waarschuwing
    public const string LinkLost =
        "De koppeling met je account is niet meer geldig. Klik hier om Mail Checker opnieuw te koppelen.";
    /// <summary>
    /// OneNewMessage is spelled out separately from ManyNewMessages, whose {0} takes the number.
    /// For example, 4 gives "Je hebt 4 nieuwe berichten ontvangen."
    /// </summary>
    public const string NewMessageCaption = "Nieuw bericht";
    public const string OneNewMessage = "Je hebt 1 nieuw bericht ontvangen.";
    public const string ManyNewMessages = "Je hebt {0} nieuwe berichten ontvangen.";

    // ToadForm
    public const string ToadTitleOne = "Nieuw bericht";
    public const string ToadTitleMany = "Nieuwe berichten";
    /// <summary>
    /// This template needs two arguments. If it is formatted with string.Format and only one is
    /// supplied, {1} has no value and a FormatException is thrown. Passing "A" and "B" gives
    /// "Laatste: A - B".
    /// </summary>
    public const string ToadLast = "Laatste: {0} - {1}";
    /// <summary>
    /// Dutch uses "seconde" for one and "seconden" for more, so the singular has its own text.
    /// ToadClosesInMany with 5 gives "Dit venster sluit over 5 seconden."
    /// </summary>
    public const string ToadClosesInOne = "Dit venster sluit over 1 seconde.";
    public const string ToadClosesInMany = "Dit venster sluit over {0} seconden.";

    // Koppelvenster
    public const string PairTitle = "Mail Checker koppelen";
    /// <summary>
    /// The ten-minute lifetime and the single use are only described in this text. No rule in these
    /// strings enforces them.
    /// </summary>
    public const string PairIntro =
        "Mail Checker moet gekoppeld worden aan je account op Praatplein. Maak op de website een " +
        "koppelcode aan (bij je Mail instellingen) en voer die hier in. De code is 10 minuten geldig " +
        "en kan één keer gebruikt worden.";
    public const string PairCodeLabel = "Koppelcode:";
    public const string PairOpenWebsite = "Koppelcode aanmaken op de website";
    public const string PairButton = "Koppelen";
    /// <summary>
    /// PairButton and PairButtonDots differ only by the trailing dots. They are separate constants;
    /// neither is built from the other.
    /// </summary>
    public const string PairButtonDots = "Koppelen...";
    public const string PairAgainButtonDots = "Opnieuw koppelen...";
    public const string PairSuccess = "Mail Checker is gekoppeld aan je account ({0}).";

    // Instellingen
    public const string SettingsTitle = "Instellingen";
    /// <summary>
    /// Tab labels and section headers are separate constants even where the text matches, as with
    /// TabNotifications and SettingsHeaderNotify. Changing one leaves the other as it is.
    /// </summary>
    public const string TabLink = "Koppeling";
    public const string SettingsHeaderLink = "Koppeling met je account";
    public const string SettingsHeaderNotify = "Meldingen";
    public const string SettingsHeaderSkin = "Uiterlijk";
    public const string SettingsHeaderStartup = "Opstarten en venster";
    public const string SettingsHeaderUpdates = "Updates";
    public const string TabNotifications = "Meldingen";
    public const string TabSkin = "Skin";
    public const string TabStartup = "Opstarten en venster";
    public const string TabUpdates = "Updates";
    public const string LinkExplanation =
        "Mail Checker krijgt van de website alleen een eigen toegangscode (een token) en nooit je " +
        "wachtwoord. Je kunt de koppeling hier en op de website weer intrekken. Als je je wachtwoord " +
        "wijzigt, vervallen alle koppelingen.";
    /// <summary>
    /// The placeholders are ordered: {0} is the account and {1} the device. Arguments must
    /// therefore be passed account first.
    /// </summary>
    public const string LinkedAs = "Gekoppeld als {0} (apparaat: {1})";
    public const string NotLinked = "Niet gekoppeld";
    public const string Unpair = "Ontkoppelen";
    public const string UnpairConfirm =
        "Weet je zeker dat je Mail Checker wilt ontkoppelen? Je krijgt dan geen meldingen meer, tot je opnieuw koppelt.";
    public const string NotifyExplanation = "Mail Checker kan je laten weten dat er nieuwe berichten zijn.";
    public const string NotifyEnabled = "Melding van nieuwe berichten weergeven";
    public const string NotifyAsToad = "Als een melding rechts onder in beeld";
    public const string NotifyAsBalloon = "Als een ballon bij het systeemvak";
    public const string NotifySound = "Geluid afspelen (afhankelijk van de skin)";
    public const string CheckEvery = "Controleren op nieuwe berichten elke";
    public const string Minutes = "minuten";
    public const string NotifyPreview = "Voorbeeld van melding";
    public const string SkinEdit = "Skin bewerken...";
    public const string SkinImport = "Importeren...";
    public const string SkinExport = "Exporteren...";
    public const string SkinDelete = "Verwijderen";
    public const string SkinNote = "Informatie van de maker:";
    public const string SkinNoNote = "De maker heeft geen informatie toegevoegd.";
    public const string SkinNoteUnreadable = "De informatie van de maker kon niet worden gelezen.";
    /// <summary>
    /// The value starts with a space so it can be appended directly to a skin name: "Zomer" +
    /// SkinOwnSuffix gives "Zomer (eigen skin)". SkinCopySuffix follows the same pattern.
    /// </summary>
    public const string SkinOwnSuffix = " (eigen skin)";
    /// <summary>
    /// {0} is placed after the colon and takes the reason the skin could not be loaded.
    /// </summary>
    public const string SkinBroken = "Deze skin kan niet worden geladen: {0}";
    public const string SkinBy = "Door {0}";
    public const string SkinCopyTitle = "Eigen kopie maken";
    public const string SkinCopyPrompt = "{0} is een meegeleverde skin en kan niet worden overschreven. Geef een naam voor je eigen kopie:";
    public const string SkinCopySuffix = " (aangepast)";
    public const string SkinDeleteConfirm = "Weet je zeker dat je de skin '{0}' wilt verwijderen?";
    public const string SkinImportTitle = "Skin importeren";
    public const string SkinExportTitle = "Skin exporteren";
    /// <summary>
    /// The \n puts the saved location from {0} on its own line below the first sentence.
    /// </summary>
    public const string SkinExported = "De skin is opgeslagen in:\n{0}";
    /// <summary>
    /// The text follows the file dialog filter format: a description, a vertical bar, then a
    /// pattern. Description and pattern must stay paired, or the dialog rejects the filter with an
    /// exception.
    /// </summary>
    public const string SkinFileFilter = "Mail Checker-skin (*.mcskin)|*.mcskin";
    public const string StartupExplanation = "Hier stel je in hoe Mail Checker start en wat er met het venster gebeurt.";
    public const string StartWithWindows = "Mail Checker starten met Windows";
    public const string StartHidden = "Start verborgen in het systeemvak";
    public const string CheckOnStart = "Direct op nieuwe berichten controleren na het opstarten";
    public const string MinimizeToTray = "Minimaliseren verbergt het venster in het systeemvak";
    public const string CloseToTray =
        "Sluiten (het kruisje) verbergt het venster in het systeemvak; afsluiten kan via het menu";
    public const string AutoStartFailed = "Automatisch starten met Windows kon niet worden aangepast.";
    public const string UpdatesExplanation = "Mail Checker kan zelf op de website kijken of er een nieuwere versie is.";
    public const string UpdatesOnStartup = "Controleren op updates bij het opstarten";
    public const string UpdatesBeta = "Ook naar beta-versies zoeken";
    public const string UpdatesAlpha = "Ook naar alpha-versies zoeken";
    public const string UpdatesUnstableWarning =
        "Let op: alpha- en beta-versies zijn testversies en kunnen onstabiel zijn.";
    /// <summary>
    /// This has the same text as WhatsNewShow but is a separate constant, so each can be reworded
    /// without affecting the other.
    /// </summary>
    public const string UpdatesWhatsNew = "Na een update tonen wat er nieuw is";
    public const string UpdatesChannelsGroup = "Beta- en alpha-versies";
    public const string UpdatesCheckNow = "Nu controleren op updates...";

    // Updatevenster
    public const string UpdateTitle = "Controleren op updates";
    public const string UpdateCurrentVersion = "De versie die je nu gebruikt is {0}.";
    public const string UpdateClickCheck = "Klik op 'Controleren' om te bekijken of er een nieuwere versie beschikbaar is.";
    /// <summary>
    /// The \n splits the waiting message over two lines.
    /// </summary>
    public const string UpdateWait = "Een moment geduld alstublieft.\nEr worden gegevens van de website opgehaald.";
    public const string UpdateCheck = "Controleren";
    public const string UpdateDownload = "Download";
    public const string UpdateChangelog = "Changelog";
    public const string UpdateSettings = "Instellingen...";
    public const string UpdateAvailableTitle = "Update beschikbaar";
    public const string UpdateWantToSee = "Wil je de update bekijken?";
    /// <summary>
    /// The \n\n leaves an empty line between the question and the note that the app closes and
    /// restarts.
    /// </summary>
    public const string UpdateStartInstallerNow =
        "De update is gedownload. Wil je het installatieprogramma nu starten?\n\nMail Checker wordt daarbij afgesloten en na de installatie opnieuw gestart.";
    public const string UpdateInstallerLater = "Het installatieprogramma is niet gestart. Je vindt het hier (klik om de map te openen):";
    public const string UpdateUnstableWarning =
        "Let op: dit is een alpha- of betaversie. Zulke testversies kunnen onstabiel zijn.";
    public const string UpdateBalloonTitle = "Update beschikbaar";
    /// <summary>
    /// {0} fills the first line, and the fixed click hint follows on the next line.
    /// </summary>
    public const string UpdateBalloonText = "{0}\nKlik hier om de update te bekijken.";
    public const string UpdateDownloading = "Downloaden wordt gestart...";
    /// <summary>
    /// {0} takes the amount downloaded and {1} the total. UpdateDownloadingSize is the form with
    /// only the amount.
    /// </summary>
    public const string UpdateDownloadingOf = "Bezig met downloaden: {0} van {1}";
    public const string UpdateDownloadingSize = "Bezig met downloaden: {0}";
    public const string UpdateStartingInstaller = "Downloaden voltooid. Het installatieprogramma wordt gestart...";
    public const string UpdateDownloadFailed = "Het downloaden of starten van het installatieprogramma is mislukt:\n{0}";
    public const string ChangelogTitle = "Changelog";
    public const string ChangelogCopied = "De changelog is naar het klembord gekopieerd.";

    // Over-venster
    public const string AboutTitle = "Over {0}";
    public const string AboutVersion = "Versie";
    public const string AboutDevelopedBy = "Ontwikkeld door";
    public const string AboutDeveloperName = "Praatplein";
    public const string AboutHelpFrom = "Met hulp van";
    public const string AboutClaudeName = "Claude van Anthropic";
    public const string AboutBuildDate = "Buildmoment";
    public const string AboutDescription = "Meldt je zodra er nieuwe privéberichten op Praatplein zijn.";
    public const string AboutLogoAlt = "Logo van Mail Checker";
    /// <summary>
    /// Three literals are joined into one constant. The quotes around the sound file name are
    /// escaped with backslashes so they stay inside the string.
    /// </summary>
    public const string AboutLicenses =
        "Lettertypen in de afbeeldingen van de skins: Dodger Condensed (Iconian Fonts, gratis voor " +
        "niet-commercieel gebruik) en GeosansLight (J. Voorbeeld). Skin Klassiek: het geluid \"agua.wav\" is " +
        "van geluidsmaker42 (freesound.org/s/205), licentie CC BY 4.0, omgezet naar mp3.";

    // Wat is er nieuw
    public const string WhatsNewTitle = "Wat is er nieuw in {0}?";
    public const string WhatsNewHeading = "Nieuw in {0}";
    public const string WhatsNewDontShow = "Dit venster niet meer tonen na een update";
    public const string WhatsNewShow = "Na een update tonen wat er nieuw is";

    /// <summary>Inhoud voor versie 1.1.0.</summary>
    public const string WhatsNewV110 =
        "- De menu's zijn kleiner en hebben het normale formaat. Het eerste menu heet nu Bestand.\n" +
        "- Instellingen openen kan nu ook met Ctrl+, .\n" +
        "- Het venster Over Mail Checker heeft een nieuwe indeling.\n" +
        "- De instellingen zijn vernieuwd: een lichter scherm met links de onderdelen.\n" +
        "- De skin-editor heeft een moderne kleurkiezer.\n" +
        "- Het updatevenster is vernieuwd. Mail Checker meldt het nu met een ballon bij het systeemvak als er een update is.\n" +
        "- Het installatieprogramma start Mail Checker na een update vanzelf opnieuw.";

    // Skin-editor
    public const string ColorOriginal = "Oorspronkelijke kleur";
    public const string ColorTransparent = "Doorzichtig";
    public const string ColorPickTip = "Klik om een kleur te kiezen";
    public const string EditorTitle = "Skin-editor";
    public const string EditorPickBackground = "Achtergrond kiezen...";
    public const string EditorPickToadBackground = "Achtergrond van de melding kiezen...";
    public const string EditorPickSound = "Geluid kiezen...";
    public const string EditorPlaySound = "Geluid afspelen";
    public const string EditorViewToad = "Melding bekijken";
    public const string EditorPreviewNote =
        "Het voorbeeld toont voorbeeldgegevens en past zich direct aan. Wijzigingen worden pas bewaard met Opslaan.";
    public const string EditorSaveChanges = "Wil je de wijzigingen in deze skin opslaan?";
    public const string EditorNeedName = "Geef de skin een naam.";
    public const string EditorNeedBackground = "De achtergrondafbeelding van de skin ontbreekt. Kies een afbeelding.";
    public const string EditorWrongFileType = "Dit bestandstype wordt niet ondersteund.";
    /// <summary>
    /// The 8 MB figure is literal text and does not follow any setting or constant.
    /// </summary>
    public const string EditorFileTooBig = "Het bestand is te groot (maximaal 8 MB).";
    /// <summary>
    /// {0} is the width and {1} the height. For example, 800 and 600 give "De afbeelding is 800 x
    /// 600 pixels...".
    /// </summary>
    public const string EditorMatchSize =
        "De afbeelding is {0} x {1} pixels. Wil je de venstergrootte van de skin daarop afstemmen?";
    /// <summary>
    /// Multiple patterns within one filter entry are separated by semicolons. The part before the
    /// bar is what the dialog displays.
    /// </summary>
    public const string ImageFileFilter = "Afbeeldingen (*.png;*.jpg;*.jpeg;*.bmp;*.gif)|*.png;*.jpg;*.jpeg;*.bmp;*.gif";
    public const string SoundFileFilter = "Geluid (*.wav;*.mp3)|*.wav;*.mp3";
}
