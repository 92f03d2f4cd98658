namespace MailChecker.Skinning;

/// <summary>Een klikbaar gebied van een getekende skin, met de naam van het onderdeel.</summary>
internal sealed class HitRegion
{
    public HitRegion(string name, Rectangle bounds)
    {
        Name = name;
        Bounds = bounds;
    }

    public string Name { get; }
    public Rectangle Bounds { get; }
}
