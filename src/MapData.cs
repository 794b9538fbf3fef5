using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The room. Every entity, spawn point, item stand slot and static block polygon of a room lives
/// under this object. Block polygons lie on the ground plane: a polygon point (x, y) is world
/// (x, z).
/// </summary>
public class MapData : MonoBehaviour
{
    public enum eBlockMapCategory
    {
        invalid,
        non_block,
        block_for_all,
        block_for_ground_units,
        door_exit_small_area,
        door_exit_bigger_area,
        fallen_block,
        smashable_damage_automatically,
        trap_idle,
        trap_attack
    }

    private enum eItemStandType
    {
        free,
        free_drink,
        free_spell,
        money,
        weapon
    }

    private class PolygonBlockMap
    {
        public Entity Owner;
        public eBlockMapCategory Category;
        public Vector2[] Points;
    }

    [HideInInspector]
    public List<PlayerEntity> _Players = new List<PlayerEntity>();
    [HideInInspector]
    public List<DoorEntity> _Doors = new List<DoorEntity>();
    [HideInInspector]
    public List<NPCEntity> _NPCs = new List<NPCEntity>();
    [HideInInspector]
    public Transform _Transform;

    public bool HasSlope;

    //Weather
    public GameManager.eWeatherID DefaultWeather;
    [HideInInspector]
    public GameManager.eWeatherID CurrentWeather;
    public bool GlobalOutsideWeatherEnabled;
    public bool GlobalInsideWeatherEnabled;

    //Camera (relative to this object's position)
    public float CameraMinX;
    public float CameraMaxX;
    public float CameraMinY;
    public float CameraMaxY;
    public float CameraOrthographicSize = 5f;
    public float CharacterSelectionCameraX;
    public float CharacterSelectionCameraY;
    public float CharacterSelectionCameraOrthographicSize = 5f;

    //Boss
    public GameObject BossUIPrefab;
    [HideInInspector]
    public bool BossUIInProgress = false;
    private bool BossUIShown = false;
    private GameObject BossUIInstance;

    //Enemies
    [HideInInspector]
    public int NumCreatedEnemies = 0;
    public NumKilledEnemiesPanel NumKilledEnemiesPanel;
    private int NumKilledEnemies = 0;
    [HideInInspector]
    public bool KillAllRemainingEnemiesInProgress = false;

    private List<DamageableEntity> _DamageableEntities = new List<DamageableEntity>();
    private List<ItemEntity> _Items = new List<ItemEntity>();
    private ArrayList _ExecutableEnemies = new ArrayList();

    private List<PolygonBlockMap> _StaticPolygonBlockMaps = new List<PolygonBlockMap>();
    private List<PolygonBlockMap> _DynamicPolygonBlockMaps = new List<PolygonBlockMap>();

    private List<ItemEntity>[] _ItemsOnStands = new List<ItemEntity>[]
    {
        new List<ItemEntity>(), new List<ItemEntity>(), new List<ItemEntity>(), new List<ItemEntity>(), new List<ItemEntity>()
    };
    private bool ItemsOnStandsAdded = false;
    private bool CageAndPrisonerAdded = false;

    private float TrapsAndTurretsInitTime;
    private bool _Initialized = false;

    void Awake()
    {
        _Transform = transform;
    }

