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
}
