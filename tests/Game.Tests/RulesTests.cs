/*
 * Builds a room by hand, without the host: a MapData at y 100 with three polygon colliders named
 * as a wall, a block for ground units and a non-block doorway. It then checks IsBlock at points
 * inside and outside each of them.
 */
using UnityEngine;
using Xunit;

public class RulesTests
{
    /// <summary>
    /// Returns the four corners of a rectangle in (x, z) order, for a PolygonCollider2D whose y
    /// axis stands for the floor's z.
    /// </summary>
    static Vector2[] Square(float x0, float z0, float x1, float z1) =>
        new[] { new Vector2(x0, z0), new Vector2(x1, z0), new Vector2(x1, z1), new Vector2(x0, z1) };

    [Fact]
    public void MapDataIsBlockInsideAndOutsideABlockPolygon()
    {
        // Clears the static world so that objects from earlier tests are not counted.
        EngineLoop.Reset();
        GameObject room = new GameObject("MapData");
        room.transform.position = new Vector3(0f, 100f, 0f);
        MapData map = room.AddComponent<MapData>();
        GameObject wall = new GameObject("wall");
        wall.transform.SetParent(room.transform);
        wall.transform.localPosition = Vector3.zero;
        wall.AddComponent<PolygonCollider2D>().SetPath(0, Square(-5f, -1f, 5f, 1f));
        GameObject low = new GameObject("block_for_ground_units");
        low.transform.SetParent(room.transform);
        low.transform.localPosition = new Vector3(10f, 0f, 0f);
        low.AddComponent<PolygonCollider2D>().SetPath(0, Square(-1f, -1f, 1f, 1f));
        GameObject doorway = new GameObject("doorway_non_block");
        doorway.transform.SetParent(room.transform);
        doorway.transform.localPosition = new Vector3(4f, 0f, 0f);
        doorway.AddComponent<PolygonCollider2D>().SetPath(0, Square(-0.5f, -2f, 0.5f, 2f));
        map.Initialize();

        // At (0, 0) the point lies inside the wall's x range of −5..5 and z range of −1..1; at z 3
        // it lies outside that range.
        Assert.True(map.IsBlock(new Vector3(0f, 100f, 0f)));
        Assert.False(map.IsBlock(new Vector3(0f, 100f, 3f)));
        // x 4 lies inside both the wall and the doorway, and the doorway's polygon makes that
        // point free.
        Assert.False(map.IsBlock(new Vector3(4f, 100f, 0f)));
        // At x 10 only the ground-unit polygon lies under the point, so the second argument
        // decides the result.
        Assert.True(map.IsBlock(new Vector3(10f, 100f, 0f), true));
        Assert.False(map.IsBlock(new Vector3(10f, 100f, 0f), false));
    }
}
