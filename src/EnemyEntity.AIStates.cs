/*
 * Per-state behaviour for the enemy AI. Each AI state has entry and exit routines guarded by
 * OnAIStateEnter/OnAIStateExit, an idle update that mostly hands control back to ChooseAIState,
 * and, for moving states, a move update that outputs -1/0/1 style steering on X and Z. A move
 * update returns true once it has re-chosen a state, switched animation or given up, and false
 * while movement should continue. The states share AI_TargetOpponent, AI_TargetPos (Vector3.zero
 * means no target), LastPosForAIMovement for stuck detection, MoveBackModeEnabled and the
 * unstoppable flag, so entry and exit routines reset these for the next state. The run attack
 * moves through phases from prepare_to_run to run, then attack, then run_after_attack or pushed.
 */
using UnityEngine;

public partial class EnemyEntity : CharacterEntity 
{
	/// <summary>
	/// Steers toward AI_TargetWeaponItemEntityNearby. It drops the target and re-chooses a state if
	/// the item is gone, already in use, or the enemy is stuck. It starts the pickup animation once
	/// an item is within reach.
	/// </summary>
	protected bool Update_move_AI_move_to_weapon(out float horizMoving, out float vertMoving)
	{
		horizMoving = 0f;
		vertMoving = 0f;
		if (AI_TargetWeaponItemEntityNearby == null)
		{
			ChooseAIState();
			return true;
		}
		
		if (AI_TargetWeaponItemEntityNearby.IsItemInUse())
		{
			AI_TargetWeaponItemEntityNearby = null;
			ChooseAIState();
			return true;
		}

		// The search result is written straight into WeaponItemInHandEntity, so any item found
		// here counts as picked up and the pickup animation starts.
		WeaponItemInHandEntity = FindWeaponItemNearby(0.6f, false);

		if (WeaponItemInHandEntity)
		{
			AI_TargetWeaponItemEntityNearby = null;
			SetAnimState(eAnimState.weapon_item_pickup);
			return true;
		}

		
		Vector3 weapon_item_pos = new Vector3( AI_TargetWeaponItemEntityNearby.transform.position.x, AI_TargetWeaponItemEntityNearby.transform.position.y, AI_TargetWeaponItemEntityNearby.transform.position.z);

		//XZ
		float vertical = weapon_item_pos.z - transform.position.z;
		float horizontal = weapon_item_pos.x - transform.position.x;
		
		// Z gets a full step whenever the gap exceeds 0.1, but X only gets one when its gap is
		// also larger than the Z gap. For example, dz=0.5 and dx=2 gives (1,1), a diagonal, while
		// dz=2 and dx=0.5 gives (0,1), so Z is closed first.
		if (Mathf.Abs(vertical) > 0.1f)
		{
			vertMoving = Mathf.Sign (vertical);
		}
		if (Mathf.Abs(horizontal) > 0.1f && Mathf.Abs(horizontal) > Mathf.Abs(vertical))
		{
			horizMoving = Mathf.Sign (horizontal);
		}

		// Unity's Vector3 equality tolerates tiny differences, so an unchanged position since the
		// last move update is read as blocked, and the target is abandoned instead of pushing
		// forever.
		if (LastPosForAIMovement == transform.position)
		{
			AI_TargetWeaponItemEntityNearby = null;
			ChooseAIState();
			return true;
		}
		LastPosForAIMovement = transform.position;
		return false;
	}

