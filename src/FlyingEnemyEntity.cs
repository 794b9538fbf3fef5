/*
 * Drives an airborne enemy that hovers at a fixed height above the ground, picks where to fly and
 * whom to attack, reacts to hits and dies in stages. Initialize runs once and sets the flight
 * settings that the rest of the class relies on: not a ground unit, always mid-air, and a minimum
 * height. Update recomputes GroundPos every frame, and Update_die reads it to tell when the
 * falling body has reached the ground. Damage flows from DoDamage to DoHPZeroThings, which
 * switches to the die state, and Update_die then plays die, die_ph_loop and die_ph_last in turn
 * before the entity fades out. Attacks begin in Enter_attack_light_OnAnimStateEnter, which gathers
 * the targets, and deal damage in OnAttackDamage_attack, with per-type sounds and effects.
 */
using Rewired;
using System;
using UnityEngine;

/// <summary>
/// Enemy subtype whose behaviour differs from EnemyEntity in AI positioning, hit reactions, the
/// staged fall on death and per-type attacks for owl, bat, vulture and the two drone types.
/// </summary>
public class FlyingEnemyEntity : EnemyEntity
{
    /// <summary>
    /// Animator hash of the falling phase of death, played while the body is still above the
    /// ground; computed once for all instances.
    /// </summary>
    protected static int _Hash_die_ph_loop = Animator.StringToHash("die_ph_loop");
    /// <summary>
    /// Animator hash of the landing phase of death; Update_die destroys the entity once this clip
    /// has finished.
    /// </summary>
    protected static int _Hash_die_ph_last = Animator.StringToHash("die_ph_last");

    public FlyingEnemyEntity(): base()
    {
    }

    /// <summary>
    /// Runs only once per instance; later calls return at the _Initialized check before
    /// base.Initialize, so the settings below are not applied twice.
    /// </summary>
    public override void Initialize()
    {
        if (_Initialized)
        {
            return;
        }

        base.Initialize();

        this.GroundUnit = false;

        switch (_EnemyType)
        {
            case GameManager.eEnemyType.army_drone_darkfire:
            case GameManager.eEnemyType.army_drone_electric:
                // Both branches set the same height, so the enemy type has no effect here yet;
                // dividing 1.1 by the constant gives a larger height whenever the constant is
                // below 1.
                this.MinDistanceFromGround = 1.1F / Constants.AnimRotationXCos;
                break;

            default:
                this.MinDistanceFromGround = 1.1F / Constants.AnimRotationXCos;
                break;
        }

        // AI_guard_position_AttackAreaRadius set
        //
        this.AI_guard_position_AttackAreaRadius = 11.0F;

        // Marks the entity as airborne from the start; DoDamage passes !IsMidAir() to
        // DoHitEffectAndAnimFromCode, so hits are treated as on a flyer.
        this.SetMidAir(true);

        this.MoveBackModeAllowedForThisEntity = false;
   
        this.CalculateNearestXFromWidth = true;

        // The shadow stays visible and Update moves it to the ground position each frame, so it
        // tracks the flyer from below.
        this.SetShadowVisible(true);
    }

