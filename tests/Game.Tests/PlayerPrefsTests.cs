using System;
using System.IO;
using System.Reflection;
using Xunit;

public class PlayerPrefsTests
{
    /// <summary>
    /// Drops the settings held in memory, as a new process starts without them, so the next access
    /// loads them from the save folder.
    /// </summary>
    static void ForgetLoadedPrefs()
    {
        typeof(NorbeVexPlayerPrefs).GetField("json", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    [Fact]
    public void SavedPrefsComeBackInAFreshLoadAndTheLoadKeepsABackup()
    {
        string dir = TestGame.Reset();
        ForgetLoadedPrefs();

        // No file yet: every key is missing and the getters give their defaults.
        Assert.False(NorbeVexPlayerPrefs.HasKey("Volume"));
        Assert.Equal(7, NorbeVexPlayerPrefs.GetInt("Volume", 7));

        NorbeVexPlayerPrefs.SetInt("Volume", 3);
        NorbeVexPlayerPrefs.SetString("Language", "French");
        NorbeVexPlayerPrefs.SetFloat("Brightness", 0.75f);
        NorbeVexPlayerPrefs.SetBool("Vibration", true);
        NorbeVexPlayerPrefs.SetInt("Temporary", 1);
        NorbeVexPlayerPrefs.DeleteKey("Temporary");
        NorbeVexPlayerPrefs.Save(false);
        ForgetLoadedPrefs();

        Assert.Equal(3, NorbeVexPlayerPrefs.GetInt("Volume"));
        Assert.Equal("French", NorbeVexPlayerPrefs.GetString("Language"));
        Assert.Equal(0.75f, NorbeVexPlayerPrefs.GetFloat("Brightness"));
        Assert.True(NorbeVexPlayerPrefs.GetBool("Vibration"));
        Assert.False(NorbeVexPlayerPrefs.HasKey("Temporary"));
        Assert.Equal(5, NorbeVexPlayerPrefs.GetInt("Temporary", 5));
        // A successful load copies the file to its backup.
        Assert.True(File.Exists(Path.Combine(dir, "PLAYERPREFSBackups.sav")));
    }

    [Fact]
    public void ADamagedPrefsFileFallsBackToTheBackupAndKeepsADatedCopy()
    {
        string dir = TestGame.Reset();
        ForgetLoadedPrefs();
        NorbeVexPlayerPrefs.SetInt("Volume", 3);
        NorbeVexPlayerPrefs.Save(false);
        ForgetLoadedPrefs();
        Assert.Equal(3, NorbeVexPlayerPrefs.GetInt("Volume"));

        // A later save is damaged on disk; the backup holds the last good load.
        NorbeVexPlayerPrefs.SetInt("Volume", 9);
        NorbeVexPlayerPrefs.Save(false);
        File.WriteAllBytes(Path.Combine(dir, "PLAYERPREFS.sav"), new byte[] { 0xFF, 0x00, 0x13 });
        ForgetLoadedPrefs();

        Assert.Equal(3, NorbeVexPlayerPrefs.GetInt("Volume"));
        string dated = "PLAYERPREFSDate" + DateTime.Now.ToString("yyyyMMdd");
        Assert.True(File.Exists(Path.Combine(dir, dated + ".sav")));
        Assert.Equal(3, (int)MultiPlatformFileIO.Load(dated)["Volume"]);
    }
}
