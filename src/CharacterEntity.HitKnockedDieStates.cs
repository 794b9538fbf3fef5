/*
 * Plays a character's reactions after it is struck: hit flinches, knockdowns, standing up, stun,
 * execution, breaking away and several kinds of death. Each state has an Enter, Update and Exit
 * method. Enter does its setup only when OnAnimStateEnter returns true. Update reads layer 0 of
 * the Animator and acts once the expected clip reaches normalizedTime 1. Exit puts the animator
 * speed back to 1. The two knockdown states share Update_ph_start_loop_last_common, which moves
 * through a start, loop and last phase; the landing work happens in Start_ph_last_common, and a
 * non-elite character drops its held weapon through DropWeaponItem.
 */
using UnityEngine;

public abstract partial class CharacterEntity : DamageableEntity
{
    /// <summary>
    /// Leaves the held weapon in the map as a loose item and picks its final animation from its
    /// remaining uses and its states. The caller must check that WeaponItemInHandEntity is not
    /// null, because the first line dereferences it. When the method returns normally,
    /// WeaponItemInHandEntity is null and WeaponItemInHand is false.
    /// </summary>
    protected void DropWeaponItem()
    {
        //stop loop effects
        WeaponItemInHandEntity.StopWeaponAttackEffectLoop();

        // CancelInvoke by method name drops any delayed projectile spawns still queued on this
        // behaviour, so no projectile is created from a weapon the character no longer holds.
        CancelInvoke("CreateProjectileWeaponItemInHand");
        CancelInvoke("CreateProjectileSecondaryWeaponItemInHand");

        //grenade launcher requires special treatment
        if (WeaponItemInHandEntity._ItemType == ItemEntity.eItemType.grenade_launcher)
        {
            // The grenade launcher goes through DeleteWeaponItemInHand instead. Because of the
            // early return, the reparenting, the player status panel update and the reset of
            // WeaponItemInHand further down are all skipped.
            DeleteWeaponItemInHand();
            return;
        }

        // The item is parented under the map root, so it no longer follows the character's
        // transform.
        WeaponItemInHandUsable = false;
        //set parent
        WeaponItemInHandEntity.transform.parent = MapData.transform;
        if (WeaponItemInHandEntity.Shadow) WeaponItemInHandEntity.Shadow.transform.parent = MapData.transform;
        // Changing the parent keeps the item's world scale, so its local scale is set back to one
        // under the map.
        WeaponItemInHandEntity.transform.localScale = Vector3.one;
        WeaponItemInHandEntity.UniqueSortingOrder = true;

        // The item is made to face the same way as the character before its offset, rotation and
        // tilt are computed below from those facings.
        if (WeaponItemInHandEntity.GetFacingRight() != GetFacingRight()) WeaponItemInHandEntity.SetFacingRight(GetFacingRight());

        //use landing state
        if (WeaponItemInHandEntity.NumUseBeforeBreak > 0)
        {
            // An item with uses left (NumUseBeforeBreak > 0) is marked as not in use and set on
            // the ground with the landing animation.
            WeaponItemInHandEntity.SetItemInUse(false);

            WeaponItemInHandEntity.transform.localPosition = Vector3.zero;
            WeaponItemInHandEntity.transform.localRotation = Quaternion.identity;
            // The item is placed 0.2 units ahead of the character in its facing direction. For
            // example, a character at x = 5 facing left drops it at x = 4.8.
            WeaponItemInHandEntity.transform.position = new Vector3(transform.position.x + (GetFacingRight() ? 0.2f : -0.2f),
                                                                    transform.position.y,
                                                                    transform.position.z);
            // The ground is raycast from one unit above the item, with 40 extra units of ray
            // distance, and LandingPosY is added to that ground y, so the item rests at its own
            // landing offset.
            WeaponItemInHandEntity.transform.position = new Vector3(WeaponItemInHandEntity.transform.position.x,
                                                                    GameManager._Instance.GetGroundY(WeaponItemInHandEntity.transform.position + Vector3.up, addedRaycastDistance: 40f) + WeaponItemInHandEntity.LandingPosY,
                                                                    WeaponItemInHandEntity.transform.position.z);
            // The sorting order is derived from z only after the final position is set.
            WeaponItemInHandEntity.SetSortingOrder(WeaponItemInHandEntity.transform.position.z);
            // A Y rotation of 180 mirrors the item when facing left. The node tilt takes its sign
            // from the item's facing: +AnimRotationX facing right, -AnimRotationX facing left.
            WeaponItemInHandEntity.transform.rotation = Quaternion.Euler(0, (GetFacingRight() ? 0 : 180), 0);
            WeaponItemInHandEntity.ModifyAnimNodeRotation((WeaponItemInHandEntity.GetFacingRight() ? 1 : -1) * Constants.AnimRotationX, 0, 0);

            WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.landing);
        }
        //use broken state
        else if (WeaponItemInHandEntity.HasBrokenState())
        {
            // An item with no uses left but with a broken state keeps its current position and
            // only has its rotation reset before the broken animation plays.
            WeaponItemInHandEntity.transform.localRotation = Quaternion.identity;
            WeaponItemInHandEntity.transform.rotation = Quaternion.Euler(0, (GetFacingRight() ? 0 : 180), 0);
            WeaponItemInHandEntity.ModifyAnimNodeRotation((WeaponItemInHandEntity.GetFacingRight() ? 1 : -1) * Constants.AnimRotationX, 0, 0);

            WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.broken);
        }
        //use destroyed state
        else
        {
            // An item with no uses left and no broken state gets the same ground placement as the
            // first branch and also ends in landing, but SetItemInUse(false) is not called here.
            WeaponItemInHandEntity.transform.localPosition = Vector3.zero;
            WeaponItemInHandEntity.transform.localRotation = Quaternion.identity;
            WeaponItemInHandEntity.transform.position = new Vector3(transform.position.x + (GetFacingRight() ? 0.2f : -0.2f),
                                                                    transform.position.y,
                                                                    transform.position.z);
            WeaponItemInHandEntity.transform.position = new Vector3(WeaponItemInHandEntity.transform.position.x,
                                                                    GameManager._Instance.GetGroundY(WeaponItemInHandEntity.transform.position + Vector3.up, addedRaycastDistance: 40f) + WeaponItemInHandEntity.LandingPosY,
                                                                    WeaponItemInHandEntity.transform.position.z);
            WeaponItemInHandEntity.SetSortingOrder(WeaponItemInHandEntity.transform.position.z);
            WeaponItemInHandEntity.transform.rotation = Quaternion.Euler(0, (GetFacingRight() ? 0 : 180), 0);
            WeaponItemInHandEntity.ModifyAnimNodeRotation((WeaponItemInHandEntity.GetFacingRight() ? 1 : -1) * Constants.AnimRotationX, 0, 0);

            WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.landing);
        }

        // Both the normal and the slow animator speed of the item are set back to 1 before it is
        // released.
        WeaponItemInHandEntity.SetAnimatorSpeed(1);
        WeaponItemInHandEntity.SetAnimatorSlowSpeed(1);

        // From here on the item is reached only through the map hierarchy. The hit and trap-hit
        // states test this null to choose their unarmed clips.
        WeaponItemInHandEntity = null;

        //status panel for player
        if (this is PlayerEntity)
        {
            // For a player, the weapon slot shows the localized unarmed text in the common rarity
            // color, and the unarmed panel becomes active.
            PlayerEntity player = this as PlayerEntity;

            player.StatusPanel.SetItem(PlayerStatusPanel.eStatusPanel.weapon, null, LocalizationManager._Instance.GetLocalizedText("status_unarmed"), Constants.Color_ItemRarity_Common);
            player.ChangeActiveStatusPanel(ItemEntity.eItemType.unarmed);
        }

        WeaponItemInHand = false;
    }

    #region hit
    /// <summary>
    /// Unlike the other hit states, this one uses a weapon-specific clip when armed and also puts
    /// the weapon into its hit state.
    /// </summary>
    private void Enter_hit()
    {
        if (OnAnimStateEnter())
        {
            //reset HitNumInRow
            if (Time.time >= HitEnabledTime)
                HitNumInRow = 0;
            HitNumInRow++;
            // HitNumInRow counts hits that land before HitEnabledTime runs out, and each hit moves
            // that deadline to now plus HitEnabledTimeAgain. With a window of 1 s, hits at t = 0
            // and t = 0.5 give 2, and another hit at t = 2 restarts the count at 1.
            HitEnabledTime = Time.time + Constants.HitEnabledTimeAgain;

            // The random speed between 0.8 and 1 varies the flinch. Exit_hit sets it back to 1.
            SetAnimatorSpeed(Random.Range(0.8f, 1));
            if (WeaponItemInHandEntity)
            {
                // The weapon supplies the character's hit clip hash, and the weapon plays its own
                // hit state at the same time.
                AnimatorPlay(WeaponItemInHandEntity.Get_CharacterAnim_Hash_hit(), 0, 0);
                WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.hit);
            }
            else
                AnimatorPlay(_Hash_hit, 0, 0);

            PlayEffect("hit", GetFacingRight(), true);
        }
    }

    /// <summary>
    /// Returns to idle once the hit clip has played through. The hash check waits until the
    /// Animator really reports the expected clip, because just after AnimatorPlay it may still
    /// report the previous state, whose normalizedTime can already be 1 or more.
    /// </summary>
    protected virtual void Update_hit()
    {
        if (!IsCurrentAnimatorNameHashValid()) return;

        if (WeaponItemInHandEntity)
        {
            // The expected hash follows the same armed or unarmed choice as Enter_hit. If the
            // weapon is dropped during the state, the check switches to _Hash_hit.
            if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != WeaponItemInHandEntity.Get_CharacterAnim_Hash_hit())
                return;
        }
        else
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_hit)
                return;
        }

        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            SetAnimState(eAnimState.idle);
        }
    }

    protected virtual void Exit_hit()
    {
        if (OnAnimStateExit())
        {
            SetAnimatorSpeed(1);
        }
    }
    #endregion

    #region hit from back
    /// <summary>
    /// Shares HitNumInRow and HitEnabledTime with Enter_hit, so front hits and back hits inside one
    /// window count together.
    /// </summary>
    private void Enter_hit_from_back()
    {
        if (OnAnimStateEnter())
        {
            //reset HitNumInRow
            if (Time.time >= HitEnabledTime)
                HitNumInRow = 0;
            HitNumInRow++;
            HitEnabledTime = Time.time + Constants.HitEnabledTimeAgain;

            SetAnimatorSpeed(Random.Range(0.8f, 1));
            // The back-hit clip is the same whether or not a weapon is held, and the weapon's
            // animation state is left as it is.
            AnimatorPlay(_Hash_hit_from_back, 0, 0);

            PlayEffect("hit_from_back", GetFacingRight(), true);
        }
    }

    protected virtual void Update_hit_from_back()
    {
        if (!IsCurrentAnimatorNameHashValid()) return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_hit_from_back)
            return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            SetAnimState(eAnimState.idle);
        }
    }

    protected virtual void Exit_hit_from_back()
    {
        if (OnAnimStateExit())
        {
            SetAnimatorSpeed(1);
        }
    }
    #endregion

    #region trap_hit
    /// <summary>
    /// Leaves HitNumInRow alone, so trap hits do not add to the hit count. When armed, the weapon
    /// plays its ordinary hit state in both branches.
    /// </summary>
    private void Enter_trap_hit()
    {
        if (OnAnimStateEnter())
        {
            SetAnimatorSpeed(Random.Range(0.8f, 1));

            // HasState looks for the trap-hit clip on layer 0. A controller without it falls back
            // to the ordinary hit clips, chosen the same way as in Enter_hit.
            if (_Animator.HasState(0, _Hash_trap_hit))
            {
                if (WeaponItemInHandEntity)
                {
                    AnimatorPlay(WeaponItemInHandEntity.Get_CharacterAnim_Hash_trap_hit(), 0, 0);
                    WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.hit);
                }
                else
                    AnimatorPlay(_Hash_trap_hit, 0, 0);
            }
            else
            {
                if (WeaponItemInHandEntity)
                {
                    AnimatorPlay(WeaponItemInHandEntity.Get_CharacterAnim_Hash_hit(), 0, 0);
                    WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.hit);
                }
                else
                    AnimatorPlay(_Hash_hit, 0, 0);
            }

            // The hit_up effect plays whichever clip was chosen.
            PlayEffect("hit_up", GetFacingRight(), true);
        }
    }

    /// <summary>
    /// Must repeat Enter_trap_hit's four-way clip choice exactly. If the two differ, the hash never
    /// matches and the state never returns to idle.
    /// </summary>
    protected virtual void Update_trap_hit()
    {
        if (!IsCurrentAnimatorNameHashValid()) return;

        if (_Animator.HasState(0, _Hash_trap_hit))
        {
            if (WeaponItemInHandEntity)
            {
                if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != WeaponItemInHandEntity.Get_CharacterAnim_Hash_trap_hit())
                    return;
            }
            else
            {
                if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_trap_hit)
                    return;
            }
        }
        else
        {
            if (WeaponItemInHandEntity)
            {
                if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != WeaponItemInHandEntity.Get_CharacterAnim_Hash_hit())
                    return;
            }
            else
            {
                if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_hit)
                    return;
            }
        }

        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            SetAnimState(eAnimState.idle);
        }
    }

    protected virtual void Exit_trap_hit()
    {
        if (OnAnimStateExit())
        {
            SetAnimatorSpeed(1);
        }
    }
    #endregion

    #region knocked
    /// <summary>
    /// Counts knockdowns in a window the same way the hit states count hits, using
    /// KnockedEnabledTimeAgain. Then it starts the fall clip, shakes the camera, freezes movement
    /// and shows the shadow on the ground. The integer Random.Range(1, 4) leaves out 4, so one of
    /// three knock sounds plays.
    /// </summary>
    private void Enter_knocked()
    {
        if (OnAnimStateEnter())
        {
            //reset KnockedNumInRow
            if (Time.time >= KnockedEnabledTime)
                KnockedNumInRow = 0;
            KnockedNumInRow++;
            KnockedEnabledTime = Time.time + Constants.KnockedEnabledTimeAgain;

            //drop weapon item
            if (WeaponItemInHandEntity && !(this is EliteEntity))
            {
                // Elite characters keep their weapon through a knockdown. Every other armed
                // character drops it before the fall animation starts.
                DropWeaponItem();
            }

            SetAnimatorSpeed(Random.Range(0.8f, 1));
            // Only the start phase is played here. Update_knocked moves on to the loop and last
            // phases.
            AnimatorPlay(_Hash_knocked_ph_start, 0, 0f);

            GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.knocked, "knocked", Vector3.zero);

            // The three distance values are cleared so that readings from an earlier fall are not
            // carried into this one.
            LastDistanceFromGround = 0;
            LastDistanceFromGroundPrev = 0;
            LastDistanceFromGroundPrevPrev = 0;

            MoveEnabled = false;

            // The ground position is computed from the current transform, so the shadow appears
            // under the character at once. Start_ph_last_common hides it again on landing.
            SetShadowVisible(true);
            CalculateGroundPos(transform.position);
            SetShadowPositionToGroundPos();

            //sfx
            SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "knock_" + Random.Range(1, 4), true, true);
        }
    }

    protected virtual void Update_knocked()
    {
        // The knocked phase hashes are passed to the shared driver.
        Update_ph_start_loop_last_common(_Hash_knocked_ph_start, _Hash_knocked_ph_loop, _Hash_knocked_ph_last);
    }

    /// <summary>
    /// When leaving the state, the distance history is cleared, the shadow is hidden and the
    /// mid-air flag is turned off, so the next state does not start with knockdown values.
    /// </summary>
    protected virtual void Exit_knocked()
    {
        if (OnAnimStateExit())
        {
            SetAnimatorSpeed(1);
            LastDistanceFromGround = 0;
            LastDistanceFromGroundPrev = 0;
            LastDistanceFromGroundPrevPrev = 0;
            MoveEnabled = false;

            SetShadowVisible(false);

            SetMidAir(false);
        }
    }

    /// <summary>
    /// Runs a fall in three phases: start, a loop while the character is airborne, and a last phase
    /// after it lands. The ground position and the shadow are refreshed before the animator
    /// validity check, so the shadow follows the body even on frames where the check returns early.
    /// </summary>
    protected virtual void Update_ph_start_loop_last_common(int hash_ph_start, int hash_ph_loop, int hash_ph_last)
    {
        //always run these code
        CalculateGroundPos(transform.position);
        SetShadowPositionToGroundPos();
        
        //mid air
        if (!IsMidAir())
        {
            // Mid-air is set when the height above GroundPos is more than MidAirDistance and
            // cleared when it is at or below it. Both directions use the same threshold, so a
            // height exactly at MidAirDistance counts as grounded.
            if (transform.position.y - GroundPos.y > Constants.MidAirDistance)
            {
                SetMidAir(true);
            }
        }
        else
        {
            if (transform.position.y - GroundPos.y <= Constants.MidAirDistance)
            {
                SetMidAir(false);
            }
        }

        //animation

        if (!IsCurrentAnimatorNameHashValid()) return;

        // When the start clip has finished, a height above 0.1 leads to the loop phase, and
        // anything lower goes straight to the landing. For example, a character 0.05 above the
        // ground skips the loop.
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == hash_ph_start)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                //start gravity
                if (_Hash_air_hit_ph_start == hash_ph_start)
                {
                    UseGravity(true);
                }
                    
                float currentDistanceFromGround = transform.position.y - GroundPos.y;


                if (currentDistanceFromGround > 0.1f)
                    AnimatorPlay(hash_ph_loop, 0, 0);
                else
                    Start_ph_last_common(hash_ph_start, hash_ph_loop, hash_ph_last);
            }
        }

        // The loop phase lands when the height is below 0.1, while the start phase used more than
        // 0.1. A height of exactly 0.1 therefore goes to landing from start but stays in the loop.
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == hash_ph_loop)
        {
            float currentDistanceFromGround = transform.position.y - GroundPos.y;
            bool shouldStart_ph_last = false;
            if (currentDistanceFromGround < 0.1f)
            {
                shouldStart_ph_last = true;
            }

            // The distance history moves one step on each loop frame: the oldest value is dropped
            // and the current height becomes LastDistanceFromGround.
            LastDistanceFromGroundPrevPrev = LastDistanceFromGroundPrev;
            LastDistanceFromGroundPrev = LastDistanceFromGround;
            LastDistanceFromGround = currentDistanceFromGround;

            if (shouldStart_ph_last)
                Start_ph_last_common(hash_ph_start, hash_ph_loop, hash_ph_last);
        }

        // When the last clip ends, a character with HP above 0 stands up. With HP at 0 or below,
        // an enemy reports its death and fades out, and a player lies down. The Destroying check
        // stops EnemyDied and FadeOutAndDestroy from repeating on later frames while the clip
        // stays at normalizedTime 1 or more.
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == hash_ph_last)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                //hp is not 0
                if (_CurrentHP > 0)
                {
                    SetAnimState(eAnimState.standup);
                }
                //hp is 0
                else
                {
                    if (this is EnemyEntity)
                    {
                        if (!Destroying)
                        {
                            MapData.EnemyDied((this as EnemyEntity)._EnemyCategory, (this as EnemyEntity)._EnemyType);

                            FadeOutAndDestroy(2);

                            GameManager._Instance.ResetTimeScale();
                        }
                    }
                    else if (this is PlayerEntity)
                    {
                        (this as PlayerEntity).DoLie();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs at the moment of landing, coming from either the start or the loop phase. The throw
    /// damage and the cursed ring run before the HP check at the end, so what they take off decides
    /// between blood and the recovery statistics.
    /// </summary>
    private void Start_ph_last_common(int hash_ph_start, int hash_ph_loop, int hash_ph_last)
    {
        SetShadowVisible(false);
        AnimatorPlay(hash_ph_last, 0, 0);

        //throwed
        if (_Hash_throwed_ph_start == hash_ph_start)
        {
            // The shared _DoDamageParameters is cleared first so no fields from an earlier use
            // carry over. A thrown character then takes 30 bleed damage credited to
            // EnemyInHandEntityThrowedBy, with no damage animation.
            _DoDamageParameters.Clear();
            _DoDamageParameters.entityWhoAttack = EnemyInHandEntityThrowedBy;
            _DoDamageParameters.damage1.DamageType = eDamageType.bleed;
            _DoDamageParameters.damage1.Damage = 30;
            _DoDamageParameters.damageAnimType = eDamageAnimType.no_damageanim;
            _DoDamageParameters.itemType = ItemEntity.eItemType.invalid;
            DoDamage(_DoDamageParameters, false);
        }


        //extrastatistic - heavy_impact
        if (GetExtraStatistic(eExtraStatistic.heavy_impact))
            DoExtraStatistic(eExtraStatistic.heavy_impact);

        //passive item 
        //-earthquake_sign
        if (HasPassiveItem(ItemEntity.ePassiveType.earthquake_sign) && Mathf.Abs(GroundPos.y - GameManager._Instance.GetGroundY(GetNodeTransform("_effect_projectile").position + 10 * Vector3.up, addedRaycastDistance: 40f)) < 2)
        {
            // The earthquake_sign condition casts a ray from 10 units above the _effect_projectile
            // node and compares that ground with GroundPos.y. It fires only if the two differ by
            // less than 2, so a ledge 3 units lower does not trigger it.
            PlayEffect("earthquake_stone", GetFacingRight(), true);
            PlayEffect("earthquake_crack", GetFacingRight(), true);

            GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.bigger_than_knocked, "explosion", Vector3.zero);

            // The area damage is 20 normal damage with a knock animation, within a radius of 2.5,
            // and the landing character is credited as the attacker.
            _DoDamageParameters.Clear();
            _DoDamageParameters.itemType = ItemEntity.eItemType.passive_inventory_item;
            _DoDamageParameters.damageAnimType = eDamageAnimType.knock;
            _DoDamageParameters.entityWhoAttack = this;
            _DoDamageParameters.damage1.DamageType = eDamageType.normal;
            _DoDamageParameters.damage1.Damage = 20;
            if (GameManager._Instance.DoAreaDamage(_DoDamageParameters, this, 2.5f))
            {
            }

            //sfx
            SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "earthquake", true, true);
        }
        //-cursed_ring
        if (HasPassiveItem(ItemEntity.ePassiveType.cursed_ring))
        {
            // The cursed ring halves current HP, so 80 becomes 40. Halving alone never brings
            // positive HP to 0.
            _CurrentHP -= 0.5f * _CurrentHP;
            if (this is PlayerEntity)
            {
                PlayerEntity player = this as PlayerEntity;
                // The player's max HP and statistics panel are refreshed after the HP change.
                player.RefreshMaxHPAndStatisticsPanel();
                //item specific
                if (player.NumVariablePassiveItem_cursed_ring < 100)
                {
                    // Endurance rises by 5 only while the counter is below 100. A counter that
                    // starts at 0 allows 20 boosts, at 0, 5, and so on up to 95.
                    player.DoEnduranceUp(5);
                    player.NumVariablePassiveItem_cursed_ring += 5;
                }
            }
        }

        //dead
        if (_CurrentHP <= 0)
        {
            if (HasBlood)
            {
                // The blood is placed 0.5 units behind the character. Facing right at x = 5, it
                // lands at x = 4.5.
                Vector3 pos = new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * 0.5f,
                                          transform.position.y,
                                          transform.position.z);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, pos, 0, 1);
            }
        }
        //not dead
        else
        {
            //extrastatistic - fall_to_guard
            if (GetExtraStatistic(eExtraStatistic.fall_to_guard))
                DoExtraStatistic(eExtraStatistic.fall_to_guard);

            //extrastatistic - sprint
            if (GetExtraStatistic(eExtraStatistic.sprint))
                DoExtraStatistic(eExtraStatistic.sprint);
        }
    }
    #endregion

    #region knocked_shotgun
    /// <summary>
    /// Works like Enter_knocked with the shotgun clip hashes. It shares KnockedNumInRow and
    /// KnockedEnabledTime, so both kinds of knockdown count together.
    /// </summary>
    private void Enter_knocked_shotgun()
    {
        if (OnAnimStateEnter())
        {
            //reset KnockedNumInRow
            if (Time.time >= KnockedEnabledTime)
                KnockedNumInRow = 0;
            KnockedNumInRow++;
            KnockedEnabledTime = Time.time + Constants.KnockedEnabledTimeAgain;

            //drop weapon item
            if (WeaponItemInHandEntity && !(this is EliteEntity))
            {
                DropWeaponItem();
            }

            SetAnimatorSpeed(Random.Range(0.8f, 1));
            // Only the shotgun start phase is played here. Update_knocked_shotgun moves on to the
            // loop and last phases.
            AnimatorPlay(_Hash_knocked_shotgun_ph_start, 0, 0f);

            GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.knocked, "knocked", Vector3.zero);

            LastDistanceFromGround = 0;
            LastDistanceFromGroundPrev = 0;
            LastDistanceFromGroundPrevPrev = 0;

            MoveEnabled = false;

            SetShadowVisible(true);
            CalculateGroundPos(transform.position);
            SetShadowPositionToGroundPos();

            //sfx
            SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "knock_" + Random.Range(1, 4), true, true);
        }
    }

    protected virtual void Update_knocked_shotgun()
    {
        // The shotgun phase hashes are passed to the shared driver.
        Update_ph_start_loop_last_common(_Hash_knocked_shotgun_ph_start, _Hash_knocked_shotgun_ph_loop, _Hash_knocked_shotgun_ph_last);
    }

    /// <summary>
    /// Does the same reset as Exit_knocked, so the next state starts without knockdown values.
    /// </summary>
    protected virtual void Exit_knocked_shotgun()
    {
        if (OnAnimStateExit())
        {
            SetAnimatorSpeed(1);
            LastDistanceFromGround = 0;
            LastDistanceFromGroundPrev = 0;
            LastDistanceFromGroundPrevPrev = 0;
            MoveEnabled = false;

            SetShadowVisible(false);

            SetMidAir(false);
        }
    }
    #endregion

    #region standup
    /// <summary>
    /// The speed is randomized between 0.6 and 1.1, which is a wider range than the hit states use.
    /// Update_standup is empty, so the move to the next state is left to overrides or to other
    /// callers of SetAnimState.
    /// </summary>
    private void Enter_standup()
    {
        if (OnAnimStateEnter())
        {
            SetAnimatorSpeed(Random.Range(0.6f, 1.1f));
            AnimatorPlay(_Hash_standup, 0, 0f);

            //overridable function
            Enter_standup_OnAnimStateEnter();
        }
    }

    protected virtual void Enter_standup_OnAnimStateEnter()
    {
    }

    protected virtual void Update_standup()
    {
    }

    protected virtual void Exit_standup()
    {
        if (OnAnimStateExit())
        {
            SetAnimatorSpeed(1);
        }
    }
    #endregion

    #region stunned
    /// <summary>
    /// Nothing in these stunned methods ever leaves the state; they only set the clip and its
    /// speed.
    /// </summary>
    private void Enter_stunned()
    {
        if (OnAnimStateEnter())
        {
            SetAnimatorSpeed(Random.Range(0.7f, 1f));
            AnimatorPlay(_Hash_stunned, 0, 0);
        }
    }

    protected virtual void Update_stunned()
    {
    }

    protected virtual void Exit_stunned()
    {
        if (OnAnimStateExit())
        {
            SetAnimatorSpeed(1);
        }
    }
    #endregion

    #region execute
    /// <summary>
    /// These execute methods are virtual and do nothing here. OnExecuteEnd below is what returns
    /// the character to idle.
    /// </summary>
    protected virtual void Enter_execute()
    {
        if (OnAnimStateEnter())
        {
        }
    }

    protected virtual void Update_execute()
    {
    }

    protected virtual void Exit_execute()
    {
        if (OnAnimStateExit())
        {
        }
    }

    #endregion
    /// <summary>
    /// Returns to idle at the end of an execution. The call is ignored if the animator state is
    /// invalid, a state change is pending, or the state has changed since the last LateUpdate, so a
    /// late call does not overwrite a newer state.
    /// </summary>
    private void OnExecuteEnd()
    {
        if (!IsCurrentAnimatorNameHashValid()) return;

        if (IsAnimStateChanging()) return;
        if (IsAnimStateChangedSinceLateUpdate()) return;

        SetAnimState(eAnimState.idle);
    }


    /// <summary>
    /// Uses the same three guards, then starts the held weapon's execution attack animation.
    /// Without a weapon it does nothing.
    /// </summary>
    private void OnExecute_StartWeaponAttackAnim()
    {
        if (!IsCurrentAnimatorNameHashValid()) return;

        if (IsAnimStateChanging()) return;
        if (IsAnimStateChangedSinceLateUpdate()) return;

        if (WeaponItemInHandEntity == null) return;

        WeaponItemInHandEntity.StartWeaponAttackExecutionAnim();
    }

    #region break away
    /// <summary>
    /// Unlike the die states, the enemy's death is reported as soon as this state is entered, and
    /// fading starts at once with FadeOutAndDestroy(5). DOTs and buffs are stopped, and one of two
    /// sounds plays, because Random.Range(1, 3) leaves out 3.
    /// </summary>
    private void Enter_break_away()
    {
        if (OnAnimStateEnter())
        {
            SetAnimatorSpeed(Random.Range(0.6f, 1));
            AnimatorPlay(_Hash_break_away, 0, 0f);

            //camera animation
            GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.knocked, "knocked", Vector3.zero);

            if (this is EnemyEntity)
            {
                MapData.EnemyDied((this as EnemyEntity)._EnemyCategory, (this as EnemyEntity)._EnemyType);
            }

            FadeOutAndDestroy(5);

            // Invoke delays run in scaled time, so multiplying by Time.timeScale gives about 3.5
            // real seconds while the scale stays the same. At a scale of 0.5 the delay is 1.75,
            // which takes 3.5 real seconds.
            GameManager._Instance.Invoke("ResetTimeScale", Time.timeScale * 3.5f);

            //stop all dot
            StopAllDOTs();

            //stop all buffs
            StopAllBuffs();

            //sfx
            SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "break_away_" + Random.Range(1, 3), true, true);
        }
    }

    protected virtual void Update_break_away()
    {
    }

    protected virtual void Exit_break_away()
    {
        if (OnAnimStateExit())
        {
            SetAnimatorSpeed(1);
        }
    }
    #endregion

    #region die
    /// <summary>
    /// Virtual, unlike the other die variants. It shakes the camera with knocked priority.
    /// </summary>
    protected virtual void Enter_die()
    {
        if (OnAnimStateEnter())
        {
            SetAnimatorSpeed(Random.Range(0.7f, 1f));
            AnimatorPlay(_Hash_die, 0, 0);

            //camera animation
            GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.knocked, "knocked", Vector3.zero);
        }
    }

    /// <summary>
    /// Unlike the other die variants, this one spreads blood and calls FadeOutAndDestroy for any
    /// character, players included, instead of calling DoLie. Destroying stops the ending from
    /// repeating on later frames.
    /// </summary>
    protected virtual void Update_die()
    {
        if (!IsCurrentAnimatorNameHashValid()) return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_die)
            return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
        {
            if (!Destroying)
            {
                if(HasBlood)
                    GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, transform.position, 0, 1);
                if (this is EnemyEntity)
                {
                    MapData.EnemyDied((this as EnemyEntity)._EnemyCategory, (this as EnemyEntity)._EnemyType);
                }

                FadeOutAndDestroy(3);

                GameManager._Instance.ResetTimeScale();
            }
        }
    }

    protected virtual void Exit_die()
    {
        if (OnAnimStateExit())
        {
            SetAnimatorSpeed(1);
        }
    }
    #endregion

    #region die alone
    /// <summary>
    /// Its ending is handled in Update_die_alone: an enemy is reported and faded out, and a player
    /// lies down.
    /// </summary>
    private void Enter_die_alone()
    {
        if (OnAnimStateEnter())
        {
            SetAnimatorSpeed(Random.Range(0.7f, 1.2f));
            AnimatorPlay(_Hash_die_alone, 0, 0f);

            //camera animation
            GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.knocked, "knocked", Vector3.zero);
        }
    }

    protected virtual void Update_die_alone()
    {
        if (!IsCurrentAnimatorNameHashValid()) return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_die_alone)
            return;

        // For an enemy, the Destroying check stops repeated reporting. The player branch has no
        // such check and calls DoLie on every Update after the clip ends.
        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
        {
            if (this is EnemyEntity)
            {
                if (!Destroying)
                {
                    MapData.EnemyDied((this as EnemyEntity)._EnemyCategory, (this as EnemyEntity)._EnemyType);

                    FadeOutAndDestroy(3);

                    GameManager._Instance.ResetTimeScale();
                }
            }
            else if (this is PlayerEntity)
            {
                (this as PlayerEntity).DoLie();
            }
        }
    }

    protected virtual void Exit_die_alone()
    {
        if (OnAnimStateExit())
        {
            SetAnimatorSpeed(1);
        }
    }
    #endregion

    #region die gas
    /// <summary>
    /// Adds the die_gas effect and a cough sound to the usual death start.
    /// </summary>
    private void Enter_die_gas()
    {
        if (OnAnimStateEnter())
        {
            SetAnimatorSpeed(Random.Range(0.7f, 1.2f));
            AnimatorPlay(_Hash_die_gas, 0, 0f);

            PlayEffect("die_gas", GetFacingRight(), true);

            //camera animation
            GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.knocked, "knocked", Vector3.zero);

            //sfx
            PlayCoughSfx();
        }
    }

    protected virtual void Update_die_gas()
    {
        if (!IsCurrentAnimatorNameHashValid()) return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_die_gas)
            return;

        // Ends like die_alone: an enemy is reported and faded out, and a player lies down.
        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
        {
            if (this is EnemyEntity)
            {
                if (!Destroying)
                {
                    MapData.EnemyDied((this as EnemyEntity)._EnemyCategory, (this as EnemyEntity)._EnemyType);

                    FadeOutAndDestroy(3);

                    GameManager._Instance.ResetTimeScale();
                }
            }
            else if (this is PlayerEntity)
            {
                (this as PlayerEntity).DoLie();
            }
        }
    }

    protected virtual void Exit_die_gas()
    {
        if (OnAnimStateExit())
        {
            SetAnimatorSpeed(1);
        }
    }
    #endregion

    #region die electricity
    /// <summary>
    /// A plain death start with a random speed and a camera shake. There is no effect or sound
    /// here.
    /// </summary>
    private void Enter_die_electricity()
    {
        if (OnAnimStateEnter())
        {
            SetAnimatorSpeed(Random.Range(0.7f, 1.2f));
            AnimatorPlay(_Hash_die_electricity, 0, 0f);

            //camera animation
            GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.knocked, "knocked", Vector3.zero);
        }
    }

    protected virtual void Update_die_electricity()
    {
        if (!IsCurrentAnimatorNameHashValid()) return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_die_electricity)
            return;

        // Ends like die_alone: an enemy is reported and faded out, and a player lies down.
        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
        {
            if (this is EnemyEntity)
            {
                if (!Destroying)
                {
                    MapData.EnemyDied((this as EnemyEntity)._EnemyCategory, (this as EnemyEntity)._EnemyType);

                    FadeOutAndDestroy(3);

                    GameManager._Instance.ResetTimeScale();
                }
            }
            else if (this is PlayerEntity)
            {
                (this as PlayerEntity).DoLie();
            }
        }
    }

    protected virtual void Exit_die_electricity()
    {
        if (OnAnimStateExit())
        {
            SetAnimatorSpeed(1);
        }
    }
    #endregion

    #region die acid
    /// <summary>
    /// Adds the die_acid effect to the usual death start.
    /// </summary>
    private void Enter_die_acid()
    {
        if (OnAnimStateEnter())
        {
            SetAnimatorSpeed(Random.Range(0.7f, 1.2f));
            AnimatorPlay(_Hash_die_acid, 0, 0f);

            PlayEffect("die_acid", GetFacingRight(), true);

            //camera animation
            GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.knocked, "knocked", Vector3.zero);
        }
    }

    protected virtual void Update_die_acid()
    {
        if (!IsCurrentAnimatorNameHashValid()) return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_die_acid)
            return;

        // Ends like die_alone: an enemy is reported and faded out, and a player lies down.
        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
        {
            if (this is EnemyEntity)
            {
                if (!Destroying)
                {
                    MapData.EnemyDied((this as EnemyEntity)._EnemyCategory, (this as EnemyEntity)._EnemyType);

                    FadeOutAndDestroy(3);

                    GameManager._Instance.ResetTimeScale();
                }
            }
            else if (this is PlayerEntity)
            {
                (this as PlayerEntity).DoLie();
            }
        }
    }

    protected virtual void Exit_die_acid()
    {
        if (OnAnimStateExit())
        {
            SetAnimatorSpeed(1);
        }
    }
    #endregion
}
