/*
 * Spawns enemies and falling weapons near a randomly chosen player, runs the per-frame checks for
 * door exits, debug keys and the in-game menu button, and provides shared helpers for effects,
 * ground height, area damage and buffs, player colors and time scale. Win and loss are latched by
 * flags and handled after a delayed Invoke: a win goes to the menu scene, and a loss goes through
 * the death UI and then a fresh first mission. Item stands and enemy drops fill a float weight
 * array indexed by a slot enum and pass it to an internal roller built on RandomChoose. The roller
 * scales the upgrade slots by luck, zeroes slots that are used up, and drops duplicate prefabs.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;
using UnityEngine.SceneManagement;
using System;
using System.Security.Cryptography;
using UnityEngine.UI;

public partial class GameManager : MonoBehaviour
{
    //****************************************************
    //create functions

    public DamageableEntity CreateEnemy(GameObject prefab, MapData mapData)
    {
        //determine army position
        Vector3 spawnRefPos = transform.position;
        // The spawn is placed relative to a random player, falling back to this object's position
        // when there is none.
        DamageableEntity refTarget = GetActiveMapData().GetRandomPlayer();
        if (refTarget != null)
            spawnRefPos = refTarget.transform.position;

        //nearset to players chest spawn position is mapped to the camera nearest
        //to the player
        Vector3 nearestToPlayersChestSpawnPosition = ActiveMapData.GetNearestToPlayersChestSpawnPosition(spawnRefPos);
        // The offset direction points from the chest spawn point toward the player and is capped
        // at length 2. For example, a player 6 units east of the spawn point gives (6,0), which
        // becomes (2,0).
        Vector3 enemyPosition = spawnRefPos;
        Vector2 directionTowardsArmyPos = new Vector2(
                            spawnRefPos.x - nearestToPlayersChestSpawnPosition.x,
                            spawnRefPos.z - nearestToPlayersChestSpawnPosition.z);
        if (directionTowardsArmyPos.magnitude > 2.0f)
        {
            directionTowardsArmyPos.Normalize();
            directionTowardsArmyPos *= 2.0f;
        }
        // Up to 21 tries run, and each one pulls the candidate closer to the spawn point. At
        // rangeMax 20 the centre is shifted by the whole capped direction, with up to 2 units of
        // random jitter. At 10 it is shifted by half of that, with 1 unit of jitter. At 0 the
        // candidate is exactly the spawn point, so if every try is blocked, that point is used.
        for (int rangeMax = 20; rangeMax >= 0; rangeMax--)
        {
            Vector2 randomXZ = (0.05f * rangeMax) * directionTowardsArmyPos
                + UnityEngine.Random.insideUnitCircle * 0.1f * rangeMax;
            enemyPosition.x = nearestToPlayersChestSpawnPosition.x + randomXZ.x;
            enemyPosition.z = nearestToPlayersChestSpawnPosition.z + randomXZ.y;
            enemyPosition.y = nearestToPlayersChestSpawnPosition.y;
            // Casting from one unit above the spawn height lets the ray find ground that lies at
            // or slightly above the spawn point.
            enemyPosition.y = GetGroundY(enemyPosition + Vector3.up);
            if (!ActiveMapData.IsBlock(enemyPosition)
                && ActiveMapData.GetSmashableDamageAutomaticallyEntity(enemyPosition) == null)
                break;

        }
        // The lift above the ground is applied only after the blocking tests, because those tests
        // use the ground-level position.
        enemyPosition.y += Constants.EntityCreateYFromGround;

        //create
        GameObject go = CreateGameObject(prefab, enemyPosition, Quaternion.identity,
                        GameManager.eParentType.mapdata, mapData);
        EnemyEntity ee = go.GetComponent<EnemyEntity>();
        ee.Initialize();
        // The counter is raised only after Initialize succeeds, so it counts enemies that were
        // actually created.
        ActiveMapData.NumCreatedEnemies++;

        return ee;
    }

    /// <summary>
    /// Makes at most two placement attempts, and the second stays closer to the player. If both
    /// positions are blocked or hold a smashable entity, nothing is created.
    /// </summary>
    public void CreateWeapon(MapData mapData)
    {
        Vector3 spawnRefPos = transform.position;
        DamageableEntity refTarget = GetActiveMapData().GetRandomPlayer();
        if (refTarget != null)
            spawnRefPos = refTarget.transform.position;
        // The x position starts at the camera's x plus up to ±4.5 and is then clamped to within 5
        // of the player's x. The z position is drawn uniformly within ±3 of the player's z.
        Vector3 itemPosition = _CameraScript.transform.position;
        itemPosition.x += UnityEngine.Random.Range(-4.5f, 4.5f);
        itemPosition.x = Mathf.Clamp(itemPosition.x, spawnRefPos.x - 5, spawnRefPos.x + 5);
        itemPosition.z = UnityEngine.Random.Range(spawnRefPos.z - 3, spawnRefPos.z + 3);
        itemPosition.y = 0;
        // y is set to 0 first so that the downward ray always starts at height 10, whatever height
        // the camera is at.
        itemPosition.y = GetGroundY(itemPosition + 10 * Vector3.up);
        itemPosition.y += Constants.EntityCreateYFromGround;

        //try to find another pos
        if (ActiveMapData.IsBlock(itemPosition)
                || ActiveMapData.GetSmashableDamageAutomaticallyEntity(itemPosition) != null)
        {
            // The fallback uses the same scheme with a tighter window: x is clamped to within 2 of
            // the player and z varies by ±2.
            itemPosition = _CameraScript.transform.position;
            itemPosition.x += UnityEngine.Random.Range(-4.5f, 4.5f);
            itemPosition.x = Mathf.Clamp(itemPosition.x, spawnRefPos.x - 2, spawnRefPos.x + 2);
            itemPosition.z = UnityEngine.Random.Range(spawnRefPos.z - 2, spawnRefPos.z + 2);
            itemPosition.y = 0;
            itemPosition.y = GetGroundY(itemPosition + 10 * Vector3.up);
            itemPosition.y += Constants.EntityCreateYFromGround;
        }

        //no free pos found
        if (ActiveMapData.IsBlock(itemPosition)
                || ActiveMapData.GetSmashableDamageAutomaticallyEntity(itemPosition) != null)
            return;

        // Enum.GetValues returns the values sorted by their underlying value. The integer form of
        // Random.Range excludes its upper bound, so the pick covers barrel_poison and every value
        // after it, up to the last one.
        Array enumValues = System.Enum.GetValues(typeof(ItemEntity.eWeaponType));
        
        ItemEntity.eWeaponType weaponType =
            (ItemEntity.eWeaponType)(enumValues.GetValue(
                    UnityEngine.Random.Range(Array.IndexOf(enumValues, ItemEntity.eWeaponType.barrel_poison), enumValues.Length)));

        //create
        GameObject go = CreateGameObject(GetWeaponPrefab(weaponType),
            itemPosition, Quaternion.identity, GameManager.eParentType.mapdata, mapData);

        // The item is started in its fall animation and registered in the map's item list, so
        // map-wide item handling can find it.
        ItemEntity itemEntity = go.GetComponent<ItemEntity>();
        itemEntity.Initialize();
        itemEntity.SetAnimState(ItemEntity.eAnimState.fall);
        ActiveMapData.GetItems().Add(itemEntity);
    }




    //****************************************************
    //other
    private void Update()
    {
        // Nothing runs until a map is active, not even the lightning effects.
        if (!ActiveMapData)
            return;


        //for background effects
        if (LightningTimer < Time.time)
            DoLightning();


        // While a modal UI is open or the run is lost, door exits, debug keys and the menu button
        // are all ignored. Lightning still updates.
        if (ModalUIVisible || Lost)
            return;

        //check
        if (!MovePlayersToNextSceneInProgress)
        {
            // Moving to the next scene needs two things: every player stands in some door's bigger
            // area, and at least one player has reached a smaller door area. For example, with two
            // players both in door A's bigger area and one of them in its small area, the move
            // happens.
            int moveToNextScene = 0;
            bool oneFoundDoor = false;
            foreach (PlayerEntity playerEntity in ActiveMapData._Players)
            {
                if (playerEntity.DoorExitBiggerArea != null)
                    moveToNextScene++;

                if (playerEntity.DoorExitSmallArea != null)
                    oneFoundDoor = true;

            }
            // When oneFoundDoor is true the player list has at least one entry, so indexing
            // element 0 is valid. An empty list never passes, because oneFoundDoor stays false.
            if (oneFoundDoor && moveToNextScene == ActiveMapData._Players.Count)
            {
                // The door of the first player is the reference, and every other player's
                // bigger-area door must be the same object.
                DoorEntity door = ActiveMapData._Players[0].DoorExitBiggerArea;
                bool allPlayersThroughTheSameDoor = true;
                if (ActiveMapData._Players.Count > 1)
                {
                    for (int i = 1; i < ActiveMapData._Players.Count; i++)
                    {
                        if (ActiveMapData._Players[i].DoorExitBiggerArea != door)
                        {
                            allPlayersThroughTheSameDoor = false;
                            break;
                        }
                    }
                }
                if (allPlayersThroughTheSameDoor)
                    MovePlayersToNextScene(door);
            }
        }



        // Debug keys: F1 toggles the camera UI and sets music_volume to 0, F2 gives every player
        // 499 badge money and 499 energy cells, F3 flips the no-die and fast spell recharge test
        // flags together, and F4 calls the blueprint picker with a very large luck value.
        if (DebugTestKeysEnabled)
        {
            if (Input.GetKeyDown(KeyCode.F1))
            {
                _CameraScript.ShowHideUI();
                SoundManager._Instance.SetMasterMixerVolume("music_volume", 0);
            }
            if (Input.GetKeyDown(KeyCode.F2))
            {
                foreach (PlayerEntity player in ActiveMapData._Players)
                {
                    player.AddBadgeMoney(499);
                    player.AddEnergyCell(499);
                }
            }
            if (Input.GetKeyDown(KeyCode.F3))
            {
                PlayerNoDieTest = !PlayerNoDieTest;
                SpellFastRechargeTest = !SpellFastRechargeTest;
            }
            if (Input.GetKeyDown(KeyCode.F4))
            {
                GetRandomBluePrintPrefab(9999999.99f);
            }

        }


        // Every Rewired player is polled for action id 51. The break makes sure the menu is shown
        // only once, even if several players press it in the same frame.
        for (int i = 0; i < ReInput.players.playerCount; i++)
        {
            if (ReInput.players.GetPlayer(i).GetButtonDown(51))
            {
                IngameMenuManager._Instance.Show();
                break;
            }
        }

    }
    /// <summary>
    /// Disabling the component stops Unity from calling Update on it, which halts the door, debug
    /// and menu checks.
    /// </summary>
    public void GameOver()
    {
        enabled = false;
    }


    /// <summary>
    /// Spawns numInstances effects at random points within effectAreaRadius of worldPos. Each
    /// effect ID gets a random numeric suffix from randomIdxMin to randomIdxMax, both inclusive,
    /// and each effect gets a random gray tint.
    /// </summary>
    public void PlayEffectInAreaRandomIdx(MapData mapData, string effectID, int randomIdxMin, int randomIdxMax,
                        Vector3 worldPos, float effectAreaRadius = 0f, int numInstances = 1)
    {
        // The candidate is only used when the ground found there lies within 0.6 of worldPos.y.
        // This keeps effects off ledges and out of pits. Points that fail are skipped and not
        // retried, so fewer than numInstances effects may appear.
        float tolY = 0.6f;

        Vector3 pos;
        Vector2 xz;
        for (int i = 0; i < numInstances; i++)
        {
            xz = UnityEngine.Random.insideUnitCircle * effectAreaRadius;

            pos = new Vector3(worldPos.x + xz.x, worldPos.y + tolY, worldPos.z + xz.y);
            float groundY = GetGroundY(pos + Vector3.up);
            if (Mathf.Abs(groundY - worldPos.y) < tolY)
            {
                pos.y = groundY;
                float val = UnityEngine.Random.Range(0.6f, 1.0f);
                // The integer form of Random.Range excludes its upper bound, so randomIdxMax + 1
                // makes the upper index reachable. For example, min 1 and max 3 append 1, 2 or 3
                // to the ID.
                PlayEffectInternal(mapData, effectID + UnityEngine.Random.Range(randomIdxMin, randomIdxMax + 1), pos,
                    new Color(val, val, val), 0);
            }
        }
    }

    /// <summary>
    /// Every entry in _Effects whose ID matches spawns an instance, so duplicate IDs produce
    /// several objects. An ID with no match creates nothing.
    /// </summary>
    public void PlayEffectInternal(MapData mapData, string effectID, Vector3 worldPos, Color color,
        float rotationZ)
    {
        foreach (var ep in _Effects)
        {
            if (ep.EffectID == effectID)
            {
                GameObject go = CreateGameObject(ep.EffectPrefab, worldPos,
                    Quaternion.Euler(Constants.AnimRotationX, 0, rotationZ),
                    GameManager.eParentType.mapdata, mapData);
                // Tinting is skipped for white. When a tint is applied, each renderer keeps its
                // own alpha and only the RGB values are replaced.
                if (color != Color.white)
                {
                    Entity ent = go.GetComponent<Entity>();
                    if(ent != null)
                    {
                        foreach (Renderer ren in ent._Renders)
                        {
                            color.a = ren.material.color.a;
                            ren.material.color = color;
                        }
                    }
                }
                // A negative duration is changed to 10 seconds on the shared effect entry itself,
                // so later plays of the same effect also use 10.
                if (ep.DurationInSec < 0)
                    ep.DurationInSec = 10.0f;
                Destroy(go, ep.DurationInSec);
                if (ep.ParticleSystemEffect)
                {
                    // Stopping, clearing and then playing restarts the particle system from the
                    // beginning after instantiation.
                    ParticleSystem ps = go.GetComponentInChildren<ParticleSystem>();
                    if(ps != null)
                    {
                        ps.Stop();
                        ps.Clear();
                        ps.Play();
                    }
                }
            }
        }
    }

    //returns positive value as z should be negative according to camera view
    public int CalculateSortingOrder(float posZ)
    {
        // Larger negative z values give higher sorting orders, and the cast truncates toward zero.
        // For example, z = -1.5 gives 150 and z = 0.004 gives 0.
        return (int)(posZ * -100);
    }

    /// <summary>
    /// Weighted random index. A random value in [0, sum) is walked across the positive weights. For
    /// weights {1,0,3}, sum 4 and rand 2.5: index 0 leaves 1.5, index 1 is skipped, and index 2 is
    /// returned.
    /// </summary>
    public int RandomChoose(float[] weights)
    {
        float sum = 0.0f;
        foreach (float weight in weights)
            sum += weight;

        float rand = UnityEngine.Random.value * sum;
        for (int i = 0; i < weights.Length; i++)
        {
            if (weights[i] > 0.0f)
            {
                if (rand <= weights[i])
                    return i;
                else
                    rand -= weights[i];
            }
        }
        // Reached only when no positive weight absorbs rand, for example when every weight is
        // zero. In that case the last index is returned, even if its weight is zero.
        return weights.Length - 1;
    }

    //return y value
    public float GetGroundY(Vector3 pos, float addedRaycastDistance = 40)
    {
        // All colliders along the downward ray are collected, not just the first, so that hits on
        // other layers above the ground do not hide it.
        RaycastHit[] hits = Physics.RaycastAll(pos, -Vector3.up,
                            addedRaycastDistance);

        // The highest hit on the collision layer wins. If there is none, the invalid-ground
        // constant is returned, and callers add it to heights without checking.
        float allHitMaxY = Constants.GroundPosInvalid;
        for (int i = 0; i < hits.Length; ++i)
        {
            var hit = hits[i];
            if (hit.transform.gameObject.layer == LayerCollision)
            {
                if (allHitMaxY < hit.point.y)
                    allHitMaxY = hit.point.y;
            }
        }
        return allHitMaxY;
    }

    //returns true when target
    public bool DoAreaDamage(DamageableEntity.DoDamageParameters p,
                        Entity entityWhichDoDamage, float damageAreaRadius, float deltaCenterX = 0f)
    {
        // Every damageable entity on the damaging entity's map is tested. The result is true if at
        // least one took damage.
        bool hitOnTarget = false;
        for (int i = 0; i < entityWhichDoDamage.GetMapData().GetDamageableEntities().Count; i++)
        {
            DamageableEntity de = entityWhichDoDamage.GetMapData().GetDamageableEntities()[i];
            // Teammates of the attacker, the attacker itself, the damage source and entities that
            // refuse this attacker are all excluded.
            if (p.entityWhoAttack.AreWeInSameTeam(de))
                continue;
            if (de == p.entityWhoAttack)
                continue;
            if (de == entityWhichDoDamage)
                continue;
            if (!de.IsDamageable(p.entityWhoAttack))
                continue;
            // A separate vertical check allows height differences up to 0.7 times the radius. For
            // example, a radius of 2 allows 1.4.
            if (Mathf.Abs(de.transform.position.y - entityWhichDoDamage.transform.position.y)
                < 0.7f * damageAreaRadius)
            {
                Vector3 center = entityWhichDoDamage.transform.position;
                // The centre is pushed deltaCenterX along the source's facing. For example, with
                // deltaCenterX 1 and the source facing left, the centre moves to x - 1.
                center.x += (entityWhichDoDamage.GetFacingRight() ? 1 : -1) * deltaCenterX;
                // The horizontal distance uses the x returned by the target's GetNearestX for the
                // centre, while y and z come from the target's own position.
                Vector3 target = new Vector3(de.GetNearestX(center.x), de.transform.position.y, de.transform.position.z);
                if ((target - center).sqrMagnitude < damageAreaRadius * damageAreaRadius)
                {
                    //send hit animation only if the enemy on the front of entityWhichDoDamage (behind of entityWhichDoDamage)
                    bool sendHitAnimation = false;
                    // The hit animation is sent only for hit or knock damage, and only when the
                    // target is at or to the right of the source while facing right, or to the
                    // left of the source while facing left.
                    float deltaX = de.transform.position.x - entityWhichDoDamage.transform.position.x;
                    if (0 <= deltaX)
                    {
                        if (de.GetFacingRight())
                        {
                            if (p.damageAnimType == DamageableEntity.eDamageAnimType.hit
                                || p.damageAnimType == DamageableEntity.eDamageAnimType.knock)
                                sendHitAnimation = true;
                        }
                    }
                    else
                    {
                        if (!de.GetFacingRight())
                        {
                            if (p.damageAnimType == DamageableEntity.eDamageAnimType.hit
                                || p.damageAnimType == DamageableEntity.eDamageAnimType.knock)
                                sendHitAnimation = true;
                        }
                    }

                    hitOnTarget = true;
                    de.DoDamage(p, sendHitAnimation);
                }
            }
        }

        return hitOnTarget;
    }

    public void DoAreaBuff(DamageableEntity.BuffProperty p,
                        DamageableEntity entityWhichDoBuff, float damageAreaRadius, bool doOnTeamMembers)
    {
        // The distance is measured in the x/z plane only, so height is ignored here, unlike
        // DoAreaDamage. The boundary counts as inside because of <=.
        Vector2 dist = Vector2.zero;
        for (int i = 0; i < GetActiveMapData().GetDamageableEntities().Count; i++)
        {
            DamageableEntity de = GetActiveMapData().GetDamageableEntities()[i];
            if (de == entityWhichDoBuff)
                continue;
            // Entities that are not on the buffer's team are always candidates. Teammates are
            // included only when doOnTeamMembers is true. Dead entities and anything that is not a
            // CharacterEntity are skipped.
            if ((!doOnTeamMembers) && entityWhichDoBuff.AreWeInSameTeam(de))
                continue;
            if (de._CurrentHP <= 0)
                continue;
            if (!(de is CharacterEntity))
                continue;
            
            dist.x = de.GetNearestX(entityWhichDoBuff.transform.position.x) - entityWhichDoBuff.transform.position.x;
            dist.y = de.transform.position.z - entityWhichDoBuff.transform.position.z;
            if (dist.sqrMagnitude <= damageAreaRadius * damageAreaRadius)
            {
                de.StartBuff(p);
            }
        }
    }



    //player color

    

    public Color GetPlayerColor(int playerId)
    {
        // Player IDs start at 1, so player 1 uses index 0 of the colors chosen for this run.
        return _PlayerColorsInThisRun[playerId - 1];
    }

    /// <summary>
    /// Starts at a random index and probes forward, wrapping around, until it finds a color that is
    /// not reserved, then reserves that color. It expects at least one entry to be unreserved.
    /// </summary>
    Color GetRandomPlayerColor()
    {
        int randStart = UnityEngine.Random.Range(0, _PlayerColors.Length);
        while (_PlayerColors[randStart].Reserved)
        {
            randStart++;
            if (randStart >= _PlayerColors.Length)
                randStart = 0;
        }
        _PlayerColors[randStart].Reserved = true;
        return _PlayerColors[randStart].Color;
    }

    //timing

    public void SetTimeScale(float timeScale)
    {
        Time.timeScale = timeScale;
        // The physics step is scaled with the time scale, so there are always 100 fixed steps per
        // scaled second. For example, a scale of 0.5 gives 0.005 seconds per step.
        Time.fixedDeltaTime = 0.01f * Time.timeScale;
    }

    public void ResetTimeScale()
    {
        // The reset happens only while ResetTimeScaleEnabled is set. When the scale is already 1,
        // nothing is written.
        if (ResetTimeScaleEnabled)
        {
            if (Time.timeScale != 1.0f)
            {
                Time.timeScale = 1.0f;
                Time.fixedDeltaTime = 0.01f * Time.timeScale;
            }
        }
    }


    public void Won()
    {
        // Win and Lost latch, so only the first result of a run counts and repeated calls do
        // nothing.
        if (Win || Lost)
            return;
        Win = true;
        // Invoke looks the method up by its string name, so renaming ExitToMenu or ExitToCamp
        // needs the matching string changed here as well.
        Invoke("ExitToMenu", 4.3f);
    }
    public void Lose()
    {
        if (Win || Lost)
            return;
        Lost = true;
        Invoke("ExitToCamp", 1.5f);
    }
    void ExitToCamp()
    {
        // Without generated mission rooms there is nothing to close out, so no death UI appears.
        if (_MissionRooms == null)
            return;


        //write blue prints and rate back to the xml
        WriteAcquiredBluePrintsToBook(true);


        // Saving stays off from here until DeathUIEnd turns it back on.
        SaveEnabled = false;


        // The death UI is created without a map parent, so unloading the map scenes does not take
        // it with them.
        DeathUI = CreateGameObject(_Instance.DeathUIPrefab, transform.position, Quaternion.Euler(Constants.AnimRotationX, 0, 0),
                                GameManager.eParentType.nothing, ActiveMapData);
    }
    /// <summary>
    /// Resets the run after the death UI and starts a new first mission. Player progress is
    /// un-initialized, drop counters and time scale are reset, every loaded room scene is unloaded,
    /// and the run statistics are cleared.
    /// </summary>
    public void DeathUIEnd()
    {
        Lost = false;

        for (int i = 0; i < _PlayerProgresses.Count; i++)
        {
            if (_PlayerProgresses[i].IsInitialized())
                _PlayerProgresses[i].UnInitialize();
        }


        ClearNumDroppedInThisRun();
        ResetTimeScale();

        // Only scenes that are still loaded are unloaded. The unloads are asynchronous and are not
        // awaited before the new rooms load.
        for (int i = 0; i < _MissionRooms.Count; i++)
        {
            if (_MissionRooms[i].SceneInstance.isLoaded)
                UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(_MissionRooms[i].SceneInstance);
        }

        ActiveMissionType = eMissionType.mission_1;
        SetMissionBiomeVariaton();

        GlobalOutsideWeather = eWeatherID.not_set;
        // GenerateMission must fill _MissionRooms with at least two rooms, because entries 0 and 1
        // are read below.
        GenerateMission();
        NumSceneLoaded = 0;

        SinceMissionStart_RealTime = Time.realtimeSinceStartup;
        SinceMissionStart_EnergyCellsPerPlayer = 0;
        SinceMissionStart_BluePrintsCollected.Clear(); SinceMissionStart_BluePrintsCollected_UI_Idx = 0;
        SinceMissionStart_EnemiesDied.Clear();
        HitNumInRowMaxEnemy = 0;

        SaveEnabled = true;
        // Any pending enemy spawn from an earlier Invoke is cancelled so it cannot fire in the new
        // run.
        CancelInvoke("CreateWorkInProgressSceneEnemy");

        // The first room is loaded as an additive scene without the loading screen. The second
        // room loads asynchronously, and its operation drives the loading screen.
        SceneManager.LoadScene(_RoomCatalogue[_MissionRooms[0].Room_RoomCatalogueIdx].SceneID,
                                UnityEngine.SceneManagement.LoadSceneMode.Additive);
        LoadingScreen._Instance.Show(
            SceneManager.LoadSceneAsync(_RoomCatalogue[_MissionRooms[1].Room_RoomCatalogueIdx].SceneID,
                                        UnityEngine.SceneManagement.LoadSceneMode.Additive));
    }

    /// <summary>
    /// Loading "menu" in the default single mode replaces every open scene. The room unloads before
    /// it run only when mission rooms exist.
    /// </summary>
    public void ExitToMenu()
    {
        SaveEnabled = false;

        ResetTimeScale();

        if (_MissionRooms != null)
        {
            for (int i = 0; i < _MissionRooms.Count; i++)
            {
                if (_MissionRooms[i].SceneInstance.isLoaded)
                    UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(_MissionRooms[i].SceneInstance);
            }
        }

        SoundManager._Instance.StopAllMusic(true);
        LoadingScreen._Instance.Show(SceneManager.LoadSceneAsync("menu"));
    }

    //slots of the item stand weight tables
    private enum eStandItemSlot
    {
        /// <summary>
        /// The order of these members is the index order of the stand weight arrays, which are
        /// sized 15 to match. Slots from pendant onward are scaled by luck, and slots from
        /// drink_good onward are checked for duplicates.
        /// </summary>
        medium_hp,
        big_hp,
        drink_good,
        pendant,
        relic,
        active,
        pet,
        cloth,
        cloth_blue_print,
        spell,
        spell_blue_print,
        weapon,
        weapon_blue_print,
        relic_blue_print,
        ability_blue_print,
    }

    //slots of the item drop weight tables
    private enum eDropItemSlot
    {
        /// <summary>
        /// The order of these members is the index order of the drop weight arrays, which are sized
        /// 12 to match. Slots from big_hp onward are scaled by luck, and slots from drink onward
        /// are checked for duplicates.
        /// </summary>
        nothing,
        autopick_money,
        autopick_cell,
        autopick_heal,
        small_hp,
        medium_hp,
        big_hp,
        drink,
        pendant,
        relic,
        active,
        pet,
    }

    /// <summary>
    /// Fills itemPrefabs with numItems entries by rolling slots until that many non-null,
    /// non-duplicate prefabs are added. It changes the caller's weight array while it runs.
    /// </summary>
    List<GameObject> GetItemForItemStandsInternal(List<GameObject> itemPrefabs,
                            float[] randomItemWeight, float numItems, float luckPercent)
    {

        // Luck is a percentage, so 100 leaves the weights unchanged and 50 halves every weight
        // from pendant onward. The hp and drink slots are never scaled.
        float luckPercentMul = 0.01f * luckPercent;
        //luck percent only for upgrades
        for (int i = ((int)eStandItemSlot.pendant); i < randomItemWeight.Length; i++)
        {
            randomItemWeight[i] *= luckPercentMul;
        }


        // Per-slot pick counts enforce caps. medium_hp is zeroed after its second pick, big_hp
        // after its third, and pet after its first.
        int[] countEachGroup = new int[randomItemWeight.Length];
        int itemIdx = 1;
        while (itemIdx <= numItems)
        {
            int itemDecideID = RandomChoose(randomItemWeight);

            GameObject item = null;
            switch ((eStandItemSlot)itemDecideID)
            {
                case eStandItemSlot.medium_hp:
                    item = _Items_food_medium_hp[UnityEngine.Random.Range(0, _Items_food_medium_hp.Length)];
                    countEachGroup[itemDecideID]++;
                    if (countEachGroup[itemDecideID] > 1)
                        randomItemWeight[itemDecideID] = 0;
                    break;
                case eStandItemSlot.big_hp:
                    item = _Items_food_big_hp[UnityEngine.Random.Range(0, _Items_food_big_hp.Length)];
                    countEachGroup[itemDecideID]++;
                    if (countEachGroup[itemDecideID] > 2)
                        randomItemWeight[itemDecideID] = 0;
                    break;
                case eStandItemSlot.drink_good:
                    {
                        float drinkRandom = UnityEngine.Random.value;
                        // In camp, the better drink is used when any player has the medic ability
                        // and the normal drink otherwise. Outside camp the choice is 50/50.
                        if (IsMissionRoomActiveCamp())
                        {
                            drinkRandom = 1;
                            foreach (PlayerEntity playerEntity in ActiveMapData._Players)
                            {
                                if (playerEntity.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_medic))
                                {
                                    drinkRandom = 0;
                                    break;
                                }
                            }
                        }
                        if (drinkRandom < 0.5f)
                            item = _Items_drink_good_better[UnityEngine.Random.Range(0, _Items_drink_good_better.Length)];
                        else
                            item = _Items_drink_good[UnityEngine.Random.Range(0, _Items_drink_good.Length)];
                    }
                    break;
                case eStandItemSlot.pendant:
                    // Pendant, cloth, spell and weapon pickers receive ten times the luck. The
                    // other pickers receive it unchanged.
                    item = GetRandomPendantPrefab(10 * luckPercent);
                    break;
                case eStandItemSlot.relic:
                    item = GetRandomRelicPrefab(luckPercent);
                    // A slot whose picker returns null is zeroed so it is not rolled again. The
                    // pendant slot is not zeroed this way.
                    if (item == null)
                        randomItemWeight[itemDecideID] = 0;
                    break;
                case eStandItemSlot.active:
                    item = GetRandomActiveItemPrefab(luckPercent);
                    if (item == null)
                        randomItemWeight[itemDecideID] = 0;
                    break;
                case eStandItemSlot.pet:
                    item = GetRandomPetPrefab(luckPercent);
                    countEachGroup[itemDecideID]++;
                    // The count is at least 1 after the increment, so the pet slot is zeroed after
                    // its first pick.
                    if (countEachGroup[itemDecideID] > 0)
                        randomItemWeight[itemDecideID] = 0;
                    break;
                case eStandItemSlot.cloth:
                    item = GetRandomClothPrefab(10 * luckPercent);
                    if (item == null)
                        randomItemWeight[itemDecideID] = 0;
                    break;
                case eStandItemSlot.cloth_blue_print:
                    item = GetRandomClothBluePrintPrefab(luckPercent);
                    if (item == null)
                        randomItemWeight[itemDecideID] = 0;
                    break;
                case eStandItemSlot.spell:
                    item = GetRandomSpellPrefab(10 * luckPercent);
                    //no spell left => offer a pendant instead
                    if (item == null && randomItemWeight[(int)eStandItemSlot.pendant] == 0)
                    {
                        // When no spell is available and pendants currently have zero weight, the
                        // spell's weight is moved to the pendant slot. For example, the spell-only
                        // table then turns into a pendant-only table.
                        randomItemWeight[(int)eStandItemSlot.pendant] = randomItemWeight[itemDecideID];
                        randomItemWeight[itemDecideID] = 0;
                    }
                    break;
                case eStandItemSlot.spell_blue_print:
                    item = GetRandomSpellBluePrintPrefab(luckPercent);
                    if (item == null)
                        randomItemWeight[itemDecideID] = 0;
                    break;
                case eStandItemSlot.weapon:
                    item = GetRandomWeaponPrefab(10 * luckPercent);
                    if (item == null)
                        randomItemWeight[itemDecideID] = 0;
                    break;
                case eStandItemSlot.weapon_blue_print:
                    item = GetRandomWeaponBluePrintPrefab(luckPercent);
                    if (item == null)
                        randomItemWeight[itemDecideID] = 0;
                    break;
                case eStandItemSlot.relic_blue_print:
                    item = GetRandomRelicBluePrintPrefab(luckPercent);
                    if (item == null)
                        randomItemWeight[itemDecideID] = 0;
                    break;
                case eStandItemSlot.ability_blue_print:
                    item = GetRandomAbilityBluePrintPrefab(luckPercent);
                    if (item == null)
                        randomItemWeight[itemDecideID] = 0;
                    break;
            }

            // From drink_good onward, a prefab that is already in the list is discarded. The roll
            // is then repeated without advancing itemIdx. HP items may repeat up to their caps.
            if (itemDecideID >= (int)eStandItemSlot.drink_good)
            {
                for (int k = 0; k < itemPrefabs.Count; k++)
                {
                    if (itemPrefabs[k] == item)
                        item = null;
                }
            }
            if (item != null)
            {
                itemPrefabs.Add(item);
                itemIdx++;
            }
        }


        return itemPrefabs;
    }

    //returns the prefabs of the items
    public List<GameObject> GetItemsForItemStandsFreeSpell(float numItems)
    {
        List<GameObject> itemPrefabs = new List<GameObject>();

        // Only the spell slot has weight, so the luck multiplier does not change which slot is
        // picked. Luck only reaches the spell picker.
        float[] randomItems = new float[15];
        randomItems[(int)eStandItemSlot.medium_hp] = 0;
        randomItems[(int)eStandItemSlot.big_hp] = 0;
        randomItems[(int)eStandItemSlot.drink_good] = 0;
        randomItems[(int)eStandItemSlot.pendant] = 0;
        randomItems[(int)eStandItemSlot.relic] = 0;
        randomItems[(int)eStandItemSlot.active] = 0;
        randomItems[(int)eStandItemSlot.pet] = 0;
        randomItems[(int)eStandItemSlot.cloth] = 0;
        randomItems[(int)eStandItemSlot.cloth_blue_print] = 0;
        randomItems[(int)eStandItemSlot.spell] = 1;
        randomItems[(int)eStandItemSlot.spell_blue_print] = 0;
        randomItems[(int)eStandItemSlot.weapon] = 0;
        randomItems[(int)eStandItemSlot.weapon_blue_print] = 0;
        randomItems[(int)eStandItemSlot.relic_blue_print] = 0;
        randomItems[(int)eStandItemSlot.ability_blue_print] = 0;

        // Luck is 100 outside camp. In camp it is 1, which becomes 100000 if any player has the
        // vr_specialist ability.
        float luckPercent = 100;
        if (IsMissionRoomActiveCamp())
        {
            luckPercent = 1;
            foreach (PlayerEntity playerEntity in ActiveMapData._Players)
            {
                if (playerEntity.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_vr_specialist))
                    luckPercent = 1e+5f;
            }
        }

        return GetItemForItemStandsInternal(itemPrefabs,
                    randomItems, numItems, luckPercent);
    }

    //returns the prefabs of the items
    public List<GameObject> GetItemsForItemStandsFreeDrink(float numItems)
    {
        List<GameObject> itemPrefabs = new List<GameObject>();

        // drink_good sits before pendant, so the luck multiplier never applies to this table.
        // Every item is a drink.
        float[] randomItems = new float[15];
        randomItems[(int)eStandItemSlot.medium_hp] = 0;
        randomItems[(int)eStandItemSlot.big_hp] = 0;
        randomItems[(int)eStandItemSlot.drink_good] = 1;
        randomItems[(int)eStandItemSlot.pendant] = 0;
        randomItems[(int)eStandItemSlot.relic] = 0;
        randomItems[(int)eStandItemSlot.active] = 0;
        randomItems[(int)eStandItemSlot.pet] = 0;
        randomItems[(int)eStandItemSlot.cloth] = 0;
        randomItems[(int)eStandItemSlot.cloth_blue_print] = 0;
        randomItems[(int)eStandItemSlot.spell] = 0;
        randomItems[(int)eStandItemSlot.spell_blue_print] = 0;
        randomItems[(int)eStandItemSlot.weapon] = 0;
        randomItems[(int)eStandItemSlot.weapon_blue_print] = 0;
        randomItems[(int)eStandItemSlot.relic_blue_print] = 0;
        randomItems[(int)eStandItemSlot.ability_blue_print] = 0;

        return GetItemForItemStandsInternal(itemPrefabs,
                    randomItems, numItems, 100);
    }

    //returns the prefabs of the items
    public List<GameObject> GetItemsForItemStandsFree(float numItems)
    {
        List<GameObject> itemPrefabs = new List<GameObject>();

        // Total weight is 54 at luck 100. Relic, active, pet, cloth and spell each have a 10/54
        // chance, and each blueprint slot has 1/54.
        float[] randomItems = new float[15];
        randomItems[(int)eStandItemSlot.medium_hp] = 0;
        randomItems[(int)eStandItemSlot.big_hp] = 0;
        randomItems[(int)eStandItemSlot.drink_good] = 0;
        randomItems[(int)eStandItemSlot.pendant] = 0;
        randomItems[(int)eStandItemSlot.relic] = 10;
        randomItems[(int)eStandItemSlot.active] = 10;
        randomItems[(int)eStandItemSlot.pet] = 10;
        randomItems[(int)eStandItemSlot.cloth] = 10;
        randomItems[(int)eStandItemSlot.cloth_blue_print] = 1;
        randomItems[(int)eStandItemSlot.spell] = 10;
        randomItems[(int)eStandItemSlot.spell_blue_print] = 1;
        randomItems[(int)eStandItemSlot.weapon] = 0;
        randomItems[(int)eStandItemSlot.weapon_blue_print] = 1;
        randomItems[(int)eStandItemSlot.relic_blue_print] = 1;
        randomItems[(int)eStandItemSlot.ability_blue_print] = 1;

        return GetItemForItemStandsInternal(itemPrefabs,
                    randomItems, numItems, 100);
    }

    //returns the prefabs of the items
    public List<GameObject> GetItemsForItemStandsMoney(float numItems)
    {
        List<GameObject> itemPrefabs = new List<GameObject>();

        // Total weight is 95: relic 50, pendant 20, pet 20 and big_hp 5. The big_hp weight is not
        // scaled by luck.
        float[] randomItems = new float[15];
        randomItems[(int)eStandItemSlot.medium_hp] = 0;
        randomItems[(int)eStandItemSlot.big_hp] = 5;
        randomItems[(int)eStandItemSlot.drink_good] = 0;
        randomItems[(int)eStandItemSlot.pendant] = 20;
        randomItems[(int)eStandItemSlot.relic] = 50;
        randomItems[(int)eStandItemSlot.active] = 0;
        randomItems[(int)eStandItemSlot.pet] = 20;
        randomItems[(int)eStandItemSlot.cloth] = 0;
        randomItems[(int)eStandItemSlot.cloth_blue_print] = 0;
        randomItems[(int)eStandItemSlot.spell] = 0;
        randomItems[(int)eStandItemSlot.spell_blue_print] = 0;
        randomItems[(int)eStandItemSlot.weapon] = 0;
        randomItems[(int)eStandItemSlot.weapon_blue_print] = 0;
        randomItems[(int)eStandItemSlot.relic_blue_print] = 0;
        randomItems[(int)eStandItemSlot.ability_blue_print] = 0;

        return GetItemForItemStandsInternal(itemPrefabs,
                    randomItems, numItems, 100);
    }

    //returns the prefabs of the items
    public List<GameObject> GetItemsForItemStandsWeapon(float numItems)
    {
        List<GameObject> itemPrefabs = new List<GameObject>();

        float[] randomItems = new float[15];
        randomItems[(int)eStandItemSlot.medium_hp] = 0;
        randomItems[(int)eStandItemSlot.big_hp] = 0;
        randomItems[(int)eStandItemSlot.drink_good] = 0;
        randomItems[(int)eStandItemSlot.pendant] = 0;
        randomItems[(int)eStandItemSlot.relic] = 0;
        randomItems[(int)eStandItemSlot.active] = 0;
        randomItems[(int)eStandItemSlot.pet] = 0;
        randomItems[(int)eStandItemSlot.cloth] = 0;
        randomItems[(int)eStandItemSlot.cloth_blue_print] = 0;
        randomItems[(int)eStandItemSlot.spell] = 0;
        randomItems[(int)eStandItemSlot.spell_blue_print] = 0;
        randomItems[(int)eStandItemSlot.weapon] = 1;
        randomItems[(int)eStandItemSlot.weapon_blue_print] = 0;
        randomItems[(int)eStandItemSlot.relic_blue_print] = 0;
        randomItems[(int)eStandItemSlot.ability_blue_print] = 0;

        // Same luck rule as the spell stand, except that the camp bonus needs the gunsmith
        // ability.
        float luckPercent = 100;
        if (IsMissionRoomActiveCamp())
        {
            luckPercent = 1;
            foreach (PlayerEntity playerEntity in ActiveMapData._Players)
            {
                if (playerEntity.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_gunsmith))
                    luckPercent = 1e+5f;
            }
        }

        return GetItemForItemStandsInternal(itemPrefabs,
                    randomItems, numItems, luckPercent);
    }

    /// <summary>
    /// Unlike the stands, a fixed number of rolls is made. Rolls that produce nothing, a null or a
    /// duplicate are simply lost.
    /// </summary>
    List<GameObject> GetItemDropInternal(List<GameObject> itemPrefabs,
                            float[] randomItemWeight, 
                            float[] numItemsWeight, float luckPercent)
    {
        float luckPercentMul = 0.01f * luckPercent;
        //luck percent only for upgrades
        for (int i = ((int)eDropItemSlot.big_hp); i < randomItemWeight.Length; i++)
        {
            randomItemWeight[i] *= luckPercentMul;
        }

        // The count is 1 plus a weighted index. With the low-level enemy table
        // {30,70,30,5,4,3,2,1}, whose sum is 145, one roll comes with probability 30/145, two
        // rolls with 70/145, and so on up to eight.
        int numItems = 1 + RandomChoose(numItemsWeight);
        for (int i = 1; i <= numItems; i++)
        {
            int itemDecideID = RandomChoose(randomItemWeight);

            GameObject item = null;
            switch ((eDropItemSlot)itemDecideID)
            {
                // The nothing slot adds no item but still uses up one of the rolls.
                case eDropItemSlot.nothing:
                    break;
                case eDropItemSlot.autopick_money:
                    item = _Items_autopick_money[UnityEngine.Random.Range(0, _Items_autopick_money.Length)];
                    break;
                case eDropItemSlot.autopick_cell:
                    item = _Items_autopick_cell[UnityEngine.Random.Range(0, _Items_autopick_cell.Length)];
                    break;
                case eDropItemSlot.autopick_heal:
                    item = _Items_autopick_heal[UnityEngine.Random.Range(0, _Items_autopick_heal.Length)];
                    break;
                case eDropItemSlot.small_hp:
                    item = _Items_food_small_hp[UnityEngine.Random.Range(0, _Items_food_small_hp.Length)];
                    break;
                case eDropItemSlot.medium_hp:
                    item = _Items_food_medium_hp[UnityEngine.Random.Range(0, _Items_food_medium_hp.Length)];
                    break;
                case eDropItemSlot.big_hp:
                    item = _Items_food_big_hp[UnityEngine.Random.Range(0, _Items_food_big_hp.Length)];
                    break;
                case eDropItemSlot.drink:
                    // 70% of drink rolls give a good drink, split evenly between normal and
                    // better. The other 30% give a bad drink.
                    if (UnityEngine.Random.value < 0.7f)
                    {
                        if (UnityEngine.Random.value < 0.5f)
                            item = _Items_drink_good_better[UnityEngine.Random.Range(0, _Items_drink_good_better.Length)];
                        else
                            item = _Items_drink_good[UnityEngine.Random.Range(0, _Items_drink_good.Length)];
                    }
                    else
                        item = _Items_drink_bad[UnityEngine.Random.Range(0, _Items_drink_bad.Length)];
                    break;
                case eDropItemSlot.pendant:
                    item = GetRandomPendantPrefab(luckPercent);
                    break;
                case eDropItemSlot.relic:
                    item = GetRandomRelicPrefab(luckPercent);
                    break;
                case eDropItemSlot.active:
                    item = GetRandomActiveItemPrefab(luckPercent);
                    break;
                case eDropItemSlot.pet:
                    item = GetRandomPetPrefab(luckPercent);
                    break;
            }

            // From drink onward, a prefab already in the list is dropped, and that includes the
            // energy cells added by the caller. Food and autopick prefabs may repeat.
            if (itemDecideID >= (int)eDropItemSlot.drink)
            {
                for (int k = 0; k < itemPrefabs.Count; k++)
                {
                    if (itemPrefabs[k] == item)
                        item = null;
                }
            }
            if (item != null)
                itemPrefabs.Add(item);
        }

        return itemPrefabs;
    }

    /// <summary>
    /// Builds the drop list for a low-level enemy. Energy cells are added first, with a count that
    /// depends on the player count, and then the weighted drop rolls append their items.
    /// </summary>
    public List<GameObject> GetItemDropByLowLevelEnemy(float luckPercent)
    {
        List<GameObject> itemPrefabs = new List<GameObject>();

        // 1 to 3 cells is the default, and it is kept for player counts other than 1 through 4.
        int moneyMin = 1;
        int moneyMax = 3;
        switch (ActiveMapData._Players.Count)
        {
            // For a single player the range becomes 0 to 2 when the enemy hit count is 2 or less.
            // If no player has traits enabled in mission 1, that is replaced by 3 to 5.
            case 1:
                //coming from mission 1 practicly => money to low
                if (GetHitNumInRowMaxEnemy() <= 2)
                {
                    moneyMin = 0;
                    moneyMax = 2;
                }
                bool traitsEnabled = false;
                foreach (PlayerEntity playerEntity in ActiveMapData._Players)
                {
                    if (playerEntity.IsTraitsEnabled())
                    {
                        traitsEnabled = true;
                        break;
                    }
                }
                if (!traitsEnabled)
                {
                    switch (ActiveMissionType)
                    {
                        case eMissionType.mission_1:
                            {
                                moneyMin = 3;
                                moneyMax = 5;
                            }
                            break;

                    }
                }

                break;
            // More players means fewer cells per enemy: 1–2 for two players, 0–2 for three and 0–1
            // for four.
            case 2:
                moneyMin = 1;
                moneyMax = 2;
                break;
            case 3:
                moneyMin = 0;
                moneyMax = 2;
                break;
            case 4:
                moneyMin = 0;
                moneyMax = 1;
                break;
        }
        for (int i = 1; i <= UnityEngine.Random.Range(moneyMin, moneyMax + 1); i++)
        {
            // The integer Random.Range excludes its upper bound, so every prefab in the cell array
            // can be chosen.
            GameObject item = _Items_autopick_cell[UnityEngine.Random.Range(0,
                                        _Items_autopick_cell.Length)];
            if (item != null)
            {
                itemPrefabs.Add(item);
            }
        }




        // Weights for the number of drop rolls: 1 roll has weight 30, 2 rolls 70, 3 rolls 30, and
        // 4 to 8 rolls 5 down to 1.
        float[] numPossib = { 30, 70, 30, 5, 4, 3, 2, 1 };
        float[] randomItems = new float[12];

        int noDrop = 140;
        // The money weight is split between players using integer division, and the part removed
        // goes to "nothing". For example, 3 players give money 30 and nothing 140 + 60 = 200. A
        // single player gives 90 and 140.
        int money = 90 / UnityEngine.Mathf.Max(1, ActiveMapData._Players.Count);
        noDrop += 90 - money;
        randomItems[(int)eDropItemSlot.nothing] = noDrop;
        randomItems[(int)eDropItemSlot.autopick_money] = money;
        randomItems[(int)eDropItemSlot.autopick_cell] = 0;
        randomItems[(int)eDropItemSlot.autopick_heal] = 4;
        randomItems[(int)eDropItemSlot.small_hp] = 0;
        randomItems[(int)eDropItemSlot.medium_hp] = 0;
        randomItems[(int)eDropItemSlot.big_hp] = 0;
        randomItems[(int)eDropItemSlot.drink] = 4;
        randomItems[(int)eDropItemSlot.pendant] = 5;
        randomItems[(int)eDropItemSlot.relic] = 0;
        randomItems[(int)eDropItemSlot.active] = 0;
        randomItems[(int)eDropItemSlot.pet] = 0;

        // Food weights get smaller and shift toward big_hp in later missions. Of these, only
        // big_hp is scaled by luck.
        switch (ActiveMissionType)
        {
            case eMissionType.mission_1:
                {
                    randomItems[(int)eDropItemSlot.small_hp] = 3;
                    randomItems[(int)eDropItemSlot.medium_hp] = 2;
                    randomItems[(int)eDropItemSlot.big_hp] = 1;
                }
                break;
            case eMissionType.mission_2:
                {
                    randomItems[(int)eDropItemSlot.small_hp] = 2;
                    randomItems[(int)eDropItemSlot.medium_hp] = 1;
                    randomItems[(int)eDropItemSlot.big_hp] = 1;
                }
                break;
            case eMissionType.mission_3:
                {
                    randomItems[(int)eDropItemSlot.small_hp] = 0;
                    randomItems[(int)eDropItemSlot.medium_hp] = 1;
                    randomItems[(int)eDropItemSlot.big_hp] = 1;
                }
                break;
            default:
                {
                    randomItems[(int)eDropItemSlot.small_hp] = 0;
                    randomItems[(int)eDropItemSlot.medium_hp] = 0;
                    randomItems[(int)eDropItemSlot.big_hp] = 1;
                }
                break;
        }



        // The golden idol raises the money weight by half, once, no matter how many players carry
        // it. For example, 90 becomes 135.
        foreach (PlayerEntity playerEntity in ActiveMapData._Players)
        {
            if (playerEntity.HasPassiveItem(ItemEntity.ePassiveType.golden_idol))
            {
                randomItems[(int)eDropItemSlot.autopick_money] *= 1.5f;
                break;
            }
        }

        return GetItemDropInternal(itemPrefabs, randomItems, numPossib, luckPercent);
    }

}
