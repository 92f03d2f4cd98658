namespace MailChecker.Core.Skins;

/// <summary>
/// Which skin colour an element uses. Text comes first, so classic elements keep it as the
/// default.
/// </summary>
public enum SkinColorRole
{
	Text,
	SubText,
	Accent,
	Line,
	Custom,
}

public enum TextAlign
{
	Left,
	Center,
	Right,
}

public enum TextVAlign
{
	Top,
	Middle,
	Bottom,
}

public enum SkinButtonStyle
{
	Flat,
	Windows,
}

public enum ToadMode
{
	Modern,
	Classic,
}
