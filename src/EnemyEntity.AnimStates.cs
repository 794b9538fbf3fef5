/*
 * Runs an enemy's per-frame animation-state logic: idle and move updates, blocking, special grabs,
 * attack sound cues, weapon combo chaining, jump steering, stand-up and stun, and spell casting.
 * Update_idle and Update_move share the same priority chain, in which reactive states (frozen in
 * idle only, then jump_down, enraged, cough, block, dance) pre-empt the AI. After that chain,
 * control passes to per-AI-state helpers chosen by _AIState. Stand-up, stun and execution are
 * linked through the ReadyForExecutable and Executable flags. Update_move clears
 * ReadyForExecutable, Enter_standup_OnAnimStateEnter consumes it to make the enemy executable, and
 * a timed LeaveStunned call undoes that unless an execution has started.
 */
using UnityEngine;

public partial class EnemyEntity : CharacterEntity
{
    /// <summary>
    /// Chooses the next state while the enemy stands still. Each check that succeeds calls
    /// SetAnimState and returns, so earlier checks win over later ones. AI dispatch runs only when
    /// no reactive state applied and GameManager._Instance.ExecutionTest is off.
    /// </summary>
    protected override void Update_idle()
    {
        // An ice DOT freezes the enemy ahead of every other check, unless an invulnerability buff
        // is active.
        if (HasDOT(eDamageType.ice) && !HasBuff(eBuffType.invulnerability))
        {
            SetAnimState(eAnimState.frozen);
            return;
        }

        // Human-like categories (army_human, infected_human, ally) try jump_down, enraged, cough
        // and block in that order. Jump_down is skipped once an execution has started.
        if (_EnemyCategory == eEnemyCategory.army_human ||
            _EnemyCategory == eEnemyCategory.infected_human ||
            _EnemyCategory == eEnemyCategory.ally)
        {
            if (!ExecutionStarted && Update_NeedAnimJumpDown())
            {
                SetAnimState(eAnimState.jump_down);
                return;
            }

            if (Update_NeedEnraged())
            {
                SetAnimState(eAnimState.enraged);
                return;
            }

            if (Update_NeedCough())
            {
                SetAnimState(eAnimState.cough);
                return;
            }

            if (Update_NeedBlock())
            {
                SetAnimState(eAnimState.block);
                return;
            }
        }
        else if (_EnemyCategory == eEnemyCategory.elite)
        {
            if (Update_NeedAnimJumpDown())
            {
                bool hasAnimApplied = false;
                if (WeaponItemInHandEntity)
                {
                    hasAnimApplied = _Animator.HasState(0, WeaponItemInHandEntity.Get_CharacterAnim_Hash_jump_down());
                }
                else
                {
                    hasAnimApplied = _Animator.HasState(0, CharacterEntity._Hash_jump_down);
                }

                if (hasAnimApplied)
                {
                    SetAnimState(eAnimState.jump_down);
                    return;
                }
            }
        }

        if (Update_NeedDance())
        {
            SetAnimState(eAnimState.dance);
            return;
        }

        if (GameManager._Instance.ExecutionTest)
            return;

        // Any _AIState without a case here does nothing this frame.
        switch (_AIState)
        {
            case eAIState.idle: Update_idle_AI_idle(); break;
            case eAIState.move_to_attack_distance: Update_idle_AI_move_to_attack_distance(); break;
            case eAIState.move_to_run_attack_distance: Update_idle_AI_move_to_run_attack_distance(); break;
            case eAIState.move_to_keep_distance: Update_idle_AI_move_to_keep_distance(); break;
            case eAIState.move_to_weapon: Update_idle_AI_move_to_weapon(); break;
            case eAIState.move_to_pos: Update_idle_AI_move_to_pos(); break;

            case eAIState.attack: Update_idle_AI_attack(); break;
            case eAIState.run_attack: Update_idle_AI_run_attack(); break;
            case eAIState.keep_distance: Update_idle_AI_keep_distance(); break;
            case eAIState.guard_position: Update_idle_AI_guard_position(); break;
            case eAIState.maul: Update_idle_AI_maul(); break;
            case eAIState.create_spell: Update_idle_AI_create_spell(); break;
            case eAIState.hang_attack: Update_idle_AI_hang_attack(); break;
            case eAIState.drone_control: Update_idle_AI_drone_control(); break;
            case eAIState.deploy_weapon: Update_idle_AI_deploy_weapon(); break;
            case eAIState.comeback_attack: Update_idle_AI_comeback_attack(); break;
            case eAIState.throw_unique_item: Update_idle_AI_throw_unique_item(); break;
            case eAIState.teleport: Update_idle_AI_teleport(); break;
            case eAIState.jump: Update_idle_AI_jump(); break;
            case eAIState.jump_attack: Update_idle_AI_jump_attack(); break;
        }
    }

