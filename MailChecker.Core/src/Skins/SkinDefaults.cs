using System.Drawing;

namespace MailChecker.Core.Skins;

/// <summary>The three built-in skins.</summary>
public static class SkinDefaults
{
	/// <summary>
	/// Each call builds new objects, so callers may edit the result without affecting other skins.
	/// </summary>
	public static SkinDefinition CreateModernRed() => new()
	{
		FormatVersion = 2,
		Name = "Rood",
		Author = "VelbeVel",
		Mail = "software@velbevel.nl",
		Website = "https://www.velbevel.nl",
		Description = "Rode skin met een kleurverloop.",
		WindowWidth = 400,
		WindowHeight = 265,
		BackgroundFile = "background.png",
		SoundFile = "newmsg.wav",
		FontName = "Segoe UI",
		TextColor = Color.FromArgb(255, 255, 255),
		SubTextColor = Color.FromArgb(215, 255, 255, 255),
		AccentColor = Color.FromArgb(255, 255, 255),
		LineColor = Color.FromArgb(70, 255, 255, 255),
		HoverColor = Color.FromArgb(255, 224, 224),
		ErrorColor = Color.FromArgb(255, 208, 208),

		UnreadCount = new SkinElement { X = 20, Y = 52, Width = 80, Height = 64, FontSize = 48, Bold = true, ColorRole = SkinColorRole.Accent, Align = TextAlign.Left, VAlign = TextVAlign.Middle },
		UnreadLabel = new SkinElement { Anchor = "unreadcount", AnchorGap = 4, X = 0, Y = 52, Width = 280, Height = 50, FontSize = 17, ColorRole = SkinColorRole.Text, VAlign = TextVAlign.Bottom, Text = "ongelezen bericht|ongelezen berichten" },
		Separator1 = new SkinElement { X = 20, Y = 123, Width = 360, Height = 1, ColorRole = SkinColorRole.Line },
		LastHeader = new SkinElement { X = 20, Y = 127, Width = 360, Height = 16, FontSize = 11.5f, Bold = true, ColorRole = SkinColorRole.SubText, Icon = "mail", IconSize = 14, IconGap = 8, Text = "LAATSTE BERICHT" },
		LastMeta = new SkinElement { X = 20, Y = 146, Width = 360, Height = 20, FontSize = 15, ColorRole = SkinColorRole.Text, Icon = "person", IconSize = 14, IconGap = 8 },
		Subject = new SkinElement { X = 42, Y = 169, Width = 338, Height = 57, FontSize = 16.5f, Bold = true, ColorRole = SkinColorRole.Text, VAlign = TextVAlign.Top, Lines = 3, AccentBar = true, AccentBarWidth = 2.5f, Indent = 12 },
		Separator2 = new SkinElement { X = 20, Y = 232, Width = 360, Height = 1, ColorRole = SkinColorRole.Line },
		CheckButton = new SkinElement { X = 20, Y = 238, Width = 150, Height = 22, FontSize = 14, Bold = true, ColorRole = SkinColorRole.Text, Icon = "refresh", IconSize = 14, IconGap = 7, ButtonStyle = SkinButtonStyle.Flat, Text = "Nu controleren" },
		NextCheck = new SkinElement { X = 180, Y = 239, Width = 200, Height = 20, FontSize = 13, ColorRole = SkinColorRole.SubText, Align = TextAlign.Right },

		Toad = new ToadSkin
		{
			Mode = ToadMode.Modern,
			Width = 320,
			Height = 100,
			BackgroundFile = "toad.png",
			Seconds = 7,
			Margin = 12,
			Title = new SkinElement { X = 62, Y = 12, Width = 232, Height = 20, FontSize = 15, Bold = true, ColorRole = SkinColorRole.Text },
			Text = new SkinElement { X = 62, Y = 34, Width = 244, Height = 50, FontSize = 13, ColorRole = SkinColorRole.Text, VAlign = TextVAlign.Top, Lines = 3 },
			Close = new SkinElement { X = 296, Y = 8, Width = 18, Height = 18, FontSize = 12, ColorRole = SkinColorRole.SubText, Icon = "close", IconSize = 11, IconGap = 0, Align = TextAlign.Center },
		},
	};