    /// <summary>
    /// Picks the next AI state. A lost game forces idle, and a pending guard position takes
    /// priority. Otherwise a weighted random pick chooses 0 (idle), 1 (fly to a point beside the
    /// target or near a player) or 2 (choose an opponent and close to attack distance). Any other
    /// value changes no state.
    /// </summary>
    protected override void ChooseAIState()
    {
        if (GameManager._Instance.Lost)
        {
            SetAIState(eAIState.idle);
            return;
        }

        // When this returns true it has already set the state for guarding, so nothing else may
        // override it this round.
        if (ChooseAI_NeedGuardPosition())
        {
            return;
        }

        int nextChoice;

        nextChoice = GameManager._Instance.RandomChoose(AI_UpdateRandomTargetWeight);

        // after choice 2, always take choice 1
        //
        if (LastChooseAIBehavior == 2)
        {
            nextChoice = 1;     // 0: idle, 1: move to random pos near player position, else: move to attack distance near nearest player
        }

        // Remembered so that the next call can force choice 1 after a choice 2, so acquiring a
        // target is always followed by a repositioning move.
        LastChooseAIBehavior = nextChoice;
     
        switch (nextChoice)
        {
            case 0:
                SetAIState(eAIState.idle);
                break;

            case 1:
                // With no opponent, fly to a random point near a random player, or near itself
                // when no player is returned.
                if (AI_TargetOpponent == null)
                {
                    Vector3 v = transform.position;
                    DamageableEntity de = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
                    if (de != null)
                    {
                        v = de.transform.position;
                    }

                    // x is random within 4 units of the camera x, y is 0 and z is within 6 units
                    // of the player z.
                    AI_TargetPos = new Vector3(UnityEngine.Random.Range(GameManager._Instance._CameraScript.transform.position.x - 4.0F, GameManager._Instance._CameraScript.transform.position.x + 4.0F), 0.0F,
                        UnityEngine.Random.Range(v.z - 6.0F, v.z + 6.0F));
                    // Keeps the point within 10 units of the player on x. Example: camera x 20 and
                    // player x 5 give x in 16..24, which is clamped to 15.
                    AI_TargetPos.x = Mathf.Clamp(AI_TargetPos.x, v.x - 10, v.x + 10);

                    // A point less than 3 units away on x is pushed 3 further away from this
                    // entity. Example: self x 10 and target 11 give sign -1, so the target becomes
                    // 14. If both x values are equal, Mathf.Sign(0) is 1 and the target moves 3
                    // units toward negative x.
                    if (Mathf.Abs(this.transform.position.x - AI_TargetPos.x) < 3.0F)
                    {
                        AI_TargetPos.x -= Mathf.Sign(this.transform.position.x - AI_TargetPos.x) * 3.0F;
                    }

                    SetAIState(eAIState.move_to_pos);
                    return;
                }
                AI_TargetPos = new Vector3(AI_TargetOpponent.transform.position.x, AI_TargetOpponent.transform.position.y, AI_TargetOpponent.transform.position.z);
                // The offset points from the opponent toward this entity's current side, with
                // length attack max distance plus a random 4..7.
                float xdash = Mathf.Sign(this.transform.position.x - AI_TargetPos.x) * (GetAttackMaxDistance() + UnityEngine.Random.Range(4.0F, 7.0F));

                // change sign left/right
                //
                if (this.LastChooseAIDeltaXSign == Mathf.Sign(xdash))
                {
                    xdash *= -1.0F;
                }

                this.LastChooseAIDeltaXSign = Mathf.Sign(xdash);

                AI_TargetPos.x += xdash;

                {
                    // The z offset is random in [minDz, minDz + 4..7] with a random sign; minDz is
                    // nonzero only when the opponent is a character holding a ranged weapon, using
                    // the player or the entity constant.
                    float minDz = 0.0F;
                    if ((AI_TargetOpponent is CharacterEntity) && ((AI_TargetOpponent as CharacterEntity).HasRangedWeaponInHand()))
                    {
                        if (AI_TargetOpponent is PlayerEntity)
                        {
                            minDz = Constants._PlayerInteractionDistanceZ;
                        }
                        else
                        {
                            minDz = Constants._EntityInteractionDistanceZ;
                        }
                    }
                    AI_TargetPos.z += ((UnityEngine.Random.value < 0.5F) ? 1 : -1) * UnityEngine.Random.Range(minDz, minDz + UnityEngine.Random.Range(4.0F, 7.0F));
                }

                {
                    // Run branch: taken about 80% of the time, only if the animator has a run
                    // state, the category is army_human, infected_animal or elite, and the point
                    // is more than 3 units away on x.
                    bool hasMoveAnim = false;
                    float minDistance = 3.0F;
                    const float probability = .8F;

                    if (_Animator.HasState(0, _Hash_run))
                    {
                        hasMoveAnim = true;
                    }
                    if (UnityEngine.Random.value < probability && hasMoveAnim)
                    {   // 80% of time will try to run when target distance is far
                        if ((_EnemyCategory == eEnemyCategory.army_human) || (_EnemyCategory == eEnemyCategory.infected_animal) || (_EnemyCategory == eEnemyCategory.elite))
                        {   // run only if human (and animals)
                            if (minDistance < Mathf.Abs(this.transform.position.x - AI_TargetPos.x))
                            {   // run if far horizontally

                                // check flip of monster 
                                //
                                float dx = this.transform.position.x - AI_TargetPos.x;
                                // Flips when dx and facing disagree. Example: dx > 0 means the
                                // point is to the left, so a right-facing entity turns around.
                                if (((dx > 0) && (this.GetFacingRight()))                   // current direction is left but need to move to right
                                        || ((dx < 0) && (!this.GetFacingRight())))          // current direction is right but need to move to left
                                {
                                    this.Flip();
                                }
                                // Move-back mode is cleared both before and after SetAIState so it
                                // is off when running starts; the break skips the 3-unit push
                                // below.
                                MoveBackModeEnabled = false;
                                SetAIState(eAIState.move_to_pos);
                                MoveBackModeEnabled = false;
                                StartRunning();
                                break;
                            }
                        }
                    }
                }
                // Non-running path: same 3-unit push-away on x as above, then a normal
                // move_to_pos.
                if (Mathf.Abs(this.transform.position.x - AI_TargetPos.x) < 3.0F)
                {
                    AI_TargetPos.x -= Mathf.Sign(this.transform.position.x - AI_TargetPos.x) * 3.0F;
                }
                SetAIState(eAIState.move_to_pos);
                break;

            case 2:
                // Cleared first so that a failed search below ends in the random-position fallback
                // rather than keeping an old target.
                AI_TargetOpponent = null;
                int chooseOpponent = GameManager._Instance.RandomChoose(AI_ChooseOpponentWeight);
                // With enemy-versus-enemy disabled the pick is forced to 0, which still falls back
                // to AI_FindClosestEnemy when no damageable player is found.
                if (!GameManager._Instance.EnemyAttackEnemyEnabled)
                {   // when this flag is false (normal mode) enemies only attack players
                    chooseOpponent = 0;
                }

                switch (chooseOpponent)
                {
                    case 0:
                        if (AI_PlayerIsMyEnemy)
                        {
                            AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
                            // A player that cannot be damaged by this entity is discarded, which
                            // allows the fallback.
                            if ((AI_TargetOpponent != null) && (!AI_TargetOpponent.IsDamageable(this)))
                            {
                                AI_TargetOpponent = null;
                            }
                        }
                        if (AI_TargetOpponent == null)
                        {   // if no players found when looking for players, find enemies
                            if (AI_MyEnemies.Length > 0)
                            {
                                AI_TargetOpponent = AI_FindClosestEnemy(10.0F, false, this.transform.position);
                            }
                        }
                        break;

                    // Prefers the closest enemy (15.0F here against 10.0F in case 0) and falls
                    // back to a damageable random player.
                    case 1:
                        if (AI_MyEnemies.Length > 0)
                        {
                            AI_TargetOpponent = AI_FindClosestEnemy(15.0F, false, this.transform.position);
                        }
                        if (AI_TargetOpponent == null)
                        {   // if no enemies found when looking for enemies, find player
                            if (AI_PlayerIsMyEnemy)
                            {
                                AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
                                if ((AI_TargetOpponent != null) && (!AI_TargetOpponent.IsDamageable(this)))
                                {
                                    AI_TargetOpponent = null;
                                }
                            }
                        }
                        break;
                }

                // The same random-position logic as choice 1 without a target, so the entity still
                // moves around.
                if (AI_TargetOpponent == null)
                {   // if no target, set random pos near player
                    Vector3 v = transform.position;
                    DamageableEntity de = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
                    if (de != null)
                    {
                        v = de.transform.position;
                    }

                    AI_TargetPos = new Vector3(UnityEngine.Random.Range(GameManager._Instance._CameraScript.transform.position.x - 4.0F, GameManager._Instance._CameraScript.transform.position.x + 4.0F), 0.0F,
                        UnityEngine.Random.Range(v.z - 6.0F, v.z + 6.0F));
                    AI_TargetPos.x = Mathf.Clamp(AI_TargetPos.x, v.x - 10, v.x + 10);

                    if (Mathf.Abs(this.transform.position.x - AI_TargetPos.x) < 3.0F)
                    {
                        AI_TargetPos.x -= Mathf.Sign(this.transform.position.x - AI_TargetPos.x) * 3.0F;
                    }

                    SetAIState(eAIState.move_to_pos);
                    return;
                }
                // A target exists: approach it to attack range.
                SetAIState(eAIState.move_to_attack_distance);
                break;
        }
    }