	void Enter_AI_move_to_pos()
	{
		if (OnAIStateEnter())
		{
			// Sets an invalid sentinel so the first move update cannot mistake the starting
			// position for being stuck.
			LastPosForAIMovement = new Vector3(Constants.GroundPosInvalid, Constants.GroundPosInvalid, Constants.GroundPosInvalid);
			
			MoveBackModeEnabled = false;
			
			SetAnimState(eAnimState.move);
		}
	}
	void Exit_AI_move_to_pos()
	{
		if (OnAIStateExit())
		{
			// The opponent is forgotten only when the incoming state is idle or another
			// move_to_pos. Other next states keep the current target.
			if (_AIStateNew == eAIState.idle || _AIStateNew == eAIState.move_to_pos)
			{
				AI_TargetOpponent = null;
			}
			MoveBackModeEnabled = false;
		}
	}
	protected void Update_idle_AI_move_to_pos()
	{
		ChooseAIState();
	}
	protected virtual bool Update_move_AI_move_to_pos(out float horizMoving, out float vertMoving)
	{
		horizMoving = 0f;
		vertMoving = 0f;
		// A zero target means none, so a target placed exactly at the world origin is treated as
		// absent.
		if (AI_TargetPos == Vector3.zero)
		{
			ChooseAIState();
			return true;
		}

		//MoveBack when run
		if (MoveBackModeEnabled && AI_TargetOpponent != null)
		{
			// With move-back mode on, the enemy turns to face the opponent while heading to
			// AI_TargetPos, so it moves away while still facing them. Bosses never flip here.
			float horizontal = transform.position.x - AI_TargetOpponent.transform.position.x;
			if ((horizontal > 0 && GetFacingRight()) || (horizontal < 0 && !GetFacingRight()))
			{
				if (_EnemyCategory != eEnemyCategory.boss)
					Flip();
			}
		}

		Vector3 pos = AI_TargetPos;
		
		//XZ
		float vertical = pos.z - transform.position.z;
		float horizontal2 = pos.x - transform.position.x;
		
		if (Mathf.Abs(vertical) > 0.1f)
		{
			vertMoving = Mathf.Sign (vertical);
		}
		if (Mathf.Abs(horizontal2) > 0.1f && Mathf.Abs(horizontal2) > Mathf.Abs(vertical))
		{
			horizMoving = Mathf.Sign (horizontal2);
		}

		// Both outputs are zero only when both gaps are within 0.1, which counts as arriving at
		// the target.
		if (vertMoving == 0 && horizMoving == 0)
		{
			AI_TargetPos = Vector3.zero;
			ChooseAIState();
			return true;
		}

		if (LastPosForAIMovement == transform.position)
		{
			AI_TargetPos = Vector3.zero;
			ChooseAIState();
			return true;
		}
		LastPosForAIMovement = transform.position;
		return false;
	}
	
	void Enter_AI_attack()
	{
		if (OnAIStateEnter())
		{
			// When holding a ranged weapon whose push animation exists, the reach is at least 0.8.
			// A diameter of 0.5 gives 0.8, and 1.2 gives 1.2. SetEnemyWillBeDamaged fills
			// EnemyWillBeDamaged, and a push replaces the attack only if that victim is not
			// unstoppable.
			if ((HasRangedWeaponInHand() && _Animator.HasState(0,  WeaponItemInHandEntity.Get_CharacterAnim_Hash_push())))
			{
				float range = Mathf.Max(0.8f, WeaponItemInHandEntity._Diameter);
				SetEnemyWillBeDamaged(false, range, 0f, false, 0f, 0f, false);
				if (EnemyWillBeDamaged != null && !EnemyWillBeDamaged.IsUnstoppable())
				{
					AttackAnimState = eAnimState.push;
				}
			}

			// Every branch of this chain sets the same flag, so it works as an OR of the listed
			// enemy types, attack states and categories.
			bool should_be_unstoppable = false;
			//beasts
			if (AttackAnimState == eAnimState.attack_back)
			{
				should_be_unstoppable = true;
			}
			else if (_EnemyType == GameManager.eEnemyType.infected_dustman && !WeaponItemInHand)
			{
				should_be_unstoppable = true;
			}
			else if (_EnemyType == GameManager.eEnemyType.infected_gorilla && AttackAnimState == eAnimState.attack_heavy)
			{
				should_be_unstoppable = true;
			}
			else if (_EnemyType == GameManager.eEnemyType.infected_owl || _EnemyType == GameManager.eEnemyType.infected_bat || _EnemyType == GameManager.eEnemyType.infected_vulture)
			{
				should_be_unstoppable = true;
			}
			else if (_EnemyType == GameManager.eEnemyType.army_drone_darkfire || _EnemyType == GameManager.eEnemyType.army_drone_electric)
			{
				should_be_unstoppable = true;
			}
			else if (_EnemyType == GameManager.eEnemyType.infected_holidaymaker && WeaponItemInHand && WeaponItemInHandEntity._ItemType == ItemEntity.eItemType.melee_2handed)
				should_be_unstoppable = true;
			//EnemyCategories
			else if (_EnemyCategory == eEnemyCategory.elite)
			{
				should_be_unstoppable = true;
			}
			else if (_EnemyCategory == eEnemyCategory.boss)
			{
				should_be_unstoppable = true;
			}

			// A combination variation starts its combo at index 0. The opening hit is still
			// AttackAnimState, and the later hits come from AI_UnarmedAttackCombination.
			if (!WeaponItemInHand && AI_UnarmedAttackVariations[AIUnarmedAttackIdx] == eAIUnarmedAttack.combination_attack)
			{
				AIUnarmedAttackCombinationIdx = 0;
				AIUnarmedAttackCombinationProgress = true;
			}

			if (should_be_unstoppable)
			{
				SetUnstoppable(true);
				PlayEffect("unstoppable", GetFacingRight(), true);
			}
			
			AI_Attack(AttackAnimState);

			// After the opening hit the combo index becomes 1, so the idle update continues from
			// AI_UnarmedAttackCombination[1].
			if (AIUnarmedAttackCombinationProgress)
			{
				AIUnarmedAttackCombinationIdx++;
			}
		}
	}
	
