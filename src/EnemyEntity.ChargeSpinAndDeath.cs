/*
 * Runs an enemy's charge and spin attacks and chooses how it dies. Each attack is a three-phase
 * animator sequence. The Enter_ method records start times, makes the enemy unstoppable, picks a
 * target and stores a unit x/z heading. The Update_ method advances ph1 to ph2 to ph3 and moves
 * the enemy every frame of ph2, detouring around blocked positions, then returns to idle after
 * ph3. The Exit_ method clears the start time and the unstoppable flag. At zero HP, DoHPZeroThings
 * runs once: it plays sounds, drops items by the attacker's luck and locks in a death anim state.
 */
using UnityEngine;

public partial class EnemyEntity : CharacterEntity 
{
    protected override void Enter_attack_charge()
    {
        if( OnAnimStateEnter() == true )
        {
            // Starts the clock for the 1.5 second limit on ph2 checked in Update_attack_charge;
            // the time spent in ph1 counts toward it.
            AttackStartTime = Time.time;
            // One unit behind the enemy along its facing; for example, facing right at x = 4
            // stores 3.
            AttackStartPosX = transform.position.x + ( GetFacingRight() ? -1.0f : 1.0f );
            // Baseline for the travelled-distance check in ph2; a damage pass fires each time the
            // enemy gets 0.5 units away from this point.
            AttackChargePos = transform.position;

            //Animator

            AnimatorPlay( _Hash_attack_charge_ph1 );

            //Unstoppable

            SetUnstoppable( true );

            //Effect

            PlayEffect( "unstoppable", GetFacingRight(), true );

            //Gather target

            if( AI_TargetOpponent == null )
            {
                // Only looks for a player when no target is kept from before; the null check below
                // still covers a lookup that returns nothing.
                AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer( this );
            }

            //AttackCharge - Direction

            if( AI_TargetOpponent == null )
            {
                // With no target the charge runs straight along the current facing and never
                // changes depth.
                AttackChargeHorizMoving = ( GetFacingRight() ? 1.0f : -1.0f );
                AttackChargeVertMoving  = 0.0f;
            }
            else
            {
                // The heading is taken on the x/z plane only, so a height difference does not
                // matter.
                float diffVert  = AI_TargetOpponent.transform.position.z - transform.position.z;
                float diffHoriz = AI_TargetOpponent.transform.position.x - transform.position.x;

                Vector3 diffVec = new Vector3( diffHoriz, 0.0f, diffVert );
                // Target 3 units right and 4 units deeper gives (0.6, 0, 0.8). If the target
                // stands on the same x/z spot, Unity's Normalize yields a zero vector, so ph2 does
                // not move and the charge ends only by the timer.
                diffVec.Normalize();

                AttackChargeVertMoving  = diffVec.z;
                AttackChargeHorizMoving = diffVec.x;
            }
        }
    }

