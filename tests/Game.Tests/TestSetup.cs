using System;
using System.IO;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestSetup
{
    // Saves and options of the tests go to a folder of their own.
    public static void FreshDataFolder()
    {
        string path = Path.Combine(Path.GetTempPath(), "brawler-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", path);
    }
}
