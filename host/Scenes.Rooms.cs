// The mission data (room catalogue, mission templates, biome variations) and the placeholder room that every room scene
// of the catalogue is built as: MapData with its doors, spawn points and block polygons, and the named roots.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Door = GameManager.eDoorType;
using Room = GameManager.eRoomType;

public static partial class Scenes
{
    // RoomID, SceneID, room type, doors. Rooms of one type that differ in their doors share a scene.
    static readonly (string id, string scene, Room type, Door[] doors)[] s_RoomCatalogue =
    {
        ("camp_main", "camp_main", Room.camp_main, new[] { Door.left, Door.right, Door.aboveground_shop_entrance }),
        ("camp_main_shop", "camp_main_shop", Room.camp_main_shop, new[] { Door.south }),
        ("tutorial", "aboveground_tutorial", Room.aboveground_tutorial, new[] { Door.left, Door.right }),
        ("aboveground_1", "aboveground_1", Room.aboveground, new[] { Door.left, Door.right }),
        ("aboveground_2", "aboveground_2", Room.aboveground, new[] { Door.left, Door.right }),
        ("camp_after_mission", "camp_after_mission", Room.camp_after_mission, new[] { Door.left }),
        ("camp_after_mission_start", "camp_after_mission", Room.camp_after_mission, new[] { Door.left, Door.right }),
        ("work_in_progress", "work_in_progress", Room.aboveground_work_in_progress, new[] { Door.left }),
        ("boss_walker_droid", "aboveground_boss_walker_droid", Room.aboveground_boss, new[] { Door.left, Door.right }),
        ("boss_mutant_bison", "aboveground_boss_mutant_bison", Room.aboveground_boss, new[] { Door.left, Door.right }),
        ("boss_army_heli", "aboveground_boss_army_heli", Room.aboveground_boss, new[] { Door.left, Door.right }),
        ("boss_desert_warrior", "aboveground_boss_desert_warrior", Room.aboveground_boss, new[] { Door.left, Door.right }),
    };

    // Each mission's rooms in order; a room followed by "+<type>" has that branch room behind its second exit.
    static readonly (GameManager.eMissionType type, GameManager.eBiomeType biome, string rooms)[] s_Missions =
    {
        (GameManager.eMissionType.mission_1, GameManager.eBiomeType.forest, "camp_main+camp_main_shop aboveground_tutorial aboveground aboveground_boss camp_after_mission"),
        (GameManager.eMissionType.mission_2, GameManager.eBiomeType.city, "camp_after_mission aboveground aboveground_boss camp_after_mission"),
        (GameManager.eMissionType.mission_3, GameManager.eBiomeType.mountain, "camp_after_mission aboveground aboveground_boss camp_after_mission"),
        (GameManager.eMissionType.mission_4, GameManager.eBiomeType.desert, "camp_after_mission aboveground aboveground_boss aboveground_work_in_progress"),
    };

    static void MissionCatalogues(GameManager gm)
    {
        gm._RoomCatalogue = Array.ConvertAll(s_RoomCatalogue, r => new GameManager.RoomProperty { RoomID = r.id, SceneID = r.scene, Room = r.type, Doors = r.doors });
        gm.MissionBiomeVariations = new[] { new GameManager.MissionBiomeVariationTemplate { BiomeTypes = Array.ConvertAll(s_Missions, m => m.biome) } };
        gm._MissionTemplates = Array.ConvertAll(s_Missions, m => new GameManager.MissionTemplate
        {
            MissionType = m.type,
            MissionID = m.type + "_" + m.biome,
            MissionOutsideBiome = m.biome,
            OutsideWeathers = Array.FindAll(Enum.GetValues<GameManager.eWeatherID>(), id => id.ToString().StartsWith("outside")),
            InsideWeathers = new[] { GameManager.eWeatherID.inside_dark_dungeon },
            RoomTemplates = Array.ConvertAll(m.rooms.Split(' '), r => new GameManager.MissionRoomTemplate
            {
                Room = Enum.Parse<Room>(r.Split('+')[0]),
                NextRoom2nd = r.Contains("+") ? Enum.Parse<Room>(r.Split('+')[1]) : Room.no_room,
            }),
        });
    }

