using MailChecker.Core.Skins;

namespace MailChecker.Skinning;

/// <summary>Het getekende venster van een skin, met aanwijzen en klikken per onderdeel.</summary>
internal sealed class SkinCanvas : Control
{
    private List<HitRegion> _regions = [];
    private string? _hover;

    /// <summary>From skin units (100%) to screen pixels, as ToadForm does it.</summary>
    private readonly float _scale;

    public SkinCanvas()
    {
        SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
            | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        using var graphics = Graphics.FromHwnd(IntPtr.Zero);
        _scale = graphics.DpiX / 96f;
    }

    public SkinDefinition? Skin { get; set; }
    public SkinAssets? Assets { get; set; }
    public MailState State { get; set; } = new();

    /// <summary>De grootte van de skin op dit scherm.</summary>
    public Size DesiredSize => Skin is null
        ? Size.Empty
        : new Size((int)Math.Round(Skin.WindowWidth * _scale), (int)Math.Round(Skin.WindowHeight * _scale));

    /// <summary>Geeft de naam van het aangeklikte onderdeel, bijvoorbeeld <c>checkbutton</c>.</summary>
    public event Action<string>? RegionClicked;

    protected override void OnPaint(PaintEventArgs e)
    {
        if (Skin is null || Assets is null)
            return;
        _regions = SkinRenderer.Draw(e.Graphics, ClientSize, Skin, Assets, State, _scale, _hover);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        var hovered = _regions.LastOrDefault(r => r.Bounds.Contains(e.Location))?.Name;
        Cursor = hovered is null ? Cursors.Default : Cursors.Hand;
        if (hovered != _hover)
        {
            _hover = hovered;
            Invalidate();
        }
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
        var name = _regions.LastOrDefault(r => r.Bounds.Contains(e.Location))?.Name;
        if (e.Button == MouseButtons.Left && name is not null)
            RegionClicked?.Invoke(name);
    }
}
