// The enemies: GameManager._Enemies with one prefab per enemy type that the rooms, the bosses and the last room of
// mission_4 create, the objects their attacks create (drones, rockets, mines, blades, projectiles), the enemies' HP bars,
// the enemy packs of the mission's room templates, the boss rooms (BossUIPrefab, spawn points for the adds) and the
// turret, trap and animal that an outside room holds.
using System;
using UnityEngine;
using Enemy = GameManager.eEnemyType;
using Category = EnemyEntity.eEnemyCategory;
using Special = SpecialEntity.eType;
using Item = ItemEntity.eItemType;
using Damage = DamageableEntity.DamageProperty;

public static partial class Scenes
{
    // Type, component, animator controller, category, max HP (a boss's for each of its three phases), move speed.
    static readonly (Enemy type, Type component, string controller, Category category, float hp, float speed)[] s_Enemies =
    {
        (Enemy.infected_farmer, typeof(EnemyEntity), "enemy", Category.infected_human, 30f, 1.2f),
        (Enemy.infected_dustman, typeof(EnemyEntity), "enemy", Category.infected_human, 40f, 1.1f),
        (Enemy.army_soldier, typeof(EnemyEntity), "enemy", Category.army_human, 35f, 1.3f),
        (Enemy.infected_bat, typeof(FlyingEnemyEntity), "flying_enemy", Category.infected_animal, 20f, 1.6f),
        (Enemy.army_drone_electric, typeof(FlyingEnemyEntity), "flying_enemy", Category.army_machine, 25f, 1.4f),
        (Enemy.npc_animal_ground, typeof(NPCAnimalEntity), "npc_animal", Category.npc_animal, 10f, 2.5f),
        (Enemy.elite_infected_bladearm, typeof(EliteEntity), "elite", Category.elite, 120f, 1.2f),
        (Enemy.elite_army_tracked_robot, typeof(EliteEntity), "elite_army_tracked_robot", Category.elite, 140f, 1f),
        (Enemy.elite_infected_woodcutter, typeof(EliteEntity), "elite_infected_woodcutter", Category.elite, 130f, 1.2f),
        (Enemy.boss_walker_droid, typeof(BossEntity), "walker_droid", Category.boss, 60f, 1f),
        (Enemy.boss_mutant_bison, typeof(BossEntity), "mutant_bison", Category.boss, 60f, 1.2f),
        (Enemy.boss_army_heli, typeof(BossEntity), "army_heli", Category.boss, 60f, 1.4f),
        (Enemy.boss_desert_warrior, typeof(BossEntity), "desert_warrior", Category.boss, 60f, 1.3f),
    };

    // The packs of each room type: packs split by ';', a pack's spawn points by '|', the enemies of one by ' '. The elites
    // among them come only when GameManager.IsEliteEnemyCreationEnabled (in mission_1 once a boss has been beaten).
    static readonly (GameManager.eRoomType room, string packs)[] s_EnemyPacks =
    {
        (GameManager.eRoomType.aboveground, "infected_farmer elite_infected_bladearm | infected_dustman infected_bat; army_soldier elite_army_tracked_robot | infected_farmer infected_dustman elite_infected_woodcutter"),
    };

    // Each mission's boss, by the mission's biome; its room is "aboveground_boss_" + the boss's controller.
    static readonly (GameManager.eBiomeType biome, Enemy boss)[] s_Bosses =
    {
        (GameManager.eBiomeType.forest, Enemy.boss_walker_droid),
        (GameManager.eBiomeType.city, Enemy.boss_mutant_bison),
        (GameManager.eBiomeType.mountain, Enemy.boss_army_heli),
        (GameManager.eBiomeType.desert, Enemy.boss_desert_warrior),
    };

    static string BossRoom(Enemy boss) => "aboveground_boss_" + Array.Find(s_Enemies, e => e.type == boss).controller;

