/*
 * Moves a hit character up and then down. yx_hit_up drops any non-elite weapon, turns off gravity
 * and lifts the body to JumpPosY while CalculateJumpDeltaYForce is positive. yx_hit_down then
 * plays its start clip followed by the shared knocked loop and last clips.
 */
using UnityEngine;

public abstract partial class CharacterEntity : DamageableEntity
{
    private void Enter_yx_hit_up()
    {
        if (OnAnimStateEnter())
        {
            if (WeaponItemInHandEntity && (this is EliteEntity) == false ) DropWeaponItem();

            AnimatorPlay(_Hash_yx_hit_up, 0, 0.0f);

            // The jump values are reset and timed from now, so the rise starts at this moment.
            JumpDeltaYForce = 0f;
            JumpPosY = 0f;
            JumpStartTime = Time.time;

            AttackAirLightWithoutCombo = 1;

            UseGravity(false);

            SetShadowVisible(true);

            CalculateGroundPos(transform.position);
            SetShadowPositionToGroundPos();

            SetUnstoppable(false);
        }
    }

    protected virtual void Update_yx_hit_up()
    {
        CalculateGroundPos(transform.position);
        SetShadowPositionToGroundPos();
        float DeltaY = CalculateJumpDeltaYForce();

        // The base Update_yx_hit_up_common always returns false. An override returning true skips
        // the mid-air marking and the switch to yx_hit_down.
        if (Update_yx_hit_up_common(DeltaY) == false)
        {
            if (IsMidAir() == false)
            {
                if (transform.position.y - GroundPos.y > Constants.MidAirDistance)
                {
                    SetMidAir(true);
                }
            }

            // A zero or negative delta ends the rise.
            if (DeltaY <= 0f)
            {
                SetAnimState(eAnimState.yx_hit_down);
            }
        }
    }

    protected virtual void Exit_yx_hit_up()
    {
        if (OnAnimStateExit())
        {
            UseGravity(true);
            SetShadowVisible(false);
        }
    }

    protected virtual bool Update_yx_hit_up_common(float deltaY)
    {
        if (deltaY > 0f)
        {
            transform.position = new Vector3(transform.position.x, JumpPosY, transform.position.z);
        }

        return false;
    }

    private void Enter_yx_hit_down()
    {
        if (OnAnimStateEnter())
        {
            if (WeaponItemInHandEntity && (this is EliteEntity) == false) DropWeaponItem();

            // A random speed from 0.8 to 1 varies the fall; Exit_yx_hit_down sets it back to 1.
            SetAnimatorSpeed(Random.Range(0.8f, 1f));

            AnimatorPlay(_Hash_yx_hit_down_ph_start, 0, 0.0f);

            // we need below to play knocked_ph_loop and knocked_ph_last
            LastDistanceFromGround = 0;
            LastDistanceFromGroundPrev = 0;
            LastDistanceFromGroundPrevPrev = 0;
            MoveEnabled = false;

            SetShadowVisible(true);

            CalculateGroundPos(transform.position);
            SetShadowPositionToGroundPos();
        }
    }

    protected virtual void Update_yx_hit_down()
    {
        Update_ph_start_loop_last_common(_Hash_yx_hit_down_ph_start, _Hash_knocked_ph_loop, _Hash_knocked_ph_last);
    }

    /// <summary>
    /// Undoes what Enter_yx_hit_down set: animator speed, ground-distance history, the shadow and
    /// the mid-air flag.
    /// </summary>
    protected virtual void Exit_yx_hit_down()
    {
        if (OnAnimStateExit())
        {
            SetAnimatorSpeed(1f);

            LastDistanceFromGround = 0;
            LastDistanceFromGroundPrev = 0;
            LastDistanceFromGroundPrevPrev = 0;
            MoveEnabled = false;

            SetShadowVisible(false);

            SetMidAir(false);
        }
    }

}
