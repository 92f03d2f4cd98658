/*
 * Exercises the skin code: SkinLoader reads a skin folder's settings.ini in the classic or the
 * versioned format, SkinWriter turns a skin back into ini text, SkinStore lists, copies, saves and
 * deletes skins across the built-in folder and a user folder, and SkinPackage zips a skin and
 * imports it into the store. Comparing ToIniText output is how these tests check that two skins
 * hold the same values. Several tests cover refusals: a missing background, paths that leave the
 * skin folder, changes to built-in skins, and archives with subfolders or unexpected files.
 */
using System.IO.Compression;
using System.Text;
using MailChecker.Core.Skins;
using MailChecker.Core.Util;

namespace MailChecker.Tests.Core;

public class SkinTests
{
    /// <summary>
    /// Creating the store does not create the user folder; the bad-archive test relies on that.
    /// </summary>
    private static SkinStore Store(TempFolder temp) => new(TestConfig.BuiltInSkins, temp.File("user"));

    [Fact]
    public void BuiltInModernSkinsLoadAsTheirDefaults()
    {
        // The second argument marks the folder as built-in, which then shows in IsBuiltIn.
        var rood = SkinLoader.Load(Path.Combine(TestConfig.BuiltInSkins, "Rood"), true);
        var grijs = SkinLoader.Load(Path.Combine(TestConfig.BuiltInSkins, "Grijs"), true);

        Assert.Equal(SkinWriter.ToIniText(SkinDefaults.CreateModernRed()), SkinWriter.ToIniText(rood));
        Assert.Equal(SkinWriter.ToIniText(SkinDefaults.CreateModernGrey()), SkinWriter.ToIniText(grijs));
        Assert.True(rood.IsBuiltIn);
    }

    [Fact]
    public void ClassicFormatReadsPositionsAndLatin1Names()
    {
        using var temp = new TempFolder();
        // The classic format has no [skin] version; the name is written in ISO-8859-1, so é must
        // be decoded as Latin-1, not UTF-8.
        File.WriteAllBytes(temp.File("settings.ini"),
            Encoding.GetEncoding("ISO-8859-1").GetBytes("[general]\r\nname=Café\r\n[laatstebericht]\r\nleft=50\r\ntop=100\r\n"));
        // One byte is enough, because the loader only needs the background file to exist.
        File.WriteAllBytes(temp.File("background.bmp"), [1]);

        var skin = SkinLoader.Load(temp.Path, false);

        Assert.Equal("Café", skin.Name);
        Assert.Equal(1, skin.FormatVersion);
        Assert.Equal(ToadMode.Classic, skin.Toad.Mode);
        // Only the header position is given; the subject and meta rows follow at 15 and 30 below
        // it, so top=100 gives 115 and 130, and the unread count is hidden in this format.
        Assert.Equal((50, 100, 115, 130), (skin.LastHeader.X, skin.LastHeader.Y, skin.Subject.Y, skin.LastMeta.Y));
        Assert.False(skin.UnreadCount.Visible);
    }

    [Fact]
    public void WriterRoundTripKeepsEveryValue()
    {
        using var temp = new TempFolder();
        var skin = SkinDefaults.CreateModernGrey();
        // Values the defaults do not use, such as a custom colour with alpha 128 and an anchor, so
        // the round trip covers them too.
        skin.Subject.ColorRole = SkinColorRole.Custom;
        skin.Subject.CustomColor = Color.FromArgb(128, 10, 20, 30);
        skin.NextCheck.Anchor = "checkbutton";
        skin.Toad.Mode = ToadMode.Classic;
        SkinWriter.Save(skin, temp.Path);
        // A background file is added so that Load accepts the folder.
        File.WriteAllBytes(temp.File("background.png"), [1]);

        var loaded = SkinLoader.Load(temp.Path, false);

        Assert.Equal(SkinWriter.ToIniText(skin), SkinWriter.ToIniText(loaded));
    }

    [Fact]
    public void LoaderRefusesAMissingBackgroundAndUnsafeFileNames()
    {
        using var temp = new TempFolder();
        // A background path climbing out of the folder fails like a missing file, with a message
        // naming the achtergrond; the colour #12345 has only five digits.
        File.WriteAllText(temp.File("settings.ini"), "[skin]\nversion=2\n[window]\nbackground=..\\..\\evil.exe\n[colors]\ntext=text\nsubtext=#12345\n");

        var error = Assert.Throws<SkinException>(() => SkinLoader.Load(temp.Path, false));
        Assert.Contains("achtergrond", error.Message);

        File.AppendAllText(temp.File("settings.ini"), "[sound]\nfile=../x/ping.wav\n");
        // The sound path ../x/ping.wav is cut to its file name, and once the background points at
        // a real bg.png the skin loads.
        File.WriteAllText(temp.File("settings.ini"), File.ReadAllText(temp.File("settings.ini")).Replace("evil.exe", "bg.png"));
        File.WriteAllBytes(temp.File("bg.png"), [1]);
        var skin = SkinLoader.Load(temp.Path, false);
        Assert.Equal("bg.png", skin.BackgroundFile);
        Assert.Equal("ping.wav", skin.SoundFile);
        // The invalid subtext colour falls back to the red default.
        Assert.Equal(SkinDefaults.CreateModernRed().SubTextColor, skin.SubTextColor);
    }

