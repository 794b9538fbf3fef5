/*
 * Runs the player's execution finisher and spell casting from animation-state callbacks.
 * Enter_execute claims the nearby executable enemy, takes it and the player off the map lists,
 * places and faces the player, then schedules StartEnemyExecution with Invoke. That method turns
 * the enemy, may swap it for a chainsaw or sword variant held in CuttedHalfExecutableEntity, and
 * plays effects. Exit_execute kills whichever of the two is set, restores lists and sorting, then
 * heals and recharges spells. OnCreateSpellEarly and OnCreateSpell dispatch on the selected spell
 * ID, set SpellCreatedEarly or SpellCreated and reset that spell's timer; multi-part spells keep
 * position, prefab and facing in fields for delayed Invoke calls.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class PlayerEntity : CharacterEntity
{
	protected override void Enter_execute()
	{
		// The whole setup runs only when OnAnimStateEnter returns true.
		if (OnAnimStateEnter())
		{
			// Pick up ExecutableEntityNearby
			ExecutableEntity = ExecutableEntityNearby;

			// Manage UIs
			ExecutionButtonUI.SetVisible(false);

			// Remove ExecutableEntity from the executable entity list.
			MapData.GetExecutableEnemies().Remove(ExecutableEntity);

			// Reset
			CuttedHalfExecutableEntity = null;
			// These are cleared so Exit_execute falls back to ExecutableEntity unless
			// StartEnemyExecution creates a cut replacement for this execution.
			CuttedHalfExecutableEntity_EnemyCategory = EnemyEntity.eEnemyCategory.undefined;
			CuttedHalfExecutableEntity_EnemyType = GameManager.eEnemyType.invalid;

			// Remove from the list to avoid MatchTarget changes in other possible states.
			MapData.RemoveDamageableEntity (this);
			ExecutableEntity.SetExecutionStarted ();

			// Set Animator
			ExecuteAnimParameters animParameters = new ExecuteAnimParameters ();
			// Animation IDs, distances and offsets all come from the target's execution category
			// string, filled into animParameters.
			GetExecuteAnimParameters (ExecutableEntity._ExecutionCategory, animParameters);

			// A positive diffPosX means the enemy is to the player's right. The player turns to
			// face it, and ExecutionPos.x is clamped so the gap lies between MinDistance and
			// MaxDistance. Example: enemy at x=10, player at x=9.5, MinDistance 1.5 gives
			// ExecutionPos.x = 8.5.
			float diffPosX = ExecutableEntity.transform.position.x - transform.position.x;
			ExecutionPos = transform.position;
			if (0 < diffPosX) {
				if (!GetFacingRight ()) {
					Flip ();
				}
				if (diffPosX < animParameters.MinDistance) {
					ExecutionPos = new Vector3 (ExecutableEntity.transform.position.x - animParameters.MinDistance, ExecutionPos.y, ExecutionPos.z);
				}
				else if(animParameters.MaxDistance < diffPosX)
				{
					ExecutionPos = new Vector3 (ExecutableEntity.transform.position.x - animParameters.MaxDistance, ExecutionPos.y, ExecutionPos.z);
				}
			} else {
				// A diffPosX of exactly zero also lands here, so the player faces left and is
				// placed at enemy x + MinDistance.
				if (GetFacingRight ()) {
					Flip ();
				}
				if (Mathf.Abs(diffPosX) < animParameters.MinDistance) {
					ExecutionPos = new Vector3 (ExecutableEntity.transform.position.x + animParameters.MinDistance, ExecutionPos.y, ExecutionPos.z);
				}
				else if(animParameters.MaxDistance < Mathf.Abs(diffPosX))
				{
					ExecutionPos = new Vector3 (ExecutableEntity.transform.position.x + animParameters.MaxDistance, ExecutionPos.y, ExecutionPos.z);
				}
			}

			// With PlayerUseEnemyZY the player takes the enemy's y and its z plus
			// PlayerUseEnemyZYPlayerDeltaZ; otherwise the player's own y and z stay.
			ExecutionPos = new Vector3
				(
					ExecutionPos.x, 
					animParameters.PlayerUseEnemyZY ? ExecutableEntity.transform.position.y : ExecutionPos.y,
					animParameters.PlayerUseEnemyZY ? ExecutableEntity.transform.position.z + animParameters.PlayerUseEnemyZYPlayerDeltaZ : ExecutionPos.z
				);
			// ExecutionPos is kept in a field because StartEnemyExecution measures the enemy's
			// side from it rather than from the transform that MatchTarget moves.
			MatchTarget (ExecutionPos, 0.3f, true, GroundUnit);
			// When the player shares the enemy's exact z, unique sorting is turned off.
			// StartEnemyExecution applies the same test to the enemy, and Exit_execute sets it
			// back to true.
			if (animParameters.PlayerUseEnemyZY && animParameters.PlayerUseEnemyZYPlayerDeltaZ == 0) {
				UniqueSortingOrder = false;
			}
			SetSortingOrder (ExecutionPos.z);
			AnimatorPlay (animParameters.PlayerAnimID, 0, 0);
			// Invoke finds the method by name, so this string must match StartEnemyExecution
			// exactly. Unity's Invoke delay follows Time.timeScale.
			Invoke ("StartEnemyExecution", animParameters.EnemyAnimationDelay);

			// Camera Animation
			GameManager._Instance.DoCameraAnimation (this, CameraScript.eCameraAnimationPriority.execution, animParameters.CameraAnimID, ExecutableEntity.transform.position);

			// Blood
			if (WeaponItemInHandEntity) {
				// The loop started here is stopped in Exit_execute.
				WeaponItemInHandEntity.PlayWeaponAttackEffectLoop ();
			}

			// Player Voice
			if (0.8f > Random.value) {
				// Random.value lies in [0,1], so the laugh plays about 80% of the time. The int
				// Random.Range(1, 3) excludes 3, so the suffix is 1 or 2. Other player IDs play
				// nothing.
				switch (_PlayerStringID) {
				case ePlayerStringID.punk_girl:
					SoundManager._Instance.PlaySfx (this.gameObject, SoundManager.eSfxCategory.player_voice, "punk_girl_laugh_"+Random.Range(1, 3), true, true);
					break;
				case ePlayerStringID.wheelchaired:
					SoundManager._Instance.PlaySfx (this.gameObject, SoundManager.eSfxCategory.player_voice, "wheelchaired_laugh_"+Random.Range(1, 3), true, true);
					break;
				}
			}
		}
	}

	protected override void Exit_execute()
	{
		// All teardown runs only when OnAnimStateExit returns true.
		if (OnAnimStateExit())
		{
			// Back to the undamageable list.
			MapData.AddDamageableEntity (this);
			// This undoes the sorting change Enter_execute may have made.
			UniqueSortingOrder = true;
			SetSortingOrder (transform.position.z);

			// ZeroHP
			DamageableEntity itemDropsEntity = null;
			// The cut replacement takes priority because StartEnemyExecution destroys and nulls
			// ExecutableEntity when it spawns one. Category and type are then read from fields
			// copied before that destroy.
			EnemyEntity.eEnemyCategory itemDropsEnemyCategory = EnemyEntity.eEnemyCategory.undefined;
			GameManager.eEnemyType itemDropsEnemyType = GameManager.eEnemyType.invalid;
			if (CuttedHalfExecutableEntity != null) {
				itemDropsEntity = CuttedHalfExecutableEntity;
				itemDropsEnemyCategory = CuttedHalfExecutableEntity_EnemyCategory;
				itemDropsEnemyType = CuttedHalfExecutableEntity_EnemyType;
			} else {
				itemDropsEntity = ExecutableEntity;
				itemDropsEnemyCategory = ExecutableEntity._EnemyCategory;
				itemDropsEnemyType = ExecutableEntity._EnemyType;
			}

			// Death handling is skipped when the chosen entity is null.
			if (itemDropsEntity != null) {
				// HP is forced to zero, then drops use the player's modified luck, the player is
				// recorded as attacker, MapData counts the death and the body fades over 5.0.
				itemDropsEntity._CurrentHP = 0;

				itemDropsEntity.DoHPZeroItemDrops_EnemyEntity (GetModifiedLuck(), itemDropsEnemyCategory);
				itemDropsEntity.DoHPZeroAttackerSet_EnemyEntity (this);
				MapData.EnemyDied (itemDropsEnemyCategory, itemDropsEnemyType);
				itemDropsEntity.FadeOutAndDestroy (5.0f);

				// We can destroy this entity from he list, to avoid update dead entity logics.
				// But let this keep it still alive to apply damage.
				// Will decide to erase it from the list and revert back when the new state is started.
				MapData.AddDamageableEntity (itemDropsEntity);
				// This restores the sorting the enemy side may have lost through
				// UniqueSortingOrder = false.
				itemDropsEntity.UniqueSortingOrder = true;
				itemDropsEntity.SetSortingOrder (itemDropsEntity.transform.position.z);
			}

			// Reset time scale, if requested
			GameManager._Instance.ResetTimeScale ();

			// Abilities
			int newHp = 0;
			// newHp adds sadist's 50 to at most one soul ability, since the else-if chain stops at
			// the first unlocked: team soul 20, then steal soul tiers 15, 10, 5. Example: sadist
			// plus steal_soul_2 heals 60.
			if (GetTrait (Entity.eTrait.sadist)) {
				newHp = newHp + 50;
			}
			if (IsAbilityUnlocked (ItemEntity.eBluePrintType.ability_team_soul)) {
				PlayEffect ("ability_team_soul", GetFacingRight (), true);
				newHp = newHp + 20;
				// Team soul also heals every other player above zero HP by 50/10, which is integer
				// 5.
				for (int i = 0; i < MapData._Players.Count; i++) {
					if (MapData._Players [i] == this)
						continue;
					if (MapData._Players [i]._CurrentHP <= 0)
						continue;
					MapData._Players [i].PlayEffect ("ability_team_soul", MapData._Players [i].GetFacingRight (), true);
					MapData._Players[i].Heal (50/10);
				}
			} 
			else if (IsAbilityUnlocked (ItemEntity.eBluePrintType.ability_steal_soul_3)) {
				PlayEffect ("ability_steal_soul", GetFacingRight (), true);
				newHp = newHp + 15;
			} 
			else if (IsAbilityUnlocked (ItemEntity.eBluePrintType.ability_steal_soul_2)) {
				PlayEffect ("ability_steal_soul", GetFacingRight (), true);
				newHp = newHp + 10;
			} 
			else if (IsAbilityUnlocked (ItemEntity.eBluePrintType.ability_steal_soul_1)) {
				PlayEffect ("ability_steal_soul", GetFacingRight (), true);
				newHp = newHp + 5;
			}
			// Heal is called only when some bonus applied.
			if (newHp > 0) {
				Heal (newHp);
			}

			// Spell boost
			DoSpellBoostRecharge ();

			// Blood
			if (WeaponItemInHandEntity) {
				WeaponItemInHandEntity.StopWeaponAttackEffectLoop ();
			}
		}
	}

	/// <summary>
	/// This runs only via the delayed Invoke from Enter_execute and relies on ExecutableEntity
	/// still being set at that point.
	/// </summary>
	private void StartEnemyExecution()
	{
		// Decelerate time scale, if requested for Last enemy death.
		if (1 == MapData.NumCreatedEnemies) {
			// With one created enemy left, time slows; Exit_execute's ResetTimeScale restores it.
			GameManager._Instance.SetTimeScale (Constants.LastEnemyDieAnimationSlowTimeScale);
		}

		// Details
		if (WeaponItemInHandEntity) {
			WeaponItemInHandEntity.ShowBloodySprites ();
		}

		// Parameters are fetched again because Enter_execute's animParameters was a local.
		ExecuteAnimParameters animParameters = new ExecuteAnimParameters ();
		GetExecuteAnimParameters (ExecutableEntity._ExecutionCategory, animParameters);

		// Set Animator
		float diffPosX = ExecutableEntity.transform.position.x - ExecutionPos.x; // Since it's data corrupted by MatchTarget()
		// The enemy ends up facing the player unless EnemyReverseFacing is set, in which case it
		// faces away. It is then moved EnemyDeltaX further out on its own side, rightward here.
		if (0 < diffPosX) {
			if (ExecutableEntity.GetFacingRight ()) {
				if (!animParameters.EnemyReverseFacing) {
					ExecutableEntity.Flip ();
				}
			} else {
				if (animParameters.EnemyReverseFacing) {
					ExecutableEntity.Flip ();
				}
			}
			// Example: enemy at x=10 with EnemyDeltaX 0.5 ends at 10.5.
			ExecutableEntity.transform.position = new Vector3 (ExecutableEntity.transform.position.x + animParameters.EnemyDeltaX, ExecutableEntity.transform.position.y, ExecutableEntity.transform.position.z);
			if (animParameters.PlayerUseEnemyZY && animParameters.PlayerUseEnemyZYPlayerDeltaZ == 0) {
				ExecutableEntity.UniqueSortingOrder = false;
			}
			ExecutableEntity.SetSortingOrder (ExecutableEntity.transform.position.z);
		} else {
			// This mirrors the case above for an enemy at or left of ExecutionPos, shifting it
			// left by EnemyDeltaX.
			if (!ExecutableEntity.GetFacingRight ()) {
				if (!animParameters.EnemyReverseFacing) {
					ExecutableEntity.Flip ();
				}
			} else {
				if (animParameters.EnemyReverseFacing) {
					ExecutableEntity.Flip ();
				}
			}
			ExecutableEntity.transform.position = new Vector3 (ExecutableEntity.transform.position.x - animParameters.EnemyDeltaX, ExecutableEntity.transform.position.y, ExecutableEntity.transform.position.z);
			if (animParameters.PlayerUseEnemyZY && animParameters.PlayerUseEnemyZYPlayerDeltaZ == 0) {
				ExecutableEntity.UniqueSortingOrder = false;
			}
			ExecutableEntity.SetSortingOrder (ExecutableEntity.transform.position.z);
		}

		// Chainsaw attack, if any
		string execution_category = ExecutableEntity._ExecutionCategory;
		// These are cleared again so only this execution's swap, if any, reaches Exit_execute.
		CuttedHalfExecutableEntity = null;
		CuttedHalfExecutableEntity_EnemyCategory = EnemyEntity.eEnemyCategory.undefined;
		CuttedHalfExecutableEntity_EnemyType = GameManager.eEnemyType.invalid;
		// The chainsaw swap needs a chainsaw in hand and an ExecutedChainsawPrefab on the target.
		// The prefab spawns at the enemy's pose and copies its layer, reward flag, category, type,
		// facing and sorting. The original is then destroyed and dropped.
		if (WeaponItemInHandEntity && ItemEntity.eItemType.chainsaw == WeaponItemInHandEntity._ItemType && null != ExecutableEntity.ExecutedChainsawPrefab) { // chainsaw will damage target fatally like as instant death
			GameObject enemy_go = GameManager._Instance.CreateGameObject (ExecutableEntity.ExecutedChainsawPrefab,
				ExecutableEntity.transform.position, ExecutableEntity.transform.rotation, GameManager.eParentType.mapdata, MapData);
			CuttedHalfExecutableEntity = enemy_go.GetComponent<DamageableEntity>();
			// Team leader must be set before Initialize, matching the order used for spell
			// entities below.
			CuttedHalfExecutableEntity.SetTeamLeaderEntity (GetTeamLeaderEntity ()); // Although very rare case, but if this is a summoned enemy's execution (ex, zombie on the ground executed by player) we need to pass team leader.
			CuttedHalfExecutableEntity.Initialize ();
			CuttedHalfExecutableEntity.gameObject.layer = ExecutableEntity.gameObject.layer;
			CuttedHalfExecutableEntity.NeedExtraRewardWhenDie = ExecutableEntity.NeedExtraRewardWhenDie;
			CuttedHalfExecutableEntity_EnemyCategory = ExecutableEntity._EnemyCategory;
			CuttedHalfExecutableEntity_EnemyType = ExecutableEntity._EnemyType;
			if (ExecutableEntity.GetFacingRight () != CuttedHalfExecutableEntity.GetFacingRight ()) {
				CuttedHalfExecutableEntity.Flip ();
			}
			if (animParameters.PlayerUseEnemyZY && animParameters.PlayerUseEnemyZYPlayerDeltaZ == 0) {
				CuttedHalfExecutableEntity.UniqueSortingOrder = false;
			}
			CuttedHalfExecutableEntity.SetSortingOrder (CuttedHalfExecutableEntity.transform.position.z);
			// 'CuttedHalfExecutableEntity' will substitute 'ExecutableEntity' after like spawned friendly unit, assigned as 'ExecutableEntity' so we need to know the info before destroy.
			Destroy (ExecutableEntity.gameObject);
			// From here ExecutableEntity is null, so the rest of this method and Exit_execute work
			// through CuttedHalfExecutableEntity.
			ExecutableEntity = null;

			// Animator speed is set to 1 before the enemy animation is played on the new entity.
			CuttedHalfExecutableEntity.SetAnimatorSpeed (1);
			CuttedHalfExecutableEntity.AnimatorPlay (animParameters.EnemyAnimID, 0, 0);
		} else if (WeaponItemInHandEntity && ItemEntity.eItemType.sword == WeaponItemInHandEntity._ItemType && null != ExecutableEntity.ExecutedSwordPrefab) { // sword will damage target fatally like as instant death
			GameObject enemy_go = GameManager._Instance.CreateGameObject (ExecutableEntity.ExecutedSwordPrefab,
				ExecutableEntity.transform.position, ExecutableEntity.transform.rotation, GameManager.eParentType.mapdata, MapData);
			CuttedHalfExecutableEntity = enemy_go.GetComponent<DamageableEntity>();
			CuttedHalfExecutableEntity.SetTeamLeaderEntity (GetTeamLeaderEntity ()); // Although very rare case, but if this is a summoned enemy's execution (ex, zombie on the ground executed by player) we need to pass team leader.
			CuttedHalfExecutableEntity.Initialize ();
			CuttedHalfExecutableEntity.gameObject.layer = ExecutableEntity.gameObject.layer;
			CuttedHalfExecutableEntity.NeedExtraRewardWhenDie = ExecutableEntity.NeedExtraRewardWhenDie;
			CuttedHalfExecutableEntity_EnemyCategory = ExecutableEntity._EnemyCategory;
			CuttedHalfExecutableEntity_EnemyType = ExecutableEntity._EnemyType;
			if (ExecutableEntity.GetFacingRight () != CuttedHalfExecutableEntity.GetFacingRight ()) {
				CuttedHalfExecutableEntity.Flip ();
			}
			if (animParameters.PlayerUseEnemyZY && animParameters.PlayerUseEnemyZYPlayerDeltaZ == 0) {
				CuttedHalfExecutableEntity.UniqueSortingOrder = false;
			}
			CuttedHalfExecutableEntity.SetSortingOrder (CuttedHalfExecutableEntity.transform.position.z);
			// 'CuttedHalfExecutableEntity' will substitute 'ExecutableEntity' after like spawned friendly unit, assigned as 'ExecutableEntity' so we need to know the info before destroy.
			Destroy (ExecutableEntity.gameObject);
			ExecutableEntity = null;

			CuttedHalfExecutableEntity.SetAnimatorSpeed (1);
			CuttedHalfExecutableEntity.AnimatorPlay (animParameters.EnemyAnimID, 0, 0);
		}
		// Others, simple execution
		else {
			// Without a matching weapon and prefab, the original enemy itself plays the execution
			// animation.
			ExecutableEntity.SetAnimatorSpeed (1);
			ExecutableEntity.AnimatorPlay (animParameters.EnemyAnimID, 0, 0);
		}

		// Effects go to whichever entity survived the swap.
		DamageableEntity executionParticleEntity = CuttedHalfExecutableEntity != null ? CuttedHalfExecutableEntity : ExecutableEntity;
		// Execution effect prefabs
		if (_PlayerStringID == ePlayerStringID.punk_girl) {
			// Only categories "e1", "e2" and "e3" for these two player IDs play effects; the
			// weapon's item type is passed, or unarmed when nothing is held.
			if (execution_category == "e1") {
				executionParticleEntity.PlayExecuteEffects_punk_girl_e1 (WeaponItemInHandEntity ? WeaponItemInHandEntity._ItemType : ItemEntity.eItemType.unarmed);
			} else if (execution_category == "e2") {
				executionParticleEntity.PlayExecuteEffects_punk_girl_e2 (WeaponItemInHandEntity ? WeaponItemInHandEntity._ItemType : ItemEntity.eItemType.unarmed);
			} else if (execution_category == "e3") {
				executionParticleEntity.PlayExecuteEffects_punk_girl_e3 (WeaponItemInHandEntity ? WeaponItemInHandEntity._ItemType : ItemEntity.eItemType.unarmed);
			}
		} else if (_PlayerStringID == ePlayerStringID.wheelchaired) {
			if (execution_category == "e1") {
				executionParticleEntity.PlayExecuteEffects_wheelchaired_e1 (WeaponItemInHandEntity ? WeaponItemInHandEntity._ItemType : ItemEntity.eItemType.unarmed);
			} else if (execution_category == "e2") {
				executionParticleEntity.PlayExecuteEffects_wheelchaired_e2 (WeaponItemInHandEntity ? WeaponItemInHandEntity._ItemType : ItemEntity.eItemType.unarmed);
			} else if (execution_category == "e3") {
				executionParticleEntity.PlayExecuteEffects_wheelchaired_e3 (WeaponItemInHandEntity ? WeaponItemInHandEntity._ItemType : ItemEntity.eItemType.unarmed);
			}
		}
	}

	protected override void Enter_create_spell_OnAnimStateEnter()
	{
		// Player Voice
		switch (_PlayerStringID) {
		case ePlayerStringID.punk_girl:
			// punk_girl uses the character sfx category with a fixed name, while wheelchaired uses
			// player_voice with a suffix of 1 to 5 from Random.Range(1, 6).
			SoundManager._Instance.PlaySfx (this.gameObject, SoundManager.eSfxCategory.character, "punk_girl_create_spell", true, true);
			break;
		case ePlayerStringID.wheelchaired:
			SoundManager._Instance.PlaySfx (this.gameObject, SoundManager.eSfxCategory.player_voice, "wheelchaired_create_spell_"+Random.Range(1, 6), true, true);
			break;

		}

		// We will consume mana at the end (after the executions)
		PlayEffect ("spell_activated", GetFacingRight (), true);
		// Holding skill_crystal heals 2 at the start of every cast.
		if (HasPassiveItem (ItemEntity.ePassiveType.skill_crystal)) {
			Heal (2);
		}
		// Invincibility consume
		if (GetExtraStatistic(Entity.eExtraStatistic.invincibility)) {
			// An active invincibility extra statistic is spent by casting.
			DoExtraStatistic (Entity.eExtraStatistic.invincibility);
		}

		// Both flags start false, so the exit handler can tell whether either create call spawned
		// anything.
		SpellCreated = false;
		SpellCreatedEarly = false;
	}

	protected override void Exit_create_spell_OnAnimStateExit()
	{
		// If the animation ended with no spell spawned, the cast voice is stopped.
		if (!SpellCreated && !SpellCreatedEarly) {
			// Player Voice
			switch (_PlayerStringID)
			{
			case ePlayerStringID.punk_girl:
				SoundManager._Instance.StopSfx (this.gameObject, "punk_girl_create_spell", false);
				break;
			case ePlayerStringID.wheelchaired:
				SoundManager._Instance.StopSfx (this.gameObject, "wheelchaired_create_spell_"+Random.Range(1, 6), false);
				break;
			}
		}

		// Flags are cleared so the next cast starts fresh.
		SpellCreated = false;
		SpellCreatedEarly = false;
	}

	private void OnCreateSpellEarly()
	{
		// These three guards make a call during an invalid or changing animator state a no-op, so
		// nothing spawns and no timer resets.
		if (!IsCurrentAnimatorNameHashValid()) {
			return;
		}
		if (IsAnimStateChanging ()) {
			return;
		}
		if (IsAnimStateChangedSinceLateUpdate()) {
			return;
		}

		SpellCreatedEarly = false;

		// Only these six spell IDs spawn early; any other ID leaves SpellCreatedEarly false and is
		// left to OnCreateSpell.
		switch (SpellsSelection [SpellsSelectionIdx].SpellParameters.SpellProperty.SpellID) {
		// spells need to execute earlier
		case GameManager.eSpellID.music_box:
			SpellCreatedEarly = true;
			OnCreateSpell_music_box ();
			break;
		case GameManager.eSpellID.oil_bomb:
			SpellCreatedEarly = true;
			OnCreateSpell_oil_bomb ();
			break;
		case GameManager.eSpellID.buzz_saw:
			SpellCreatedEarly = true;
			OnCreateSpell_buzz_saw ();
			break;
		case GameManager.eSpellID.bear_trap:
			SpellCreatedEarly = true;
			OnCreateSpell_bear_trap ();
			break;
		case GameManager.eSpellID.skeleton:
			SpellCreatedEarly = true;
			OnCreateSpell_skeleton ();
			break;
		case GameManager.eSpellID.reinforcement:
			SpellCreatedEarly = true;
			OnCreateSpell_reinforcement ();
			break;
		}

		// A spawned spell restarts its cooldown and shows both spell bars at 0 percent.
		if (SpellCreatedEarly) {
			// Reset time
			SpellsSelection [SpellsSelectionIdx].SpellParameters.ResetTime ();
			PlayerTopPanel.SetSpellBarPercent (SpellsSelectionIdx, 0); // Don't play flash
			PlayerSpellPanel.SetSpellBarPercent (SpellsSelectionIdx, 0); // Don't play flash
		}
	}

	private void OnCreateSpell()
	{
		// These are the same three animator guards as in OnCreateSpellEarly.
		if (!IsCurrentAnimatorNameHashValid()) {
			return;
		}
		if (IsAnimStateChanging ()) {
			return;
		}
		if (IsAnimStateChangedSinceLateUpdate()) {
			return;
		}

		SpellCreated = false;
		// Movement and block/roll input are re-enabled here, before dispatch, even if no spell
		// matches.
		MoveEnabled = true;
		CheckPlayerInputBlockAndRollEnabled = true;

		// IDs not listed leave SpellCreated false, so the timer and bars are left unchanged.
		switch (SpellsSelection [SpellsSelectionIdx].SpellParameters.SpellProperty.SpellID) {
		case GameManager.eSpellID.acid_cyclone:
			SpellCreated = true;
			OnCreateSpell_acid_cyclone ();
			break;
		case GameManager.eSpellID.drone_attack: // Needs to create immediately
			SpellCreated = true;
			OnCreateSpell_drone_attack ();
			break;
		case GameManager.eSpellID.eagle_attack: // Needs to create immediately
			SpellCreated = true;
			OnCreateSpell_eagle_attack ();
			break;
		case GameManager.eSpellID.electric_aura:
			SpellCreated = true;
			OnCreateSpell_electric_aura ();
			break;
		case GameManager.eSpellID.barbed_wire:
			SpellCreated = true;
			OnCreateSpell_barbed_wire ();
			break;
		case GameManager.eSpellID.meteor_shower:
			SpellCreated = true;
			OnCreateSpell_meteor_shower ();
			break;
		case GameManager.eSpellID.lightning:
			SpellCreated = true;
			OnCreateSpell_lightning ();
			break;
		case GameManager.eSpellID.fallen_arrows:
			SpellCreated = true;
			OnCreateSpell_fallen_arrows ();
			break;
		case GameManager.eSpellID.shield:
			SpellCreated = true;
			OnCreateSpell_shield ();
			break;
		case GameManager.eSpellID.supply:
			SpellCreated = true;
			OnCreateSpell_supply ();
			break;
		case GameManager.eSpellID.curse_of_chief:
			SpellCreated = true;
			OnCreateSpell_curse_of_chief ();
			break;
		case GameManager.eSpellID.weak:
			SpellCreated = true;
			OnCreateSpell_weak ();
			break;
		case GameManager.eSpellID.vulnerable:
			SpellCreated = true;
			OnCreateSpell_vulnerable ();
			break;
		case GameManager.eSpellID.electric_orb:
			SpellCreated = true;
			OnCreateSpell_electric_orb ();
			break;
		case GameManager.eSpellID.snowstorm:
			SpellCreated = true;
			OnCreateSpell_snowstorm ();
			break;
		}

		if (SpellCreated) {
			SpellsSelection [SpellsSelectionIdx].SpellParameters.ResetTime ();
			PlayerTopPanel.SetSpellBarPercent (SpellsSelectionIdx, 0); // Don't play flash
			PlayerSpellPanel.SetSpellBarPercent (SpellsSelectionIdx, 0); // Don't play flash
		}
	}

	private void OnCreateSpell_acid_cyclone()
	{
		// Camera constant shake
		GameManager._Instance.DoCameraAnimation (this, CameraScript.eCameraAnimationPriority.spell, "cyclone");

		// The cyclone spawns 3 units ahead of the player at ground height. Example: x=4 facing
		// left gives x=1.
		GameObject spell_go = GameManager._Instance.CreateGameObject
			(SpellsSelection [SpellsSelectionIdx].SpellParameters.SpellProperty.SpellObjectPrefab,
				new Vector3(transform.position.x + 3 * (GetFacingRight() ? 1 : -1), GroundPos.y, transform.position.z), Quaternion.identity, GameManager.eParentType.mapdata, MapData);
		SpecialEntity spellEntity = spell_go.GetComponent<SpecialEntity>();
		spellEntity.SetTeamLeaderEntity (this);
		spellEntity.Initialize();
	}

	private void OnCreateSpell_drone_attack()
	{
		// The drone origin is 1 unit behind the player. It, the prefab and the facing are stored
		// so the delayed drones use cast-time values even if the player moves.
		SpellPosition_drone_attack = new Vector3 (transform.position.x + (GetFacingRight () ? -1 : 1), GroundPos.y + Constants.EntityCreateYFromGround, transform.position.z);
		SpellObjectPrefab_drone_attack = SpellsSelection [SpellsSelectionIdx].SpellParameters.SpellProperty.SpellObjectPrefab;
		SpellFacingRight_drone_attack = GetFacingRight ();

		Vector3 drone1Pos = SpellPosition_drone_attack;
		// The first drone is nudged 1 unit forward if blocked and spawned either way.
		if (MapData.IsBlock (drone1Pos, false)) {
			drone1Pos.x += 1 * (SpellFacingRight_drone_attack ? 1 : -1);
		}
		CreateSpell_drone_common (drone1Pos);

		// Four more drones follow at 0.15 to 0.50 delays through name-based Invoke.
		Invoke ("CreateSpell_drone_2", 0.15f);
		Invoke ("CreateSpell_drone_3", 0.30f);
		Invoke ("CreateSpell_drone_4", 0.40f);
		Invoke ("CreateSpell_drone_5", 0.50f);
	}

	private void CreateSpell_drone_common(Vector3 spellPos)
	{
		GameObject spell_go = GameManager._Instance.CreateGameObject (SpellObjectPrefab_drone_attack,
			spellPos,
			Quaternion.identity, GameManager.eParentType.mapdata, MapData);
		SpecialEntity spellEntity = spell_go.GetComponent<SpecialEntity>();
		spellEntity.SetTeamLeaderEntity (this);
		spellEntity.Initialize ();

		// Each drone is flipped to the facing stored at cast time, not the player's current
		// facing.
		if (spellEntity.GetFacingRight () != SpellFacingRight_drone_attack) {
			spellEntity.Flip ();
		}
	}

	private void CreateSpell_drone_2()
	{
		// Drone 2 starts 0.5 behind at z+1. If blocked it drops to z-0.5, then if still blocked
		// moves 1.5 forward; if still blocked it is skipped.
		Vector3 drone2Pos = new Vector3 (SpellPosition_drone_attack.x - 0.5f * (SpellFacingRight_drone_attack ? 1 : -1), SpellPosition_drone_attack.y, SpellPosition_drone_attack.z + 1);
		if (MapData.IsBlock (drone2Pos, false)) {
			drone2Pos.z = drone2Pos.z - 1.5f;
		}
		if (MapData.IsBlock (drone2Pos, false)) {
			drone2Pos.x += 1.5f * (SpellFacingRight_drone_attack ? 1 : -1);
		}
		if (!MapData.IsBlock (drone2Pos, false)) {
			CreateSpell_drone_common (drone2Pos);
		}
	}

	private void CreateSpell_drone_3()
	{
		// Drone 3 starts 1 ahead at z-1, tries z+0.5 if blocked, and is skipped if still blocked.
		Vector3 drone3Pos = new Vector3 (SpellPosition_drone_attack.x + 1 * (SpellFacingRight_drone_attack ? 1 : -1), SpellPosition_drone_attack.y, SpellPosition_drone_attack.z - 1);
		if (MapData.IsBlock (drone3Pos, false)) {
			drone3Pos.z = drone3Pos.z + 1.5f;
		}
		if (!MapData.IsBlock (drone3Pos, false)) {
			CreateSpell_drone_common (drone3Pos);
		}
	}

	private void CreateSpell_drone_4()
	{
		// Drone 4 starts 0.5 behind at z-3. If blocked it tries z+1.5, then 1.5 forward, and is
		// skipped if still blocked.
		Vector3 drone4Pos = new Vector3 (SpellPosition_drone_attack.x - 0.5f * (SpellFacingRight_drone_attack ? 1 : -1), SpellPosition_drone_attack.y, SpellPosition_drone_attack.z - 3);
		if (MapData.IsBlock (drone4Pos, false)) {
			drone4Pos.z = drone4Pos.z + 4.5f;
		}
		if (MapData.IsBlock (drone4Pos, false)) {
			drone4Pos.x += 1.5f * (SpellFacingRight_drone_attack ? 1 : -1);
		}
		if (!MapData.IsBlock (drone4Pos, false)) {
			CreateSpell_drone_common (drone4Pos);
		}
	}

	private void CreateSpell_drone_5()
	{
		// Drone 5 starts 1.5 ahead at z-2, tries z+1 if blocked, and is skipped if still blocked.
		Vector3 drone5Pos = new Vector3 (SpellPosition_drone_attack.x + 1.5f * (SpellFacingRight_drone_attack ? 1 : -1), SpellPosition_drone_attack.y, SpellPosition_drone_attack.z - 2);
		if (MapData.IsBlock (drone5Pos, false)) {
			drone5Pos.z = drone5Pos.z + 3f;
		}
		if (!MapData.IsBlock (drone5Pos, false)) {
			CreateSpell_drone_common (drone5Pos);
		}
	}

	private void OnCreateSpell_eagle_attack()
	{
		// The default landing spot is 2 units ahead. The nearest enemy within 7, if any, replaces
		// it.
		Vector3 predatorLandingPos = new Vector3 (transform.position.x + (GetFacingRight () ? 1 : -1) * 2, GroundPos.y, transform.position.z);
		DamageableEntity oldestEnemy = FindClosestEnemy_eagle_attack (7, predatorLandingPos);
		if (oldestEnemy) { // if at exact range
			predatorLandingPos = oldestEnemy.transform.position;
		}
		// GroundPos is recalculated for the landing point so the spawn height below uses that
		// ground.
		CalculateGroundPos(predatorLandingPos, false);

		// The eagle spawns 6 units behind the landing point at ground y plus
		// EntityCreateYFromGround.
		SpellPosition_eagle_attack = new Vector3 (predatorLandingPos.x - 6 * (GetFacingRight () ? 1 : -1), GroundPos.y + Constants.EntityCreateYFromGround, predatorLandingPos.z);
		SpellObjectPrefab_eagle_attack = SpellsSelection [SpellsSelectionIdx].SpellParameters.SpellProperty.SpellObjectPrefab;
		SpellFacingRight_eagle_attack = GetFacingRight ();

		CreateSpell_eagle_common (SpellPosition_eagle_attack);

		// Reset GroundPos (since CreateSpell_eagle_far/near hmaybe executed after the hero's z position is changed)
		CalculateGroundPos(transform.position, false);

		// Two more eagles follow at 0.25 and 0.50 from the stored fields.
		Invoke ("CreateSpell_eagle_far", 0.25f);
		Invoke ("CreateSpell_eagle_near", 0.50f);
	}

	private void CreateSpell_eagle_common(Vector3 spellPos)
	{
		GameObject spell_go = GameManager._Instance.CreateGameObject (SpellObjectPrefab_eagle_attack,
			spellPos,
			Quaternion.identity, GameManager.eParentType.mapdata, MapData);
		SpecialEntity spellEntity = spell_go.GetComponent<SpecialEntity>();
		spellEntity.SetTeamLeaderEntity (this);
		spellEntity.Initialize ();
		// The eagle sound plays on each spawned eagle's own object.
		SoundManager._Instance.PlaySfx (spell_go, SoundManager.eSfxCategory.other, "eagle", true, true);

		if (spellEntity.GetFacingRight () != SpellFacingRight_eagle_attack) {
			spellEntity.Flip ();
		}
	}

	private void CreateSpell_eagle_far()
	{
		// The far eagle is 1 behind the first at z+1; the near one, below, is 1 ahead at z-1.
		Vector3 farPos = new Vector3 (SpellPosition_eagle_attack.x - 1 * (SpellFacingRight_eagle_attack ? 1 : -1), SpellPosition_eagle_attack.y, SpellPosition_eagle_attack.z + 1);
		CreateSpell_eagle_common (farPos);
	}

	private void CreateSpell_eagle_near()
	{
		Vector3 nearPos = new Vector3 (SpellPosition_eagle_attack.x + 1 * (SpellFacingRight_eagle_attack ? 1 : -1), SpellPosition_eagle_attack.y, SpellPosition_eagle_attack.z - 1);
		CreateSpell_eagle_common (nearPos);
	}

	/// <summary>
	/// This scans the damageable list, skipping itself, teammates, undamageable entities and
	/// anything not a CharacterEntity. Distance uses x to the entity's nearest edge and z, ignoring
	/// height, in squared form. The nearest is returned only when within range, else null. Example:
	/// dx 3, dz 4 gives 25 ≤ 49 for range 7.
	/// </summary>
	protected DamageableEntity FindClosestEnemy_eagle_attack(float range, Vector3 position)
	{
		DamageableEntity closestEnemy = null;
		float minSqrDistance = float.PositiveInfinity;

		for (int i = 0; i < MapData.GetDamageableEntities ().Count; i++) {

			DamageableEntity otherEntity = MapData.GetDamageableEntities () [i];

			if (otherEntity == this)
				continue;

			// Do not check team
			if (AreWeInSameTeam (otherEntity))
				continue;

			// Dont' attack A.C. or C.C.
			if (!otherEntity.IsDamageable (this))
				continue;

			if (!(otherEntity is CharacterEntity))
				continue;

			// Distance check
			DiffVector2.x = otherEntity.GetNearestX (position.x) - position.x;
			// DiffVector2 is a reused field; its y holds the z difference.
			DiffVector2.y = otherEntity.transform.position.z - position.z;
			float sqrDistance = DiffVector2.sqrMagnitude;
			if (sqrDistance < minSqrDistance) {
				closestEnemy = otherEntity;
				minSqrDistance = sqrDistance;
			}
		}

		// An empty list leaves minSqrDistance infinite, so null is returned.
		if (minSqrDistance > range * range) {
			closestEnemy = null;
		}
		return closestEnemy;
	}

	/// <summary>
	/// This uses the same search and range rule as above, but accepts only FlyingEnemyEntity of
	/// type infected_owl or infected_vulture.
	/// </summary>
	protected DamageableEntity FindClosestEnemy_ornithophobia(float range, Vector3 position)
	{
		DamageableEntity closestEnemy = null;
		float minSqrDistance = float.PositiveInfinity;

		for (int i = 0; i < MapData.GetDamageableEntities ().Count; i++) {

			DamageableEntity otherEntity = MapData.GetDamageableEntities () [i];

			if (otherEntity == this)
				continue;

			// Do not check team
			if (AreWeInSameTeam (otherEntity))
				continue;

			// Dont' attack A.C. or C.C.
			if (!otherEntity.IsDamageable (this))
				continue;

			if (!(otherEntity is FlyingEnemyEntity))
				continue;
			FlyingEnemyEntity otherFlyingEntity = otherEntity as FlyingEnemyEntity;
			if (otherFlyingEntity._EnemyType != GameManager.eEnemyType.infected_owl && otherFlyingEntity._EnemyType != GameManager.eEnemyType.infected_vulture)
				continue;

			// Distance check
			DiffVector2.x = otherEntity.GetNearestX (position.x) - position.x;
			DiffVector2.y = otherEntity.transform.position.z - position.z;
			float sqrDistance = DiffVector2.sqrMagnitude;
			if (sqrDistance < minSqrDistance) {
				closestEnemy = otherEntity;
				minSqrDistance = sqrDistance;
			}
		}

		if (minSqrDistance > range * range) {
			closestEnemy = null;
		}
		return closestEnemy;
	}

	private void OnCreateSpell_electric_aura()
	{
		DamageableEntity.BuffProperty buffElectricAura = new DamageableEntity.BuffProperty ();
		// Clear runs before the fields are set, so no leftover values carry into the buff.
		buffElectricAura.Clear ();
		buffElectricAura.BuffType = DamageableEntity.eBuffType.electric_aura;
		// BuffFullSec 10 with BuffPeriodSec 0.5 gives twenty periods over the full span. Both
		// start times are now, and the player is recorded as the source.
		buffElectricAura.BuffFullSec = 10;
		buffElectricAura.BuffPeriodSec = 0.5f;
		buffElectricAura.EntityWhoAddedBuff = this;
		buffElectricAura.StartTimeFull = Time.time;
		buffElectricAura.StartTimePeriod = Time.time;
		buffElectricAura.Singleton = true;

		StartBuff (buffElectricAura);
	}
}
