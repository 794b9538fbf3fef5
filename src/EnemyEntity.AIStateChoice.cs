/*
 * Picks and enters the next AI behaviour for an enemy. ChooseAIState works through a fixed
 * priority list: lost game, off-map guarding, ally departure, then the scripted attack variation
 * at the current armed or unarmed index. If none of those applies, it attacks an opponent in range
 * or makes a weighted random pick among idle, repositioning, approaching to attack and run attack,
 * and hands the choice to SetAIState. The Enter_/Exit_ pairs set animation, facing and the
 * unstoppable flag for the special states, and their idle updates loop straight back into
 * ChooseAIState. In this file the variation index advances only when a variation is acted on, so
 * repeated calls see the same entry until it fires. DoTeleportation, an override, moves the enemy
 * to a free spot near its target.
 */
using UnityEngine;
using System;

public partial class EnemyEntity : CharacterEntity
{
    #region ANIM/AI_METHODS
    /// <summary>
    /// Picks a random player if no target is held, turns to face it, starts the type-specific
    /// attack animation and voice, then grants the one-time combat buffs. The body runs only when
    /// OnAIStateEnter returns true, as in every Enter_ and Exit_ method here.
    /// </summary>
    private void Enter_AI_comeback_attack()
    {
        if(OnAIStateEnter())
        {
            if (AI_TargetOpponent == null)
            {
                AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
            }
            if (AI_TargetOpponent != null)
            {
                float deltaX = transform.position.x - AI_TargetOpponent.transform.position.x;
                // deltaX > 0 means the target lies to the left, so an enemy facing right flips,
                // and deltaX < 0 mirrors this. At deltaX == 0 nothing changes.
                if ((deltaX > 0.0f && GetFacingRight()) ||
                    (deltaX < 0.0f && !GetFacingRight()))
                {
                    Flip();
                }
            }

            // Enemy types not listed keep their current animation, but the buffs below still
            // apply.
            switch (_EnemyType)
            {
                case GameManager.eEnemyType.elite_army_tracked_robot:
                    SetAnimState(eAnimState.comeback_attack_x);
                    break;
                case GameManager.eEnemyType.elite_infected_woodcutter:
                    SetAnimState(eAnimState.attack_charge);

                    SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "elite_infected_woodcutter_attack_charge", true, true);

                    break;
                case GameManager.eEnemyType.elite_infected_bladearm:
                    SetAnimState(eAnimState.attack_spin);

                    SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "elite_infected_bladearm_attack_spin", true, true);


                    break;
            }