    protected override void Update_attack_charge()
    {
        // Skips the whole update while the animator hash is not valid, so no phase changes or
        // moves happen on that frame.
        if( IsCurrentAnimatorNameHashValid() == false )
        {
            return;
        }

        //Animator - Transition check

        if( _Animator.GetCurrentAnimatorStateInfo( 0 ).shortNameHash == _Hash_attack_charge_ph1 )
        {
            // normalizedTime reaches 1 when the ph1 clip has played through once.
            if( _Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime >= 1.0f )
            {
                //Animator

                AnimatorPlay( _Hash_attack_charge_ph2 );
            }
        }
        else if( _Animator.GetCurrentAnimatorStateInfo( 0 ).shortNameHash == _Hash_attack_charge_ph2 )
        {
            //Animator - AttackCharge charge time check

            if( AttackStartTime + 1.5f < Time.time )
            {
                //Animator

                AnimatorPlay( _Hash_attack_charge_ph3 );
            }
            //Movement
            else if( AttackChargeHorizMoving != 0.0f || AttackChargeVertMoving != 0.0f ) 
            {
                // The stored heading is rebuilt each frame, so detours from an earlier frame do
                // not build up.
                _CurrentMovementDirection.Set( AttackChargeHorizMoving, 0.0f, AttackChargeVertMoving );
                // The step is 3 × RunSpeed × smoothDeltaTime; with RunSpeed 2 and a 0.02 s frame
                // that is 0.12 units.
                _CurrentMovementDirection = _CurrentMovementDirection.normalized * 3.0f * RunSpeed * Time.smoothDeltaTime;
                _NextPlannedPos = transform.position + _CurrentMovementDirection;

                // Reset every frame and only cleared again when the direct step is blocked.
                FoundGoodMovePosition = true;

                // When the straight step is blocked or too high, nearby angles are tried before
                // the charge is given up.
                if( IsBlockOrHigh( transform.position, _NextPlannedPos, GroundUnit ) == true ) 
                {
                    FoundGoodMovePosition  = false;

                    bool isRotatingCW      = true;
                    // Every candidate is rotated from this unrotated step rather than from the
                    // last try, so the angles do not add up.
                    Vector3 originalMove   = _CurrentMovementDirection;
                    // rotDeg only grows after both sides are tried. The order is 10, -10, 20, -20
                    // … 50, -50 degrees about y, which is ten tries, and the first one that is
                    // clear is taken.
                    for( int rotDeg = 1 * 10; rotDeg <= 5 * 10; ) 
                    {
                        _CurrentMovementDirection = Quaternion.Euler( 0.0f, ( isRotatingCW ? 1 : -1 ) * rotDeg, 0.0f ) * originalMove;
                        _NextPlannedPos           = transform.position + _CurrentMovementDirection;
                        if( IsBlockOrHigh( transform.position, _NextPlannedPos, GroundUnit ) == false ) 
                        {
                            FoundGoodMovePosition = true;
                            break;
                        }

                        // Alternates sides; the step grows only when the turn comes back to
                        // clockwise.
                        isRotatingCW = !isRotatingCW;
                        if( isRotatingCW == true ) 
                        {
                            rotDeg += 1 * 10;   //cw - ccw - cw ( 10, -10, 20 )
                        }
                    }

                    // Every detour is blocked: the enemy stays where it is and goes straight to
                    // ph3, which ends the charge early.
                    if( FoundGoodMovePosition == false )
                    {
                        // Puts the unrotated heading back into _CurrentMovementDirection, while
                        // _NextPlannedPos keeps the current spot.
                        _CurrentMovementDirection.Set( AttackChargeHorizMoving, 0.0f, AttackChargeVertMoving );
                        _CurrentMovementDirection = _CurrentMovementDirection.normalized * 3.0f * RunSpeed * Time.smoothDeltaTime;
                        _NextPlannedPos = transform.position;

                        //Animator

                        AnimatorPlay( _Hash_attack_charge_ph3 );

                        // Returning here also skips this frame's damage check.
                        return;
                    }
                }

                // The sorting order is only updated when the step changes depth.
                if( Mathf.Abs( _NextPlannedPos.z - transform.position.z ) > 0.0f )
                {
                    SetSortingOrder( _NextPlannedPos.z );
                }
                // The move is applied only after a clear step or detour is found.
                transform.position = _NextPlannedPos;

                //Flip

                if( ( AttackChargeHorizMoving > 0.0f && !GetFacingRight() ) || 
                    ( AttackChargeHorizMoving < 0.0f && GetFacingRight() ) )
                {
                    // Facing depends only on the sign of the stored horizontal heading, not on a
                    // detour; a pure depth charge (x = 0) never flips.
                    Flip();
                }
            }

            //Damage

            DiffVector2.x = AttackChargePos.x - transform.position.x;
            // x/z distance from the last damage point. sqrMagnitude > 0.25 means more than 0.5
            // units, so at 0.12 units a frame a hit lands about every 5 frames. This check also
            // runs on the frame ph2 times out.
            DiffVector2.y = AttackChargePos.z - transform.position.z;
            if( DiffVector2.sqrMagnitude > 0.25f )
            {
                // Moves the baseline before dealing damage, so each 0.5-unit stretch deals damage
                // once.
                AttackChargePos = transform.position;

                DoAttackChargeDamage();
            }
        }
        //Animator - Destruction
        else if( _Animator.GetCurrentAnimatorStateInfo( 0 ).shortNameHash == _Hash_attack_charge_ph3 )
        {
            // When the ph3 clip has finished, the enemy goes back to idle, which leaves the charge
            // state.
            if( _Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime >= 1.0f )
            {
                //Animator

                SetAnimState( eAnimState.idle );
            }
        }
    }

