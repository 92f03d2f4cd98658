/*
 * Checks that SettingsStore saves AppSettings to a file in a temporary folder and loads them back
 * with the token kept only in protected form, and how it recovers from a broken or hand-edited
 * file.
 */
using MailChecker.Core.Settings;

namespace MailChecker.Tests.Core;

public class SettingsTests
{
    [Fact]
    public void SavedSettingsLoadBackWithTheTokenProtected()
    {
        using var temp = new TempFolder();
        var store = new SettingsStore(temp.Path);
        var protector = new PlainBase64Protector();
        var settings = AppSettings.CreateDefault("");
        settings.SetToken("geheim", protector);
        settings.NotificationType = NotificationKind.Balloon;
        settings.CheckIntervalMinutes = 15;
        store.Save(settings);
        // A second save onto the existing file must also succeed.
        store.Save(settings);

        var loaded = store.Load("");

        // The raw file must not contain the plain token, yet the same protector still reads it
        // back.
        Assert.DoesNotContain("geheim", File.ReadAllText(store.FilePath));
        Assert.Equal("geheim", loaded.GetToken(protector));
        Assert.Equal(NotificationKind.Balloon, loaded.NotificationType);
        Assert.Equal(15, loaded.CheckIntervalMinutes);
    }

    [Fact]
    public void BrokenFileGivesDefaultsAndKeepsACopy()
    {
        using var temp = new TempFolder();
        var store = new SettingsStore(temp.Path);
        File.WriteAllText(store.FilePath, "{ kapot");

        // Load's argument feeds the defaults: with "beta" the fresh settings have UpdateBeta on,
        // and nothing is linked.
        var loaded = store.Load("beta");

        Assert.True(loaded.UpdateBeta);
        Assert.False(loaded.IsLinked);
        // The unreadable content is kept beside the file under the extension .kapot.
        Assert.Equal("{ kapot", File.ReadAllText(store.FilePath + ".kapot"));
    }

    [Fact]
    public void HandEditedValuesAreNormalized()
    {
        using var temp = new TempFolder();
        var store = new SettingsStore(temp.Path);
        File.WriteAllText(store.FilePath, "{ \"CheckIntervalMinutes\": 7, \"SkinName\": \" \", \"UserName\": null }");

        var loaded = store.Load("");

        // An interval of 7 loads as 5, a blank skin name as Rood, a null user name as empty, and
        // the missing token as null.
        Assert.Equal(5, loaded.CheckIntervalMinutes);
        Assert.Equal("Rood", loaded.SkinName);
        Assert.Equal("", loaded.UserName);
        Assert.Null(loaded.GetToken(new PlainBase64Protector()));
    }
}
