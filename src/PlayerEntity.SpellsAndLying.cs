/*
 * Turns each selected spell into its in-game effect and drives the player's downed, self-revive
 * and CPR states. Each OnCreateSpell_ handler reads the prefab of the currently selected spell
 * from SpellsSelection[SpellsSelectionIdx]. It then either starts a buff on the player, applies an
 * area buff, spawns a SpecialEntity or ally EnemyEntity, or throws an ItemEntity. Multi-hit spells
 * cast the first hit at once and schedule the rest with Invoke, sharing position, prefab and
 * facing through fields. DoLie picks between a revive granted by an ability or passive and a plain
 * lie that needs another player's CPR; the Enter/Update/Exit state methods then run that choice to
 * idle, or to a lost game when nobody is left standing.
 */
using UnityEngine;

using Rewired;

public partial class PlayerEntity : CharacterEntity
{

    /// <summary>
    /// Puts a 10 s barbed_wire buff on the caster that ticks every 0.5 s, giving 20 periods over
    /// its life; Singleton is set on the buff.
    /// </summary>
    void OnCreateSpell_barbed_wire() {
        DamageableEntity.BuffProperty b = new DamageableEntity.BuffProperty();
        b.Clear();
        b.BuffType = DamageableEntity.eBuffType.barbed_wire;
        b.BuffFullSec = 10f;
        b.BuffPeriodSec = 0.5f;
        b.EntityWhoAddedBuff = this;
        b.StartTimeFull = Time.time;
        b.StartTimePeriod = Time.time;
        b.Singleton = true;
        StartBuff(b);
    }

    /// <summary>
    /// The cast point sits 4 units above the ground at the player's x and z. Unity's Invoke cannot
    /// pass arguments, so the position, prefab and facing are stored in fields for the four delayed
    /// hits at 0.15, 0.30, 0.45 and 0.60 s to read.
    /// </summary>
    void OnCreateSpell_meteor_shower() {
        SpellPosition_meteor_shower = new Vector3(transform.position.x + 0f * (GetFacingRight() ? 1f : -1f), GroundPos.y + 4f, transform.position.z);
        SpellObjectPrefab_meteor_shower = SpellsSelection[SpellsSelectionIdx].SpellParameters.SpellProperty.SpellObjectPrefab;
        SpellFacingRight_meteor_shower = GetFacingRight();
        CreateSpell_meteor_shower_common(SpellPosition_meteor_shower);
        Invoke("CreateSpell_meteor_shower_far", 0.15f);
        Invoke("CreateSpell_meteor_shower_near", 0.30f);
        Invoke("CreateSpell_meteor_shower_far2", 0.45f);
        Invoke("CreateSpell_meteor_shower_near2", 0.60f);
    }
    /// <summary>
    /// Spawns one meteor as a SpecialEntity owned by this player and flips it to match the facing
    /// captured at cast time, not the player's current facing, so the later hits stay consistent if
    /// the player turns.
    /// </summary>
    void CreateSpell_meteor_shower_common(Vector3 spellPos) {
        GameObject o = GameManager._Instance.CreateGameObject(SpellObjectPrefab_meteor_shower, spellPos, Quaternion.identity, GameManager.eParentType.mapdata, this.MapData);
        SpecialEntity e = o.GetComponent<SpecialEntity>();
        e.SetTeamLeaderEntity(this);
        e.Initialize();
        if (e.GetFacingRight() != SpellFacingRight_meteor_shower) {
            e.Flip();
        }
    }
    /// <summary>
    /// Offsets are mirrored by the stored facing. Facing right, this hit lands 1 unit back in x and
    /// 1 unit deeper in z than the first; facing left it lands 1 unit forward in x instead.
    /// </summary>
    void CreateSpell_meteor_shower_far() {
        CreateSpell_meteor_shower_common(new Vector3(
            SpellPosition_meteor_shower.x - 1f * (SpellFacingRight_meteor_shower ? 1f : -1f), SpellPosition_meteor_shower.y, SpellPosition_meteor_shower.z + 1f
        ));
    }
    /// <summary>
    /// Facing right gives x - 2, y + 1, z - 1 relative to the first meteor.
    /// </summary>
    void CreateSpell_meteor_shower_near() {
        CreateSpell_meteor_shower_common(new Vector3(
            SpellPosition_meteor_shower.x - 2f * (SpellFacingRight_meteor_shower ? 1f : -1f), SpellPosition_meteor_shower.y + 1f, SpellPosition_meteor_shower.z - 1f
        ));
    }
    void CreateSpell_meteor_shower_far2() {
        CreateSpell_meteor_shower_common(new Vector3(
            SpellPosition_meteor_shower.x - 1.5f * (SpellFacingRight_meteor_shower ? 1f : -1f), SpellPosition_meteor_shower.y, SpellPosition_meteor_shower.z + 2f
        ));
    }
    void CreateSpell_meteor_shower_near2() {
        CreateSpell_meteor_shower_common(new Vector3(
            SpellPosition_meteor_shower.x - 0.5f * (SpellFacingRight_meteor_shower ? 1f : -1f), SpellPosition_meteor_shower.y + 1f, SpellPosition_meteor_shower.z - 2f
        ));
    }