    static void EnemyCatalogue(GameManager gm)
    {
        gm._Enemies = Array.ConvertAll(s_Enemies, e => new GameManager.EnemyTypeProperty
        {
            Type = e.type,
            GameObject = EnemyPrefab(e.type, e.component, e.controller, e.category, e.hp, e.speed),
            CharacterSprite = Placeholder(e.type.ToString()),
        });
        gm.HPBarUIPrefab = HPBarPrefab("hp_bar");
        gm.HPBarEliteUIPrefab = HPBarPrefab("hp_bar_elite");
        gm.HPBarBossPhase1UIPrefab = HPBarPrefab("hp_bar_boss_phase_1");
        gm.HPBarBossPhase2UIPrefab = HPBarPrefab("hp_bar_boss_phase_2");
        gm.HPBarBossPhase3UIPrefab = HPBarPrefab("hp_bar_boss_phase_3");
        gm.ExecutionSignUIPrefab = Art(UIPrefab<Entity>("execution_sign", "_anim( sprite:S )"), "execution_sign");
        gm.BossVanquishedUIPrefab = UIPrefab<BossVanquished>("boss_vanquished", "full_screen_canvas:C( boss_vanquished:P )");
        AddAnimator(gm.BossVanquishedUIPrefab, "boss_vanquished");

        // A boss room of the catalogue is the room of the biome whose mission meets that boss.
        foreach (GameManager.RoomProperty room in gm._RoomCatalogue)
        {
            foreach (var b in s_Bosses)
            {
                if (room.SceneID == BossRoom(b.boss))
                {
                    room.Biome = b.biome;
                }
            }
        }
        foreach (GameManager.MissionTemplate mission in gm._MissionTemplates)
        {
            foreach (GameManager.MissionRoomTemplate room in mission.RoomTemplates)
            {
                string packs = Array.Find(s_EnemyPacks, p => p.room == room.Room).packs;
                if (room.Room == GameManager.eRoomType.aboveground_boss)
                {
                    room.Biome = mission.MissionOutsideBiome;
                    packs = Array.Find(s_Bosses, b => b.biome == mission.MissionOutsideBiome).boss.ToString();
                }
                room.EnemyPacksInRoom = packs == null ? new GameManager.EnemyPack[0] : Array.ConvertAll(packs.Split(';'), EnemyPack);
                room.EnemyPacksInNextRoom2nd = new GameManager.EnemyPack[0];
            }
        }
    }

    static GameManager.EnemyPack EnemyPack(string pack) => new GameManager.EnemyPack
    {
        SpawnPoints = Array.ConvertAll(pack.Split('|'), point => new GameManager.EnemiesInOneSpawnPoint { OneSpawnPoint = Enemies(point) }),
    };

    static GameManager.EnemyInSpawnPointProperty[] Enemies(string names) => Array.ConvertAll(names.Split(' ', StringSplitOptions.RemoveEmptyEntries),
        e => new GameManager.EnemyInSpawnPointProperty { Type = Enum.Parse<Enemy>(e), WeaponType = ItemEntity.eWeaponType.invalid });

    // ------------------------------------------------ ENEMY PREFABS ------------------------------------------------------

