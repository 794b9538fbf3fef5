#pragma warning disable SYSLIB0011 // PlayerProgress saves with BinaryFormatter; the test writes a save of another version with it
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;
using static TestSetup;

public class SaveTests
{
    static string SlotFile(int id) => Path.Combine(Application.persistentDataPath, "player_progress_" + id + ".dbg");

    // As a user: through the splash screens, Play on the main menu and the intro (skipped) to the mission, where the
    // panel is joined.
    static void JoinPanel()
    {
        Host.Start();
        Type("wait 7", "UI_Submit", "wait 1", "UI_Submit", "wait 1", "UI_Cancel", "wait 1", "UI_Submit", "wait 1");
    }

    // A run saves its slot with the run counted; the next start reads it, the delete popup empties it; a broken file or
    // one of another version reads as fresh data.
    [Fact]
    public void SlotIsSavedReadAgainAndDeleted()
    {
        FreshDataFolder();
        JoinPanel();
        Assert.Contains("save_slot_1 (0, 0, 0) text \"1: New save\"", Host.Screen());
        Type("UI_Submit", "wait 2", "UI_Submit", "wait 2");
        Assert.True(File.Exists(SlotFile(0)));

        JoinPanel();
        string screen = Host.Screen();
        Assert.DoesNotContain("text \"1: New save\"", screen);
        Assert.Contains("save_2field_value_0 (0, 0, 0) text \"1\"", screen);
        Type("UI_Y");
        Assert.Contains("save_popup_window", Host.Screen());
        Type("UI_Submit", "wait 0.5");
        Assert.False(File.Exists(SlotFile(0)));
        Assert.Contains("save_slot_1 (0, 0, 0) text \"1: New save\"", Host.Screen());

        File.WriteAllText(SlotFile(1), "not a save");
        PlayerProgressData old = new PlayerProgressData { Version = "0.0.0.9", NumRuns = 5 };
        using (FileStream file = File.Create(SlotFile(2)))
        {
            new BinaryFormatter().Serialize(file, old);
        }
        foreach (int id in new[] { 1, 2 })
        {
            PlayerProgress progress = new PlayerProgress();
            progress.Initialize(id);
            Assert.Equal(0, progress.GetNumRuns());
            Assert.Equal("", progress.GetDateString());
        }
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Readying without a character on show, or with one that is not in this build, is ignored; a character of this build
    // is readied and handed to GameManager.
    [Fact]
    public void OnlyACharacterOfThisBuildIsReadied()
    {
        FreshDataFolder();
        Host.Start("mission");
        Type("wait 1", "UI_Submit", "wait 1", "UI_Submit", "UI_Submit", "wait 2");
        Assert.Contains("p1_canvas (0, 0, 0) state character", Host.Screen());
        Type("UI_Vertical-", "wait 1", "UI_Vertical-", "wait 1", "UI_Submit", "wait 2");
        string screen = Host.Screen();
        Assert.Contains("text \"Redneck\"", screen);
        Assert.Contains("image na_in_this_build", screen);
        Assert.Contains("p1_canvas (0, 0, 0) state character", screen);
        Assert.Empty(GameManager._Instance.GetActiveMapData()._Players);

        Type("UI_Vertical+", "wait 1", "UI_Submit", "wait 2");
        Assert.Single(GameManager._Instance.GetActiveMapData()._Players);
        Assert.Contains("  wheelchaired (", Host.Screen());
        Assert.Empty(EngineLoop.Exceptions);
    }
}
