/*
 * Runs the falling phase of a jump. Enter picks the jump-down or jump-attack-down animation,
 * weapon-specific when an item is held, and shows the shadow. Update follows the ground the same
 * way the air attack update does and switches to jump_landing close to the ground.
 * Update_NeedAnimJumpDown detects a fall that started in another state, using the same three-frame
 * distance history.
 */
using UnityEngine;

public abstract partial class CharacterEntity : DamageableEntity {
	void Enter_jump_down () {
		if (OnAnimStateEnter ()) {
			CheckPlayerInputBlockDisabledAndRollEnabled = true;
			if (WeaponItemInHandEntity) {
				if (JumpAttack) 
					AnimatorPlay (WeaponItemInHandEntity.Get_CharacterAnim_Hash_jump_attack_down ());
				else
					AnimatorPlay (WeaponItemInHandEntity.Get_CharacterAnim_Hash_jump_down ());
			}
			else {
				if (JumpAttack) 
					AnimatorPlay (_Hash_jump_attack_down);
				else
					AnimatorPlay (_Hash_jump_down);
			}
			LastDistanceFromGround = 0f;
			LastDistanceFromGroundPrev = 0f;
			LastDistanceFromGroundPrevPrev = 0f;
			SetShadowVisible (true);
			CalculateGroundPos (transform.position);
			SetShadowPositionToGroundPos ();

		}
	}
	protected virtual void Update_jump_down () {
		// The base Update_jump_common does nothing with 0 and returns false. An override that
		// returns true ends this frame's update here.
		if (Update_jump_common (0f))
			return;
		CalculateGroundPos (transform.position);
		SetShadowPositionToGroundPos ();
		float dist = transform.position.y - GroundPos.y;
		if (!IsMidAir() && dist > Constants.MidAirDistance) 
			SetMidAir(true);
		else if (IsMidAir () && dist <= Constants.MidAirDistance)
			SetMidAir (false);
		// Unlike Update_air_attack_common, the distance history is still shifted on the landing
		// frame.
		if (dist < 0.1f) {
			SetAnimState (eAnimState.jump_landing);
		}
		LastDistanceFromGroundPrevPrev = LastDistanceFromGroundPrev;
		LastDistanceFromGroundPrev = LastDistanceFromGround;
		LastDistanceFromGround = dist;
	}
	protected virtual void Exit_jump_down () {
		if (OnAnimStateExit ()) {
			LastDistanceFromGround = 0f;
			LastDistanceFromGroundPrev = 0f;
			LastDistanceFromGroundPrevPrev = 0f;
			SetShadowVisible (false);
			SetMidAir (false);
			CheckPlayerInputBlockDisabledAndRollEnabled = false;
		}
	}
	/// <summary>
	/// Returns false and leaves the history alone while a state change is pending.
	/// </summary>
	protected bool Update_NeedAnimJumpDown () {
		if (IsAnimStateChanging())
			return false;
		CalculateGroundPos (transform.position);
		float distFromGround = transform.position.y - GroundPos.y;
		// Reports a fall when the character is more than 0.5 above the ground and has dropped by
		// more than 0.2 × smoothDeltaTime compared with two frames ago. At dt 0.016 the threshold
		// is 0.0032. Returning true skips the history shift.
		if (distFromGround > 0.5f && LastDistanceFromGroundPrevPrev - distFromGround > 0.2f * Time.smoothDeltaTime)
			return true; 
		LastDistanceFromGroundPrevPrev = LastDistanceFromGroundPrev;
		LastDistanceFromGroundPrev = LastDistanceFromGround;
		LastDistanceFromGround = distFromGround;
		return false;
	}
}
