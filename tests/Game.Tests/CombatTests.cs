using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Rewired;
using UnityEngine;
using Xunit;
using static TestSetup;

// The player's actions and combat, typed as a user would: the mission's camp, then the first room with enemies.
public class CombatTests
{
    // Through the right-hand doors of the camp and the tutorial room, around the crate in the middle of each, into the
    // first room with enemies.
    static MapData RoomWithEnemies()
    {
        for (int room = 0; room < 2; room++)
        {
            Type("HorizontalMove_R 1 2", "VerticalMove_Up 1 1", "HorizontalMove_R 1 3", "VerticalMove_Down 1 0.75", "HorizontalMove_R 1 1", "wait 2");
        }
        MapData map = GameManager._Instance.GetActiveMapData();
        Assert.NotEmpty(Enemies(map));
        return map;
    }

    // The living enemies that walk the floor (not flying, not animals).
    static IEnumerable<EnemyEntity> Enemies(MapData map) =>
        map.GetDamageableEntities().OfType<EnemyEntity>().Concat(map.GetExecutableEnemies().OfType<EnemyEntity>())
            .Where(e => e.GetType() == typeof(EnemyEntity) && e._CurrentHP > 0f);

    // Steps toward the target as a user steering by the screen until the player stands beside it, facing it.
    static void WalkTo(PlayerEntity player, Component target, float gap, int steps = 100) => WalkTo(player, target.transform.position, gap, steps);

    static void WalkTo(PlayerEntity player, Vector3 target, float gap, int steps = 100)
    {
        // A step that does not move an idle player met an obstacle (the crate): around it, 1.5 along z away from the
        // room's middle, then along x again.
        int detour = 0;
        for (int i = 0; i < steps && player._CurrentHP > 0f; i++)
        {
            Vector3 d = target - player.transform.position, at = player.transform.position;
            bool alongX = Mathf.Abs(d.x) > gap || (d.x > 0f) != player.GetFacingRight();
            if (Mathf.Abs(d.z) > 0.15f && detour == 0 || !alongX && Mathf.Abs(d.z) > 0.15f)
            {
                Type((d.z > 0f ? "VerticalMove_Up 1" : "VerticalMove_Down 1") + Hold(d.z));
            }
            else if (alongX)
            {
                Type((d.x > 0f ? "HorizontalMove_R 1" : "HorizontalMove_L 1") + (Mathf.Abs(d.x) > gap ? Hold(d.x) : ""));
                detour = Mathf.Max(0, detour - 1);
                if (Mathf.Abs(d.x) > gap && Vector3.Distance(at, player.transform.position) < 0.01f && State(player) == "idle")
                {
                    Type((at.z >= 0f ? "VerticalMove_Up 1" : "VerticalMove_Down 1") + " 0.5");
                    detour = 3;
                }
            }
            else
            {
                return;
            }
        }
    }

    // Longer steps while far away.
    static string Hold(float distance) => " " + Mathf.Clamp(Mathf.Abs(distance) / 5f, 0.05f, 0.5f).ToString("0.00", CultureInfo.InvariantCulture);