    /// <summary>
    /// Returns true when an opposing player is mid-attack and this enemy stands in that player's
    /// light-attack reach in front of them. As a side effect it flips the enemy to face that player
    /// before returning. Checks run from cheapest to most specific, and the first player in
    /// MapData._Players that qualifies ends the search.
    /// </summary>
    protected bool Update_NeedBlock()
    {
        if (!GameManager._Instance.IsEnemyBlockEnabled())
            return false;

        if (IsUnstoppable())
            return false;

        if (IsMidAir())
            return false;

        // Blocking needs a block state on animator layer 0. The held weapon supplies its own hash;
        // without a weapon the default _Hash_block is used.
        if (WeaponItemInHandEntity)
        {
            if (!_Animator.HasState(0, WeaponItemInHandEntity.Get_CharacterAnim_Hash_block()))
                return false;
        }
        else
        {
            if (!_Animator.HasState(0, CharacterEntity._Hash_block))
                return false;
        }

        if (IsAnimStateChanging())
            return false;

        foreach (PlayerEntity player in MapData._Players)
        {
            // An AttackStartTime of exactly 0 is treated as "not attacking", so that player is
            // skipped.
            if (player.AttackStartTime == 0f)
                continue;

            if (AreWeInSameTeam(player))
                continue;

            Vector3 pos = transform.position;
            if (Mathf.Abs(player.transform.position.z - pos.z) < Constants._PlayerInteractionDistanceZ)
            {
                if (Mathf.Abs(player.transform.position.y - pos.y) < 1.5f)
                {
                    // A player facing left reaches only enemies to their left. For example, a
                    // player at x=5 facing left with _LightAttackDamageRangeC1 = 1.5 and an enemy
                    // at x=4 gives dx = 1, which is in range. The enemy then turns to face right,
                    // toward the player.
                    if (!player.GetFacingRight())
                    {
                        float dx = player.transform.position.x - pos.x;
                        if (0 < dx && dx < player._LightAttackDamageRangeC1)
                        {
                            if (!GetFacingRight())
                                Flip();
                            return true;
                        }
                    }
                    else
                    {
                        // Mirror case for a player facing right: the enemy must be within range to
                        // the player's right, and it turns to face left.
                        float dx = pos.x - player.transform.position.x;
                        if (0 < dx && dx < player._LightAttackDamageRangeC1)
                        {
                            if (GetFacingRight())
                                Flip();
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }


    /// <summary>
    /// Per-frame update while moving. It uses the same reactive priority chain as Update_idle,
    /// without the frozen and ExecutionTest checks. It then asks the AI helper for a direction and
    /// hands that direction to one of the two common movers.
    /// </summary>
    protected override void Update_move()
    {
        // Cleared on every move frame, so the executable set-up in Enter_standup_OnAnimStateEnter
        // only happens if nothing moved the enemy after the flag was raised.
        ReadyForExecutable = false;

        if (_EnemyCategory == eEnemyCategory.army_human ||
            _EnemyCategory == eEnemyCategory.infected_human ||
            _EnemyCategory == eEnemyCategory.ally)
        {
            if (!ExecutionStarted && Update_NeedAnimJumpDown())
            {
                SetAnimState(eAnimState.jump_down);
                return;
            }

            if (Update_NeedEnraged())
            {
                SetAnimState(eAnimState.enraged);
                return;
            }

            if (Update_NeedCough())
            {
                SetAnimState(eAnimState.cough);
                return;
            }

            if (Update_NeedBlock())
            {
                SetAnimState(eAnimState.block);
                return;
            }
        }
        else if (_EnemyCategory == eEnemyCategory.elite)
        {
            if (Update_NeedAnimJumpDown())
            {
                bool hasAnimApplied = false;
                if (WeaponItemInHandEntity)
                {
                    hasAnimApplied = _Animator.HasState(0, WeaponItemInHandEntity.Get_CharacterAnim_Hash_jump_down());
                }
                else
                {
                    hasAnimApplied = _Animator.HasState(0, CharacterEntity._Hash_jump_down);
                }

                if (hasAnimApplied)
                {
                    SetAnimState(eAnimState.jump_down);
                    return;
                }
            }
        }

        if (Update_NeedDance())
        {
            SetAnimState(eAnimState.dance);
            return;
        }


        // Zero by default. States that do not steer, and any frame with a move-transition
        // animation in progress, still reach the common mover with no movement.
        float dx = 0f;
        float dz = 0f;

        if (!MoveTransitionAnimationInProgress)
        {
            switch (_AIState)
            {
                case eAIState.idle: break;

                case eAIState.move_to_attack_distance:
                    // Each Update_move_AI_ helper returns true when it has handled the frame
                    // itself. In that case nothing more runs here; otherwise it fills dx and dz
                    // through its out parameters.
                    if (Update_move_AI_move_to_attack_distance(out dx, out dz))
                        return;
                    break;

                case eAIState.move_to_run_attack_distance:
                    if (Update_move_AI_move_to_run_attack_distance(out dx, out dz))
                        return;
                    break;

                case eAIState.move_to_keep_distance:
                    if (Update_move_AI_move_to_keep_distance(out dx, out dz))
                        return;
                    break;

                case eAIState.move_to_weapon:
                    if (Update_move_AI_move_to_weapon(out dx, out dz))
                        return;
                    break;

                case eAIState.move_to_pos:
                    if (Update_move_AI_move_to_pos(out dx, out dz))
                        return;
                    break;

                case eAIState.attack: break;
                case eAIState.run_attack:
                    if (Update_move_AI_run_attack(out dx, out dz))
                        return;
                    break;
                case eAIState.keep_distance: break;
                case eAIState.guard_position:
                    if (Update_move_AI_guard_position(out dx, out dz))
                        return;
                    break;

                case eAIState.maul: break;
                case eAIState.create_spell: break;
                case eAIState.hang_attack: break;
                case eAIState.drone_control: break;
                case eAIState.deploy_weapon: break;
                case eAIState.comeback_attack: break;
                case eAIState.throw_unique_item: break;
                case eAIState.teleport: break;
                case eAIState.jump: break;
                case eAIState.jump_attack: break;
            }
        }

        // MoveTransitionAnimationsAllowed picks which common mover applies dx and dz.
        if (MoveTransitionAnimationsAllowed)
            Update_move_common_MoveTransitionAnimationsAllowed(dx, dz);
        else
            Update_move_common(dx, dz);
    }


    /// <summary>
    /// Tries to grab the first eligible opposing player for a special attack. It links the two
    /// entities and locks the player into under_attack_special.
    /// </summary>
    void OnAttackSpecial()
    {
        // Unstoppable is cleared before the guard checks, so it is dropped even when the method
        // returns early.
        SetUnstoppable(false);

        if (!IsCurrentAnimatorNameHashValid())
            return;

        if (IsAnimStateChanging())
            return;

        if (IsAnimStateChangedSinceLateUpdate())
            return;

        // Players that cannot be grabbed right now are skipped: teammates, players this enemy
        // cannot damage, and players that are changing state, mid-air, bear-trapped, frozen by ice
        // or unstoppable.
        foreach (PlayerEntity player in MapData._Players)
        {
            if (AreWeInSameTeam(player))
                continue;

            if (!player.IsDamageable(this))
                continue;

            if (player.IsAnimStateChanging())
                continue;

            if (player.IsMidAir())
                continue;

            if (player.HasBuff(eBuffType.bear_trapped))
                continue;

            if (player.HasDOT(eDamageType.ice))
                continue;

            if (player.IsUnstoppable())
                continue;

            bool damageable = false;
            Vector3 pos = transform.position;
            if (Mathf.Abs(player.transform.position.z - pos.z) < Constants._EntityInteractionDistanceZ)
            {
                if (Mathf.Abs(player.transform.position.y - pos.y) < 1f)
                {
                    // The window runs from 0.5 behind the enemy to _SpecialAttackDamageRange in
                    // front of it. For example, an enemy at x=0 facing right with a range of 2
                    // catches a player at x=1.2 (dx = 1.2) or at x=-0.3 (dx = -0.3), but not one
                    // at x=-0.6. A caught player is turned to face the enemy.
                    if (GetFacingRight())
                    {
                        float dx = player.transform.position.x - pos.x;
                        if (-0.5f < dx && dx < _SpecialAttackDamageRange)
                        {
                            damageable = true;

                            if (player.GetFacingRight())
                            {
                                player.Flip();
                            }
                        }

                    }
                    else
                    {
                        float dx = pos.x - player.transform.position.x;
                        if (-0.5f < dx && dx < _SpecialAttackDamageRange)
                        {
                            damageable = true;

                            if (!player.GetFacingRight())
                            {
                                player.Flip();
                            }
                        }
                    }
                }
            }

            if (damageable)
            {
                // Both sides store the pairing, so each entity can find its partner while the grab
                // lasts.
                player.SpecialAttackerEnemy = this;
                SpecialAttackedPlayer = player;

                // The player is made non-damageable, forced into under_attack_special, and has
                // further state changes disabled, so nothing else can interrupt the grab.
                player.SetDamageable(false);
                player.SetAnimState(eAnimState.under_attack_special);
                player.EnableAnimStateChange = false;

                // The attacker's own DOTs and buffs end and its HP bar is hidden once the grab
                // starts.
                StopAllDOTs();
                StopAllBuffs();

                HPBar.HideHPBar();

                // Only one player is grabbed per call.
                return;
            }
        }
    }


    ////////////////////////////////////////////////////// ATTACK

    protected override void Enter_attack_light_OnAnimStateEnter()
    {
        // Sets up the hit check with the light attack's max and min distances and
        // Constants.DistanceXMatch for both x values. It then plays a voice cue chosen by enemy
        // type.
        SetEnemyWillBeDamaged(false, _LightAttackMaxDistance, _LightAttackMinDistance, true, Constants.DistanceXMatch, Constants.DistanceXMatch, false);

        switch (_EnemyType)
        {
            // army_commando and reinforcement share one cue. infected_gorilla has no light-attack
            // voice, and types not listed are silent.
            case GameManager.eEnemyType.army_commando:
            case GameManager.eEnemyType.reinforcement:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "army_commando_attack");
                break;
            case GameManager.eEnemyType.army_flametrooper:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "army_flametrooper_attack");
                break;
            case GameManager.eEnemyType.army_hazmat:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "army_hazmat_attack");
                break;
            case GameManager.eEnemyType.army_officer:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "army_officer_attack");
                break;
            case GameManager.eEnemyType.army_soldier:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "army_soldier_attack");
                break;
            case GameManager.eEnemyType.army_soldier_rpg:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "army_soldier_rpg_attack");
                break;
            case GameManager.eEnemyType.army_woman:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "army_woman_attack");
                break;
            case GameManager.eEnemyType.infected_bulldog:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_bulldog_attack");
                break;
            case GameManager.eEnemyType.infected_businessman:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_businessman_attack");
                break;
            case GameManager.eEnemyType.infected_dustman:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_dustman_attack");
                break;
            case GameManager.eEnemyType.infected_farmer:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_farmer_attack");
                break;
            case GameManager.eEnemyType.infected_gorilla:
                break;
            case GameManager.eEnemyType.infected_holidaymaker:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_holidaymaker_attack");
                break;
            case GameManager.eEnemyType.infected_rocker:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_rocker_attack");
                break;
            case GameManager.eEnemyType.infected_security:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_security_attack");
                break;
            case GameManager.eEnemyType.infected_tiger:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_tiger_attack");
                break;
            case GameManager.eEnemyType.infected_warthog:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_warthog_attack");
                break;
            case GameManager.eEnemyType.infected_woman:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_woman_attack");
                break;
        }

    }

    protected override void Exit_attack_light_OnAnimStateExit()
    {
        // The vomit effect is stopped only when the enemy's light attack is the vomit kind.
        if (_LightAttackCategory == eLightAttackCategory.vomit)
        {
            StopEffect("vomit");
        }
    }


    protected override void Enter_attack_heavy_OnAnimStateEnter()
    {
        // Both x values passed here are half the heavy damage range. For example, a
        // _HeavyAttackDamageRange of 3 gives 1.5 and 1.5.
        SetEnemyWillBeDamaged(false, _HeavyAttackMaxDistance, _HeavyAttackMinDistance, true, 0.5f * _HeavyAttackDamageRange, 0.5f * _HeavyAttackDamageRange, false);

        switch (_EnemyType)
        {
            case GameManager.eEnemyType.army_commando:
            case GameManager.eEnemyType.reinforcement:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "army_commando_h_attack");
                break;
            case GameManager.eEnemyType.army_flametrooper:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "army_flametrooper_h_attack");
                break;
            case GameManager.eEnemyType.army_hazmat:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "army_hazmat_h_attack");
                break;
            case GameManager.eEnemyType.army_officer:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "army_officer_h_attack");
                break;
            case GameManager.eEnemyType.army_soldier:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "army_soldier_h_attack");
                break;
            case GameManager.eEnemyType.army_soldier_rpg:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "army_soldier_rpg_h_attack");
                break;
            case GameManager.eEnemyType.army_woman:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "army_woman_h_attack");
                break;
            case GameManager.eEnemyType.infected_bulldog:
                // Bulldog, tiger and warthog reuse their light-attack cue for the heavy attack,
                // and the gorilla gets its only attack voice here.
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_bulldog_attack");
                break;
            case GameManager.eEnemyType.infected_businessman:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_businessman_h_attack");
                break;
            case GameManager.eEnemyType.infected_dustman:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_dustman_h_attack");
                break;
            case GameManager.eEnemyType.infected_farmer:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_farmer_h_attack");
                break;
            case GameManager.eEnemyType.infected_gorilla:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_gorilla_attack");
                break;
            case GameManager.eEnemyType.infected_holidaymaker:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_holidaymaker_h_attack");
                break;
            case GameManager.eEnemyType.infected_rocker:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_rocker_h_attack");
                break;
            case GameManager.eEnemyType.infected_security:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_security_h_attack");
                break;
            case GameManager.eEnemyType.infected_tiger:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_tiger_attack");
                break;
            case GameManager.eEnemyType.infected_warthog:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_warthog_attack");
                break;
            case GameManager.eEnemyType.infected_woman:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_woman_h_attack");
                break;
        }
    }

    protected override void Exit_attack_heavy_OnAnimStateExit()
    {
        if (_HeavyAttackCategory == eHeavyAttackCategory.vomit)
        {
            StopEffect("vomit_long");
        }
    }


    protected override void Enter_attack_back_OnAnimStateEnter()
    {
        // The max distance is the back-attack range plus 0.3 and the min distance is 0. For
        // example, a range of 1 passes 1.3, 0, 0.5 and 0.5.
        SetEnemyWillBeDamaged(false, _BackAttackDamageRange + 0.3f, 0f, true, 0.5f * _BackAttackDamageRange, 0.5f * _BackAttackDamageRange, false);
    }

    protected override void Enter_attack_special_OnAnimStateEnter()
    {
        // Only four infected types have a special-attack sound. These cues use the character
        // category rather than enemy_voice.
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.infected_bulldog:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "infected_bulldog_attack");
                break;
            case GameManager.eEnemyType.infected_businessman:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "infected_businessman_s_attack");
                break;
            case GameManager.eEnemyType.infected_holidaymaker:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "infected_holidaymaker_s_attack");
                break;
            case GameManager.eEnemyType.infected_tiger:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "infected_tiger_attack");
                break;
        }
    }


    /// <summary>
    /// Adds AI weapon combos on top of the base weapon-attack update. Each time the attack phase
    /// opens, the current entry of AI_ArmedAttackVariations decides whether another weapon swing is
    /// chained.
    /// </summary>
    protected override void Update_weapon_item_attack()
    {
        // Reset every frame before the base update, so it stays true only on frames where this
        // method chains a new swing.
        OnAttackEndDisabledBecauseOfCombo = false;

        base.Update_weapon_item_attack();

        if (!AttackPhase_MoveEnabled && !AttackPhase_AttackEnabled)
            return;

        if (AttackPhase_AttackEnabled)
        {
            // The flag is consumed here, so the combo step runs once per attack phase.
            AttackPhase_AttackEnabled = false;

            bool enableArmedAttack = false;
            if (AI_ArmedAttackVariations[AIArmedAttackIdx] == eAIArmedAttack.weapon)
                enableArmedAttack = true;

            if (AI_ArmedAttackVariations[AIArmedAttackIdx] == eAIArmedAttack.weapon_or_last)
                enableArmedAttack = true;

            // Index 0 never chains. A chain happens only at later entries marked weapon or
            // weapon_or_last.
            if (AIArmedAttackIdx > 0 && enableArmedAttack)
            {
                if (WeaponItemInHandEntity != null)
                {
                    if (AI_TargetOpponent != null)
                    {
                        // dx > 0 means the target is to the left. The enemy flips when it faces
                        // away from the target.
                        float dx = transform.position.x - AI_TargetOpponent.transform.position.x;

                        if ((dx > 0f && GetFacingRight()) || (dx < 0f && !GetFacingRight()))
                        {
                            Flip();
                        }
                    }

                    OnAttackEndDisabledBecauseOfCombo = true;

                    AnimatorPlay(GetAttackAnimHash_weapon_item_attack());
                    WeaponItemInHandEntity.StartWeaponAttackAnim();
                    WeaponItemInHandEntity.CreateSpecObjectOnWeaponAttack(this);
                }

                // The index moves on whether or not a weapon was in hand.
                Increase_AIArmedAttackIdx();

                // When the new entry is weapon_or_last, a 50% roll jumps straight to the last
                // variation and skips the entries in between.
                if (AI_ArmedAttackVariations[AIArmedAttackIdx] == eAIArmedAttack.weapon_or_last)
                {
                    if (UnityEngine.Random.value < 0.5f)
                    {
                        AIArmedAttackIdx = AI_ArmedAttackVariations.Length - 1;
                    }
                }
            }
        }
    }


    protected override void Enter_enraged_OnAnimStateEnter()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.infected_woman:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "enraged_infected_woman");
                break;
            default:
                // Random.Range with int arguments excludes the upper bound, so this picks one of
                // the cues ending in 1 to 5.
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "enraged_infected_male_" + UnityEngine.Random.Range(1, 6));
                break;
        }
    }

    /// <summary>
    /// Steers the enemy through the air toward AI_TargetOpponent while deltaY moves it vertically.
    /// If the straight path is blocked, it searches for a clear detour. A jump attack moves 1.5
    /// times faster than RunSpeed.
    /// </summary>
    protected override bool Update_jump_common(float deltaY)
    {
        float dx = 0f;
        float dz = 0f;

        float speed = RunSpeed;
        if (JumpAttack)
            speed *= 1.5f;

        if (AI_TargetOpponent == null)
        {
            dx = 0f;
            dz = 0f;
        }
        else
        {
            float detaZ = AI_TargetOpponent.transform.position.z - transform.position.z;
            float detaX = AI_TargetOpponent.transform.position.x - transform.position.x;
            Vector3 directionVector = new Vector3(detaX, 0f, detaZ);
            directionVector.Normalize();

            // Depth is corrected whenever the target is more than 0.1 away in z. Horizontal
            // steering starts only beyond 1 unit in x, and only when x is the larger gap.
            if (Mathf.Abs(detaZ) > 0.1f)
                dz = directionVector.z;

            if (Mathf.Abs(detaX) > 1f && Mathf.Abs(detaX) > Mathf.Abs(detaZ))
            {
                // Horizontal speed tapers as the target gets closer, to avoid overshooting. For
                // example, detaX = 2.4 and detaZ = 0.5 normalise to x ≈ 0.979 and z ≈ 0.204. Since
                // 2.4 > 2.2, dx ≈ 0.5 × 0.979 ≈ 0.49, while dz stays ≈ 0.204.
                if (Mathf.Abs(detaX) > 3f)
                    dx = directionVector.x;
                else if (Mathf.Abs(detaX) > 2.5f)
                    dx = (0.75f) * directionVector.x;
                else if (Mathf.Abs(detaX) > 2.2f)
                    dx = (0.5f) * directionVector.x;
                else if (Mathf.Abs(detaX) > 1.8f)
                    dx = (0.2f) * directionVector.x;
                else if (Mathf.Abs(detaX) > 1.5f)
                    dx = (0.1f) * directionVector.x;
                else
                    dx = (0.05f) * directionVector.x;
            }
        }

        if (dx != 0f || dz != 0f || deltaY != 0f)
        {
            _CurrentMovementDirection.Set(dx, 0f, dz);
            _CurrentMovementDirection = _CurrentMovementDirection * speed * Time.smoothDeltaTime;

            _CurrentMovementDirection.y = deltaY;
            _NextPlannedPos = transform.position + _CurrentMovementDirection;

            FoundGoodMovePosition = true;
            // If the step is blocked, the horizontal part is rotated about the y axis at +10, -10,
            // +20, -20 and so on up to ±50 degrees. That is ten tries, and the first clear one is
            // used.
            if (IsBlockOrHigh(transform.position, _NextPlannedPos, GroundUnit))
            {
                FoundGoodMovePosition = false;
                bool angleSign = true;
                Vector3 originalVector = _CurrentMovementDirection;
                for (int i = 10; i <= 50; )
                {
                    _CurrentMovementDirection = Quaternion.Euler(0f, (angleSign ? 1f : -1f) * i, 0f) * originalVector;
                    _CurrentMovementDirection.y = deltaY;

                    _NextPlannedPos = transform.position + _CurrentMovementDirection;
                    if (!IsBlockOrHigh(transform.position, _NextPlannedPos, GroundUnit))
                    {
                        FoundGoodMovePosition = true;
                        break;
                    }

                    angleSign = !angleSign;
                    if (angleSign)
                    {
                        i += 10;
                    }
                }

                // If no detour is clear, the enemy stays in place horizontally and only deltaY is
                // applied.
                if (!FoundGoodMovePosition)
                {
                    _CurrentMovementDirection.Set(dx, 0f, dz);
                    _CurrentMovementDirection = _CurrentMovementDirection * speed * Time.smoothDeltaTime;
                    _NextPlannedPos = transform.position;
                    _NextPlannedPos.y += deltaY;
                }
            }

            // The sorting order is refreshed only when the planned position changes depth.
            if (Mathf.Abs(_NextPlannedPos.z - transform.position.z) > 0f)
                SetSortingOrder(_NextPlannedPos.z);

            transform.position = _NextPlannedPos;

            // The enemy turns toward its horizontal motion. With dx at 0 it keeps its current
            // facing.
            if (dx > 0f && !GetFacingRight() || dx < 0f && GetFacingRight())
            {
                Flip();
            }

            return false;
        }

        return false;
    }


    protected override void Enter_standup_OnAnimStateEnter()
    {
        // If ReadyForExecutable survived until stand-up, the enemy turns executable. LeaveStunned
        // is scheduled by name through Invoke after 8 seconds, so renaming that method would
        // silently stop the timeout.
        if (ReadyForExecutable)
        {
            StopAllBuffs();
            ReadyForExecutable = false;

            SetExecutable(true);

            Invoke("LeaveStunned", 8f);
        }
        else if (!WeaponItemInHand)
        {
            if (AutoGeneratedWeaponTypes.Length > 0)
            {
                if (_EnemyType == GameManager.eEnemyType.army_soldier_rpg)
                {
                    GenerateWeaponItemInHand(GameManager._Instance.GetWeaponPrefab(AutoGeneratedWeaponTypes[UnityEngine.Random.Range(0, AutoGeneratedWeaponTypes.Length)]));
                }
            }
        }
    }

    protected override void Update_standup()
    {
        if (ExecutionStarted)
            return;

        if (!IsCurrentAnimatorNameHashValid())
            return;

        // Once the standup clip has played through (normalizedTime ≥ 1), the enemy goes to stunned
        // if executable and to idle otherwise.
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == CharacterEntity._Hash_standup)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
            {
                if (Executable)
                {
                    SetAnimState(eAnimState.stunned);
                }
                else
                {
                    SetAnimState(eAnimState.idle);
                }
            }
        }
    }


    /// <summary>
    /// Fires from the 8-second timer. If an execution began in the meantime, the executable state
    /// is kept.
    /// </summary>
    void LeaveStunned()
    {
        if (ExecutionStarted)
            return;

        SetExecutable(false);

        SetAnimState(eAnimState.idle);
    }


    void OnCreateSpell()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;

        if (IsAnimStateChanging())
            return;

        if (IsAnimStateChangedSinceLateUpdate())
            return;

        // The selected spell's timer is reset before dispatch. Only the enrage spell has an effect
        // here.
        SpellsSelection[SpellsSelectionIdx].SpellParameters.ResetTime();

        switch (SpellsSelection[SpellsSelectionIdx].SpellParameters.SpellProperty.SpellID)
        {
            case GameManager.eSpellID.enrage:
                OnCreateSpell_enrage();
                break;
        }
    }

    /// <summary>
    /// Gives a 10-second enraged buff, with period 0 and Singleton set, to nearby infected_human
    /// allies that can accept buffs.
    /// </summary>
    void OnCreateSpell_enrage()
    {
        SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "enrage");

        DamageableEntity.BuffProperty buffP = new DamageableEntity.BuffProperty();
        buffP.Clear();
        buffP.BuffType = eBuffType.enraged;
        buffP.BuffFullSec = 10f;
        buffP.BuffPeriodSec = 0f;
        buffP.EntityWhoAddedBuff = this;
        buffP.StartTimeFull = Time.time;
        buffP.StartTimePeriod = Time.time;
        buffP.Singleton = true;

        for (int i = 0; i < MapData.GetDamageableEntities().Count; i++)
        {
            DamageableEntity damageableEntity = MapData.GetDamageableEntities()[i];
            if (damageableEntity is EnemyEntity && (damageableEntity as EnemyEntity)._EnemyCategory == eEnemyCategory.infected_human)
            {
                if (!(damageableEntity as EnemyEntity).IsAddBuffEnabled())
                    continue;

                if (!AreWeInSameTeam(damageableEntity))
                    continue;

                // Allies whose height differs by 2.8 or more are skipped.
                if (Mathf.Abs(damageableEntity.transform.position.y - transform.position.y) >= 2.8f)
                    continue;

                // The x gap is measured to the nearest x of the other entity, not its centre.
                // DiffVector2 is a reused field rather than a local.
                DiffVector2.x = damageableEntity.GetNearestX(transform.position.x) - transform.position.x;
                DiffVector2.y = damageableEntity.transform.position.z - transform.position.z;

                // The squared distance is compared with 25, a radius of 5. For example, dx = 3 and
                // dz = 3.5 give 21.25 and get the buff, while dx = 4 and dz = 3.5 give 28.25 and
                // do not.
                if (DiffVector2.sqrMagnitude < 25f)
                {
                    damageableEntity.StartBuff(buffP);
                }
            }
        }
    }


}
