using System;
using System.IO;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestSetup
{
    // Saves and options of the tests go to a folder of their own; the random numbers repeat from run to run.
    public static void FreshDataFolder()
    {
        UnityEngine.Random.InitState(1);
        string path = Path.Combine(Path.GetTempPath(), "brawler-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", path);
    }

    public static void Type(params string[] lines)
    {
        foreach (string line in lines)
        {
            Host.Execute(line);
        }
    }

    // The mission's first room (camp_main) after character selection with the first save slot and character; a
    // restart keeps the data folder.
    public static PlayerEntity Camp(bool restart = false)
    {
        if (!restart)
        {
            FreshDataFolder();
        }
        Host.Start("mission");
        Type("wait 1", "UI_Submit", "wait 1", "UI_Submit", "wait 2", "UI_Submit", "wait 2");
        return GameManager._Instance.GetActiveMapData()._Players[0];
    }

    public static string State(UnityEngine.Component c) => c.GetComponent<UnityEngine.Animator>().CurrentStateName;
}
