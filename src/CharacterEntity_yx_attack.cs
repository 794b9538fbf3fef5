/*
 * Runs the rising part of yx_attack while YXAttack_JumpPhase is set. Each update keeps the shadow
 * under the body and marks the character mid-air once it is higher than Constants.MidAirDistance.
 * It moves the body to JumpPosY while CalculateJumpDeltaYForce stays positive, then switches to
 * jump_down.
 */
using UnityEngine;

public abstract partial class CharacterEntity : DamageableEntity
{
    protected virtual void Update_yx_attack()
    {
        CalculateGroundPos(transform.position);
        SetShadowPositionToGroundPos();

        if(YXAttack_JumpPhase)
        {
            if (IsMidAir() == false)
            {
                if (transform.position.y - GroundPos.y > Constants.MidAirDistance)
                {
                    SetMidAir(true);
                }
            }

            // A zero JumpStartTime counts as unset and is filled on the first jump-phase update.
            if (JumpStartTime == 0f) JumpStartTime = Time.time;
            float DeltaY = CalculateJumpDeltaYForce();

            if (DeltaY > 0f)
            {
                transform.position = new Vector3(transform.position.x, JumpPosY, transform.position.z);
            }
            else
            {
                SetAnimState(eAnimState.jump_down);
            }
        }
    }

    protected virtual void Exit_yx_attack()
    {
        if (OnAnimStateExit())
        {
            UseGravity(true);
            SetShadowVisible(false);

            YXAttack_JumpPhase = false;
        }
    }
}