    /// <summary>
    /// Spawns the arrows SpecialEntity at the player's x and z, EntityCreateYFromGround above the
    /// ground, and aligns its facing with the player's.
    /// </summary>
    void OnCreateSpell_fallen_arrows() {
        SpellPosition = new Vector3(transform.position.x + 0f * (GetFacingRight() ? 1f : -1f), GroundPos.y + Constants.EntityCreateYFromGround, transform.position.z);
        GameObject o = GameManager._Instance.CreateGameObject(SpellsSelection[SpellsSelectionIdx].SpellParameters.SpellProperty.SpellObjectPrefab, SpellPosition, Quaternion.identity, GameManager.eParentType.mapdata, this.MapData);
        SpecialEntity e = o.GetComponent<SpecialEntity>();
        e.SetTeamLeaderEntity(this);
        e.Initialize();
        if (e.GetFacingRight() != GetFacingRight()) {
            e.Flip();
        }
    }

    /// <summary>
    /// Lightning is placed directly on the ground, and its sorting order is derived from its own
    /// depth (z) so it draws correctly against other entities.
    /// </summary>
    void OnCreateSpell_lightning() {
        GameObject o = GameManager._Instance.CreateGameObject(SpellsSelection[SpellsSelectionIdx].SpellParameters.SpellProperty.SpellObjectPrefab, new Vector3(transform.position.x + 0f * (GetFacingRight() ? 1f : -1f), GroundPos.y, transform.position.z), Quaternion.identity, GameManager.eParentType.mapdata, this.MapData);
        SpecialEntity e = o.GetComponent<SpecialEntity>();
        e.SetTeamLeaderEntity(this);
        e.Initialize();
        e.SetSortingOrder(e.transform.position.z);
    }

    /// <summary>
    /// Places the supply near the chest spawn point closest to the player, pulled toward the player
    /// by at most 2 units in the x/z plane. Example: a player 5 units away gives a direction vector
    /// rescaled to length 2.
    /// </summary>
    void OnCreateSpell_supply() {
        Vector3 vNearestChestSpawnPosition = this.MapData.GetNearestToPlayersChestSpawnPosition(transform.position);
        Vector2 vDistanceToPlayer = new Vector2(transform.position.x - vNearestChestSpawnPosition.x, transform.position.z - vNearestChestSpawnPosition.z);
        if (vDistanceToPlayer.magnitude > 2f) {
            vDistanceToPlayer.Normalize();
            vDistanceToPlayer *= 2f;
        }
        // Tries 21 candidates from far to near. At i = 20 the offset is the full pull vector plus
        // random scatter up to radius 2; at i = 0 it is exactly the chest spawn point. The loop
        // stops at the first ground-snapped spot that is not a block and has no smashable
        // auto-damage entity. If none passes, the i = 0 spot is used anyway.
        for (int i = 20; i >= 0; i--) {
            Vector2 vGetNearestChestSpawnPositionTry = (0.05f * i) * vDistanceToPlayer + Random.insideUnitCircle * 0.1f * i;
            SpellPosition.x = vNearestChestSpawnPosition.x + vGetNearestChestSpawnPositionTry.x;
            SpellPosition.z = vNearestChestSpawnPosition.z + vGetNearestChestSpawnPositionTry.y;
            SpellPosition.y = vNearestChestSpawnPosition.y;

            // Snaps the candidate to the ground by probing down from 1 unit above it, with 40 as
            // the probe range argument.
            SpellPosition.y = GameManager._Instance.GetGroundY(SpellPosition + Vector3.up, 40f);
            if (!this.MapData.IsBlock(SpellPosition, true) && this.MapData.GetSmashableDamageAutomaticallyEntity(SpellPosition) == null) {
                break;
            }
        }

        // Unlike the other spawned spells, the supply object is not given a team leader.
        GameObject o = GameManager._Instance.CreateGameObject(SpellsSelection[SpellsSelectionIdx].SpellParameters.SpellProperty.SpellObjectPrefab, SpellPosition, Quaternion.identity, GameManager.eParentType.mapdata, this.MapData);
        SpecialEntity e = o.GetComponent<SpecialEntity>();
        e.Initialize();
        e.SetSortingOrder(e.transform.position.z);
    }

