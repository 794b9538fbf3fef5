/*
 * Runs an enemy's animation-event callbacks and a few related hooks. Each attack callback first
 * confirms the animator is settled in its state. It then refills the shared _DoDamageParameters
 * and calls DamageEnemies or DoAreaDamage; on a hit it zeroes AttackStartTime and usually plays a
 * collision effect. The break-away callbacks spawn body-part prefabs at named skeleton nodes and
 * hand them to InitBreakAwayItem or InitBreakAwayRightHandItem to be thrown. The rest keeps the
 * executable state in step with MapData's executable and damageable lists, and adjusts AI weapon
 * search, path blocking, the HP bar and the z interaction distance.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class EnemyEntity : CharacterEntity {

    /// <summary>
    /// Heavy-attack hit event. The three guards drop the event if the animator's name hash is
    /// invalid, a transition is under way, or the state changed since the last LateUpdate, so no
    /// damage is dealt unless the animator is settled. The damage profile is picked first by
    /// _HeavyAttackCategory and then by _EnemyType.
    /// </summary>
    void OnAttackDamage_h_attack()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;
        if (IsAnimStateChanging())
            return;
        if (IsAnimStateChangedSinceLateUpdate())
            return;

        // The counter-attack window closes and the pending victim reference is dropped before
        // damage is dealt, in every branch below.
        AttackPhase_CounterAttackPossible = false;
        EnemyWillBeDamaged = null;

        // The same _DoDamageParameters instance is reused by every attack in this class. It is
        // cleared before filling so fields set by an earlier attack, such as the acid DOT on
        // damage2, are not carried into this one.
        _DoDamageParameters.Clear();
        _DoDamageParameters.entityWhoAttack = this;
        // Vomit deals an immediate hit of 1.5 times the base unarmed damage, passed through
        // GetModifiedPrimaryStatistic, plus a second acid component that is a DOT of 2 per
        // 1-second period over 5 seconds. For example, a base of 10 gives a pre-modifier value of
        // 15 for damage1.
        if (_HeavyAttackCategory == eHeavyAttackCategory.vomit) {
            _DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.hit;
            _DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, 1.5f * _UnarmedBaseDamage);
            _DoDamageParameters.damage2.DOT = true;
            _DoDamageParameters.damage2.DOTFullSec = 5f;
            _DoDamageParameters.damage2.DOTPeriodSec = 1f;
            _DoDamageParameters.damage2.Damage = 2;
            _DoDamageParameters.damage2.DamageType = DamageableEntity.eDamageType.acid;
            _DoDamageParameters.itemType = ItemEntity.eItemType.acid_bottle;
            // hit is true when DamageEnemies reports that something was struck; the range comes
            // from _HeavyAttackDamageRange.
            bool hit = DamageEnemies(_HeavyAttackDamageRange, 0, true, false, 0.4f, 0.33f);
            if (hit) {
                // AttackStartTime is zeroed only on a hit; a miss leaves it untouched.
                AttackStartTime = 0;

                PlayEffect("damage_collision", GetFacingRight(), true);
            }
            // The vomit puddle is spawned whether or not anything was hit, 1 unit ahead of the
            // enemy (x + 1 when facing right, x - 1 when facing left). The back vomit attack flips
            // this sign to place it behind.
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_vomit_small_", 1, 3, new Vector3(transform.position.x + (GetFacingRight() ? 1 : -1), transform.position.y, transform.position.z), 0.5f, 2 );
        } else if (_EnemyType == GameManager.eEnemyType.infected_gorilla) {
            SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "unarmed_attack_" + Random.Range(1, 7) );

            GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.bigger_than_knocked, "explosion", Vector3.zero);

            // This second Clear wipes the entityWhoAttack set above, which is why it is assigned
            // again a few lines below.
            _DoDamageParameters.Clear();
            _DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
            _DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.knock;
            _DoDamageParameters.entityWhoAttack = this;
            _DoDamageParameters.damage1.DamageType = DamageableEntity.eDamageType.explosion;
            // Explosion-typed knock at 4 times the base damage; with a base of 10 that is 40
            // before modifiers.
            _DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, 4 * _UnarmedBaseDamage);
            bool hit = GameManager._Instance.DoAreaDamage(_DoDamageParameters, this, 1.8f, 0.7f);
            if (hit) {
                AttackStartTime = 0;

                PlayEffect("damage_collision", GetFacingRight(), true);
            }
        } else {
            // Default heavy attack: a knock at twice the base unarmed damage, using the same range
            // and arguments as the vomit branch.
            SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "unarmed_attack_" + Random.Range(1, 7));
            _DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, 2 * _UnarmedBaseDamage);
            _DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.knock;
            _DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
            bool hit = DamageEnemies(_HeavyAttackDamageRange, 0, true, false, 0.4f, 0.33f);
            if (hit) {
                AttackStartTime = 0;

                PlayEffect("damage_collision", GetFacingRight(), true);
            }
        }

        // While an AI unarmed combo is in progress, the enemy becomes unstoppable after this hit,
        // whichever branch ran.
        if (AIUnarmedAttackCombinationProgress)
            SetUnstoppable(true);
    }

    /// <summary>
    /// Run-attack hit event, guarded like the other attack events. It deals a knock at 4 times the
    /// base damage over _RunAttackDamageRange; the last DamageEnemies argument is 0.25 instead of
    /// the heavy attack's 0.33.
    /// </summary>
    void OnAttackDamage_run()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;
        if (IsAnimStateChanging())
            return;
        if (IsAnimStateChangedSinceLateUpdate())
            return;
        
        // The swing sound picks a variant from 1 to 6, since the integer overload of Random.Range
        // excludes its upper bound.
        SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "unarmed_attack_" + Random.Range(1, 7));
        AttackPhase_CounterAttackPossible = false;
        EnemyWillBeDamaged = null;

        _DoDamageParameters.Clear();
        _DoDamageParameters.entityWhoAttack = this;
        _DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, 4 * _UnarmedBaseDamage);
        _DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.knock;
        _DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
        bool hit = DamageEnemies(_RunAttackDamageRange, 0, true, false, 0.4f, 0.25f);
        if (hit) {
            AttackStartTime = 0;

            PlayEffect("damage_collision", GetFacingRight(), true);
        }
    }

    /// <summary>
    /// Push-attack hit event. It deals the plain base unarmed damage (multiplier 1) with the push
    /// anim type over _PushAttackDamageRange.
    /// </summary>
    void OnAttackDamage_push()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;
        if (IsAnimStateChanging())
            return;
        if (IsAnimStateChangedSinceLateUpdate())
            return;
        
        SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "unarmed_attack_" + Random.Range(1, 7));
        AttackPhase_CounterAttackPossible = false;
        EnemyWillBeDamaged = null;

        _DoDamageParameters.Clear();
        _DoDamageParameters.entityWhoAttack = this;
        _DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, _UnarmedBaseDamage);
        _DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.push;
        _DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
        bool hit = DamageEnemies(_PushAttackDamageRange, 0, true, false, 0.4f, 0.33f);
        if (hit) {
            AttackStartTime = 0;

            PlayEffect("damage_collision", GetFacingRight(), true);
        }
    }

    /// <summary>
    /// Back-attack hit event. Every branch passes an extra true argument to DamageEnemies that the
    /// front attacks leave out, and every branch uses _BackAttackDamageRange.
    /// </summary>
    void OnAttackDamage_back()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;
        if (IsAnimStateChanging())
            return;
        if (IsAnimStateChangedSinceLateUpdate())
            return;
        
        AttackPhase_CounterAttackPossible = false;
        EnemyWillBeDamaged = null;


        _DoDamageParameters.Clear();
        _DoDamageParameters.entityWhoAttack = this;
        // Poo puts no direct hit in damage1. Instead damage1 is a smoke DOT of 0.15 times the base
        // every 0.3 seconds for 4 seconds, using the alone anim type. A hit still zeroes
        // AttackStartTime but plays no collision effect. The poo sound picks variants 1 to 4.
        if (_BackAttackCategory == eBackAttackCategory.poo) {
            SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "poo_" + Random.Range(1, 5));
            _DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.alone;
            _DoDamageParameters.damage1.DOT = true;
            _DoDamageParameters.damage1.DOTFullSec = 4;
            _DoDamageParameters.damage1.DOTPeriodSec = 0.3f;
            _DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, 0.15f * _UnarmedBaseDamage);
            _DoDamageParameters.damage1.DamageType = DamageableEntity.eDamageType.smoke;
            _DoDamageParameters.itemType = ItemEntity.eItemType.gas_grenade;
            bool hit = DamageEnemies(_BackAttackDamageRange, 0, true, false, 0.4f, 0.25f, true);
            if (hit) {
                AttackStartTime = 0;
            }
        } else if (_BackAttackCategory == eBackAttackCategory.vomit) {
            _DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.hit;
            _DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, 1.5f * _UnarmedBaseDamage);
            _DoDamageParameters.damage2.DOT = true;
            _DoDamageParameters.damage2.DOTFullSec = 5;
            _DoDamageParameters.damage2.DOTPeriodSec = 1;
            _DoDamageParameters.damage2.Damage = 2;
            _DoDamageParameters.damage2.DamageType = DamageableEntity.eDamageType.acid;
            _DoDamageParameters.itemType = ItemEntity.eItemType.acid_bottle;
            bool hit = DamageEnemies(_BackAttackDamageRange, 0, true, false, 0.4f, 0.33f, true);
            if (hit) {
                AttackStartTime = 0;
            }
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_vomit_small_", 1, 3, new Vector3(transform.position.x + (GetFacingRight() ? -1 : 1), transform.position.y, transform.position.z), 0.5f, 2);
        } else {
            SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "unarmed_attack_" + Random.Range(1, 7));
            _DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, 4 * _UnarmedBaseDamage);
            _DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.knock;
            _DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
            bool hit = DamageEnemies(_BackAttackDamageRange, 0, true, false, 0.4f, 0.25f, true);
            if (hit) {
                AttackStartTime = 0;

                PlayEffect("damage_collision", GetFacingRight(), true);
            }
        }
    }

    /// <summary>
    /// Animation-event hook; it can only switch unstoppable on, never off.
    /// </summary>
    void OnSetUnStoppable()
    {
        SetUnstoppable(true);
    }

    /// <summary>
    /// The base class handles the item first. Spell items are also recorded in
    /// _InventoryItemsSpell, a list created on the first spell item, so a spell item appears in
    /// both places.
    /// </summary>
    protected override void AddInventoryItem(ItemEntity item)
    {
        base.AddInventoryItem(item);
        if (item._ItemType == ItemEntity.eItemType.spell_item) {
            if (_InventoryItemsSpell == null)
                _InventoryItemsSpell = new List<ItemEntity>();
            _InventoryItemsSpell.Add(item);
        }
    }

    /// <summary>
    /// Acts only when the flag actually changes, so repeated calls never add the enemy to the
    /// executable list twice. While executable, the enemy shows its execution sign and is taken out
    /// of MapData's damageable entities; clearing the flag reverses all three steps.
    /// </summary>
    void SetExecutable(bool set)
    {
        if (set) {
            if (!Executable) {
                Executable = true;
                ExecutionSignUI.SetVisible(true);

                MapData.GetExecutableEnemies().Add(this);

                MapData.RemoveDamageableEntity(this);
            }
        } else {
            if (Executable) {
                Executable = false;
                ExecutionSignUI.SetVisible(false);

                MapData.GetExecutableEnemies().Remove(this);

                MapData.AddDamageableEntity(this);
            }
        }
    }

    /// <summary>
    /// Marks the execution as begun: it hides the sign, cancels any pending Invoke of LeaveStunned,
    /// and stops all DOTs and buffs. It leaves Executable and the MapData lists unchanged.
    /// ExecutionStarted also suppresses the neck blood effect in OnBreakAwayHead.
    /// </summary>
    public void SetExecutionStarted()
    {
        ExecutionStarted = true;
        ExecutionSignUI.SetVisible(false);
        CancelInvoke("LeaveStunned");

        StopAllDOTs();
        StopAllBuffs();
    }

    /// <summary>
    /// Break-away events check only two of the three guards that the attack events use; the
    /// state-changed-since-LateUpdate check is absent.
    /// </summary>
    void OnBreakAwayEyes()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;
        if (IsAnimStateChanging())
            return;

        Transform nodeTransform = GetNodeTransform("_eye_right");
        Quaternion rot = Quaternion.identity;
        // Only the node's world z angle is kept; x and y are zeroed, so the part spawns flat and
        // rotated in the 2D plane.
        rot.eulerAngles = new Vector3(0, 0, nodeTransform.eulerAngles.z);

        GameObject obj = GameManager._Instance.CreateGameObject(GameManager._Instance.EyePrefab, nodeTransform.position, rot, GameManager.eParentType.mapdata, MapData);
        // The integer Random.Range gives a direction of 10 to 99, while the float overload gives a
        // force of 3 to 6 inclusive. The left eye below is thrown more softly (1 to 3) with a
        // different sorting offset.
        InitBreakAwayItem(obj, Random.Range(10, 100), Random.Range(3f, 6f), 0.03f, false);

        nodeTransform = GetNodeTransform("_eye_left");
        rot = Quaternion.identity;
        rot.eulerAngles = new Vector3(0, 0, nodeTransform.eulerAngles.z);

        obj = GameManager._Instance.CreateGameObject(GameManager._Instance.EyePrefab, nodeTransform.position, rot, GameManager.eParentType.mapdata, MapData);
        InitBreakAwayItem(obj, Random.Range(10, 100), Random.Range(1f, 3f), 0.05f, false);
    }

    /// <summary>
    /// Spawns the brain, then calls OnBreakAwayEyes, which repeats the same guards before adding
    /// both eyes.
    /// </summary>
    void OnBreakAwayBrainAndEyes()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;
        if (IsAnimStateChanging())
            return;

        Transform nodeTransform = GetNodeTransform("_brain_z");
        Quaternion rot = Quaternion.identity;
        rot.eulerAngles = new Vector3(0, 0, nodeTransform.eulerAngles.z);

        GameObject obj = GameManager._Instance.CreateGameObject(GameManager._Instance.BrainPrefab, nodeTransform.position, rot, GameManager.eParentType.mapdata, MapData);
        InitBreakAwayItem(obj, Random.Range(5, 110), Random.Range(2f, 4f), 0.05f, false);

        OnBreakAwayEyes();
    }

    void OnBreakAwayHeartAndStomach()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;
        if (IsAnimStateChanging())
            return;
        // Skeletons spawn no heart or stomach; the same early return applies when this is called
        // from OnBreakAwayHeadAndArms and OnBreakAway.
        if (_EnemyType == GameManager.eEnemyType.skeleton)
            return;
        
        Transform nodeTransform = GetNodeTransform("_chest_effect_back_z");
        Quaternion rot = Quaternion.identity;
        rot.eulerAngles = new Vector3(0, 0, nodeTransform.eulerAngles.z);

        GameObject obj = GameManager._Instance.CreateGameObject(GameManager._Instance.HeartPrefab, nodeTransform.position, rot, GameManager.eParentType.mapdata, MapData);
        InitBreakAwayItem(obj, Random.Range(5, 10), Random.Range(1.8f, 2f), 0.05f, false);

        // The stomach comes from the same chest node as the heart; only its prefab, force (0.5 to
        // 0.6 against 1.8 to 2) and sorting offset differ.
        nodeTransform = GetNodeTransform("_chest_effect_back_z");
        rot = Quaternion.identity;
        rot.eulerAngles = new Vector3(0, 0, nodeTransform.eulerAngles.z);

        GameObject obj2 = GameManager._Instance.CreateGameObject(GameManager._Instance.StomachPrefab, nodeTransform.position, rot, GameManager.eParentType.mapdata, MapData);
        InitBreakAwayItem(obj2, Random.Range(5, 10), Random.Range(0.5f, 0.6f), 0.04f, false);
    }

    void OnBreakAwayHead()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;
        if (IsAnimStateChanging())
            return;
        
        Transform nodeTransform = GetNodeTransform("_head");
        Quaternion rot = Quaternion.identity;
        rot.eulerAngles = new Vector3(0, 0, nodeTransform.eulerAngles.z);

        // Uses the enemy's own HeadPrefab, not a shared GameManager prefab.
        GameObject obj = GameManager._Instance.CreateGameObject(HeadPrefab, nodeTransform.position, rot, GameManager.eParentType.mapdata, MapData);
        // 70% chance of the jaw-damage flag, always forced off for skeletons.
        bool dieJawDamage = Random.value < 0.7f;
        if (_EnemyType == GameManager.eEnemyType.skeleton)
            dieJawDamage = false;
        InitBreakAwayItem(obj, Random.Range(5, 110), Random.Range(3f, 6f), 0.05f, dieJawDamage);

        // The neck blood spray plays only outside an execution and only for enemies with blood.
        if (!ExecutionStarted && HasBlood) {
            PlayEffect("execute_neck_up_bloodspread", GetFacingRight(), true);
        }
    }

    void OnBreakAwayHelmet()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;
        if (IsAnimStateChanging())
            return;
        
        // Nothing happens if this enemy has no helmet prefab.
        if (HelmetPrefab != null) {
            Transform nodeTransform = GetNodeTransform("_helmet");
            Quaternion rot = Quaternion.identity;
            rot.eulerAngles = new Vector3(0, 0, nodeTransform.eulerAngles.z);

            GameObject obj = GameManager._Instance.CreateGameObject(HelmetPrefab, nodeTransform.position, rot, GameManager.eParentType.mapdata, MapData);
            InitBreakAwayItem(obj, Random.Range(5, 110), Random.Range(3f, 6f), 0.05f, false);
        }
    }

    /// <summary>
    /// Only the helmet is optional here. The head and both arms are spawned unconditionally, so
    /// HeadPrefab, ArmRightPrefab and ArmLeftPrefab must be set for any enemy whose animation fires
    /// this event.
    /// </summary>
    void OnBreakAwayHeadAndArms()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;
        if (IsAnimStateChanging())
            return;

        if (HelmetPrefab != null) {
            Transform nodeTransform = GetNodeTransform("_helmet");
            Quaternion rot = Quaternion.identity;
            rot.eulerAngles = new Vector3(0, 0, nodeTransform.eulerAngles.z);

            GameObject obj = GameManager._Instance.CreateGameObject(HelmetPrefab, nodeTransform.position, rot, GameManager.eParentType.mapdata, MapData);
            InitBreakAwayItem(obj, Random.Range(5, 110), Random.Range(3f, 6f), 0.05f, false);
        }

        Transform nodeTransform1 = GetNodeTransform("_head");
        Quaternion rot1 = Quaternion.identity;
        rot1.eulerAngles = new Vector3(0, 0, nodeTransform1.eulerAngles.z );

        GameObject obj1 = GameManager._Instance.CreateGameObject(HeadPrefab, nodeTransform1.position, rot1, GameManager.eParentType.mapdata, MapData);
        // The head here has a 50% chance of the jaw-damage flag, lower than the 70% in
        // OnBreakAwayHead.
        bool dieJawDamage = Random.value < 0.5f;
        if (_EnemyType == GameManager.eEnemyType.skeleton)
            dieJawDamage = false;
        InitBreakAwayItem(obj1, Random.Range(5, 110), Random.Range(2f, 4f), 0.05f, dieJawDamage);

        Transform nodeTransform2 = GetNodeTransform("_right_forearm");
        Quaternion rot2 = Quaternion.identity;
        // Arm prefabs are rotated 90 degrees less than the forearm node's z angle.
        rot2.eulerAngles = new Vector3(0, 0, nodeTransform2.eulerAngles.z - 90);

        GameObject obj2 = GameManager._Instance.CreateGameObject(ArmRightPrefab, nodeTransform2.position, rot2, GameManager.eParentType.mapdata, MapData);
        // Each arm independently gets the final InitBreakAwayItem flag with a 20% chance.
        InitBreakAwayItem(obj2, Random.Range(0, 70), Random.Range(2f, 4f), 0.03f, (Random.value < 0.2f) );

        Transform nodeTransform3 = GetNodeTransform("_left_forearm");
        Quaternion rot3 = Quaternion.identity;
        rot3.eulerAngles = new Vector3(0, 0, nodeTransform3.eulerAngles.z - 90);

        GameObject obj3 = GameManager._Instance.CreateGameObject(ArmLeftPrefab, nodeTransform3.position, rot3, GameManager.eParentType.mapdata, MapData);
        InitBreakAwayItem(obj3, Random.Range(45, 135), Random.Range(2f, 4f), 0.04f, (Random.value < 0.2f) );

        // Finishes with the heart and stomach, which that method skips for skeletons.
        OnBreakAwayHeartAndStomach();
    }

    /// <summary>
    /// Full dismemberment: each part is spawned only if its prefab is set, so enemies without some
    /// parts skip them. The heart and stomach come last.
    /// </summary>
    void OnBreakAway()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;
        if (IsAnimStateChanging())
            return;
            
        if (HelmetPrefab != null) {
            Transform nodeTransform = GetNodeTransform("_helmet");
            Quaternion rot = Quaternion.identity;
            rot.eulerAngles = new Vector3(0, 0, nodeTransform.eulerAngles.z);

            GameObject obj = GameManager._Instance.CreateGameObject(HelmetPrefab, nodeTransform.position, rot, GameManager.eParentType.mapdata, MapData);
            InitBreakAwayItem(obj, Random.Range(5, 110), Random.Range(3f, 6f), 0.05f, false);
        }

        if (HeadPrefab != null) {
            Transform nodeTransform1 = GetNodeTransform("_head");
            Quaternion rot1 = Quaternion.identity;
            rot1.eulerAngles = new Vector3(0, 0, nodeTransform1.eulerAngles.z);
        
            GameObject obj1 = GameManager._Instance.CreateGameObject(HeadPrefab, nodeTransform1.position, rot1, GameManager.eParentType.mapdata, MapData);
            bool dieJawDamage = Random.value < 0.5f;
            if (_EnemyType == GameManager.eEnemyType.skeleton)
                dieJawDamage = false;
            InitBreakAwayItem(obj1, Random.Range(5, 110), Random.Range(2f, 4f), 0.05f, dieJawDamage);
        }

        if (ArmRightPrefab != null) {
            Transform nodeTransform2 = GetNodeTransform("_right_forearm");
            Quaternion rot2 = Quaternion.identity;
            rot2.eulerAngles = new Vector3(0, 0, nodeTransform2.eulerAngles.z - 90);

            GameObject obj2 = GameManager._Instance.CreateGameObject(ArmRightPrefab, nodeTransform2.position, rot2, GameManager.eParentType.mapdata, MapData);
            InitBreakAwayItem(obj2, Random.Range(0, 70), Random.Range(2f, 4f), 0.03f, (Random.value < 0.2f) );
        }

        if (ArmLeftPrefab != null) {
            Transform nodeTransform3 = GetNodeTransform("_left_forearm");
            Quaternion rot3 = Quaternion.identity;
            rot3.eulerAngles = new Vector3(0, 0, nodeTransform3.eulerAngles.z - 90);

            GameObject obj3 = GameManager._Instance.CreateGameObject(ArmLeftPrefab, nodeTransform3.position, rot3, GameManager.eParentType.mapdata, MapData);
            InitBreakAwayItem(obj3, Random.Range(45, 135), Random.Range(2f, 4f), 0.04f, (Random.value < 0.2f) );
        }

        if (BodyPrefab != null) {
            Transform nodeTransform4 = GetNodeTransform("_belly");
            Quaternion rot4 = Quaternion.identity;
            rot4.eulerAngles = new Vector3(0, 0, nodeTransform4.eulerAngles.z - 90);

            GameObject obj4 = GameManager._Instance.CreateGameObject(BodyPrefab, nodeTransform4.position, rot4, GameManager.eParentType.mapdata, MapData);
            // The body uses a sorting offset of 0 and the strongest force range, 4 to 6.
            InitBreakAwayItem(obj4, Random.Range(5, 70), Random.Range(4f, 6f), 0, false );
        }

        if (LegRightPrefab != null) {
            Transform nodeTransform5 = GetNodeTransform("_right_foot");
            Quaternion rot5 = Quaternion.identity;
            rot5.eulerAngles = new Vector3(0, 0, nodeTransform5.eulerAngles.z - 90);

            GameObject obj5 = GameManager._Instance.CreateGameObject(LegRightPrefab, nodeTransform5.position, rot5, GameManager.eParentType.mapdata, MapData);
            InitBreakAwayItem(obj5, Random.Range(0, 70), Random.Range(2f, 4f), 0.01f, false);
        }

        if (LegLeftPrefab != null) {
            Transform nodeTransform6 = GetNodeTransform("_left_foot");
            Quaternion rot6 = Quaternion.identity;
            rot6.eulerAngles = new Vector3(0, 0, nodeTransform6.eulerAngles.z - 90);

            GameObject obj6 = GameManager._Instance.CreateGameObject(LegLeftPrefab, nodeTransform6.position, rot6, GameManager.eParentType.mapdata, MapData);
            InitBreakAwayItem(obj6, Random.Range(45, 135), Random.Range(2f, 4f), 0.02f, false);
        }

        OnBreakAwayHeartAndStomach();
    }

    /// <summary>
    /// Unlike OnBreakAway, this does not check LegLeftPrefab for null before use.
    /// </summary>
    void OnBreakAwayLeftLeg()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;
        if (IsAnimStateChanging())
            return;

        Transform nodeTransform6 = GetNodeTransform("_left_foot");
        Quaternion rot6 = Quaternion.identity;
        rot6.eulerAngles = new Vector3(0, 0, nodeTransform6.eulerAngles.z - 90);

        GameObject obj6 = GameManager._Instance.CreateGameObject(LegLeftPrefab, nodeTransform6.position, rot6, GameManager.eParentType.mapdata, MapData);
        InitBreakAwayItem(obj6, Random.Range(45, 135), Random.Range(2f, 4f), 0.02f, false);
    }

    /// <summary>
    /// The hand prefab and rotation depend on facing. Facing right spawns ArmRightPrefab rotated z
    /// - 90; otherwise ArmLeftPrefab is spawned rotated z + 90 with a weaker force of 1 to 3. In
    /// both cases the direction passed is 0.
    /// </summary>
    void OnBreakAwayRightHand()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;
        if (IsAnimStateChanging())
            return;
        
        Transform nodeTransform = GetNodeTransform("_right_forearm");
        if( GetFacingRight() ) {
            Quaternion rot = Quaternion.identity;
            rot.eulerAngles = new Vector3(0, 0, nodeTransform.eulerAngles.z - 90);

            GameObject obj = GameManager._Instance.CreateGameObject(ArmRightPrefab, nodeTransform.position, rot, GameManager.eParentType.mapdata, MapData);
            InitBreakAwayRightHandItem(obj, 0, Random.Range(2f, 4f), 0.02f);
        } else {
            Quaternion rot = Quaternion.identity;
            rot.eulerAngles = new Vector3(0, 0, nodeTransform.eulerAngles.z + 90);

            GameObject obj = GameManager._Instance.CreateGameObject(ArmLeftPrefab, nodeTransform.position, rot, GameManager.eParentType.mapdata, MapData);
            InitBreakAwayRightHandItem(obj, 0, Random.Range(1f, 3f), 0.02f);
        }
    }

    /// <summary>
    /// Turns a spawned hand object into a thrown break-away item. It initializes the item, reskins
    /// it using this enemy's GameObject name, sorts it relative to the enemy's z, registers it in
    /// MapData's items, marks it in use, and starts its break_away animation before the throw.
    /// </summary>
    void InitBreakAwayRightHandItem(GameObject obj, float direction, float force, float deltaZ)
    {
        ItemEntity itemEntity = obj.GetComponent<ItemEntity>();
        itemEntity.Initialize();
        itemEntity.ChangeSprites(gameObject.name, null );
        itemEntity.SetSortingOrder(transform.position.z - deltaZ);
        MapData.GetItems().Add(itemEntity);

        itemEntity.SetItemInUse(true);
        itemEntity.SetAnimState(ItemEntity.eAnimState.break_away);
        // The hand is thrown away from the side the enemy faces.
        bool throwingRight = !GetFacingRight();

        // The item is flipped to match the enemy's facing. The z angle is read before Flip and
        // written back after it, so the flip keeps the spawn rotation while its x and y come from
        // the flipped transform.
        if (itemEntity.GetFacingRight() != GetFacingRight()) {
            Quaternion rot2 = itemEntity.transform.rotation;
            itemEntity.Flip();
            itemEntity.transform.rotation = Quaternion.Euler(itemEntity.transform.rotation.eulerAngles.x, itemEntity.transform.rotation.eulerAngles.y, rot2.eulerAngles.z);
        }
        // The transform's rotation is moved onto the animation node, with the x tilt set to plus
        // or minus AnimRotationX by facing. The transform itself is then reset to identity.
        itemEntity.ModifyAnimNodeRotation((itemEntity.GetFacingRight() ? 1 : -1) * Constants.AnimRotationX, itemEntity.transform.rotation.eulerAngles.y, itemEntity.transform.rotation.eulerAngles.z );
        itemEntity.transform.rotation = Quaternion.identity;
        // The item is snapped to the enemy's z, and its y is shifted by the z difference times
        // AnimRotationXTan to keep its apparent screen position. For example, an item 0.2 deeper
        // in z than the enemy rises by 0.2 times that constant.
        itemEntity.transform.position = new Vector3(itemEntity.transform.position.x, itemEntity.transform.position.y + (itemEntity.transform.position.z - transform.position.z) * Constants.AnimRotationXTan, transform.position.z);
        
        // The shared throw parameters are cleared and filled for a flat, non-damaging throw with
        // random spin.
        _ThrowParameters.Clear();
        _ThrowParameters.entityWhoThrown = this;
        _ThrowParameters.doDamageWhenThrown = false;
        _ThrowParameters.throwingRight = throwingRight;
        _ThrowParameters.directionXY = direction;
        _ThrowParameters.directionZ = 0;
        _ThrowParameters.force = force;
        _ThrowParameters.randomRotation = true;

        itemEntity.StartThrow(_ThrowParameters); 
    }

    public void ClearTargets()
    {
        AI_TargetOpponent = null;
        AI_TargetWeaponItemEntityNearby = null;
    }

    /// <summary>
    /// Enemies of the listed categories never find a weapon through this search; every other
    /// category falls back to the base search.
    /// </summary>
    protected override ItemEntity FindWeaponItemNearby(float range, bool allItem = false)
    {
        switch (_EnemyCategory) {
        case eEnemyCategory.npc:
        case eEnemyCategory.npc_animal:
        case eEnemyCategory.infected_animal:
        case eEnemyCategory.army_machine:
        case eEnemyCategory.elite:
        case eEnemyCategory.boss:
            return null;
        }
        return base.FindWeaponItemNearby(range, allItem);
    }

    /// <summary>
    /// Ground units also treat a target position occupied by a smashable, automatically damaged
    /// entity as blocked. Non-ground units rely only on the base check.
    /// </summary>
    protected override bool IsBlockOrHigh(Vector3 fromPos, Vector3 toPos, bool groundUnit)
    {
        if (base.IsBlockOrHigh(fromPos, toPos, groundUnit))
            return true;
        if (groundUnit) {
            if (MapData.GetSmashableDamageAutomaticallyEntity(toPos) != null) {
                return true;
            }
        }
        return false;
    }

    protected virtual void CreateHPBar()
    {
        // The bar is tilted by AnimRotationX about x and parented under map data. The prefab must
        // carry an HPBar component, or HPBar ends up null.
        GameObject hpBar = GameManager._Instance.CreateGameObject(GameManager._Instance.HPBarUIPrefab, transform.position, Quaternion.Euler(Constants.AnimRotationX, 0, 0), GameManager.eParentType.mapdata, MapData);
        HPBar = hpBar.GetComponent<HPBar>();
    }

    /// <summary>
    /// Returns 1 unless the enemy type and its current AI unarmed attack match one of the listed
    /// pairs, in which case it returns 8. AIUnarmedAttackIdx must be a valid index into
    /// AI_UnarmedAttackVariations for the four listed enemy types.
    /// </summary>
    float GetEntityInteractionDistanceZMultiplier()
    {
        float interactionDistanceZMultiplier = 1;

        if (_EnemyType == GameManager.eEnemyType.elite_army_tracked_robot) {
            if (AI_UnarmedAttackVariations[AIUnarmedAttackIdx] == eAIUnarmedAttack.heavy_attack)
                interactionDistanceZMultiplier = 8;
        } else if (_EnemyType == GameManager.eEnemyType.boss_mutant_bison) {
            switch (AI_UnarmedAttackVariations[AIUnarmedAttackIdx]) {
            case eAIUnarmedAttack.boss_attack_03:
            case eAIUnarmedAttack.boss_attack_04:
            case eAIUnarmedAttack.boss_attack_05:
            case eAIUnarmedAttack.boss_attack_06:
                interactionDistanceZMultiplier = 8;
                break;
            }
        } else if (_EnemyType == GameManager.eEnemyType.boss_walker_droid) {
            switch (AI_UnarmedAttackVariations[AIUnarmedAttackIdx]) {
            case eAIUnarmedAttack.boss_attack_03:
            case eAIUnarmedAttack.boss_attack_04:
            case eAIUnarmedAttack.boss_attack_05:
            case eAIUnarmedAttack.boss_attack_06:
                interactionDistanceZMultiplier = 8;
                break;
            }
        } else if (_EnemyType == GameManager.eEnemyType.boss_army_heli) {
            // For the heli, only attacks 04 to 06 widen the distance; attack 03 keeps the
            // multiplier at 1, unlike the bison and walker droid.
            switch (AI_UnarmedAttackVariations[AIUnarmedAttackIdx]) {
            case eAIUnarmedAttack.boss_attack_04:
            case eAIUnarmedAttack.boss_attack_05:
            case eAIUnarmedAttack.boss_attack_06:
                interactionDistanceZMultiplier = 8;
                break;
            }
        }

        return interactionDistanceZMultiplier;
    }
}
