using System.ComponentModel;
using System.Drawing;

namespace MailChecker.Core.Skins;

/// <summary>
/// Lets the property grid expand an element into its own sub-properties.
/// </summary>
[TypeConverter(typeof(ExpandableObjectConverter))]
public sealed class SkinElement
{
	[Category("Positie"), DisplayName("Zichtbaar")]
	[Description("Of dit onderdeel getoond wordt.")]
	public bool Visible { get; set; } = true;

	/// <summary>
	/// Ignored as the starting point when Anchor is set; X is then measured from the end of the
	/// anchored element's text plus AnchorGap.
	/// </summary>
	[Category("Positie"), DisplayName("X (van links)")]
	[Description("Afstand van de linkerkant van het venster in pixels (bij 100% schaling).")]
	public int X { get; set; }

	[Category("Positie"), DisplayName("Y (van boven)")]
	[Description("Afstand van de bovenkant van het venster in pixels.")]
	public int Y { get; set; }

	[Category("Positie"), DisplayName("Breedte")]
	[Description("Breedte in pixels.")]
	public int Width { get; set; } = 100;

	[Category("Positie"), DisplayName("Hoogte")]
	[Description("Hoogte in pixels (bij een lijn: de dikte).")]
	public int Height { get; set; } = 20;

	/// <summary>
	/// Holds one of the names from SkinDefinition.NamedElements, matched without regard to case.
	/// </summary>
	[Category("Positie"), DisplayName("Volgt onderdeel")]
	[Description("Naam van een ander onderdeel (bijvoorbeeld unreadcount): X wordt dan gerekend vanaf het einde van de tekst van dat onderdeel.")]
	public string Anchor { get; set; } = "";

	[Category("Positie"), DisplayName("Afstand tot gevolgd onderdeel")]
	[Description("Ruimte tussen het gevolgde onderdeel en dit onderdeel (pixels).")]
	public int AnchorGap { get; set; }

	/// <summary>
	/// Empty falls back to the skin-wide FontName.
	/// </summary>
	[Category("Tekst"), DisplayName("Lettertype")]
	[Description("Leeg = het lettertype van de skin.")]
	[TypeConverter("MailChecker.FontNameConverter, MailChecker")]
	public string FontName { get; set; } = "";

	[Category("Tekst"), DisplayName("Lettergrootte (px)")]
	[Description("Grootte in pixels bij 100% schaling.")]
	public float FontSize { get; set; } = 14;

	[Category("Tekst"), DisplayName("Vet")]
	public bool Bold { get; set; }

	[Category("Tekst"), DisplayName("Cursief")]
	public bool Italic { get; set; }

	[Category("Tekst"), DisplayName("Onderstreept")]
	public bool Underline { get; set; }

	[Category("Tekst"), DisplayName("Kleur van")]
	[Description("Welke kleur van de skin gebruikt wordt, of Custom voor de eigen kleur hieronder.")]
	public SkinColorRole ColorRole { get; set; }

	[Category("Tekst"), DisplayName("Eigen kleur")]
	[Description("Alleen gebruikt als 'Kleur van' op Custom staat.")]
	public Color CustomColor { get; set; } = Color.Empty;

	[Category("Tekst"), DisplayName("Horizontaal uitlijnen")]
	public TextAlign Align { get; set; }

	[Category("Tekst"), DisplayName("Verticaal uitlijnen")]
	public TextVAlign VAlign { get; set; } = TextVAlign.Middle;

	/// <summary>
	/// For the unread label, text before '|' is the singular form and text after it the plural; {n}
	/// stands for the count.
	/// </summary>
	[Category("Tekst"), DisplayName("Tekst")]
	[Description("Eigen tekst (leeg = standaardtekst). Bij 'ongelezen' mag {n} en enkelvoud|meervoud gebruikt worden.")]
	public string Text { get; set; } = "";

	[Category("Tekst"), DisplayName("Maximaal aantal regels")]
	[Description("Bij de titel van het laatste bericht: hoeveel regels er maximaal getoond worden.")]
	public int Lines { get; set; } = 1;

	[Category("Tekst"), DisplayName("Inspringing links (px)")]
	[Description("Extra ruimte links van de tekst (bijvoorbeeld naast een accentstreep).")]
	public int Indent { get; set; }

	/// <summary>
	/// Read through SkinGlyphs.Resolve, which turns an unknown name or an out-of-range code into 0,
	/// meaning no icon.
	/// </summary>
	[Category("Pictogram"), DisplayName("Pictogram")]
	[Description("Naam (mail, person, refresh, clock, check, close, info, warning, bell, chevron) of een hexadecimale code zoals E715. Leeg = geen pictogram.")]
	[TypeConverter(typeof(GlyphNameConverter))]
	public string Icon { get; set; } = "";

	[Category("Pictogram"), DisplayName("Pictogramgrootte (px)")]
	public int IconSize { get; set; } = 14;

	[Category("Pictogram"), DisplayName("Ruimte tussen pictogram en tekst (px)")]
	public int IconGap { get; set; } = 8;

	[Category("Accentstreep"), DisplayName("Accentstreep")]
	[Description("Een dunne streep links van de tekst.")]
	public bool AccentBar { get; set; }

	[Category("Accentstreep"), DisplayName("Breedte streep (px)")]
	public float AccentBarWidth { get; set; } = 2.5f;

	[Category("Knop"), DisplayName("Knopstijl")]
	[Description("Flat = alleen pictogram en tekst, Windows = een gewone Windows-knop.")]
	public SkinButtonStyle ButtonStyle { get; set; }

	/// <summary>
	/// Shallow copy is enough because every field is a value type or an immutable string.
	/// </summary>
	public SkinElement Clone() => (SkinElement)MemberwiseClone();

	/// <summary>
	/// Summary shown on the collapsed row in the property grid.
	/// </summary>
	public override string ToString() => Visible
		? $"{X}, {Y}  ({Width} x {Height})"
		: "verborgen";
}
