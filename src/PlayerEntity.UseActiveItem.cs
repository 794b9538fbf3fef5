/*
 * Lets the player use the active item held in hand, and provides two standalone effects: a flat
 * endurance gain and a drunk effect with a voice line. Using an item takes two steps.
 * On_use_inventory_item_Early spawns the repeating items (skull, meteor, shockwave medal) right
 * away and schedules two follow-ups by name with Invoke. On_use_inventory_item_Done then restores
 * control, applies the remaining item types, destroys the held item and clears the reference.
 * Early copies the prefab, position, facing and rotation into fields, so the delayed callbacks
 * still work after Done has destroyed the item.
 */
using UnityEngine;

public partial class PlayerEntity : CharacterEntity
{
    /// <summary>
    /// Adds value to the first primary-statistics modifier and shows it as a floating number. With
    /// the glass trait the gain is zeroed, but the "+0" number and the effect still appear.
    /// </summary>
    public void DoEnduranceUp(float value)
    {
        if (GetTrait(Entity.eTrait.glass))
        {
            value = 0f;
        }

        PrimaryStatisticsModifiers[0].Value += value;
        RefreshMaxHPAndStatisticsPanel();
        // Every channel gets the same min and max, so the number is always grey; with
        // DOT_color_Range 0.5 each channel is 0.094 + 0.5 * 0.271 = 0.2295.
        DOT_color_RMin = 0.094f;
        DOT_color_RMax = 0.365f;
        DOT_color_GMin = 0.094f;
        DOT_color_GMax = 0.365f;
        DOT_color_BMin = 0.094f;
        DOT_color_BMax = 0.365f;
        DOT_color.r = DOT_color_RMin + DOT_color_Range * (DOT_color_RMax - DOT_color_RMin);
        DOT_color.g = DOT_color_GMin + DOT_color_Range * (DOT_color_GMax - DOT_color_GMin);
        DOT_color.b = DOT_color_BMin + DOT_color_Range * (DOT_color_BMax - DOT_color_BMin);
        // The text is built with float ToString, so a value of 2.5 shows as "+2.5" and a whole
        // value of 3 shows as "+3".
        CreateDamageNumberAnimated("+" + value.ToString(), DOT_color, DamageableEntity._Hash_heal);
        PlayEffect("endurance_change", GetFacingRight(), true);
    }

    /// <summary>
    /// The effect plays for every character; only the two listed characters also get a hiccup voice
    /// clip, and any other character stays silent.
    /// </summary>
    public void PlayDrunkEffectAndSfx()
    {
        PlayEffect("buff_drunk", GetFacingRight(), true);

        switch (_PlayerStringID)
        {
            case PlayerEntity.ePlayerStringID.punk_girl:
                {
                    SoundManager._Instance.PlaySfx(base.gameObject, SoundManager.eSfxCategory.player_voice, "punk_girl_hiccup", true, true, false);
                    break;
                }
            case PlayerEntity.ePlayerStringID.wheelchaired:
                {
                    SoundManager._Instance.PlaySfx(base.gameObject, SoundManager.eSfxCategory.player_voice, "wheelchaired_hiccup", true, true, false);
                    break;
                }
        }
    }

    private void On_use_inventory_item_Early()
    {
        // These three checks make the handler do nothing unless the animator is settled in a valid
        // state that has not changed since LateUpdate; any failed check skips the sound and the
        // item.
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }

        if (IsAnimStateChanging())
        {
            return;
        }

        if (IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }

        // The use sound plays for every item type, including types that only act in
        // On_use_inventory_item_Done.
        SoundManager._Instance.PlaySfx(base.gameObject, SoundManager.eSfxCategory.character, "use_inventory_item", true, true, false);

