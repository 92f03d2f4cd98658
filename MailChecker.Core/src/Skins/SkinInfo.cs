using System.IO;

namespace MailChecker.Core.Skins;

/// <summary>Korte beschrijving van een gevonden skin, voor keuzelijsten.</summary>
public sealed class SkinInfo
{
    public string Name { get; init; } = "";
    public string Folder { get; init; } = "";
    public bool IsBuiltIn { get; init; }

    /// <summary>De bewaarde naam van de skin: de mapnaam.</summary>
    public string Key => Path.GetFileName(Folder.TrimEnd('\\', '/'));

    public override string ToString() => Name;
}