    /// <summary>
    /// Does nothing while the game is paused (timeScale 0). After base.Update the ground position
    /// is recomputed from the current position and the shadow is placed on it; Update_die measures
    /// height against this GroundPos.
    /// </summary>
    protected override void Update()
    {
        if (Time.timeScale == 0.0F)
        {
            return;
        }

        base.Update();

        CalculateGroundPos(transform.position, false);

        this.SetShadowPositionToGroundPos();
    }

    /// <summary>
    /// called on die anim of this entity
    /// </summary>
    protected override void Update_die()
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }

        // When the die clip has finished, MinDistanceFromGround is dropped to 0 so the body can
        // sink. A body more than 0.1 above the ground plays the falling loop; one already lower
        // goes straight to landing.
        if (this._Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_die)
        {
            if (this._Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0F)
            {
                this.MinDistanceFromGround = 0.0F;

                float deltaY = transform.position.y - GroundPos.y;
                if (deltaY > 0.1F)
                {
                    AnimatorPlay(_Hash_die_ph_loop, 0, 0.0F);
                }
                else
                {
                    AnimatorPlay(_Hash_die_ph_last, 0, 0.0F);
                }
            }
        }
        
        // During the falling loop, once the body is within 0.1 of the ground, the landing phase
        // starts and the landing effects run.
        if (this._Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_die_ph_loop)
        {
            float y = transform.position.y - GroundPos.y;
            bool b_phase_last = false;
            if (y < 0.1F)
            {
                b_phase_last = true;
            }
            if (b_phase_last)
            {
                AnimatorPlay(_Hash_die_ph_last, 0, 0.0F);

                if (Shadow)
                {
                    Shadow.FadeOut(0.5F);
                }

                // Decal position is 0.5 behind the facing direction: facing right gives x - 0.5.
                Vector3 v = new Vector3(transform.position.x + (GetFacingRight() ? -1 : 1) * 0.5F, transform.position.y, transform.position.z);
                switch (this._EnemyType)
                {
                    case GameManager.eEnemyType.army_drone_darkfire:
                    case GameManager.eEnemyType.army_drone_electric:
                        // Drones leave a random-index oil decal and play their death sound; other
                        // types leave blood only if HasBlood.
                        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_oil_medium_", 1, 3, v, 0.0F, 1);
                        SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "drone_die", true, true, false);
                        break;

                    default:
                        if (HasBlood)
                        {
                            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, v, 0.0F, 1);
                        }
                        break;
                }

                // Ongoing damage-over-time and buffs end at the moment of landing.
                StopAllDOTs();
                StopAllBuffs();
            }
        }

        if (this._Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_die_ph_last)
        {
            // After the landing clip finishes, death is reported to the map, a 3 second fade-out
            // and destroy begins and the time scale is reset. The Destroying check stops this from
            // repeating on later frames once destruction is under way.
            if (this._Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0F)
            {
                // check if need to destroy entity
                if (!Destroying)
                {
                    MapData.EnemyDied(_EnemyCategory, _EnemyType);

                    FadeOutAndDestroy(3.0F);

                    GameManager._Instance.ResetTimeScale();
                }
            }
        }
    }

    /// <summary>
    /// One-shot handler for reaching zero HP. The enable flag is cleared at once, so any later call
    /// returns early. Drops use the attacker's modified luck, or 100 with no attacker. A frozen
    /// state adds the die_frozen effect, and after the die state is set further anim state changes
    /// are blocked.
    /// </summary>
    protected override void DoHPZeroThings(eDamageAnimType damageAnimType, eDamageType damageType, ItemEntity.eItemType itemType, DamageableEntity entityWhoAttack, float hpBeforeDamage)
    {
        if (!DoHPZeroThingsCallEnabled)
        {   // for testing
            return;
        }
        DoHPZeroThingsCallEnabled = false;

        DoHPZeroPreThings();
        DamageableEntity enemyWhoAttack = DoHPZeroAttackerSet_EnemyEntity(entityWhoAttack);

        float attackerLuck = (enemyWhoAttack != null) ? enemyWhoAttack.GetModifiedLuck() : 100f;
        DoHPZeroItemDrops_EnemyEntity(attackerLuck, _EnemyCategory);

        if (_AnimState == eAnimState.frozen
                || _AnimState == eAnimState.frozen_hit
                || _AnimState == eAnimState.frozen_hit_from_back)
        {   // special die anim for frozen
        
            PlayEffect("die_frozen", this.GetFacingRight(), true);
        }

        this.SetAnimState(eAnimState.die);

        this.EnableAnimStateChange = false;
    }

    /// <summary>
    /// Returns false only when this entity is not damageable by the attacker or is protected; every
    /// other path applies damage and returns true. The checks run in order: death, no anim, alone,
    /// hit anim from code, frozen, unstoppable, hit-in-a-row limit, and finally a full hit
    /// animation.
    /// </summary>
    public override bool DoDamage(DoDamageParameters p, bool attackedFromBack)
    {
        if (!this.IsDamageable(p.entityWhoAttack))
        {
            return false;
        }

        if (this.IsProtectedFromDamage(p))
        {
            return false;
        }

        float hpBeforeDamage = _CurrentHP;

        // calculate modified luck and substract hp
        //
        DoDamageBase(p, attackedFromBack);

        // The ice DOT is read after damage is applied; it decides the back-attack reaction and
        // blocks the unstoppable shortcut.
        bool frozen = false;
        if (HasDOT(eDamageType.ice))
        {
            frozen = true;
        }

        if (attackedFromBack)
        {
            ReactForAttackFromBack(_CurrentHP <= 0, frozen);
        }

        // Random.Range on ints excludes the maximum, so this plays hit_1 to hit_4.
        SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "hit_" + UnityEngine.Random.Range(1, 5), true, true, false);

        // Death is handled before any hit animation, so a killing blow never plays hit.
        if (_CurrentHP <= 0.0F)
        {   // dead
            DoHPZeroThings(p.damageAnimType, p.damage1.DamageType, p.itemType, p.entityWhoAttack, hpBeforeDamage);
            return true;
        }

        if (p.damageAnimType == eDamageAnimType.no_damageanim)
        {   // special case, do nothing
            return true;
        }

        // With an alone event, an ice DOT freezes the entity unless it is invulnerable; otherwise
        // no animation changes.
        if (p.damageAnimType == eDamageAnimType.alone)
        {   // if alone damage event (ex. fire), hit anim is played here
            if (HasDOT(eDamageType.ice))
            {
                if (!HasBuff(eBuffType.invulnerability))
                {
                    SetAnimState(eAnimState.frozen);
                    return true;
                }
            }
            return true;
        }

        if (p.damageAnimType == eDamageAnimType.hit_anim_from_code)
        {   // play hit effect, but in this case, state change is made and this frame, consisting this state is made.
            // because of differnt delay before attack (Character: almost no delay, FlyingEnemy: very long),
            // instead of playing in this frame, play from code
            DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, !IsMidAir());
            return true;
        }

        // A regular hit under an ice DOT plays frozen_hit unless the entity is invulnerable.
        if (HasDOT(eDamageType.ice))
        {
            if (!HasBuff(eBuffType.invulnerability))
            {                
                SetAnimState(eAnimState.frozen_hit);
                return true;
            }
        }

        // Unstoppable entities get only the effect from code and never enter the hit state, unless
        // frozen.
        if (IsUnstoppable() && (!frozen))
        {   // unstoppable           
            DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, !IsMidAir());
            return true;
        }

        // check if already in hit animation
        //
        if ((p.entityWhoAttack != null) && (p.entityWhoAttack.IsMidAir()))
        {   // if attacker is on the air, always hit
        }
        else
        {
            // Inside the hit-cooldown window, once HitNumInRow reaches the game's maximum, only
            // the effect from code plays. An attacker in mid-air skips this limit.
            if (Time.time < HitEnabledTime)
            {
                if (HitNumInRow >= GameManager._Instance.GetHitNumInRowMaxEnemy())
                {   // do not allow hit directly
                    DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, !IsMidAir());
                    return true;
                }
            }
        }

        // play new hit animation from the beginning
        SetAnimState(eAnimState.hit);
        return true;
    }

    /// <summary>
    /// Builds the set of entities the light attack may hit, using the light attack min and max
    /// distance, and plays the per-type attack voice. The dark fire drone plays nothing here.
    /// </summary>
    protected override void Enter_attack_light_OnAnimStateEnter()
    {
        // go to attack animation, attacker PASSES attack_light_enter stage because of this code,
        // so call eae_attack_light_start directly here

        // enemy will attack, make set of damageable entities
        // no special attack damage capsule for enemies is used
        this.SetEnemyWillBeDamaged(false, _LightAttackMaxDistance, _LightAttackMinDistance, true, Constants.DistanceXMatch, Constants.DistanceXMatch, false);

        switch (_EnemyType)
        {
            case GameManager.eEnemyType.infected_owl:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_owl_attack", true, true, false);
                break;

            case GameManager.eEnemyType.infected_bat:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_bat_attack", true, true, false);
                break;

            case GameManager.eEnemyType.infected_vulture:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.enemy_voice, "infected_vulture_attack", true, true, false);
                break;

            case GameManager.eEnemyType.army_drone_darkfire:
                break;

            case GameManager.eEnemyType.army_drone_electric:
                // The electric drone also starts the electric_charge effect, which
                // Exit_attack_light_OnAnimStateExit stops.
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "electric_defibrillator", false, false, false);

                // play it on this name, because it will be stopped on exit attack anim
                PlayEffect("electric_charge", GetFacingRight(), true);
              
                break;

        }
    }

    /// <summary>
    /// Stops the charge effect started on entry, so it does not outlive the attack animation.
    /// </summary>
    protected override void Exit_attack_light_OnAnimStateExit()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.army_drone_electric:
                StopEffect("electric_charge", false);
                break;
        }
    }

    /// <summary>
    /// special code for this entity (because it sets AttackStartTime to zero after damage)
    /// </summary>
    private void OnAttackDamage_attack()
    {
        // Deals the attack's damage. It returns early on an invalid animator hash, during a state
        // change or after a change since LateUpdate. Counter attacks are turned off and the shared
        // damage parameters are rebuilt for each enemy type.
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }

        if (IsAnimStateChanging())
        {   // no damage when anim state is changing
            return;
        }

        if (IsAnimStateChangedSinceLateUpdate())
        {   // set event not from here, but from late update
            return;
        }
        
        // force counter attack is not possible when attacking
        //
        AttackPhase_CounterAttackPossible = false;

        // The target set from entry is dropped here, before damage is dealt.
        EnemyWillBeDamaged = null;
        
        this._DoDamageParameters.Clear();
        this._DoDamageParameters.entityWhoAttack = this;

        switch (_EnemyType)
        {
            case GameManager.eEnemyType.army_drone_darkfire:
                PlayEffect("muzzle_fire", GetFacingRight(), true);
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "flamethrower", true, true, false);

                _DoDamageParameters.damageAnimType = eDamageAnimType.hit;
                // Direct damage is the modified unarmed stat. The second part is a dark fire DOT
                // of 1.0 per 0.5 s period over 4 s, which is 8 periods.
                _DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, _UnarmedBaseDamage);
                _DoDamageParameters.damage2.DamageType = eDamageType.dark_fire;
                _DoDamageParameters.damage2.DOT = true;
                _DoDamageParameters.damage2.DOTFullSec = 4.0F;
                _DoDamageParameters.damage2.DOTPeriodSec = 0.5F;
                _DoDamageParameters.damage2.Damage = 1.0F;
                _DoDamageParameters.damage2.DamageType = eDamageType.dark_fire;
                _DoDamageParameters.itemType = ItemEntity.eItemType.flamethrower;

                bool darkfireDamaged = DamageEnemies(_LightAttackDamageRange, 0.0F, true, false, 0.4F, 0.33F, false, false);
                if (darkfireDamaged)
                {
                    // A hit resets AttackStartTime to 0 and plays the collision effect.
                    this.AttackStartTime = 0;
                    PlayEffect("damage_collision", GetFacingRight(), true);
                }

                break;

            case GameManager.eEnemyType.army_drone_electric:
                PlayEffect("electric_attack", GetFacingRight(), true);
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "impact_electric", true, true, false);
                
                // Clear wipes entityWhoAttack as well, so it is set again below. Electric damage
                // is 10 direct plus a 1.0 DOT every 0.4 s over 4 s.
                this._DoDamageParameters.Clear();
                this._DoDamageParameters.itemType = ItemEntity.eItemType.shock_gun;
                this._DoDamageParameters.damageAnimType = eDamageAnimType.hit;
                this._DoDamageParameters.entityWhoAttack = this;

                this._DoDamageParameters.damage1.DamageType = eDamageType.electricity;
                this._DoDamageParameters.damage1.Damage = 10.0f;

                this._DoDamageParameters.damage2.DamageType = eDamageType.electricity;
                this._DoDamageParameters.damage2.Damage = 1.0F;
                this._DoDamageParameters.damage2.DOT = true;
                this._DoDamageParameters.damage2.DOTFullSec = 4.0F;
                this._DoDamageParameters.damage2.DOTPeriodSec = 0.4F;

                // Area damage centred on this entity with 3.5F, without the hit check that the
                // other types use.
                GameManager._Instance.DoAreaDamage(this._DoDamageParameters, this, 3.5F, 0);

                break;

            default:

                // Random.Range on ints excludes the maximum, so this picks unarmed_attack_1 to
                // unarmed_attack_6.
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "unarmed_attack_" + UnityEngine.Random.Range(1, 7), true, true, false);

                _DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, _UnarmedBaseDamage);
                _DoDamageParameters.damageAnimType = eDamageAnimType.hit;
                _DoDamageParameters.itemType = ItemEntity.eItemType.invalid;
     
                bool unarmedDamaged = DamageEnemies(_LightAttackDamageRange, 0.0F, true, false, 0.4F, 0.33F, false, false);
                if (unarmedDamaged)
                {
                    this.AttackStartTime = 0;
                    PlayEffect("damage_collision", GetFacingRight(), true);
                }

                break;

            
        }
    }
}
