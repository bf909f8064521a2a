/*
 * Checks the save file's round trip and refusal when edited: each test restarts the data, sets
 * fields, saves game.sav, resets the managers and loads through the held instance.
 */
using System.IO;
using Xunit;

/// <summary>J24: the save files, written and read back, and refused when changed.</summary>
public class DataManagerTests : GameTest
{
    [Fact]
    public void SavedProgressIsLoadedBackAfterARestart()
    {
        var data = Manager<DataManager>.Instance;
        // The base constructor empties the data folder, so no save exists before Restart.
        Assert.False(data.Exists());
        data.Restart();
        data.FreeLightenings = 42;
        data.HighestScore = 1234;
        data.MusicMute = true;
        data.Language = Locale.zhTW;
        data.Save();

        Manager.ResetAllManagers();
        Assert.True(data.Exists());
        data.Load();

        Assert.Equal(42UL, data.FreeLightenings);
        Assert.Equal(1234UL, data.HighestScore);
        Assert.True(data.MusicMute);
        Assert.Equal(Locale.zhTW, data.Language);
    }

    [Fact]
    public void ChangedSaveFileIsRefused()
    {
        var data = Manager<DataManager>.Instance;
        data.Restart();
        data.FreeLightenings = 42;
        data.Save();
        var path = Path.Combine(Game.persistentDataPath, "game.sav");
        var bytes = File.ReadAllBytes(path);
        // XOR with 0x5a alters that byte whatever it held, so the file no longer matches what was
        // saved.
        bytes[bytes.Length - 36] ^= 0x5a;
        File.WriteAllBytes(path, bytes);

        Manager.ResetAllManagers();
        Assert.Throws<SavingCorruptException>(() => data.Load());
    }
}