    /// <summary>
    /// Called by GameManager when the room's scene is loaded. The entities under this object get
    /// this map, and the static block polygons are read from the PolygonCollider2D components under
    /// it that do not belong to an entity; the object's name gives the category.
    /// </summary>
    public void Initialize()
    {
        if (_Initialized)
        {
            return;
        }
        _Initialized = true;
        _Transform = transform;

        Entity[] entities = GetComponentsInChildren<Entity>(true);
        foreach (Entity entity in entities)
        {
            entity.SetMapData(this);

            if (entity is DoorEntity)
            {
                _Doors.Add(entity as DoorEntity);
            }
            else if (entity is NPCEntity)
            {
                _NPCs.Add(entity as NPCEntity);
            }
            else if (entity is ItemEntity)
            {
                _Items.Add(entity as ItemEntity);
            }
        }

        ParallaxScroll[] parallaxScrolls = GetComponentsInChildren<ParallaxScroll>(true);
        foreach (ParallaxScroll parallaxScroll in parallaxScrolls)
        {
            parallaxScroll.SetMapData(this);
        }

        // Disabled objects (e.g. variations switched off by MapRandomizer) do not block.
        PolygonCollider2D[] colliders = GetComponentsInChildren<PolygonCollider2D>(false);
        foreach (PolygonCollider2D collider in colliders)
        {
            if (collider.GetComponent<Entity>() != null)
            {
                continue;
            }

            eBlockMapCategory category = eBlockMapCategory.block_for_all;
            if (collider.gameObject.name.Contains("non_block"))
            {
                category = eBlockMapCategory.non_block;
            }
            else if (collider.gameObject.name.Contains("block_for_ground_units"))
            {
                category = eBlockMapCategory.block_for_ground_units;
            }

            // Points are kept relative to this object, so the room can be moved after loading.
            Vector3 delta = collider.transform.position - transform.position;
            for (int pathIdx = 0; pathIdx < collider.pathCount; pathIdx++)
            {
                Vector2[] points = collider.GetPath(pathIdx);
                for (int i = 0; i < points.Length; i++)
                {
                    points[i] += collider.offset;
                    points[i].x += delta.x;
                    points[i].y += delta.z;
                }

                PolygonBlockMap polygon = new PolygonBlockMap();
                polygon.Category = category;
                polygon.Points = points;
                _StaticPolygonBlockMaps.Add(polygon);
            }
        }

        TrapsAndTurretsInitTime = Time.time;
    }

    // ------------------------------------------------ ENTITY LISTS ------------------------------------------------------

    public void AddPlayer(PlayerEntity player)
    {
        if (_Players.Contains(player))
        {
            return;
        }

        // Traps and turrets count their first attack from the moment the players enter the room.
        if (_Players.Count == 0)
        {
            TrapsAndTurretsInitTime = Time.time;
        }

        _Players.Add(player);
    }

    public void AddDamageableEntity(DamageableEntity entity)
    {
        if (!_DamageableEntities.Contains(entity))
        {
            _DamageableEntities.Add(entity);
        }
    }

    public void RemoveDamageableEntity(DamageableEntity entity)
    {
        _DamageableEntities.Remove(entity);
    }

    public List<DamageableEntity> GetDamageableEntities()
    {
        return _DamageableEntities;
    }

    public void RemoveNPCEntity(NPCEntity entity)
    {
        _NPCs.Remove(entity);
    }

    public List<ItemEntity> GetItems()
    {
        return _Items;
    }

    public ArrayList GetExecutableEnemies()
    {
        return _ExecutableEnemies;
    }

    /// <summary>
    /// A random living player that the requester may attack, or null when there is none.
    /// </summary>
    public DamageableEntity GetRandomPlayer(DamageableEntity requester = null)
    {
        List<PlayerEntity> candidates = new List<PlayerEntity>();
        foreach (PlayerEntity player in _Players)
        {
            if (player == null || player._CurrentHP <= 0f)
            {
                continue;
            }
            if (!player.IsDamageable(requester))
            {
                continue;
            }
            candidates.Add(player);
        }

        if (candidates.Count == 0)
        {
            return null;
        }

        return candidates[Random.Range(0, candidates.Count)];
    }

    public DoorEntity GetBossDoor(GameManager.eDoorType doorType)
    {
        foreach (DoorEntity door in _Doors)
        {
            if (door != null && door.DoorType == doorType)
            {
                return door;
            }
        }
        return null;
    }

    // ------------------------------------------------ BLOCK MAP ------------------------------------------------------

    /// <summary>
    /// The points are relative to the owner's position and follow it when it moves.
    /// </summary>
    public void AddDynamicPolygonBlockMap(Entity owner, eBlockMapCategory category, Vector2[] points)
    {
        PolygonBlockMap polygon = new PolygonBlockMap();
        polygon.Owner = owner;
        polygon.Category = category;
        polygon.Points = points;
        _DynamicPolygonBlockMaps.Add(polygon);
    }

    public void RemoveDynamicPolygonBlockMap(Entity owner)
    {
        _DynamicPolygonBlockMaps.RemoveAll(polygon => polygon.Owner == owner);
    }

