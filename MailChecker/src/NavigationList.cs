/*
 * Owner-drawn ListBox that paints every row itself: a flat grey background, a pink fill and a
 * short accent bar for the selected row, and left-aligned text. Row height follows the font, and
 * text that does not fit ends in an ellipsis.
 */
namespace MailChecker.Forms;

/// <summary>Een modern ogende owner-drawn keuzelijst voor instellingen.</summary>
internal sealed class NavigationList : ListBox
{
    public NavigationList()
    {
        DrawMode = DrawMode.OwnerDrawFixed;
        BorderStyle = BorderStyle.None;
        BackColor = Color.FromArgb(243, 243, 243);
        IntegralHeight = false;
        ItemHeight = 40;
        Font = UiKit.BaseFont;
    }

    protected override void OnFontChanged(EventArgs e)
    {
        base.OnFontChanged(e);
        // Keeps rows in proportion to the font, with a floor of 30 pixels. For example, a font 15
        // pixels high gives 15 × 2.6 = 39.
        ItemHeight = Math.Max(30, (int)(Font.GetHeight() * 2.6f));
    }

    protected override void OnDrawItem(DrawItemEventArgs e)
    {
        // Windows can raise DrawItem with index -1, for example when the list is empty, and then
        // there is no item to read.
        if (e.Index < 0)
        {
            return;
        }
        var selected = (e.State & DrawItemState.Selected) != 0;

        using (var backgroundBrush = new SolidBrush(selected ? Color.FromArgb(251, 228, 226) : BackColor))
        {
            e.Graphics.FillRectangle(backgroundBrush, e.Bounds);
        }

        if (selected)
        {
            using var brush = new SolidBrush(UiKit.AccentColor);
            // The bar is 60% of the row height, centred vertically and 4 pixels in from the left.
            // A 40-pixel row gives a 24-pixel bar that starts 8 pixels down.
            var barHeight = e.Bounds.Height * 6 / 10;
            e.Graphics.FillRectangle(brush, e.Bounds.X + 4, e.Bounds.Y + (e.Bounds.Height - barHeight) / 2, 4, barHeight);
        }

        var text = Items[e.Index]?.ToString() ?? "";
        // Text starts 20 pixels in, clear of the selection bar, and keeps a 4-pixel right margin.
        var textBounds = new Rectangle(e.Bounds.X + 20, e.Bounds.Y, e.Bounds.Width - 24, e.Bounds.Height);
        // NoPrefix stops an ampersand in an item name from becoming a mnemonic underline.
        TextRenderer.DrawText(
            e.Graphics,
            text,
            Font,
            textBounds,
            Color.FromArgb(32, 32, 32),
            TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
    }
}