	/// <summary>
	/// Starts from the red skin so every position and the pop-up stay the same; only name,
	/// description and colours differ.
	/// </summary>
	public static SkinDefinition CreateModernGrey()
	{
		var grey = CreateModernRed();
		grey.Name = "Grijs";
		grey.Description = "Grijze skin met een kleurverloop en rode accenten.";
		grey.TextColor = Color.FromArgb(64, 64, 64);
		grey.SubTextColor = Color.FromArgb(96, 96, 96);
		grey.AccentColor = Color.FromArgb(217, 0, 0);
		// Alpha 40 on black gives faint separator lines on the light background.
		grey.LineColor = Color.FromArgb(40, 0, 0, 0);
		grey.HoverColor = Color.FromArgb(169, 0, 0);
		grey.ErrorColor = Color.FromArgb(169, 0, 0);
		return grey;
	}

	/// <summary>
	/// The classic skin; the positions of its elements are given by the caller.
	/// </summary>
	public static SkinDefinition CreateClassic(
		int unreadX, int unreadY, int infoX, int infoY, int lastX, int lastY, int buttonX, int buttonY)
	{
		// The classic skin draws no separators; its line colour is fully transparent and both
		// lines are hidden as well.
		var black = Color.FromArgb(0, 0, 0);
		var blue = Color.FromArgb(0, 0, 255);
		// The caller's positions tie groups together: the count and label share unreadX/unreadY,
		// and the header, subject and meta sit 15 px apart below lastX/lastY, e.g. lastY = 100
		// puts them at 100, 115 and 130.
		return new SkinDefinition
		{
			FormatVersion = 1,
			Name = "Klassiek",
			WindowWidth = 400,
			WindowHeight = 265,
			BackgroundFile = "background.bmp",
			SoundFile = "newmsg.mp3",
			FontName = "Segoe UI",
			TextColor = black,
			SubTextColor = black,
			AccentColor = blue,
			LineColor = Color.FromArgb(0, 0, 0, 0),
			HoverColor = Color.FromArgb(180, 0, 0),
			ErrorColor = Color.FromArgb(160, 0, 0),

			// The number is hidden (it's already in the label 'X new messages'),
			// so its X/Y are the same as those of that label below.
			UnreadCount = new SkinElement { Visible = false, X = unreadX, Y = unreadY, Width = 40, Height = 20, FontSize = 12 },
			UnreadLabel = new SkinElement { X = unreadX, Y = unreadY, Width = 245, Height = 20, FontSize = 12, VAlign = TextVAlign.Top, Text = "{n} ongelezen bericht|{n} ongelezen berichten" },
			Separator1 = new SkinElement { Visible = false, X = 0, Y = 0, Width = 1, Height = 1, ColorRole = SkinColorRole.Line },
			Separator2 = new SkinElement { Visible = false, X = 0, Y = 0, Width = 1, Height = 1, ColorRole = SkinColorRole.Line },
			NextCheck = new SkinElement { X = infoX, Y = infoY, Width = 330, Height = 20, FontSize = 12, VAlign = TextVAlign.Top },
			LastHeader = new SkinElement { X = lastX, Y = lastY, Width = 290, Height = 15, FontSize = 12, Bold = true, VAlign = TextVAlign.Top, Text = "Laatste bericht" },
			Subject = new SkinElement { X = lastX, Y = lastY + 15, Width = 290, Height = 15, FontSize = 12, Bold = true, Underline = true, ColorRole = SkinColorRole.Accent, VAlign = TextVAlign.Top, Lines = 1 },
			LastMeta = new SkinElement { X = lastX, Y = lastY + 30, Width = 290, Height = 15, FontSize = 12, VAlign = TextVAlign.Top },
			CheckButton = new SkinElement { X = buttonX, Y = buttonY, Width = 100, Height = 25, FontSize = 12, ButtonStyle = SkinButtonStyle.Windows, Align = TextAlign.Center, Text = "Nu controleren" },

			Toad = new ToadSkin
			{
				Mode = ToadMode.Classic,
				Width = 200,
				Height = 120,
				BackgroundFile = "toad.bmp",
				Seconds = 7,
				Margin = 5,
				Title = new SkinElement { X = 5, Y = 5, Width = 190, Height = 30, FontSize = 12, VAlign = TextVAlign.Top },
				Text = new SkinElement { X = 5, Y = 37, Width = 180, Height = 15, FontSize = 12, VAlign = TextVAlign.Top },
				Close = new SkinElement { X = 5, Y = 60, Width = 70, Height = 25, FontSize = 12, ButtonStyle = SkinButtonStyle.Windows, Align = TextAlign.Center, Text = "Sluiten" },
			},
		};
	}
}
