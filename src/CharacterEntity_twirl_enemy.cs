/*
 * Carries a grabbed enemy through twirl_enemy and throw_enemy on the holder's side, and through
 * grabbed, twirled and throwed on the held side; it also runs the eat, drink and happy states.
 * During the twirl, OnAttackDamage_twirl_enemy moves a damage circle around the holder and bleeds
 * the held enemy once, on the first hit. Enter_throw_enemy then moves the held enemy back under
 * the map, restores its gravity and sorting, sets it to throwed and clears EnemyInHandEntity.
 * While eating, the weapon is hidden and OnEatDone heals and schedules OnEatDoneDelayed to drop
 * the food item; Exit_eat runs that drop at once if it is still pending.
 */
using UnityEngine;

public abstract partial class CharacterEntity : DamageableEntity
{
    /// <summary>
    /// Starting the twirl also puts the held enemy into twirled. The cast relies on
    /// EnemyInHandEntity being a CharacterEntity, which is the only kind OnGrabEnemy assigns.
    /// </summary>
    private void Enter_twirl_enemy()
    {
        if (OnAnimStateEnter())
        {
            AnimatorPlay(_Hash_twirl_enemy,0, 0.0f);

            (EnemyInHandEntity as CharacterEntity).SetAnimState(eAnimState.twirled);

            // TwirlDamageEventNum picks both the circle position and the damage tier.
            // TwirlEnemyInHandDamaged limits the held enemy's bleed to once per twirl.
            TwirlDamageEventNum = 0;
            TwirlEnemyInHandDamaged = false;

            // AttackStartTime is reset to 0 by any twirl hit and by Exit_twirl_enemy.
            AttackStartTime = Time.time;
            AttackStartPosX = transform.position.x;
        }
    }

    protected virtual void Update_twirl_enemy()
    {
        if (IsCurrentAnimatorNameHashValid() == false) return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_twirl_enemy) return;