	void Exit_AI_attack()
	{
		if (OnAIStateExit())
		{
			// Clears combo progress and unstoppable so the next attack state starts fresh.
			AIUnarmedAttackCombinationIdx = 0;
			AIUnarmedAttackCombinationProgress = false;
			SetUnstoppable(false);
		}
	}
	
	protected void Update_idle_AI_attack()
	{
		// Each return to idle plays the next combo entry. With a combination of length 3, entry
		// plays AttackAnimState, then the idle updates play entries 1 and 2, and the third idle
		// update calls ChooseAIState.
		if (AIUnarmedAttackCombinationProgress && AIUnarmedAttackCombinationIdx < AI_UnarmedAttackCombination.Length)
		{
			AI_Attack(AI_UnarmedAttackCombination[AIUnarmedAttackCombinationIdx]);
			AIUnarmedAttackCombinationIdx++;
		}
		else
		{
			ChooseAIState();
		}
	}

	/// <summary>
	/// Advances the armed or unarmed variation cursor before starting the animation, so the next
	/// entry into the attack state picks the following variation.
	/// </summary>
	void AI_Attack(eAnimState animState)
	{
		if (WeaponItemInHand)
		{
			Increase_AIArmedAttackIdx();
			
			// A weapon_or_last slot has a 50% chance to jump to the final armed variation. With
			// four variations, landing on such a slot may set the index to 3.
			if (AI_ArmedAttackVariations[AIArmedAttackIdx] == eAIArmedAttack.weapon_or_last && Random.value < 0.5f)
			{
				AIArmedAttackIdx = AI_ArmedAttackVariations.Length-1;
			}
		}
		else
		{
			Increase_AIUnarmedAttackIdx();
		}
		SetAnimState(animState);
	}

	/// <summary>
	/// Cycles the armed variation cursor, wrapping from the last index back to 0.
	/// </summary>
	protected void Increase_AIArmedAttackIdx()
	{
		AIArmedAttackIdx++;
		if (AIArmedAttackIdx >= AI_ArmedAttackVariations.Length)
		{
			AIArmedAttackIdx = 0;
		}
	}
	
	protected void Increase_AIUnarmedAttackIdx()
	{
		// During a combo the cursor moves only when the combo index sits on the last entry, so the
		// whole combo counts as one variation. With length 3, the calls at indexes 0 and 1 leave
		// it alone, and the call at index 2 advances it.
		if (AIUnarmedAttackCombinationProgress)
		{
			if (AIUnarmedAttackCombinationIdx == (AI_UnarmedAttackCombination.Length-1))
				AIUnarmedAttackIdx++;
		}
		else
		{
			AIUnarmedAttackIdx++;
		}
			
		if (AIUnarmedAttackIdx >= AI_UnarmedAttackVariations.Length)
		{
			AIUnarmedAttackIdx = 0;
		}
	}
	
	void Enter_AI_run_attack()
	{
		// Requires AI_TargetOpponent to be set, because its position is read without a null check.
		if (OnAIStateEnter())
		{
			LastPosForAIMovement = new Vector3(Constants.GroundPosInvalid, Constants.GroundPosInvalid, Constants.GroundPosInvalid);
			// The random Z offset, within half the interaction Z distance, shifts the Z the run
			// steers toward. The doubled multiplier widens the Z tolerance of the hit check in the
			// move update until exit restores 1.
			TargetPosDeltaZ =  Random.Range(-0.5f*Constants._EntityInteractionDistanceZ, 0.5f*Constants._EntityInteractionDistanceZ);
			EntityInteractionDistanceZMultiplier =  2.0f;
			
			//Flip
			float horizontal = transform.position.x - AI_TargetOpponent.transform.position.x;
			if ((horizontal > 0 && GetFacingRight()) || (horizontal < 0 && !GetFacingRight()))
			{
				Flip();
			}
			
			//run_attack
			SetUnstoppable(true);
			PlayEffect("unstoppable", GetFacingRight(), true);
			
			// If a prepare_to_run animation exists, the run waits for it, and
			// Exit_prepare_to_run_OnAnimStateExit later starts the run phase. Otherwise the run
			// begins at once with a 3 second limit. The X direction is fixed here from the side
			// the opponent is on.
			if (_Animator.HasState(0, _Hash_prepare_to_run))
			{
				AIRunAttackPhase = eAIRunAttackPhase.prepare_to_run;
				AIRunAttackHorizontalMoving = Mathf.Sign(AI_TargetOpponent.transform.position.x - transform.position.x);
				SetAnimState(eAnimState.prepare_to_run);
			}
			else
			{
				AIRunAttackPhase = eAIRunAttackPhase.run;
				AIRunAttackEndTime = Time.time + 3f;
				AIRunAttackHorizontalMoving = Mathf.Sign(AI_TargetOpponent.transform.position.x - transform.position.x);
				MoveBackModeEnabled = false;
				SetAnimState(eAnimState.move);
				MoveBackModeEnabled = false;
				StartRunning();
			}
		}
	}
	