    static void RegisterRooms()
    {
        foreach (var room in s_RoomCatalogue)
        {
            string scene = room.scene;
            SceneManager.RegisterSceneBuilder(scene, () => PlaceholderRoom(scene));
            if (room.type == Room.camp_after_mission)
            {
                // The camp after a mission is loaded as the variant that leads to the next mission's biome.
                foreach (string biome in new[] { "forest", "city", "mountain", "desert" })
                {
                    SceneManager.RegisterSceneBuilder(scene + "_to_" + biome, () => PlaceholderRoom(scene));
                }
            }
        }
    }

    // ------------------------------------------------ PLACEHOLDER ROOM ------------------------------------------------------

    // The floor is x -10..10, z -3..3 around MapData, walled off by block polygons 4 thick; each door opens a gap 2 wide
    // in its wall. The rooms are stacked in y by GameManager, so everything is placed relative to the roots.
    const float RoomHalfWidth = 10f, RoomHalfDepth = 3f, WallThickness = 4f;

    // Where each door type sits on the room's edge, and the way out (x, z).
    static (Vector2 pos, Vector2 outward) DoorPlace(Door type)
    {
        switch (type)
        {
            case Door.left: return (new Vector2(-RoomHalfWidth, 0f), new Vector2(-1f, 0f));
            case Door.right: return (new Vector2(RoomHalfWidth, 0f), new Vector2(1f, 0f));
            case Door.south: return (new Vector2(0f, -RoomHalfDepth), new Vector2(0f, -1f));
            case Door.north: return (new Vector2(0f, RoomHalfDepth), new Vector2(0f, 1f));
            default: return (new Vector2(5f, RoomHalfDepth), new Vector2(0f, 1f));
        }
    }

    static void PlaceholderRoom(string scene)
    {
        // Every door that a catalogue entry of this scene names.
        List<Door> doors = new List<Door>();
        foreach (var room in Array.FindAll(s_RoomCatalogue, r => r.scene == scene))
        {
            doors.AddRange(Array.FindAll(room.doors, d => !doors.Contains(d)));
        }

        GameObject staticMap = new GameObject(scene + "_static_map");
        GameObject ground = Child(staticMap, "ground");
        ground.layer = LayerMask.NameToLayer("Collision");
        BoxCollider box = ground.AddComponent<BoxCollider>();
        box.center = new Vector3(0f, -0.5f, 0f);
        box.size = new Vector3(2f * (RoomHalfWidth + WallThickness), 1f, 2f * (RoomHalfDepth + WallThickness));
        ground.AddComponent<SpriteRenderer>().sprite = Placeholder(scene + "_floor");

        new GameObject(scene + "_dynamic_map");

        GameObject weather = new GameObject(scene + "_weather");
        foreach (GameManager.eWeatherID id in Enum.GetValues<GameManager.eWeatherID>())
        {
            Child(weather, id.ToString()).AddComponent<SpriteRenderer>().sprite = Placeholder(id.ToString());
        }

        MapData mapData = new GameObject("MapData").AddComponent<MapData>();
        mapData.DefaultWeather = GameManager.eWeatherID.outside_bright_sun;
        mapData.GlobalOutsideWeatherEnabled = true;
        mapData.CameraMinX = -6f;
        mapData.CameraMaxX = 6f;
        mapData.CameraMinY = 6f;
        mapData.CameraMaxY = 12f;
        mapData.CharacterSelectionCameraY = 8f;

        // The walls: west, east, north and south strips; a door's non_block area opens them.
        float x0 = RoomHalfWidth, x1 = RoomHalfWidth + WallThickness, z0 = RoomHalfDepth, z1 = RoomHalfDepth + WallThickness;
        BlockPolygon(mapData.gameObject, "block_west", new Vector2(-x1, -z1), new Vector2(-x0, z1));
        BlockPolygon(mapData.gameObject, "block_east", new Vector2(x0, -z1), new Vector2(x1, z1));
        BlockPolygon(mapData.gameObject, "block_north", new Vector2(-x1, z0), new Vector2(x1, z1));
        BlockPolygon(mapData.gameObject, "block_south", new Vector2(-x1, -z1), new Vector2(x1, -z0));
        // A crate in the middle of the floor.
        BlockPolygon(mapData.gameObject, "block_crate", new Vector2(-1f, -1f), new Vector2(1f, 1f)).AddComponent<SpriteRenderer>().sprite = Placeholder("crate");

        foreach (Door type in doors)
        {
            DoorObject(mapData.gameObject, type);
        }
        for (int i = 0; i < 2; i++)
        {
            Child(mapData.gameObject, "SpawnPointEnemy_" + (i + 1)).AddComponent<SpawnPointEnemy>().transform.localPosition = new Vector3(-4f + 8f * i, 0f, 0f);
            Child(mapData.gameObject, "SpawnPointChest_" + (i + 1)).AddComponent<SpawnPointChest>().transform.localPosition = new Vector3(-5f + 10f * i, 0f, 2f);
        }
        WorldObjects(scene, mapData);
        HudObjects(mapData);
        EnemyObjects(scene, mapData);
        Serialized(mapData.gameObject);
    }