        // A finished twirl always leads straight into throw_enemy.
        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            SetAnimState(eAnimState.throw_enemy);
        }
    }

    protected virtual void Exit_twirl_enemy()
    {
        if (OnAnimStateExit())
        {
            AttackStartTime = 0f;
        }
    }

    /// <summary>
    /// Each call is one twirl hit. It places a circle on one of four diagonal spots around the
    /// holder and damages every opposing, damageable entity whose nearest point lies inside it.
    /// </summary>
    private void OnAttackDamage_twirl_enemy()
    {
        if (IsCurrentAnimatorNameHashValid() == false) return;

        if (IsAnimStateChanging()) return;
        if (IsAnimStateChangedSinceLateUpdate()) return;

        // The circle scales with the held enemy. A height of 2 gives radius 1 and offset 0.7, and
        // the offset is also the vertical tolerance in the loop.
        float circleradius = 0.5f * EnemyInHandEntity._Height;

        Vector3 circlepos = transform.position;

        float circleoffet = 0.7f * circleradius;

        // The counter is incremented before the switch, so the first call lands on case 1.
        TwirlDamageEventNum++;

        bool itemwillbedamaged = false;

        // Calls 1, 2, 3 and 4 map to cases 1, 2, 3 and 0, then the cycle repeats: ahead with +z,
        // ahead with −z, behind with −z, behind with +z. Facing right at x=0, z=0 with offset 0.7,
        // call 1 centres at (0.7, y, 0.7) and call 3 at (−0.7, y, −0.7).
        switch (TwirlDamageEventNum % 4)
        {
            case 1:
                // The twirl sound plays once per four-call cycle.
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "twirl_enemy");
                circlepos = new Vector3(circlepos.x + (GetFacingRight() ? 1 : -1) * circleoffet, circlepos.y, circlepos.z + circleoffet);
                break;
            case 2:
                circlepos = new Vector3(circlepos.x + (GetFacingRight() ? 1 : -1) * circleoffet, circlepos.y, circlepos.z - circleoffet);
                break;
            case 3:
                circlepos = new Vector3(circlepos.x - (GetFacingRight() ? 1 : -1) * circleoffet, circlepos.y, circlepos.z - circleoffet);
                break;
            case 0:
                circlepos = new Vector3(circlepos.x - (GetFacingRight() ? 1 : -1) * circleoffet, circlepos.y, circlepos.z + circleoffet);
                break;
        }

        AttackPhase_CounterAttackPossible = false;

        // The twirl finds its own targets in the loop below and does not use
        // SetEnemyWillBeDamaged.
        EnemyWillBeDamaged = null;

        // The shared _DoDamageParameters is cleared and refilled before each use; the bleed block
        // below and DoPooSmall refill it too.
        _DoDamageParameters.Clear();
        _DoDamageParameters.entityWhoAttack = this;

        // Calls 1 to 4 deal 5 with a hit animation; from call 5 on, each deals 10 and knocks.
        if (TwirlDamageEventNum <= 4)
        {
            _DoDamageParameters.damage1.Damage = 5f;
            _DoDamageParameters.damageAnimType = eDamageAnimType.hit;
        }
        else
        {
            _DoDamageParameters.damage1.Damage = 10f;
            _DoDamageParameters.damageAnimType = eDamageAnimType.knock;
        }

        _DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;

        for (int i = 0; i < MapData.GetDamageableEntities().Count; i++)
        {
            DamageableEntity entity = MapData.GetDamageableEntities()[i];

            if (entity == this) continue;
            if (AreWeInSameTeam(entity) == true) continue;
            if (entity.IsDamageable(this) == false) continue;

            // The vertical filter uses the offset, not the radius. With offset 0.7, a target 0.7
            // or more away in y is skipped even when it would fall inside the circle.
            if (Mathf.Abs(entity.transform.position.y - circlepos.y) >= circleoffet) continue;

            // The target's x is its nearest x to the holder, so a wide entity can be caught by its
            // edge.
            Vector3 nearestpos = new Vector3(entity.GetNearestX(transform.position.x), entity.transform.position.y, entity.transform.position.z);

            // Squared distances are compared, so no square root is needed.
            if ((nearestpos - circlepos).sqrMagnitude < circleradius * circleradius)
            {
                bool attacker_is_on_my_back = false;

                // A target to the right of the holder and facing right, or to the left and facing
                // left, has its back to the holder. A deltax of 0 counts as right.
                float deltax = entity.transform.position.x - transform.position.x;

                if (0f <= deltax)
                {
                    if (entity.GetFacingRight() == true) attacker_is_on_my_back = true;
                }
                else
                {
                    if (entity.GetFacingRight() == false) attacker_is_on_my_back = true;
                }

                entity.DoDamage(_DoDamageParameters, attacker_is_on_my_back);

                itemwillbedamaged = true;

                AttackStartTime = 0f;
            }
        }

        // The held enemy bleeds only on the first call of the twirl that hits something.
        if (itemwillbedamaged == true && TwirlEnemyInHandDamaged == false)
        {
            TwirlEnemyInHandDamaged = true;

            _DoDamageParameters.Clear();
            _DoDamageParameters.entityWhoAttack = this;
            _DoDamageParameters.damage1.DamageType = eDamageType.bleed;
            _DoDamageParameters.damage1.Damage = 10f;
            _DoDamageParameters.damageAnimType = eDamageAnimType.no_damageanim;
            _DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;

            // Only an EnemyEntity is bled. Its damageable flag is switched on for this one
            // DoDamage and then off again, because OnGrabEnemy turned it off.
            if ((EnemyInHandEntity as DamageableEntity) is EnemyEntity)
            {
                EnemyInHandEntity.SetDamageable(true);

                EnemyInHandEntity.DoDamage(_DoDamageParameters, false);

                EnemyInHandEntity.SetDamageable(false);
            }
        }
    }

    /// <summary>
    /// Releases the held enemy. It and its shadow move from the hand node back under MapData, its
    /// scale, sorting, tilt, rotation and gravity are restored, and it ends up facing away from the
    /// thrower, in throwed, with this set as its thrower.
    /// </summary>
    private void Enter_throw_enemy()
    {
        if (OnAnimStateEnter())
        {
            AnimatorPlay(_Hash_throw_enemy, 0, 0.0f);

            EnemyInHandEntity.transform.parent = MapData.transform;

            if ((EnemyInHandEntity as CharacterEntity).Shadow)
            {
                (EnemyInHandEntity as CharacterEntity).Shadow.transform.parent = MapData.transform;
            }

            EnemyInHandEntity.transform.localScale = Vector3.one;

            // Facing is captured before the hook, because an override of
            // Enter_throw_enemy_OnAnimStateEnter may change the thrower's facing.
            bool facingright = GetFacingRight();

            Enter_throw_enemy_OnAnimStateEnter();

            EnemyInHandEntity.UniqueSortingOrder = true;

            EnemyInHandEntity.transform.localScale = Vector3.one;
            // The sign of the tilt follows the enemy's own facing.
            EnemyInHandEntity.ModifyAnimNodeRotation(( EnemyInHandEntity.GetFacingRight() ? 1 : -1) * Constants.AnimRotationX, 0f, 0f);
            EnemyInHandEntity.transform.rotation = Quaternion.identity;
            // z is set to the thrower's z, and y grows by the z difference times
            // Constants.AnimRotationXTan. An enemy whose z is 0.5 more than the thrower's is
            // raised by 0.5 times that constant.
            EnemyInHandEntity.transform.position = new Vector3(EnemyInHandEntity.transform.position.x, EnemyInHandEntity.transform.position.y + (EnemyInHandEntity.transform.position.z - transform.position.z) * Constants.AnimRotationXTan, transform.position.z);

            EnemyInHandEntity.UseGravity(true);

            // Traced through all cases, the last check below always leaves the enemy facing
            // opposite the thrower.
            if( facingright == GetFacingRight() && EnemyInHandEntity.GetFacingRight() == GetFacingRight() )
            {
                EnemyInHandEntity.Flip();
            }
            else if (facingright != GetFacingRight() && EnemyInHandEntity.GetFacingRight() != GetFacingRight() )
            {
                EnemyInHandEntity.Flip();
            }

            if ( GetFacingRight() == EnemyInHandEntity.GetFacingRight() )
            {
                EnemyInHandEntity.Flip();
            }

            (EnemyInHandEntity as CharacterEntity).SetAnimState(eAnimState.throwed);

            (EnemyInHandEntity as CharacterEntity).EnemyInHandEntityThrowedBy = this;

            // Enter_twirl_enemy and Update_grab_enemy read EnemyInHandEntity, so it must not be
            // cleared before the steps above.
            EnemyInHandEntity = null;

            // Restores the damageability that OnGrabEnemy removed from the thrower.
            SetDamageable(true);
            UniqueSortingOrder = true;
            SetSortingOrder(transform.position.z);

            SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "throw_enemy");
        }
    }

    /// <summary>
    /// Empty hook for subclasses. It runs after the enemy is reparented and before its facing is
    /// settled.
    /// </summary>
    protected virtual void Enter_throw_enemy_OnAnimStateEnter()
    {

    }

    protected virtual void Update_throw_enemy()
    {
        if (IsCurrentAnimatorNameHashValid() == false) return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_throw_enemy) return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            SetAnimState(eAnimState.idle);
        }
    }

    protected virtual void Exit_throw_enemy()
    {
        if (OnAnimStateExit())
        {
        }
    }

    /// <summary>
    /// Held-side state. The victim drops its weapon unless it is an EliteEntity.
    /// </summary>
    private void Enter_grabbed()
    {
        if (OnAnimStateEnter())
        {
            if (WeaponItemInHandEntity && (this is EliteEntity) == false) DropWeaponItem();

            AnimatorPlay(_Hash_grabbed, 0, 0.0f);
        }
    }

    /// <summary>
    /// Nothing happens here; the holder's states move the victim on to twirled and throwed.
    /// </summary>
    protected virtual void Update_grabbed()
    {
    }

    protected virtual void Exit_grabbed()
    {
        if (OnAnimStateExit())
        {
        }
    }

    private void Enter_twirled()
    {
        if (OnAnimStateEnter())
        {
            AnimatorPlay(_Hash_twirled, 0, 0.0f);

            // The position is local to the hand node. The negated "_twirl" node puts that node at
            // the hand's origin, replacing the "_grab" offset set in OnGrabEnemy.
            transform.localPosition = -(GetNodeLocalPos("_twirl"));
        }
    }

    protected virtual void Update_twirled()
    {
    }

    protected virtual void Exit_twirled()
    {
        if( OnAnimStateExit())
        {
        }
    }

    /// <summary>
    /// The thrown victim becomes damageable and sorts on its own again, then plays the throwed
    /// start clip with the knocked camera animation.
    /// </summary>
    private void Enter_throwed()
    {
        if( OnAnimStateEnter())
        {
            SetDamageable(true);
            UniqueSortingOrder = true;
            SetSortingOrder(transform.position.z);

            AnimatorPlay(_Hash_throwed_ph_start, 0, 0.0f);

            GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.knocked, "knocked", Vector3.zero);

            // we need below to play knocked_ph_loop and knocked_ph_last
            LastDistanceFromGround = 0;
            LastDistanceFromGroundPrev = 0;
            LastDistanceFromGroundPrevPrev = 0;
            MoveEnabled = false;

            // The shadow is shown and snapped to the ground below the current position.
            SetShadowVisible(true);

            CalculateGroundPos(transform.position);
            SetShadowPositionToGroundPos();

            // A victim at 0 HP or less has further anim state changes disabled.
            if (_CurrentHP <= 0f) EnableAnimStateChange = false;
        }
    }

    protected virtual void Update_throwed()
    {
        // Plays the throwed start clip, then the knocked loop and last clips it shares with
        // yx_hit_down.
        Update_ph_start_loop_last_common(_Hash_throwed_ph_start, _Hash_knocked_ph_loop, _Hash_knocked_ph_last);
    }

    /// <summary>
    /// Undoes what Enter_throwed set: animator speed, ground-distance history, the shadow and the
    /// mid-air flag.
    /// </summary>
    protected virtual void Exit_throwed()
    {
        if (OnAnimStateExit())
        {
            SetAnimatorSpeed(1f);

            LastDistanceFromGround = 0;
            LastDistanceFromGroundPrev = 0;
            LastDistanceFromGroundPrevPrev = 0;
            MoveEnabled = false;

            SetShadowVisible(false);

            SetMidAir(false);
        }
    }

    private void Enter_eat()
    {
        if (OnAnimStateEnter())
        {
            MoveEnabled = false;
            CheckPlayerInputBlockAndRollEnabled = false;

            SetDamageable(false);

            // A wheelchaired player hides only heavy throwables, pistols, flare guns and shock
            // guns; any other weapon stays shown. Every other character hides any weapon.
            if (WeaponItemInHandEntity)
            {
                if (this is PlayerEntity && (this as PlayerEntity)._PlayerStringID == PlayerEntity.ePlayerStringID.wheelchaired)
                {
                    switch (WeaponItemInHandEntity._ItemType)
                    {
                        case ItemEntity.eItemType.throwable_heavy:
                        case ItemEntity.eItemType.pistol:
                        case ItemEntity.eItemType.flare_gun:
                        case ItemEntity.eItemType.shock_gun:
                            WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.nothing);
                            WeaponItemInHandEntity.SetVisible(false);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.nothing);
                    WeaponItemInHandEntity.SetVisible(false);
                }
            }

            SetSortingOrder(transform.position.z);

            // The big_belly speed multiplier also divides the delay in OnEatDone, which keeps the
            // release in step with the animation.
            if (GetTrait(eTrait.big_belly))
            {
                SetAnimatorSpeed(Constants.eTrait_big_belly_eat_speed_multiplier);
            }
            else
            {
                SetAnimatorSpeed(1f);
            }

            AnimatorPlay(_Hash_eat, 0, 0.0f);
        }
    }

    protected virtual void Update_eat()
    {
        if (IsCurrentAnimatorNameHashValid() == false) return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_eat) return;

        // When CheckMoveEnabled reports true, the clip-end check is skipped for this update.
        if (CheckMoveEnabled()) return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            SetAnimState(eAnimState.idle);
        }
    }

    protected virtual void Exit_eat()
    {
        if (OnAnimStateExit())
        {
            // A still-pending OnEatDoneDelayed is cancelled and run now, so the food item is
            // released before the state ends.
            if (OnEatDoneDelayedCalled)
            {
                CancelInvoke("OnEatDoneDelayed");

                OnEatDoneDelayed();
            }

            // Only a weapon hidden by Enter_eat, which left it in state nothing, is shown again.
            if (WeaponItemInHandEntity && WeaponItemInHandEntity._AnimState == ItemEntity.eAnimState.nothing)
            {
                WeaponItemInHandEntity.SetVisible(true);
                WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.idle);
            }

            SetAnimatorSpeed(1f);

            SetSortingOrder(transform.position.z);

            MoveEnabled = false;
            CheckPlayerInputBlockAndRollEnabled = false;
            SetDamageable(true);
        }
    }

    /// <summary>
    /// Eating payoff. It plays a sound, schedules the food release, heals by food type and
    /// modifiers, applies trait buffs and hides the food item until the release.
    /// </summary>
    private void OnEatDone()
    {
        if (IsCurrentAnimatorNameHashValid() == false) return;

        if (IsAnimStateChanging()) return;

        if (IsAnimStateChangedSinceLateUpdate()) return;

        // Random.Range with ints excludes the maximum, so the sound is "eat_1" or "eat_2".
        SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "eat_" + Random.Range(1, 3));

        if (GetTrait(eTrait.big_belly))
        {
            // The delay is 17/60 ≈ 0.283 s; with multiplier m it becomes 17/m/60.
            Invoke("OnEatDoneDelayed", 17f / Constants.eTrait_big_belly_eat_speed_multiplier / 60f);
        }
        else
        {
            Invoke("OnEatDoneDelayed", 17f / 60f);
        }

        // Read by Exit_eat to decide whether the release still has to run.
        OnEatDoneDelayedCalled = true;

        float healvalue = 0f;

        // Any other food type leaves healvalue at 0, so no heal happens.
        switch ( InventoryItemInHandEntity.FoodType)
        {
            case ItemEntity.eFoodType.pear:
                // With fructose_intolerance, a pear also triggers DoPooSmall 0.7 s later.
                if (GetTrait(eTrait.fructose_intolerance)) Invoke("DoPooSmall", 0.7f);
                healvalue = Constants.ItemEntity_eFoodType_pear_healValue;
                break;
            case ItemEntity.eFoodType.donut:
                healvalue = Constants.ItemEntity_eFoodType_donut_healValue;
                break;
            case ItemEntity.eFoodType.duck_leg:
                healvalue = Constants.ItemEntity_eFoodType_duck_leg_healValue;
                break;
        }

        // The multipliers chain in order. A base of 10 with dietician (12), small_belly (24) and
        // mini_fridge (33.6) heals 33.
        if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_dietician))
        {
            PlayEffect("ability_dietician", GetFacingRight(), true);
            healvalue *= 1.2f;
        }

        if (GetTrait(eTrait.small_belly)) healvalue *= 2f;
        if (GetTrait(eTrait.big_belly)) healvalue *= 0.5f;
        if (GetTrait(eTrait.dragon_skin)) healvalue *= 0.25f;

        if (HasPassiveItem(ItemEntity.ePassiveType.mini_fridge) == true)
        {
            healvalue *= 1.4f;
        }

        // slow_metabolism scales the heal by (100 + extra)/100, so an extra of 20 gives ×1.2.
        if (GetTrait(eTrait.slow_metabolism)) healvalue *= (0.01f * (100f + Constants.eTrait_slow_metabolism_extra_hp));

        // Any positive heal is at least 1: 0.6 truncates to 0 and is raised to 1.
        if (healvalue > 0f)
        {
            Heal(Mathf.Max(1, (int)healvalue));
        }

        // prepper adds a single curse_of_chief buff lasting 30 s.
        if (GetTrait(eTrait.prepper))
        {
            BuffProperty bp;
            bp = new BuffProperty();
            bp.Clear();
            bp.BuffType = eBuffType.curse_of_chief;
            bp.BuffFullSec = 30f;
            bp.BuffPeriodSec = 0f;         
            bp.EntityWhoAddedBuff = this;

            bp.StartTimeFull = Time.time;
            bp.StartTimePeriod = Time.time;

            bp.Singleton = true;

            StartBuff(bp);
        }

        // runner ends any sprint buff and adds a single slug buff lasting 5 s.
        if (GetTrait(eTrait.runner))
        {
            BuffProperty bp;
            bp = new BuffProperty();
            bp.Clear();
            bp.BuffType = eBuffType.slug;
            bp.BuffFullSec = 5f;
            bp.BuffPeriodSec = 0f;
            bp.EntityWhoAddedBuff = this;

            bp.StartTimeFull = Time.time;
            bp.StartTimePeriod = Time.time;

            bp.Singleton = true;

            StopBuffByType(eBuffType.sprint);
            StartBuff(bp);
        }

        // The food item is frozen and hidden but stays the inventory item until OnEatDoneDelayed.
        InventoryItemInHandEntity.SetAnimState(ItemEntity.eAnimState.used);
        InventoryItemInHandEntity.SetAnimatorSpeed(0f);
        InventoryItemInHandEntity.SetVisible(false);
    }

    /// <summary>
    /// Releases a smoke DOT of 1 damage, ticking every 0.3 s over 3 s, through DamageEnemies. It
    /// then plays a "poo_1" to "poo_4" sound.
    /// </summary>
    public void DoPooSmall()
    {
        _DoDamageParameters.Clear();
        _DoDamageParameters.entityWhoAttack = this;
        _DoDamageParameters.damageAnimType = eDamageAnimType.alone;
        _DoDamageParameters.damage1.DOT = true;
        _DoDamageParameters.damage1.DOTFullSec = 3f;
        _DoDamageParameters.damage1.DOTPeriodSec = 3f * (1f / 10f);
        _DoDamageParameters.damage1.Damage = 1f;
        _DoDamageParameters.damage1.DamageType = eDamageType.smoke;
        _DoDamageParameters.itemType = ItemEntity.eItemType.gas_grenade;

        DamageEnemies(1.8f, 0f, true, false, 0.4f, 0.25f);

        PlayEffect("poo_small", GetFacingRight());

        SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "poo_" + Random.Range(1, 5));
    }

    /// <summary>
    /// Ends eating control locks and drops the food item into the map, matching this character's
    /// facing.
    /// </summary>
    private void OnEatDoneDelayed()
    {
        OnEatDoneDelayedCalled = false;

        MoveEnabled = true;
        CheckPlayerInputBlockAndRollEnabled = true;

        SetDamageable(true);

        InventoryItemInHandEntity.transform.parent = MapData.transform;

        if ((InventoryItemInHandEntity as ItemEntity).Shadow)
        {
            (InventoryItemInHandEntity as ItemEntity).Shadow.transform.parent = MapData.transform;
        }

        InventoryItemInHandEntity.transform.localScale = Vector3.one;
        InventoryItemInHandEntity.UniqueSortingOrder = true;
        if (InventoryItemInHandEntity.GetFacingRight() != GetFacingRight()) InventoryItemInHandEntity.SetFacingRight(GetFacingRight());

        InventoryItemInHandEntity.transform.localRotation = Quaternion.identity;
        // The y rotation is 0 when facing right and 180 otherwise, with the tilt signed the same
        // way.
        InventoryItemInHandEntity.transform.rotation = Quaternion.Euler(0f,(GetFacingRight()?0:180),0f);
        InventoryItemInHandEntity.ModifyAnimNodeRotation((InventoryItemInHandEntity.GetFacingRight() ? 1 : -1) * Constants.AnimRotationX, 0f, 0f);

        InventoryItemInHandEntity.SetVisible(true);
        InventoryItemInHandEntity.SetAnimatorSpeed(1f);
        InventoryItemInHandEntity.SetAnimatorSlowSpeed(1f);

        // Clearing the reference ends the item's link to this character; OnEatDone needs it set.
        InventoryItemInHandEntity = null;
    }

    /// <summary>
    /// Same as Enter_eat, except a wheelchaired player keeps pistols, flare guns and shock guns
    /// visible and hides every other weapon.
    /// </summary>
    private void Enter_drink()
    {
        if (OnAnimStateEnter())
        {
            MoveEnabled = false;
            CheckPlayerInputBlockAndRollEnabled = false;

            SetDamageable(false);

            if (WeaponItemInHandEntity)
            {
                if (this is PlayerEntity && (this as PlayerEntity)._PlayerStringID == PlayerEntity.ePlayerStringID.wheelchaired)
                {
                    switch (WeaponItemInHandEntity._ItemType)
                    {
                        case ItemEntity.eItemType.pistol:
                        case ItemEntity.eItemType.flare_gun:
                        case ItemEntity.eItemType.shock_gun:
                            break;
                        default:
                            WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.nothing);
                            WeaponItemInHandEntity.SetVisible(false);
                            break;
                    }
                }
                else
                {
                    WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.nothing);
                    WeaponItemInHandEntity.SetVisible(false);
                }
            }

            SetSortingOrder(transform.position.z);
            AnimatorPlay(_Hash_drink, 0, 0.0f);
        }
    }

    protected virtual void Update_drink()
    {
        if (IsCurrentAnimatorNameHashValid() == false) return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_drink) return;

        if (CheckMoveEnabled()) return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            SetAnimState(eAnimState.idle);
        }
    }

    protected virtual void Exit_drink()
    {
        if (OnAnimStateExit())
        {
            // Only a weapon hidden by Enter_drink is shown again.
            if (WeaponItemInHandEntity && WeaponItemInHandEntity._AnimState == ItemEntity.eAnimState.nothing)
            {
                WeaponItemInHandEntity.SetVisible(true);
                WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.idle);
            }

            SetSortingOrder(transform.position.z);
            MoveEnabled = false;
            CheckPlayerInputBlockAndRollEnabled = false;
            SetDamageable(true);
        }
    }

    /// <summary>
    /// The character stays non-damageable for the whole happy clip, and any weapon is hidden until
    /// Exit_happy shows it again.
    /// </summary>
    private void Enter_happy()
    {
        if (OnAnimStateEnter())
        {
            SetDamageable(false);

            if (WeaponItemInHandEntity)
            {
                WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.nothing);
                WeaponItemInHandEntity.SetVisible(false);
            }

            AnimatorPlay(_Hash_happy, 0, 0.0f);
        }
    }

    protected virtual void Update_happy()
    {
        if (IsCurrentAnimatorNameHashValid() == false) return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_happy) return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            SetAnimState(eAnimState.idle);
        }
    }

    protected virtual void Exit_happy()
    {
        if (OnAnimStateExit())
        {
            if (WeaponItemInHandEntity)
            {
                WeaponItemInHandEntity.SetVisible(true);
                WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.idle);
            }

            SetDamageable(true);
        }
    }
}