    /// <summary>
    /// Summons one allied EnemyEntity at the player's x and z that faces the same way as the
    /// player.
    /// </summary>
    void OnCreateSpell_reinforcement() {
        SpellPosition = new Vector3(transform.position.x - 0f * (GetFacingRight() ? 1f : -1f), GroundPos.y + Constants.EntityCreateYFromGround, transform.position.z);
        GameObject o = GameManager._Instance.CreateGameObject(SpellsSelection[SpellsSelectionIdx].SpellParameters.SpellProperty.SpellObjectPrefab, SpellPosition, Quaternion.identity, GameManager.eParentType.mapdata, this.MapData);
        EnemyEntity e = o.GetComponent<EnemyEntity>();
        e.SetTeamLeaderEntity(this);
        e.Initialize();
        // The ally stays for 20% of the spell's default cooldown, but never less than 10 s.
        // Example: a cooldown of 30 gives max(10, 6) = 10 s; a cooldown of 100 gives 20 s.
        e.AllyLeavingTime = Time.time + Mathf.Max(10f, 0.2f * SpellsSelection[SpellsSelectionIdx].SpellParameters.SpellProperty.CoolDownTimeDefault);
        if (e.GetFacingRight() != GetFacingRight()) {
            e.Flip();
        }
    }

    /// <summary>
    /// A 20 s shield buff on the caster. A period of 0 means no periodic ticks are configured for
    /// it.
    /// </summary>
    void OnCreateSpell_shield() {
        DamageableEntity.BuffProperty b = new DamageableEntity.BuffProperty();
        b.Clear();
        b.BuffType = DamageableEntity.eBuffType.shield;
        b.BuffFullSec = 20f;
        b.BuffPeriodSec = 0f;
        b.EntityWhoAddedBuff = this;
        b.StartTimeFull = Time.time;
        b.StartTimePeriod = Time.time;
        b.Singleton = true;
        StartBuff(b);
    }

