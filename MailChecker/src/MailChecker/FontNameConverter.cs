using System.ComponentModel;
using System.Drawing.Text;

namespace MailChecker;

/// <summary>
/// Biedt de geïnstalleerde lettertypen aan als keuzelijst in de skin-editor. Named by the skin
/// classes as "MailChecker.FontNameConverter, MailChecker".
/// </summary>
internal sealed class FontNameConverter : StringConverter
{
    public override bool GetStandardValuesSupported(ITypeDescriptorContext? context) => true;

    /// <summary>Not exclusive, so a font that is not installed here can still be typed in.</summary>
    public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context) => false;

    /// <summary>An empty entry first: for an element it means the font of the skin.</summary>
    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext? context)
    {
        using var fonts = new InstalledFontCollection();
        return new(fonts.Families.Select(f => f.Name).Prepend(string.Empty).ToArray());
    }
}
