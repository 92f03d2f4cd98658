/*
 * Shows a topmost new-mail notification at the bottom right of the primary screen's work area
 * without taking focus. Once shown, it counts down one second per tick while the mouse is outside
 * it and closes at zero. In classic mode it is built from ordinary labels and a button over an
 * optional stretched background. In the other modes the skin renderer paints it and returns hit
 * regions that drive hover highlighting and clicks. Skin sizes and positions are multiplied by the
 * desktop DPI factor, and the form disposes the image set it is given.
 */
using MailChecker.Core.Skins;
using MailChecker.Native;
using MailChecker.Skinning;

namespace MailChecker.Forms;

/// <summary>
/// De melding die in de skin wordt getekend: een venster rechtsonder dat
/// aftelt en bij een klik of na tijd verdwijnt.
/// </summary>
/// <remarks>
/// Het venster mag de focus nooit afpakken: een melding mag nooit tussen
/// iemand en zijn typwerk verschijnen of die verstoren.
/// </remarks>
internal sealed class ToadForm : Form
{
    /// <summary>WS_EX_NOACTIVATE: kan nooit het venster met de focus worden.</summary>
    private const int WsExNoActivate = 0x08000000;

    /// <summary>
    /// The tool-window extended style keeps the notification off the taskbar and out of Alt+Tab
    /// switching.
    /// </summary>
    private const int WsExToolWindow = 0x00000080;

    private readonly SkinDefinition _skin;
    /// <summary>Owned by the notification and disposed with it, so a caller hands it a set of its own.</summary>
    private readonly SkinAssets _assets;
    private readonly string _title;
    private readonly string _text;
    private readonly Action _open;
    /// <summary>
    /// Ticks once a second. Each tick with the mouse outside the window takes one second off.
    /// </summary>
    private readonly System.Windows.Forms.Timer _timer = new() { Interval = 1000 };
    private int _secondsLeft;
    /// <summary>
    /// Only created in classic mode. In rendered mode it stays null and the timer only counts.
    /// </summary>
    private Label? _countdown;

    /// <summary>Het actieve element onder de muis, of <c>null</c>.</summary>
    private string? _hover;
    /// <summary>
    /// Hit regions from the last paint. The list is empty until the first paint, so mouse events
    /// before then find nothing.
    /// </summary>
    private List<HitRegion> _regions = [];

    /// <summary>Factor van skin-eenheden naar bitmappixels.</summary>
    /// <remarks>
    /// 1,0 bij 100% schaal; bij een hogere schaal wordt alles geschaald zodat
    /// de melding meegroeit met Windows.
    /// </remarks>
    private float _scale = 1f;

    public ToadForm(SkinDefinition skin, SkinAssets assets, string title, string text, Action open)
    {
        _skin = skin;
        _assets = assets;
        _title = title;
        _text = text;
        _open = open;
        // The countdown lasts at least 2 seconds, so a skin value of 0 or 1 still gives 2.
        _secondsLeft = Math.Max(2, skin.Toad.Seconds);

        // Automatic scaling is off because every size is scaled by hand with _scale.
        AutoScaleMode = AutoScaleMode.None;
        ShowInTaskbar = false;
        TopMost = true;
        StartPosition = FormStartPosition.Manual;
        DoubleBuffered = true;
        SetStyle(ControlStyles.ResizeRedraw, true);
        Icon = TrayIconFactory.LoadAppIcon(SystemInformation.SmallIconSize.Width);

        // For example, 144 DPI gives 1.5, so a 300 × 100 notification in skin units becomes 450 ×
        // 150 pixels.
        _scale = CurrentScreenDpi() / 96f;

        var size = new Size((int)Math.Round(skin.Toad.Width * _scale), (int)Math.Round(skin.Toad.Height * _scale));
        if (skin.Toad.Mode == ToadMode.Classic)
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Text = "Nieuw bericht";
            ClientSize = size;
            BuildClassicControls();
        }
        else
        {
            FormBorderStyle = FormBorderStyle.None;
            ClientSize = size;
        }

