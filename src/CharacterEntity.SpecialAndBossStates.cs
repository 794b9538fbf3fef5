/*
 * Runs the enter, per-frame update and exit handlers for a set of special character animation
 * states. These cover a trap, a comeback attack, item throws, teleporting, using, throwing or
 * deploying an inventory item, and the boss intro and attack states. Enter bodies run only when
 * OnAnimStateEnter returns true, and Exit bodies only when OnAnimStateExit does. Most Update
 * handlers wait until layer 0 of the animator is playing the state's own clip, then go back to
 * idle once normalizedTime reaches 1. Handlers named On… are animation events; after the same hash
 * and state-change guards, they spawn and launch thrown items or set the boss attack-phase flags.
 * Many empty virtual hooks let subclasses add behaviour, and GenerateWeaponItemInHand builds a
 * default weapon and checks it against _UsableItems.
 */
using UnityEngine;
using System;

public abstract partial class CharacterEntity : DamageableEntity
{
	#region anim_state:_bear_trapped
	/// <summary>
	/// Plays the trapped clip and turns unstoppable off whatever the previous state set. Nothing
	/// here ends on a timer: Update_bear_trapped leaves the state only when the bear_trapped buff
	/// is gone.
	/// </summary>
	void Enter_bear_trapped()
	{
		if (OnAnimStateEnter())
		{
			// Sorting order is taken from the character's current z, so the trapped pose layers by
			// depth like other characters.
			SetSortingOrder(_Transform.position.z);
			// Elite entities keep their weapon while trapped; every other character with a weapon
			// in hand drops it.
			if ((WeaponItemInHandEntity != null) && !(this is EliteEntity))
			{
				DropWeaponItem();
			}
			AnimatorPlay(_Hash_bear_trapped, 0);
			SetUnstoppable(false);
		}
	}

	/// <summary>
	/// The trap lasts as long as the buff does, not as long as the clip, so a looping clip keeps
	/// playing until the buff is removed.
	/// </summary>
	protected virtual void Update_bear_trapped()
	{
		if (!HasBuff(eBuffType.bear_trapped))
		{
			SetAnimState(eAnimState.idle);
		}
	}

	protected virtual void Exit_bear_trapped()
	{
		if (OnAnimStateExit())
		{
		}
	}
	#endregion

	#region anim_state:_comeback_attack_x
	/// <summary>
	/// Makes the character unstoppable for the whole attack and gives each entry a random playback
	/// speed between 0.9 and 1. Any held weapon is dropped, with no elite exception here.
	/// </summary>
	void Enter_comeback_attack_x()
	{
		if (OnAnimStateEnter())
		{
			SetUnstoppable(true);
			SetAnimatorSpeed(UnityEngine.Random.Range(0.9f, 1f));
			if (WeaponItemInHandEntity != null)
			{
				DropWeaponItem();
			}
			AnimatorPlay(_Hash_comeback_attack_x, 0);
			// The start time is stored while the state runs and is set back to 0 in
			// Exit_comeback_attack_x.
			AnimStateStartTime = Time.time;
		}
	}

	protected virtual void Update_comeback_attack_x()
	{
		// Both early returns stop the idle check below from reading a stale clip. Until the
		// animator is really playing comeback_attack_x, normalizedTime could belong to the
		// previous clip and end this state in its first frame.
		if (!IsCurrentAnimatorNameHashValid())
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_comeback_attack_x)
		{
			return;
		}