    /// <summary>
    /// A dynamic block (block_for_all, or block_for_ground_units for a ground unit) always blocks.
    /// Otherwise a non_block area (an opened door) lets through the static blocks under it.
    /// </summary>
    public bool IsBlock(Vector3 pos, bool groundUnit = true)
    {
        bool nonBlock = false;

        for (int i = 0; i < _DynamicPolygonBlockMaps.Count; i++)
        {
            PolygonBlockMap polygon = _DynamicPolygonBlockMaps[i];
            if (polygon.Owner == null)
            {
                continue;
            }
            if (polygon.Category != eBlockMapCategory.block_for_all &&
                polygon.Category != eBlockMapCategory.non_block &&
                !(groundUnit && polygon.Category == eBlockMapCategory.block_for_ground_units))
            {
                continue;
            }

            Vector3 ownerPos = polygon.Owner.transform.position;
            if (!IsPointInPolygon(polygon.Points, pos.x - ownerPos.x, pos.z - ownerPos.z))
            {
                continue;
            }

            if (polygon.Category == eBlockMapCategory.non_block)
            {
                nonBlock = true;
            }
            else
            {
                return true;
            }
        }

        bool block = false;
        Vector3 mapPos = transform.position;
        for (int i = 0; i < _StaticPolygonBlockMaps.Count; i++)
        {
            PolygonBlockMap polygon = _StaticPolygonBlockMaps[i];
            if (polygon.Category != eBlockMapCategory.block_for_all &&
                polygon.Category != eBlockMapCategory.non_block &&
                !(groundUnit && polygon.Category == eBlockMapCategory.block_for_ground_units))
            {
                continue;
            }

            if (!IsPointInPolygon(polygon.Points, pos.x - mapPos.x, pos.z - mapPos.z))
            {
                continue;
            }

            if (polygon.Category == eBlockMapCategory.non_block)
            {
                nonBlock = true;
            }
            else
            {
                block = true;
            }
        }

        return block && !nonBlock;
    }

    public bool IsBossForbiddenArea(Vector3 pos)
    {
        // Bosses keep out of the doorways and the doors' exit areas.
        for (int i = 0; i < _DynamicPolygonBlockMaps.Count; i++)
        {
            PolygonBlockMap polygon = _DynamicPolygonBlockMaps[i];
            if (polygon.Owner is DoorEntity && IsInDynamicPolygon(polygon, pos))
            {
                return true;
            }
        }
        return false;
    }

    public DoorEntity GetDoorExitSmallArea(Vector3 pos)
    {
        return GetDynamicPolygonOwner(pos, eBlockMapCategory.door_exit_small_area) as DoorEntity;
    }

    public DoorEntity GetDoorExitBiggerArea(Vector3 pos)
    {
        return GetDynamicPolygonOwner(pos, eBlockMapCategory.door_exit_bigger_area) as DoorEntity;
    }

    public Entity GetFallenBlockEntity(Vector3 pos)
    {
        return GetDynamicPolygonOwner(pos, eBlockMapCategory.fallen_block);
    }

    public Entity GetSmashableDamageAutomaticallyEntity(Vector3 pos)
    {
        return GetDynamicPolygonOwner(pos, eBlockMapCategory.smashable_damage_automatically);
    }

    public TrapEntity GetTrapArea(Vector3 pos, TrapEntity.eAnimState trapState)
    {
        eBlockMapCategory category = eBlockMapCategory.invalid;
        switch (trapState)
        {
            case TrapEntity.eAnimState.idle:
                category = eBlockMapCategory.trap_idle;
                break;
            case TrapEntity.eAnimState.attack:
                category = eBlockMapCategory.trap_attack;
                break;
            default:
                return null;
        }

        return GetDynamicPolygonOwner(pos, category) as TrapEntity;
    }

    public float GetTrapsAndTurretsInitTime()
    {
        return TrapsAndTurretsInitTime;
    }

    private Entity GetDynamicPolygonOwner(Vector3 pos, eBlockMapCategory category)
    {
        for (int i = 0; i < _DynamicPolygonBlockMaps.Count; i++)
        {
            PolygonBlockMap polygon = _DynamicPolygonBlockMaps[i];
            if (polygon.Category == category && IsInDynamicPolygon(polygon, pos))
            {
                return polygon.Owner;
            }
        }
        return null;
    }