        // The timer is only wired here. OnShown starts it after the window is positioned.
        _timer.Tick += (_, _) => OnTimer();
    }

    /// <summary>De DPI van het bureaublad.</summary>
    private static int CurrentScreenDpi()
    {
        // A Graphics for handle zero measures the desktop, which gives the DPI before this window
        // has a handle of its own.
        using var graphics = Graphics.FromHwnd(IntPtr.Zero);
        return (int)graphics.DpiX;
    }

    protected override bool ShowWithoutActivation => true;

    protected override CreateParams CreateParams
    {
        get
        {
            var createParams = base.CreateParams;
            // Adds the no-activate and tool-window styles to the ones the base form already sets.
            createParams.ExStyle |= WsExNoActivate | WsExToolWindow;
            return createParams;
        }
    }

    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        // Falls back to the first screen when no primary screen is reported. The working area
        // excludes the taskbar.
        var area = (Screen.PrimaryScreen ?? Screen.AllScreens[0]).WorkingArea;
        var margin = (int)Math.Round(_skin.Toad.Margin * _scale);
        // For example, a work area with its right edge at 1920, a width of 450 and a margin of 12
        // at scale 1.5 (18 pixels) gives X = 1920 − 450 − 18 = 1452.
        Location = new Point(area.Right - Width - margin, area.Bottom - Height - margin);
        _timer.Start();
    }

    private void OnTimer()
    {
        // Zolang de muis boven de melding staat, telt die niet af: zo
        // verdwijnt de melding nooit terwijl je aan het kijken bent.
        if (ClientRectangle.Contains(PointToClient(Cursor.Position)))
        {
            return;
        }

        _secondsLeft--;
        if (_countdown is not null)
        {
            _countdown.Text = CountdownText();
        }

        // Closing at zero or below covers a counter that started at the minimum of 2 and reached
        // zero after two ticks.
        if (_secondsLeft <= 0)
        {
            Close();
        }
    }

    /// <summary>
    /// Uses the singular wording only for exactly one second.
    /// </summary>
    private string CountdownText()
        => _secondsLeft == 1
            ? "Dit venster sluit over 1 seconde."
            : string.Format("Dit venster sluit over {0} seconden.", _secondsLeft);

    protected override void OnPaint(PaintEventArgs e)
    {
        if (_skin.Toad.Mode == ToadMode.Classic)
        {
            base.OnPaint(e);
            return;
        }

        // Each paint stores the regions it returns, so hit testing matches what was last drawn.
        _regions = SkinRenderer.DrawToad(e.Graphics, ClientSize, _skin, _assets, _title, _text, _scale, _hover);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        if (_skin.Toad.Mode == ToadMode.Classic)
        {
            return;
        }

        // Where regions overlap, the last matching one in the list wins.
        var hovered = _regions.LastOrDefault(r => r.Bounds.Contains(e.Location))?.Name;
        // Repaints only when the element under the mouse changes, not on every move.
        if (hovered != _hover)
        {
            _hover = hovered;
            Invalidate();
        }

        Cursor = Cursors.Hand;
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        base.OnMouseLeave(e);
        if (_hover is not null)
        {
            _hover = null;
            Invalidate();
        }
    }

    protected override void OnMouseClick(MouseEventArgs e)
    {
        base.OnMouseClick(e);
        if (_skin.Toad.Mode == ToadMode.Classic || e.Button != MouseButtons.Left)
        {
            return;
        }

        // A left click anywhere except on a region named "close", including empty areas, runs the
        // open action. Every left click then closes the window.
        var action = _regions.LastOrDefault(r => r.Bounds.Contains(e.Location))?.Name;
        if (action != "close")
        {
            _open();
        }

        Close();
    }

    /// <summary>Bouw de klassieke weergave met gewone besturingselementen.</summary>
    private void BuildClassicControls()
    {
        // With a background image, the controls are parented to the PictureBox, so the transparent
        // label backgrounds show the image.
        Control host = this;
        var toad = _skin.Toad;

        if (_assets.ToadBackground is not null)
        {
            // The image is stretched to its own pixel size times the DPI factor, not to the window
            // size.
            var background = new PictureBox
            {
                Image = _assets.ToadBackground,
                SizeMode = PictureBoxSizeMode.StretchImage,
                Location = Point.Empty,
                Size = new Size(
                    (int)Math.Round(_assets.ToadBackground.Width * _scale),
                    (int)Math.Round(_assets.ToadBackground.Height * _scale))
            };
            Controls.Add(background);
            host = background;
        }

        var titleLabel = MakeLabel(toad.Title, _title);
        // The body label shows the countdown text, which OnTimer then updates each second.
        _countdown = MakeLabel(toad.Text, CountdownText());

        var close = new Button
        {
            Text = toad.Close.Text.Length > 0 ? toad.Close.Text : "Sluiten",
            Font = FontHelper.Create(
                toad.Close.FontName.Length > 0 ? toad.Close.FontName : _skin.FontName,
                toad.Close.FontSize * _scale,
                toad.Close.Bold,
                toad.Close.Italic,
                toad.Close.Underline),
            Location = new Point((int)Math.Round(toad.Close.X * _scale), (int)Math.Round(toad.Close.Y * _scale)),
            Size = new Size((int)Math.Round(toad.Close.Width * _scale), (int)Math.Round(toad.Close.Height * _scale))
        };
        close.Parent = host;
        close.Click += (_, _) => Close();

        titleLabel.Cursor = Cursors.Hand;
        // Only the title label opens mail. A click there runs the open action and then closes the
        // window.
        titleLabel.Click += (_, _) =>
        {
            _open();
            Close();
        };

        Label MakeLabel(SkinElement element, string text)
        {
            return new Label
            {
                Text = text,
                Font = FontHelper.Create(
                    element.FontName.Length > 0 ? element.FontName : _skin.FontName,
                    element.FontSize * _scale,
                    element.Bold,
                    element.Italic,
                    element.Underline),
                AutoSize = false,
                BackColor = Color.Transparent,
                ForeColor = SkinRenderer.ElementColor(_skin, element),
                Location = new Point((int)Math.Round(element.X * _scale), (int)Math.Round(element.Y * _scale)),
                Size = new Size((int)Math.Round(element.Width * _scale), (int)Math.Round(element.Height * _scale)),
                Parent = host
            };
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _timer.Dispose();
            // Disposes the image set handed to the constructor, so a caller must not use that set
            // afterwards.
            _assets.Dispose();
        }

        base.Dispose(disposing);
    }
}
