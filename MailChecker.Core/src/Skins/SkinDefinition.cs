/*
 * Describes one skin: its metadata, main-window size and files, colours, the nine parts of the
 * client window and the notification popup. Dutch category, name and description attributes lay
 * these settings out in a property grid. NamedElements pairs each client-window part with a fixed
 * lowercase key, which FindElement matches case-insensitively. FilePath resolves stored file names
 * against FolderPath, and Clone returns a copy whose parts and popup settings are fresh clones.
 */
using System.ComponentModel;
using System.Drawing;

namespace MailChecker.Core.Skins;

public sealed class SkinDefinition
{
	[Browsable(false)] public int FormatVersion { get; set; } = 2;
	[Browsable(false)] public bool IsBuiltIn { get; set; }
	/// <summary>
	/// This is the base folder for FilePath; if it is left empty, Path.Combine yields just the bare
	/// file name, which is relative to the working directory.
	/// </summary>
	[Browsable(false)] public string FolderPath { get; set; } = "";

	[Category("Algemeen"), DisplayName("Naam")] public string Name { get; set; } = "";
	[Category("Algemeen"), DisplayName("Maker")] public string Author { get; set; } = "";
	[Category("Algemeen"), DisplayName("E-mailadres maker")] public string Mail { get; set; } = "";
	[Category("Algemeen"), DisplayName("Website maker")] public string Website { get; set; } = "";
	[Category("Algemeen"), DisplayName("Omschrijving")] public string Description { get; set; } = "";

	// Window
	[Category("Venster"), DisplayName("Breedte (px)")]
	[Description("Breedte van het hoofdvenster bij 100% schaling.")]
	public int WindowWidth { get; set; } = 400;

	[Category("Venster"), DisplayName("Hoogte (px)")]
	[Description("Hoogte van het hoofdvenster bij 100% schaling.")]
	public int WindowHeight { get; set; } = 265;

	[Category("Venster"), DisplayName("Achtergrondafbeelding")]
	[Description("Bestand in de skinmap (PNG, JPG of BMP). Kies een nieuwe met de knop onder de lijst.")]
	public string BackgroundFile { get; set; } = "background.png";

	[Category("Venster"), DisplayName("Geluid")]
	[Description("Meldingsgeluid in de skinmap (WAV of MP3).")]
	public string SoundFile { get; set; } = "newmsg.wav";

	// Colors and text
	[Category("Lettertype en kleuren"), DisplayName("Standaardlettertype")]
	[TypeConverter("MailChecker.FontNameConverter, MailChecker")]
	public string FontName { get; set; } = "Segoe UI";

	[Category("Lettertype en kleuren"), DisplayName("Tekstkleur")]
	public Color TextColor { get; set; } = Color.White;

	/// <summary>
	/// Alpha 215 of 255 gives white at about 84% opacity, so sub-text reads a little dimmer than
	/// TextColor.
	/// </summary>
	[Category("Lettertype en kleuren"), DisplayName("Subtekstkleur")]
	[Description("Voor kopjes en bijzaken.")]
	public Color SubTextColor { get; set; } = Color.FromArgb(215, 255, 255, 255);

	[Category("Lettertype en kleuren"), DisplayName("Accentkleur")]
	[Description("Voor het aantal ongelezen berichten en de accentstreep.")]
	public Color AccentColor { get; set; } = Color.White;

	/// <summary>
	/// Alpha 70 gives white at about 27% opacity, so the lines stay faint over the background
	/// image.
	/// </summary>
	[Category("Lettertype en kleuren"), DisplayName("Lijnkleur")]
	[Description("Voor de scheidingslijnen.")]
	public Color LineColor { get; set; } = Color.FromArgb(70, 255, 255, 255);

	/// <summary>
	/// The three-argument FromArgb sets only red, green and blue, so this colour and ErrorColor are
	/// fully opaque.
	/// </summary>
	[Category("Lettertype en kleuren"), DisplayName("Kleur bij aanwijzen")]
	[Description("Kleur van een link of knop als je er met de muis boven staat.")]
	public Color HoverColor { get; set; } = Color.FromArgb(255, 224, 224);

