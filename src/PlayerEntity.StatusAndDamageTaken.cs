public partial class PlayerEntity : CharacterEntity
{
    /// <summary>
    /// Fills the parallel StatisticsID, StatisticsColor and StatisticsValue arrays row by row, with
    /// idx as the next free row, then hands them to the status panel. The HP row is always row 0,
    /// which SetHPBar relies on when it refreshes only that row.
    /// </summary>
    private void SetStatisticsPanel()
    {
        int idx = 0;

        SetStatisticsStringsHP(idx);
        ++idx;

        // UD
        {
            StatisticsID[idx] = GetIDString(Entity.ePrimaryStatistic.unarmed_damage);
            StatisticsColor[idx] = Constants.Color_PrimaryStatisticsModifiers;

            // The modified damage is shown with one decimal below 10 and as a rounded whole number
            // from 10 up. Adding ±0.5 before the int cast rounds half away from zero, because the
            // cast truncates: 12.6 gives 13.1 and then 13, and -12.6 gives -13.1 and then -13.
            float valueModified = GetModifiedUnarmedBaseDamage();

            if (valueModified < 10.0f) StatisticsValue[idx] = valueModified.ToString("0.0");
            else StatisticsValue[idx] = ((int)((valueModified > 0.0f ? 0.5f : (-0.5f)) + valueModified)).ToString();

            // A bracketed difference from the unmodified base is appended only when modifiers
            // changed the value. diffAbs keeps the sign of diff, so every negative difference
            // takes the one-decimal branch. For example, base 5.0 and modified 7.34 give "7.3
            // (+2.3)".
            if (valueModified != _UnarmedBaseDamage)
            {
                float diff = valueModified - _UnarmedBaseDamage;

                float diffAbs = diff;

                if (diffAbs < 10.0f) StatisticsValue[idx] += " (" + (diff > 0.0f ? "+" : string.Empty) + diffAbs.ToString("0.0") + ")";
                else StatisticsValue[idx] += " (" + (diff > 0.0f ? "+" : string.Empty) + ((int)((diff > 0.0f ? 0.5f : (-0.5f)) + diffAbs)).ToString() + ")";
            }

            ++idx;
        }

        // CRIT
        {
            StatisticsID[idx] = GetIDString(Entity.ePrimaryStatistic.critical);
            StatisticsColor[idx] = Constants.Color_PrimaryStatisticsModifiers;

            // The finesse trait adds a flat bonus after the other modifiers. The total is then
            // capped at 100 before display, so the shown difference is also measured against the
            // capped value.
            float valueModified = GetModifiedPrimaryStatistic(Entity.ePrimaryStatistic.critical, _CriticalDamagePercent);
            if (GetTrait(Entity.eTrait.finesse))
            {
                valueModified += Constants.eTrait_finesse_critical;
            }

            valueModified = UnityEngine.Mathf.Min(100.0f, valueModified);

            StatisticsValue[idx] = ((int)((valueModified > 0.0f ? 0.5f : (-0.5f)) + valueModified)).ToString() + "%";

            if (valueModified != _CriticalDamagePercent)
            {
                float diff = valueModified - _CriticalDamagePercent;
                // The difference is rounded with the same half-away-from-zero trick. Base 10 and
                // modified 25.4 display as "25% (+15%)".
                int diffInt = ((int)((diff > 0.0f ? 0.5f : (-0.5f)) + diff));
                StatisticsValue[idx] += " (" + (diff > 0.0f ? "+" : string.Empty) + diffInt.ToString() + "%)";
            }

            ++idx;
        }

        // RECH
        {
            StatisticsID[idx] = GetIDString(Entity.ePrimaryStatistic.recharge);
            StatisticsColor[idx] = Constants.Color_PrimaryStatisticsModifiers;

            // This row uses the same pattern as the critical row, without any trait bonus or cap.
            float valueModified = GetModifiedPrimaryStatistic(Entity.ePrimaryStatistic.recharge, _SpellRechargeSpeed);

            StatisticsValue[idx] = ((int)((valueModified > 0.0f ? 0.5f : (-0.5f)) + valueModified)).ToString() + "%";

            if (valueModified != _SpellRechargeSpeed)
            {
                float diff = valueModified - _SpellRechargeSpeed;
                int diffInt = ((int)((diff > 0.0f ? 0.5f : (-0.5f)) + diff));
                StatisticsValue[idx] += " (" + (diff > 0.0f ? "+" : string.Empty) + diffInt.ToString() + "%)";
            }

            ++idx;
        }

        // LUCK
        {
            StatisticsID[idx] = GetIDString(Entity.ePrimaryStatistic.luck);
            StatisticsColor[idx] = Constants.Color_PrimaryStatisticsModifiers;

            // This row uses the same pattern again, for luck.
            float valueModified = GetModifiedPrimaryStatistic(Entity.ePrimaryStatistic.luck, _Luck);

            StatisticsValue[idx] = ((int)((valueModified > 0.0f ? 0.5f : (-0.5f)) + valueModified)).ToString() + "%";

            if (valueModified != _Luck)
            {
                float diff = valueModified - _Luck;
                int diffInt = ((int)((diff > 0.0f ? 0.5f : (-0.5f)) + diff));
                StatisticsValue[idx] += " (" + (diff > 0.0f ? "+" : string.Empty) + diffInt.ToString() + "%)";
            }

            ++idx;
        }

        // RESISTANCE
        {
            // The loop starts at index 1, so the first resistance entry is never listed. Each
            // resistance is probed by asking how much a 100-point hit would do after resistance.
            for (int i = 1; i < System.Enum.GetValues(typeof(Entity.eResistance)).Length; ++i)
            {
                // Resistance rows stop once every slot is used, so any remaining resistances are
                // dropped silently.
                if (idx == StatisticsID.Length)
                    break;

                Entity.eResistance resistance = (Entity.eResistance)eResistanceTypes.GetValue(i);
                
                float percent = GetDamageModifiedByResistance(resistance, 100.0f);

                // A result of exactly 100 means this resistance has no effect, and it gets no row.
                if (percent == 100.0f)
                    continue;

                StatisticsID[idx] = GetIDString(resistance);
                StatisticsColor[idx] = Constants.Color_ResistanceModifiers;
                // The row shows the share of damage removed: a probe result of 75 gives (int)(0.5
                // + 100 - 75) = 25, shown as "25%".
                StatisticsValue[idx] = ((int)((percent > 0.0f ? 0.5f : (-0.5f)) + 100.0f - percent)).ToString() + "%";

                ++idx;
            }
        }

        // An empty ID marks the end of the filled rows. When every slot is already filled, no
        // marker is written.
        if (idx < StatisticsID.Length)
        {
            StatisticsID[idx] = string.Empty;
        }

        StatusPanel.SetStatisticsPanel(PlayerStatusPanel.eStatusPanel.statistics, this);
    }

    public void SetAllActive(bool active)
    {
        // Both this object and the separate PlayerStuff object are toggled together, so they share
        // the same visibility.
        gameObject.SetActive(active);
        PlayerStuff.SetActive(active);
    }

    public void SetPlayerControllerId(int id)
    {
        // Setting the same id again returns early, so the existing input objects are kept rather
        // than rebuilt.
        if (_PlayerControllerId == id)
            return;

        _PlayerControllerId = id;
        // Ids start at 1 for a real controller and are passed on zero-based: id 1 builds inputs
        // for index 0. Zero or a negative id drops both input objects.
        if (_PlayerControllerId > 0)
        {
            _PlayerInput = new PlayerInputRewired(_PlayerControllerId - 1);
            _PlayerInputCache = new PlayerInputRewired(_PlayerControllerId - 1);
        }
        else
        {
            _PlayerInput = null;
            _PlayerInputCache = null;
        }
    }

    public int GetPlayerControllerId()
    {
        return _PlayerControllerId;
    }

    public void RefreshMaxHPAndStatisticsPanel()
    {
        // The current HP is clamped to the new modified maximum before anything is drawn. This way
        // a lowered maximum never leaves the bar above 100 percent.
        float maxHpModified = GetModifiedPrimaryStatistic(Entity.ePrimaryStatistic.hp, _MaxHP);
        if (_CurrentHP > maxHpModified)
        {
            _CurrentHP = maxHpModified;
        }

        SetStatisticsPanel();

        PlayerTopPanel.SetMaxHP(maxHpModified);
        // The bar takes a percentage: 30 HP of a 40 max gives 75.
        SetHPBar(100.0f * _CurrentHP / maxHpModified);
    }

    protected override void SetHPBar(float percent)
    {
        // The hypochondriasis trait draws the bar at a tenth of the real percentage, so 75 shows
        // as 7.5. Only what is displayed changes; _CurrentHP is untouched.
        if (GetTrait(Entity.eTrait.hypochondriasis))
        {
            percent = 0.1f * percent;
        }

        PlayerTopPanel.SetHP(percent);
        // Only row 0, the HP row, is rebuilt here, followed by the panel's HP-only refresh. This
        // avoids recomputing every statistic on each HP change.
        SetStatisticsStringsHP(0);
        StatusPanel.SetHPOnStatisticsPanel(PlayerStatusPanel.eStatusPanel.statistics, this);
    }

    public void AddBadgeMoney(float num)
    {
        // The money_bag item doubles gains only: adding 5 with the bag gives +10 in total. A
        // negative or zero num is applied once.
        if (HasPassiveItem(ItemEntity.ePassiveType.money_bag) && num > 0.0f)
        {
            _BadgeMoney += num;
        }
        _BadgeMoney += num;

        PlayerTopPanel.SetBadgeNumber(_BadgeMoney);

        if (num > 0.0f)
        {
            // The pickup effect plays only for gains.
            PlayEffect("badge_up", GetFacingRight(), true);
        }

        // PASSIVE ITEM: HealersGold
        if (HasPassiveItem(ItemEntity.ePassiveType.healers_gold))
        {
            // HealersGold heals 1 on every call, whatever the sign of num, including zero or
            // negative amounts.
            Heal(1);
        }
    }

    public void AddEnergyCell(float num)
    {
        _EnergyCell += num;
        
        PlayerTopPanel.SetEnergyCellNumber(_EnergyCell);

        if (num > 0.0f)
        {
            PlayEffect("e_cell_up", GetFacingRight(), true);
        }
    }

    private void SetTraitDefault(Entity.eTrait trait)
    {
        // Only the first trait slot is replaced. The top-panel icon and the traits panel are then
        // refreshed to match it.
        Traits[0] = trait;
        PlayerTopPanel.SetTraitIcon(GameManager._Instance.GetTraitIcon(Traits[0]));
        SetTraitsPanel();
    }

    public void SetTraitPrev()
    {
        // This steps the first trait backward, wrapping around.
        Entity.eTrait trait = Traits[0];

        // SPEC ITEM: ability_trait_modification
        if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_trait_modification))
        {
            System.Array values = System.Enum.GetValues(typeof(Entity.eTrait));
            int idx = System.Array.IndexOf(values, trait);
            if (idx == 0)
            {
                idx = values.Length - 1;
            }
            else
            {
                --idx;
            }
            trait = (Entity.eTrait)values.GetValue(idx);
        }
        else
        {
            // Without the ability, the only choices are no_trait and TraitOriginal, so this just
            // toggles between those two.
            if (trait == Entity.eTrait.no_trait)
            {
                trait = TraitOriginal;
            }
            else
            {
                trait = Entity.eTrait.no_trait;
            }
        }

        SetTraitDefault(trait);
    }

    public void SetTraitNext()
    {
        // This mirrors SetTraitPrev in the other direction: the last enum value wraps to index 0,
        // and without the ability the same two-way toggle applies.
        Entity.eTrait trait = Traits[0];

        // SPEC ITEM: ability_trait_modification
        if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_trait_modification))
        {
            System.Array values = System.Enum.GetValues(typeof(Entity.eTrait));
            int idx = System.Array.IndexOf(values, trait);
            if (idx == values.Length - 1)
            {
                idx = 0;
            }
            else
            {
                ++idx;
            }
            trait = (Entity.eTrait)values.GetValue(idx);
        }
        else
        {
            if (trait == Entity.eTrait.no_trait)
            {
                trait = TraitOriginal;
            }
            else
            {
                trait = Entity.eTrait.no_trait;
            }
        }

        SetTraitDefault(trait);
    }

    protected override void DoHPZeroThings(DamageableEntity.eDamageAnimType damageAnimType, 
                                           DamageableEntity.eDamageType damageType,
                                           ItemEntity.eItemType itemType,
                                           DamageableEntity entityWhoAttack,
                                           float hpBeforeDamage)
    {
        // The flag makes the death handling run once. Later zero-HP hits return here until
        // DoHPZeroThingsCallEnabled is set true again.
        if (!DoHPZeroThingsCallEnabled)
            return;

        DoHPZeroThingsCallEnabled = false;

        SoundManager._Instance.PlaySfx(gameObject,
                                       SoundManager.eSfxCategory.character,
                                       "player_die",
                                       false,
                                       false,
                                       false);

        // Besides the generic death sound, only punk_girl and wheelchaired have their own zero-HP
        // voice line. Other characters get only the generic sound.
        switch (_PlayerStringID)
        {
            case PlayerEntity.ePlayerStringID.punk_girl:
                SoundManager._Instance.PlaySfx(gameObject,
                                               SoundManager.eSfxCategory.character,
                                               "punk_girl_zero_hp",
                                               true,
                                               true,
                                               false);
                break;

            case PlayerEntity.ePlayerStringID.wheelchaired:
                SoundManager._Instance.PlaySfx(gameObject,
                                               SoundManager.eSfxCategory.character,
                                               "wheelchaired_zero_hp",
                                               true,
                                               true,
                                               false);
                break;
        }

        // Buffs are stopped and any held weapon is dropped before the death pose is chosen.
        StopAllBuffs();

        if (WeaponItemInHandEntity)
        {
            DropWeaponItem();
        }

        if (_AnimState == eAnimState.frozen ||
            _AnimState == eAnimState.frozen_hit ||
            _AnimState == eAnimState.frozen_hit_from_back)
        {
            PlayEffect("die_frozen", GetFacingRight(), true);
        }

        // Every path below ends with EnableAnimStateChange false, which locks in whatever death or
        // knocked state was set or kept.
        if (damageAnimType == DamageableEntity.eDamageAnimType.alone)
        {
            if (IsMidAir())
            {
                // If the player is already flying from a knock or air hit, that animation is kept
                // rather than restarted.
                if (_AnimState == eAnimState.air_knocked ||
                    _AnimState == eAnimState.air_hit)
                {
                    EnableAnimStateChange = false;
                    return;
                }

                SetAnimState(eAnimState.air_knocked);
                EnableAnimStateChange = false;
                return;
            }

            // On the ground, an ongoing knocked or thrown animation already shows the fall, so it
            // is kept.
            if (_AnimState == eAnimState.knocked ||
                _AnimState == eAnimState.knocked_shotgun ||
                _AnimState == eAnimState.throwed)
            {
                EnableAnimStateChange = false;
                return;
            }

            if (damageType == DamageableEntity.eDamageType.smoke)
            {
                SetAnimState(eAnimState.die_gas);
            }
            else if (damageType == DamageableEntity.eDamageType.electricity)
            {
                SetAnimState(eAnimState.die_electricity);
            }
            else
            {
                SetAnimState(eAnimState.die_alone);
            }
        }
        else
        {
            // A yx hit always uses air_knocked in the air or die_alone on the ground, regardless
            // of damage type.
            if (damageAnimType == DamageableEntity.eDamageAnimType.yx)
            {
                if (IsMidAir())
                {
                    SetAnimState(eAnimState.air_knocked);
                }
                else
                {
                    SetAnimState(eAnimState.die_alone);
                }
                EnableAnimStateChange = false;
                return;
            }

            if (IsMidAir())
            {
                SetAnimState(eAnimState.air_knocked);
                EnableAnimStateChange = false;
                return;
            }

            // When the player is not already knocked, a coin flip allows a damage-specific death
            // for smoke, electricity or fire. Any other type, or a lost flip, falls through to the
            // knocked animations.
            if (_AnimState != eAnimState.knocked &&
                _AnimState != eAnimState.knocked_shotgun &&
                _AnimState != eAnimState.throwed &&
                UnityEngine.Random.value < 0.5f)
            {
                if (damageType == DamageableEntity.eDamageType.smoke)
                {
                    SetAnimState(eAnimState.die_gas);
                    EnableAnimStateChange = false;
                    return;
                }

                if (damageType == DamageableEntity.eDamageType.electricity)
                {
                    SetAnimState(eAnimState.die_electricity);
                    EnableAnimStateChange = false;
                    return;
                }

                if (damageType == DamageableEntity.eDamageType.fire)
                {
                    SetAnimState(eAnimState.die_alone);
                    EnableAnimStateChange = false;
                    return;
                }
            }

            if (itemType == ItemEntity.eItemType.shotgun)
            {
                SetAnimState(eAnimState.knocked_shotgun);
            }
            else
            {
                SetAnimState(eAnimState.knocked);
            }
        }

        EnableAnimStateChange = false;
    }

    public override bool IsProtectedFromDamage(DamageableEntity.DoDamageParameters p)
    {
        if (base.IsProtectedFromDamage(p))
            return true;

        // This adds to the base rule. While a CPR is in progress and MapData.NumCreatedEnemies is
        // zero, turret attacks and trap hits do nothing to the player. Attacks from any other
        // source still land.
        if (CPRInProgressEntity)
        {
            if (CPRInProgressEntity.CPRInProgress)
            {
                if (MapData.NumCreatedEnemies == 0)
                {
                    if (p.entityWhoAttack)
                    {
                        if (p.entityWhoAttack is TurretEntity)
                            return true;
                    }

                    if (p.damageAnimType == DamageableEntity.eDamageAnimType.trap_hit)
                        return true;
                }
            }
        }

        return false;
    }

    public override bool DoDamage(DamageableEntity.DoDamageParameters p, bool attackedFromBack)
    {
        // The order matters: rejected or protected hits return false before any block roll, trait
        // or effect is applied.
        if (!IsDamageable(p.entityWhoAttack))
            return false;

        if (IsProtectedFromDamage(p))
            return false;

        if (_AnimState == eAnimState.block)
        {
            // The integer Random.Range excludes its upper bound, so the roll is 0..BlockSuccess
            // and a block holds when the roll is below 2. With a streak of 0 or 1 a block always
            // holds; at 2 it holds 2 times in 3; at 3 it holds 2 times in 4. A failed block resets
            // the streak.
            if (UnityEngine.Random.Range(0, BlockSuccess + 1) < 2)
            {
                p.successfulBlock = true;
                ++BlockSuccess;
            }
            else
            {
                BlockSuccess = 0;
            }
        }

        // Auto-combo attacks, unstoppable attackers, yx hits and pushes all cancel a block that
        // has just succeeded and reset the streak, so they can never be blocked.
        if (p.entityWhoAttack && p.entityWhoAttack.AutoComboAttack > 0)
        {
            p.successfulBlock = false;
            BlockSuccess = 0;
        }

        if (p.entityWhoAttack && p.entityWhoAttack.IsUnstoppable())
        {
            p.successfulBlock = false;
            BlockSuccess = 0;
        }

        if (p.damageAnimType == DamageableEntity.eDamageAnimType.yx)
        {
            p.successfulBlock = false;
            BlockSuccess = 0;
        }

        if (p.damageAnimType == DamageableEntity.eDamageAnimType.push)
        {
            p.successfulBlock = false;
            BlockSuccess = 0;
        }

        // TRAIT
        if (GetTrait(Entity.eTrait.sniper))
        {
            // The sniper trait doubles incoming damage from behind. It is applied to damage1
            // before DoDamageBase runs.
            if (attackedFromBack)
            {
                p.damage1.Damage *= 2.0f;
            }
        }

        // This keeps the HP from before DoDamageBase. The _CurrentHP checks below see the post-hit
        // value, while the fast-food threshold and DoHPZeroThings get the earlier one.
        float hpCurrUnmodified = _CurrentHP;

        DoDamageBase(p, attackedFromBack);

        // EXTRA-STATISTICS: vengeance
        if (GetExtraStatistic(Entity.eExtraStatistic.vengeance))
        {
            DoExtraStatistic(Entity.eExtraStatistic.vengeance);
        }

        // TRAIT
        if (p.entityWhoAttack is FlyingEnemyEntity && GetTrait(Entity.eTrait.ornithophobia))
        {
            FlyingEnemyEntity flyingEnemyEntity = p.entityWhoAttack as FlyingEnemyEntity;
            // Only owl and vulture enemies trigger ornithophobia. Sprint is stopped first, then a
            // 5-second disorientation buff with no period starts.
            if (flyingEnemyEntity._EnemyType == GameManager.eEnemyType.infected_owl ||
                flyingEnemyEntity._EnemyType == GameManager.eEnemyType.infected_vulture)
            {
                DamageableEntity.BuffProperty buffProperty = new DamageableEntity.BuffProperty();
                buffProperty.Clear();
                buffProperty.BuffType = DamageableEntity.eBuffType.disorientation;
                buffProperty.BuffFullSec = 5.0f;
                buffProperty.BuffPeriodSec = 0.0f;
                buffProperty.EntityWhoAddedBuff = this;
                buffProperty.StartTimeFull = UnityEngine.Time.time;
                buffProperty.StartTimePeriod = UnityEngine.Time.time;
                buffProperty.Singleton = true;
                StopBuffByType(DamageableEntity.eBuffType.sprint);
                StartBuff(buffProperty);
            }
        }

        // airHitUp is set for a grounded yx hit when the animator has the yx_hit_up state, for any
        // hit during an ice DOT, and for bear traps. It is passed to the from-behind reaction, and
        // it stops an unstoppable player from skipping the hit animation.
        bool airHitUp = false;
        if (p.damageAnimType == DamageableEntity.eDamageAnimType.yx &&
            !IsMidAir() &&
            _Animator.HasState(0, _Hash_yx_hit_up))
        {
            airHitUp = true;
        }

        if (HasDOT(DamageableEntity.eDamageType.ice))
        {
            airHitUp = true;
        }

        if (p.damageAnimType == DamageableEntity.eDamageAnimType.bear_trap)
        {
            airHitUp = true;
        }

        if (attackedFromBack)
        {
            ReactForAttackFromBack((_CurrentHP <= 0.0f), airHitUp);
        }

        // The integer Random.Range(1, 5) picks one of "hit_1" to "hit_4".
        SoundManager._Instance.PlaySfx(gameObject,
                                   SoundManager.eSfxCategory.character,
                                   "hit_" + UnityEngine.Random.Range(1, 5),
                                   true,
                                   true,
                                   false);

        // A lethal hit goes straight to the death handling and returns. Passive items, voice lines
        // and hit animations below never run on the killing blow.
        if (_CurrentHP <= 0.0f)
        {
            DoHPZeroThings(p.damageAnimType, p.damage1.DamageType, p.itemType, p.entityWhoAttack, hpCurrUnmodified);
            return true;
        }

        // PASSIVE ITEM: GuardianRing
        if (HasPassiveItem(ItemEntity.ePassiveType.guardian_ring))
        {
            // GuardianRing procs on about 14 percent of surviving hits. It grants 2 seconds of
            // invulnerability and a 5-second uglyface buff with a 2-second period, and it removes
            // any shithead buff first.
            float rnd = UnityEngine.Random.value;
            if (rnd < 0.14f)
            {
                DamageableEntity.BuffProperty invulnerabilityBuff = new DamageableEntity.BuffProperty();
                invulnerabilityBuff.Clear();
                invulnerabilityBuff.BuffType = DamageableEntity.eBuffType.invulnerability;
                invulnerabilityBuff.BuffFullSec = 2.0f;
                invulnerabilityBuff.BuffPeriodSec = 0.0f;
                invulnerabilityBuff.EntityWhoAddedBuff = this;
                invulnerabilityBuff.StartTimeFull = UnityEngine.Time.time;
                invulnerabilityBuff.StartTimePeriod = UnityEngine.Time.time;
                invulnerabilityBuff.Singleton = true;

                StartBuff(invulnerabilityBuff);
                
                DamageableEntity.BuffProperty uglyfaceBuff = new DamageableEntity.BuffProperty();
                uglyfaceBuff.Clear();
                uglyfaceBuff.BuffType = DamageableEntity.eBuffType.uglyface;
                uglyfaceBuff.BuffFullSec = 5.0f;
                uglyfaceBuff.BuffPeriodSec = 2.0f;
                uglyfaceBuff.EntityWhoAddedBuff = this;
                uglyfaceBuff.StartTimeFull = UnityEngine.Time.time;
                uglyfaceBuff.StartTimePeriod = UnityEngine.Time.time;
                uglyfaceBuff.Singleton = true;

                StopBuffByType(DamageableEntity.eBuffType.shithead);
                StartBuff(uglyfaceBuff);
            }
        }

        // PASSIVE ITEM: RevengePowder
        if (HasPassiveItem(ItemEntity.ePassiveType.revenge_powder) && p.entityWhoAttack != null)
        {
            // RevengePowder procs on 10 percent of hits from a known attacker and sends a fixed 10
            // unarmed damage back with no hit animation. The shared _DoDamageParameters field is
            // cleared first so no earlier values carry over. Another player as attacker is refused
            // by its IsDamageable unless PVP is on.
            float rnd = UnityEngine.Random.value;
            if (rnd < 0.1f)
            {
                _DoDamageParameters.Clear();
                _DoDamageParameters.entityWhoAttack = this;
                _DoDamageParameters.damage1.Damage = 10.0f;
                _DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.no_damageanim;
                _DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
                _DoDamageParameters.entityWhoAttack = this;
                p.entityWhoAttack.DoDamage(_DoDamageParameters, false);
            }
        }

        // Damage without an animation ends here, so it skips fast food, voice and every animation
        // choice.
        if (p.damageAnimType == DamageableEntity.eDamageAnimType.no_damageanim)
            return true;

        // Lone damage only ever switches to frozen_hit, during an ice DOT without invulnerability.
        // It also skips the voice line and fast food.
        if (p.damageAnimType == DamageableEntity.eDamageAnimType.alone)
        {
            if (HasDOT(DamageableEntity.eDamageType.ice) && !HasBuff(DamageableEntity.eBuffType.invulnerability))
            {
                SetAnimState(eAnimState.frozen_hit);
                return true;
            }
            return true;
        }

        // EXTRA-STATISTICS: FastFood
        if (hpCurrUnmodified < Constants.eExtraStatistic_fast_food)
        {
            if (GetExtraStatistic(Entity.eExtraStatistic.fast_food))
            {
                DoExtraStatistic(Entity.eExtraStatistic.fast_food);
            }
        }

        // A voice line plays on 80 percent of these hits, for the two characters that have one:
        // punk_girl picks from 1 to 3 and wheelchaired from 1 to 4.
        if (UnityEngine.Random.value < 0.8f)
        {
            switch (_PlayerStringID)
            {
                case PlayerEntity.ePlayerStringID.punk_girl:
                    SoundManager._Instance.PlaySfx(gameObject,
                                                   SoundManager.eSfxCategory.player_voice,
                                                   "punk_girl_hit_" + UnityEngine.Random.Range(1, 4),
                                                   true,
                                                   true,
                                                   false);
                    break;

                case PlayerEntity.ePlayerStringID.wheelchaired:
                    SoundManager._Instance.PlaySfx(gameObject,
                                                   SoundManager.eSfxCategory.player_voice,
                                                   "wheelchaired_hit_" + UnityEngine.Random.Range(1, 5),
                                                   true,
                                                   true,
                                                   false);
                    break;
            }
        }

        if (p.damageAnimType == DamageableEntity.eDamageAnimType.hit_anim_from_code)
        {
            DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, !IsMidAir());
            return true;
        }

        // While frozen by an ice DOT, a hit plays frozen_hit instead of any other reaction, unless
        // invulnerability is active.
        if (HasDOT(DamageableEntity.eDamageType.ice) && !HasBuff(DamageableEntity.eBuffType.invulnerability))
        {
            SetAnimState(eAnimState.frozen_hit);
            return true;
        }

        // A player held in a bear trap gets only the hit effect, so the trapped state is not
        // replaced.
        if (_AnimState == eAnimState.bear_trapped && HasBuff(DamageableEntity.eBuffType.bear_trapped))
        {
            DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, !IsMidAir());
            return true;
        }

        // A successful block becomes a counter attack when the block phase has one ready, and
        // otherwise a block-hit reaction.
        if (p.successfulBlock)
        {
            if (BlockPhase_CounterAttackReady)
            {
                SetAnimState(eAnimState.counter_attack);
            }
            else
            {
                SetAnimState(eAnimState.block_hit);
            }
            return true;
        }

        // An unstoppable player plays only the hit effect, except for hits that set airHitUp.
        if (IsUnstoppable() && !airHitUp)
        {
            DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, !IsMidAir());
            return true;
        }

        // Within the knock window, reaching Constants.KnockedNumInRowMax knocks in a row
        // downgrades further knocks to the effect only. Outside the window, the knock animation
        // always plays.
        if (p.damageAnimType == DamageableEntity.eDamageAnimType.knock)
        {
            if (UnityEngine.Time.time < KnockedEnabledTime)
            {
                if (KnockedNumInRow >= Constants.KnockedNumInRowMax)
                {
                    DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, !IsMidAir());
                    return true;
                }
            }

            if (IsMidAir())
            {
                SetAnimState(eAnimState.air_knocked);
            }
            else
            {
                if (p.itemType == ItemEntity.eItemType.shotgun)
                {
                    SetAnimState(eAnimState.knocked_shotgun);
                }
                else
                {
                    SetAnimState(eAnimState.knocked);
                }
            }
        }
        else if (p.damageAnimType == DamageableEntity.eDamageAnimType.hit)
        {
            if (IsMidAir())
            {
                // When an airborne player is hit by an airborne attacker, the air-hit counters and
                // limits apply. When the attacker is on the ground, the ground hit counters apply.
                if (p.entityWhoAttack && p.entityWhoAttack.IsMidAir())
                {
                    if (UnityEngine.Time.time < HitAirEnabledTime)
                    {
                        if (HitAirNumInRow >= Constants.HitAirNumInRowMaxPlayer)
                        {
                            DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, false);
                            return true;
                        }
                    }
                }
                else
                {
                    if (UnityEngine.Time.time < HitEnabledTime)
                    {
                        if (HitNumInRow >= Constants.HitNumInRowMaxPlayer)
                        {
                            DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, !IsMidAir());
                            return true;
                        }
                    }
                }
                SetAnimState(eAnimState.air_hit);
            }
            else
            {
                // A grounded player hit by an airborne attacker has no in-a-row limit and always
                // plays the hit animation.
                if (p.entityWhoAttack && p.entityWhoAttack.IsMidAir())
                {
                }
                else
                {
                    if (UnityEngine.Time.time < HitEnabledTime)
                    {
                        if (HitNumInRow >= Constants.HitNumInRowMaxPlayer)
                        {
                            DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, !IsMidAir());
                            return true;
                        }
                    }
                }
                SetAnimState(eAnimState.hit);
            }
        }
        else if (p.damageAnimType == DamageableEntity.eDamageAnimType.trap_hit)
        {
            SetAnimState(eAnimState.trap_hit);
        }
        else if (p.damageAnimType == DamageableEntity.eDamageAnimType.bear_trap)
        {
            // The effect plays first, and then the player enters the bear_trapped state. Later
            // hits are caught by the trapped check above.
            DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, !IsMidAir());
            SetAnimState(eAnimState.bear_trapped);
        }
        else if (p.damageAnimType == DamageableEntity.eDamageAnimType.push)
        {
            if (IsMidAir())
            {
                SetAnimState(eAnimState.air_knocked);
            }
            else if (_Animator.HasState(0, _Hash_pushed))
            {
                SetAnimState(eAnimState.pushed);
            }
            else
            {
                SetAnimState(eAnimState.hit);
            }
        }
        else if (p.damageAnimType == DamageableEntity.eDamageAnimType.yx)
        {
            if (IsMidAir())
            {
                SetAnimState(eAnimState.air_knocked);
            }
            else if (_Animator.HasState(0, _Hash_yx_hit_up))
            {
                SetAnimState(eAnimState.yx_hit_up);
            }
            else
            {
                SetAnimState(eAnimState.knocked);
            }
        }

        // Any other animation type that got this far has applied its damage but sets no animation
        // state.
        return true;
    }

    public override bool IsDamageable(DamageableEntity entityWhoAttack)
    {
        // Without PVP, a hit from another player is never damageable. Null attackers and
        // non-player attackers go on to the base check.
        if (!GameManager._Instance.IsPVPEnabled())
        {
            if (entityWhoAttack != null)
            {
                if (entityWhoAttack is PlayerEntity)
                {
                    return false;
                }
            }
        }
        return base.IsDamageable(entityWhoAttack);
    }

    public void DecreaseBadgeMondey(int value)
    {
        // Nothing is spent when the balance is zero or below. Otherwise the amount is cut to the
        // whole part of the balance: 10 against 7.6 becomes 7, leaving 0.6.
        if (_BadgeMoney <= 0.0f)
            return;

        if (value > _BadgeMoney)
            value = (int)_BadgeMoney;

        _BadgeMoney -= value;
        _BadgeMoney = UnityEngine.Mathf.Max(0.0f, _BadgeMoney);

        PlayerTopPanel.SetBadgeNumber(_BadgeMoney);

        // DOT COLORS
        DOT_color_RMin = 0.706f;
        // Each min equals its max, so DOT_color_Range has no effect and the number is always drawn
        // in the same orange-brown color.
        DOT_color_RMax = 0.706f;
        DOT_color_GMin = 0.267f;
        DOT_color_GMax = 0.267f;
        DOT_color_BMin = 0.000f;
        DOT_color_BMax = 0.000f;
        DOT_color.r = DOT_color_RMin + DOT_color_Range * (DOT_color_RMax - DOT_color_RMin);
        DOT_color.g = DOT_color_GMin + DOT_color_Range * (DOT_color_GMax - DOT_color_GMin);
        DOT_color.b = DOT_color_BMin + DOT_color_Range * (DOT_color_BMax - DOT_color_BMin);

        // The spent amount floats up as "-7" using the buy animation hash, alongside the buy
        // effect and sound.
        CreateDamageNumberAnimated("-" + value.ToString(), DOT_color, _Hash_buy);

        PlayEffect("buy", GetFacingRight(), true);
        SoundManager._Instance.PlaySfx(gameObject,
                                       SoundManager.eSfxCategory.other,
                                       "item_buy",
                                       true,
                                       true,
                                       false);
    }

    public override void AddXP(int xp)
    {
        base.AddXP(xp);
        // The top panel level is refreshed after the base class has applied the XP.
        PlayerTopPanel.SetXPLevel(_XPLevel);
    }

    protected override bool IsBlockOrHigh(UnityEngine.Vector3 fromPos, 
                                          UnityEngine.Vector3 toPos,
                                          bool groundUnit)
    {
        if (base.IsBlockOrHigh(fromPos, toPos, groundUnit))
            return true;

        // Beyond the base blocking rules, extra blocking applies only once the camera has reached
        // its widest allowed size.
        if (!GameManager._Instance._CameraScript.IsCameraSizeXReachedMaxEnabledSize())
        {
            return false;
        }

        // This scans all players for the smallest and largest x. On ties, the strict comparisons
        // keep the earlier player in the list.
        PlayerEntity leftmostPlayer = null;
        PlayerEntity rightmostPlayer = null;
        for (int i = 0; i < MapData._Players.Count; ++i)
        {
            PlayerEntity pe = MapData._Players[i];
            if (leftmostPlayer == null || pe.transform.position.x < leftmostPlayer.transform.position.x)
            {
                leftmostPlayer = pe;
            }
            if (rightmostPlayer == null || pe.transform.position.x > rightmostPlayer.transform.position.x)
            {
                rightmostPlayer = pe;
            }
        }

        // At the camera limit, the leftmost player may not move further left and the rightmost may
        // not move further right. A lone player is both, so they can move in neither direction.
        if (this == leftmostPlayer && toPos.x < fromPos.x)
        {
            return true;
        }

        if (this == rightmostPlayer && toPos.x > fromPos.x)
        {
            return true;
        }

        return false;
    }

    private void DoSpellBoostRecharge()
    {
        PlayEffect("spell_up", GetFacingRight(), true);
        // This starts a 2-second boost window. The bar calls below therefore always receive true
        // for the boost flag.
        SpellBoostTimer = UnityEngine.Time.time + 2.0f;
        for (int i = 0; i < SpellsSelection.Length; ++i)
        {
            if (SpellsSelection[i] == null)
                continue;

            // Only spells still cooling down are redrawn. The fill is the elapsed share of the
            // default cooldown: 3 seconds left of 12 gives 100 - 25 = 75.
            if (SpellsSelection[i].SpellParameters.CoolDownTimer > 0.0f)
            {
                float barPercent = 100.0f - 100.0f * SpellsSelection[i].SpellParameters.CoolDownTimer / SpellsSelection[i].SpellParameters.SpellProperty.CoolDownTimeDefault;
                PlayerTopPanel.SetSpellBarPercent(i, barPercent, true, SpellBoostTimer > UnityEngine.Time.time);
                // The spell panel shows the bar as active only with no CPR in progress, no special
                // attacker, HP above zero and no counter-attack button timing running.
                bool activeSpell = !CPRInProgressEntity &&
                                   !SpecialAttackerEnemy &&
                                   _CurrentHP > 0.0f &&
                                   CounterAttackButtonStartTime <= 0.0f;
                PlayerSpellPanel.SetSpellBarPercent(i, barPercent, activeSpell, SpellBoostTimer > UnityEngine.Time.time);
            }
        }
    }

    private void AddDOTToDoDamageParameters(int numExtraDamageIdx, DamageableEntity.DamageProperty damageProperty)
    {
        // Slots 2 and 3 have their own fields, and later ones go into the list. The list is
        // prepared only when index 4 is used, so index 5 is valid only after 4 has already been
        // added, as the caller's increasing index ensures. Other indices are ignored.
        switch (numExtraDamageIdx)
        {
            case 2:
                _DoDamageParameters.damage2 = damageProperty;
                break;
            case 3:
                _DoDamageParameters.damage3 = damageProperty;
                break;
            case 4:
                _DoDamageParameters.NeedMoreThan3Damages();
                _DoDamageParameters.damage4AndMore.Add(damageProperty);
                break;
            case 5:
                _DoDamageParameters.damage4AndMore.Add(damageProperty);
                break;
        }
    }

    private void AddUnarmedExtraDamage()
    {
        // Slot 1 is left to damage1, so extra damages start at 2. Each positive extra damage takes
        // the next slot, giving at most slots 2 to 5 for the four kinds.
        int numExtraDamageIdx = 2;
        float damageUnarmedFire = GetModifiedUnarmedExtraDamage(Entity.eUnarmedExtraDamage.DOT_Fire, 0.0f);
        if (damageUnarmedFire > 0.0f)
        {
            DamageableEntity.DamageProperty damageProperty = new DamageableEntity.DamageProperty();
            damageProperty.DOT = true;
            damageProperty.DOTPeriodSec = 0.5f;
            damageProperty.Damage = 1.0f;
            // Each DOT deals 1 per 0.5-second period, and the value sets the duration: a value of
            // 6 gives DOTFullSec 3.0.
            damageProperty.DOTFullSec = damageUnarmedFire * damageProperty.DOTPeriodSec;
            damageProperty.DamageType = DamageableEntity.eDamageType.fire;

            AddDOTToDoDamageParameters(numExtraDamageIdx, damageProperty);
            ++numExtraDamageIdx;
            PlayEffect("damage_fire", GetFacingRight(), true);
        }

        float damageUnarmedAcid = GetModifiedUnarmedExtraDamage(Entity.eUnarmedExtraDamage.DOT_Acid, 0.0f);
        if (damageUnarmedAcid > 0.0f)
        {
            DamageableEntity.DamageProperty damageProperty = new DamageableEntity.DamageProperty();
            damageProperty.DOT = true;
            damageProperty.DOTPeriodSec = 0.5f;
            damageProperty.Damage = 1.0f;
            damageProperty.DOTFullSec = damageUnarmedAcid * damageProperty.DOTPeriodSec;
            damageProperty.DamageType = DamageableEntity.eDamageType.acid;

            AddDOTToDoDamageParameters(numExtraDamageIdx, damageProperty);
            ++numExtraDamageIdx;
            PlayEffect("damage_acid", GetFacingRight(), true);
        }

        float damageUnarmedElectricity = GetModifiedUnarmedExtraDamage(Entity.eUnarmedExtraDamage.DOT_Electricity, 0.0f);
        if (damageUnarmedElectricity > 0.0f)
        {
            DamageableEntity.DamageProperty damageProperty = new DamageableEntity.DamageProperty();
            damageProperty.DOT = true;
            damageProperty.DOTPeriodSec = 0.5f;
            damageProperty.Damage = 1.0f;
            damageProperty.DOTFullSec = damageUnarmedElectricity * damageProperty.DOTPeriodSec;
            damageProperty.DamageType = DamageableEntity.eDamageType.electricity;

            AddDOTToDoDamageParameters(numExtraDamageIdx, damageProperty);
            ++numExtraDamageIdx;
            PlayEffect("damage_electricity", GetFacingRight(), true);
        }

        float damageUnarmedBleed = GetModifiedUnarmedExtraDamage(Entity.eUnarmedExtraDamage.DOT_Bleed, 0.0f);
        if (damageUnarmedBleed > 0.0f)
        {
            DamageableEntity.DamageProperty damageProperty = new DamageableEntity.DamageProperty();
            damageProperty.DOT = true;
            damageProperty.DOTPeriodSec = 0.5f;
            damageProperty.Damage = 1.0f;
            damageProperty.DOTFullSec = damageUnarmedBleed * damageProperty.DOTPeriodSec;
            damageProperty.DamageType = DamageableEntity.eDamageType.bleed;

            AddDOTToDoDamageParameters(numExtraDamageIdx, damageProperty);
            ++numExtraDamageIdx;
            PlayEffect("damage_bleed", GetFacingRight(), true);
        }
    }

    private void StopUnarmedExtraDamageEffects()
    {
        // The same four values are re-read, so this stops the effects that match the current
        // modifiers.
        float damageUnarmedFire = GetModifiedUnarmedExtraDamage(Entity.eUnarmedExtraDamage.DOT_Fire, 0.0f);
        if (damageUnarmedFire > 0.0f)
        {
            StopEffect("damage_fire", true);
        }

        float damageUnarmedAcid = GetModifiedUnarmedExtraDamage(Entity.eUnarmedExtraDamage.DOT_Acid, 0.0f);
        if (damageUnarmedAcid > 0.0f)
        {
            StopEffect("damage_acid", true);
        }

        float damageUnarmedElectricity = GetModifiedUnarmedExtraDamage(Entity.eUnarmedExtraDamage.DOT_Electricity, 0.0f);
        if (damageUnarmedElectricity > 0.0f)
        {
            StopEffect("damage_electricity", true);
        }

        float damageUnarmedBleed = GetModifiedUnarmedExtraDamage(Entity.eUnarmedExtraDamage.DOT_Bleed, 0.0f);
        if (damageUnarmedBleed > 0.0f)
        {
            StopEffect("damage_bleed", true);
        }
    }
}