    protected override void Exit_attack_charge()
    {
        if( OnAnimStateExit() == true )
        {
            // Clears the start time that the ph2 timers compare against.
            AttackStartTime = 0.0f;

            //Unstoppable

            SetUnstoppable( false );
        }
    }

    /// <summary>
    /// Fills the shared _DoDamageParameters, which the spin attack also uses, so it is cleared
    /// before being filled.
    /// </summary>
    private void DoAttackChargeDamage()
    {
        //DoDamage

        _DoDamageParameters.Clear();
        _DoDamageParameters.entityWhoAttack 
                              = this;
        // The base is three times _UnarmedBaseDamage, passed through the unarmed_damage statistic
        // modifier.
        _DoDamageParameters.damage1.Damage
                              = GetModifiedPrimaryStatistic( ePrimaryStatistic.unarmed_damage, 3.0f * _UnarmedBaseDamage );
        _DoDamageParameters.damage1.DamageType
                              = eDamageType.explosion;
        _DoDamageParameters.damageAnimType 
                              = eDamageAnimType.knock;
        _DoDamageParameters.itemType 
                              = ItemEntity.eItemType.unarmed;

        // The collision effect only plays when this call reports a hit.
        bool isDamageSuccess  = DamageEnemies( 1.0f, 0.0f, true, false, 0.40f, 0.33f, false, false );

        //Effect

        if( isDamageSuccess == true )
        {
            PlayEffect( "damage_collision", GetFacingRight(), true );
        }
    }

    protected override void Enter_attack_spin()
    {
        if( OnAnimStateEnter() == true )
        {
            AttackStartTime = Time.time;
            // The zig-zag timer and the turn counter start here; the timer is reset again when ph2
            // begins.
            AttackSpinVertChangeTime = Time.time;
            AttackSpinVertChangeNum  = 0;
            // Same rule as the charge: one unit behind the facing.
            AttackStartPosX = transform.position.x + ( GetFacingRight() ? -1.0f : 1.0f );

            //Animator

            AnimatorPlay( _Hash_attack_spin_ph1 );

            //Unstoppable

            SetUnstoppable( true );

            //Effect

            PlayEffect( "unstoppable", GetFacingRight(), true );

            //Gather target

            if( AI_TargetOpponent == null )
            {
                // As with the charge, an existing target is kept, and a missing one falls back to
                // the facing below.
                AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer( this );
            }

            //Attack spin - Direction

            if( AI_TargetOpponent == null )
            {
                AttackSpinHorizMoving = ( GetFacingRight() ? 1.0f : -1.0f );
                AttackSpinVertMoving  = 0.0f;
            }
            else
            {
                float diffVert = AI_TargetOpponent.transform.position.z - transform.position.z;
                float diffHoriz = AI_TargetOpponent.transform.position.x - transform.position.x;

                Vector3 diffVec = new Vector3( diffHoriz, 0.0f, diffVert );
                // Same-spot targets normalize to zero, so the spin does not move until a later
                // re-aim or axis flip gives it a heading.
                diffVec.Normalize();

                AttackSpinVertMoving = diffVec.z;
                AttackSpinHorizMoving = diffVec.x;
            }
        }
    }

