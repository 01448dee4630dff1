/*
 * Writes one save in each format to a temporary folder, all built from the same game data. Each
 * test checks that the reader yields the name its format carries, the same header and the same
 * entry count. xUnit makes a new instance for each test, so every test gets its own folder, which
 * Dispose deletes with its contents.
 */
using System;
using System.IO;
using System.Xml.Linq;
using MMXSaveGameConverter;
using Xunit;

public sealed class FileReaderTests : IDisposable
{
    /// <summary>
    /// Not a whole image: AssertReads never reads a screenshot, so these bytes only fill the PNG
    /// part of each layout.
    /// </summary>
    static readonly byte[] Png = { 0x89, (byte) 'P', (byte) 'N', (byte) 'G' };

    readonly string _folder = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    [Fact]
    public void LgsTakesItsNameFromTheFile()
    {
        var path = Path.Combine(_folder, "Quick.lgs");
        File.WriteAllBytes(path, GameData("2024-03-05 18:30"));
        File.WriteAllBytes(Path.ChangeExtension(path, ".png"), Png);
        AssertReads(new LgsFileReader(path), "Quick");
    }

    [Fact]
    public void SavHasTheScreenshotAfterTheData()
    {
        var path = Path.Combine(_folder, "Auto.sav");
        File.WriteAllBytes(path, Sav("2024-03-05 18:30"));
        AssertReads(new SavFileReader(path), "Auto");
    }

    [Fact]
    public void SaveHasItsNameInFrontOfASav()
    {
        var path = Path.Combine(_folder, "slot1.save");
        using (var writer = new BinaryWriter(File.Create(path)))
        {
            writer.Write("Before the dragon");
            // Write(byte[]) adds no length, so the file is the length-prefixed name followed by
            // exactly the bytes of a .sav.
            writer.Write(Sav("2024-03-05 18:30"));
        }
        AssertReads(new SaveFileReader(path), "Before the dragon");
    }

    [Fact]
    public void XmlHoldsBothPartsInBase64()
    {
        var path = Path.Combine(_folder, "slot2.xml");
        new XElement("SaveGame", new XAttribute("Name", "In the tower"),
            new XElement("Data", Convert.ToBase64String(GameData("2024-03-05 18:30"))),
            new XElement("Screenshot", Convert.ToBase64String(Png))).Save(path);
        AssertReads(new XmlFileReader(path), "In the tower");
    }

    [Fact]
    public void TimeThatDoesNotParseIsRejected()
    {
        var path = Path.Combine(_folder, "Broken.sav");
        File.WriteAllBytes(path, Sav("yesterday"));
        var item = new SaveGameViewItem();
        // The time text doesn't match yyyy-MM-dd HH:mm, so SetMeta is expected to throw and leave
        // the item without file meta.
        Assert.Throws<InvalidDataException>(() => new SavFileReader(path).SetMeta(item));
        Assert.Null(item.FileMeta);
    }

    static void AssertReads(FileReaderBase reader, string name)
    {
        var item = new SaveGameViewItem();
        reader.SetMeta(item);
        Assert.Equal(name, item.FileMeta.Name);
        Assert.Equal(new DateTime(2024, 3, 5, 18, 30, 0), item.SaveMeta.Time);
        Assert.Equal(TimeSpan.FromMinutes(95), item.SaveMeta.PlayTime);
        Assert.Equal(7, item.SaveMeta.SaveNumber);
        // A fresh state has no part read, so ReadSaveGame must read the header itself before the
        // body, whose two entries give Count 2.
        using (var state = reader.Read())
            Assert.Equal(2, reader.ReadSaveGame(state, item.SaveMeta).Count);
    }

    static byte[] Sav(string time)
    {
        var data = GameData(time);
        var stream = new MemoryStream();
        using (var writer = new BinaryWriter(stream))
        {
            writer.Write(data);
            writer.Write(Png.Length);
            writer.Write(Png);
        }
        return stream.ToArray();
    }

    /// <summary>
    /// The header holds the time text, 95 minutes as ticks and save number 7. The body holds two
    /// entries, "party" and "map", of three bytes each; these are the values AssertReads checks.
    /// </summary>
    static byte[] GameData(string time)
    {
        var stream = new MemoryStream();
        using (var writer = new BinaryWriter(stream))
        {
            writer.Write(time);
            writer.Write(TimeSpan.FromMinutes(95).Ticks);
            writer.Write(7);
            writer.Write(2);
            foreach (var key in new[] { "party", "map" })
            {
                writer.Write(key);
                writer.Write(3);
                writer.Write(new byte[] { 1, 2, 3 });
            }
        }
        return stream.ToArray();
    }
}
