/*
 * Handles throwing the held weapon item while airborne. Enter cancels pending projectile-creation
 * invokes, plays the item's air-throw animation and puts the item in its throwing state. Update
 * keeps the shadow and mid-air flag current and moves to jump_down once the animation has played
 * through. Exit drops the item if it is still held and clears the hand flag.
 */
using UnityEngine;

public abstract partial class CharacterEntity : DamageableEntity {
	void Enter_air_item_throw () {
		if (OnAnimStateEnter ()) {
            // CancelInvoke by method name removes any projectile creation scheduled through Invoke
            // on this object, so none of those calls runs during the throw.
            CancelInvoke ("CreateProjectileWeaponItemInHand");
            CancelInvoke ("CreateProjectileSecondaryWeaponItemInHand");
			MoveEnabled = false;
			CheckPlayerInputBlockAndRollEnabled = false;
			WeaponItemInHandUsable = false;
			AnimatorPlay (WeaponItemInHandEntity.Get_CharacterAnim_Hash_air_throw ());
			WeaponItemInHandEntity.SetAnimState (ItemEntity.eAnimState.throwing);
			SetShadowVisible (true);
			CalculateGroundPos (transform.position);
			SetShadowPositionToGroundPos ();
		}
	}
	protected virtual void Update_air_item_throw () {
		CalculateGroundPos (transform.position);
		SetShadowPositionToGroundPos ();
		if (!IsMidAir()) {
			if ((transform.position.y - GroundPos.y) > Constants.MidAirDistance) {
				SetMidAir(true);
			}
		} else {
			if ((transform.position.y - GroundPos.y) <= Constants.MidAirDistance) {
				SetMidAir(false);
			}
		}
		if (!IsCurrentAnimatorNameHashValid ())
			return;
		// Waits until the animator is actually in the item's air-throw state. A normalizedTime of
		// 1 means the clip has played once.
		if (WeaponItemInHandEntity) {
			if (_Animator.GetCurrentAnimatorStateInfo (0).shortNameHash != WeaponItemInHandEntity.Get_CharacterAnim_Hash_air_throw ())
				return;
		} 
		if (_Animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1f) {
			SetAnimState (eAnimState.jump_down);
		}
	}
	protected virtual void Exit_air_item_throw () {
		if (OnAnimStateExit ()) {
			if (WeaponItemInHandEntity) 
				DropWeaponItem ();
			WeaponItemInHand = false;
			MoveEnabled = false;
			CheckPlayerInputBlockAndRollEnabled = false;
			SetShadowVisible (false);
		}
	}
}
