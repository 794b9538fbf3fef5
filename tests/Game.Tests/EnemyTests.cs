using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestSetup;

// The enemies as the rooms create them: the first outside room's pack, the boss of mission_1, and the bosses' and
// elites' branches that the missions reach later.
public class EnemyTests
{
    // A blow from the player through the game's own damage call.
    static void Hit(DamageableEntity target, PlayerEntity player, float damage)
    {
        DamageableEntity.DoDamageParameters p = new DamageableEntity.DoDamageParameters();
        p.Clear();
        p.damage1.Damage = damage;
        p.damageAnimType = DamageableEntity.eDamageAnimType.hit;
        p.itemType = ItemEntity.eItemType.unarmed;
        p.entityWhoAttack = player;
        target.DoDamage(p, false);
    }

    static string Door(MapData room, GameManager.eDoorType type) => State(room._Doors.Single(d => d.DoorType == type));

    // The tutorial room's chest drops a blueprint. The first outside room closes its doors on its pack; the enemies come to the player and hurt it, and when the
    // last one dies under the player's blows the doors open.
    [Fact]
    public void RoomEnemiesHurtThePlayerThenDieAndTheDoorsOpen()
    {
        PlayerEntity player = Camp();
        ThroughRightDoor();
        MapData room = Room;
        Hit(room.GetDamageableEntities().Find(e => e.name == "chest_small"), player, 100f);
        Type("wait 2");
        Assert.Contains(room.GetItems(), i => i._ItemType == ItemEntity.eItemType.blueprint_item);
        ThroughRightDoor();
        room = Room;
        EnemyEntity[] enemies = room.GetComponentsInChildren<EnemyEntity>().Where(e => room.IsThisEnemyCategoryCountToNumCreatedEnemies(e._EnemyCategory)).ToArray();
        Assert.Equal(3, enemies.Length);
        Assert.Equal(3, room.NumCreatedEnemies);
        Assert.Equal("closed", Door(room, GameManager.eDoorType.right));

        for (int i = 0; i < 1200 && player._CurrentHP == 100f; i++)
        {
            Host.Run(1);
        }
        Assert.True(player._CurrentHP < 100f);

        // A blow while the HP bar fades out keeps it shown through its new slide.
        Hit(enemies[0], player, 15f);
        Type("wait 1.2");
        Hit(enemies[0], player, 15f);
        Type("wait 0.4");
        Assert.True(enemies[0].HPBar.gameObject.activeSelf);

        for (int i = 0; i < 40 && enemies.Any(e => e != null && e._CurrentHP > 0f); i++)
        {
            foreach (EnemyEntity enemy in enemies.Where(e => e != null && e._CurrentHP > 0f))
            {
                Hit(enemy, player, 15f);
            }
            Type("wait 0.5");
        }
        Type("wait 6");
        Assert.All(enemies, e => Assert.True(e == null));
        Assert.Equal(0, room.NumCreatedEnemies);
        Assert.Equal("opened", Door(room, GameManager.eDoorType.right));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Mission_1's boss waits through its banner, fights through its three phases and dies: the overlay shows, the doors
    // open and the defeat is in the save; the next run's outside room then holds elites.
    [Fact]
    public void BossFightFromTheIntroToTheSavedDefeat()
    {
        PlayerEntity player = Camp();
        GameManager._Instance.PlayerNoDieTest = true;
        ThroughRightDoor();
        ThroughRightDoor();
        GameManager._Instance.GetActiveMapData().KillAllRemainingEnemies();
        Type("wait 6");
        ThroughRightDoor();
        MapData room = GameManager._Instance.GetActiveMapData();
        BossEntity boss = room.GetComponentInChildren<BossEntity>();
        Assert.Equal("start_idle", State(boss));
        Assert.Contains("boss_ui_boss_walker_droid", Host.Screen());

        Type("wait 4");
        Assert.False(room.BossUIInProgress);
        for (int i = 0; i < 1200 && player._CurrentHP == 100f; i++)
        {
            Host.Run(1);
        }
        Assert.True(player._CurrentHP < 100f);

        string states = "";
        for (int i = 0; i < 200 && State(boss) != "die"; i++)
        {
            Hit(boss, player, 20f);
            Type("wait 0.5");
            states += State(boss) + " ";
        }
        Assert.Contains("phase_changing_lvl1", states);
        Assert.Contains("phase_changing_lvl2", states);
        Type("wait 1");
        Assert.Contains("boss_vanquished", Host.Screen());
        Assert.Equal("opened", Door(room, GameManager.eDoorType.right));
        PlayerProgress saved = new PlayerProgress();
        saved.Initialize(0);
        Assert.True(saved.IsBossDefeated());
        // Past the tutorial, to the outside room.
        Camp(true);
        ThroughRightDoor();
        Assert.NotEmpty(Room.GetComponentsInChildren<EliteEntity>());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The desert warrior plays no clip in its phase changes: it leaves each at once and can be beaten.
    [Fact]
    public void DesertWarriorLeavesItsPhaseChanges()
    {
        PlayerEntity player = Camp();
        MapData room = GameManager._Instance.GetActiveMapData();
        EnemyEntity boss = (EnemyEntity)GameManager._Instance.CreateEnemy(GameManager._Instance.GetEnemyPrefab(GameManager.eEnemyType.boss_desert_warrior), room);
        Type("wait 2");
        for (int i = 0; i < 3; i++)
        {
            Hit(boss, player, 1000f);
            Type("wait 1");
        }
        Assert.Equal("die", State(boss));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The elite sender that mission_4's last room invokes creates one elite of its three kinds.
    [Fact]
    public void TheEliteSenderCreatesOneElite()
    {
        Camp();
        MapData room = GameManager._Instance.GetActiveMapData();
        GameManager._Instance.Invoke("CreateWorkInProgressSceneEnemy", 0f);
        Type("wait 1");
        Assert.Single(room.GetComponentsInChildren<EliteEntity>());
        Assert.Equal(1, room.NumCreatedEnemies);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