            // Runs after the animation switch and is guarded inside by FirstComebackAttack.
            DoCombatAttackBuffs();
        }
    }

    /// <summary>
    /// Enter set no unstoppable flag, so nothing is undone here beyond OnAIStateExit.
    /// </summary>
    private void Exit_AI_comeback_attack()
    {
        if(OnAIStateExit())
        {

        }
    }

    /// <summary>
    /// In this state's idle phase the next behaviour is chosen at once. Every Update_idle_ method
    /// below does the same.
    /// </summary>
    protected void Update_idle_AI_comeback_attack()
    {
        ChooseAIState();
    }


    /// <summary>
    /// Grants invulnerability and an enraged buff on the first call only. Clearing
    /// FirstComebackAttack makes later calls do nothing while that flag stays false.
    /// </summary>
    protected void DoCombatAttackBuffs()
    {
        if (FirstComebackAttack)
        {
            FirstComebackAttack = false;
            DamageableEntity.BuffProperty buff_prop = new DamageableEntity.BuffProperty();

            // The same BuffProperty variable is cleared and refilled for each buff, so every field
            // is set again before the second StartBuff.
            buff_prop.Clear();
            buff_prop.BuffType = DamageableEntity.eBuffType.invulnerability;
            // Min caps the player bonus at one second: no players gives 4 s, one or more players
            // gives 5 s.
            buff_prop.BuffFullSec = 4.0f + Mathf.Min(1, MapData._Players.Count);
            buff_prop.BuffPeriodSec = 0.0f;
            buff_prop.EntityWhoAddedBuff = this;
            buff_prop.StartTimeFull = Time.time;
            buff_prop.StartTimePeriod = Time.time;
            buff_prop.Singleton = true;

            StartBuff(buff_prop);
                        
            buff_prop.Clear();
            buff_prop.BuffType = DamageableEntity.eBuffType.enraged;
            buff_prop.BuffFullSec = 15.0f;
            buff_prop.BuffPeriodSec = 0.0f;
            buff_prop.EntityWhoAddedBuff = this;
            buff_prop.StartTimeFull = Time.time;
            buff_prop.StartTimePeriod = Time.time;
            buff_prop.Singleton = true;
            StartBuff(buff_prop);
        }
    }

    /// <summary>
    /// Targets and faces a player like the comeback attack entry. Only the woodcutter type gets a
    /// voice line, but every type plays the throw animation.
    /// </summary>
    private void Enter_AI_throw_unique_item()
    {
        if(OnAIStateEnter())
        {
            if (AI_TargetOpponent == null)
            {
                AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
            }
            if (AI_TargetOpponent != null)
            {
                float deltaX = transform.position.x - AI_TargetOpponent.transform.position.x;
                if ((deltaX > 0.0f && GetFacingRight()) ||
                    (deltaX < 0.0f && !GetFacingRight()))
                {
                    Flip();
                }
            }

            switch (_EnemyType)
            {
                case GameManager.eEnemyType.elite_infected_woodcutter:
                  SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "elite_infected_woodcutter_attack_throw", true, true);
                  break;
            }


            SetAnimState(eAnimState.throw_unique_item);
            // Stays unstoppable for the whole throw; Exit_AI_throw_unique_item clears the flag.
            SetUnstoppable(true);
        }
    }

    private void Exit_AI_throw_unique_item()
    {
        if(OnAIStateExit())
        {
            SetUnstoppable(false);
        }
    }

    protected void Update_idle_AI_throw_unique_item()
    {
        ChooseAIState();
    }

    /// <summary>
    /// Entering only starts the animation and sets the unstoppable flag; the relocation itself is
    /// done in DoTeleportation.
    /// </summary>
    private void Enter_AI_teleport()
    {
        if(OnAIStateEnter())
        {
            SetAnimState(eAnimState.teleport);
            SetUnstoppable(true);
        }
    }

    private void Exit_AI_teleport()
    {
        if(OnAIStateExit())
        {
            SetUnstoppable(false);
        }
    }

    protected void Update_idle_AI_teleport()
    {
        ChooseAIState();
    }

    /// <summary>
    /// Makes up to five tries, each picking a chest-spawn point within 10 units of the target (or
    /// of itself when there is no target) and nudging it to a free spot. A try is kept once it
    /// lands more than 3 units from the target. With no target the first try is kept, and if all
    /// five fail the distance test the enemy stays where the fifth try put it.
    /// </summary>
    protected override void DoTeleportation()
    {
        if (AI_TargetOpponent == null)
        {
            AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
        }
                
        int jdx;
        for (jdx = 0; jdx < 5; jdx++)
        {
            Vector3 children_spawn_pos = transform.position;
            if (AI_TargetOpponent != null)
            {
                children_spawn_pos = MapData.GetRandomNearChestSpawnPosition(AI_TargetOpponent.transform.position, 10.0f);
            }
            else
            {
                children_spawn_pos = MapData.GetRandomNearChestSpawnPosition(transform.position, 10.0f);
            }

            Vector3 final_pos = children_spawn_pos;

            Vector2 diff;
            // One random heading per try, normalized and scaled to length 2, shared by all 21
            // steps of the inner loop.
            Vector2 dir = UnityEngine.Random.insideUnitCircle;
            dir.Normalize();
            dir *= 2.0f;

            // Searches from far to near. At i = 20 the offset is 2 units along dir plus up to 2
            // units of jitter; at i = 10 it is 1 plus up to 1; at i = 0 it is zero, so the last
            // step is the spawn point itself.
            for (int i = 20; i >= 0; --i)
            {
                diff = 0.05f * i * dir + UnityEngine.Random.insideUnitCircle * 0.1f * i;

                final_pos.x = children_spawn_pos.x + diff.x;
                final_pos.z = children_spawn_pos.z + diff.y;

                final_pos.y = children_spawn_pos.y;
                // The y first copies the spawn point's height and is then replaced by GetGroundY,
                // queried from one unit above the candidate.
                final_pos.y = GameManager._Instance.GetGroundY(final_pos + Vector3.up, 40.0f);

                // A candidate is accepted only if it is not blocked or high and no automatic
                // smashable-damage entity is there. If no step passes, the loop ends on i = 0 and
                // final_pos holds the spawn point at ground height.
                if (!IsBlockOrHigh(final_pos, final_pos, true) && MapData.GetSmashableDamageAutomaticallyEntity(final_pos ) == null)
                {
                    // is not a standable object
                    break;
                }
            }

            transform.position = final_pos;
            // Sorting order is re-derived from the new z.
            SetSortingOrder(transform.position.z);
            

            if (AI_TargetOpponent != null)
            {
                DiffVector2.x = AI_TargetOpponent.transform.position.x - transform.position.x;
                DiffVector2.y = AI_TargetOpponent.transform.position.z - transform.position.z;
                // Compares the squared x/z distance with 3 squared, which avoids a square root.
                // Offsets of 2 and 2 give 8, which is not above 9, so another try follows.
                float dist = DiffVector2.sqrMagnitude;
                if(dist > (3.0f * 3.0f))
                {
                    float deltaX = transform.position.x - AI_TargetOpponent.transform.position.x;
                    if ((deltaX > 0.0f && GetFacingRight()) ||
                        (deltaX < 0.0f && !GetFacingRight()))
                    {
                        Flip();
                    }

                    // Far enough: the enemy faces the target and stops trying.
                    break;
                }
            }
            else
            {
            // Without a target there is nothing to measure against, so the first position is
            // final.
            break;
            }
        }
    }

    /// <summary>
    /// Targets a player and faces it, but drops the target when it is within 1 unit on both x and
    /// z. In that case the jump runs with no target.
    /// </summary>
    private void Enter_AI_jump()
    {
        if(OnAIStateEnter())
        {
            if (AI_TargetOpponent == null)
            {
                AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
            }
            if (AI_TargetOpponent != null)
            {
                float deltaX = transform.position.x - AI_TargetOpponent.transform.position.x;
                float deltaZ = transform.position.z - AI_TargetOpponent.transform.position.z;

                if(Mathf.Abs(deltaX) < 1.0f && Mathf.Abs(deltaZ) < 1.0f)
                {
                    AI_TargetOpponent = null;
                }
                else
                {
                    if ((deltaX > 0.0f && GetFacingRight()) ||
                        (deltaX < 0.0f && !GetFacingRight()))
                    {
                        Flip();
                    }
                }
            }

            SetAnimState(eAnimState.jump_up);
            // Stays unstoppable until Exit_AI_jump.
            SetUnstoppable(true);
        }
    }

    private void Exit_AI_jump()
    {
        if(OnAIStateExit())
        {
            SetUnstoppable(false);
        }
    }

    protected void Update_idle_AI_jump()
    {
        ChooseAIState();
    }

    /// <summary>
    /// Uses the same targeting as Enter_AI_jump and also sets JumpAttack before the jump_up
    /// animation.
    /// </summary>
    private void Enter_AI_jump_attack()
    {
        if (OnAIStateEnter())
        {
            if (AI_TargetOpponent == null)
            {
                AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
            }
            if (AI_TargetOpponent != null)
            {
                float deltaX = transform.position.x - AI_TargetOpponent.transform.position.x;
                float deltaZ = transform.position.z - AI_TargetOpponent.transform.position.z;

                if(Mathf.Abs(deltaX) < 1.0f && Mathf.Abs(deltaZ) < 1.0f)
                {
                    AI_TargetOpponent = null;
                }
                else
                {
                    if ((deltaX > 0.0f && GetFacingRight()) ||
                        (deltaX < 0.0f && !GetFacingRight()))
                    {
                        Flip();
                    }
                }
            }

            JumpAttack = true;

            SetAnimState(eAnimState.jump_up);
            SetUnstoppable(true);
        }
    }

    private void Exit_AI_jump_attack()
    {
        if (OnAIStateExit())
        {
            SetUnstoppable(false);
        }
    }

    protected void Update_idle_AI_jump_attack()
    {
        ChooseAIState();
    }
    #endregion
    
    #region PROTECTED_METHODS

    /// <summary>
    /// True when the current variation entry is a retreat. The armed list is read when a weapon is
    /// held, the unarmed list otherwise. The index is not advanced here, and the other Need...
    /// checks below follow the same pattern.
    /// </summary>
    protected bool NeedRetreat()
    {
        bool needRetreat = false;
        if (WeaponItemInHand)
        {
            needRetreat = eAIArmedAttack.retreat == AI_ArmedAttackVariations[AIArmedAttackIdx];
        }
        else
        {
            needRetreat = eAIUnarmedAttack.retreat == AI_UnarmedAttackVariations[AIUnarmedAttackIdx];
        }
        return needRetreat;
    }

    /// <summary>
    /// Run attacks are read only from the unarmed list, so holding a weapon returns false at once.
    /// </summary>
    protected bool NeedUnarmedAttackRun()
    {
        bool unarmed_run_attack = false;

        if(WeaponItemInHand)
        {
            return false;
        }

        unarmed_run_attack = eAIUnarmedAttack.run_attack == AI_UnarmedAttackVariations[AIUnarmedAttackIdx];

        return unarmed_run_attack;
    }
   
    /// <summary>
    /// Unlike the plain Need... checks, this one also acts: on a match it advances the index of the
    /// list it read and switches to create_spell.
    /// </summary>
    private bool ChooseAI_NeedCreateSpell()
    {
        bool create_spell = false;
        if (WeaponItemInHand)
        {
            create_spell = eAIArmedAttack.create_spell == AI_ArmedAttackVariations[AIArmedAttackIdx];
        }
        else
        {
            create_spell = eAIUnarmedAttack.create_spell == AI_UnarmedAttackVariations[AIUnarmedAttackIdx];
        }

        if (create_spell)
        {
            if(WeaponItemInHand)
            {
                Increase_AIArmedAttackIdx();
            }
            else
            {
                Increase_AIUnarmedAttackIdx();
            }

            SetAIState(eAIState.create_spell);
        }
        return create_spell;
    }

    /// <summary>
    /// Same match, advance and state switch as ChooseAI_NeedCreateSpell, for hang_attack.
    /// </summary>
    private bool ChooseAI_NeedHangAttack()
    {
        bool hang_attack = false;
        if (WeaponItemInHand)
        {
            hang_attack = eAIArmedAttack.hang_attack == AI_ArmedAttackVariations[AIArmedAttackIdx];
        }
        else
        {
            hang_attack = eAIUnarmedAttack.hang_attack == AI_UnarmedAttackVariations[AIUnarmedAttackIdx];
        }

        if (hang_attack)
        {
            if(WeaponItemInHand)
            {
                Increase_AIArmedAttackIdx();
            }
            else
            {
                Increase_AIUnarmedAttackIdx();
            }

            SetAIState(eAIState.hang_attack);
        }
        return hang_attack;
    }
   
    protected bool NeedThrowUniqueItem()
    {
        bool need_throw_unique_item = false;
        if (WeaponItemInHand)
        {
            need_throw_unique_item = eAIArmedAttack.throw_unique_item == AI_ArmedAttackVariations[AIArmedAttackIdx];
        }
        else
        {
            need_throw_unique_item = eAIUnarmedAttack.throw_unique_item == AI_UnarmedAttackVariations[AIUnarmedAttackIdx];
        }
        return need_throw_unique_item;
    }

    protected bool NeedTeleport()
    {
        bool needTeleport = false;
        if (WeaponItemInHand)
        {
            needTeleport = eAIArmedAttack.teleport == AI_ArmedAttackVariations[AIArmedAttackIdx];
        }
        else
        {
            needTeleport = eAIUnarmedAttack.teleport == AI_UnarmedAttackVariations[AIUnarmedAttackIdx];
        }
        return needTeleport;
    }

    protected bool NeedAIJump()
    {
        bool need_ai_jump = false;
        if (WeaponItemInHand)
        {
            need_ai_jump = eAIArmedAttack.jump == AI_ArmedAttackVariations[AIArmedAttackIdx];
        }
        else
        {
            need_ai_jump = eAIUnarmedAttack.jump == AI_UnarmedAttackVariations[AIUnarmedAttackIdx];
        }
        return need_ai_jump;
    }

    protected bool NeedAIJumpAttack()
    {
        bool need_ai_jump_attack = false;
        if(WeaponItemInHand)
        {
            need_ai_jump_attack = eAIArmedAttack.jump_attack == AI_ArmedAttackVariations[AIArmedAttackIdx];
        }
        else
        {
            need_ai_jump_attack = eAIUnarmedAttack.jump_attack == AI_UnarmedAttackVariations[AIUnarmedAttackIdx];
        }

        return need_ai_jump_attack;
    }

    /// <summary>
    /// Virtual; in this version an armed enemy never gets drone control.
    /// </summary>
    protected virtual bool NeedUnarmedDroneControl()
    {
        bool unarmed_drone_control = false;

        if (WeaponItemInHand)
        {
            return false;
        }

        unarmed_drone_control = eAIUnarmedAttack.drone_control == AI_UnarmedAttackVariations[AIUnarmedAttackIdx];

        return unarmed_drone_control;
    }

    /// <summary>
    /// The same unarmed-only check, for deploy_weapon.
    /// </summary>
    protected virtual bool NeedUnarmedDeployWeapon()
    {
        bool unarmed_deploy_weapon = false;

        if (WeaponItemInHand)
        {
            return false;
        }

        unarmed_deploy_weapon = eAIUnarmedAttack.deploy_weapon == AI_UnarmedAttackVariations[AIUnarmedAttackIdx];

        return unarmed_deploy_weapon;
    }
    #endregion

    #region PRIVATE_METHODS
    /// <summary>
    /// Allies only. Once AllyLeavingTime has passed, it strips DOTs and buffs, hides the HP bar,
    /// drops any weapon, stops the AI, removes itself from the map's damageable list and plays a
    /// leaving animation. It returns true in that case, so ChooseAIState stops.
    /// </summary>
    private bool ChooseAI_NeedAllyLeave()
    {
        if (_EnemyCategory == eEnemyCategory.ally)
        {            
            // With no enemies created and PVP off, a departure more than 8 s away is pulled in to
            // 4–8 s from now. For example, at Time.time 100 with AllyLeavingTime 120, it becomes
            // 104–108.
            if (MapData.NumCreatedEnemies == 0 && !GameManager._Instance.IsPVPEnabled() && AllyLeavingTime > Time.time + 8.0f)
            {
                AllyLeavingTime = Time.time + UnityEngine.Random.Range(4.0f, 8.0f);
            }

            if (AllyLeavingTime < Time.time)
            {
                StopAllDOTs();
                StopAllBuffs();

                HPBar.HideHPBar();

                if (WeaponItemInHandEntity)
                {
                    DropWeaponItem();
                }

                SetAIState(eAIState.no_ai);
                MapData.RemoveDamageableEntity(this);

                // Only reinforcements use hang_up; skeletons and every other type use die_alone.
                switch (_EnemyType)
                {
                    case GameManager.eEnemyType.reinforcement:
                        SetAnimState(eAnimState.hang_up);
                        break;
                    case GameManager.eEnemyType.skeleton:
                        SetAnimState(eAnimState.die_alone);
                        break;

                    default:
                        SetAnimState(eAnimState.die_alone);
                        break;
                }
                return true;
            }
        }
        return false;
    }

    // Return true if current is not active, go guard position
    protected bool ChooseAI_NeedGuardPosition()
    {
        // Non-allies on a map other than the active one fall back to guard_position. Allies never
        // take this path.
        if (MapData != GameManager._Instance.GetActiveMapData() && _EnemyCategory != eEnemyCategory.ally)
        {
            SetAIState(eAIState.guard_position);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Each check that sets a state returns, so earlier checks win. When no variation applies, it
    /// tries an in-range attack, then picks a weighted random basic behaviour from 0 to 3 and
    /// dispatches it.
    /// </summary>
    protected virtual void ChooseAIState()
    {
        // A lost game puts every enemy into idle before any other check.
        if (GameManager._Instance.Lost)
        {
            SetAIState(eAIState.idle);
            return;
        }

        if (ChooseAI_NeedGuardPosition())
        {
            return;
        }
        if (ChooseAI_NeedAllyLeave())
        {
            return;
        }
        if (ChooseAI_NeedHangAttack())
        {
            return;
        }
        if (ChooseAI_NeedCreateSpell())
        {
            return;
        }
        

        // Drone control and deploy weapon come only from the unarmed list, so only the unarmed
        // index is advanced.
        if(NeedUnarmedDroneControl())
        {
            Increase_AIUnarmedAttackIdx();
            SetAIState(eAIState.drone_control);
            return;
        }
        if(NeedUnarmedDeployWeapon())
        {
            Increase_AIUnarmedAttackIdx();
            SetAIState(eAIState.deploy_weapon);
            return;
        }
        // Each matched variation advances the index of the list it came from, so the next choice
        // reads the following entry.
        if (NeedThrowUniqueItem())
        {
            if (WeaponItemInHand)
            {
                Increase_AIArmedAttackIdx();
            }
            else
            {
                Increase_AIUnarmedAttackIdx();
            }

            SetAIState(eAIState.throw_unique_item);
            return;
        }
        if (NeedTeleport())
        {
            if (WeaponItemInHand)
            {
                Increase_AIArmedAttackIdx();
            }
            else
            {
                Increase_AIUnarmedAttackIdx();
            }

            SetAIState(eAIState.teleport);
            return;
        }        
        if (NeedAIJump())
        {
            if (WeaponItemInHand)
            {
                Increase_AIArmedAttackIdx();
            }
            else
            {
                Increase_AIUnarmedAttackIdx();
            }

            SetAIState(eAIState.jump);
            return;
        }
        if(NeedAIJumpAttack())
        {
            if (WeaponItemInHand)
            {
                Increase_AIArmedAttackIdx();
            }
            else
            {
                Increase_AIUnarmedAttackIdx();
            }

            // A jump_attack variation goes through the jump state with JumpAttack set, not through
            // the jump_attack state.
            JumpAttack = true;

            SetAIState(eAIState.jump);
            return;
        }

        bool need_retreat = NeedRetreat();
        bool unarmed_run_attack = NeedUnarmedAttackRun();
        
        // Retreat and run attack normally skip the in-range attack and only attack during the hit
        // or knock windows. Every other case tries the attack first.
        if (unarmed_run_attack || need_retreat)
        {
            if (Time.time < HitEnabledTime || Time.time < KnockedEnabledTime)
            {
                // avoid infinite run in place, due to continuous hits
                // start after the hit animation to make the run effect visible
                if (AI_AttackAnyOpponentsInAttackRange())
                {
                    return;
                }
            }
        }
        else
        {
            if (AI_AttackAnyOpponentsInAttackRange())
            {
                return;
            }
        }
        
        
        // Weighted pick of a basic behaviour: 0 is idle, 1 repositions, 2 approaches to attack, 3
        // runs to attack.
        int state_idx = GameManager._Instance.RandomChoose(AI_UpdateRandomTargetWeight);
        if (unarmed_run_attack)
        {
            Increase_AIUnarmedAttackIdx();
            // Run attack forces 3, but a repeat of 3 becomes 1. Consecutive run-attack choices
            // therefore alternate 3, 1, 3 and so on.
            state_idx = 3;
            if(LastChooseAIBehavior == state_idx)
            {
                state_idx = 1;
            }
        }
        else if (need_retreat)
        {
            if(WeaponItemInHand)
            {
                Increase_AIArmedAttackIdx();
            }
            else
            {
                Increase_AIUnarmedAttackIdx();
            }
            // Retreat always goes through behaviour 1, which decides between keeping distance and
            // moving beside the target.
            state_idx = 1;
        }
        // Choosing 2 again within 0.8 s becomes 1 with a wider target area. With 2 at t = 10.0, a
        // second 2 at t = 10.5 turns into 1, while one at t = 10.9 stays 2.
        if(state_idx == 2 && LastChooseAIBehavior == 2 && (Time.time - LastChooseAIBehaviorTime) < 0.8f)
        {
            state_idx = 1;
            ChooseAITargetPosFurther = true;
        }
        
        // The previous value is copied before it is overwritten, so behaviour 1 can tell whether
        // it is being repeated.
        int localLastChooseAIBehavior = LastChooseAIBehavior;
        LastChooseAIBehavior = state_idx; // need here
        LastChooseAIBehaviorTime = Time.time;

        switch (state_idx)
        {
            case 0:
                SetAIState(eAIState.idle);
                break;
            case 1:
                ChooseAIState_retreat_OR_move_to_weapon_OR_move_to_pos(need_retreat, localLastChooseAIBehavior, state_idx);
                break;
            case 2:
                ChooseAIState_move_to_weapon_OR_move_to_attack_distance();
                break;
            case 3:
                ChooseAIState_move_to_run_attack_distance();
                break;
        }
    }

    /// <summary>
    /// Behaviour 1 may grab a nearby weapon, keep distance for drone or deploy variations, wander
    /// near the camera when there is no target, or pick a spot beside the target and sometimes run
    /// to it.
    /// </summary>
    protected void ChooseAIState_retreat_OR_move_to_weapon_OR_move_to_pos(bool needRetreat, int localLastChooseAIBehavior, int chooseAIBasicBehavior)
    {
        if (!needRetreat)
        {
            // Only when unarmed and not retreating is there a 50% chance to head for a weapon
            // within AI_FindItemNearbyRangeMove.
            if (!WeaponItemInHand)
            {
                if(UnityEngine.Random.value < 0.5f)
                {
                    AI_TargetWeaponItemEntityNearby = FindWeaponItemNearby(AI_FindItemNearbyRangeMove);
                    if (AI_TargetWeaponItemEntityNearby)
                    {
                        SetAIState(eAIState.move_to_weapon);

                        return;
                    }
                }
            }
        }

        // Checked against the index as it now stands. After a retreat, ChooseAIState has already
        // advanced it, so this reads the following entry.
        if (NeedUnarmedDroneControl() || NeedUnarmedDeployWeapon())
        {
            // Replaces any held target with a random player.
            AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
            if (AI_TargetOpponent != null)
            {
                SetAIState(eAIState.move_to_keep_distance);
                return;
            }
        }

        // With no target, the destination is a random point near the camera's x and the z of a
        // random player (or of itself if there is none), with y set to 0.
        if (AI_TargetOpponent == null)
        {
            Vector3 opponent_pos = transform.position;
            
            DamageableEntity opponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
            if (opponent != null)
            {
                opponent_pos = opponent.transform.position;
            }

            if(ChooseAITargetPosFurther)
            {
                // The wide variant uses ±6 around the camera x and ±5 around the opponent z, with
                // no clamp. The flag is cleared, so the wide area applies once.
                AI_TargetPos = new Vector3(UnityEngine.Random.Range(GameManager._Instance._CameraScript.transform.position.x - 6.0f, GameManager._Instance._CameraScript.transform.position.x + 6.0f), 0.0f,
                            UnityEngine.Random.Range(opponent_pos.z - 5.0f, opponent_pos.z + 5.0f));

                ChooseAITargetPosFurther = false;

            }
            else
            {
                AI_TargetPos = new Vector3(UnityEngine.Random.Range(GameManager._Instance._CameraScript.transform.position.x - 2.0f, GameManager._Instance._CameraScript.transform.position.x + 2.0f), 0.0f,
                            UnityEngine.Random.Range(opponent_pos.z - 3.0f, opponent_pos.z + 3.0f));
                // Keeps the point within 5 of the opponent's x. Camera x 10 and opponent x 3 give
                // a range of 8–12, clamped to at most 8.
                AI_TargetPos.x = Mathf.Clamp(AI_TargetPos.x, opponent_pos.x - 5.0f, opponent_pos.x + 5.0f);
            }
 
            SetAIState(eAIState.move_to_pos);
        }
        else
        {
            if (needRetreat)
            {
                // A retreat keeps distance only if the last behaviour was not also 1; a repeated
                // retreat falls through to a spot beside the target.
                if (localLastChooseAIBehavior != chooseAIBasicBehavior)
                {
                    SetAIState(eAIState.move_to_keep_distance);
                    return;
                }
            }

            AI_TargetPos = new Vector3(AI_TargetOpponent.transform.position.x, AI_TargetOpponent.transform.position.y, AI_TargetOpponent.transform.position.z);
            
            // Offsets beside the target, on the enemy's current side, by attack reach plus 1–2
            // units. Mathf.Sign returns 1 for zero, so equal x counts as the positive side.
            float deltaXSign = Mathf.Sign(transform.position.x - AI_TargetPos.x) * (GetAttackMaxDistance() + UnityEngine.Random.Range(1.0f, 2.0f));
            // Switches sides when the same side was used last time. An enemy at x 5 with the
            // target at 0, reach 2 and random 1.5 gives +3.5, flipped to -3.5 if the last sign was
            // +1.
            if (LastChooseAIDeltaXSign == Mathf.Sign(deltaXSign))
            {
                deltaXSign = -deltaXSign;
            }
            LastChooseAIDeltaXSign = Mathf.Sign(deltaXSign);
            AI_TargetPos.x += deltaXSign;

            float min_z_range = 0;
            // When the target holds a ranged weapon, the z offset is at least the interaction
            // distance for its kind (player or other entity). Otherwise it is at least 0.
            if (AI_TargetOpponent is CharacterEntity && (AI_TargetOpponent as CharacterEntity).HasRangedWeaponInHand())
            {
                if (AI_TargetOpponent is PlayerEntity)
                {
                    min_z_range = Constants._PlayerInteractionDistanceZ;
                }
                else
                {
                    min_z_range = Constants._EntityInteractionDistanceZ;
                }
            }
            // Random side in z, with a size between min_z_range and min_z_range plus 1–3.
            AI_TargetPos.z += ((UnityEngine.Random.value < 0.5f) ? 1 : -1) * UnityEngine.Random.Range(min_z_range, min_z_range + UnityEngine.Random.Range(1.0f, 3.0f));                        

            // sometimes run
            bool hasRunAnim = false;
            const float run_randomizer = 3.0f;
            const float run_value_randomizer = 0.8f;
            
            if (WeaponItemInHandEntity)
            {
                // Running needs a run state on animator layer 0: the weapon's run hash when armed,
                // _Hash_run otherwise.
                if (_Animator.HasState(0, WeaponItemInHandEntity.Get_CharacterAnim_Hash_run()))
                {
                    hasRunAnim = true;
                }
            }
            else
            {
                if (_Animator.HasState(0, _Hash_run))
                {
                    hasRunAnim = true;
                }
            }

            // Runs on an 80% roll, only for the listed categories, and only when the destination x
            // is more than 3 units away.
            if (UnityEngine.Random.value < run_value_randomizer && hasRunAnim)
            {
                if (_EnemyCategory == eEnemyCategory.army_human ||
                    _EnemyCategory == eEnemyCategory.infected_animal ||
                    _EnemyCategory == eEnemyCategory.elite ||
                    _EnemyCategory == eEnemyCategory.ally ||
                    _EnemyCategory == eEnemyCategory.boss)
                {
                    float deltaAbsX_1 = run_randomizer;

                    if (deltaAbsX_1 < Mathf.Abs(transform.position.x - AI_TargetPos.x))
                    {
                        float deltaX = transform.position.x - AI_TargetPos.x;
                        if ((deltaX > 0.0f && GetFacingRight()) ||
                            (deltaX < 0.0f && !GetFacingRight()))
                        {
                            Flip();
                        }

                        // MoveBackModeEnabled is written on both sides of SetAIState, so it is
                        // false before the state change and after it. The walking path below does
                        // the same with the entity's allowed value.
                        MoveBackModeEnabled = false;

                        SetAIState(eAIState.move_to_pos);

                        MoveBackModeEnabled = false;

                        // Running starts only after the state has been set to move_to_pos.
                        StartRunning();

                        return;
                    }
                }
            }


            MoveBackModeEnabled = MoveBackModeAllowedForThisEntity;

            SetAIState(eAIState.move_to_pos);

            MoveBackModeEnabled = MoveBackModeAllowedForThisEntity;
        }
    }

    /// <summary>
    /// Behaviour 2 may first turn to a nearby weapon, then picks a target and approaches to attack
    /// distance. When no target is found, it wanders or idles.
    /// </summary>
    protected void ChooseAIState_move_to_weapon_OR_move_to_attack_distance()
    {
        if (!WeaponItemInHand)
        {
            if (UnityEngine.Random.value < 0.5f)
            {
                AI_TargetWeaponItemEntityNearby = FindWeaponItemNearby(AI_FindItemNearbyRangeAttack);
                if (AI_TargetWeaponItemEntityNearby)
                {
                    SetAIState(eAIState.move_to_weapon);
                    return;
                }
            }
        }

        // Cleared so the target comes only from the choice below.
        AI_TargetOpponent = null;


        int choose_target_idx = GameManager._Instance.RandomChoose(AI_ChooseOpponentWeight);

        // With enemy-versus-enemy disabled, the player branch is always used.
        if(! GameManager._Instance.EnemyAttackEnemyEnabled)
        {
            choose_target_idx = 0;
        }

        switch (choose_target_idx)
        {
            case 0:
                // player
                if (AI_PlayerIsMyEnemy)
                {
                    // A player counts only if IsDamageable(this) is true.
                    AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
                    if(AI_TargetOpponent != null && !AI_TargetOpponent.IsDamageable(this))
                    {
                        AI_TargetOpponent = null;
                    }
                }
                if (AI_TargetOpponent == null && AI_MyEnemies.Length > 0)
                {
                    // Falls back to the closest-rival search with a 5.0f argument.
                    AI_TargetOpponent = AI_FindClosestEnemy(5.0f, false, transform.position);
                }
                break;
            case 1:
                // other rival
                if (AI_MyEnemies.Length > 0)
                {
                    // The rival branch tries the closest-rival search with 10.0f first, then a
                    // damageable player.
                    AI_TargetOpponent = AI_FindClosestEnemy(10.0f, false, transform.position);
                }
                if (AI_TargetOpponent == null && AI_PlayerIsMyEnemy)
                {
                    AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
                    if (AI_TargetOpponent != null && !AI_TargetOpponent.IsDamageable(this))
                    {
                        AI_TargetOpponent = null;
                    }
                }
                break;
        }

        // No target: a 50% chance to wander within the same camera and opponent bounds as
        // behaviour 1, otherwise idle.
        if(AI_TargetOpponent ==  null)
        {
            if(UnityEngine.Random.value < 0.5f)
            {
                Vector3 opponent_pos = transform.position;

                DamageableEntity opponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
                if (opponent != null)
                {
                    opponent_pos = opponent.transform.position;
                }

                AI_TargetPos = new Vector3(UnityEngine.Random.Range(GameManager._Instance._CameraScript.transform.position.x - 2.0f, GameManager._Instance._CameraScript.transform.position.x + 2.0f), 0.0f,
                               UnityEngine.Random.Range(opponent_pos.z - 3.0f, opponent_pos.z + 3.0f));
                AI_TargetPos.x = Mathf.Clamp(AI_TargetPos.x, opponent_pos.x - 5.0f, opponent_pos.x + 5.0f);
                SetAIState(eAIState.move_to_pos);
            }
            else
            {
                SetAIState(eAIState.idle);
            }
        }
        else
        {
            SetAIState(eAIState.move_to_attack_distance);
        }
    }

    /// <summary>
    /// Behaviour 3 uses the same search order as the player branch of behaviour 2, but the rival
    /// search takes 10.0f. A found target leads to move_to_run_attack_distance.
    /// </summary>
    protected void ChooseAIState_move_to_run_attack_distance()
    {
        AI_TargetOpponent = null;


        // player
        if (AI_PlayerIsMyEnemy)
        {
            AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
            if (AI_TargetOpponent != null && !AI_TargetOpponent.IsDamageable(this))
            {
                AI_TargetOpponent = null;
            }
        }
        if (AI_TargetOpponent == null && AI_MyEnemies.Length > 0)
        {
            AI_TargetOpponent = AI_FindClosestEnemy(10.0f, false, transform.position);
        }

        if (AI_TargetOpponent == null)
        {
            if (UnityEngine.Random.value < 0.5f)
            {
                Vector3 opponent_pos = transform.position;

                DamageableEntity opponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
                if (opponent != null)
                {
                    opponent_pos = opponent.transform.position;
                }

                AI_TargetPos = new Vector3(UnityEngine.Random.Range(GameManager._Instance._CameraScript.transform.position.x - 2.0f, GameManager._Instance._CameraScript.transform.position.x + 2.0f), 0.0f,
                               UnityEngine.Random.Range(opponent_pos.z - 3.0f, opponent_pos.z + 3.0f));
                AI_TargetPos.x = Mathf.Clamp(AI_TargetPos.x, opponent_pos.x - 5.0f, opponent_pos.x + 5.0f);
                SetAIState(eAIState.move_to_pos);
            }
            else
            {
                SetAIState(eAIState.idle);
            }
        }
        else
        {
            SetAIState(eAIState.move_to_run_attack_distance);
        }
    }
    #endregion

    #region MONO_BEHAVIOUR

    /// <summary>
    /// Skips the whole update while time is stopped. Otherwise the HP bar is moved to the entity's
    /// position after the base update.
    /// </summary>
    protected override void Update()
    {
        if (Time.timeScale == 0.0f)
        {
            return;
        }

        base.Update();

        HPBar.transform.position = transform.position;
    }
    #endregion

    #region DAMAGEABLE_ENTITY
    /// <summary>
    /// Passes the same z to the execution sign when one is attached, so both are sorted by the same
    /// value.
    /// </summary>
    public override void SetSortingOrder(float posZ)
    {
        base.SetSortingOrder(posZ);

        if (ExecutionSignUI != null)
        {
            ExecutionSignUI.SetSortingOrder(posZ);
        }
    }
    #endregion
}