    private bool IsInDynamicPolygon(PolygonBlockMap polygon, Vector3 pos)
    {
        if (polygon.Owner == null)
        {
            return false;
        }
        Vector3 ownerPos = polygon.Owner.transform.position;
        return IsPointInPolygon(polygon.Points, pos.x - ownerPos.x, pos.z - ownerPos.z);
    }

    private static bool IsPointInPolygon(Vector2[] points, float x, float y)
    {
        // Even-odd rule: a ray to +x crosses the border an odd number of times from inside.
        bool inside = false;
        for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
        {
            if ((points[i].y > y) != (points[j].y > y) &&
                x < (points[j].x - points[i].x) * (y - points[i].y) / (points[j].y - points[i].y) + points[i].x)
            {
                inside = !inside;
            }
        }
        return inside;
    }

    // ------------------------------------------------ CAMERA ------------------------------------------------------

    public float GetCameraMinX()
    {
        return transform.position.x + CameraMinX;
    }

    public float GetCameraMaxX()
    {
        return transform.position.x + CameraMaxX;
    }

    public float GetCameraMinY()
    {
        return transform.position.y + CameraMinY;
    }

    public float GetCameraMaxY()
    {
        return transform.position.y + CameraMaxY;
    }

    public float GetCameraOrthographicSize()
    {
        return CameraOrthographicSize;
    }

    // ------------------------------------------------ ENEMIES ------------------------------------------------------

    /// <summary>
    /// NPCs, animals and the players' allies are not created as enemies of the room, so they are
    /// not counted.
    /// </summary>
    public bool IsThisEnemyCategoryCountToNumCreatedEnemies(EnemyEntity.eEnemyCategory enemyCategory)
    {
        switch (enemyCategory)
        {
            case EnemyEntity.eEnemyCategory.undefined:
            case EnemyEntity.eEnemyCategory.npc:
            case EnemyEntity.eEnemyCategory.npc_animal:
            case EnemyEntity.eEnemyCategory.ally:
                return false;
        }
        return true;
    }

    /// <summary>
    /// Counts a dead enemy down; when the last counted enemy of the room dies, the doors open.
    /// </summary>
    public void EnemyDied(EnemyEntity.eEnemyCategory enemyCategory, GameManager.eEnemyType enemyType)
    {
        if (!IsThisEnemyCategoryCountToNumCreatedEnemies(enemyCategory))
        {
            return;
        }

        GameManager._Instance.SinceMissionStart_EnemiesDied.Add(enemyType);

        if (NumCreatedEnemies <= 0)
        {
            return;
        }

        NumCreatedEnemies--;
        NumKilledEnemies++;
        if (NumKilledEnemiesPanel != null)
        {
            NumKilledEnemiesPanel.SetText(NumKilledEnemies, NumKilledEnemies + NumCreatedEnemies);
        }

        if (NumCreatedEnemies == 0)
        {
            OpenTheDoors();
        }
    }

    /// <summary>
    /// In a mission the active room's doors open by GameManager's rules. Without a mission room (a
    /// single test scene) every door of the map opens, as CreatePlayers closed them all.
    /// </summary>
    public void OpenTheDoors()
    {
        if (GameManager._Instance.GetActiveMapData() != this)
        {
            return;
        }

        if (GameManager._Instance.GetMissionRoomNumActive() >= 0)
        {
            GameManager._Instance.OpenTheDoors();
        }
        else
        {
            foreach (DoorEntity door in _Doors)
            {
                door.OpenTheDoor();
            }
        }
    }