    // An enemy on placeholder art, with the nodes its code looks up.
    static GameObject EnemyPrefab(Enemy type, Type component, string controller, Category category, float hp, float speed)
    {
        GameObject go = GameObject.CreatePrefab(type.ToString());
        string nodes = type switch
        {
            Enemy.boss_walker_droid => "_landmine_drop",
            Enemy.boss_mutant_bison => "_poo_effect_z",
            Enemy.boss_army_heli => "_gun_projectile _small_rocket_projectile _bomb_projectile _guided_rocket_projectile_1 _guided_rocket_projectile_2",
            Enemy.elite_infected_bladearm => "_right_blade _ligament_start_z",
            _ => "",
        };
        for (int i = 1; i <= 16 && (type == Enemy.boss_walker_droid || type == Enemy.elite_army_tracked_robot); i++)
        {
            nodes += " _projectile_" + i;
        }
        Tree(go, "_anim( _pivot( _pelvis:S( _chest( _head( _head_executable_sign ) _n_head _g_head _right_hand_weapon_z _g_right_hand_weapon_z"
            + " _effect_projectile " + nodes + " ) ) ) )");
        Art(go, type.ToString());
        AddAnimator(go, controller);
        EnemyEntity enemy = (EnemyEntity)go.AddComponent(component);
        enemy._EnemyType = type;
        enemy._EnemyCategory = category;
        enemy._MaxHP = hp;
        enemy.MoveSpeed = speed;
        enemy.RunSpeed = 2f * speed;
        enemy.DefaultAIState = CharacterEntity.eAIState.no_ai;
        // The run attack's damage event comes 12 frames into its clip (r_attack).
        enemy._RunAttackAnimDamageEventFrame = 12f;
        enemy.ShadowPrefab = ShadowPrefab();
        enemy._Width = category == Category.boss ? 1f : 0.3f;
        switch (type)
        {
            case Enemy.elite_infected_bladearm:
                ((EliteEntity)enemy).EliteObjectPrefab1 = EnemySpecial("bladearm_blade", Special.bladearm, "special_bladearm", "_ligament_end_z", null, 0f);
                GameObject ligament = GameObject.CreatePrefab("bladearm_ligament");
                ligament.AddComponent<LineRenderer>();
                ligament.AddComponent<Entity>();
                Serialized(ligament);
                ((EliteEntity)enemy).EliteObjectPrefab2 = ligament;
                break;
            case Enemy.elite_army_tracked_robot:
                ((EliteEntity)enemy).EliteObjectPrefab1 = EnemySpecial("tracked_robot_rocket_shadow", Special.army_tacked_robot_rocket_shadow,
                    "special_robot_rocket", "_projectile_1", Rocket(), 10f);
                ((EliteEntity)enemy).EliteObjectPrefab2 = ProjectilePrefab("flame", Item.projectile_special_object,
                    new Damage { Damage = 4f, DamageType = DamageableEntity.eDamageType.fire });
                break;
        }
        if (enemy is BossEntity boss)
        {
            BossAttacks(boss);
        }
        Serialized(go);
        return go;
    }

    // Each boss's six attacks: max and min distance to its target, max and min damage range, and the object it creates.
    static void BossAttacks(BossEntity boss)
    {
        Func<float, float, float, float, GameObject, BossEntity.BossAttackParameters> attack = (maxDistance, minDistance, maxRange, minRange, prefab) =>
            new BossEntity.BossAttackParameters { MaxDistance = maxDistance, MinDistance = minDistance, MaxDamageRange = maxRange, MinDamageRange = minRange, AttackObjectPrefab = prefab };
        GameObject bullet = ProjectilePrefab("boss_bullet", Item.projectile_special_object, new Damage { Damage = 6f });
        switch (boss._EnemyType)
        {
            case Enemy.boss_walker_droid:
                boss._BossAttackParameters = new[]
                {
                    attack(4f, 0f, 4.5f, 0f, null),
                    attack(8f, 2f, 0f, 0f, EnemySpecial("walker_drone", Special.drone, "special_drone", "_projectile", bullet, 10f)),
                    attack(8f, 2f, 0f, 0f, ExplosivePrefab()),
                    attack(8f, 2f, 0f, 0f, RocketSign()),
                    attack(8f, 2f, 0f, 0f, EnemySpecial("walker_lightning", Special.lightning, "special_lightning", "landing_sign:S", null, 0f)),
                    attack(6f, 0f, 0f, 0f, EnemySpecial("walker_landmine", Special.landmine, "special_landmine", "", null, 0f)),
                };
                boss.SpecObjectPrefab = ProjectilePrefab("walker_flame", Item.projectile_special_object,
                    new Damage { Damage = 5f, DamageType = DamageableEntity.eDamageType.fire });
                break;
            case Enemy.boss_mutant_bison:
                GameObject spike = EnemySpecial("bison_spike", Special.ground_spike, "special_ground_spike", "", null, 0f);
                boss._BossAttackParameters = new[]
                {
                    attack(1.5f, 0f, 1.8f, 0f, null),
                    attack(2f, 0f, 2f, 0f, null),
                    attack(6f, 1f, 0f, 0f, Blast("bison_poo", Item.projectile_boom_dot, new Damage { Damage = 8f, DamageType = DamageableEntity.eDamageType.acid })),
                    attack(8f, 3f, 1f, 0f, null),
                    attack(8f, 2f, 0f, 0f, spike),
                    attack(8f, 2f, 0f, 0f, spike),
                };
                break;
            case Enemy.boss_army_heli:
                boss._BossAttackParameters = new[]
                {
                    attack(8f, 2f, 0f, 0f, bullet),
                    attack(8f, 2f, 0f, 0f, Rocket()),
                    attack(8f, 2f, 0f, 0f, Rocket()),
                    attack(8f, 2f, 0f, 0f, RocketSign()),
                    attack(6f, 0f, 0f, 0f, Blast("heli_bomb", Item.projectile_boom, new Damage { Damage = 15f, DamageType = DamageableEntity.eDamageType.explosion })),
                    attack(8f, 2f, 0f, 0f, RocketSign()),
                };
                boss.SpecObjectPrefab = RocketSign();
                break;
            case Enemy.boss_desert_warrior:
                boss._BossAttackParameters = new[] { attack(1.5f, 0f, 1.8f, 0f, null), attack(1.5f, 0f, 1.8f, 0f, null), attack(1.5f, 0f, 1.8f, 0f, null),
                    attack(1.5f, 0f, 1.8f, 0f, null), attack(1.5f, 0f, 1.8f, 0f, null), attack(1.5f, 0f, 1.8f, 0f, null) };
                break;
        }
    }

