using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace MailChecker;

/// <summary>
/// De kleurkiezer van de skin-editor: een uitklapvenster met een kleurenpalet, de oorspronkelijke
/// kleur en doorzichtig, in plaats van de standaard kleurkeuze van de PropertyGrid.
/// </summary>
internal sealed class ModernColorEditor : UITypeEditor
{
    /// <summary>
    /// This flag makes Register run only once, so repeated calls do not add the editor attribute to
    /// Color again.
    /// </summary>
    private static bool _registered;

    /// <summary>Maakt deze kiezer de editor voor elke <see cref="Color"/> in een PropertyGrid.</summary>
    public static void Register()
    {
        if (_registered)
            return;
        TypeDescriptor.AddAttributes(typeof(Color), new EditorAttribute(typeof(ModernColorEditor), typeof(UITypeEditor)));
        _registered = true;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context) => UITypeEditorEditStyle.DropDown;

    public override bool GetPaintValueSupported(ITypeDescriptorContext? context) => true;

    public override void PaintValue(PaintValueEventArgs e)
    {
        if (e.Value is Color color)
        {
            using var brush = new SolidBrush(color);
            e.Graphics.FillRectangle(brush, e.Bounds);
        }
    }

    public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider provider, object? value)
    {
        // Without the editor service or a Color value, the value is returned unchanged.
        if (provider?.GetService(typeof(IWindowsFormsEditorService)) is not IWindowsFormsEditorService service
            || value is not Color original)
            return value;
        using var picker = new Picker(original, service);
        service.DropDownControl(picker);
        // Result starts as the original colour, so closing the drop-down without choosing leaves
        // the value as it was.
        return picker.Result;
    }

    /// <summary>Het uitklapvenster: een palet en twee knoppen.</summary>
    private sealed class Picker : UserControl
    {
        private const int Cell = 18;
        private const int Columns = 10;
        private static readonly Color[] Palette = BuildPalette();
        private readonly IWindowsFormsEditorService _service;
        private readonly ToolTip _tip = new();

        public Picker(Color original, IWindowsFormsEditorService service)
        {
            _service = service;
            Result = original;
            Font = Forms.UiKit.BaseFont;
            BackColor = SystemColors.Window;

            var width = Columns * Cell + 1;
            // The palette has 60 colours in 10 columns. That gives 6 rows: 6 × 18 + 1 = 109 high
            // and 10 × 18 + 1 = 181 wide. The extra pixel keeps the last grid line of
            // DrawRectangle inside the panel.
            var height = Palette.Length / Columns * Cell + 1;
            var swatches = new Panel { Bounds = new Rectangle(6, 6, width, height), Cursor = Cursors.Hand };
            swatches.Paint += (_, e) =>
            {
                for (var i = 0; i < Palette.Length; i++)
                {
                    var cell = new Rectangle(i % Columns * Cell, i / Columns * Cell, Cell, Cell);
                    using var brush = new SolidBrush(Palette[i]);
                    e.Graphics.FillRectangle(brush, cell);
                    // The current colour gets a black border. Colours are compared by ARGB, so a
                    // named colour and an unnamed one with the same value still match.
                    e.Graphics.DrawRectangle(Palette[i].ToArgb() == original.ToArgb() ? Pens.Black : SystemPens.Window, cell);
                }
            };
            swatches.MouseClick += (_, e) =>
            {
                var index = e.Y / Cell * Columns + e.X / Cell;
                // The column check stops a click in the extra right-hand pixel from wrapping to
                // the next row. At x = 180 the column is 10, and the click is ignored.
                if (e.X / Cell < Columns && index < Palette.Length)
                    Choose(Palette[index]);
            };
            _tip.SetToolTip(swatches, UiText.ColorPickTip);

            // Fixed places: the drop-down takes the size of this control as it is set here.
            var reset = new Button { Text = UiText.ColorOriginal, Bounds = new Rectangle(6, height + 12, width, 28) };
            reset.Click += (_, _) => Choose(original);
            var transparent = new Button { Text = UiText.ColorTransparent, Bounds = new Rectangle(6, height + 44, width, 28) };
            transparent.Click += (_, _) => Choose(Color.Transparent);
            Controls.AddRange(new Control[] { swatches, reset, transparent });
            // Width adds 6 pixels of margin on each side. Height adds 78 = 12 + 28 for the first
            // button, 4 + 28 for the second, and 6 at the bottom.
            Size = new Size(width + 12, height + 78);
        }

        public Color Result { get; private set; }

        private void Choose(Color color)
        {
            Result = color;
            _service.CloseDropDown();
        }

        /// <summary>A row of greys, then rows of hues from light to dark.</summary>
        private static Color[] BuildPalette()
        {
            var colors = new List<Color>();
            for (var i = 0; i < Columns; i++)
            {
                // The greys run from 255 down to 0 in integer steps. Column 1 gives 255 - 28 =
                // 227, and column 9 gives 0.
                var grey = 255 - i * 255 / (Columns - 1);
                colors.Add(Color.FromArgb(grey, grey, grey));
            }
            foreach (var (saturation, value) in new[] { (0.25, 1.0), (0.55, 1.0), (1.0, 0.9), (1.0, 0.65), (1.0, 0.4) })
            {
                // Each row steps the hue by 36 degrees, from 0 to 324. The hue stays below 360, so
                // the sector is 0 to 5.
                for (var i = 0; i < Columns; i++)
                    colors.Add(FromHsv(i * 360.0 / Columns, saturation, value));
            }
            return colors.ToArray();
        }

        private static Color FromHsv(double hue, double saturation, double value)
        {
            // For example, hue 36 with saturation 1.0 and value 0.9 gives sector 0.6, chroma 0.9
            // and x 0.54. That becomes RGB 230, 138, 0.
            var sector = hue / 60;
            var chroma = value * saturation;
            var x = chroma * (1 - Math.Abs(sector % 2 - 1));
            var (r, g, b) = (int)sector switch
            {
                0 => (chroma, x, 0.0),
                1 => (x, chroma, 0.0),
                2 => (0.0, chroma, x),
                3 => (0.0, x, chroma),
                4 => (x, 0.0, chroma),
                _ => (chroma, 0.0, x),
            };
            var m = value - chroma;
            return Color.FromArgb((int)Math.Round((r + m) * 255), (int)Math.Round((g + m) * 255), (int)Math.Round((b + m) * 255));
        }

        protected override void Dispose(bool disposing)
        {
            // The tooltip is not a child control, so it has to be disposed here.
            if (disposing)
                _tip.Dispose();
            base.Dispose(disposing);
        }
    }
}