    /// <summary>
    /// When the boss dies: the queued reinforcements are cancelled and every remaining enemy and
    /// enemy turret takes a deadly hit. Their deaths count down NumCreatedEnemies as usual.
    /// </summary>
    public void KillAllRemainingEnemies()
    {
        CancelInvoke("CreateRandomEnemyAtSpawnPointOutside");
        CancelInvoke("CreateRandomEnemyAtSpawnPointAir");

        KillAllRemainingEnemiesInProgress = true;

        DamageableEntity.DoDamageParameters p = new DamageableEntity.DoDamageParameters();
        // Entities leave the list while they die, so a copy is walked.
        List<DamageableEntity> entities = new List<DamageableEntity>(_DamageableEntities);
        foreach (DamageableEntity entity in entities)
        {
            if (entity == null || entity._CurrentHP <= 0f)
            {
                continue;
            }
            if (entity.GetTeamLeaderEntity() is PlayerEntity)
            {
                continue;
            }
            if (entity is EnemyEntity)
            {
                if (!IsThisEnemyCategoryCountToNumCreatedEnemies((entity as EnemyEntity)._EnemyCategory))
                {
                    continue;
                }
            }
            else if (!(entity is TurretEntity))
            {
                continue;
            }

            p.Clear();
            p.damage1.Damage = 2.0f * entity._CurrentHP;
            p.damage1.DamageType = DamageableEntity.eDamageType.normal;
            p.damageAnimType = DamageableEntity.eDamageAnimType.knock;
            p.itemType = ItemEntity.eItemType.unarmed;
            entity.DoDamage(p, false);
        }

        KillAllRemainingEnemiesInProgress = false;
    }

    /// <summary>
    /// Each enemy spawn point of the room takes one group of the pack: the next one in order, or a
    /// random one not yet reserved when SpawnPointsRandom is set. Spare spawn points or groups stay
    /// unused.
    /// </summary>
    public void CreateEnemiesOnSpawnPoints(GameManager.EnemyPack enemyPack)
    {
        if (enemyPack.SpawnPoints == null || enemyPack.SpawnPoints.Length == 0)
        {
            return;
        }

        for (int i = 0; i < enemyPack.SpawnPoints.Length; i++)
        {
            enemyPack.SpawnPoints[i].Reserved = false;
        }

        SpawnPointEnemy[] spawnPoints = GetComponentsInChildren<SpawnPointEnemy>(false);
        for (int i = 0; i < spawnPoints.Length && i < enemyPack.SpawnPoints.Length; i++)
        {
            int groupIdx = i;
            if (enemyPack.SpawnPointsRandom)
            {
                List<int> freeGroups = new List<int>();
                for (int j = 0; j < enemyPack.SpawnPoints.Length; j++)
                {
                    if (!enemyPack.SpawnPoints[j].Reserved)
                    {
                        freeGroups.Add(j);
                    }
                }
                groupIdx = freeGroups[Random.Range(0, freeGroups.Count)];
            }

            enemyPack.SpawnPoints[groupIdx].Reserved = true;
            spawnPoints[i].CreateEnemies(enemyPack.SpawnPoints[groupIdx]);
        }
    }

    // Invoked by name (BossEntity) for the boss's reinforcements.
    private void CreateRandomEnemyAtSpawnPointOutside()
    {
        SpawnPointOutside[] spawnPoints = GetComponentsInChildren<SpawnPointOutside>(false);
        if (spawnPoints.Length == 0)
        {
            return;
        }
        spawnPoints[Random.Range(0, spawnPoints.Length)].CreateRandomEnemy();
    }

    private void CreateRandomEnemyAtSpawnPointAir()
    {
        SpawnPointAir[] spawnPoints = GetComponentsInChildren<SpawnPointAir>(false);
        if (spawnPoints.Length == 0)
        {
            return;
        }
        spawnPoints[Random.Range(0, spawnPoints.Length)].CreateRandomEnemy();
    }

    // ------------------------------------------------ SPAWN POSITIONS ------------------------------------------------------

    public Vector3 GetNearestEnemySpawnPosition(Vector3 pos)
    {
        return GetNearestPosition(GetComponentsInChildren<SpawnPointEnemy>(false), pos);
    }

    public Vector3 GetNearestToPlayersChestSpawnPosition(Vector3 pos)
    {
        return GetNearestPosition(GetComponentsInChildren<SpawnPointChest>(false), pos);
    }

    /// <summary>
    /// A random chest spawn point within the radius (on the ground plane), else the nearest one.
    /// </summary>
    public Vector3 GetRandomNearChestSpawnPosition(Vector3 pos, float radius)
    {
        SpawnPointChest[] spawnPoints = GetComponentsInChildren<SpawnPointChest>(false);
        List<Vector3> nearPositions = new List<Vector3>();
        foreach (SpawnPointChest spawnPoint in spawnPoints)
        {
            Vector3 p = spawnPoint.transform.position;
            if (new Vector2(p.x - pos.x, p.z - pos.z).sqrMagnitude <= radius * radius)
            {
                nearPositions.Add(p);
            }
        }

        if (nearPositions.Count > 0)
        {
            return nearPositions[Random.Range(0, nearPositions.Count)];
        }

        return GetNearestPosition(spawnPoints, pos);
    }