    /// <summary>
    /// Shared by the item-based spells: spawns the spell prefab as an ItemEntity, registers it in
    /// the map's item list and throws it from the player's position.
    /// </summary>
    void CreateSpellItemEntityAndThrow() {
        SpellPosition = new Vector3(transform.position.x - 0f * (GetFacingRight() ? 1f : -1f), GroundPos.y + Constants.EntityCreateYFromGround, transform.position.z);
        GameObject o = GameManager._Instance.CreateGameObject(SpellsSelection[SpellsSelectionIdx].SpellParameters.SpellProperty.SpellObjectPrefab, SpellPosition, Quaternion.identity, GameManager.eParentType.mapdata, this.MapData);
        ItemEntity e = o.GetComponent<ItemEntity>();
        e.Initialize();
        // Sorting order is set just behind the player (z - 0.05) with uniqueness turned off, then
        // uniqueness is turned back on for later updates.
        e.UniqueSortingOrder = false;
        e.SetSortingOrder(transform.position.z - 0.05f);
        e.UniqueSortingOrder = true;
        this.MapData.GetItems().Add(e);
        e.SetItemInUse(true);
        e.SetAnimState(ItemEntity.eAnimState.throwing);
        bool bThrowRight = GetFacingRight();
        float fZRotation = 0f;
        if (fZRotation > 90f) {
            fZRotation = 180f - fZRotation;
            bThrowRight = GetFacingRight();
        }
        // Flipping can change the item's rotation, so the previous z rotation is saved and
        // restored after the flip.
        if (e.GetFacingRight() != GetFacingRight()) {
            Quaternion qPrevRot = e.transform.rotation;
            e.Flip();
            e.transform.rotation = Quaternion.Euler(e.transform.rotation.eulerAngles.x, e.transform.rotation.eulerAngles.y, qPrevRot.eulerAngles.z);
        }
        // Copies the item's rotation onto its animation node, tilted by AnimRotationX and signed
        // by its facing, then resets the object's own rotation to identity.
        e.ModifyAnimNodeRotation((e.GetFacingRight() ? 1 : -1) * Constants.AnimRotationX, e.transform.rotation.eulerAngles.y, e.transform.rotation.eulerAngles.z);
        e.transform.rotation = Quaternion.identity;
        // Converts any depth difference between the item and the player into height via
        // AnimRotationXTan, then places the item on the player's depth plane so the throw starts
        // from there.
        e.transform.position = new Vector3(e.transform.position.x, e.transform.position.y + (e.transform.position.z - transform.position.z) * Constants.AnimRotationXTan, transform.position.z);
        e._PickableItem = false;
        // The throw reuses the shared _ThrowParameters, so it is cleared first. The item is thrown
        // level (both directions 0) toward the player's facing with force 1.5 and random spin,
        // does no damage in flight, and cannot be picked up.
        _ThrowParameters.Clear();
        _ThrowParameters.entityWhoThrown = this;
        _ThrowParameters.doDamageWhenThrown = false;
        _ThrowParameters.throwingRight = bThrowRight;
        _ThrowParameters.directionXY = 0f;
        _ThrowParameters.directionZ = 0;
        _ThrowParameters.force = 1.5f;
        _ThrowParameters.randomRotation = true;
        e.StartThrow(_ThrowParameters);
    }

    void OnCreateSpell_music_box() {
        CreateSpellItemEntityAndThrow();
    }
    
    void OnCreateSpell_oil_bomb() {
        CreateSpellItemEntityAndThrow();
    }
    
    void OnCreateSpell_buzz_saw() {
        CreateSpellItemEntityAndThrow();
    }

    void OnCreateSpell_bear_trap() {
        CreateSpellItemEntityAndThrow();
    }

    /// <summary>
    /// Summons seven skeletons: one at once and six more between 0.1 and 0.5 s later. The prefab is
    /// stored in a field because the delayed calls take no arguments.
    /// </summary>
    void OnCreateSpell_skeleton() {
        SpellObjectPrefab_skeleton = SpellsSelection[SpellsSelectionIdx].SpellParameters.SpellProperty.SpellObjectPrefab;
        CreateSpell_skeleton_common();
        Invoke("CreateSpell_skeleton_common", 0.1f);
        Invoke("CreateSpell_skeleton_common", 0.2f);
        Invoke("CreateSpell_skeleton_common", 0.25f);
        Invoke("CreateSpell_skeleton_common", 0.3f);
        Invoke("CreateSpell_skeleton_common", 0.35f);
        Invoke("CreateSpell_skeleton_common", 0.5f);
    }
    /// <summary>
    /// Since the destination is the player's own position, the pull vector is zero. Each try is
    /// therefore only random scatter around the player, with radius up to 0.1 * i, shrinking to the
    /// player's exact spot at i = 0.
    /// </summary>
    void CreateSpell_skeleton_common() {
        Vector3 vDestination = transform.position;
        SpellPosition_skeleton = vDestination;
        Vector2 vDistanceToPlayer = new Vector2(transform.position.x - vDestination.x, transform.position.z - vDestination.z);
        if (vDistanceToPlayer.magnitude > 2f) {
            vDistanceToPlayer.Normalize();
            vDistanceToPlayer *= 2f;
        }
        for (int i = 20; i >= 0; i--) {
            Vector2 vGetNearestChestSpawnPositionTry = (0.05f * i) * vDistanceToPlayer + Random.insideUnitCircle * 0.1f * i;
            SpellPosition_skeleton.x = vDestination.x + vGetNearestChestSpawnPositionTry.x;
            SpellPosition_skeleton.z = vDestination.z + vGetNearestChestSpawnPositionTry.y;
            SpellPosition_skeleton.y = vDestination.y;

            // Unlike the supply, the skeleton is raised EntityCreateYFromGround above the ground
            // it snaps to.
            SpellPosition_skeleton.y = GameManager._Instance.GetGroundY(SpellPosition_skeleton + Vector3.up, 40f) + Constants.EntityCreateYFromGround;
            if (!this.MapData.IsBlock(SpellPosition_skeleton, true) && this.MapData.GetSmashableDamageAutomaticallyEntity(SpellPosition_skeleton) == null) {
                break;
            }
        }

        GameObject o = GameManager._Instance.CreateGameObject(SpellObjectPrefab_skeleton, SpellPosition_skeleton, Quaternion.identity, GameManager.eParentType.mapdata, this.MapData);
        EnemyEntity e = o.GetComponent<EnemyEntity>();
        e.SetTeamLeaderEntity(this);
        e.Initialize();
        // Adds up to ±3 s of random variation to each skeleton's stay, on top of max(10 s, 20% of
        // the cooldown), so the summoned group does not leave all at once.
        e.AllyLeavingTime = Time.time + Random.Range(-3f, 3f) + Mathf.Max(10f, 0.2f * SpellsSelection[SpellsSelectionIdx].SpellParameters.SpellProperty.CoolDownTimeDefault);
        if (e.GetFacingRight() != GetFacingRight()) {
            e.Flip();
        }
    }