	void Exit_AI_run_attack()
	{
		if (OnAIStateExit())
		{
			// Restores every run-attack field and stops running, so later states see neutral
			// values.
			EntityInteractionDistanceZMultiplier = 1.0f;
			
			SetUnstoppable(false);
			AIRunAttackPhase = eAIRunAttackPhase.nothing;
			AIRunAttackEndTime = 0;
			AIRunAttackHorizontalMoving = 0;
			StopRunning();
			MoveBackModeEnabled = false;
		}
	}
	
	protected void Update_idle_AI_run_attack()
	{
		//DoDamage
		if(AIRunAttackPhase == eAIRunAttackPhase.attack)
		{
			// Reaching idle while still in the attack phase ends the charge with the push reaction
			// instead of a new state choice.
			AI_run_attack_DoDamagePush();
			return;
		}
		
		ChooseAIState();
	}
	
	protected bool Update_move_AI_run_attack(out float horizMoving, out float vertMoving)
	{
		horizMoving = 0f;
		vertMoving = 0f;
		
		//AIRunAttackPhase
		if (AIRunAttackPhase == eAIRunAttackPhase.attack)
		{
			// The first move update after the attack phase drops unstoppable and allows one more
			// second of running before the timer ends the state.
			SetUnstoppable(false);
			AIRunAttackPhase = eAIRunAttackPhase.run_after_attack;
			AIRunAttackEndTime =  Time.time + 1.0f;
		}
		
		// Only the run and run_after_attack phases end on the timer. The prepare_to_run and pushed
		// phases wait for their own animation events.
		if (Time.time > AIRunAttackEndTime)
		{
			if (AIRunAttackPhase == eAIRunAttackPhase.run || AIRunAttackPhase == eAIRunAttackPhase.run_after_attack)
			{
				ChooseAIState();
				return true;
			}
		}
		
		//Attack Opponent
		if (AI_TargetOpponent && AIRunAttackPhase == eAIRunAttackPhase.run)
		{
			bool is_small_distance;
			// The reach covers the distance run before the damage frame, converted at 60 frames
			// per second, plus the hit range, times 0.95. For example, frame 12, run speed 5 and
			// range 0.5 give 0.95 × (0.2×5 + 0.5) = 1.425.
			if (AI_CanAttackThisOpponentFromThisDistance(AI_TargetOpponent, 0.95f*(_RunAttackAnimDamageEventFrame/60f*GetRunSpeed() + _RunAttackDamageRange), 1.0f, EntityInteractionDistanceZMultiplier*Constants._EntityInteractionDistanceZ, out is_small_distance))
			{				
				AIRunAttackPhase = eAIRunAttackPhase.attack;
				SetAnimState(eAnimState.attack_run);
				return true;
			}
		
			Vector3 pos = new Vector3( AI_TargetOpponent.transform.position.x, AI_TargetOpponent.transform.position.y, AI_TargetOpponent.transform.position.z + TargetPosDeltaZ);
			
			//XZ
			float vertical = pos.z - transform.position.z;
			
			
			// Only Z is steered toward the opponent, at 0.9 strength. X stays the direction fixed
			// at entry, so the charge keeps going past an opponent it misses.
			if (Mathf.Abs(vertical) > 0.1f)
			{
				vertMoving = 0.9f * Mathf.Sign (vertical);
			}
		}
		
		horizMoving = AIRunAttackHorizontalMoving;
		
		// Being blocked mid-charge drops the target and ends the charge through the push reaction.
		if (LastPosForAIMovement == transform.position)
		{
			AI_TargetOpponent = null;
			AI_run_attack_DoDamagePush();
			return true;
		}
		LastPosForAIMovement = transform.position;
		
		return false;
	}
	