    protected override void Update_attack_spin()
    {
        if( IsCurrentAnimatorNameHashValid() == false )
        {
            return;
        }

        //Animator - Transition

        if( _Animator.GetCurrentAnimatorStateInfo( 0 ).shortNameHash == _Hash_attack_spin_ph1 )
        {
            // On finishing ph1, the spin loop and its effect start, and the zig-zag timer restarts
            // so the first turn comes 0.5 s into ph2.
            if( _Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime >= 1.0f )
            {
                //Animator

                AnimatorPlay( _Hash_attack_spin_ph2 );
                // This effect is stopped when ph3 starts.
                PlayEffect( "spin", GetFacingRight(), false );

                //Attack spin

                AttackSpinVertChangeTime = Time.time;
            }
        }
        else if( _Animator.GetCurrentAnimatorStateInfo( 0 ).shortNameHash == _Hash_attack_spin_ph2 )
        {
            //Attack spin

            if( AttackSpinVertChangeTime + 0.5f < Time.time )
            {
                // Every 0.5 s one turn is counted. Every third turn re-aims at the target and the
                // others mirror the depth heading: turns 1 and 2 flip z, turn 3 re-aims, turns 4
                // and 5 flip, turn 6 re-aims.
                AttackSpinVertChangeTime = Time.time;
                AttackSpinVertChangeNum++;

                if( AttackSpinVertChangeNum % 3 == 0 )
                {
                    if( AI_TargetOpponent == null )
                    {
                        // A lost target is only replaced when the field is null; an existing
                        // target is aimed at again.
                        AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer( this );
                    }

                    if( AI_TargetOpponent == null ) 
                    {
                        AttackSpinHorizMoving = ( GetFacingRight() ? 1.0f : -1.0f );
                        AttackSpinVertMoving  = 0.0f;
                    }
                    else
                    {
                        float diffVert = AI_TargetOpponent.transform.position.z - transform.position.z;
                        float diffHoriz = AI_TargetOpponent.transform.position.x - transform.position.x;

                        Vector3 diffVec = new Vector3( diffHoriz, 0.0f, diffVert );
                        diffVec.Normalize();

                        AttackSpinVertMoving  = diffVec.z;
                        AttackSpinHorizMoving = diffVec.x;
                    }
                }
                else
                {
                    // Mirrors the depth heading only, so the enemy zig-zags toward or away from
                    // the camera plane while keeping its horizontal direction; a zero depth
                    // heading stays zero.
                    AttackSpinVertMoving = -AttackSpinVertMoving;
                }
            }

            //Animator - Exit check

            if( AttackStartTime + 3.0f < Time.time )
            {
                //Animator

                AnimatorPlay( _Hash_attack_spin_ph3 );
                // The spin lasts 3 s counted from AttackStartTime, which includes ph1; the loop
                // effect is stopped with it.
                StopEffect( "spin" );
            }
            //Movement
            else if( AttackSpinHorizMoving != 0.0f || AttackSpinVertMoving != 0.0f )
            {
                _CurrentMovementDirection.Set( AttackSpinHorizMoving, 0.0f, AttackSpinVertMoving );
                // The spin moves at 2 × RunSpeed, slower than the charge's 3 ×.
                _CurrentMovementDirection = _CurrentMovementDirection.normalized * 2.0f * RunSpeed * Time.smoothDeltaTime;
                _NextPlannedPos = transform.position + _CurrentMovementDirection;

                FoundGoodMovePosition = true;

                if( IsBlockOrHigh( transform.position, _NextPlannedPos, GroundUnit ) == true )
                {
                    FoundGoodMovePosition  = false;

                    bool isRotatingCW      = true;
                    Vector3 originalMove   = _CurrentMovementDirection;
                    // The same ten-try detour search as the charge: ±10 up to ±50 degrees.
                    for( int rotDeg = 1 * 10; rotDeg <= 5 * 10; )
                    {
                        _CurrentMovementDirection = Quaternion.Euler( 0.0f, ( isRotatingCW ? 1 : -1 ) * rotDeg, 0.0f ) * originalMove;
                        _NextPlannedPos           = transform.position + _CurrentMovementDirection;
                        if( IsBlockOrHigh( transform.position, _NextPlannedPos, GroundUnit ) == false )
                        {
                            FoundGoodMovePosition = true;
                            break;
                        }

                        isRotatingCW = !isRotatingCW;
                        if( isRotatingCW == true )
                        {
                            rotDeg += 1 * 10;   //cw - ccw - cw ( 10, -10, 20 )
                        }
                    }

                    // Unlike the charge, a fully blocked spin does not end. It counts a turn,
                    // restarts the zig-zag timer, mirrors either the depth or the horizontal
                    // heading at random, and tries again next frame without moving.
                    if( FoundGoodMovePosition == false )
                    {
                        AttackSpinVertChangeTime = Time.time;
                        // This extra count shifts the every-third-turn re-aim cycle.
                        AttackSpinVertChangeNum++;

                        //Vert or Horiz Change

                        if( Random.value < 0.5f )
                        {
                            AttackSpinVertMoving = -AttackSpinVertMoving;
                        }
                        else
                        {
                            AttackSpinHorizMoving = -AttackSpinHorizMoving;
                        }

                        return;
                    }
                }

                if( Mathf.Abs( _NextPlannedPos.z - transform.position.z ) > 0.0f )
                {
                    SetSortingOrder( _NextPlannedPos.z );
                }
                // The position is only changed once a clear step has been found.
                transform.position = _NextPlannedPos;

                //Flip

                if( ( AttackSpinHorizMoving > 0.0f && !GetFacingRight() ) || 
                    ( AttackSpinHorizMoving < 0.0f && GetFacingRight() ) )
                {
                    // Facing follows the stored horizontal heading, so a random horizontal mirror
                    // above turns the enemy on its next move.
                    Flip();
                }
            }
        }
        //Animator - Destruction
        else if( _Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_attack_spin_ph3 )
        {
            // When the ph3 clip has finished, the enemy goes back to idle.
            if( _Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime >= 1.0f )
            {
                //Animator

                SetAnimState( eAnimState.idle );
            }
        }
    }

