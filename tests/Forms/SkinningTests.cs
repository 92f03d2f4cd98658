/*
 * Renders skins into bitmaps and checks where pixels land and which hit regions the renderer
 * returns. The label under test is drawn in lime and found by scanning for green pixels in its
 * rows, which shows how anchoring moves it with the width of the unread count. Other tests compare
 * region bounds and names for plain and full mail states and for the notification window, and
 * check the what's new text for several last-run versions.
 */
using MailChecker.Core.Skins;
using MailChecker.Forms;
using MailChecker.Skinning;

namespace MailChecker.Tests.Forms;

public class SkinningTests
{
    /// <summary>Where the first mostly green pixel stands in the rows of an element, or -1.</summary>
    private static int FirstGreen(Bitmap bitmap, SkinElement element)
    {
        // Scans column by column from the left, so the result is the leftmost green column in the
        // element's rows. Lime (0, 255, 0) easily passes the 40 margin.
        for (var x = 0; x < bitmap.Width; x++)
            for (var y = element.Y; y < element.Y + element.Height; y++)
                if (bitmap.GetPixel(x, y) is var pixel && pixel.G > pixel.R + 40)
                    return x;
        return -1;
    }

    private static (Bitmap Bitmap, List<HitRegion> Regions) Draw(SkinDefinition skin, MailState state)
    {
        // The assets come from the shipped "Rood" folder, whatever skin is passed in.
        skin.FolderPath = Path.Combine(TestConfig.BuiltInSkins, "Rood");
        using var assets = SkinAssets.Load(skin);
        var bitmap = new Bitmap(skin.WindowWidth, skin.WindowHeight);
        using var g = Graphics.FromImage(bitmap);
        return (bitmap, SkinRenderer.Draw(g, bitmap.Size, skin, assets, state, 1f, null));
    }

    private static SkinDefinition GreenLabel(string anchor)
    {
        var skin = SkinDefaults.CreateModernRed();
        skin.UnreadLabel.Anchor = anchor;
        skin.UnreadLabel.ColorRole = SkinColorRole.Custom;
        // Lime makes the label's pixels the ones FirstGreen looks for.
        skin.UnreadLabel.CustomColor = Color.Lime;
        return skin;
    }

    [Fact]
    public void AnchoredLabelFollowsTheEndOfTheCount()
    {
        // Anchors written in lower and in mixed case both have to follow the count. The rows
        // always come from a skin built the same way, because the anchor does not move the label
        // up or down.
        var one = FirstGreen(Draw(GreenLabel("unreadcount"), new MailState { Unread = 1 }).Bitmap, GreenLabel("").UnreadLabel);
        var many = FirstGreen(Draw(GreenLabel("UnreadCount"), new MailState { Unread = 10 }).Bitmap, GreenLabel("").UnreadLabel);
        var loose = FirstGreen(Draw(GreenLabel(""), new MailState { Unread = 10 }).Bitmap, GreenLabel("").UnreadLabel);

        Assert.InRange(one, 30, 90);
        // Two digits push the label more than 15 pixels further right than one digit does.
        Assert.True(many > one + 15, $"{many} na {one}");
        // An unanchored label starts near the left edge.
        Assert.InRange(loose, 0, 10);
    }

    [Fact]
    public void OnlyWhatCanBeClickedGivesARegion()
    {
        var plain = Draw(SkinDefaults.CreateModernRed(), new MailState()).Regions;
        var full = Draw(SkinDefaults.CreateModernRed(), new MailState { HasMessage = true, StatusClickable = true }).Regions;

        Assert.Equal(new Rectangle(20, 238, 150, 22), plain.Single().Bounds);
        Assert.Equal("checkbutton", plain.Single().Name);
        // Regions come back in this order, and the subject and status ones appear only when the
        // message and status can be clicked.
        Assert.Equal(new[] { "subject", "checkbutton", "nextcheck" }, full.Select(r => r.Name));

        var skin = SkinDefaults.CreateModernRed();
        using var assets = new SkinAssets();
        using var bitmap = new Bitmap(640, 200);
        using var g = Graphics.FromImage(bitmap);
        var toad = SkinRenderer.DrawToad(g, bitmap.Size, skin, assets, "Titel", "Tekst", 2f, "close");
        // At scale 2 the close box is 36 pixels square and ends 12 pixels from the 640-pixel right
        // edge.
        Assert.Equal(new Rectangle(592, 16, 36, 36), toad.Single(r => r.Name == "close").Bounds);
    }

    [Fact]
    public void WhatsNewShowsTheEntriesSinceTheLastRun()
    {
        Assert.StartsWith("Nieuw in 1.1.0\n- De menu's", WhatsNewForm.BuildText(null));
        Assert.Equal(WhatsNewForm.BuildText(null), WhatsNewForm.BuildText("1.0.5"));
        // No run yet and last run 1.0.5 give the same text, while last run 1.1.0 gives nothing.
        Assert.Equal("", WhatsNewForm.BuildText("1.1.0"));
    }
}
