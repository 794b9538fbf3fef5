/*
 * Implements three airborne reaction states: knocked, air hit and break away. Knocked and air hit
 * drop a held weapon unless the character is an EliteEntity, randomize the animator speed and
 * trigger the knocked camera animation. They then run a start/loop/last animation sequence through
 * Update_ph_start_loop_last_common, and Exit restores the speed and the shadow. Break away reports
 * an enemy death to MapData, schedules fade-out and destruction, and stops damage-over-time
 * effects and buffs.
 */
using UnityEngine;

public abstract partial class CharacterEntity : DamageableEntity {
	void Enter_air_knocked () {
		if (OnAnimStateEnter ()) {
				// Counts knocks in a row: the count restarts when the window from the last knock
				// has expired. With a 2 s window, knocks at t = 10 and t = 11 make the count 2,
				// while a knock at t = 13 restarts it at 1.
				if (Time.time >= KnockedEnabledTime)
					KnockedNumInRow = 0;
				KnockedNumInRow += 1;
				KnockedEnabledTime = Time.time + Constants.KnockedEnabledTimeAgain;
			if (WeaponItemInHandEntity && !(this is EliteEntity))
				DropWeaponItem ();
			// Float Random.Range gives a speed between 0.8 and 1 for each knock. Exit sets the
			// speed back to 1.
			SetAnimatorSpeed (Random.Range (0.8f, 1f));
			AnimatorPlay (_Hash_knocked_ph_start);
			GameManager._Instance.DoCameraAnimation (this, CameraScript.eCameraAnimationPriority.knocked, "knocked");
			LastDistanceFromGround = 0f;
			LastDistanceFromGroundPrev = 0f;
			LastDistanceFromGroundPrevPrev = 0f;
			MoveEnabled = false;
			SetShadowVisible (true);
			CalculateGroundPos (transform.position);
			SetShadowPositionToGroundPos ();
			// A character with no HP left blocks further anim state changes from this point.
			if (_CurrentHP <= 0f)
				EnableAnimStateChange = false;
			// Integer Random.Range excludes its maximum, so 3+1 selects knock_1, knock_2 or
			// knock_3.
			SoundManager._Instance.PlaySfx (gameObject, SoundManager.eSfxCategory.character, "knock_" + Random.Range (1, 3+1));
		}
	}
	protected virtual void Update_air_knocked () {
		Update_ph_start_loop_last_common (_Hash_knocked_ph_start, _Hash_knocked_ph_loop, _Hash_knocked_ph_last);
	}
	protected virtual void Exit_air_knocked () {
		if (OnAnimStateExit ()) {
			SetAnimatorSpeed (1f);
			LastDistanceFromGround = 0f;
			LastDistanceFromGroundPrev = 0f;
			LastDistanceFromGroundPrevPrev = 0f;
			MoveEnabled = false;
			SetShadowVisible (false);
			SetMidAir (false);
		}
	}
	void Enter_air_hit () {
		if (OnAnimStateEnter ()) {
            // Only enemies keep the air-hit count and its time window.
            if (this is EnemyEntity) {
				if (Time.time >= HitAirEnabledTime)
					HitAirNumInRow = 0;
				HitAirNumInRow += 1;
				HitAirEnabledTime = Time.time + Constants.HitAirEnabledTimeAgain;
			}
			if (WeaponItemInHandEntity && !(this is EliteEntity))
				DropWeaponItem ();
			SetAnimatorSpeed (Random.Range (0.8f, 1f));
			AnimatorPlay (_Hash_air_hit_ph_start);
			GameManager._Instance.DoCameraAnimation (this, CameraScript.eCameraAnimationPriority.knocked, "knocked");
			LastDistanceFromGround = 0f;
			LastDistanceFromGroundPrev = 0f;
			LastDistanceFromGroundPrevPrev = 0f;
			MoveEnabled = false;
			SetShadowVisible (true);
			CalculateGroundPos (transform.position);
			SetShadowPositionToGroundPos ();
			// Unlike knocked, air hit turns gravity off on Enter and back on in Exit.
			UseGravity (false);
			PlayEffect ("hit", GetFacingRight ());
		}
	}
	protected virtual void Update_air_hit () {
		// Just like knocked...
		Update_ph_start_loop_last_common (_Hash_air_hit_ph_start, _Hash_knocked_ph_loop, _Hash_knocked_ph_last);
	}
	protected virtual void Exit_air_hit () {
		if (OnAnimStateExit ()) {
			SetAnimatorSpeed (1f);
			LastDistanceFromGround = 0f;
			LastDistanceFromGroundPrev = 0f;
			LastDistanceFromGroundPrevPrev = 0f;
			MoveEnabled = false;
			SetShadowVisible (false);
			SetMidAir (false);
            UseGravity(true);
        }
	}
    void Enter_air_break_away () {
        if (OnAnimStateEnter()) {
			SetAnimatorSpeed (Random.Range (0.6f, 1f));
            AnimatorPlay(_Hash_air_break_away);
            GameManager._Instance.DoCameraAnimation (this, CameraScript.eCameraAnimationPriority.knocked, "knocked");
            if (this is EnemyEntity) {
                MapData.EnemyDied (((EnemyEntity)this)._EnemyCategory, ((EnemyEntity)this)._EnemyType);
            }
            FadeOutAndDestroy (5f);
			// Invoke waits in scaled time. At time scale 0.5 the delay is 1.75 scaled seconds,
			// which takes about 3.5 real seconds.
			GameManager._Instance.Invoke ("ResetTimeScale", Time.timeScale *3.5f);
            StopAllDOTs ();
            StopAllBuffs ();
        }
    }
    protected virtual void Update_air_break_away () {
    }
    protected virtual void Exit_air_break_away () {
        if (OnAnimStateExit()) {
			SetAnimatorSpeed (1f);
		}
    }
}