    /// <summary>
    /// The nearest outside spawn point ahead on x; with none ahead, the one furthest that way.
    /// </summary>
    public Vector3 GetOutsideSpawnPointInFrontOfMe(Vector3 pos, bool facingRight)
    {
        SpawnPointOutside[] spawnPoints = GetComponentsInChildren<SpawnPointOutside>(false);
        if (spawnPoints.Length == 0)
        {
            return pos;
        }

        float direction = facingRight ? 1f : -1f;
        Vector3 inFront = pos;
        float inFrontDist = Mathf.Infinity;
        Vector3 furthest = spawnPoints[0].transform.position;
        foreach (SpawnPointOutside spawnPoint in spawnPoints)
        {
            Vector3 p = spawnPoint.transform.position;
            float dist = direction * (p.x - pos.x);
            if (dist > 0f && dist < inFrontDist)
            {
                inFrontDist = dist;
                inFront = p;
            }
            if (direction * p.x > direction * furthest.x)
            {
                furthest = p;
            }
        }

        return inFrontDist < Mathf.Infinity ? inFront : furthest;
    }

    private static Vector3 GetNearestPosition(MonoBehaviour[] spawnPoints, Vector3 pos)
    {
        Vector3 nearest = pos;
        float nearestDistSqr = Mathf.Infinity;
        foreach (MonoBehaviour spawnPoint in spawnPoints)
        {
            Vector3 p = spawnPoint.transform.position;
            float distSqr = new Vector2(p.x - pos.x, p.z - pos.z).sqrMagnitude;
            if (distSqr < nearestDistSqr)
            {
                nearestDistSqr = distSqr;
                nearest = p;
            }
        }
        return nearest;
    }

    // ------------------------------------------------ STANDS AND CAGES ------------------------------------------------------

    /// <summary>
    /// Fills the item stand slots once, when the players are in the room: each child named
    /// "_item_stand_free", "_item_stand_free_drink", "_item_stand_free_spell", "_item_stand_money"
    /// or "_item_stand_weapon" is one slot.
    /// </summary>
    public void AddItemsToStands()
    {
        if (ItemsOnStandsAdded || _Players.Count == 0)
        {
            return;
        }
        ItemsOnStandsAdded = true;

        RefreshItemsOnStands(eItemStandType.free);
        RefreshItemsOnStands(eItemStandType.free_drink);
        RefreshItemsOnStands(eItemStandType.free_spell);
        RefreshItemsOnStands(eItemStandType.money);
        RefreshItemsOnStands(eItemStandType.weapon);
    }

    public void RefreshItemsOnFreeDrinkStands()
    {
        RefreshItemsOnStands(eItemStandType.free_drink);
    }

    public void RefreshItemsOnFreeSpellStands()
    {
        RefreshItemsOnStands(eItemStandType.free_spell);
    }

    public void RefreshItemsOnMoneyStands()
    {
        RefreshItemsOnStands(eItemStandType.money);
    }

    public void RefreshItemsOnWeaponStands()
    {
        RefreshItemsOnStands(eItemStandType.weapon);
    }