    // An object that a boss or an elite creates (SpecialEntity) on its own animator, with the nodes that its code looks
    // up (spec as for Tree) and the projectile it fires.
    static GameObject EnemySpecial(string name, Special type, string controller, string nodes, GameObject projectile, float force)
    {
        GameObject go = GameObject.CreatePrefab(name);
        Tree(go, "_anim( sprite:S ) " + nodes);
        Art(go, name);
        AddAnimator(go, controller);
        SpecialEntity special = go.AddComponent<SpecialEntity>();
        special._Type = type;
        special.ShadowPrefab = ShadowPrefab();
        special.ProjectilePrefab = projectile;
        special.ProjectileForce = force;
        Serialized(go);
        return go;
    }

    // The sign on the ground where a rocket falls from the sky: the rocket starts 6 above it, aimed down.
    static GameObject RocketSign()
    {
        GameObject go = EnemySpecial("rocket_sign", Special.boss_rocket_position_sign, "special_rocket_sign", "_projectile_1", Rocket(), 10f);
        Transform node = Node(go, "_projectile_1");
        node.localPosition = new Vector3(0f, 6f, 0f);
        node.localRotation = Quaternion.Euler(0f, 0f, -90f);
        return go;
    }

    static Transform Node(GameObject go, string name) => Array.Find(go.GetComponentsInChildren<Transform>(true), t => t.gameObject.name == name);

    static GameObject Rocket() => Blast("rocket", Item.projectile_boom, new Damage { Damage = 12f, DamageType = DamageableEntity.eDamageType.explosion });

    // A projectile that blows up where it hits the ground, hurting what stands around.
    static GameObject Blast(string name, Item type, Damage damage)
    {
        GameObject go = ProjectilePrefab(name, type, damage);
        go.GetComponent<Animator>().controllerName = "enemy_blast";
        go.GetComponent<ItemEntity>().DamageAreaRadius = 1.5f;
        return go;
    }

    // The walker droid's explosive barrel: it lands, and blows up when its fuse burns down or it breaks.
    static GameObject ExplosivePrefab()
    {
        GameObject go = SmashablePrefab("walker_explosive", SmashableEntity.eType.explosive, 20f);
        go.GetComponent<Animator>().controllerName = "smashable_explosive";
        return go;
    }

    // An HP bar over an enemy: the bar_1 strip that HPBar slides.
    static GameObject HPBarPrefab(string name)
    {
        GameObject go = UIPrefab<HPBar>(name, "bar_0:S bar_1:S");
        AddAnimator(go, "hp_bar");
        return go;
    }

    // ------------------------------------------------ ROOMS ------------------------------------------------------