    protected override void Exit_attack_spin()
    {
        if( OnAnimStateExit() == true )
        {
            // Clears the start time and ends the unstoppable state begun on entry.
            AttackStartTime = 0.0f;

            //Unstoppable

            SetUnstoppable( false );
        }
    }

    /// <summary>
    /// Called from an animation event during the spin. The three guards stop an event from an
    /// outgoing or just-changed state from dealing damage.
    /// </summary>
    void OnAttackSpinDamage( AnimationEvent animationEvent )
    {
        if( IsCurrentAnimatorNameHashValid() == false )
        {
            return;
        }

        if( IsAnimStateChanging() == true )
        {
            return;
        }

        if( IsAnimStateChangedSinceLateUpdate() == true )
        {
            return;
        }

        // Damage is centred at an offset of 0.5 on x and z from the body, with a 1.2 radius.
        float damageRange                = 1.20f;
        Vector3 damagePos                = transform.position;
        float damageXOffset              = 0.50f;
        // The event's intParameter picks one of four corner offsets, so events numbered 1 to 4
        // sweep round the enemy (4 % 4 is 0). A negative parameter gives a negative remainder,
        // matches no case, and leaves the centre on the body.
        switch( animationEvent.intParameter % 4 )
        {
            case 1:
                {
                    // The twirl sound only plays for case 1, so once per four-event sweep.
                    SoundManager._Instance.PlaySfx( this.gameObject,
                                                    SoundManager.eSfxCategory.character,
                                                    "twirl_enemy",
                                                    true, true );

                    // Facing right at (0, y, 0), case 1 centres damage at (0.5, y, 0.5) and case 3
                    // at (-0.5, y, -0.5).
                    damagePos.x         += ( ( GetFacingRight() ? 1.0f : -1.0f ) * damageXOffset );
                    damagePos.z         += damageXOffset;
                }
                break;
            case 2:
                {
                    damagePos.x         += ( ( GetFacingRight() ? 1.0f : -1.0f ) * damageXOffset );
                    damagePos.z         -= damageXOffset;
                }
                break;
            case 3:
                {
                    damagePos.x         -= ( ( GetFacingRight() ? 1.0f : -1.0f ) * damageXOffset );
                    damagePos.z         -= damageXOffset;
                }
                break;
            case 0:
                {
                    damagePos.x         -= ( ( GetFacingRight() ? 1.0f : -1.0f ) * damageXOffset );
                    damagePos.z         += damageXOffset;
                }
                break;
        }

        //Counterattack - Attack fail

        AttackPhase_CounterAttackPossible 
                                           = false;
        // Clears the counter-attack fields, so this hit cannot be countered.
        EnemyWillBeDamaged                 = null;

        //DoDamage

        _DoDamageParameters.Clear();
        _DoDamageParameters.entityWhoAttack 
                                           = this;
        // Sent as a sword-type knock with bleed damage from twice the unarmed base.
        _DoDamageParameters.itemType        = ItemEntity.eItemType.sword;
        _DoDamageParameters.damageAnimType  = eDamageAnimType.knock;
        _DoDamageParameters.damage1.Damage  = GetModifiedPrimaryStatistic( ePrimaryStatistic.unarmed_damage, 2.0f * _UnarmedBaseDamage );
        _DoDamageParameters.damage1.DamageType = eDamageType.bleed;

        // A second bleed part: 2.0 damage set as damage over time for 3 s with a 0.5 s period.
        _DoDamageParameters.damage2.Damage  = 2.0f;
        _DoDamageParameters.damage2.DamageType = eDamageType.bleed;
        _DoDamageParameters.damage2.DOT        = true;
        _DoDamageParameters.damage2.DOTFullSec = 3.0f;
        _DoDamageParameters.damage2.DOTPeriodSec = 0.50f;

        // Every damageable entity on the map is checked; the enemy itself, teammates and entities
        // that refuse damage from it are skipped.
        for( int i = 0; i < MapData.GetDamageableEntities().Count; i++ )
        {
            DamageableEntity damageableEntity = MapData.GetDamageableEntities()[i];
            
            if( damageableEntity == this )
            {
                continue;
            }

            if( AreWeInSameTeam( damageableEntity ) == true )
            {
                continue;
            }

            if( damageableEntity.IsDamageable( this ) == false )
            {
                continue;
            }

            // The vertical gap must be under 2.5 × 1.2 = 3.0 units.
            if( Mathf.Abs( damageableEntity.transform.position.y - damagePos.y ) >= 2.5f * damageRange )
            {
                continue;
            }
            else
            {
                // Uses the x that GetNearestX gives for this enemy's x, and copies damagePos.y, so
                // the radius test is on x/z only.
                Vector3 posEnemy            = new Vector3( damageableEntity.GetNearestX( transform.position.x ),
                                                           damagePos.y,
                                                           damageableEntity.transform.position.z );

                // The radius is compared squared: within 1.2 units means sqrMagnitude < 1.44.
                if( ( posEnemy - damagePos ).sqrMagnitude < ( damageRange * damageRange ) )
                {
                    // isSwordPowerful is true when the victim faces away from this enemy: to its
                    // right (or at the same x) and facing right, or to its left and facing left.
                    bool isSwordPowerful     = false;

                    float diffHarf           = damageableEntity.transform.position.x - transform.position.x;
                    if( 0.0f <= diffHarf )
                    {
                        if( damageableEntity.GetFacingRight() == true )
                        {
                            isSwordPowerful  = true;
                        }
                    }
                    else
                    {
                        if( damageableEntity.GetFacingRight() == false )
                        {
                            isSwordPowerful  = true;
                        }
                    }

                    //DoDamage

                    damageableEntity.DoDamage( _DoDamageParameters, isSwordPowerful );
                }
            }
        }
    }