    /// <summary>
    /// Items still lying on the stands (not taken by anyone) are replaced by a new offer; money
    /// and weapon stands sell theirs.
    /// </summary>
    private void RefreshItemsOnStands(eItemStandType standType)
    {
        List<ItemEntity> itemsOnStands = _ItemsOnStands[(int)standType];
        foreach (ItemEntity item in itemsOnStands)
        {
            if (item != null && !item.IsItemInUse())
            {
                item.DestroyEntity(0f);
            }
        }
        itemsOnStands.Clear();

        string slotName = "_item_stand_" + standType.ToString();
        List<Transform> slots = new List<Transform>();
        Transform[] children = GetComponentsInChildren<Transform>(false);
        foreach (Transform child in children)
        {
            if (child.gameObject.name == slotName)
            {
                slots.Add(child);
            }
        }
        if (slots.Count == 0)
        {
            return;
        }

        List<GameObject> prefabs = null;
        switch (standType)
        {
            case eItemStandType.free:
                prefabs = GameManager._Instance.GetItemsForItemStandsFree(slots.Count);
                break;
            case eItemStandType.free_drink:
                prefabs = GameManager._Instance.GetItemsForItemStandsFreeDrink(slots.Count);
                break;
            case eItemStandType.free_spell:
                prefabs = GameManager._Instance.GetItemsForItemStandsFreeSpell(slots.Count);
                break;
            case eItemStandType.money:
                prefabs = GameManager._Instance.GetItemsForItemStandsMoney(slots.Count);
                break;
            case eItemStandType.weapon:
                prefabs = GameManager._Instance.GetItemsForItemStandsWeapon(slots.Count);
                break;
        }

        for (int i = 0; i < prefabs.Count && i < slots.Count; i++)
        {
            GameObject go = GameManager._Instance.CreateGameObject(prefabs[i], slots[i].position, Quaternion.identity, GameManager.eParentType.mapdata, this);
            ItemEntity item = go.GetComponent<ItemEntity>();
            item.Initialize();
            if (standType == eItemStandType.money || standType == eItemStandType.weapon)
            {
                item.SetPrice();
            }
            _Items.Add(item);
            itemsOnStands.Add(item);
        }
    }

    /// <summary>
    /// Once, when the players are in the room (the prisoner depends on their saved progress): each
    /// cage spawn point gets a cage with a prisoner, who joins the room's NPCs.
    /// </summary>
    public void AddCageAndPrisonerToCageSpawnPoint()
    {
        if (CageAndPrisonerAdded || _Players.Count == 0)
        {
            return;
        }
        CageAndPrisonerAdded = true;

        SpawnPointCage[] spawnPoints = GetComponentsInChildren<SpawnPointCage>(false);
        foreach (SpawnPointCage spawnPoint in spawnPoints)
        {
            NPCEntity prisoner = spawnPoint.CreateCageAndPrisoner();
            if (prisoner != null)
            {
                _NPCs.Add(prisoner);
            }
        }
    }

    // ------------------------------------------------ BOSS UI ------------------------------------------------------

    /// <summary>
    /// Shows the boss banner once; the camera turns to the boss while the intro runs.
    /// </summary>
    public void StartBossUIInProgress()
    {
        if (BossUIPrefab == null || BossUIShown)
        {
            return;
        }
        BossUIShown = true;
        BossUIInProgress = true;

        BossUIInstance = GameManager._Instance.CreateGameObject(BossUIPrefab, GameManager._Instance.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.mapdata, this);

        foreach (DamageableEntity entity in _DamageableEntities)
        {
            if (entity is BossEntity)
            {
                GameManager._Instance._CameraScript.SetCameraBehavior(CameraScript.eCameraBehavior.follow_boss, Vector3.zero);
                break;
            }
        }
    }

    /// <summary>
    /// Called by BossUI when the banner animation ends: the banner goes and the waiting bosses play
    /// their start animation, at whose end they call EndBossUIInProgress.
    /// </summary>
    public void HideBossUI()
    {
        if (BossUIInstance != null)
        {
            Destroy(BossUIInstance);
            BossUIInstance = null;
        }

        List<DamageableEntity> entities = new List<DamageableEntity>(_DamageableEntities);
        foreach (DamageableEntity entity in entities)
        {
            if (entity is BossEntity && (entity as BossEntity).GetAnimState() == CharacterEntity.eAnimState.boss_start_idle)
            {
                (entity as BossEntity).SetAnimState(CharacterEntity.eAnimState.boss_start);
            }
        }
    }

    public void EndBossUIInProgress()
    {
        if (!BossUIInProgress)
        {
            return;
        }
        BossUIInProgress = false;

        if (GameManager._Instance._CameraScript.CameraBehavior == CameraScript.eCameraBehavior.follow_boss)
        {
            GameManager._Instance._CameraScript.SetCameraBehavior(CameraScript.eCameraBehavior.follow_players, Vector3.zero);
        }
    }
}