    /// <summary>
    /// The curse, weak and vulnerable spells share one pattern: play the effect, then hand a
    /// Singleton buff to GameManager.DoAreaBuff with this player as source and 9f as the area
    /// argument. They differ only in buff type and duration (20 s, 15 s and 10 s).
    /// </summary>
    void OnCreateSpell_curse_of_chief() {
        PlayEffect("spell_curse_of_chief", GetFacingRight(), true);
        DamageableEntity.BuffProperty b = new DamageableEntity.BuffProperty();
        b.Clear();
        b.BuffType = DamageableEntity.eBuffType.curse_of_chief;
        b.BuffFullSec = 20f;
        b.BuffPeriodSec = 0f;
        b.EntityWhoAddedBuff = this;
        b.StartTimeFull = Time.time;
        b.StartTimePeriod = Time.time;
        b.Singleton = true;
        GameManager._Instance.DoAreaBuff(b, this, 9f, false);
    }

    void OnCreateSpell_weak() {
        PlayEffect("spell_weak", GetFacingRight(), true);
        DamageableEntity.BuffProperty b = new DamageableEntity.BuffProperty();
        b.Clear();
        b.BuffType = DamageableEntity.eBuffType.weak;
        b.BuffFullSec = 15f;
        b.BuffPeriodSec = 0f;
        b.EntityWhoAddedBuff = this;
        b.StartTimeFull = Time.time;
        b.StartTimePeriod = Time.time;
        b.Singleton = true;
        GameManager._Instance.DoAreaBuff(b, this, 9f, false);
    }

    void OnCreateSpell_vulnerable() {
        PlayEffect("spell_vulnerable", GetFacingRight(), true);
        DamageableEntity.BuffProperty b = new DamageableEntity.BuffProperty();
        b.Clear();
        b.BuffType = DamageableEntity.eBuffType.vulnerable;
        b.BuffFullSec = 10f;
        b.BuffPeriodSec = 0f;
        b.EntityWhoAddedBuff = this;
        b.StartTimeFull = Time.time;
        b.StartTimePeriod = Time.time;
        b.Singleton = true;
        GameManager._Instance.DoAreaBuff(b, this, 9f, false);
    }