    /// <summary>
    /// Each modifier with a matching ID takes Value percent of the original amount, so matching
    /// entries add rather than compound. For example, 100 with modifiers of 20 and 30 gives 100 −
    /// 20 − 30 = 50.
    /// </summary>
    public override float GetDamageModifiedByResistance( eResistance id, float value )
    {
        float resistFloat                = 0.0f;
        float result                     = value;

        for( int i = 0; i < ResistanceModifiers.Length; i++ )
        {
            if( ResistanceModifiers[i].ID == id )
            {
                resistFloat              = 0.01f * ResistanceModifiers[i].Value;
                value -= resistFloat * result;
            }
        }

        return value;
    }

    protected override void SetHPBar( float percent )
    {
        HPBar.SetHP( percent );
    }

    /// <summary>
    /// Random.Range with ints leaves out its upper bound, so the voice index is 1 to 5 and the
    /// knock index 1 to 3. After the sounds, buffs stop, any held weapon drops and AI is turned
    /// off.
    /// </summary>
    protected void DoHPZeroPreThings()
    {
        //Voice

        SoundManager._Instance.PlaySfx( this.gameObject,
                                        SoundManager.eSfxCategory.enemy_voice,
                                        "enemy_die_" + Random.Range( 1, 1 + 5 ),
                                        true, true );

        //Knocked Sfx - die

        SoundManager._Instance.PlaySfx( this.gameObject,
                                        SoundManager.eSfxCategory.character,
                                        "knock_" + Random.Range( 1, 1 + 3 ),
                                        true, true );

        //Buff - Stop All

        StopAllBuffs();

        //WeaponItem drop

        if( WeaponItemInHandEntity )
        {
            DropWeaponItem();
        }

        //No AI

        SetAIState( eAIState.no_ai );
    }

