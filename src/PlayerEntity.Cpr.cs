/*
 * Runs the player's CPR revive sequence and the passive-item effects applied when a door-enter
 * state ends. Update_do_cpr is called each frame while the CPR state is active and branches on the
 * animator's current state hash. Kneeling leads to charge phases 1 and 2, which alternate on
 * correct button presses and fill CPRButtonBar. A full bar leads to the ready prompt, and the
 * ready press triggers the shock, which costs one CPRInProgressPhase. Phases that remain loop back
 * to charging with new random buttons; when none remain, the player stands up and returns to idle.
 * Exit_do_cpr undoes the UI and the target's in-progress flag if the state is left part way
 * through.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//Manages character state (eAnimState), input events (PlayerInput / InputKeyValue), animation, and movement.
//Derived from DamageableEntity.
//At the core of a character is the coupling between his animator states and PlayerEntity state activation / exit logic (in the
//UpdateStateXXX / ExitStateXXX functions).
//Animator controls transition between animation states. I.e. transition between running and idle state.
//PlayerEntity controls which eAnimState is active. Derives from MonoBehaviour, call eAnimState "state function" in Update().
//Animator, when playing an animation state that is transitionable to another animation state, send a message back to PlayerEntity.
//PlayerEntity then check condition to allow transition to that animation state eAnimState.




public partial class PlayerEntity : CharacterEntity
{
	#region CPR
	protected override void Update_do_cpr()
	{
		// If movement input handling returns true, the rest of this frame's CPR logic is skipped.
		if (CheckPlayerInputMove())
			return;

		// CPRInProgressActivateTimer is -1 when off, 0 once the bar is full, and a Time.time
		// deadline once the ready animation has finished; a passed deadline means the ready button
		// was not pressed in time.
		if (CPRInProgressActivateTimer > 0 && CPRInProgressActivateTimer < Time.time)
		{
			CPRInProgressActivateTimer = -1;
			this.AnimatorPlay(_Hash_cpr_standup);
			return;
		}
		if (!IsCurrentAnimatorNameHashValid())
			return;
		// Each branch below advances only when its animation reaches its end (normalizedTime >= 1)
		// and rechecks every frame until then.
		if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_kneel_down)
		{
			CPRButtonUIs[CPRButtonIdx].SetVisible(true);
			if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
			{
				this.AnimatorPlay(_Hash_cpr_charge_ph1);
				// Finishing the kneel gives the bar its first increment without needing a button
				// press.
				AddCPRButtonBarPercent();
			}
		}
		else if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_cpr_charge_ph1)
		{
			CPRButtonUIs[CPRButtonIdx].SetVisible(true);
			if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
			{
				// The prompted button must be held down on a frame at or after the animation end;
				// otherwise the state stays in phase 1 and is checked again next frame.
				if (CheckCPRPlayerInput(CPRButtonIdx))
				{
					this.AnimatorPlay(_Hash_cpr_charge_ph2);
					AddCPRButtonBarPercent();
				}
				// The bar is checked on every frame past the animation end, so a fill that
				// completes over several frames is still caught here.
				if (CPRButtonBar.IsFilledUp())
				{
					CPRInProgressActivateTimer = 0;
					this.AnimatorPlay(_Hash_cpr_ready);
				}
			}
		}
		else if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_cpr_charge_ph2)
		{
			CPRButtonUIs[CPRButtonIdx].SetVisible(true);
			if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
			{
				if (CheckCPRPlayerInput(CPRButtonIdx))
				{
					this.AnimatorPlay(_Hash_cpr_charge_ph1);
					AddCPRButtonBarPercent();
				}
				if (CPRButtonBar.IsFilledUp())
				{
					CPRInProgressActivateTimer = 0;
					this.AnimatorPlay(_Hash_cpr_ready);
				}
			}
		}
		else if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_cpr_ready)
		{
			CPRButtonUIs[CPRButtonIdx].SetVisible(false);
			CPRButtonBar.SetVisible(false);
			if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
			{
				// Example: if the ready animation finishes at Time.time 10, the deadline becomes
				// 11, and with no press by then the check at the top plays cpr_standup.
				if (CPRInProgressActivateTimer == 0) CPRInProgressActivateTimer = 1.0f + Time.time; //blink "cpr ready" sign
				CPRReadyButtonUIs[CPRReadyButtonIdx].SetVisible(true);
				if (CheckCPRPlayerInput(CPRReadyButtonIdx))
				{
					CPRInProgressActivateTimer = -1;
					CPRReadyButtonUIs[CPRReadyButtonIdx].SetVisible(false);
					this.AnimatorPlay(_Hash_cpr_activate);
					CPRInProgressEntity.AnimatorPlay(_Hash_lie_cpr);
					PlayEffect("cpr_electricity", GetFacingRight(), true);
					SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "electric_defibrillator");
					// One shock is spent; at zero the target is released and the button index
					// returns to 2.
					CPRInProgressPhase--;
					if (CPRInProgressPhase <= 0)
					{
						CPRInProgressEntity.CPRInProgress = false;
						CPRButtonBar.SetVisible(false);
						CPRButtonUIs[CPRButtonIdx].SetVisible(false);
						CPRReadyButtonUIs[CPRReadyButtonIdx].SetVisible(false);
						CPRButtonIdx = 2;
						CPRInProgressEntity.CPRNeeded = false;
						CPRInProgressEntity = null;
					}
				}
			}
		}
		else if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_cpr_activate)
		{
			if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
			{
				// With phases left, the bar is emptied and new prompt buttons are picked.
				// Random.Range with int bounds excludes the max, so a list of 4 gives indices 0 to
				// 3, which match the cases in CheckCPRPlayerInput.
				if (CPRInProgressPhase > 0)
				{
					CPRButtonBar.SetVisible(true);
					CPRButtonBar.Reset();
					this.AnimatorPlay(_Hash_cpr_charge_ph1);
					CPRInProgressEntity.AnimatorPlay(_Hash_lie);
					CPRButtonIdx = UnityEngine.Random.Range(0, CPRButtonUIs.Count);
					CPRReadyButtonIdx = UnityEngine.Random.Range(0, CPRReadyButtonUIs.Count);
				}
				else
				{
					this.AnimatorPlay(_Hash_cpr_standup);
				}
			}
		}
		else if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_cpr_standup)
		{
			if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
			{
				SetAnimState(CharacterEntity.eAnimState.idle);
			}
		}
	}

	protected override void Exit_do_cpr()
	{
		// Cleanup runs only when the target is still marked in progress, which is the case when
		// CPR was cut short; the target's CPR sign is shown again and all prompts are hidden.
		if (OnAnimStateExit())		//it is important to make sure current state is the state enter context to exit.
		{
			if (CPRInProgressEntity)
			{
				if (CPRInProgressEntity.CPRInProgress == true)
				{
					CPRInProgressEntity.CPRSignUI.SetVisible(true);
					CPRInProgressEntity.CPRInProgress = false;
					CPRButtonBar.SetVisible(false);
					CPRButtonUIs[CPRButtonIdx].SetVisible(false);
					CPRReadyButtonUIs[CPRReadyButtonIdx].SetVisible(false);
					CPRButtonIdx = 2;
				}
			}
		}
	}

	/// <summary>
	/// Each step adds 35 to 40 percent with the faster-resurrection ability, or 15 to 25 percent
	/// without it, so fewer presses fill the bar with the ability.
	/// </summary>
	void AddCPRButtonBarPercent()
	{
		if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_faster_resurrection))
			CPRButtonBar.AddPercentSlowly(UnityEngine.Random.Range(35f, 40f));
		else
			CPRButtonBar.AddPercentSlowly(UnityEngine.Random.Range(15f, 25f));
	}

	/// <summary>
	/// Skips players who need no CPR, already have CPR in progress, or stand more than 0.5 units
	/// apart in height. Squared xz distances are compared so no square root is needed.
	/// </summary>
	protected PlayerEntity FindCPRNeededPlayerNearby(float range)		//distance measured in the xz plane.
	{
		PlayerEntity closest = null;
		float minSqrMagnitude = float.PositiveInfinity;
		foreach (PlayerEntity candidate in this.MapData._Players)
		{
			if (!candidate.CPRNeeded)
				continue;

			if (candidate.CPRInProgress)
				continue;

			if (Mathf.Abs(candidate.transform.position.y - this.transform.position.y) > .5f)
				continue;

			// DiffVector2 is a reused field, so this search writes shared state instead of
			// allocating a vector.
			DiffVector2.x = candidate.transform.position.x - this.transform.position.x;
			DiffVector2.y = candidate.transform.position.z - this.transform.position.z;
			float sqrMagnitude = DiffVector2.sqrMagnitude;
			if (sqrMagnitude < minSqrMagnitude)
			{
				closest = candidate;
				minSqrMagnitude = sqrMagnitude;
			}
		}
		// Example: with range 3, a candidate at dx 2 and dz 2 has squared distance 8, which is
		// below 9, so it is returned. With no candidates, the distance stays at infinity and the
		// result is null.
		if (minSqrMagnitude > range * range)        //that means no resurrection needed within range.
			closest = null;

		return closest;
	}
	bool CheckCPRPlayerInput(int buttonIdx)		//return true if the requested button is pressed
	{
		//if status panel is visible, any button press will first dismiss status panel
		if (StatusPanelVisible)
		{
			// A press that closes the status panel is still reported below, so the same press also
			// counts as CPR input.
			if (_PlayerInput.SkillButton1Pressed || _PlayerInput.SkillButton2Pressed || _PlayerInput.SkillButton3Pressed || _PlayerInput.SkillButton4Pressed) CloseStatusPanel();
		}

		if (_PlayerInput != null)
		{
			// Indices 0 to 3 map to skill buttons 1 to 4; any other index returns false.
			switch (buttonIdx)
			{
				case 0:
					if (_PlayerInput.SkillButton1Pressed)
						return true;
					break;
				case 1:
					if (_PlayerInput.SkillButton2Pressed)
						return true;
					break;
				case 2:
					if (_PlayerInput.SkillButton3Pressed)
						return true;
					break;
				case 3:
					if (_PlayerInput.SkillButton4Pressed)
						return true;
					break;
			}
		}
		return false;
	}
	#endregion

	#region door_enter_exit_context
	protected override void Exit_door_enter_OnAnimStateExit()
	{
		if (HasPassiveItem(ItemEntity.ePassiveType.room_crystal))
		{
			// The room-crystal heal of 8 applies only when the map has created enemies.
			if (MapData.NumCreatedEnemies > 0)
				Heal(8f);
		}
		if (HasPassiveItem(ItemEntity.ePassiveType.guardian_gem))
		{
			BuffProperty buff = new BuffProperty();
			buff.Clear();
			buff.BuffType = DamageableEntity.eBuffType.invulnerability;
			buff.BuffFullSec = 5f;
			buff.BuffPeriodSec = 0f;
			buff.EntityWhoAddedBuff = this;
			buff.StartTimeFull = Time.time;
			buff.StartTimePeriod = Time.time;
			// Singleton is set on this 5 second invulnerability buff, which starts at the current
			// time and has a zero period.
			buff.Singleton = true;
			StartBuff(buff);
		}

		// A boss counts if any enemy in the damageable list is of boss category; the scan stops at
		// the first one.
		bool isBoss = false;
		for (int i = 0; i < MapData.GetDamageableEntities().Count; i++)
		{
			DamageableEntity de = MapData.GetDamageableEntities()[i];
			if (!(de is EnemyEntity))
				continue;
			if ((de as EnemyEntity)._EnemyCategory == EnemyEntity.eEnemyCategory.boss)
			{
				isBoss = true;
				break;
			}
		}
		// Every spell cooldown is reset when a boss is present or the battery is held; the 100
		// heal needs both a boss and the boss crystal.
		if (isBoss || HasPassiveItem(ItemEntity.ePassiveType.battery))
		{
			for (int i = 0; i < _InventoryItemsSpell.Count; i++)
			{
				_InventoryItemsSpell[i].SpellParameters.CoolDownTimer = 0f;
			}
		}
		if (isBoss && HasPassiveItem(ItemEntity.ePassiveType.boss_crystal))
		{
			Heal(100f);
		}

		if (HasPassiveItem(ItemEntity.ePassiveType.boxing_gloves))
		{
			for (int i = 0; i < MapData.GetDamageableEntities().Count; i++)
			{
				DamageableEntity de = MapData.GetDamageableEntities()[i];
				if (de == this) continue;
				if (AreWeInSameTeam(de)) continue;
				if (!de.IsDamageable(this)) continue;
				if (!(de is CharacterEntity))
					continue;

				// The shared damage parameters are cleared for each target so that no field
				// carries over. Each hit is 10 normal damage with no damage animation, dealt to
				// every damageable character that is not on this player's team.
				_DoDamageParameters.Clear();
				_DoDamageParameters.entityWhoAttack = this;
				_DoDamageParameters.damage1.DamageType = DamageableEntity.eDamageType.normal;
				_DoDamageParameters.damage1.Damage = 10f;
				_DoDamageParameters.damageAnimType = eDamageAnimType.no_damageanim;
				_DoDamageParameters.itemType = ItemEntity.eItemType.passive_inventory_item;
				de.DoDamage(_DoDamageParameters);
			}
		}

		if (GetTrait(Entity.eTrait.animal_saver) && MapData.NumCreatedEnemies > 0)
		{
			List<PetEntity> petEntityList = GetPetEntities();
			foreach (PetEntity pet in petEntityList)
			{
				// One food item is removed per pet, so three pets cost three items when the map
				// has enemies.
				RemoveAFoodItem();
			}
		}
	}
	#endregion
}
