/*
 * Holds the notification popup's settings: its look, size, background file, time on screen,
 * distance from the screen edge and three SkinElement parts. ExpandableObjectConverter shows the
 * class as one collapsible grid row, summarised by ToString, for example "320 x 100".
 */
using System.ComponentModel;

namespace MailChecker.Core.Skins;

[TypeConverter(typeof(ExpandableObjectConverter))]
public sealed class ToadSkin
{
	/// <summary>
	/// With no initializer, Mode starts at ToadMode's zero value.
	/// </summary>
	[DisplayName("Uiterlijk")]
	[Description("Modern: randloos met een sluitpictogram. Classic: zoals in de oude skins.")]
	public ToadMode Mode { get; set; }

	[DisplayName("Breedte (px)")]
	public int Width { get; set; } = 320;

	[DisplayName("Hoogte (px)")]
	public int Height { get; set; } = 100;

	[DisplayName("Achtergrondafbeelding")]
	[Description("Bestand in de skinmap (PNG, JPG of BMP).")]
	public string BackgroundFile { get; set; } = "toad.png";

	[DisplayName("Tijd in beeld (seconden)")]
	public int Seconds { get; set; } = 7;

	[DisplayName("Afstand tot de schermrand (px)")]
	public int Margin { get; set; } = 12;

	[DisplayName("Titel")]
	public SkinElement Title { get; set; } = new();

	[DisplayName("Tekst")]
	public SkinElement Text { get; set; } = new();

	[DisplayName("Sluiten")]
	public SkinElement Close { get; set; } = new();

	/// <summary>
	/// Every property is copied by name, so a new property left out here falls back to its default
	/// in the copy.
	/// </summary>
	public ToadSkin Clone() => new()
	{
		Mode = Mode,
		Width = Width,
		Height = Height,
		BackgroundFile = BackgroundFile,
		Seconds = Seconds,
		Margin = Margin,
		Title = Title.Clone(),
		Text = Text.Clone(),
		Close = Close.Clone(),
	};

	public override string ToString() => $"{Width} x {Height}";
}