	void AI_run_attack_DoDamagePush()
	{
		// Without a pushed animation state, the charge simply re-chooses a state. Otherwise the
		// reused damage parameters are cleared and filled with no attacker, three times the base
		// unarmed damage after modifiers, and a push animation type before calling DoDamage.
		if (_Animator.HasState(0, _Hash_pushed))
		{
			SetUnstoppable(false);
			AIRunAttackPhase = eAIRunAttackPhase.pushed;
			
			_DoDamageParameters.Clear();
			_DoDamageParameters.entityWhoAttack = null;
			_DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, 3 * _UnarmedBaseDamage);
			_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.push;
			_DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
			
			DoDamage(_DoDamageParameters, false);
		}
		else
		{
			ChooseAIState();
		}
	}

	protected override void Exit_prepare_to_run_OnAnimStateExit()
	{
		// Called when the prepare_to_run animation ends. It switches to the run phase with a 3
		// second limit and re-aims X if the target still exists.
		AIRunAttackPhase = eAIRunAttackPhase.run;
		AIRunAttackEndTime = Time.time + 3f;
		if (AI_TargetOpponent)
			AIRunAttackHorizontalMoving = Mathf.Sign(AI_TargetOpponent.transform.position.x - transform.position.x);
	}
	
	void Enter_AI_keep_distance()
	{
		// The duration range depends on whether the opponent is another EnemyEntity or not. If
		// there is no opponent, the end time stays as it was.
		if (OnAIStateEnter() && AI_TargetOpponent != null)
		{
			if (AI_TargetOpponent is EnemyEntity)
			{
				AI_keep_distance_EndTime = Time.time + Random.Range(AI_keep_distance_EndTime_Enemy_Min, AI_keep_distance_EndTime_Enemy_Max);
			}
			else
			{
				AI_keep_distance_EndTime = Time.time + Random.Range(AI_keep_distance_EndTime_Player_Min, AI_keep_distance_EndTime_Player_Max);
			}
		}
	}
	
	void Exit_AI_keep_distance()
	{
		if (OnAIStateExit())
		{
			// Zero means no time limit to the idle update, so exit clears it.
			AI_keep_distance_EndTime = 0f;
		}
	}
	
	/// <summary>
	/// Checks in order: a valid and damageable target, facing it, staying inside the distance band,
	/// attacking unless a retreat is needed, and finally the time limit.
	/// </summary>
	protected virtual void Update_idle_AI_keep_distance()
	{
		if (AI_TargetOpponent == null)
		{
			ChooseAIState();
			return;
		}
		if (!AI_TargetOpponent.IsDamageable(this)) 
		{
			AI_TargetOpponent = null;
			ChooseAIState();
			return;
		}
		
		//Flip
		float horizontal = transform.position.x - AI_TargetOpponent.transform.position.x;
		if ((horizontal > 0 && GetFacingRight()) || (horizontal < 0 && !GetFacingRight()))
		{
			Flip();
		}
		
		// Leaving the band between the min and max modifiers times GetKeepDistance on X, in either
		// direction, hands over to move_to_keep_distance.
		if (Mathf.Abs(horizontal) < Constants.AIKeepDistanceMinModifier * GetKeepDistance() || Mathf.Abs(horizontal) > Constants.AIKeepDistanceMaxModifier * GetKeepDistance())
		{
			SetAIState(eAIState.move_to_keep_distance);
			return;
		}
		
		//Attack Opponent
		if (!NeedRetreat() && AI_AttackAnyOpponentsInAttackRange())
		{
			return;
		}
		
		
		//Stop keep distanse
		if (AI_keep_distance_EndTime > 0f && AI_keep_distance_EndTime <= Time.time)
		{
			ChooseAIState();
		}
	}
	
	void Enter_AI_guard_position()
	{
		if (OnAIStateEnter())
		{
			// Anchors the guard area at the current position, schedules the first wander 2 to 5
			// seconds later, and records HP so any damage taken can be detected.
			LastPosForAIMovement = new Vector3(Constants.GroundPosInvalid, Constants.GroundPosInvalid, Constants.GroundPosInvalid);

			AI_guard_position = transform.position;
			AI_guard_position_MoveTime = Time.time + Random.Range(2f, 5f);
			AI_guard_position_HP = _CurrentHP;
			AI_TargetPos = Vector3.zero;
			MoveBackModeEnabled = false;
		}
	}
	
	void Exit_AI_guard_position()
	{
		// Runs without the OnAIStateExit guard, so the anchor and timer are always cleared.
		AI_guard_position = Vector3.zero;
		AI_guard_position_MoveTime = 0;
	}
	
	protected virtual void Update_idle_AI_guard_position()
	{
		//HP
		if (_CurrentHP < AI_guard_position_HP)
		{
			// Any HP loss since entering the guard state makes the enemy re-choose its behaviour.
			ChooseAIState();
			return;
		}
		
		//Attack Opponent
		if (IsOpponentNearToAttack_AI_guard_position())
		{
			// The opponent check may already have switched state, so nothing more runs this frame.
			return;
		}
		
		// Bosses never wander inside the guard area.
		if (_EnemyCategory == eEnemyCategory.boss)
		{
			return;
		}
		
		
		//Move to pos
		if (AI_guard_position_MoveTime > 0f && AI_guard_position_MoveTime <= Time.time)
		{
			// Zeroing the timer marks a wander in progress. The target is a random point within
			// the move radius of the anchor, with Y set to 0 because steering only uses X and Z.
			AI_guard_position_MoveTime = 0f;
			
			Vector2 move_pos = Random.insideUnitCircle * AI_guard_position_MoveAreaRadius;
			AI_TargetPos = new Vector3(AI_guard_position.x + move_pos.x, 0, AI_guard_position.z + move_pos.y);
			
			
			SetAnimState(eAnimState.move);
		}
		else if (AI_guard_position_MoveTime == 0 && AI_TargetPos == Vector3.zero)
		{
			// Once the wander target is cleared on arrival or on getting stuck, the next wander is
			// scheduled.
			AI_guard_position_MoveTime = Time.time + Random.Range(2f, 5f);
		}
	}
	
	/// <summary>
	/// Steers the same way as move_to_pos, but finishing or getting stuck switches the animation to
	/// idle instead of re-choosing a state, so the enemy stays on guard.
	/// </summary>
	protected virtual bool Update_move_AI_guard_position(out float horizMoving, out float vertMoving)
	{
		horizMoving = 0f;
		vertMoving = 0f;

		if (IsOpponentNearToAttack_AI_guard_position())
		{
			return true;
		}

		if (AI_TargetPos == Vector3.zero)
		{
			SetAnimState(eAnimState.idle);
			return true;
		}
		
		//XZ
		Vector3 vec = AI_TargetPos;
		float vertical = vec.z - transform.position.z;
		float horizontal = vec.x - transform.position.x;
		
		if (Mathf.Abs(vertical) > 0.1f)
		{
			vertMoving = Mathf.Sign (vertical);
		}
		if (Mathf.Abs(horizontal) > 0.1f && Mathf.Abs(horizontal) > Mathf.Abs(vertical))
		{
			horizMoving = Mathf.Sign (horizontal);
		}
		
		if (vertMoving == 0 && horizMoving == 0)
		{
			AI_TargetPos = Vector3.zero;
			SetAnimState(eAnimState.idle);
			return true;
		}

		if (LastPosForAIMovement == transform.position)
		{
			AI_TargetPos = Vector3.zero;
			SetAnimState(eAnimState.idle);
			return true;
		}
		LastPosForAIMovement = transform.position;
		
		return false;
	}
	
	/// <summary>
	/// Returns true when it has picked a target and switched state. Distances are measured in XZ
	/// from the guard anchor, not from the enemy, and compared squared.
	/// </summary>
	protected virtual bool IsOpponentNearToAttack_AI_guard_position()
	{
		if (AI_PlayerIsMyEnemy)
		{
			//Look for nearby players
			foreach(PlayerEntity player in MapData._Players)
			{
				// Takes the first damageable non-teammate player in list order, not the nearest
				// one.
				if (!player.IsDamageable(this)) continue;
				
				if (AreWeInSameTeam(player))
					continue;
				
				DiffVector2.x = player.transform.position.x-AI_guard_position.x;
				DiffVector2.y = player.transform.position.z-AI_guard_position.z;
				
				if (DiffVector2.sqrMagnitude < AI_guard_position_AttackAreaRadius*AI_guard_position_AttackAreaRadius)
				{
					AI_TargetOpponent = player;
			
					if (NeedUnarmedAttackRun())
					{
						ChooseAIState();
					}
					else
					{
						//Idle Attack
						if (FirstAIStateChoose)
						{
							FirstAIStateChoose = false;
							bool idle_attack = Random.value < 0.3f;
							switch (_EnemyCategory)
							{
							case eEnemyCategory.boss: 
							case eEnemyCategory.elite:
								idle_attack = false;
								break;
							}

							if (idle_attack)
							{
								AI_TargetPos = new Vector3( AI_TargetOpponent.transform.position.x, AI_TargetOpponent.transform.position.y, AI_TargetOpponent.transform.position.z);
								// The point is placed on the far side of the opponent. For
								// example, with self x 0, opponent x 5 and a distance plus random
								// of 2.5, the sign is -1, the negated offset is +2.5, and the
								// target x is 7.5.
								float horizontal = Mathf.Sign(transform.position.x - AI_TargetPos.x) * (GetAttackMaxDistance() + Random.Range(0f, 1f));
								horizontal = -horizontal;
								AI_TargetPos.x += horizontal;
								
								
								float vertical = 0;
								if (AI_TargetOpponent is CharacterEntity)
								{
									if ((AI_TargetOpponent as CharacterEntity).HasRangedWeaponInHand())
									{
										vertical = AI_TargetOpponent is PlayerEntity ? Constants._PlayerInteractionDistanceZ : Constants._EntityInteractionDistanceZ;
									}
								}
								// The Z offset picks a random side with a size between vertical
								// and vertical plus up to 2. That base is the interaction Z
								// distance only when the opponent holds a ranged weapon.
								AI_TargetPos.z += (Random.value < 0.5f ? 1 : -1) * Random.Range(vertical, vertical + Random.Range(0f, 2f));
								
								bool run = false;
								if (WeaponItemInHandEntity)
								{
									if (_Animator.HasState(0, WeaponItemInHandEntity.Get_CharacterAnim_Hash_run()))
									{
										run = true;
									}
								}
								else if (_Animator.HasState(0, CharacterEntity._Hash_run))
								{
									run = true;
								}
								// Running needs a run animation, weapon-specific when armed, and a
								// positive run speed. The enemy faces the point and runs with
								// move-back off. Otherwise it walks with move-back allowed for
								// this entity.
								if (run && GetRunSpeed() > 0)
								{
									//Flip
									float horizontal_dir = transform.position.x - AI_TargetPos.x;
									if ((horizontal_dir > 0 && GetFacingRight()) || (horizontal_dir < 0 && !GetFacingRight()))
									{
										Flip();
									}
									
									MoveBackModeEnabled = false;
									SetAIState(eAIState.move_to_pos);
									MoveBackModeEnabled = false;
									StartRunning();
								}
								else
								{
									// Setting the flag again after SetAIState is needed because
									// Enter_AI_move_to_pos resets MoveBackModeEnabled to false.
									MoveBackModeEnabled = MoveBackModeAllowedForThisEntity;
									SetAIState(eAIState.move_to_pos);
									MoveBackModeEnabled = MoveBackModeAllowedForThisEntity;

								}
								return true;
							}
						}
						
						//Attack Opponent
						SetAIState(eAIState.move_to_attack_distance);
					}
					return true;
				}
			}
			
		}
		else if (AI_MyEnemies.Length > 0)
		{
			//Look for nearby enemies
			AI_TargetOpponent = AI_FindClosestEnemy(0.7f*AI_guard_position_AttackAreaRadius, false, AI_guard_position);
			// AI_TargetOpponent is overwritten even when no enemy lies within 0.7 of the attack
			// radius around the anchor.
			if (AI_TargetOpponent)
			{
				if (NeedUnarmedAttackRun())
				{
					ChooseAIState();
				}
				else
				{
					//Attack Opponent
					SetAIState(eAIState.move_to_attack_distance);
				}
				return true;
			}
		}
		
		return false;
	}
	
	void Enter_AI_maul()
	{
		if (OnAIStateEnter())
		{
			// The maul animation starts only when the current animation is not idle. The current
			// position becomes the anchor for the opponent scan.
			if ( _AnimState != eAnimState.idle )
				SetAnimState(eAnimState.maul);
			
			LastPosForAIMovement = new Vector3(Constants.GroundPosInvalid, Constants.GroundPosInvalid, Constants.GroundPosInvalid);
			AI_maul_position = transform.position;
			AI_TargetPos = Vector3.zero;
			MoveBackModeEnabled = false;
		}
	}
	
	void Exit_AI_maul()
	{
		AI_maul_position = Vector3.zero;
	}
	
	protected void Update_idle_AI_maul()
	{		
		ChooseAIState();
	}

	/// <summary>
	/// Same player scan and flanking roll as the guard state, but around the maul anchor and
	/// radius, without the boss and elite exclusion, and without searching other enemies.
	/// </summary>
	bool IsOpponentNearToAttack_AI_maul_position()
	{
		if (AI_PlayerIsMyEnemy)
		{
			//Look for nearby players
			foreach(PlayerEntity player in MapData._Players)
			{
				if (!player.IsDamageable(this)) continue;
				
				if (AreWeInSameTeam(player))
					continue;
				
				DiffVector2.x = player.transform.position.x - AI_maul_position.x;
				DiffVector2.y = player.transform.position.z - AI_maul_position.z;
				
				if (DiffVector2.sqrMagnitude < AI_maul_AttackAreaRadius*AI_maul_AttackAreaRadius)
				{
					AI_TargetOpponent = player;
					
					if (NeedUnarmedAttackRun())
					{
						ChooseAIState();
					}
					else
					{
						//Idle Attack
						if (FirstAIStateChoose)
						{
							FirstAIStateChoose = false;
							bool idle_attack = Random.value < 0.3f;

							if (idle_attack)
							{
								AI_TargetPos = new Vector3( AI_TargetOpponent.transform.position.x, AI_TargetOpponent.transform.position.y, AI_TargetOpponent.transform.position.z);
								float horizontal = Mathf.Sign(transform.position.x - AI_TargetPos.x) * (GetAttackMaxDistance() + Random.Range(0f, 1f));
								horizontal = -horizontal;
								AI_TargetPos.x += horizontal;
								
								
								float vertical = 0;
								if (AI_TargetOpponent is CharacterEntity)
								{
									if ((AI_TargetOpponent as CharacterEntity).HasRangedWeaponInHand())
									{
										vertical = AI_TargetOpponent is PlayerEntity ? Constants._PlayerInteractionDistanceZ : Constants._EntityInteractionDistanceZ;
									}
								}
								AI_TargetPos.z += (Random.value < 0.5f ? 1 : -1) * Random.Range(vertical, vertical + Random.Range(0f, 2f));
								
								bool run = false;
								if (WeaponItemInHandEntity)
								{
									if (_Animator.HasState(0, WeaponItemInHandEntity.Get_CharacterAnim_Hash_run()))
									{
										run = true;
									}
								}
								else if (_Animator.HasState(0, CharacterEntity._Hash_run))
								{
									run = true;
								}
								if (run && GetRunSpeed() > 0)
								{
									//Flip
									float horizontal_dir = transform.position.x - AI_TargetPos.x;
									if ((horizontal_dir > 0 && GetFacingRight()) || (horizontal_dir < 0 && !GetFacingRight()))
									{
										Flip();
									}
									
									MoveBackModeEnabled = false;
									SetAIState(eAIState.move_to_pos);
									MoveBackModeEnabled = false;
									StartRunning();
								}
								else
								{
									MoveBackModeEnabled = MoveBackModeAllowedForThisEntity;
									SetAIState(eAIState.move_to_pos);
									MoveBackModeEnabled = MoveBackModeAllowedForThisEntity;
									
								}
								return true;
							}
						}
						
						//Attack Opponent
						SetAIState(eAIState.move_to_attack_distance);
					}
					return true;
				}
			}
			
		}
		
		return false;
	}

	protected override void Update_maul()
	{
		// The opponent scan runs only on every 30th frame.
		if (Time.frameCount % 30 != 0)
			return;
		
		if (IsOpponentNearToAttack_AI_maul_position())
		{
			return;
		}
	}
	
	void Enter_AI_create_spell()
	{
		if (OnAIStateEnter())
		{
			// The enemy stays unstoppable while casting, and spell selection restarts at the first
			// entry.
			SetUnstoppable(true);
			SpellsSelectionIdx = 0;
			SetAnimState(eAnimState.create_spell);
		}
	}
	
	void Exit_AI_create_spell()
	{
		if (OnAIStateExit())
		{
			SetUnstoppable(false);
		}
	}
	
	protected void Update_idle_AI_create_spell()
	{
		ChooseAIState();
	}
	
	
	//Hang_AI
	void Enter_AI_hang_attack()
	{
		// Picks a random player when there is no target, then faces it. Starting more than
		// EntityCreateYFromGround minus 1 above GroundPos.y selects hang_down, and anything lower
		// selects hang_up.
		if (OnAIStateEnter())
		{
			if (AI_TargetOpponent == null)
				AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
			
			if (AI_TargetOpponent != null)
			{
				float horizontal = transform.position.x - AI_TargetOpponent.transform.position.x;
				if ((horizontal > 0 && GetFacingRight()) || (horizontal < 0 && !GetFacingRight()))
				{
					Flip();
				}
			}

			if (transform.position.y > GroundPos.y + (Constants.EntityCreateYFromGround - 1.0f))
			{
				SetAnimState(eAnimState.hang_down);
			}
			else SetAnimState(eAnimState.hang_up);
		}
	}
	
	void Exit_AI_hang_attack()
	{
		if (OnAIStateExit())
		{
		}
	}
	
	protected void Update_idle_AI_hang_attack()
	{
		ChooseAIState();
	}	
	
	
	
	
	
	
	
	//Drone_AI
	void Enter_AI_drone_control()
	{
		// Uses the same targeting and facing as the hang state, then plays the drone call
		// animation.
		if (OnAIStateEnter())
		{
			if (AI_TargetOpponent == null)
				AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
			
			if (AI_TargetOpponent != null)
			{
				float horizontal = transform.position.x - AI_TargetOpponent.transform.position.x;
				if ((horizontal > 0 && GetFacingRight()) || (horizontal < 0 && !GetFacingRight()))
				{
					Flip();
				}
			}
			SetAnimState(eAnimState.drone_call);
		}
	}
	
	void Exit_AI_drone_control()
	{
		if (OnAIStateExit())
		{

		}
	}
	
	protected void Update_idle_AI_drone_control()
	{
		ChooseAIState();
	}









	//Weapon deploy AI

	void Enter_AI_deploy_weapon()
	{
		// Uses the same targeting and facing as the hang state, then plays the special weapon
		// deploy animation.
		if (OnAIStateEnter())
		{
			if (AI_TargetOpponent == null)
				AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
			
			if (AI_TargetOpponent != null)
			{
				float horizontal = transform.position.x - AI_TargetOpponent.transform.position.x;
				if ((horizontal > 0 && GetFacingRight()) || (horizontal < 0 && !GetFacingRight()))
				{
					Flip();
				}
			}
			SetAnimState(eAnimState.special_weapon_deploy);
		}
	}
	
	void Exit_AI_deploy_weapon()
	{
		if (OnAIStateExit())
		{

		}
	}
	
	protected void Update_idle_AI_deploy_weapon()
	{
		ChooseAIState();
	}



}