    // Jump and an air attack and a roll in the camp, then the light combo (or an execution) on the enemies of the next room until one
    // dies.
    [Fact]
    public void JumpThenFightAnEnemyUntilItDies()
    {
        PlayerEntity player = Camp();
        float ground = player.transform.position.y;
        Type("Jump");
        Assert.Equal("jump_up", State(player));
        Type("LightAttack");
        Assert.Equal("air_attack", State(player));
        Type("wait 1.5");
        Assert.Equal(ground, player.transform.position.y);
        Type("BlockAndRoll+HorizontalMove_L 1 0.2");
        Assert.Equal("roll", State(player));
        MapData room = RoomWithEnemies();

        // The nearest enemy each time, until one of them dies.
        List<EnemyEntity> enemies = Enemies(room).ToList();
        List<GameManager.eEnemyType> died = GameManager._Instance.SinceMissionStart_EnemiesDied;
        for (int i = 0; i < 200 && died.Count == 0 && player._CurrentHP > 0f; i++)
        {
            EnemyEntity enemy = Enemies(room).OrderBy(e => Vector3.Distance(e.transform.position, player.transform.position)).FirstOrDefault();
            WalkTo(player, enemy ?? enemies[0], 0.9f, 5);
            Type("LightAttack", "wait 0.15");
        }
        EnemyEntity dead = enemies.Find(e => e._CurrentHP <= 0f);
        Assert.Equal(dead._EnemyType, died[0]);
        Type("wait 6");
        Assert.True(dead == null);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Block entered in an enemy's swing at the player turns its hit into a counter attack in slow motion (1 HP lost at
    // most).
    [Fact]
    public void BlockAnEnemysAttack()
    {
        PlayerEntity player = Camp();
        MapData room = RoomWithEnemies();
        EnemyEntity enemy = Enemies(room).First();
        WalkTo(player, enemy, 0.9f);
        for (int i = 0; i < 600 && !(enemy.AttackPhase_CounterAttackPossible && enemy.EnemyWillBeDamaged == player); i++)
        {
            Host.Run(1);
        }
        float hp = player._CurrentHP;
        ReInput.Press("BlockAndRoll", 0, 10f);
        for (int i = 0; i < 360 && Time.timeScale > 0.1f; i++)
        {
            Host.Run(1);
        }
        Assert.Equal(Constants.CounterAttackTimeScale, Time.timeScale);
        Assert.InRange(player._CurrentHP, hp - 1f, hp);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The free drink on the stand of the camp's shop is picked up, then drunk: the empty bottle leaves the inventory.
    [Fact]
    public void PickUpAndUseAnItem()
    {
        PlayerEntity player = Camp();
        WalkTo(player, new Vector3(5f, player.transform.position.y, 2.8f), 0.1f);
        Type("VerticalMove_Up 1 1", "wait 2");
        MapData shop = GameManager._Instance.GetActiveMapData();
        Assert.Equal("camp_main_shop", shop.gameObject.scene.name);
        ItemEntity drink = shop.GetItems().Single(i => i._ItemType == ItemEntity.eItemType.drink);
        WalkTo(player, drink, 0.3f);
        Type("PickUpItem", "wait 1");
        Assert.Contains(drink, player.GetComponentsInChildren<ItemEntity>(true));
        Type("UseItem");
        Assert.Equal("drink", State(player));
        Type("wait 2");
        Assert.DoesNotContain(drink, player.GetComponentsInChildren<ItemEntity>(true));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The punk girl's first spell, the rain of arrows on SkillButton1: the arrows fall in front of her and the slot's
    // recharge starts; each spell of the pool, dealt to her second slot, is cast and recharges.
    [Fact]
    public void CastASpell()
    {
        PlayerEntity player = Camp();
        Type("SkillButton1");
        Assert.Equal("create_spell", State(player));
        Type("wait 0.6");
        Assert.Contains(") sprite fallen_arrows\n", Host.Screen());
        Type("wait 1.5");
        MapData camp = GameManager._Instance.GetActiveMapData();
        List<ItemEntity> arrows = camp.GetItems().FindAll(i => i != null && i.name == "arrow");
        Assert.Equal(48, arrows.Count);
        // On the floor in front of her, but for the few that met the wall behind her.
        Assert.InRange(arrows.Count(a => a.transform.position.y == player.transform.position.y && a.transform.position.x > player.transform.position.x), 40, 48);
        Assert.Matches("spell_left_bar \\(.*\\) image spell_left_bar fill 0\\.", Host.Screen());
        Type("wait 3");
        Assert.Empty(camp.GetItems().FindAll(i => i != null && i.name == "arrow"));
        ItemEntity second = player.GetComponentsInChildren<ItemEntity>().Last(i => i._ItemType == ItemEntity.eItemType.spell_item);
        foreach (GameManager.SpellTypeProperty dealt in GameManager._Instance._Items_spell_level_1)
        {
            second.SpellParameters = new ItemEntity.SpellCollectionProperty { SpellID = dealt.GameObject.GetComponent<ItemEntity>().SpellParameters.SpellID };
            second.SpellParameters.Initialize();
            Type("SkillButton2", "wait 1.5");
            Assert.True(second.SpellParameters.CoolDownTimer > 0f);
        }
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A player left to die in the room with enemies goes down; with no partner to revive her the run is lost: the progress
    // is saved, the death screen shows, then the camp of a new run with its character selection.
    [Fact]
    public void APlayerLeftToDieReachesTheDeathScreenAndTheCamp()
    {
        PlayerEntity player = Camp();
        string save = Path.Combine(Application.persistentDataPath, "player_progress_0.dbg");
        DateTime saved = File.GetLastWriteTimeUtc(save);
        RoomWithEnemies();
        for (int i = 0; i < 60 && !GameManager._Instance.Lost; i++)
        {
            Type("wait 2");
        }
        Assert.Equal("lie", State(player));
        Type("wait 2");
        Assert.Contains("title (0, 0, 0) text \"You are dead\"", Host.Screen());
        Assert.True(File.GetLastWriteTimeUtc(save) > saved);
        for (int i = 0; i < 20 && !Host.Screen().Contains("p1_canvas (0, 0, 0) state character"); i++)
        {
            Type("wait 1");
        }
        string screen = Host.Screen();
        Assert.Contains("scene camp_main\n", screen);
        Assert.Contains("p1_canvas (0, 0, 0) state character", screen);
        Assert.DoesNotContain("You are dead", screen);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Local co-op from the menu, both panels joined: player 1 goes down in the camp (a blow of 500 HP), player 2 beside
    // her answers the CPR prompts with the skill buttons they show (kneel, charge, ready, activate, twice), and player 1
    // stands up with 20 HP.
    [Fact]
    public void APartnersCprRevivesADownedPlayer()
    {
        FreshDataFolder();
        Host.Start();
        Type("wait 7", "UI_Submit", "wait 1", "UI_Vertical-", "UI_Submit", "wait 1", "UI_Submit", "wait 1", "UI_Cancel", "wait 2",
            "UI_Submit", "UI_Submit 2", "wait 1", "UI_Submit", "UI_Submit 2", "wait 2", "UI_Submit", "UI_Submit 2", "wait 2");
        List<PlayerEntity> players = GameManager._Instance.GetActiveMapData()._Players;
        PlayerEntity downed = players[0];
        downed.DoDamage(new DamageableEntity.DoDamageParameters { damage1 = new DamageableEntity.DamageProperty { Damage = 500f } }, false);
        Type("wait 1.5");
        Assert.Equal("lie", State(downed));
        for (int i = 0; i < 100 && State(downed) != "lie_standup"; i++)
        {
            Match prompt = Regex.Match(Host.Screen(), "sprite cpr_(?:ready_)?button_(\\d)\n");
            if (prompt.Success)
            {
                Type("SkillButton" + prompt.Groups[1].Value + " 2");
            }
            Type("wait 0.1");
        }
        Assert.Equal(20f, downed._CurrentHP, 1);
        Type("wait 1");
        Assert.Equal("idle", State(downed));
        Assert.Equal("idle", State(players[1]));
        Assert.False(GameManager._Instance.Lost);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A shovel dropped in the camp is picked up (heavy attack beside it) and swung at the enemies of the next room: each
    // hit plays the weapon's attack, damages the enemy and wears the shovel by a use; the hit that spends its last use (2
    // left here) breaks it, out of her hands, and it goes.
    [Fact]
    public void AMeleeWeaponHitsWearsAndBreaks()
    {
        PlayerEntity player = Camp();
        player.CreateItemAndDrop(GameManager._Instance.GetWeaponPrefab(ItemEntity.eWeaponType.melee_2handed_shovel));
        Type("wait 1.5");
        ItemEntity shovel = GameManager._Instance.GetActiveMapData().GetItems().Single(i => i._ItemType == ItemEntity.eItemType.melee_2handed);
        WalkTo(player, shovel, 0.3f);
        Type("HeavyAttack", "wait 1");
        Assert.Contains(shovel, player.GetComponentsInChildren<ItemEntity>());
        shovel.NumUseBeforeBreak = 2;
        MapData room = RoomWithEnemies();
        for (int i = 0; i < 30 && shovel.NumUseBeforeBreak > 0; i++)
        {
            EnemyEntity enemy = Enemies(room).OrderBy(e => Vector3.Distance(e.transform.position, player.transform.position)).First();
            WalkTo(player, enemy, 0.9f, 5);
            float hp = enemy._CurrentHP, uses = shovel.NumUseBeforeBreak;
            Type("LightAttack");
            bool swing = State(player) == "attack_melee2h" && State(shovel) == "attack";
            Type("wait 0.4");
            Assert.True(shovel.NumUseBeforeBreak == uses || (swing && shovel.NumUseBeforeBreak == uses - 1 && enemy._CurrentHP < hp));
        }
        Assert.Equal("broken", State(shovel));
        Assert.DoesNotContain(shovel, player.GetComponentsInChildren<ItemEntity>());
        Type("wait 3");
        Assert.True(shovel == null);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