    /// <summary>
    /// The flag makes this run once per enemy; later zero-HP calls return at once. Every path ends
    /// with EnableAnimStateChange false, so the death state chosen here is locked in.
    /// </summary>
    protected override void DoHPZeroThings( DamageableEntity.eDamageAnimType damageAnimType, DamageableEntity.eDamageType damageType, ItemEntity.eItemType itemType, DamageableEntity entityWhoAttack, float hpBeforeDamage )
    {
        if( DoHPZeroThingsCallEnabled == false )
        {
            return;
        }

        //Delete - MapData - Entities ( DoHPZeroThings )

        DoHPZeroThingsCallEnabled = false;

        //Enemy - DoHPZeroThings - Prefix

        DoHPZeroPreThings();

        //Item drop

        DamageableEntity entityAttacker   = DoHPZeroAttackerSet_EnemyEntity( entityWhoAttack );

        // With no attacker, drops are rolled with a luck of 100.
        float luck                        = ( entityAttacker != null ? entityAttacker.GetModifiedLuck() : 100.0f );

        DoHPZeroItemDrops_EnemyEntity( luck, _EnemyCategory );

        //Frozen - Particle

        if( _AnimState == eAnimState.frozen ||
            _AnimState == eAnimState.frozen_hit ||
            _AnimState == eAnimState.frozen_hit_from_back )
        {
            // A frozen enemy gets the shatter effect on top of whichever death animation follows.
            PlayEffect( "die_frozen", GetFacingRight(), true );
        }

        //Damage Type
        //Animation set - die_alone ~

        if( damageAnimType == eDamageAnimType.alone )
        {
            // For alone deaths in midair, the enemy goes to air_knocked unless it is already
            // air_knocked or air_hit, which it keeps.
            if( IsMidAir() == true )
            {
                if( _AnimState == eAnimState.air_knocked ||
                    _AnimState == eAnimState.air_hit )
                {
                    EnableAnimStateChange     = false;
                    return;
                }
                else
                {
                    SetAnimState( eAnimState.air_knocked );
                    EnableAnimStateChange     = false;
                    return;
                }
            }

            // An enemy already knocked or thrown keeps that state rather than restarting a death.
            if( _AnimState == eAnimState.knocked ||
                _AnimState == eAnimState.knocked_shotgun ||
                _AnimState == eAnimState.throwed )
            {
                EnableAnimStateChange         = false;
                return;
            }

            // Smoke, electricity and acid use their own death when the animator has that state;
            // otherwise the enemy falls back to die_alone.
            if( damageType == eDamageType.smoke )
            {
                if( _Animator.HasState( 0, _Hash_die_gas ) == true )
                {
                    SetAnimState( eAnimState.die_gas );
                }
                else
                {
                    SetAnimState( eAnimState.die_alone );
                }
            }
            else if( damageType == eDamageType.electricity )
            {
                if( _Animator.HasState( 0, _Hash_die_electricity ) == true )
                {
                    SetAnimState( eAnimState.die_electricity );
                }
                else
                {
                    SetAnimState( eAnimState.die_alone );
                }
            }
            else if( damageType == eDamageType.acid )
            {
                if( _Animator.HasState( 0, _Hash_die_acid ) == true )
                {
                    SetAnimState( eAnimState.die_acid );
                }
                else
                {
                    SetAnimState( eAnimState.die_alone );
                }
            }
            else
            {
                SetAnimState( eAnimState.die_alone );
            }
        }
        else
        {
            //Animation set - yx_die

            if( damageAnimType == eDamageAnimType.yx )
            {
                // yx deaths use air_knocked in midair and otherwise yx_die, or die when the
                // animator lacks yx_die.
                if( IsMidAir() == true )
                {
                    SetAnimState( eAnimState.air_knocked );
                }
                else
                {
                    if( _Animator.HasState( 0, _Hash_yx_die ) == true )
                    {
                        SetAnimState( eAnimState.yx_die );
                    }
                    else
                    {
                        SetAnimState( eAnimState.die );
                    }
                }

                EnableAnimStateChange = false;
                return;
            }

            //Animation set - ~ die

            if( IsMidAir() == false &&
                _AnimState != eAnimState.knocked &&
                _AnimState != eAnimState.knocked_shotgun &&
                _AnimState != eAnimState.throwed )
            {
                //Smoke, Electricity, Acid

                float dieChance        = Random.value;
                // On the ground and not already knocked, there is a 50% roll for an element death.
                // When it fails, or the element has no state, the code goes on to the break_away
                // check; fire always uses die_alone.
                if( dieChance < 0.50f )
                {
                    if( damageType == eDamageType.smoke &&
                        _Animator.HasState( 0, _Hash_die_gas ) == true )
                    {
                        SetAnimState( eAnimState.die_gas );

                        EnableAnimStateChange  = false;
                        return;
                    }
                    else if( damageType == eDamageType.electricity &&
                             _Animator.HasState( 0, _Hash_die_electricity ) == true )
                    {
                        SetAnimState( eAnimState.die_electricity );

                        EnableAnimStateChange  = false;
                        return;
                    }
                    else if( damageType == eDamageType.acid &&
                             _Animator.HasState( 0, _Hash_die_acid ) == true )
                    {
                        SetAnimState( eAnimState.die_acid );

                        EnableAnimStateChange  = false;
                        return;
                    }
                    else if( damageType == eDamageType.fire )
                    {
                        SetAnimState( eAnimState.die_alone );

                        EnableAnimStateChange  = false;
                        return;
                    }
                }
            }

            //Animation set - break_away

            bool isSwordAttack               = ( eDamageAnimType.hit == damageAnimType ||
                                                 eDamageAnimType.push == damageAnimType ||
                                                 eDamageAnimType.knock == damageAnimType );
            // True when the damage dealt is more than three times the HP before the hit. For
            // example, 10 HP before and _CurrentHP now −25 means 35 damage, above 30.
            bool isDmgVeryHigh               = ( hpBeforeDamage * 3.0f ) < ( hpBeforeDamage - _CurrentHP );
            bool isDamageExplosion           = ( eDamageType.explosion == damageType );
            bool isItemExplosion             = ( ItemEntity.eItemType.frag_grenade == itemType ||
                                                 ItemEntity.eItemType.projectile_boom == itemType ||
                                                 ItemEntity.eItemType.projectile_boom_dot == itemType );
            // Random.value is only rolled when the attacker exists and has the trait, giving a 70%
            // chance.
            bool isBloodyMarty               = ( entityAttacker != null && entityAttacker.GetTrait( eTrait.bloody_marty ) && ( Random.value < 0.7f ) );
            bool isAlreadyFrozen             = ( _AnimState == eAnimState.frozen || _AnimState == eAnimState.frozen_hit || eAnimState.frozen_hit_from_back == _AnimState );

            // Any of these reasons picks break_away, or air_break_away in midair, but only when
            // the animator has that state; otherwise the knock choice below is used.
            if( ( ( isSwordAttack && isDmgVeryHigh ) || isDamageExplosion || isItemExplosion || isBloodyMarty || isAlreadyFrozen ) == true )
            {
                if( _Animator.HasState( 0, _Hash_break_away ) == true )
                {
                    if( IsMidAir() == true )
                    {
                        SetAnimState( eAnimState.air_break_away );
                    }
                    else
                    {
                        SetAnimState( eAnimState.break_away );
                    }

                    EnableAnimStateChange    = false;
                    return;
                }
            }

            //Animation set - knock

            if( IsMidAir() == true )
            {
                // Any other midair death becomes air_knocked.
                SetAnimState( eAnimState.air_knocked );     //Knocked while air
                EnableAnimStateChange        = false;
            }
            else if( damageAnimType == eDamageAnimType.knock )
            {
                // Shotgun knocks use knocked_shotgun when that start state exists and plain
                // knocked otherwise.
                if( itemType == ItemEntity.eItemType.shotgun &&
                    _Animator.HasState( 0, _Hash_knocked_shotgun_ph_start ) == true )
                {
                    SetAnimState( eAnimState.knocked_shotgun );
                }
                else
                {
                    SetAnimState( eAnimState.knocked );
                }
            }
            else if( damageAnimType == eDamageAnimType.push )
            {
                // A push death also uses the knocked state.
                SetAnimState( eAnimState.knocked );         //Knocked when push
            }
            else
            {
                // Other anim types, such as hit, keep an ongoing knocked or thrown state;
                // otherwise they play die.
                if( _AnimState == eAnimState.knocked ||
                    _AnimState == eAnimState.knocked_shotgun ||
                    _AnimState == eAnimState.throwed )
                {
                    EnableAnimStateChange = false;
                    return;
                }
                else
                {
                    SetAnimState( eAnimState.die );
                }
            }
        }

        //Prevent - Immediate animstate change

        EnableAnimStateChange                = false;
    }
}
