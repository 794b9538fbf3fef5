/*
 * Runs the player's per-frame behaviour for the move, roll, light attack, heavy attack, run attack
 * and special grapple states, turning input into animation-state changes, combo hits, movement and
 * damage. Each state has an enter hook that resets buffered input, an update that reads live
 * input, and sometimes an exit hook. Presses made while an attack's windows are closed are
 * buffered in _PlayerInputCache and acted on once AttackPhase_AttackEnabled or
 * AttackPhase_MoveEnabled opens. The AutoComboAttack counters lock out block/roll until they run
 * down. SpecialAttackerEnemy links the grapple enter, update, exit and damage code: it is set
 * before entry and cleared on exit.
 */
using UnityEngine;

public partial class PlayerEntity : CharacterEntity
{
    #region Update_move
    /// <summary>
    /// Resolves one action per frame in a fixed priority: forced states (jump down, dance, cough),
    /// then spell, item use, jump, light attack, heavy attack, and finally directional movement.
    /// Every early return skips Update_move_common and the door-area lookup for that frame. When no
    /// branch returns, the movement values stay at zero unless a movement axis is active.
    /// </summary>
    protected override void Update_move()
    {
        // These checks come before any input, so a forced jump-down, dance or cough always
        // overrides what the player is pressing.
        if (Update_NeedAnimJumpDown())
        {
            SetAnimState(eAnimState.jump_down);
            return;
        }
        else if (Update_NeedDance())
        {
            SetAnimState(eAnimState.dance);
            return;
        }
        else if (Update_NeedCough())
        {
            SetAnimState(eAnimState.cough);
            return;
        }

        float horizontalMovement = 0f;
        float verticalMovement = 0f;
        if (_PlayerInput != null)
        {
            // When any of these checks returns true, the frame ends here without movement or
            // door-area updates.
            if (CheckPlayerInputSpellButton())
            {
                return;
            }
            else if (_PlayerInput.UseItemButtonPressed && StatusPanelVisible == false && UseInventoryItemUsable())
            {
                return;
            }
            else if (CheckPlayerInputJump())
            {
                return;
            }
            else if (_PlayerInput.LightAttackButtonPressed)
            {
                // Attack pressed together with a skill button on the spells panel, a buy, a
                // pick-up or a talk button does nothing here. Those branches fall through to
                // Update_move_common with zero movement, so the combined press never starts an
                // attack.
                if (StatusPanelVisible &&
                    StatusPanel.GetActivePanel() == PlayerStatusPanel.eStatusPanel.spells &&
                    (_PlayerInput.SkillButton1Pressed || _PlayerInput.SkillButton2Pressed || _PlayerInput.SkillButton3Pressed || _PlayerInput.SkillButton4Pressed))
                {
                    // Nothing
                }
                else if (InventoryItemEntityNearby && InventoryItemEntityNearby.GetPrice() > 0 && _PlayerInput.BuyItemButtonPressed)
                {
                    // Nothing
                }
                else if (InventoryItemEntityNearby && InventoryItemEntityNearby.GetPrice() == 0 && _PlayerInput.PickUpItemButtonPressed)
                {
                    // Nothing
                }
                else if (NPCEntityNearby && _PlayerInput.NPCTalkButtonPressed)
                {
                    // Nothing
                }
                else if (Update_ItemInHand_LightAttackButtonPressed())
                {
                    return;
                }
                else
                {
                    // A run attack needs three things: the current speed exactly equals the run
                    // speed, running has lasted longer than AttackRunWaitTime, and
                    // FoundGoodMovePosition is set. For example, with RunningTimeStart at 10 and a
                    // wait time of 0.5, presses at Time.time 10.6 qualify but presses at 10.4 give
                    // a plain light attack.
                    if (_CurrentMoveSpeed == GetRunSpeed()
                        && RunningTimeStart + Constants.AttackRunWaitTime < Time.time
                        && FoundGoodMovePosition)
                    {
                        SetAnimState(eAnimState.attack_run);
                    }
                    else
                    {
                        SetAnimState(eAnimState.attack_light);
                    }
                    return;
                }
            }
            else if (_PlayerInput.HeavyAttackButtonPressed)
            {
                // Same filter as the light-attack branch, so heavy presses combined with panel,
                // shop, pick-up or talk buttons are left alone.
                if (StatusPanelVisible &&
                    StatusPanel.GetActivePanel() == PlayerStatusPanel.eStatusPanel.spells &&
                    (_PlayerInput.SkillButton1Pressed || _PlayerInput.SkillButton2Pressed || _PlayerInput.SkillButton3Pressed || _PlayerInput.SkillButton4Pressed))
                {
                    // Nothing
                }
                else if (InventoryItemEntityNearby && InventoryItemEntityNearby.GetPrice() > 0 && _PlayerInput.BuyItemButtonPressed)
                {
                    // Nothing
                }
                else if (InventoryItemEntityNearby && InventoryItemEntityNearby.GetPrice() == 0 && _PlayerInput.PickUpItemButtonPressed)
                {
                    // Nothing
                }
                else if (NPCEntityNearby && _PlayerInput.NPCTalkButtonPressed)
                {
                    // Nothing
                }
                else if (Update_ItemInHand_HeavyAttackButtonPressed())
                {
                    return;
                }
                else
                {
                    // Uses the same run-attack condition as the light branch, so a sustained run
                    // turns either attack button into attack_run.
                    if (_CurrentMoveSpeed == GetRunSpeed()
                        && RunningTimeStart + Constants.AttackRunWaitTime < Time.time
                        && FoundGoodMovePosition)
                    {
                        SetAnimState(eAnimState.attack_run);
                    }
                    else
                    {
                        SetAnimState(eAnimState.attack_heavy);
                    }
                    return;
                }
            }
            else if (_PlayerInput.IsHorizontalMoving() || _PlayerInput.IsVerticalMoving())
            {
                horizontalMovement = _PlayerInput.HorizontalMovement;
                verticalMovement = _PlayerInput.VerticalMovement;
                // Drunk sway adds sin(6 * fixedTime), a value in [-1, 1] with a period of about
                // 1.05 s, to the axis across the input. Diagonal and horizontal input both sway
                // vertically, and pure vertical input sways horizontally.
                if (HasBuff(eBuffType.drunk))
                {
                    if (horizontalMovement != 0f && verticalMovement != 0f)
                    {
                        verticalMovement += Mathf.Sin(6f * Time.fixedTime);
                    }
                    else if (horizontalMovement != 0f)
                    {
                        verticalMovement += Mathf.Sin(6f * Time.fixedTime);
                    }
                    else if (verticalMovement != 0f)
                    {
                        horizontalMovement += Mathf.Sin(6f * Time.fixedTime);
                    }
                }
                if (HasBuff(eBuffType.disorientation))
                {
                    // x - 2x = -x, so both axes are mirrored: an input of 0.7 right becomes 0.7
                    // left. The drunk sway is applied first and is mirrored too.
                    horizontalMovement -= 2f * horizontalMovement;
                    verticalMovement -= 2f * verticalMovement;
                }
            }
        }

        // Runs on every frame that reaches here, with zero movement when there is no input or no
        // movement axis, so the shared move logic still updates.
        Update_move_common(horizontalMovement, verticalMovement);

        // Door areas are not refreshed during a scene transition. The small area is only looked up
        // when the position lies inside a bigger area.
        if (!GameManager._Instance.MovePlayersToNextSceneInProgress)
        {
            DoorExitBiggerArea = MapData.GetDoorExitBiggerArea(transform.position);
            if (DoorExitBiggerArea != null)
            {
                DoorExitSmallArea = MapData.GetDoorExitSmallArea(transform.position);
            }
        }
    }
    /// <summary>
    /// Returns false when there is no input or MoveEnabled is off. Otherwise the move, block/roll
    /// and jump checks are tried in that order, and the first to return true stops the rest from
    /// running.
    /// </summary>
    protected override bool CheckMoveEnabled()
    {
        if (_PlayerInput == null)
        {
            return false;
        }
        if (MoveEnabled == false)
        {
            return false;
        }
        if (CheckPlayerInputMove())
        {
            return true;
        }
        else if (CheckPlayerInputBlockAndRoll())
        {
            return true;
        }
        else if (CheckPlayerInputJump())
        {
            return true;
        }
        return false;
    }
    public override void OnEffectMove()
    {
        base.OnEffectMove();

        // Random.Range with int bounds excludes the maximum, so the step sound is step_1, step_2
        // or step_3.
        SoundManager._Instance.PlaySfx(gameObject,
            SoundManager.eSfxCategory.character, "step_" + Random.Range(1, 4), false, true, false);
    }
    #endregion
    #region Roll
    /// <summary>
    /// Clears presses buffered in the previous state so they cannot trigger an action during the
    /// roll.
    /// </summary>
    protected override void Enter_roll_OnAnimStateEnter()
    {
        _PlayerInputCache.Clear();
    }
    /// <summary>
    /// Each frame this updates the ground point, the shadow and the mid-air flag. It buffers a jump
    /// while the player can't be damaged and allows a jump once damageable and grounded. After
    /// confirming the roll clip is playing, it returns to idle when the clip ends or applies
    /// vertical-only movement while the roll phase allows it.
    /// </summary>
    protected override void Update_roll()
    {
        CalculateGroundPos(transform.position, false);
        SetShadowPositionToGroundPos();
        float distance = transform.position.y - GroundPos.y;
        // Mid-air is switched on when the height above ground exceeds MidAirDistance and off when
        // it is at or below it. The flag only changes when it disagrees with the measured
        // distance.
        if (IsMidAir() == false && distance > Constants.MidAirDistance)
        {
            SetMidAir(true);
        }
        else if (IsMidAir() && distance <= Constants.MidAirDistance)
        {
            SetMidAir(false);
        }

        // A jump pressed while not damageable is stored only once. A repeated press does not
        // rewrite the cache.
        if (_PlayerInput != null && GetDamageable() == false &&
            _PlayerInput.JumpButtonPressed && _PlayerInputCache.JumpButtonPressed == false)
        {
            _PlayerInputCache.JumpButtonPressed = _PlayerInput.JumpButtonPressed;
        }
        if (GetDamageable() && IsMidAir() == false && CheckPlayerInputJump())
        {
            return;
        }

        // While the animator hash is not valid, none of the clip checks below run.
        if (IsCurrentAnimatorNameHashValid() == false)
        {
            return;
        }

        // A held weapon supplies its own roll clip hash, so the check compares against the
        // weapon's roll rather than _Hash_roll. Any other clip, for example during a transition,
        // ends the frame early.
        if (WeaponItemInHandEntity)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash !=
                WeaponItemInHandEntity.Get_CharacterAnim_Hash_roll())
            {
                return;
            }
        }
        else
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_roll)
            {
                return;
            }
        }

        // normalizedTime reaching 1 means one full play of the roll clip, after which the roll
        // ends in idle.
        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
        {
            SetAnimState(eAnimState.idle);
        }
        else
        {
            // Horizontal input is ignored here: only the vertical axis is passed, and only while
            // RollPhase_VerticalMovingEnabled is set.
            if (RollPhase_VerticalMovingEnabled && _PlayerInput != null && _PlayerInput.IsVerticalMoving())
            {
                Update_move_common(0f, _PlayerInput.VerticalMovement);
            }
        }
    }
    /// <summary>
    /// Leaves no buffered presses behind for the state that follows the roll.
    /// </summary>
    protected override void Exit_roll_OnAnimStateExit()
    {
        _PlayerInputCache.Clear();
    }
    #endregion
    #region AttackLight
    /// <summary>
    /// Prepares the first light hit. It clears buffered input, picks a target within the C1 range
    /// plus a 0.3 margin with DistanceXMatch tolerances, plays the unarmed sound for the two listed
    /// characters, and loads the involuntary-muscles auto-combo counter.
    /// </summary>
    protected override void Enter_attack_light_OnAnimStateEnter()
    {
        _PlayerInputCache.Clear();

        SetEnemyWillBeDamaged(false, _LightAttackDamageRangeC1 + 0.3f, 0f, true,
            Constants.DistanceXMatch, Constants.DistanceXMatch, false);

        switch (_PlayerStringID)
        {
            case ePlayerStringID.punk_girl:
                PlaySfxUnarmed(false, false, false);
                break;
            case ePlayerStringID.wheelchaired:
                PlaySfxUnarmed(false, false, true);
                break;
        }

        if (GetTrait(eTrait.involuntary_muscles))
        {
            // With the trait, the next hits follow without further presses until this counter
            // reaches zero. Without it the counter is forced to 0.
            AutoComboAttack_eTrait_involuntary_muscles = Constants.eTrait_involuntary_muscles_max_combo;
        }
        else
        {
            AutoComboAttack_eTrait_involuntary_muscles = 0;
        }
    }
    /// <summary>
    /// Each frame this buffers presses while attacks are locked, gates block/roll on the auto-combo
    /// counters, and returns early until an attack or move window opens. It then picks, in priority
    /// order, an execute, the next light combo hit, a grab or heavy attack, a jump, or movement.
    /// Any buffered input is dropped once a window has been checked.
    /// </summary>
    protected override void Update_attack_light()
    {
        // Cleared at the start of every frame, so it is only true during the frame in which a new
        // combo hit starts.
        OnAttackEndDisabledBecauseOfCombo = false;

        if (_PlayerInput != null && AttackPhase_AttackEnabled == false)
        {
            // The else-if chain buffers at most one new button per frame, in the order light,
            // heavy, jump, block/roll. A button that is already cached is skipped, and the next
            // one can be buffered.
            if (_PlayerInput.LightAttackButtonPressed && _PlayerInputCache.LightAttackButtonPressed == false)
            {
                _PlayerInputCache.LightAttackButtonPressed = _PlayerInput.LightAttackButtonPressed;
            }
            else if (_PlayerInput.HeavyAttackButtonPressed && _PlayerInputCache.HeavyAttackButtonPressed == false)
            {
                _PlayerInputCache.HeavyAttackButtonPressed = _PlayerInput.HeavyAttackButtonPressed;
            }
            else if (_PlayerInput.JumpButtonPressed && _PlayerInputCache.JumpButtonPressed == false)
            {
                _PlayerInputCache.JumpButtonPressed = _PlayerInput.JumpButtonPressed;
            }
            else if (_PlayerInput.BlockAndRollPressedAndHold && _PlayerInputCache.BlockAndRollPressedAndHold == false)
            {
                _PlayerInputCache.BlockAndRollPressedAndHold = _PlayerInput.BlockAndRollPressedAndHold;
            }
        }

        // Block/roll is locked out while either auto-combo counter is above zero, so a forced
        // combo can't be cancelled by rolling.
        if (AutoComboAttack > 0 || AutoComboAttack_eTrait_involuntary_muscles > 0)
        {
            CheckPlayerInputBlockAndRollEnabled = false;
        }
        else
        {
            CheckPlayerInputBlockAndRollEnabled = true;
        }

        // A successful block/roll stops unarmed extra-damage effects and discards buffered presses
        // before leaving.
        if (CheckPlayerInputBlockAndRoll())
        {
            StopUnarmedExtraDamageEffects();
            _PlayerInputCache.Clear();
            return;
        }

        // With both windows closed nothing else happens this frame, and the buffered presses stay
        // for when a window opens.
        if (AttackPhase_MoveEnabled == false && AttackPhase_AttackEnabled == false)
        {
            return;
        }

        if (_PlayerInput != null)
        {
            // Execute takes priority over a normal combo hit whenever an executable entity is
            // nearby and light is pressed or buffered.
            if (AttackPhase_AttackEnabled && ExecutableEntityNearby &&
                (_PlayerInput.LightAttackButtonPressed || _PlayerInputCache.LightAttackButtonPressed))
            {
                StopUnarmedExtraDamageEffects();
                SetAnimState(eAnimState.execute);
            }
            else if (AttackPhase_AttackEnabled &&
                (_PlayerInput.LightAttackButtonPressed || _PlayerInputCache.LightAttackButtonPressed ||
                    AutoComboAttack > 0 ||
                    GetTrait(eTrait.involuntary_muscles) && AutoComboAttack_eTrait_involuntary_muscles > 0))
            {
                StopUnarmedExtraDamageEffects();
                // Closing both windows stops the next frames from chaining another hit until the
                // windows are reopened.
                AttackPhase_AttackEnabled = false;
                AttackPhase_MoveEnabled = false;
                // Lets the player turn around between combo hits: opposite horizontal input flips
                // the facing before the hit starts.
                if (_PlayerInput.IsHorizontalMoving())
                {
                    if ((_PlayerInput.HorizontalMovement > 0f && GetFacingRight() == false) ||
                        (_PlayerInput.HorizontalMovement < 0f && GetFacingRight()))
                    {
                        Flip();
                    }
                }
                AttackStartTime = Time.time;
                // Records a point one unit behind the facing direction. Facing right at x = 5
                // stores 4, and facing left stores 6.
                AttackStartPosX = transform.position.x + (GetFacingRight() ? -1f : 1f);
                if (AutoComboAttack > 0)
                {
                    AutoComboAttack--;
                }
                if (AutoComboAttack_eTrait_involuntary_muscles > 0)
                {
                    AutoComboAttack_eTrait_involuntary_muscles--;
                }

                // Raised for this frame only, since it is reset at the top of the next update.
                OnAttackEndDisabledBecauseOfCombo = true;

                // Only phases 2, 3 and 4 play a clip and pick a new target, each with its own
                // range plus 0.3. Any other phase value leaves the animation and target unchanged.
                switch (AttackComboPhaseLight)
                {
                    case 2:
                        AnimatorPlay(_Hash_attack_c2, 0, 0f);
                        SetEnemyWillBeDamaged(false, _LightAttackDamageRangeC2 + 0.3f, 0f, false, 0f, 0f, false);
                        break;
                    case 3:
                        AnimatorPlay(_Hash_attack_c3, 0, 0f);
                        SetEnemyWillBeDamaged(false, _LightAttackDamageRangeC3 + 0.3f, 0f, false, 0f, 0f, false);

                        if (GetTrait(eTrait.irritable_bowel_syndrome) &&
                            Random.value < Constants.eTrait_irritable_bowel_syndrome_randomvalue)
                        {
                            DoPooSmall();
                        }
                        break;
                    case 4:
                        AnimatorPlay(_Hash_attack_c4, 0, 0f);
                        SetEnemyWillBeDamaged(false, _LightAttackDamageRangeC4 + 0.3f, 0f, false, 0f, 0f, false);
                        break;
                }

                switch (_PlayerStringID)
                {
                    case ePlayerStringID.punk_girl:
                        PlaySfxUnarmed(AttackComboPhaseLight == 4, false, false);
                        break;
                    case ePlayerStringID.wheelchaired:
                        // Parsed as (phase % 2 == 0) == false, so the third argument is true for
                        // odd phases. Phase 2 passes (false, false), phase 3 passes (true, true)
                        // and phase 4 passes (true, false).
                        PlaySfxUnarmed(AttackComboPhaseLight > 2, false, AttackComboPhaseLight % 2 == 0 == false);
                        break;
                }
            }
            else if (AttackPhase_AttackEnabled &&
                (_PlayerInput.HeavyAttackButtonPressed || _PlayerInputCache.HeavyAttackButtonPressed))
            {
                StopUnarmedExtraDamageEffects();
                if (_PlayerInput.IsHorizontalMoving())
                {
                    if ((_PlayerInput.HorizontalMovement > 0f && GetFacingRight() == false) ||
                        (_PlayerInput.HorizontalMovement < 0f && GetFacingRight()))
                    {
                        Flip();
                    }
                }

                // A heavy press during a light combo searches 0.8 ahead with the first flag set.
                // If an enemy is found and it is not unstoppable, the player grabs it; otherwise a
                // heavy attack starts.
                SetEnemyWillBeDamaged(true, 0.8f, 0f, false, 0f, 0f, false);
                if (EnemyWillBeDamaged != null && EnemyWillBeDamaged.IsUnstoppable() == false)
                {
                    if (GetTrait(eTrait.irritable_bowel_syndrome) && Random.value < Constants.eTrait_irritable_bowel_syndrome_randomvalue)
                    {
                        DoPooSmall();
                    }

                    SetAnimState(eAnimState.grab_enemy);
                }
                else
                {
                    SetAnimState(eAnimState.attack_heavy);
                }
            }
            else if ((AttackPhase_AttackEnabled || AttackPhase_MoveEnabled) && CheckPlayerInputJump())
            {
                StopUnarmedExtraDamageEffects();
            }
            else if (AttackPhase_MoveEnabled && CheckPlayerInputMove())
            {
                StopUnarmedExtraDamageEffects();
            }

            // Reached on every frame with an open window and input present, even when nothing
            // matched, so a buffered press is used at most on the first such frame.
            _PlayerInputCache.Clear();
        }
    }
    /// <summary>
    /// Only leaving for move, roll, jump_up or block stops the unarmed extra-damage effects at
    /// exit. Other next states leave them to the paths that started them.
    /// </summary>
    protected override void Exit_attack_light_OnAnimStateExit()
    {
        switch (_AnimStateNew)
        {
            case eAnimState.move:
            case eAnimState.roll:
            case eAnimState.jump_up:
            case eAnimState.block:
                StopUnarmedExtraDamageEffects();
                break;
        }
    }
    #endregion
    #region AttackHeavy
    /// <summary>
    /// Same setup as the light attack, but the target uses the heavy C1 range plus 0.3, with
    /// tolerances of half that C1 range on each side. The unarmed sound plays for every character.
    /// </summary>
    protected override void Enter_attack_heavy_OnAnimStateEnter()
    {
        _PlayerInputCache.Clear();

        SetEnemyWillBeDamaged(false, _HeavyAttackDamageRangeC1 + 0.3f, 0f, true,
            0.5f * _HeavyAttackDamageRangeC1, 0.5f * _HeavyAttackDamageRangeC1, false);

        PlaySfxUnarmed(false, false, false);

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
    /// Mirrors the light-attack update with the roles swapped: a light press branches into
    /// yx_attack, while a heavy press or a pending auto-combo advances the heavy combo.
    /// </summary>
    protected override void Update_attack_heavy()
    {
        OnAttackEndDisabledBecauseOfCombo = false;

        if (_PlayerInput != null && AttackPhase_AttackEnabled == false)
        {
            if (_PlayerInput.LightAttackButtonPressed && _PlayerInputCache.LightAttackButtonPressed == false)
            {
                _PlayerInputCache.LightAttackButtonPressed = _PlayerInput.LightAttackButtonPressed;
            }
            else if (_PlayerInput.HeavyAttackButtonPressed && _PlayerInputCache.HeavyAttackButtonPressed == false)
            {
                _PlayerInputCache.HeavyAttackButtonPressed = _PlayerInput.HeavyAttackButtonPressed;
            }
            else if (_PlayerInput.JumpButtonPressed && _PlayerInputCache.JumpButtonPressed == false)
            {
                _PlayerInputCache.JumpButtonPressed = _PlayerInput.JumpButtonPressed;
            }
            else if (_PlayerInput.BlockAndRollPressedAndHold && _PlayerInputCache.BlockAndRollPressedAndHold == false)
            {
                _PlayerInputCache.BlockAndRollPressedAndHold = _PlayerInput.BlockAndRollPressedAndHold;
            }
        }

        if (AutoComboAttack > 0 || AutoComboAttack_eTrait_involuntary_muscles > 0)
        {
            CheckPlayerInputBlockAndRollEnabled = false;
        }
        else
        {
            CheckPlayerInputBlockAndRollEnabled = true;
        }

        if (CheckPlayerInputBlockAndRoll())
        {
            StopUnarmedExtraDamageEffects();
            _PlayerInputCache.Clear();
            return;
        }

        if (AttackPhase_MoveEnabled == false && AttackPhase_AttackEnabled == false)
        {
            return;
        }

        if (_PlayerInput != null)
        {
            // Execute still needs a light press, just as in the light-attack state.
            if (AttackPhase_AttackEnabled && ExecutableEntityNearby &&
                (_PlayerInput.LightAttackButtonPressed || _PlayerInputCache.LightAttackButtonPressed))
            {
                StopUnarmedExtraDamageEffects();
                SetAnimState(eAnimState.execute);
            }
            else if (AttackPhase_AttackEnabled &&
                (_PlayerInput.LightAttackButtonPressed || _PlayerInputCache.LightAttackButtonPressed))
            {
                StopUnarmedExtraDamageEffects();
                if (_PlayerInput.IsHorizontalMoving())
                {
                    if ((_PlayerInput.HorizontalMovement > 0f && GetFacingRight() == false) ||
                        (_PlayerInput.HorizontalMovement < 0f && GetFacingRight()))
                    {
                        Flip();
                    }
                }

                // The bowel trait may trigger before switching to yx_attack, with the same chance
                // used at the other combo points.
                if (GetTrait(eTrait.irritable_bowel_syndrome) && Random.value < Constants.eTrait_irritable_bowel_syndrome_randomvalue)
                {
                    DoPooSmall();
                }
                SetAnimState(eAnimState.yx_attack);
            }
            else if (AttackPhase_AttackEnabled &&
                (_PlayerInput.HeavyAttackButtonPressed || _PlayerInputCache.HeavyAttackButtonPressed ||
                AutoComboAttack > 0 ||
                GetTrait(eTrait.involuntary_muscles) && AutoComboAttack_eTrait_involuntary_muscles > 0))
            {
                StopUnarmedExtraDamageEffects();
                AttackPhase_AttackEnabled = false;
                AttackPhase_MoveEnabled = false;
                if (_PlayerInput.IsHorizontalMoving())
                {
                    if ((_PlayerInput.HorizontalMovement > 0f && GetFacingRight() == false) ||
                        (_PlayerInput.HorizontalMovement < 0f && GetFacingRight()))
                    {
                        Flip();
                    }
                }
                AttackStartTime = Time.time;
                AttackStartPosX = transform.position.x + (GetFacingRight() ? -1f : 1f);
                if (AutoComboAttack > 0)
                {
                    AutoComboAttack--;
                }

                if (AutoComboAttack_eTrait_involuntary_muscles > 0)
                {
                    AutoComboAttack_eTrait_involuntary_muscles--;
                }

                OnAttackEndDisabledBecauseOfCombo = true;

                // Only heavy phase 2 has a follow-up clip and target here. Other phase values
                // still reach the sound call below with the animation unchanged.
                switch (AttackComboPhaseHeavy)
                {
                    case 2:
                        AnimatorPlay(_Hash_h_attack_c2, 0, 0f);
                        SetEnemyWillBeDamaged(false, _HeavyAttackDamageRangeC2 + 0.3f, 0f, false, 0f, 0f, false);

                        if (GetTrait(eTrait.irritable_bowel_syndrome) &&
                            Random.value < Constants.eTrait_irritable_bowel_syndrome_randomvalue)
                        {
                            DoPooSmall();
                        }
                        break;
                }

                // The first argument is true only for heavy phase 2.
                PlaySfxUnarmed(AttackComboPhaseHeavy == 2, false, false);
            }
            else if ((AttackPhase_AttackEnabled || AttackPhase_MoveEnabled) && CheckPlayerInputJump())
            {
                StopUnarmedExtraDamageEffects();
            }
            else if (AttackPhase_MoveEnabled && CheckPlayerInputMove())
            {
                StopUnarmedExtraDamageEffects();
            }

            _PlayerInputCache.Clear();
        }
    }
    protected override void Exit_attack_heavy_OnAnimStateExit()
    {
        switch (_AnimStateNew)
        {
            case eAnimState.move:
            case eAnimState.roll:
            case eAnimState.jump_up:
            case eAnimState.block:
                StopUnarmedExtraDamageEffects();
                break;
        }
    }
    #endregion
    #region AttackRun
    /// <summary>
    /// A jump press cancels the run attack before the base update runs.
    /// </summary>
    protected override void Update_attack_run()
    {
        if (CheckPlayerInputJump())
        {
            return;
        }

        base.Update_attack_run();
    }
    #endregion
    #region Under Attack Special
    /// <summary>
    /// Runs its setup only when OnAnimStateEnter reports true. It drops any held weapon, plays
    /// knock_1 to knock_3, and then stages the grapple by the attacker's category. s1 starts the
    /// button-mash loop at once, placing the enemy at a fixed offset and adjusting limb depth. s2
    /// first plays a lead-in phase, with the enemy moved relative to the player.
    /// </summary>
    protected override void Enter_under_attack_special()
    {
        if (OnAnimStateEnter())
        {
            if (WeaponItemInHandEntity)
            {
                DropWeaponItem();
            }

            SoundManager._Instance.PlaySfx(gameObject,
                SoundManager.eSfxCategory.character, "knock_" + Random.Range(1, 4), true, true, false);

            switch (SpecialAttackerEnemy._SpecialAttackCategory)
            {
                case EnemyEntity.eSpecialAttackCategory.s1:
                    // Random.Range(0, 4) gives 0 to 3, so SpecialAttackButtonUIs must hold at
                    // least four entries.
                    SpecialAttackButtonIdx = Random.Range(0, 4);
                    SpecialAttackButtonUIs[SpecialAttackButtonIdx].SetVisible(true);
                    SpecialAttackButtonBar.SetVisible(true);
                    SpecialAttackButtonBar.Reset();

                    AnimatorPlay(_Hash_s_hit_s1_ph_loop, 0, 0f);
                    SetSortingOrder(transform.position.z);

                    SpecialAttackerEnemy.AnimatorPlay(_Hash_s_attack_ph_loop, 0, 0f);
                    Vector3 PosTemp = new Vector3(transform.position.x + SpecialAttackEnemyDeltaX_S1 * (GetFacingRight() ? 1 : -1),
                        transform.position.y, transform.position.z);

                    // The enemy is only moved when the path to the new spot is not blocked or too
                    // high. Otherwise it stays where it was.
                    if (IsBlockOrHigh(SpecialAttackerEnemy.transform.position, PosTemp,
                        SpecialAttackerEnemy.GroundUnit) == false)
                    {
                        SpecialAttackerEnemy.transform.position = PosTemp;
                        SpecialAttackerEnemy.SetSortingOrder(PosTemp.z);
                    }

                    // Shifts the local Z of these limb nodes by 0.15, with the sign taken from
                    // each entity's own facing. The enemy's left leg and the player's left arm are
                    // moved.
                    SpecialAttackerEnemy.ModifyNodeLocalPosZ("left_leg_stand",
                        0.15f * (SpecialAttackerEnemy.GetFacingRight() ? 1 : -1));
                    SpecialAttackerEnemy.ModifyNodeLocalPosZ("left_shin_stand",
                        0.15f * (SpecialAttackerEnemy.GetFacingRight() ? 1 : -1));
                    SpecialAttackerEnemy.ModifyNodeLocalPosZ("left_foot_stand",
                        0.15f * (SpecialAttackerEnemy.GetFacingRight() ? 1 : -1));
                    ModifyNodeLocalPosZ("left_hand_stand", 0.15f * (GetFacingRight() ? 1 : -1));
                    ModifyNodeLocalPosZ("left_forearm_stand", 0.15f * (GetFacingRight() ? 1 : -1));
                    ModifyNodeLocalPosZ("left_arm_stand", 0.15f * (GetFacingRight() ? 1 : -1));

                    break;
                case EnemyEntity.eSpecialAttackCategory.s2:
                    AnimatorPlay(_Hash_s_hit_s2_ph2, 0, 0f);

                    SpecialAttackerEnemy.AnimatorPlay(_Hash_s_attack_ph2, 0, 0f);
                    Vector3 RelativePosition2 = new Vector3(SpecialAttackEnemyDeltaX_S2 * (GetFacingRight() ? 1 : -1), 0f, -0.02f);
                    // Moves the enemy relative to the player at X offset DeltaX_S2 in the facing
                    // direction and Z -0.02, passing 1 - 0.3333333 (about 0.667) as the match
                    // parameter.
                    SpecialAttackerEnemy.MatchTargetEntity(this, RelativePosition2, 1f - 0.3333333f, true, GroundUnit, true);
                    break;
            }
        }
    }
    /// <summary>
    /// While an attacker is linked, this drives the mash loop by category: s1 keeps the enemy
    /// pinned at its offset, and s2 waits for its lead-in clip to finish before showing the prompt
    /// and starting the loop. In both, correct presses fill the bar, and a full bar plays the last
    /// phase. Once the attacker link is gone, the last-phase clip finishing returns the player to
    /// idle.
    /// </summary>
    protected override void Update_under_attack_special()
    {
        if (IsCurrentAnimatorNameHashValid() == false)
        {
            return;
        }

        if (SpecialAttackerEnemy)
        {
            switch (SpecialAttackerEnemy._SpecialAttackCategory)
            {
                case EnemyEntity.eSpecialAttackCategory.s1:
                    // The enemy is re-placed every frame of the loop, again only when the target
                    // spot is not blocked or too high.
                    if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_s_hit_s1_ph_loop)
                    {
                        Vector3 PosTemp = new Vector3(transform.position.x + SpecialAttackEnemyDeltaX_S1 * (GetFacingRight() ? 1 : -1),
                            transform.position.y, transform.position.z);
                        if (IsBlockOrHigh(SpecialAttackerEnemy.transform.position, PosTemp,
                            SpecialAttackerEnemy.GroundUnit) == false)
                        {
                            SpecialAttackerEnemy.transform.position = PosTemp;
                        }

                        if (CheckSpecialAttackPlayerInput())
                        {
                            // Each accepted press adds a random 10 to 20 through AddPercentSlowly.
                            SpecialAttackButtonBar.AddPercentSlowly(Random.Range(10f, 20f));
                        }

                        if (SpecialAttackButtonBar.IsFilledUp())
                        {
                            AnimatorPlay(_Hash_s_hit_s1_ph_last, 0, 0f);
                        }
                    }
                    break;
                case EnemyEntity.eSpecialAttackCategory.s2:
                    if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_s_hit_s2_ph2)
                    {
                        // The lead-in clip must play through once (normalizedTime at least 1)
                        // before the prompt, bar and loop start.
                        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
                        {
                            SpecialAttackButtonIdx = Random.Range(0, 4);
                            SpecialAttackButtonUIs[SpecialAttackButtonIdx].SetVisible(true);
                            SpecialAttackButtonBar.SetVisible(true);
                            SpecialAttackButtonBar.Reset();

                            AnimatorPlay(_Hash_s_hit_s2_ph_loop, 0, 0f);
                            SetSortingOrder(transform.position.z);

                            SpecialAttackerEnemy.AnimatorPlay(_Hash_s_attack_ph_loop, 0, 0f);
                            // Unlike s1, this target uses the ground Y and sits 0.02 behind the
                            // player in Z, and it is reached through MatchTarget with 0.3 instead
                            // of being set directly.
                            Vector3 PosTemp = new Vector3(transform.position.x + SpecialAttackEnemyDeltaX_S2 * (GetFacingRight() ? 1 : -1),
                                GroundPos.y, transform.position.z - 0.02f);
                            SpecialAttackerEnemy.MatchTarget(PosTemp,
                                0.3f, true, GroundUnit, true);
                        }
                    }
                    else if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_s_hit_s2_ph_loop)
                    {
                        if (CheckSpecialAttackPlayerInput())
                        {
                            SpecialAttackButtonBar.AddPercentSlowly(Random.Range(10f, 20f));
                        }

                        if (SpecialAttackButtonBar.IsFilledUp())
                        {
                            AnimatorPlay(_Hash_s_hit_s2_ph_last, 0, 0f);
                        }
                    }
                    break;
            }
        }
        else
        {
            // Only the two last-phase clips lead back to idle, once they have finished.
            if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_s_hit_s1_ph_last ||
                _Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_s_hit_s2_ph_last)
            {
                if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
                {
                    SetAnimState(eAnimState.idle);
                }
            }
        }
    }
    /// <summary>
    /// The attacker link survives a re-entry into this state or a repeat, and is cleared for any
    /// other next state.
    /// </summary>
    protected override void Exit_under_attack_special()
    {
        if (OnAnimStateExit())
        {
            if (_AnimStateNew != eAnimState.under_attack_special && _AnimStateNew != eAnimState.repeat)
            {
                SpecialAttackerEnemy = null;
            }
        }
    }
    /// <summary>
    /// Applies one tick of grapple damage from the linked attacker. It is skipped while the
    /// animator hash is invalid or the animation state is changing or has changed since the last
    /// LateUpdate, so a stale call after leaving the state does nothing. A kill ends the grapple
    /// through FinalizeUnderAttackSpecial.
    /// </summary>
    void OnUnderAttackSpecialDamage()
    {
        if (IsCurrentAnimatorNameHashValid() == false)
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

        // The integer range excludes 3, so the sound is damage_special_1 or damage_special_2.
        SoundManager._Instance.PlaySfx(gameObject,
                SoundManager.eSfxCategory.character, "damage_special_" + Random.Range(1, 3), true, true, false);

        _DoDamageParameters.Clear();
        _DoDamageParameters.entityWhoAttack = SpecialAttackerEnemy;
        // Integer Random.Range excludes the maximum, so each tick deals 2, 3 or 4 damage with no
        // damage animation.
        _DoDamageParameters.damage1.Damage = Random.Range(2, 5);
        _DoDamageParameters.damageAnimType = eDamageAnimType.no_damageanim;
        _DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
        SetDamageable(true); //  because enemy already attacked, this entity didn't attack earlier
        DoDamageBase(_DoDamageParameters, false);
        SetDamageable(false);

        // With the vengeance statistic, each grapple damage tick also triggers its effect.
        if (GetExtraStatistic(eExtraStatistic.vengeance))
        {
            DoExtraStatistic(eExtraStatistic.vengeance);
        }

        // Checked after the damage so that reaching zero or below ends the grapple on the same
        // tick.
        if (_CurrentHP <= 0f)
        {
            FinalizeUnderAttackSpecial();
        }
    }
    #endregion
}
