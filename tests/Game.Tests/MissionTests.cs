using UnityEngine;
using Xunit;
using static TestSetup;

public class MissionTests
{
    // After character selection the player stands in the mission's first room; walking is stopped by block polygons,
    // the camera follows within the room's bounds, and the open door leads to the next room.
    [Fact]
    public void WalkThroughTheFirstRoomToTheNext()
    {
        PlayerEntity player = Camp();
        MapData room = GameManager._Instance.GetActiveMapData();
        Assert.Equal("camp_main", player.gameObject.scene.name);
        Assert.Contains("  punk_girl (-8.1, 100, 0)", Host.Screen());
        Assert.True(room.IsBlock(new Vector3(0f, 100f, 0f)) && room.IsBlock(new Vector3(0f, 100f, 4f)));
        Assert.False(room.IsBlock(new Vector3(-5f, 100f, 0f)));

        Type("HorizontalMove_R 1 1");
        Assert.InRange(player.transform.position.x, -6f, -1f);
        Type("HorizontalMove_R 1 2");
        Assert.InRange(player.transform.position.x, -1.5f, -1f);
        Type("VerticalMove_Up 1 1", "HorizontalMove_R 1 3");
        Assert.InRange(player.transform.position.z, 2.5f, 3f);
        Assert.InRange(player.transform.position.x, 9.5f, 10f);
        Type("wait 2");
        Assert.InRange(GameManager._Instance._CameraScript.transform.position.x, 5f, 6f);

        Type("VerticalMove_Down 1 0.75", "HorizontalMove_R 1 1", "wait 2");
        Assert.Equal("aboveground_tutorial", player.gameObject.scene.name);
        Assert.Contains("  punk_girl (-8.1, 300, 0)", Host.Screen());
        Assert.Equal(2, GameManager._Instance.GetMissionRoomNumActive());
        Assert.Empty(EngineLoop.Exceptions);
    }
}