    /// <summary>
    /// The first orb spawns 0.4 units ahead of the player and 1.2 above the ground, using the
    /// player's rotation at cast time. Four more follow at 0.15, 0.30, 0.40 and 0.50 s from stored
    /// position, prefab, facing and rotation.
    /// </summary>
    void OnCreateSpell_electric_orb() {
        SpellPosition_electric_orb_attack = new Vector3(transform.position.x + 0.4f * (GetFacingRight() ? 1f : -1f), GroundPos.y + 1.2f, transform.position.z);
        SpellObjectPrefab_electric_orb_attack = SpellsSelection[SpellsSelectionIdx].SpellParameters.SpellProperty.SpellObjectPrefab;
        SpellFacingRight_electric_orb_attack = GetFacingRight();
        SpellRotation_electric_orb_attack = transform.rotation;
        CreateSpell_electric_orb_common(SpellPosition_electric_orb_attack);
        Invoke("CreateSpell_electric_orb_2", 0.15f);
        Invoke("CreateSpell_electric_orb_3", 0.30f);
        Invoke("CreateSpell_electric_orb_4", 0.40f);
        Invoke("CreateSpell_electric_orb_5", 0.50f);
    }
    void CreateSpell_electric_orb_common(Vector3 spellPos) {
        // Every orb is a projectile of the stored prefab, with a random value between 2 and 4
        // passed for each one.
        CreateProjectileOnPosition(spellPos, SpellRotation_electric_orb_attack, 0f, 0f, Vector3.zero, SpellObjectPrefab_electric_orb_attack, Random.Range(2f, 4f), 0f, false, 0.02f);
    }
    void CreateSpell_electric_orb_2() {
        Vector3 vSpellPos = new Vector3(
            SpellPosition_electric_orb_attack.x - 0.5f * (SpellFacingRight_electric_orb_attack ? 1f : -1f), SpellPosition_electric_orb_attack.y, SpellPosition_electric_orb_attack.z + 1f
        );
        // Only the follow-up orbs check for blocks. A follow-up position inside a block is skipped
        // rather than moved, so fewer than five orbs can appear; the first orb always spawns.
        if (!this.MapData.IsBlock(vSpellPos, false)) {
            CreateSpell_electric_orb_common(vSpellPos);
        }
    }
    void CreateSpell_electric_orb_3() {
        Vector3 vSpellPos = new Vector3(
            SpellPosition_electric_orb_attack.x + 1f * (SpellFacingRight_electric_orb_attack ? 1f : -1f), SpellPosition_electric_orb_attack.y, SpellPosition_electric_orb_attack.z - 0.5f
        );
        if (!this.MapData.IsBlock(vSpellPos, false)) {
            CreateSpell_electric_orb_common(vSpellPos);
        }
    }
    void CreateSpell_electric_orb_4() {
        Vector3 vSpellPos = new Vector3(
            SpellPosition_electric_orb_attack.x - 0.5f * (SpellFacingRight_electric_orb_attack ? 1f : -1f), SpellPosition_electric_orb_attack.y, SpellPosition_electric_orb_attack.z - 2f
        );
        if (!this.MapData.IsBlock(vSpellPos, false)) {
            CreateSpell_electric_orb_common(vSpellPos);
        }
    }
    void CreateSpell_electric_orb_5() {
        Vector3 vSpellPos = new Vector3(
            SpellPosition_electric_orb_attack.x + 1.5f * (SpellFacingRight_electric_orb_attack ? 1f : -1f), SpellPosition_electric_orb_attack.y, SpellPosition_electric_orb_attack.z - 1.25f
        );
        if (!this.MapData.IsBlock(vSpellPos, false)) {
            CreateSpell_electric_orb_common(vSpellPos);
        }
    }

    /// <summary>
    /// Like the arrows spell, but the snowstorm sits directly on the ground rather than
    /// EntityCreateYFromGround above it.
    /// </summary>
    void OnCreateSpell_snowstorm() {
        SpellPosition = new Vector3(transform.position.x + 0f * (GetFacingRight() ? 1f : -1f), GroundPos.y, transform.position.z);
        GameObject o = GameManager._Instance.CreateGameObject(SpellsSelection[SpellsSelectionIdx].SpellParameters.SpellProperty.SpellObjectPrefab, SpellPosition, Quaternion.identity, GameManager.eParentType.mapdata, this.MapData);
        SpecialEntity e = o.GetComponent<SpecialEntity>();
        e.SetTeamLeaderEntity(this);
        e.Initialize();
        if (e.GetFacingRight() != GetFacingRight()) {
            e.Flip();
        }
    }

