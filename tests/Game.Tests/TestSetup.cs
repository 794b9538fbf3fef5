using System;
using System.IO;
using UnityEngine;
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
        return Player;
    }

    public static MapData Room => GameManager._Instance.GetActiveMapData();
    public static PlayerEntity Player => Room._Players[0];

    // Walks in short steps, first along x then along z, to (x, z) on the active room's floor.
    public static void WalkTo(float x, float z)
    {
        for (int axis = 0; axis < 2; axis++)
        {
            for (int i = 0; i < 40; i++)
            {
                Vector3 d = Room.transform.position + new Vector3(x, 0f, z) - Player.transform.position;
                float delta = axis == 0 ? d.x : d.z;
                if (Math.Abs(delta) < 0.15f)
                {
                    break;
                }
                string action = axis == 0 ? (delta > 0 ? "HorizontalMove_R" : "HorizontalMove_L") : (delta > 0 ? "VerticalMove_Up" : "VerticalMove_Down");
                Type(action + " 1 " + Math.Clamp(Math.Abs(delta) / 4.5f, 1f / 60f, 1f).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        Type("wait 0.3");
    }

    // Out of the room through its right-hand door, around the crate in its middle.
    public static void ThroughRightDoor()
    {
        WalkTo(-8f, 2.6f);
        WalkTo(9f, 2.6f);
        WalkTo(9f, 0f);
        Type("HorizontalMove_R 1 1", "wait 3");
    }

    public static string State(UnityEngine.Component c) => c.GetComponent<UnityEngine.Animator>().CurrentStateName;
}