    // What a room holds for the enemies: a boss room its banner and the spawn points of the boss's adds (outside the doors
    // and above the floor); an outside room a wall turret that shoots across the floor, an animal and a spike trap.
    static void EnemyObjects(string scene, MapData mapData)
    {
        GameObject map = mapData.gameObject;
        foreach (var b in s_Bosses)
        {
            if (scene != BossRoom(b.boss))
            {
                continue;
            }
            GameObject bossUI = UIPrefab<BossUI>("boss_ui_" + b.boss, "full_screen_canvas:C( boss_ui_" + b.boss + ":P )");
            AddAnimator(bossUI, "boss_ui");
            mapData.BossUIPrefab = bossUI;
            for (int i = 0; i < 2; i++)
            {
                SpawnPointOutside outside = Child(map, "SpawnPointOutside_" + (i + 1)).AddComponent<SpawnPointOutside>();
                outside.transform.localPosition = new Vector3(i == 0 ? -RoomHalfWidth - 1f : RoomHalfWidth + 1f, 0f, 0f);
                outside.Enemies = Enemies("army_soldier infected_farmer");
                SpawnPointAir air = Child(map, "SpawnPointAir_" + (i + 1)).AddComponent<SpawnPointAir>();
                air.transform.localPosition = new Vector3(-6f + 12f * i, 3f, 1f);
                air.Enemies = Enemies("army_drone_electric infected_bat");
            }
        }
        if (scene.StartsWith("aboveground_") && char.IsDigit(scene[scene.Length - 1]))
        {
            GameObject turret = Child(map, "wall_turret");
            turret.transform.localPosition = new Vector3(7.5f, 0f, RoomHalfDepth - 0.5f);
            Art(Tree(turret, "_anim( sprite:S ) _projectile"), "wall_turret");
            Node(turret, "_projectile").localPosition = new Vector3(0f, 1f, 0f);
            AddAnimator(turret, "turret");
            TurretEntity t = turret.AddComponent<TurretEntity>();
            t.TurretType = TurretEntity.eTurretType.wall_turret_machinegun;
            t._MaxHP = 40f;
            t._MaterialType = TurretEntity.eMaterialType.metal;
            t.TimeBeforeFirstAttack = 3f;
            t.TimeAttackPeriod = 1f;
            t.TimeIdlePeriod = 3f;
            t.DamageAreaRadius = 4f;
            t.ProjectilePrefab = ProjectilePrefab("turret_bullet", Item.projectile_turret_machinegun, new Damage { Damage = 4f });
            t.ProjectileForce = 10f;
            t.ProjectileDefaultDirectionZ = 90f;
            t.ProjectileMaxDeltaAngle = 60f;

            // An animal that runs off when a player comes near; it is not one of the room's enemies.
            var animal = Array.Find(s_Enemies, e => e.type == Enemy.npc_animal_ground);
            GameObject npcAnimal = UnityEngine.Object.Instantiate(EnemyPrefab(animal.type, animal.component, animal.controller, animal.category, animal.hp, animal.speed));
            npcAnimal.name = animal.type.ToString();
            npcAnimal.transform.SetParent(map.transform);
            npcAnimal.transform.localPosition = new Vector3(-2f, 0f, 2.5f);

            GameObject trap = Child(map, "spike_trap");
            trap.transform.localPosition = new Vector3(-6f, 0f, -2f);
            Art(Tree(trap, "_anim( sprite:S )"), "spike_trap");
            trap.AddComponent<PolygonCollider2D>().SetPath(0, Rect2(new Vector2(-0.8f, -0.5f), new Vector2(0.8f, 0.5f)));
            AddAnimator(trap, "trap");
            TrapEntity spikes = trap.AddComponent<TrapEntity>();
            spikes.TrapType = TrapEntity.eTrapType.spike;
            spikes.TimeAttackPeriod = 1f;
            spikes.TimeIdlePeriod = 2f;
            spikes.DamageAreaRadius = 0.8f;
            spikes.Damages = new[] { new Damage { Damage = 8f } };
        }
    }
}