    // A static block polygon: a rectangle from min to max (x, z) relative to MapData.
    static GameObject BlockPolygon(GameObject mapData, string name, Vector2 min, Vector2 max)
    {
        GameObject go = Child(mapData, name);
        go.AddComponent<PolygonCollider2D>().SetPath(0, Rect2(min, max));
        return go;
    }

    static Vector2[] Rect2(Vector2 min, Vector2 max) =>
        new[] { new Vector2(min.x, min.y), new Vector2(max.x, min.y), new Vector2(max.x, max.y), new Vector2(min.x, max.y) };

    // A door on the room's edge: its three areas (non_block through the wall, the small exit area in the gap, the bigger
    // exit area around both), where the players spawn and walk to when they come in, and its camera point.
    static void DoorObject(GameObject mapData, Door type)
    {
        (Vector2 pos, Vector2 outward) = DoorPlace(type);
        Vector2 side = new Vector2(outward.y, outward.x);
        Func<float, float, Vector3> at = (o, s) => new Vector3(o * outward.x + s * side.x, 0f, o * outward.y + s * side.y);
        Func<float, float, float, float, Vector2[]> area = (o0, o1, s0, s1) =>
        {
            Vector3 a = at(o0, s0), b = at(o1, s1);
            return Rect2(new Vector2(Math.Min(a.x, b.x), Math.Min(a.z, b.z)), new Vector2(Math.Max(a.x, b.x), Math.Max(a.z, b.z)));
        };

        GameObject go = Child(mapData, "door_" + type);
        go.transform.localPosition = new Vector3(pos.x, 0f, pos.y);
        Art(Tree(go, "_anim( sprite:S )"), "door_" + type);
        AddAnimator(go, "door");
        go.AddComponent<PolygonCollider2D>().SetPath(0, area(-0.5f, 2.5f, -1f, 1f));
        go.AddComponent<PolygonCollider2D>().SetPath(0, area(1f, 2.5f, -1f, 1f));
        go.AddComponent<PolygonCollider2D>().SetPath(0, area(-0.5f, 2.5f, -1.5f, 1.5f));
        Child(go, "_camera").transform.localPosition = at(-3f, 0f);
        for (int p = 1; p <= 4; p++)
        {
            float s = 0.6f * (p / 2) * (p % 2 == 0 ? 1f : -1f);
            Child(go, "_spawn_p" + p).transform.localPosition = at(-0.5f, s);
            Child(go, "_play_p" + p).transform.localPosition = at(-2f, s);
        }
        DoorEntity door = go.AddComponent<DoorEntity>();
        door.DoorType = type;
        door.DoorStatus = DoorEntity.eDoorStatus.opened;
    }
}