        switch (InventoryItemInHandEntity.ActiveType)
        {
            case ItemEntity.eActiveType.skull:
                {
                    // The prefab is copied into a field because Done destroys the held item, and
                    // the delayed skull calls still need the prefab after that.
                    InventoryItemObjectPrefab_skull = InventoryItemInHandEntity.SpecObjectPrefab;
                    Use_inventory_item_skull();
                    // Cancelling first keeps a repeated use from stacking pending calls. This
                    // gives three skulls: one now and one after each of the two delays.
                    base.CancelInvoke("Use_inventory_item_skull");
                    base.Invoke("Use_inventory_item_skull", 0.11666667f);
                    base.Invoke("Use_inventory_item_skull", 0.23333333f);
                    break;
                }
            case ItemEntity.eActiveType.meteor:
                {
                    // The 0f factor makes the facing term zero, so the first meteor is at the
                    // player's x, 4 units above the ground; with GroundPos.y 0 it is at y 4.
                    InventoryItemPosition_meteor_shower =
                        new Vector3(base.transform.position.x + 0f * ((!GetFacingRight()) ? -1f : 1f), GroundPos.y + 4f, base.transform.position.z);
                    InventoryItemObjectPrefab_meteor_shower = InventoryItemInHandEntity.SpecObjectPrefab;
                    // Facing is stored here so the delayed far and near meteors use the direction
                    // held at use time, even if the player turns afterwards.
                    InventoryItemFacingRight_meteor_shower = GetFacingRight();
                    Use_inventory_item_meteor(InventoryItemPosition_meteor_shower);
                    base.CancelInvoke("Use_inventory_item_meteor_far");
                    base.CancelInvoke("Use_inventory_item_meteor_near");
                    // Unlike the skull calls, these follow-ups are not cancelled in
                    // On_use_inventory_item_Done, so they still fire if Done runs before the
                    // delays end.
                    base.Invoke("Use_inventory_item_meteor_far", 0.11666667f);
                    base.Invoke("Use_inventory_item_meteor_near", 0.23333333f);
                    break;
                }
            case ItemEntity.eActiveType.shockwave_medal:
                {
                    InventoryItemPosition_shockwave_medal =
                        new Vector3(base.transform.position.x + 0.4f * ((!GetFacingRight()) ? -1f : 1f), GroundPos.y + 1.2f, base.transform.position.z);
                    InventoryItemObjectPrefab_shockwave_medal = InventoryItemInHandEntity.SpecObjectPrefab;
                    InventoryItemFacingRight_shockwave_medal = GetFacingRight();
                    // The rotation is captured now because Use_inventory_item_shockwave_medal
                    // reads this field for every projectile, including the delayed volleys.
                    InventoryItemRotation_shockwave_medal = base.transform.rotation;
                    Use_inventory_item_shockwave_medal(InventoryItemPosition_shockwave_medal);
                    base.CancelInvoke("Use_inventory_item_shockwave_medal_far");
                    base.CancelInvoke("Use_inventory_item_shockwave_medal_near");
                    base.Invoke("Use_inventory_item_shockwave_medal_far", 0.11666667f);
                    base.Invoke("Use_inventory_item_shockwave_medal_near", 0.23333333f);
                    break;
                }
        }
    }

    private void On_use_inventory_item_Done()
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }

        if (IsAnimStateChanging())
        {
            return;
        }

        if (IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }

        // Movement, input checks and damage taking are turned back on before the switch, so every
        // item type gets them; if a guard above returns, this, the item effect and the destruction
        // of the held item are all skipped.
        PlayEffect("use_inventory_item", GetFacingRight(), true);
        MoveEnabled = true;
        CheckPlayerInputBlockAndRollEnabled = true;
        SetDamageable(true);

        switch (InventoryItemInHandEntity.ActiveType)
        {
            case ItemEntity.eActiveType.skull:
                {
                    // Drops any skull calls still pending, so if Done runs before the second delay
                    // ends, fewer than three skulls appear.
                    base.CancelInvoke("Use_inventory_item_skull");
                    break;
                }
            case ItemEntity.eActiveType.steroid_arm:
                {
                    // Each buff here follows the same pattern: Clear, set the type, a full
                    // duration in seconds, period 0, the player as source, both start times set to
                    // now, and Singleton true. Steroid lasts 30 s.
                    DamageableEntity.BuffProperty steroidBuff = new DamageableEntity.BuffProperty();
                    steroidBuff.Clear();
                    steroidBuff.BuffType = DamageableEntity.eBuffType.steroid;
                    steroidBuff.BuffFullSec = 30f;
                    steroidBuff.BuffPeriodSec = 0f;
                    steroidBuff.EntityWhoAddedBuff = this;
                    steroidBuff.StartTimeFull = Time.time;
                    steroidBuff.StartTimePeriod = Time.time;
                    steroidBuff.Singleton = true;
                    StartBuff(steroidBuff);
                    break;
                }
            case ItemEntity.eActiveType.coffee:
                {
                    DamageableEntity.BuffProperty sprintBuff = new DamageableEntity.BuffProperty();
                    sprintBuff.Clear();
                    sprintBuff.BuffType = DamageableEntity.eBuffType.sprint;
                    sprintBuff.BuffFullSec = 60f;
                    sprintBuff.BuffPeriodSec = 0f;
                    sprintBuff.EntityWhoAddedBuff = this;
                    sprintBuff.StartTimeFull = Time.time;
                    sprintBuff.StartTimePeriod = Time.time;
                    sprintBuff.Singleton = true;
                    // Any slug buff is stopped before the 60 s sprint buff starts.
                    StopBuffByType(DamageableEntity.eBuffType.slug);
                    StartBuff(sprintBuff);
                    break;
                }
            case ItemEntity.eActiveType.rage_mask:
                {
                    DamageableEntity.BuffProperty enragedBuff = new DamageableEntity.BuffProperty();
                    enragedBuff.Clear();
                    enragedBuff.BuffType = DamageableEntity.eBuffType.enraged;
                    enragedBuff.BuffFullSec = 30f;
                    enragedBuff.BuffPeriodSec = 0f;
                    enragedBuff.EntityWhoAddedBuff = this;
                    enragedBuff.StartTimeFull = Time.time;
                    enragedBuff.StartTimePeriod = Time.time;
                    enragedBuff.Singleton = true;
                    StartBuff(enragedBuff);
                    break;
                }
            case ItemEntity.eActiveType.first_aid_kit:
                {
                    // The heal covers the gap to modified max HP plus 1, and is at least 1. With
                    // max 100 and current 37.6, (int)62.4 = 62, so the heal is 63. At or above
                    // max, the heal is 1.
                    float modifiedPrimaryStatistic = GetModifiedPrimaryStatistic(Entity.ePrimaryStatistic.hp, _MaxHP);
                    Heal(Mathf.Max(1, 1 + (int)(modifiedPrimaryStatistic - _CurrentHP)));
                    break;
                }
            case ItemEntity.eActiveType.shield_generator_pin:
                {
                    DamageableEntity.BuffProperty invulnerabilityBuff = new DamageableEntity.BuffProperty();
                    invulnerabilityBuff.Clear();
                    invulnerabilityBuff.BuffType = DamageableEntity.eBuffType.invulnerability;
                    invulnerabilityBuff.BuffFullSec = 20f;
                    invulnerabilityBuff.BuffPeriodSec = 0f;
                    invulnerabilityBuff.EntityWhoAddedBuff = this;
                    invulnerabilityBuff.StartTimeFull = Time.time;
                    invulnerabilityBuff.StartTimePeriod = Time.time;
                    invulnerabilityBuff.Singleton = true;
                    StartBuff(invulnerabilityBuff);
                    break;
                }
            case ItemEntity.eActiveType.life_steal_pin:
                {
                    // The player first gives up 20% of current HP (50 becomes 40). Then three 10 s
                    // buffs start; only electric aura has a nonzero period of 0.5 s.
                    _CurrentHP = 0.8f * _CurrentHP;
                    RefreshMaxHPAndStatisticsPanel();
                    DamageableEntity.BuffProperty flowBuff = new DamageableEntity.BuffProperty();
                    flowBuff.Clear();
                    flowBuff.BuffType = DamageableEntity.eBuffType.flow;
                    flowBuff.BuffFullSec = 10f;
                    flowBuff.BuffPeriodSec = 0f;
                    flowBuff.EntityWhoAddedBuff = this;
                    flowBuff.StartTimeFull = Time.time;
                    flowBuff.StartTimePeriod = Time.time;
                    flowBuff.Singleton = true;
                    StartBuff(flowBuff);
                    DamageableEntity.BuffProperty electricAuraBuff = new DamageableEntity.BuffProperty();
                    electricAuraBuff.Clear();
                    electricAuraBuff.BuffType = DamageableEntity.eBuffType.electric_aura;
                    electricAuraBuff.BuffFullSec = 10f;
                    electricAuraBuff.BuffPeriodSec = 0.5f;
                    electricAuraBuff.EntityWhoAddedBuff = this;
                    electricAuraBuff.StartTimeFull = Time.time;
                    electricAuraBuff.StartTimePeriod = Time.time;
                    electricAuraBuff.Singleton = true;
                    StartBuff(electricAuraBuff);
                    DamageableEntity.BuffProperty vengeanceBuff = new DamageableEntity.BuffProperty();
                    vengeanceBuff.Clear();
                    vengeanceBuff.BuffType = DamageableEntity.eBuffType.vengeance;
                    vengeanceBuff.BuffFullSec = 10f;
                    vengeanceBuff.BuffPeriodSec = 0f;
                    vengeanceBuff.EntityWhoAddedBuff = this;
                    vengeanceBuff.StartTimeFull = Time.time;
                    vengeanceBuff.StartTimePeriod = Time.time;
                    vengeanceBuff.Singleton = true;
                    StartBuff(vengeanceBuff);
                    break;
                }
            case ItemEntity.eActiveType.badge_rain_medal:
                {
                    // The 0f factor puts the spawn at the player's x on the ground. The object has
                    // no rotation and is parented under the map data, and its team leader is set
                    // before Initialize, as in the snowglobe branch.
                    GameObject badgeRainObject = GameManager._Instance.CreateGameObject(InventoryItemInHandEntity.SpecObjectPrefab, new Vector3(
                        base.transform.position.x + 0f * ((!GetFacingRight()) ? -1f : 1f), GroundPos.y, base.transform.position.z), Quaternion.identity, GameManager.eParentType.mapdata, this.MapData);
                    SpecialEntity badgeRain = badgeRainObject.GetComponent<SpecialEntity>();
                    badgeRain.SetTeamLeaderEntity(this);
                    badgeRain.Initialize();
                    break;
                }
            case ItemEntity.eActiveType.snowglobe:
                {
                    GameObject snowglobeObject = GameManager._Instance.CreateGameObject(InventoryItemInHandEntity.SpecObjectPrefab, new Vector3(
                        base.transform.position.x + 0f * ((!GetFacingRight()) ? -1f : 1f), GroundPos.y, base.transform.position.z), Quaternion.identity, GameManager.eParentType.mapdata, this.MapData);
                    SpecialEntity snowglobe = snowglobeObject.GetComponent<SpecialEntity>();
                    snowglobe.SetTeamLeaderEntity(this);
                    snowglobe.Initialize();
                    break;
                }
            case ItemEntity.eActiveType.challenge:
                {
                    GameManager.eEnemyType eliteType = GameManager.eEnemyType.invalid;
                    // Random.Range with int arguments excludes the upper bound and returns 0, 1 or
                    // 2, so one of the three cases always sets eliteType and it never stays
                    // invalid.
                    switch (Random.Range(0, 3))
                    {
                        case 0:
                            {
                                eliteType = GameManager.eEnemyType.elite_army_tracked_robot;
                                break;
                            }
                        case 1:
                            {
                                eliteType = GameManager.eEnemyType.elite_infected_bladearm;
                                break;
                            }
                        case 2:
                            {
                                eliteType = GameManager.eEnemyType.elite_infected_woodcutter;
                                break;
                            }
                    }
                    // The elite is flagged to give an extra reward when it dies, and the doors are
                    // closed once it is created.
                    DamageableEntity damageableEntity = GameManager._Instance.CreateEnemy(GameManager._Instance.GetEnemyPrefab(eliteType), this.MapData);
                    damageableEntity.NeedExtraRewardWhenDie = true;
                    GameManager._Instance.CloseTheDoors();
                    break;
                }
            case ItemEntity.eActiveType.file_of_duplicating:
                {
                    Use_inventory_item_file_of_duplicating();
                    break;
                }
            case ItemEntity.eActiveType.magnet_of_betrayal:
                {
                    Use_inventory_item_magnet_of_betrayal();
                    break;
                }
        }

        // Runs after the switch for every item type, so the item is used up whatever branch was
        // taken; the reference is cleared so the destroyed object is no longer reachable from the
        // field.
        Object.Destroy(InventoryItemInHandEntity.gameObject);
        InventoryItemInHandEntity = null;
    }

    private void Use_inventory_item_skull()
    {
        // Makes up to 21 tries, with the scatter radius falling from 2 units (index 20) to 0
        // (index 0).
        Vector3 spawnPos = base.transform.position;
        
        for (int index = 20; index >= 0; --index)
        {
            Vector2 scatter = Random.insideUnitCircle * 0.1f * index;
            // The offset is taken from the player's position on every try, so each try samples
            // around the player. If no try passes, the last point is still used.
            spawnPos.x = base.transform.position.x + scatter.x;
            spawnPos.z = base.transform.position.z + scatter.y;
            // Ground height is looked up from one unit above the sampled point, with 40f passed as
            // the second argument; then the spawn height offset is added.
            spawnPos.y = GameManager._Instance.GetGroundY(spawnPos + Vector3.up, 40f) + Constants.EntityCreateYFromGround;
            // A point is accepted when it is not blocked and has no smashable auto-damage entity.
            // The last try has radius 0, so the fallback is the player's own x and z.
            if (!this.MapData.IsBlock(spawnPos, true) && this.MapData.GetSmashableDamageAutomaticallyEntity(spawnPos) == null)
            {
                break;
            }
        }

        GameObject skullObject = GameManager._Instance.CreateGameObject(InventoryItemObjectPrefab_skull, spawnPos, Quaternion.identity, GameManager.eParentType.mapdata, this.MapData);
        EnemyEntity summonedAlly = skullObject.GetComponent<EnemyEntity>();
        summonedAlly.SetTeamLeaderEntity(this);
        summonedAlly.Initialize();
        // The ally is set to leave 57 to 63 seconds from now: a 60 s base plus a random offset of
        // up to 3 s either way.
        summonedAlly.AllyLeavingTime = Time.time + Random.Range(-3f, 3f) + 60f;

        // Flips the skull to match the player's current facing, which can change between the three
        // timed spawns.
        if (summonedAlly.GetFacingRight() != GetFacingRight())
            summonedAlly.Flip();
    }

    private void Use_inventory_item_meteor(Vector3 itemPos)
    {
        GameObject meteorObject = GameManager._Instance.CreateGameObject(InventoryItemObjectPrefab_meteor_shower, itemPos, Quaternion.identity, GameManager.eParentType.mapdata, this.MapData);
        SpecialEntity meteor = meteorObject.GetComponent<SpecialEntity>();
        meteor.SetTeamLeaderEntity(this);
        meteor.Initialize();
        
        // Matches the facing stored at use time, not the current facing, so all three meteors
        // point the same way.
        if (meteor.GetFacingRight() != InventoryItemFacingRight_meteor_shower)
            meteor.Flip();
    }

    private void Use_inventory_item_meteor_far()
    {
        // Facing right, this meteor is at x - 1, the same height and z + 1; facing left, it is at
        // x + 1. It lands behind the player.
        Use_inventory_item_meteor(
            new Vector3(InventoryItemPosition_meteor_shower.x - 1f * ((!InventoryItemFacingRight_meteor_shower) ? -1f : 1f), InventoryItemPosition_meteor_shower.y, InventoryItemPosition_meteor_shower.z + 1f));
    }

    private void Use_inventory_item_meteor_near()
    {
        // Facing right, this meteor is at x - 2, one unit higher and z - 1. It reads only stored
        // fields, so player movement after use does not shift it.
        Use_inventory_item_meteor(new Vector3(InventoryItemPosition_meteor_shower.x - 2f * ((!InventoryItemFacingRight_meteor_shower) ? -1f : 1f), 
            InventoryItemPosition_meteor_shower.y + 1f, InventoryItemPosition_meteor_shower.z - 1f));
    }

    private void Use_inventory_item_shockwave_medal(Vector3 itemPos)
    {
        // Fires nine projectiles from the same point with the stored rotation and the fixed
        // offsets listed. Each call rolls its own Random.Range(8f, 10f) value, so the nine differ.
        CreateProjectileOnPosition(itemPos, InventoryItemRotation_shockwave_medal, 0f, 0f, 
            Vector3.zero, InventoryItemObjectPrefab_shockwave_medal, Random.Range(8f, 10f), 0f, false, 0.02f);
        CreateProjectileOnPosition(itemPos, InventoryItemRotation_shockwave_medal, 0f, 0f, 
            new Vector3(-0.4f, 0f, -0.3f), InventoryItemObjectPrefab_shockwave_medal, Random.Range(8f, 10f), 0f, false, 0.02f);
        CreateProjectileOnPosition(itemPos, InventoryItemRotation_shockwave_medal, 0f, 0f, 
            new Vector3(-0.5f, 0f, 0.3f), InventoryItemObjectPrefab_shockwave_medal, Random.Range(8f, 10f), 0f, false, 0.02f);
        CreateProjectileOnPosition(itemPos, InventoryItemRotation_shockwave_medal, 0f, 0f, 
            new Vector3(-0.2f, 0f, -0.15f), InventoryItemObjectPrefab_shockwave_medal, Random.Range(8f, 10f), 0f, false, 0.02f);
        CreateProjectileOnPosition(itemPos, InventoryItemRotation_shockwave_medal, 0f, 0f, 
            new Vector3(-0.3f, 0f, 0.15f), InventoryItemObjectPrefab_shockwave_medal, Random.Range(8f, 10f), 0f, false, 0.02f);
        CreateProjectileOnPosition(itemPos, InventoryItemRotation_shockwave_medal, 0f, 0f, 
            new Vector3(-1.8f, 0f, -0.8f), InventoryItemObjectPrefab_shockwave_medal, Random.Range(8f, 10f), 0f, false, 0.02f);
        CreateProjectileOnPosition(itemPos, InventoryItemRotation_shockwave_medal, 0f, 0f, 
            new Vector3(-1.9f, 0f, 0.8f), InventoryItemObjectPrefab_shockwave_medal, Random.Range(8f, 10f), 0f, false, 0.02f);
        CreateProjectileOnPosition(itemPos, InventoryItemRotation_shockwave_medal, 0f, 0f, 
            new Vector3(-1.6f, 0f, -0.4f), InventoryItemObjectPrefab_shockwave_medal, Random.Range(8f, 10f), 0f, false, 0.02f);
        CreateProjectileOnPosition(itemPos, InventoryItemRotation_shockwave_medal, 0f, 0f, 
            new Vector3(-1.7f, 0f, 0.4f), InventoryItemObjectPrefab_shockwave_medal, Random.Range(8f, 10f), 0f, false, 0.02f);
    }

    private void Use_inventory_item_shockwave_medal_far()
    {
        // Same offset as the far meteor: 1 unit back against the stored facing and z + 1, at the
        // stored height.
        Use_inventory_item_shockwave_medal(
            new Vector3(InventoryItemPosition_shockwave_medal.x - 1f * ((!InventoryItemFacingRight_shockwave_medal) ? -1f : 1f), InventoryItemPosition_shockwave_medal.y, InventoryItemPosition_shockwave_medal.z + 1f));
    }

    private void Use_inventory_item_shockwave_medal_near()
    {
        // 2 units back and z - 1; unlike the near meteor, the height is unchanged.
        Use_inventory_item_shockwave_medal(
            new Vector3(InventoryItemPosition_shockwave_medal.x - 2f * ((!InventoryItemFacingRight_shockwave_medal) ? -1f : 1f), InventoryItemPosition_shockwave_medal.y, InventoryItemPosition_shockwave_medal.z - 1f));
    }
}