		// normalizedTime counts completed passes of the clip. At 1.0 one full pass is done, so the
		// state hands back to idle.
		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			SetAnimState(eAnimState.idle);
			return;
		}
	}

	/// <summary>
	/// Undoes every change Enter made: unstoppable off, start time cleared and animator speed reset
	/// to 1.
	/// </summary>
	protected virtual void Exit_comeback_attack_x()
	{
		if (OnAnimStateExit())
		{
			SetUnstoppable(false);
			AnimStateStartTime = 0f;
			SetAnimatorSpeed(1f);
		}
	}
	#endregion

	#region anim_state:_throw_unique_item
	/// <summary>
	/// Only starts the clip, at a random speed between 0.8 and 1. The item itself is created later
	/// by the OnThrowUniqueItem animation event.
	/// </summary>
	void Enter_throw_unique_item()
	{
		if (OnAnimStateEnter())
		{
			SetAnimatorSpeed(UnityEngine.Random.Range(0.8f, 1f));
			AnimatorPlay(_Hash_throw_unique_item, 0);
			AnimStateStartTime = Time.time;
		}
	}

	/// <summary>
	/// Uses the same wait-for-own-clip guards as the comeback attack before returning to idle at
	/// the end of the clip.
	/// </summary>
	protected virtual void Update_throw_unique_item()
	{
		if (!IsCurrentAnimatorNameHashValid())
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_throw_unique_item)
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			SetAnimState(eAnimState.idle);
			return;
		}
	}

	/// <summary>
	/// Resets the start time and restores normal animator speed after the random speed set on
	/// enter.
	/// </summary>
	protected virtual void Exit_throw_unique_item()
	{
		if (OnAnimStateExit())
		{
			AnimStateStartTime = 0f;
			SetAnimatorSpeed(1f);
		}
	}

	/// <summary>
	/// Animation event that only affects an EnemyEntity whose type is infected_holidaymaker. It
	/// plays an eating sound and heals 30. The integer Random.Range excludes its upper bound, so
	/// the sound name is "eat_1" or "eat_2".
	/// </summary>
	void OnThrowUniqueItemPre()
	{
		if ((this is EnemyEntity) && ((this as EnemyEntity)._EnemyType == GameManager.eEnemyType.infected_holidaymaker))
		{
			SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "eat_" + UnityEngine.Random.Range(1, 3), true, true);
			Heal(30f);
		}
	}

	/// <summary>
	/// Animation event that spawns SpecObjectPrefab at the hand and launches it as a damaging
	/// projectile. It also registers the item with the map's item list.
	/// </summary>
	void OnThrowUniqueItem()
	{
		if (!IsCurrentAnimatorNameHashValid())
		{
			return;
		}

		// Events are ignored while a state change is pending or after one happened since the last
		// LateUpdate. This keeps an event fired by a clip being left from throwing an item.
		if (IsAnimStateChanging())
		{
			return;
		}

		if (IsAnimStateChangedSinceLateUpdate())
		{
			return;
		}

		Transform spawnPos = GetNodeTransform("_projectile");
		// Characters without a "_projectile" node throw from the "_right_hand_weapon_z" node
		// instead.
		if (spawnPos == null)
		{
			spawnPos = GetNodeTransform("_right_hand_weapon_z");
		}
		GameObject spec_obj = GameManager._Instance.CreateGameObject(SpecObjectPrefab, spawnPos.position, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
		ItemEntity spec_obj_item = spec_obj.GetComponent<ItemEntity>();
		spec_obj_item.Initialize();
		// UniqueSortingOrder is switched off only around this one SetSortingOrder call and then
		// turned back on. The order comes from the thrower's z minus 0.02, so a thrower at z 5
		// gives 4.98.
		spec_obj_item.UniqueSortingOrder = false;
		spec_obj_item.SetSortingOrder(_Transform.position.z - 0.02f);
		spec_obj_item.UniqueSortingOrder = true;
		// Adding the item to the map's list means the map tracks it like any other item from this
		// point on.
		MapData.GetItems().Add(spec_obj_item);
		spec_obj_item.SetItemInUse(true);
		spec_obj_item.SetAnimState(ItemEntity.eAnimState.throwing);

		// The thrower's facing is read once here and used later as the throw direction.
		bool right = GetFacingRight();
		// Flip changes the item's transform rotation. The z angle is saved first and written back,
		// keeping only the x and y angles the flip produced.
		if (spec_obj_item.GetFacingRight() != GetFacingRight())
		{
			Quaternion saved_rotation = spec_obj_item._Transform.rotation;
			spec_obj_item.Flip();
			spec_obj_item._Transform.rotation = Quaternion.Euler(spec_obj_item._Transform.rotation.eulerAngles.x, spec_obj_item._Transform.rotation.eulerAngles.y, saved_rotation.eulerAngles.z);
		}
		// The tilt moves onto the anim node: +AnimRotationX when the item faces right,
		// -AnimRotationX when it faces left. The transform's own rotation is then cleared.
		spec_obj_item.ModifyAnimNodeRotation((spec_obj_item.GetFacingRight() ? 1 : -1) * Constants.AnimRotationX, spec_obj_item._Transform.rotation.eulerAngles.y, spec_obj_item._Transform.rotation.eulerAngles.z);
		spec_obj_item._Transform.rotation = Quaternion.identity;
		// The item is moved to the thrower's z, and its z offset is turned into a y offset. For
		// example, an item at z 5.3 thrown by a character at z 5.0 rises by 0.3 ×
		// AnimRotationXTan.
		spec_obj_item._Transform.position = new Vector3(spec_obj_item._Transform.position.x, spec_obj_item._Transform.position.y + (spec_obj_item._Transform.position.z - _Transform.position.z) * Constants.AnimRotationXTan, _Transform.position.z);
		// The item cannot be picked up from this point.
		spec_obj_item._PickableItem = false;

		// _ThrowParameters is a shared field. It is cleared before each throw so values left by
		// the inventory-item throw, such as forceInCurveY, do not carry over.
		_ThrowParameters.Clear();
		_ThrowParameters.entityWhoThrown = this;
		_ThrowParameters.doDamageWhenThrown = true;
		_ThrowParameters.throwingRight = right;
		_ThrowParameters.directionXY = 0f;
		_ThrowParameters.directionZ = 0f;
		// A straight throw with zero direction offsets and a random force between 7 and 10.
		_ThrowParameters.force = UnityEngine.Random.Range(7f, 10f);
		_ThrowParameters.randomRotation = true;

		spec_obj_item.StartThrow(_ThrowParameters);

		// Sfx
		SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "throw_item", true, true);
	}
	#endregion

	#region anim_state:_teleport

	/// <summary>
	/// Makes the character unstoppable and starts the teleport_out clip. The subclass hook runs
	/// after the clip has been requested.
	/// </summary>
	void Enter_teleport()
	{
		if (OnAnimStateEnter())
		{
			SetUnstoppable(true);
			AnimatorPlay(_Hash_teleport_out, 0);
			Enter_teleport_OnAnimStateEnter();
		}
	}

	/// <summary>
	/// Empty in this class; a subclass overrides it to add its own setup on entering teleport.
	/// </summary>
	protected virtual void Enter_teleport_OnAnimStateEnter()
	{
	}

	/// <summary>
	/// Two clips in sequence. When teleport_out finishes, DoTeleportation runs and teleport_in
	/// starts; when teleport_in finishes, the character returns to idle.
	/// </summary>
	protected virtual void Update_teleport()
	{
		if (!IsCurrentAnimatorNameHashValid())
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_teleport_out)
		{
			if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
			{
				DoTeleportation();
				AnimatorPlay(_Hash_teleport_in, 0);
			}
		}
		if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_teleport_in)
		{
			if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
			{
				SetAnimState(eAnimState.idle);
			}
		}
	}

	/// <summary>
	/// Turns unstoppable off before the subclass exit hook runs.
	/// </summary>
	protected virtual void Exit_teleport()
	{
		if (OnAnimStateExit())
		{
			SetUnstoppable(false);
			Exit_teleport_OnAnimStateExit();
		}
	}

	protected virtual void Exit_teleport_OnAnimStateExit()
	{
	}

	/// <summary>
	/// Does nothing in this class, so a character without an override plays both teleport clips
	/// without changing position.
	/// </summary>
	protected virtual void DoTeleportation()
	{
	}

	/// <summary>
	/// Animation events that switch damageability. Unlike the other events here they have no state
	/// guards, so they act even during a state change.
	/// </summary>
	void OnTeleportation_DamageDisabled()
	{
		SetDamageable(false);
	}

	void OnTeleportation_DamageEnabled()
	{
		SetDamageable(true);
	}
	#endregion

	#region anim_state:_attack_charge

	/// <summary>
	/// The charge-attack state has no behaviour in this class; all three of its handlers are
	/// virtual for subclasses to fill in.
	/// </summary>
	protected virtual void Enter_attack_charge()
	{
		if (OnAnimStateEnter())
		{
		}
	}

	protected virtual void Update_attack_charge()
	{
	}

	protected virtual void Exit_attack_charge()
	{
		if (OnAnimStateExit())
		{
		}
	}
	#endregion

	#region anim_state:_attack_spin

	/// <summary>
	/// The spin-attack state is likewise left empty here for subclasses to override.
	/// </summary>
	protected virtual void Enter_attack_spin()
	{
		if (OnAnimStateEnter())
		{
		}
	}

	protected virtual void Update_attack_spin()
	{
	}

	protected virtual void Exit_attack_spin()
	{
		if (OnAnimStateExit())
		{
		}
	}
	#endregion

	/// <summary>
	/// A grabbed reaction at a random speed between 0.8 and 1. The character becomes non-damageable
	/// until Exit. Update is empty, so this state ends only when other code changes the anim state.
	/// </summary>
	protected void Enter_bladearm_grabbed()
	{
		if (OnAnimStateEnter())
		{
			SetAnimatorSpeed(UnityEngine.Random.Range(0.8f, 1f));
			if (WeaponItemInHandEntity != null)
			{
				// A held weapon supplies the matching character hit clip and switches to its own
				// hit state. Without a weapon, the generic hit clip is used.
				AnimatorPlay(WeaponItemInHandEntity.Get_CharacterAnim_Hash_hit(), 0);
				WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.hit);
			}
			else
			{
				AnimatorPlay(_Hash_hit, 0);
			}
			PlayEffect("hit", GetFacingRight(), true);
			SetDamageable(false);
		}
	}

	protected void Update_bladearm_grabbed()
	{
	}

	/// <summary>
	/// Restores normal speed and damageability; these are the only two changes Enter made to the
	/// character.
	/// </summary>
	protected void Exit_bladearm_grabbed()
	{
		if (OnAnimStateExit())
		{
			SetAnimatorSpeed(1f);
			SetDamageable(true);
		}
	}

	#region anim_state:_use_inventory_item
	/// <summary>
	/// Freezes movement and input checks and makes the character non-damageable while the item is
	/// used. The held weapon is hidden, except in the wheelchaired case below.
	/// </summary>
	void Enter_use_inventory_item()
	{
		if (OnAnimStateEnter())
		{
			MoveEnabled = false;
			CheckPlayerInputBlockAndRollEnabled = false;

			SetDamageable(false);
			if (WeaponItemInHandEntity != null)
			{
				// A wheelchaired player keeps a pistol, flare gun or shock gun visible and
				// animating. Any other weapon, for any character, is hidden and set to the nothing
				// state.
				if ((this is PlayerEntity) && ((this as PlayerEntity)._PlayerStringID == PlayerEntity.ePlayerStringID.wheelchaired))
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
			SetSortingOrder(_Transform.position.z);

			AnimatorPlay(_Hash_use_inventory_item, 0);
		}
	}

	protected virtual void Update_use_inventory_item()
	{
		if (!IsCurrentAnimatorNameHashValid())
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_use_inventory_item)
		{
			return;
		}

		// While CheckMoveEnabled returns true, this frame stops here and the idle transition below
		// is not reached.
		if (CheckMoveEnabled())
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			SetAnimState(eAnimState.idle);
			return;
		}
	}

	/// <summary>
	/// Only a weapon still in the nothing state is shown again. The guns a wheelchaired player kept
	/// visible are left as they are. Movement and input checks stay off here, as in Enter.
	/// </summary>
	protected virtual void Exit_use_inventory_item()
	{
		if (OnAnimStateExit())
		{
			if ((WeaponItemInHandEntity != null) && (WeaponItemInHandEntity._AnimState == ItemEntity.eAnimState.nothing))
			{
				WeaponItemInHandEntity.SetVisible(true);
				WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.idle);
			}
			SetSortingOrder(_Transform.position.z);
			MoveEnabled = false;
			CheckPlayerInputBlockAndRollEnabled = false;

			SetDamageable(true);
		}
	}
	#endregion

	#region anim_state:_throw_inventory_item
	/// <summary>
	/// Hides the weapon in the same way as using an item, then replaces the inventory item with a
	/// fresh copy from its SpecObjectPrefab. The copy is held in the right hand until the
	/// OnThrowInventoryItem event releases it.
	/// </summary>
	void Enter_throw_inventory_item()
	{
		if (OnAnimStateEnter())
		{
			MoveEnabled = false;
			CheckPlayerInputBlockAndRollEnabled = false;

			SetDamageable(false);
			if (WeaponItemInHandEntity != null)
			{
				if ((this is PlayerEntity) && ((this as PlayerEntity)._PlayerStringID == PlayerEntity.ePlayerStringID.wheelchaired))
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

			SetAnimatorSpeed(UnityEngine.Random.Range(0.8f, 1f));
			AnimatorPlay(_Hash_throw_inventory_item, 0);

			// Re-instantiate the new projectile to be thrown
			GameObject go = GameManager._Instance.CreateGameObject(InventoryItemInHandEntity.SpecObjectPrefab, Vector3.zero, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
			// The new copy is created from the old item's prefab before the old object is
			// destroyed, so the prefab reference is read while it still exists.
			Destroy(InventoryItemInHandEntity.gameObject);
			InventoryItemInHandEntity = go.GetComponent<ItemEntity>();
			InventoryItemInHandEntity.Initialize();
			InventoryItemInHandEntity.SetItemInUse(true);
			InventoryItemInHandEntity.SetAnimState(ItemEntity.eAnimState.throwing);

			// The copy is flipped to face the same way as the character before it is attached.
			if (InventoryItemInHandEntity.GetFacingRight() != GetFacingRight())
			{
				InventoryItemInHandEntity.Flip();
			}

			// Position, rotation and anim-node tilt are cleared so that only the hand-relative
			// values set below apply.
			InventoryItemInHandEntity._Transform.position = Vector3.zero;
			InventoryItemInHandEntity._Transform.rotation = Quaternion.identity;
			InventoryItemInHandEntity.ModifyAnimNodeRotation(0, 0, 0);
			InventoryItemInHandEntity.UniqueSortingOrder = false;

			// The shadow is parented to the character so it follows the carrier; it is also hidden
			// while held.
			if (InventoryItemInHandEntity.Shadow != null)
			{
				InventoryItemInHandEntity.Shadow._Transform.parent = _Transform;
			}
			InventoryItemInHandEntity._Transform.parent = GetNodeTransform_right_hand_weapon_z(InventoryItemInHandEntity);
			// The item's "_hand" node is placed on the weapon node by negating its local position.
			// A "_hand" at (0.2, -0.1, 0) gives a local position of (-0.2, 0.1, 0).
			InventoryItemInHandEntity._Transform.localPosition = -InventoryItemInHandEntity.GetNodeLocalPos("_hand");
			InventoryItemInHandEntity._Transform.localRotation = Quaternion.identity;
			InventoryItemInHandEntity.SetShadowVisible(false);
			SetSortingOrder(_Transform.position.z);
		}
	}

	protected virtual void Update_throw_inventory_item()
	{
		if (!IsCurrentAnimatorNameHashValid())
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_throw_inventory_item)
		{
			return;
		}

		if (CheckMoveEnabled())
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			SetAnimState(eAnimState.idle);
			return;
		}
	}

	/// <summary>
	/// Shows a hidden weapon again and resets the random speed. Movement stays disabled here;
	/// OnThrowInventoryItem is what turns it back on.
	/// </summary>
	protected virtual void Exit_throw_inventory_item()
	{
		if (OnAnimStateExit())
		{
			if ((WeaponItemInHandEntity != null) && (WeaponItemInHandEntity._AnimState == ItemEntity.eAnimState.nothing))
			{
				WeaponItemInHandEntity.SetVisible(true);
				WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.idle);
			}
			SetSortingOrder(_Transform.position.z);
			SetAnimatorSpeed(1f);
			MoveEnabled = false;
			CheckPlayerInputBlockAndRollEnabled = false;

			SetDamageable(true);
		}
	}

	/// <summary>
	/// Animation event that releases the held inventory item along a curve. It then clears the
	/// reference and turns movement and input checks back on.
	/// </summary>
	void OnThrowInventoryItem()
	{
		if (!IsCurrentAnimatorNameHashValid())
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

		// The reference is cleared after the throw, so a second event in the same clip returns
		// here and does nothing.
		if (InventoryItemInHandEntity == null)
		{
			return;
		}

		// Detaching from the hand also moves the shadow back under the map, undoing the parenting
		// set on enter.
		InventoryItemInHandEntity._Transform.parent = MapData._Transform;
		if (InventoryItemInHandEntity.Shadow != null)
		{
			InventoryItemInHandEntity.Shadow._Transform.parent = MapData._Transform;
		}
		// Scale is reset to one after the item leaves the hand hierarchy.
		InventoryItemInHandEntity._Transform.localScale = Vector3.one;
		InventoryItemInHandEntity.UniqueSortingOrder = true;
		if (InventoryItemInHandEntity.GetFacingRight() != GetFacingRight())
		{
			InventoryItemInHandEntity.SetFacingRight(GetFacingRight());
		}
		// Same tilt and z-to-y projection as the unique-item throw, so the released item lines up
		// with the thrower's depth.
		InventoryItemInHandEntity.ModifyAnimNodeRotation((InventoryItemInHandEntity.GetFacingRight() ? 1 : -1) * Constants.AnimRotationX, InventoryItemInHandEntity._Transform.rotation.eulerAngles.y, 0);
		InventoryItemInHandEntity._Transform.rotation = Quaternion.identity;
		InventoryItemInHandEntity._Transform.position = new Vector3(InventoryItemInHandEntity._Transform.position.x, InventoryItemInHandEntity._Transform.position.y + (InventoryItemInHandEntity._Transform.position.z - _Transform.position.z) * Constants.AnimRotationXTan, _Transform.position.z);
		// Contact with entities is turned off for the flight.
		InventoryItemInHandEntity.CollisionWithEntitiesEnabled = false;

		_ThrowParameters.Clear();
		_ThrowParameters.entityWhoThrown = this;
		_ThrowParameters.doDamageWhenThrown = true;
		_ThrowParameters.throwingRight = GetFacingRight();
		_ThrowParameters.directionXY = 0f;
		_ThrowParameters.directionZ = 0f;
		// Unlike the unique throw, force is fixed at 8 with an upward curve force of 5 and no
		// random rotation.
		_ThrowParameters.force = 8f;
		_ThrowParameters.forceInCurveY = 5f;
		_ThrowParameters.randomRotation = false;

		InventoryItemInHandEntity.StartThrowInCurve(_ThrowParameters);
		InventoryItemInHandEntity.SetAnimatorSpeed(1f);

		InventoryItemInHandEntity = null;
		MoveEnabled = true;
		CheckPlayerInputBlockAndRollEnabled = true;

		// Sfx
		SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "throw_item", true, true);
	}
	#endregion

	#region anim_state:_deploy_inventory_item
	/// <summary>
	/// Unlike use and throw, deploying leaves damageability unchanged and hides any weapon with no
	/// wheelchair exception.
	/// </summary>
	void Enter_deploy_inventory_item()
	{
		if (OnAnimStateEnter())
		{
			MoveEnabled = false;
			CheckPlayerInputBlockAndRollEnabled = false;

			if (WeaponItemInHandEntity != null)
			{
				WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.nothing);
				WeaponItemInHandEntity.SetVisible(false);
			}
			SetSortingOrder(_Transform.position.z);

			AnimatorPlay(_Hash_deploy_inventory_item, 0);
		}
	}

	protected virtual void Update_deploy_inventory_item()
	{
		if (!IsCurrentAnimatorNameHashValid())
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_deploy_inventory_item)
		{
			return;
		}

		if (CheckMoveEnabled())
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			SetAnimState(eAnimState.idle);
			return;
		}
	}

	protected virtual void Exit_deploy_inventory_item()
	{
		// Restores a weapon hidden on enter and keeps movement and input checks off.
		if (OnAnimStateExit())
		{
			if ((WeaponItemInHandEntity != null) && (WeaponItemInHandEntity._AnimState == ItemEntity.eAnimState.nothing))
			{
				WeaponItemInHandEntity.SetVisible(true);
				WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.idle);
			}
			SetSortingOrder(_Transform.position.z);
			MoveEnabled = false;
			CheckPlayerInputBlockAndRollEnabled = false;
		}
	}
	#endregion

	// Boss
	#region anim_state:_boss_start_idle

	void Enter_boss_start_idle()
	{
		// Starts the boss's start_idle clip. Update is empty, so the boss stays in this state
		// until other code changes it.
		if (OnAnimStateEnter())
		{
			AnimatorPlay(_Hash_start_idle, 0);
			Enter_boss_start_idle_OnAnimStateEnter();
		}
	}

	protected virtual void Enter_boss_start_idle_OnAnimStateEnter()
	{
	}

	protected virtual void Update_boss_start_idle()
	{
	}

	protected virtual void Exit_boss_start_idle()
	{
		if (OnAnimStateExit())
		{
			Exit_boss_start_idle_OnAnimStateExit();
		}
	}

	protected virtual void Exit_boss_start_idle_OnAnimStateExit()
	{
	}
	
	#endregion

	#region anim_state:_boss_start
	
	void Enter_boss_start()
	{
		if (OnAnimStateEnter())
		{
			// Plays the boss intro clip; Update_boss_start ends it.
			AnimatorPlay(_Hash_start, 0);
			Enter_boss_start_OnAnimStateEnter();
		}
	}

	protected virtual void Enter_boss_start_OnAnimStateEnter()
	{
	}

	protected virtual void Update_boss_start()
	{
		if (!IsCurrentAnimatorNameHashValid())
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_start)
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			// The boss UI is ended first, then the boss returns to idle once the intro clip has
			// played through once.
			MapData.EndBossUIInProgress();
			SetAnimState(eAnimState.idle);
			return;
		}
	}

	protected virtual void Exit_boss_start()
	{
		if (OnAnimStateExit())
		{
			Exit_boss_start_OnAnimStateExit();
		}
	}

	protected virtual void Exit_boss_start_OnAnimStateExit()
	{
	}

	#endregion

	#region anim_state:_boss_attack_01
	
	void Enter_boss_attack_01()
	{
		// Every boss attack state starts the same way: normal speed, the start time, all three
		// phase flags off, then the subclass hook. AttackStartPosX lies one unit behind the boss,
		// so a boss at x 10 facing right stores 9.
		if (OnAnimStateEnter())
		{
			SetAnimatorSpeed(1f);
			AttackStartTime = Time.time;
			AttackStartPosX = _Transform.position.x + (GetFacingRight() ? -1f : 1f);
			AttackPhase_MoveEnabled = false;
			AttackPhase_AttackEnabled = false;
			AttackPhase_CounterAttackPossible = false;

			Enter_boss_attack_01_OnAnimStateEnter();
		}
	}

	protected virtual void Enter_boss_attack_01_OnAnimStateEnter()
	{
	}

	protected virtual void Update_boss_attack_01()
	{
	}

	protected virtual void Exit_boss_attack_01()
	{
		// Clears the phase flags, combo counter, start time and pending damage target before the
		// subclass exit hook runs, so overrides see a clean state.
		if (OnAnimStateExit())
		{
			AttackPhase_MoveEnabled = false;
			AttackPhase_AttackEnabled = false;
			AttackPhase_CounterAttackPossible = false;
			AutoComboAttack = 0;
			AttackStartTime = 0f;
			EnemyWillBeDamaged = null;

			Exit_boss_attack_01_OnAnimStateExit();
		}
	}

	protected virtual void Exit_boss_attack_01_OnAnimStateExit()
	{
	}
	
	#region _boss_attack_phase_ enable_disable signals
	
	/// <summary>
	/// Attack-phase flags are set only through these guarded animation events. Among them, only
	/// AttackEnabled has a matching off event; move and counter flags are cleared by Enter and
	/// Exit.
	/// </summary>
	void OnBossAttackPhase_AttackEnabled()
	{
		if (!IsCurrentAnimatorNameHashValid())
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

		AttackPhase_AttackEnabled = true;
	}
	
	void OnBossAttackPhase_AttackDisabled()
	{
		if (!IsCurrentAnimatorNameHashValid())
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

		AttackPhase_AttackEnabled = false;
	}
	
	void OnBossAttackPhase_MoveEnabled()
	{
		if (!IsCurrentAnimatorNameHashValid())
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

		AttackPhase_MoveEnabled = true;
	}

	void OnBossAttackPhase_CounterAttackPossible()
	{
		if (!IsCurrentAnimatorNameHashValid())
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

		AttackPhase_CounterAttackPossible = true;
	}
	
	#endregion
	
	/// <summary>
	/// Animation event that ends a boss attack. It returns to idle only from boss_attack_01 to
	/// boss_attack_06; in any other state it does nothing.
	/// </summary>
	void OnBossAttackEnd()
	{
		if (!IsCurrentAnimatorNameHashValid())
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
		
		// While a combo has disabled the end event, the attack continues instead of returning to
		// idle.
		if (OnAttackEndDisabledBecauseOfCombo)
		{
			return;
		}
		
		switch (_AnimState)
		{
		case eAnimState.boss_attack_01:
		case eAnimState.boss_attack_02:
		case eAnimState.boss_attack_03:
		case eAnimState.boss_attack_04:
		case eAnimState.boss_attack_05:
		case eAnimState.boss_attack_06:
			break;
		default:
			return;
		}
		
		SetAnimState(eAnimState.idle);
		return;
	}
	
	#endregion
	
	#region anim_state:_boss_attack_02
	
	void Enter_boss_attack_02()
	{
		// Same setup as boss_attack_01, including the start position one unit behind the facing
		// direction.
		if (OnAnimStateEnter())
		{
			SetAnimatorSpeed(1f);
			AttackStartTime = Time.time;
			AttackStartPosX = _Transform.position.x + (GetFacingRight() ? -1f : 1f);
			AttackPhase_MoveEnabled = false;
			AttackPhase_AttackEnabled = false;
			AttackPhase_CounterAttackPossible = false;

			Enter_boss_attack_02_OnAnimStateEnter();
		}
	}

	protected virtual void Enter_boss_attack_02_OnAnimStateEnter()
	{
	}

	protected virtual void Update_boss_attack_02()
	{
	}

	protected virtual void Exit_boss_attack_02()
	{
		// Same reset as boss_attack_01 before the subclass hook runs.
		if (OnAnimStateExit())
		{
			AttackPhase_MoveEnabled = false;
			AttackPhase_AttackEnabled = false;
			AttackPhase_CounterAttackPossible = false;
			AutoComboAttack = 0;
			AttackStartTime = 0f;
			EnemyWillBeDamaged = null;

			Exit_boss_attack_02_OnAnimStateExit();
		}
	}

	protected virtual void Exit_boss_attack_02_OnAnimStateExit()
	{
	}
	
	#endregion
	
	#region anim_state:_boss_attack_03
	
	void Enter_boss_attack_03()
	{
		// Same setup as boss_attack_01.
		if (OnAnimStateEnter())
		{
			SetAnimatorSpeed(1f);
			AttackStartTime = Time.time;
			AttackStartPosX = _Transform.position.x + (GetFacingRight() ? -1f : 1f);
			AttackPhase_MoveEnabled = false;
			AttackPhase_AttackEnabled = false;
			AttackPhase_CounterAttackPossible = false;

			Enter_boss_attack_03_OnAnimStateEnter();
		}
	}

	protected virtual void Enter_boss_attack_03_OnAnimStateEnter()
	{
	}

	protected virtual void Update_boss_attack_03()
	{
	}

	protected virtual void Exit_boss_attack_03()
	{
		if (OnAnimStateExit())
		{
			AttackPhase_MoveEnabled = false;
			AttackPhase_AttackEnabled = false;
			AttackPhase_CounterAttackPossible = false;
			AutoComboAttack = 0;
			AttackStartTime = 0f;
			EnemyWillBeDamaged = null;

			Exit_boss_attack_03_OnAnimStateExit();
		}
	}

	protected virtual void Exit_boss_attack_03_OnAnimStateExit()
	{
	}
	
	#endregion
	
	#region anim_state:_boss_attack_04
	
	void Enter_boss_attack_04()
	{
		// Same setup as boss_attack_01.
		if (OnAnimStateEnter())
		{
			SetAnimatorSpeed(1f);
			AttackStartTime = Time.time;
			AttackStartPosX = _Transform.position.x + (GetFacingRight() ? -1f : 1f);
			AttackPhase_MoveEnabled = false;
			AttackPhase_AttackEnabled = false;
			AttackPhase_CounterAttackPossible = false;

			Enter_boss_attack_04_OnAnimStateEnter();
		}
	}

	protected virtual void Enter_boss_attack_04_OnAnimStateEnter()
	{
	}

	protected virtual void Update_boss_attack_04()
	{
	}

	protected virtual void Exit_boss_attack_04()
	{
		if (OnAnimStateExit())
		{
			AttackPhase_MoveEnabled = false;
			AttackPhase_AttackEnabled = false;
			AttackPhase_CounterAttackPossible = false;
			AutoComboAttack = 0;
			AttackStartTime = 0f;
			EnemyWillBeDamaged = null;

			Exit_boss_attack_04_OnAnimStateExit();
		}
	}

	protected virtual void Exit_boss_attack_04_OnAnimStateExit()
	{
	}
	
	#endregion
	
	#region anim_state:_boss_attack_05
	
	void Enter_boss_attack_05()
	{
		// Same setup as boss_attack_01.
		if (OnAnimStateEnter())
		{
			SetAnimatorSpeed(1f);
			AttackStartTime = Time.time;
			AttackStartPosX = _Transform.position.x + (GetFacingRight() ? -1f : 1f);
			AttackPhase_MoveEnabled = false;
			AttackPhase_AttackEnabled = false;
			AttackPhase_CounterAttackPossible = false;

			Enter_boss_attack_05_OnAnimStateEnter();
		}
	}

	protected virtual void Enter_boss_attack_05_OnAnimStateEnter()
	{
	}

	protected virtual void Update_boss_attack_05()
	{
	}

	protected virtual void Exit_boss_attack_05()
	{
		if (OnAnimStateExit())
		{
			AttackPhase_MoveEnabled = false;
			AttackPhase_AttackEnabled = false;
			AttackPhase_CounterAttackPossible = false;
			AutoComboAttack = 0;
			AttackStartTime = 0f;
			EnemyWillBeDamaged = null;

			Exit_boss_attack_05_OnAnimStateExit();
		}
	}

	protected virtual void Exit_boss_attack_05_OnAnimStateExit()
	{
	}
	
	#endregion
	
	#region anim_state:_boss_attack_06
	
	void Enter_boss_attack_06()
	{
		// Same setup as boss_attack_01.
		if (OnAnimStateEnter())
		{
			SetAnimatorSpeed(1f);
			AttackStartTime = Time.time;
			AttackStartPosX = _Transform.position.x + (GetFacingRight() ? -1f : 1f);
			AttackPhase_MoveEnabled = false;
			AttackPhase_AttackEnabled = false;
			AttackPhase_CounterAttackPossible = false;

			Enter_boss_attack_06_OnAnimStateEnter();
		}
	}

	protected virtual void Enter_boss_attack_06_OnAnimStateEnter()
	{
	}

	protected virtual void Update_boss_attack_06()
	{
	}

	protected virtual void Exit_boss_attack_06()
	{
		if (OnAnimStateExit())
		{
			AttackPhase_MoveEnabled = false;
			AttackPhase_AttackEnabled = false;
			AttackPhase_CounterAttackPossible = false;
			AutoComboAttack = 0;
			AttackStartTime = 0f;
			EnemyWillBeDamaged = null;

			Exit_boss_attack_06_OnAnimStateExit();
		}
	}

	protected virtual void Exit_boss_attack_06_OnAnimStateExit()
	{
	}
	
	#endregion
	
	#region anim_state:_boss_phase_change

	/// <summary>
	/// The phase-change state has no behaviour in this class; subclasses override its handlers.
	/// </summary>
	protected virtual void Enter_boss_phase_change()
	{
		if (OnAnimStateEnter())
		{
		}
	}

	protected virtual void Update_boss_phase_change()
	{
	}

	protected virtual void Exit_boss_phase_change()
	{
		if (OnAnimStateExit())
		{
		}
	}
	#endregion

	// Methods
	protected void GenerateWeaponItemInHand(GameObject prefab)
	{
		// Builds a weapon from the prefab and puts it in hand as usable and idle, then adds it to
		// the map's item list. A weapon type missing from _UsableItems only logs an error; the
		// weapon stays equipped.
		GameObject go = GameManager._Instance.CreateGameObject(prefab, Vector3.zero, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
		WeaponItemInHandEntity = go.GetComponent<ItemEntity>();
		WeaponItemInHandEntity.Initialize();
		WeaponItemInHandEntity.SetItemInUse(true);
		WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.idle);
		WeaponItemInHand = true;
		WeaponItemInHandUsable = true;
		SetWeaponItemInHand();
		MapData.GetItems().Add(WeaponItemInHandEntity);

		bool usable = false;
		// Linear scan that stops at the first match; an empty _UsableItems array always triggers
		// the error below.
		foreach (ItemEntity.eItemType itemType in _UsableItems)
		{
			if (itemType == WeaponItemInHandEntity._ItemType)
			{
				usable = true;
				break;
			}
		}
		if (!usable)
		{
			Debug.LogError(name + " - One of the Default Weapons is invalid, not in the Usable Items array. Weapon: " + WeaponItemInHandEntity.gameObject.name);
		}
	}
}