    [Fact]
    public void StoreListsLoadsCopiesSavesAndDeletes()
    {
        using var temp = new TempFolder();
        var store = Store(temp);
        var rood = store.Load("Rood");

        // The copy keeps the name Rood but gets the first free key, Rood (2), since the built-in
        // Rood holds the plain one.
        var copy = store.CreateCopy(rood, "Rood");
        copy.AccentColor = Color.FromArgb(1, 2, 3);
        store.Save(copy);
        var copyInfo = store.List().Single(s => !s.IsBuiltIn);

        // Both skins named Rood are listed, the built-in one and the copy, here in name order.
        Assert.Equal(new[] { "Grijs", "Klassiek", "Rood", "Rood" }, store.List().Select(s => s.Name));
        Assert.Equal("Rood (2)", copyInfo.Key);
        Assert.Equal(Color.FromArgb(1, 2, 3).ToArgb(), store.Load("Rood (2)").AccentColor.ToArgb());
        // The copy brings the skin's files along, such as toad.png.
        Assert.True(File.Exists(Path.Combine(copyInfo.Folder, "toad.png")));

        store.Delete(copyInfo);
        Assert.DoesNotContain(store.List(), s => !s.IsBuiltIn);
    }

    [Fact]
    public void StoreFallsBackAndRefusesBuiltInChanges()
    {
        using var temp = new TempFolder();
        var store = Store(temp);

        // A key with ../ is reduced to Rood without a warning; an unknown key falls back to Grijs
        // with a warning that names it.
        var skin = store.LoadOrFallback("../Rood", out var warning);
        var fallback = store.LoadOrFallback("Bestaat niet", out var missing);

        Assert.Equal("Rood", skin.Name);
        Assert.Null(warning);
        Assert.Equal("Grijs", fallback.Name);
        Assert.Contains("Bestaat niet", missing);
        // Saving or deleting a built-in skin throws, and so does deleting a folder outside the
        // user root even when it is marked as not built-in.
        Assert.Throws<SkinException>(() => store.Save(skin));
        Assert.Throws<SkinException>(() => store.Delete(store.List()[0]));
        Assert.Throws<SkinException>(() => store.Delete(new SkinInfo { Folder = temp.File("elders"), IsBuiltIn = false }));
        Assert.Equal("a_b", SkinStore.SafeFolderName("a/b"));
    }

    [Fact]
    public void PackageExportsAndImportsASkin()
    {
        using var temp = new TempFolder();
        var store = Store(temp);
        var package = temp.File("rood.mcskin");
        Directory.CreateDirectory(temp.File("extra"));
        File.WriteAllText(temp.File("notes.exe"), "x");

        SkinPackage.Export(Path.Combine(TestConfig.BuiltInSkins, "Rood"), package);
        var imported = SkinPackage.Import(package, store);
        // Importing the same package twice gives Rood (2) and then Rood (3).
        var again = SkinPackage.Import(package, store);

        using (var zip = ZipFile.OpenRead(package))
            Assert.Equal(new[] { "background.png", "newmsg.wav", "settings.ini", "toad.png" }, zip.Entries.Select(e => e.Name).OrderBy(n => n));
        Assert.Equal(Path.Combine(store.UserRoot, "Rood (2)"), imported.FolderPath);
        Assert.Equal("Rood (3)", Path.GetFileName(again.FolderPath));
        Assert.False(imported.IsBuiltIn);
    }

    [Theory]
    [InlineData("sub/settings.ini")]
    [InlineData("run.exe")]
    [InlineData("note.txt")]
    public void PackageImportRefusesBadArchives(string entryName)
    {
        using var temp = new TempFolder();
        var package = temp.File("bad.mcskin");
        // Each archive holds one entry that must be refused: one in a subfolder, an executable, or
        // an unknown file type.
        using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
        {
            using var writer = new StreamWriter(zip.CreateEntry(entryName).Open());
            writer.Write("[skin]\nversion=2\n");
        }

        Assert.Throws<SkinException>(() => SkinPackage.Import(package, Store(temp)));
        // A refused import leaves nothing behind, not even the user folder.
        Assert.False(Directory.Exists(temp.File("user")));
    }
}