	[Category("Lettertype en kleuren"), DisplayName("Kleur van foutmeldingen")]
	public Color ErrorColor { get; set; } = Color.FromArgb(255, 208, 208);

	// Elements
	[Category("Onderdelen"), DisplayName("Aantal ongelezen (cijfer)")]
	public SkinElement UnreadCount { get; set; } = new();

	[Category("Onderdelen"), DisplayName("Ongelezen (tekst)")]
	public SkinElement UnreadLabel { get; set; } = new();

	[Category("Onderdelen"), DisplayName("Scheidingslijn boven")]
	public SkinElement Separator1 { get; set; } = new();

	[Category("Onderdelen"), DisplayName("Kopje laatste bericht")]
	public SkinElement LastHeader { get; set; } = new();

	[Category("Onderdelen"), DisplayName("Afzender en datum")]
	public SkinElement LastMeta { get; set; } = new();

	[Category("Onderdelen"), DisplayName("Titel laatste bericht")]
	public SkinElement Subject { get; set; } = new();

	[Category("Onderdelen"), DisplayName("Scheidingslijn onder")]
	public SkinElement Separator2 { get; set; } = new();

	[Category("Onderdelen"), DisplayName("Knop Nu controleren")]
	public SkinElement CheckButton { get; set; } = new();

	[Category("Onderdelen"), DisplayName("Volgende controle / status")]
	public SkinElement NextCheck { get; set; } = new();

	/// <summary>
	/// ToadSkin carries ExpandableObjectConverter, so the grid shows it as a single expandable row.
	/// </summary>
	[Category("Melding"), DisplayName("Meldingsvenster")]
	public ToadSkin Toad { get; set; } = new();

	/// <summary>All elements of the client window, in order.</summary>
	public IEnumerable<(string Name, SkinElement Element)> NamedElements()
	{
		// The popup's Title, Text and Close are not yielded here, so FindElement never returns
		// them.
		yield return ("unreadcount", UnreadCount);
		yield return ("unreadlabel", UnreadLabel);
		yield return ("separator1", Separator1);
		yield return ("lastheader", LastHeader);
		yield return ("lastmeta", LastMeta);
		yield return ("subject", Subject);
		yield return ("separator2", Separator2);
		yield return ("checkbutton", CheckButton);
		yield return ("nextcheck", NextCheck);
	}

	/// <summary>
	/// With no match, FirstOrDefault yields a default tuple whose Element is null, so the result is
	/// null; a null name matches nothing. For example, "SubJect" finds Subject.
	/// </summary>
	public SkinElement? FindElement(string name) =>
		NamedElements().FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase)).Element;

	/// <summary>
	/// Path.GetFileName drops any directory part, so a stored "img/bg.png" becomes "bg.png" inside
	/// FolderPath. A blank name returns "" rather than the folder itself.
	/// </summary>
	public string FilePath(string fileName)
	{
		if (string.IsNullOrWhiteSpace(fileName))
			return "";
		return Path.Combine(FolderPath, Path.GetFileName(fileName));
	}

	public SkinDefinition Clone()
	{
		// MemberwiseClone copies values, strings and Color structs, but it would leave every part
		// pointing at the original objects, so each is replaced with its own clone. Any part
		// property added later must be cloned here too, or the copies will share it.
		var copy = (SkinDefinition)MemberwiseClone();
		copy.UnreadCount = UnreadCount.Clone();
		copy.UnreadLabel = UnreadLabel.Clone();
		copy.Separator1 = Separator1.Clone();
		copy.LastHeader = LastHeader.Clone();
		copy.LastMeta = LastMeta.Clone();
		copy.Subject = Subject.Clone();
		copy.Separator2 = Separator2.Clone();
		copy.CheckButton = CheckButton.Clone();
		copy.NextCheck = NextCheck.Clone();
		copy.Toad = Toad.Clone();
		return copy;
	}
}
