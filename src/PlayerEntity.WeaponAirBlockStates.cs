/*
 * Runs the player's side of several animation states: leaving an enemy's special grab attack,
 * weapon sword combos, mid-air movement and air attacks, the yx jump attack, blocking, counter
 * attacks and throwing an enemy. Most Update_ handlers follow the same order: while the attack
 * window is closed, store at most one new button press per frame in _PlayerInputCache. Then let
 * block or roll take over. When AttackPhase_AttackEnabled or AttackPhase_MoveEnabled is open,
 * consume the live or stored press, and clear the cache at the end. Attacks first pick a target
 * through SetEnemyWillBeDamaged, and the damage handlers then hit EnemyWillBeDamaged. The
 * involuntary_muscles trait fills a counter that chains attacks without presses.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class PlayerEntity : CharacterEntity
{
    /// <summary>
    /// Ends a grab in which SpecialAttackerEnemy holds this player. If there is no attacker, or the
    /// attacker's link back to the player is already cleared, it returns at once. Clearing that
    /// link later in the method means a repeated call does nothing.
    /// </summary>
    private void FinalizeUnderAttackSpecial()
    {
        if (SpecialAttackerEnemy == null || SpecialAttackerEnemy.SpecialAttackedPlayer == null) return;


        // Set before the zero-HP branch below, which calls SetAnimState and DoLie on this player.
        EnableAnimStateChange = true;

        switch (SpecialAttackerEnemy._SpecialAttackCategory)
        {
            case EnemyEntity.eSpecialAttackCategory.s1:
                // Category s1 shifts the enemy's left leg, shin and foot nodes and the player's
                // left hand, forearm and arm nodes along local Z. The offset is -0.15 when the
                // owner faces right and +0.15 when it faces left.
                SpecialAttackerEnemy.ModifyNodeLocalPosZ("left_leg_stand", -0.15f * (SpecialAttackerEnemy.GetFacingRight() ? 1 : -1));
                SpecialAttackerEnemy.ModifyNodeLocalPosZ("left_shin_stand", -0.15f * (SpecialAttackerEnemy.GetFacingRight() ? 1 : -1));
                SpecialAttackerEnemy.ModifyNodeLocalPosZ("left_foot_stand", -0.15f * (SpecialAttackerEnemy.GetFacingRight() ? 1 : -1));
                ModifyNodeLocalPosZ("left_hand_stand", -0.15f * (GetFacingRight() ? 1 : -1));
                ModifyNodeLocalPosZ("left_forearm_stand", -0.15f * (GetFacingRight() ? 1 : -1));
                ModifyNodeLocalPosZ("left_arm_stand", -0.15f * (GetFacingRight() ? 1 : -1));
                break;
            case EnemyEntity.eSpecialAttackCategory.s2:
                break;
            default:
                break;
        }



        // The player takes damage again and gets its own sorting order from its current z.
        SetDamageable(true);
        UniqueSortingOrder = true;
        SetSortingOrder(transform.position.z);


        // Clearing the link makes the guard at the top true for any later call. This holds in both
        // HP branches.
        SpecialAttackerEnemy.SpecialAttackedPlayer = null;
        // The player survived, so the enemy plays its last grab phase and takes unarmed damage
        // with no damage animation. The base passed to GetModifiedPrimaryStatistic is twice
        // _UnarmedBaseDamage: a base of 10 gives 20 before stat modifiers.
        if (_CurrentHP > 0)
        {
            SpecialAttackerEnemy.AnimatorPlay(_Hash_s_attack_ph_last);

            _DoDamageParameters.Clear();
            _DoDamageParameters.entityWhoAttack = this;
            _DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, 2f * _UnarmedBaseDamage);
            _DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.no_damageanim;
            _DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
            SpecialAttackerEnemy.DoDamage(_DoDamageParameters, false);

            // SpecialAttackerEnemy is dropped only in this branch. The zero-HP branch keeps it
            // because it still reads its category below.
            SpecialAttackerEnemy = null;
        }
        else
        {
            // At zero or less HP the death sound always plays. A voice line follows only for
            // punk_girl and wheelchaired.
            SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "player_die", false, false);
            switch (_PlayerStringID)
            {
                case ePlayerStringID.punk_girl:
                    SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.player_voice, "punk_girl_zero_hp", true);
                    break;
                case ePlayerStringID.wheelchaired:
                    SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.player_voice, "wheelchaired_zero_hp", true);
                    break;
            }

            // The enemy goes idle. Category s1 knocks the player down, and s2 optionally spawns
            // blood and then lies the player down. Other categories leave the player's state
            // unchanged.
            SpecialAttackerEnemy.SetAnimState(eAnimState.idle);
            switch (SpecialAttackerEnemy._SpecialAttackCategory)
            {
                case EnemyEntity.eSpecialAttackCategory.s1:
                    SetAnimState(eAnimState.knocked);
                    break;
                case EnemyEntity.eSpecialAttackCategory.s2:
                    if(HasBlood)
                    {
                        // The blood spot is one unit on the side opposite the player's facing:
                        // facing right at x = 5 puts it at x = 4.
                        Vector3 groundpos = new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1), transform.position.y, transform.position.z);
                        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, groundpos);
                    }
                    DoLie();
                    break;
            }
        }                               

        // The prompt button at SpecialAttackButtonIdx and its bar are hidden whichever HP branch
        // ran.
        SpecialAttackButtonUIs[SpecialAttackButtonIdx].SetVisible(false);
        SpecialAttackButtonBar.SetVisible(false);
    }


    /// <summary>
    /// Ends the grab when the holding enemy was damaged by someone else. Unlike
    /// FinalizeUnderAttackSpecial it has no null guard, so SpecialAttackerEnemy must be set. It
    /// deals no damage and does not clear SpecialAttackerEnemy. The player returns to idle after s1
    /// or to standup after s2.
    /// </summary>
    public void FinalizeUnderAttackSpecialBecauseEnemyDamagedFromOther()
    {
        EnableAnimStateChange = true;

        switch (SpecialAttackerEnemy._SpecialAttackCategory)
        {
            case EnemyEntity.eSpecialAttackCategory.s1:
                SpecialAttackerEnemy.ModifyNodeLocalPosZ("left_leg_stand", -0.15f * (SpecialAttackerEnemy.GetFacingRight() ? 1 : -1));
                SpecialAttackerEnemy.ModifyNodeLocalPosZ("left_shin_stand", -0.15f * (SpecialAttackerEnemy.GetFacingRight() ? 1 : -1));
                SpecialAttackerEnemy.ModifyNodeLocalPosZ("left_foot_stand", -0.15f * (SpecialAttackerEnemy.GetFacingRight() ? 1 : -1));
                ModifyNodeLocalPosZ("left_hand_stand", -0.15f * (GetFacingRight() ? 1 : -1));
                ModifyNodeLocalPosZ("left_forearm_stand", -0.15f * (GetFacingRight() ? 1 : -1));
                ModifyNodeLocalPosZ("left_arm_stand", -0.15f * (GetFacingRight() ? 1 : -1));
                break;
            case EnemyEntity.eSpecialAttackCategory.s2:
                break;
            default:
                break;
        }



        SetDamageable(true);
        UniqueSortingOrder = true;
        SetSortingOrder(transform.position.z);


        // Only the enemy's link is cleared, so the category switch below can still read
        // SpecialAttackerEnemy.
        SpecialAttackerEnemy.SpecialAttackedPlayer = null;

        switch (SpecialAttackerEnemy._SpecialAttackCategory)
        {
            case EnemyEntity.eSpecialAttackCategory.s1:
                SetAnimState(eAnimState.idle);
                break;
            case EnemyEntity.eSpecialAttackCategory.s2:
                SetAnimState(eAnimState.standup);
                break;
        }

        SpecialAttackButtonUIs[SpecialAttackButtonIdx].SetVisible(false);
        SpecialAttackButtonBar.SetVisible(false);
    }













    /// <summary>
    /// Finalizes only when the animator hash is valid and no state change is pending or has
    /// happened since the last LateUpdate. This keeps a call from a state already left from ending
    /// the grab.
    /// </summary>
    private void OnUnderAttackSpecialLastPhase()
    {
        if (!IsCurrentAnimatorNameHashValid()) return;

        if (IsAnimStateChanging()) return;

        if (IsAnimStateChangedSinceLateUpdate()) return;

        FinalizeUnderAttackSpecial();
    }







    /// <summary>
    /// Returns true when the skill button matching SpecialAttackButtonIdx is pressed this frame.
    /// Indexes 0 to 3 map to buttons 1 to 4, and any other index gives false.
    /// </summary>
    bool CheckSpecialAttackPlayerInput()
    {
        // close status panel when any button is pressed

        if (StatusPanelVisible)
        {
            // The press that closes the status panel is not consumed, so the same press can still
            // count as the special attack below.
            if (_PlayerInput.SkillButton1Pressed || _PlayerInput.SkillButton2Pressed
                || _PlayerInput.SkillButton3Pressed || _PlayerInput.SkillButton4Pressed)
            {
                CloseStatusPanel();
            }
        }



        // special attack

        if (_PlayerInput != null)
        {
            // For example, index 2 answers only to SkillButton3Pressed.
            switch (SpecialAttackButtonIdx)
            {
                case 0:
                    if (_PlayerInput.SkillButton1Pressed) return true;
                    break;
                case 1:
                    if (_PlayerInput.SkillButton2Pressed) return true;
                    break;
                case 2:
                    if (_PlayerInput.SkillButton3Pressed) return true;
                    break;
                case 3:
                    if (_PlayerInput.SkillButton4Pressed) return true;
                    break;
            }
        }

        return false;
    }






    /// <summary>
    /// Entering the weapon attack drops stored presses. Only sword items start an animation here.
    /// The auto-combo counter is filled to its trait maximum or set to 0.
    /// </summary>
    protected override void Enter_weapon_item_attack_OnAnimStateEnter()
    {
        _PlayerInputCache.Clear();

        switch (WeaponItemInHandEntity._ItemType)
        {
            case ItemEntity.eItemType.sword:
                PlaySwordAttackAnimation();
                break;
            default:
                break;
        }


        if (GetTrait(eTrait.involuntary_muscles))
        {
            // Update_weapon_item_attack lowers this by one per chained hit. While it is above
            // zero, hits chain without presses and block or roll is disabled.
            AutoComboAttack_eTrait_involuntary_muscles = Constants.eTrait_involuntary_muscles_max_combo;
        }
        else
        {
            AutoComboAttack_eTrait_involuntary_muscles = 0;
        }
    }


    /// <summary>
    /// Builds the clip name from the blueprint and AttackComboWeapon. Katana wraps past 2, fire
    /// past 3, and blade_wind and invisible past 4, back to 1, and stored input is dropped. For
    /// example, katana at combo 3 plays attack_sword_katana_c1. Other blueprints play nothing.
    /// </summary>
    void PlaySwordAttackAnimation()
    {
        switch (WeaponItemInHandEntity.BluePrintType)
        {
            case ItemEntity.eBluePrintType.sword_katana:
                if (AttackComboWeapon > 2)
                {
                    AttackComboWeapon = 1;
                    _PlayerInputCache.Clear();
                }
                AnimatorPlay("attack_sword_katana_c" + AttackComboWeapon);
                break;

            case ItemEntity.eBluePrintType.sword_fire:
                if (AttackComboWeapon > 3)
                {
                    AttackComboWeapon = 1;
                    _PlayerInputCache.Clear();
                }
                AnimatorPlay("attack_sword_fire_c" + AttackComboWeapon);
                break;

            case ItemEntity.eBluePrintType.sword_blade_wind:
                if (AttackComboWeapon > 4)
                {
                    AttackComboWeapon = 1;
                    _PlayerInputCache.Clear();
                }
                AnimatorPlay("attack_sword_blade_wind_c" + AttackComboWeapon);
                break;

            case ItemEntity.eBluePrintType.sword_invisible:
                if (AttackComboWeapon > 4)
                {
                    AttackComboWeapon = 1;
                    _PlayerInputCache.Clear();
                }
                AnimatorPlay("attack_sword_invisible_c" + AttackComboWeapon);
                break;

            default:
                break;
        }
    }

    protected override void Update_weapon_item_attack()
    {
        // Reset every frame. It is set true only on the frame a new combo hit starts.
        OnAttackEndDisabledBecauseOfCombo = false;

        base.Update_weapon_item_attack();

        //store button press

        if (_PlayerInput != null)
        {
            // While the attack window is closed, only the first new press in the order light,
            // jump, block-roll is stored each frame. It is used once the window opens.
            if (!AttackPhase_AttackEnabled)
            {
                if (_PlayerInput.LightAttackButtonPressed && !_PlayerInputCache.LightAttackButtonPressed)
                {
                    _PlayerInputCache.LightAttackButtonPressed = _PlayerInput.LightAttackButtonPressed;
                }
                else if (_PlayerInput.JumpButtonPressed && !_PlayerInputCache.JumpButtonPressed)
                {
                    _PlayerInputCache.JumpButtonPressed = _PlayerInput.JumpButtonPressed;
                }
                else if (_PlayerInput.BlockAndRollPressedAndHold && !_PlayerInputCache.BlockAndRollPressedAndHold)
                {
                    _PlayerInputCache.BlockAndRollPressedAndHold = _PlayerInput.BlockAndRollPressedAndHold;
                }
            }
        }


        // check disabling block when attack
        if (AttackPhase_AttackEnabled || AttackPhase_MoveEnabled)
        {
            CheckPlayerInputBlockAndRollEnabled = true;

            if (AutoComboAttack_eTrait_involuntary_muscles > 0)
            {
                CheckPlayerInputBlockAndRollEnabled = false;
            }
        }
        else
        {
            CheckPlayerInputBlockAndRollEnabled = false;
        }



        // check any phase
        if (CheckPlayerInputBlockAndRoll())
        {
            _PlayerInputCache.Clear();
            return;
        }



        // Outside both windows the cache is kept, so a stored press survives until a window opens.
        if (!AttackPhase_MoveEnabled && !AttackPhase_AttackEnabled) return;




        // check input for each phase
        if (_PlayerInput != null)
        {
            // An execution takes priority over a normal combo hit when an executable entity is
            // near.
            if (AttackPhase_AttackEnabled && ExecutableEntityNearby
                && (_PlayerInput.LightAttackButtonPressed || _PlayerInputCache.LightAttackButtonPressed))
            {
                SetAnimState(eAnimState.execute);
            }
            else if (AttackPhase_AttackEnabled && (
                _PlayerInput.LightAttackButtonPressed || _PlayerInputCache.LightAttackButtonPressed
                || ((GetTrait(eTrait.involuntary_muscles) && AutoComboAttack_eTrait_involuntary_muscles > 0))
                ))
            {
                // The window closes at once, so one press links only one hit.
                AttackPhase_AttackEnabled = false;

                // The player turns toward the held horizontal direction before the next swing.
                if (_PlayerInput.IsHorizontalMoving())
                {
                    if (
                        (_PlayerInput.HorizontalMovement > 0 && !GetFacingRight())
                        || (_PlayerInput.HorizontalMovement < 0 && GetFacingRight())
                        )
                    {
                        Flip();
                    }
                }

                if (AutoComboAttack_eTrait_involuntary_muscles > 0) AutoComboAttack_eTrait_involuntary_muscles--;

                if (WeaponItemInHandEntity != null)
                {
                    AttackStartTime = Time.time;
                    // The start x is one unit behind the player relative to facing.
                    AttackStartPosX = transform.position.x + (GetFacingRight() ? -1f : 1f);

                    // The counter is raised before the animation call, so PlaySwordAttackAnimation
                    // sees the new value and wraps it. Non-sword items use
                    // GetAttackAnimHash_weapon_item_attack.
                    AttackComboWeapon++;
                    OnAttackEndDisabledBecauseOfCombo = true;

                    switch (WeaponItemInHandEntity._ItemType)
                    {
                        case ItemEntity.eItemType.sword:
                            PlaySwordAttackAnimation();
                            break;

                        default:
                            AnimatorPlay(GetAttackAnimHash_weapon_item_attack());
                            break;
                    }

                    WeaponItemInHandEntity.StartWeaponAttackAnim(0f);
                    WeaponItemInHandEntity.CreateSpecObjectOnWeaponAttack(this);

                    // The target search uses 0.3 plus the weapon's AttackDistance as its first
                    // distance: an AttackDistance of 1.2 gives 1.5.
                    SetEnemyWillBeDamaged(false, 0.3f + WeaponItemInHandEntity.AttackDistance, 0f, false, 0, 0, false);
                }
            }
            else if (
                (AttackPhase_AttackEnabled || AttackPhase_MoveEnabled)
                && CheckPlayerInputJump()
                )
            {
            }
            else if (AttackPhase_MoveEnabled
                && CheckPlayerInputMove()
                )
            {
            }
            
            // Reached on every frame in an open window, so stored presses last one such frame
            // whether used or not. The jump and move branches above act only through their check
            // calls.
            _PlayerInputCache.Clear();
        }
    }




    /// <summary>
    /// For punk_girl and wheelchaired, a stand-up voice line plays with 80% chance.
    /// </summary>
    protected override void Enter_standup_OnAnimStateEnter()
    {
        if ((object)this != null && Random.value < 0.8f)
        {
            switch (_PlayerStringID)
            {
                case ePlayerStringID.punk_girl:
                    SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.player_voice, "punk_girl_standup", true);
                    break;
                case ePlayerStringID.wheelchaired:
                    SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.player_voice, "wheelchaired_standup", true);
                    break;
            }
        }
    }


    /// <summary>
    /// Leaves standup for idle once the standup clip on animator layer 0 has played through once,
    /// at normalizedTime 1 or more.
    /// </summary>
    protected override void Update_standup()
    {
        if (!IsCurrentAnimatorNameHashValid()) return;


        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_standup
            && _Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f
            )
        {
            SetAnimState(eAnimState.idle);
        }
    }





    /// <summary>
    /// Handles attacks and movement during a jump. A light or heavy press throws a usable held
    /// weapon, or else starts the matching air attack if it is enabled, and returns true. Stick
    /// input is read only when no attack button is pressed. The method returns false when it only
    /// moves.
    /// </summary>
    protected override bool Update_jump_common(float deltaY)
    {
        if (_PlayerInput == null) return false;



        //attack

        float hor = 0f;
        float ver = 0f;

        if (_PlayerInput.LightAttackButtonPressed)
        {
            if (WeaponItemInHand && WeaponItemInHandUsable)
            {
                SetAnimState(eAnimState.air_item_throw);
                return true;
            }
            if (AttackAirLightEnabled)
            {
                SetAnimState(eAnimState.air_attack_light);
                return true;
            }
        }
        else if (_PlayerInput.HeavyAttackButtonPressed)
        {
            if (WeaponItemInHand && WeaponItemInHandUsable)
            {
                SetAnimState(eAnimState.air_item_throw);
                return true;
            }
            if (AttackAirHeavyEnabled)
            {
                SetAnimState(eAnimState.air_attack_heavy);
                return true;
            }
        }
        else if (_PlayerInput.IsHorizontalMoving() || _PlayerInput.IsVerticalMoving())
        {
            hor = _PlayerInput.HorizontalMovement;
            ver = _PlayerInput.VerticalMovement;
        }


        if (hor != 0f || ver != 0f || deltaY != 0f)
        {
            _CurrentMovementDirection.Set(hor, 0, ver);
            // The flat direction is normalized, so diagonals are not faster, then scaled by 1.25 ×
            // MoveSpeed × smoothDeltaTime. With no stick input the normalized vector is zero and
            // only deltaY moves the player.
            _CurrentMovementDirection = (_CurrentMovementDirection.normalized * 1.25f) * MoveSpeed * Time.smoothDeltaTime;

            _CurrentMovementDirection.y = deltaY;
            _NextPlannedPos = transform.position + _CurrentMovementDirection;

            FoundGoodMovePosition = true;
            if (IsBlockOrHigh(transform.position, _NextPlannedPos, GroundUnit))
            {
                FoundGoodMovePosition = false;

                bool isLeft = true;
                Vector3 originalMoveDir = _CurrentMovementDirection;
                // Rotates the step about Y in the order +10, -10, +20, -20 up to ±50 degrees, ten
                // tries in all. The first unblocked try wins, and the loop ends when angle reaches
                // 60.
                for (int angle = 10; angle <= 50; )
                {
                    _CurrentMovementDirection = Quaternion.Euler(0, (isLeft ? 1 : -1) * angle, 0) * originalMoveDir;
                    _CurrentMovementDirection.y = deltaY;
                    _NextPlannedPos = transform.position + _CurrentMovementDirection;
                    if (!IsBlockOrHigh(transform.position, _NextPlannedPos, GroundUnit))
                    {
                        FoundGoodMovePosition = true;
                        break;
                    }
                    isLeft = !isLeft;
                    if (isLeft) angle += 10;
                }

                // When every try is blocked, the player stays in place horizontally but still
                // applies deltaY. The direction recomputed with RunSpeed is not used for the
                // position.
                if (!FoundGoodMovePosition)
                {
                    _CurrentMovementDirection.Set(hor, 0, ver);
                    _CurrentMovementDirection = _CurrentMovementDirection.normalized * RunSpeed * Time.smoothDeltaTime;

                    _NextPlannedPos = transform.position;
                    _NextPlannedPos.y += deltaY;
                }
            }

            // The sorting order is refreshed only when the planned z differs from the current z.
            if (Mathf.Abs(_NextPlannedPos.z - transform.position.z) > 0f)
            {
                SetSortingOrder(_NextPlannedPos.z);
            }

            transform.position = _NextPlannedPos;


            //update flipped
            if (
                   (hor > 0 && !GetFacingRight())
                   || (hor < 0 && GetFacingRight())
                   )
            {
                // Facing follows horizontal input only, so pure vertical input keeps the current
                // facing.
                Flip();
            }
        }


        return false;
    }



    /// <summary>
    /// Allows a second jump only when JumpAgainEnabled is set and the shared jump input check
    /// passes.
    /// </summary>
    protected override bool CheckJumpAgainEnabled()
    {
        if (_PlayerInput == null) return false;
        if (!JumpAgainEnabled) return false;

        if (CheckPlayerInputJump())
        {
            return true;
        }

        return false;
    }





    /// <summary>
    /// Uses the same attack priority as Update_jump_common but without movement. While rising, y is
    /// pinned to JumpPosY.
    /// </summary>
    protected override bool Update_yx_hit_up_common(float deltaY)
    {
        if (_PlayerInput == null) return false;

        if (_PlayerInput.LightAttackButtonPressed)
        {
            if (WeaponItemInHand && WeaponItemInHandUsable)
            {
                SetAnimState(eAnimState.air_item_throw);
                return true;
            }
            if (AttackAirLightEnabled)
            {
                SetAnimState(eAnimState.air_attack_light);
                return true;
            }
        }
        else if (_PlayerInput.HeavyAttackButtonPressed)
        {
            if (WeaponItemInHand && WeaponItemInHandUsable)
            {
                SetAnimState(eAnimState.air_item_throw);
                return true;
            }
            if (AttackAirHeavyEnabled)
            {
                SetAnimState(eAnimState.air_attack_heavy);
                return true;
            }
        }

        if (deltaY > 0)
        {
            transform.position = new Vector3(transform.position.x, JumpPosY, transform.position.z);
        }


        return false;
    }





    /// <summary>
    /// Stored presses are dropped and a target is chosen within 0.3 + _YXAttackDamageRange before
    /// the sound plays.
    /// </summary>
    protected override void Enter_yx_attack_OnAnimStateEnter()
    {
        _PlayerInputCache.Clear();

        SetEnemyWillBeDamaged(true, 0.3f + _YXAttackDamageRange, 0f, true, _YXAttackDamageRange, Constants.DistanceXMatch, false);

        PlaySfxUnarmed(true, true, false);
    }

    protected override void Update_yx_attack()
    {
        // The shadow follows the ground point under the player every frame, in every phase.
        CalculateGroundPos(transform.position, false);
        SetShadowPositionToGroundPos();


        //store input
        if (_PlayerInput != null)
        {
            // Presses are stored only below 2.2 units above ground. From 2.2 up they are read
            // directly further down.
            if (transform.position.y - GroundPos.y < 2.2f)
            {
                if (_PlayerInput.LightAttackButtonPressed && !_PlayerInputCache.LightAttackButtonPressed)
                {
                    _PlayerInputCache.LightAttackButtonPressed = _PlayerInput.LightAttackButtonPressed;
                }
                else if (_PlayerInput.HeavyAttackButtonPressed && !_PlayerInputCache.HeavyAttackButtonPressed)
                {
                    _PlayerInputCache.HeavyAttackButtonPressed = _PlayerInput.HeavyAttackButtonPressed;
                }
            }
        }





        // The rest runs only after OnAttackDamage_yx has set YXAttack_JumpPhase.
        if (!YXAttack_JumpPhase) return;



        if (!IsMidAir())
        {
            // The player is marked mid-air once its height above ground passes
            // Constants.MidAirDistance.
            if (transform.position.y - GroundPos.y > Constants.MidAirDistance)
            {
                SetMidAir(true);
            }
        }


        // A JumpStartTime of 0 means the jump has not been timed yet, so it is stamped on the
        // first jump-phase frame.
        if (JumpStartTime == 0f)
        {
            JumpStartTime = Time.time;
        }

        // At 2.2 units or higher, a live or stored press turns into an air attack, with light
        // taking priority over heavy. With no press the cache is cleared.
        if (transform.position.y - GroundPos.y >= 2.2f)
        {
            // check input
            if (_PlayerInput != null)
            {
                if (_PlayerInput.LightAttackButtonPressed || _PlayerInputCache.LightAttackButtonPressed)
                {
                    SetAnimState(eAnimState.air_attack_light);
                    return;
                }
                else if (_PlayerInput.HeavyAttackButtonPressed || _PlayerInputCache.HeavyAttackButtonPressed)
                {
                    SetAnimState(eAnimState.air_attack_heavy);
                    return;
                }

                _PlayerInputCache.Clear();
            }
        }

        // While deltaY is positive, y follows JumpPosY. At zero or below, the state changes to
        // jump_down.
        float deltaY = CalculateJumpDeltaYForce();
        if (deltaY > 0f)
        {
            transform.position = new Vector3(transform.position.x, JumpPosY, transform.position.z);
        }
        else
        {
            SetAnimState(eAnimState.jump_down);
        }
    }


    /// <summary>
    /// Damage step of the yx attack, guarded like OnUnderAttackSpecialLastPhase. It starts the jump
    /// phase and closes this player's counter window. It then hits the chosen target with base
    /// unarmed damage plus AddUnarmedExtraDamage, using the yx damage animation.
    /// </summary>
    void OnAttackDamage_yx()
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }

        if (IsAnimStateChanging())
        {
            return;
        }

        if (IsAnimStateChangedSinceLateUpdate()) return;

        YXAttack_JumpPhase = true;
        AttackPhase_CounterAttackPossible = false;









        // The parameter object is shared and reused, so it is cleared before it is filled.
        _DoDamageParameters.Clear();
        _DoDamageParameters.entityWhoAttack = this;
        _DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, _UnarmedBaseDamage);
        _DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.yx;


        _DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;


        AddUnarmedExtraDamage();


        if (EnemyWillBeDamaged)
        {
            bool doForward = false;
            // doForward is true only when attacker and target face the same way.
            if (EnemyWillBeDamaged.GetFacingRight() == GetFacingRight()) doForward = true;
            EnemyWillBeDamaged.DoDamage(_DoDamageParameters, doForward);

            // A landed hit resets AttackStartTime to 0.
            AttackStartTime = 0f;


            PlayEffect("damage_collision", GetFacingRight(), true);
        }
    }





    /// <summary>
    /// The target range is 0.3 + 2 × _LightAirAttackDamageRangeC1. The sound arguments differ per
    /// character, and the auto-combo counter is filled as in the weapon attack.
    /// </summary>
    protected override void Enter_air_attack_light_OnAnimStateEnter()
    {
        _PlayerInputCache.Clear();

        SetEnemyWillBeDamaged(false, 0.3f + (_LightAirAttackDamageRangeC1 * 2f), 0f, true, _LightAirAttackDamageRangeC1 * 2f, Constants.DistanceXMatch, true);
        
        
        switch (_PlayerStringID)
        {
            case ePlayerStringID.punk_girl:
                PlaySfxUnarmed(false, false, false);
                break;
            case ePlayerStringID.wheelchaired:
                PlaySfxUnarmed(true, false, true);
                break;
        }



        if (GetTrait(eTrait.involuntary_muscles))
        {
            AutoComboAttack_eTrait_involuntary_muscles = Constants.eTrait_involuntary_muscles_max_combo;
        }
        else
        {
            AutoComboAttack_eTrait_involuntary_muscles = 0;
        }
    }

    /// <summary>
    /// Follows the same order as Update_weapon_item_attack, but stores light and heavy presses. It
    /// also gives Update_air_attack_common the first chance to take over.
    /// </summary>
    protected override void Update_air_attack_light()
    {
        OnAttackEndDisabledBecauseOfCombo = false;


        //store button press

        if (_PlayerInput != null)
        {
            if (!AttackPhase_AttackEnabled)
            {
                if (_PlayerInput.LightAttackButtonPressed && !_PlayerInputCache.LightAttackButtonPressed)
                {
                    _PlayerInputCache.LightAttackButtonPressed = _PlayerInput.LightAttackButtonPressed;
                }
                else if (_PlayerInput.HeavyAttackButtonPressed && !_PlayerInputCache.HeavyAttackButtonPressed)
                {
                    _PlayerInputCache.HeavyAttackButtonPressed = _PlayerInput.HeavyAttackButtonPressed;
                }
            }
        }




        if (Update_air_attack_common()) return;



        // check disabling block when attack
        if(AutoComboAttack_eTrait_involuntary_muscles > 0)
        {
            CheckPlayerInputBlockDisabledAndRollEnabled = false;
        }
        else
        {
            CheckPlayerInputBlockDisabledAndRollEnabled = true;
        }





        // check any phase
        if (CheckPlayerInputBlockAndRoll())
        {
            StopUnarmedExtraDamageEffects();
            _PlayerInputCache.Clear();
            return;
        }


        if (!AttackPhase_MoveEnabled && !AttackPhase_AttackEnabled) return;




        // check input for each phase
        if (_PlayerInput != null)
        {
            // The clip and reach come from AttackComboPhaseLight, with reach 0.3 + 2 × that
            // phase's range. Both windows close and gravity is turned off, which keeps the player
            // aloft. The phase number is not advanced here.
            if (AttackPhase_AttackEnabled && (_PlayerInput.LightAttackButtonPressed || _PlayerInputCache.LightAttackButtonPressed
                || ((GetTrait(eTrait.involuntary_muscles) && AutoComboAttack_eTrait_involuntary_muscles > 0))
                ))
            {
                StopUnarmedExtraDamageEffects();

                AttackPhase_AttackEnabled = false;
                AttackPhase_MoveEnabled = false;

                if (_PlayerInput.IsHorizontalMoving())
                {
                    if (
                        (_PlayerInput.HorizontalMovement > 0 && !GetFacingRight())
                        || (_PlayerInput.HorizontalMovement < 0 && GetFacingRight())
                        )
                    {
                        Flip();
                    }
                }

                AttackStartTime = Time.time;
                AttackStartPosX = transform.position.x + (GetFacingRight() ? -1f : 1f);

                if (AutoComboAttack_eTrait_involuntary_muscles > 0) AutoComboAttack_eTrait_involuntary_muscles--;

                OnAttackEndDisabledBecauseOfCombo = true;

                switch (AttackComboPhaseLight)
                {
                    case 1:
                        AnimatorPlay(_Hash_air_attack);
                        SetEnemyWillBeDamaged(false, 0.3f + (_LightAirAttackDamageRangeC1 * 2f), 0f, true, _LightAirAttackDamageRangeC1 * 2f, Constants.DistanceXMatch, true);

                        // Counts phase-1 hits. OnAirAttackComboPhaseEnd reopens the combo only
                        // while this is 5 or less.
                        AttackAirLightWithoutCombo++;
                        break;
                    case 2:
                        AnimatorPlay(_Hash_air_attack_c2);
                        SetEnemyWillBeDamaged(false, 0.3f + (_LightAirAttackDamageRangeC2 * 2f), 0f, true, _LightAirAttackDamageRangeC2 * 2f, Constants.DistanceXMatch, true);
                        break;
                    case 3:
                        AnimatorPlay(_Hash_air_attack_c3);
                        SetEnemyWillBeDamaged(false, 0.3f + (_LightAirAttackDamageRangeC3 * 2f), 0f, true, _LightAirAttackDamageRangeC3 * 2f, Constants.DistanceXMatch, true);
                        break;
                }
                UseGravity(false);
                // The first sound flag is true only for phase 3, and the third only for phase 1.
                PlaySfxUnarmed(AttackComboPhaseLight == 3, false, AttackComboPhaseLight == 1);
            }
            else if (AttackPhase_AttackEnabled && (_PlayerInput.HeavyAttackButtonPressed || _PlayerInputCache.HeavyAttackButtonPressed))
            {
                // A heavy press switches to air_attack_heavy with gravity off. Unlike the light
                // branch, it leaves the window flags as they are.
                StopUnarmedExtraDamageEffects();

                if (_PlayerInput.IsHorizontalMoving())
                {
                    if (
                        (_PlayerInput.HorizontalMovement > 0 && !GetFacingRight())
                        || (_PlayerInput.HorizontalMovement < 0 && GetFacingRight())
                        )
                    {
                        Flip();
                    }
                }
                UseGravity(false);
                SetAnimState(eAnimState.air_attack_heavy);
            }

            // Stored presses are cleared on every frame that reaches here in an open window.
            _PlayerInputCache.Clear();
        }
    }

    /// <summary>
    /// At the end of a combo phase, the target is searched again at 0.3 +
    /// _LightAirAttackDamageRangeC1. If it is an airborne EnemyEntity, the attack window reopens
    /// and both combo phases reset to 1, which lets juggling continue. A counter of 5 still reopens
    /// the window; a counter of 6 does not.
    /// </summary>
    void OnAirAttackComboPhaseEnd()
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }

        if (IsAnimStateChanging())
        {
            return;
        }

        if (IsAnimStateChangedSinceLateUpdate()) return;



        //air attack continously
        SetEnemyWillBeDamaged(false, 0.3f + _LightAirAttackDamageRangeC1, 0f, false, 0, 0, true);
        if (EnemyWillBeDamaged != null && EnemyWillBeDamaged.IsMidAir() && EnemyWillBeDamaged is EnemyEntity)
        {
            if(AttackAirLightWithoutCombo <= 5)
            {
                AttackPhase_AttackEnabled = true;
                AttackComboPhaseLight = 1;
                AttackComboPhaseHeavy = 1;
            }
        }
    }


    protected override void Enter_air_attack_heavy_OnAnimStateEnter()
    {
        // The reach is 0.3 + 2 × _HeavyAirAttackDamageRange, and the next-but-one distance is half
        // of that range.
        SetEnemyWillBeDamaged(false, 0.3f + (_HeavyAirAttackDamageRange * 2f), 0f, true, _HeavyAirAttackDamageRange * 2f, 0.5f * _HeavyAirAttackDamageRange, true);

        PlaySfxUnarmed(true, false, false);
    }






    protected override void Enter_block_OnAnimStateEnter()
    {
        // A counter is ready only if the character within 0.3 + 1.5 = 1.8 targets this player and
        // its counter window is open.
        BlockPhase_CounterAttackReady = false;
        SetEnemyWillBeDamaged(true, 0.3f + 1.5f, 0f, false, 0, 0, false);

        if(EnemyWillBeDamaged != null
            && EnemyWillBeDamaged is CharacterEntity
            && (EnemyWillBeDamaged as CharacterEntity).EnemyWillBeDamaged == this
            && (EnemyWillBeDamaged as CharacterEntity).AttackPhase_CounterAttackPossible
            )
        {
            BlockPhase_CounterAttackReady = true;
        }
    }

    /// <summary>
    /// While blocking, any stick input rolls, turning first toward horizontal input. Releasing the
    /// block with no stick input returns to idle and resets BlockSuccess.
    /// </summary>
    protected override void Update_block()
    {
        if (_PlayerInput != null)
        {
            if(_PlayerInput.IsHorizontalMoving() || _PlayerInput.IsVerticalMoving())
            {
                // update lookat
                if (
                    (_PlayerInput.HorizontalMovement > 0 && !GetFacingRight())
                    || (_PlayerInput.HorizontalMovement < 0 && GetFacingRight())
                    )
                {
                    Flip();
                }

                SetAnimState(eAnimState.roll);
            }
            // go back to idle on block button up
            else if(!_PlayerInput.BlockAndRollPressedAndHold)
            {
                SetAnimState(eAnimState.idle);

                BlockSuccess = 0;
            }
        }
    }





    /// <summary>
    /// Shows the counter prompt, stamps its start and slows time. It also stops other code from
    /// resetting the time scale and makes the player invulnerable. Exit_counter_attack undoes each
    /// of these.
    /// </summary>
    protected override void Enter_counter_attack_OnAnimStateEnter()
    {
        CounterAttackButtonUI.SetVisible(true);
        CounterAttackButtonStartTime = Time.time;
        GameManager._Instance.ResetTimeScaleEnabled = false;
        GameManager._Instance.SetTimeScale(Constants.CounterAttackTimeScale);
        SetDamageable(false);
    }

    protected override void Update_counter_attack()
    {
        // Time.time runs at the slowed scale, so the wait is multiplied by the scale. For example,
        // a 2 s wait at scale 0.2 ends after 0.4 s of Time.time, about 2 s of real time.
        if(CounterAttackButtonStartTime > 0f && Time.time - CounterAttackButtonStartTime > (Constants.CounterAttackWaitTimeInSec * Constants.CounterAttackTimeScale))
        {
            SetAnimState(eAnimState.idle);
            return;
        }

        //check input
        if (_PlayerInput != null)
        {
            // A light press drops any held weapon, sets AutoComboAttack to 4 and starts a light
            // attack. A heavy press sets it to 2 and starts a heavy attack.
            if (_PlayerInput.LightAttackButtonPressed)
            {
                if(WeaponItemInHandEntity) DropWeaponItem();
                AutoComboAttack = 4;
                SetAnimState(eAnimState.attack_light);
            }
            else if(_PlayerInput.HeavyAttackButtonPressed)
            {
                if (WeaponItemInHandEntity) DropWeaponItem();
                AutoComboAttack = 2;
                SetAnimState(eAnimState.attack_heavy);
            }
        }
    }

    protected override void Exit_counter_attack()
    {
        // Cleanup runs only when OnAnimStateExit returns true.
        if (!OnAnimStateExit()) return;

        CounterAttackButtonUI.SetVisible(false);
        CounterAttackButtonStartTime = 0f;
        GameManager._Instance.ResetTimeScaleEnabled = true;
        GameManager._Instance.ResetTimeScale();
        SetDamageable(true);
    }







    protected override void Enter_throw_enemy_OnAnimStateEnter()
    {
        // Without player input nothing happens. Otherwise the player turns toward held horizontal
        // input, and with none it keeps its facing.
        if (_PlayerInput == null) return;



        float hor = 0f;

        if (_PlayerInput.IsHorizontalMoving())
        {
            hor = _PlayerInput.HorizontalMovement;
        }


        // update lookat
        if (
               (hor > 0 && !GetFacingRight())
               || (hor < 0 && GetFacingRight())
               )
        {
            Flip();
        }
    }




}