    /// <summary>
    /// Called when the player goes down. The checks run in a fixed priority order. The hacker
    /// ability revives on a fresh 5% roll each time. Guardian angel and devil's agreement each
    /// revive once, tracked by their counters. Any other case leads to a lie that needs CPR.
    /// Because hacker is checked first, a lucky roll keeps the one-time revives for later.
    /// </summary>
    public void DoLie()
    {
        EnableAnimStateChange = true;
        if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_hacker) && Random.value < 0.05f)
        {
            PlayEffect("ability_hacker", GetFacingRight(), true);
            SetAnimState(eAnimState.lie_and_stand_up_automatically);
        }
        else if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_guardian_angel) && NumVariableAbility_guardian_angel < 1)
        {
            PlayEffect("ability_guardian_angel", GetFacingRight(), true);
            ++NumVariableAbility_guardian_angel;
            SetAnimState(eAnimState.lie_and_stand_up_automatically);
        }
        else if (HasPassiveItem(ItemEntity.ePassiveType.devils_agreement) && NumVariablePassive_devils_agreement < 1)
        {
            PlayEffect("passive_devils_agreement", GetFacingRight(), true);
            ++NumVariablePassive_devils_agreement;
            // The devil's agreement revive costs 66 points from the first primary statistics
            // modifier, and max HP and the panel are refreshed to reflect it.
            PrimaryStatisticsModifiers[0].Value -= 66f;
            RefreshMaxHPAndStatisticsPanel();
            SetAnimState(eAnimState.lie_and_stand_up_automatically);
        }
        else
        {
            SetAnimState(eAnimState.lie);
        }
    }

    /// <summary>
    /// Self-revive entry: drops any held weapon, plays the lie animation, cancels the pending
    /// fire-colour invoke, restores white colouring, clears all DOTs and buffs, and sets HP to 0.
    /// The player then stands up after 1 s.
    /// </summary>
    protected override void Enter_lie_and_stand_up_automatically()
    {
        if (OnAnimStateEnter())
        {
            if (WeaponItemInHandEntity)
            {
                DropWeaponItem();
            }

            SetAnimatorSpeed(1f);
            AnimatorPlay(_Hash_lie);
            CancelInvoke("ColoringTo_Color_dot_fire");
            if (Color.white != _ColoringBase)
            {
                Coloring(0.25f, Color.white, true);
            }
            StopAllDOTs();
            StopAllBuffs();
            _CurrentHP = 0f;
            LieAndStandUpAutomaticallyEndTime = Time.time + 1f;
        }
    }


    protected override void Update_lie_and_stand_up_automatically()
    {

        // Runs once, when the 1 s timer passes, because the end time is then pushed to infinity.
        // HP is raised off zero before healing 100, and a 5 s invulnerability buff covers the
        // stand-up.
        if (LieAndStandUpAutomaticallyEndTime < Time.time)
        {
            LieAndStandUpAutomaticallyEndTime = float.PositiveInfinity;
            AnimatorPlay(_Hash_lie_standup);
            _CurrentHP = 0.01f;
            Heal(100f);
            PlayEffect("cpr_revive", GetFacingRight(), true);
            SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "player_revive");
            DamageableEntity.BuffProperty b = new DamageableEntity.BuffProperty();
            b.Clear();
            b.BuffType = DamageableEntity.eBuffType.invulnerability;
            b.BuffFullSec = 5f;
            b.BuffPeriodSec = 0f;
            b.EntityWhoAddedBuff = this;
            b.StartTimeFull = Time.time;
            b.StartTimePeriod = Time.time;
            b.Singleton = true;
            StartBuff(b);
        }

        // The stand-up is only treated as finished once the animator reports the lie_standup state
        // at normalizedTime ≥ 1, meaning one full play. The player then returns to idle.
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_lie_standup)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                SetAnimState(eAnimState.idle);
            }
        }
    }

    /// <summary>
    /// Leaving either lie state re-enables DoHPZeroThingsCallEnabled, so the next time HP reaches
    /// zero the downed handling can run again.
    /// </summary>
    protected override void Exit_lie_and_stand_up_automatically()
    {
        if (OnAnimStateExit())
        {
            DoHPZeroThingsCallEnabled = true;
        }
    }

    /// <summary>
    /// Plain downed state: same cleanup as the self-revive, but the player is flagged as needing
    /// CPR and shows the CPR sign instead of starting a timer.
    /// </summary>
    protected override void Enter_lie()
    {
        if (OnAnimStateEnter())
        {
            if (WeaponItemInHandEntity)
            {
                DropWeaponItem();
            }

            SetAnimatorSpeed(1f);
            AnimatorPlay(_Hash_lie);
            if (Color.white != _ColoringBase)
            {
                Coloring(0.25f, Color.white, true);
            }
            StopAllDOTs();
            StopAllBuffs();
            CPRNeeded = true;
            CPRSignUI.SetVisible(true);
            _CurrentHP = 0f;

            // This player's flag is set before counting, so it is included. If every player on the
            // map needs CPR, the game is lost. Example: with 2 players, the second to go down
            // triggers Lose.
            int lieNum = 0;
            foreach (PlayerEntity p in this.MapData._Players) {
                if (p.CPRNeeded)
                    lieNum++;
            }
            if (lieNum == this.MapData._Players.Count)
                GameManager._Instance.Lose();
        }
    }

    protected override void Update_lie()
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }

        // The revive happens only when the CPR animation has played through and CPRNeeded has been
        // cleared. It restores 20 HP, compared with 100 for the self-revive, and grants 5 s of
        // invulnerability. The stand-up animation then leads to idle through the branch below.
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_lie_cpr)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f && !CPRNeeded)
            {
                _CurrentHP = 0.01f;
                Heal(20f);
                PlayEffect("cpr_revive", GetFacingRight(), true);
                SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "player_revive");
                AnimatorPlay(_Hash_lie_standup);
                DamageableEntity.BuffProperty b = new DamageableEntity.BuffProperty();
                b.Clear();
                b.BuffType = DamageableEntity.eBuffType.invulnerability;
                b.BuffFullSec = 5f;
                b.BuffPeriodSec = 0f;
                b.EntityWhoAddedBuff = this;
                b.StartTimeFull = Time.time;
                b.StartTimePeriod = Time.time;
                b.Singleton = true;
                StartBuff(b);
            }
        }
        else if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_lie_standup)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                SetAnimState(eAnimState.idle);
            }
        }
    }

    /// <summary>
    /// Clears the CPR sign and flag whichever way the lie ends, so the player is no longer counted
    /// as downed in the lose check.
    /// </summary>
    protected override void Exit_lie()
    {
        if (OnAnimStateExit())
        {
            DoHPZeroThingsCallEnabled = true;
            CPRSignUI.SetVisible(false);
            CPRNeeded = false;
        }
    }

    /// <summary>
    /// Starts CPR on the downed player found nearby. That reference moves into CPRInProgressEntity
    /// and the nearby slot is cleared, so the same target is not picked up twice.
    /// </summary>
    protected override void Enter_do_cpr()
    {
        if (OnAnimStateEnter())
        {
            if (WeaponItemInHandEntity)
            {
                DropWeaponItem();
            }

            CPRInProgressEntity = CPRNeededEntityNearby;
            CPRNeededEntityNearby = null;
            CPRInProgressEntity.CPRInProgress = true;
            CPRButtonUIs[CPRButtonIdx].SetVisible(true);
            // Picks a random ready button index from 0 to Count - 1, since the integer
            // Random.Range excludes its upper bound.
            CPRReadyButtonIdx = Random.Range(0, CPRReadyButtonUIs.Count);
            // If rescuer and target face the same way, the rescuer flips so that the two face each
            // other.
            if (CPRInProgressEntity.GetFacingRight() == GetFacingRight())
            {
                Flip();
            }
            AnimatorPlay(_Hash_kneel_down, 0, 0f);
            // The rescuer is matched to the target's position 0.02 units nearer in z. For the
            // wheelchaired character it is also shifted 0.5 units against the target's facing; for
            // example, when the target faces right, x moves by -0.5.
            Vector3 p = new Vector3(0f, 0f, -0.02f);
            switch (CPRInProgressEntity._PlayerStringID)
            {
                case ePlayerStringID.punk_girl:
                    break;
                case ePlayerStringID.wheelchaired:
                    p.x -= 0.5f * (CPRInProgressEntity.GetFacingRight() ? 1 : -1);
                    break;
            }
            MatchTargetEntity(CPRInProgressEntity, p, 0.25f, true, GroundUnit);
            CPRInProgressEntity.CPRSignUI.SetVisible(false);
            CPRButtonBar.SetVisible(true);
            CPRButtonBar.Reset();
            // The faster resurrection ability starts CPR at phase 1 instead of phase 2. The
            // activate timer starts at 0 and the input cache is emptied, so CPR input starts from
            // a clean state.
            if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_faster_resurrection))
            {
                PlayEffect("ability_faster_resurrection", GetFacingRight(), true);
                CPRInProgressPhase = 1;
            }
            else
            {
                CPRInProgressPhase = 2;
            }
            CPRInProgressActivateTimer = 0f;
            _PlayerInputCache.Clear();
        }
    }
}
