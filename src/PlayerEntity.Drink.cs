/*
 * Applies the effect of a drink the player has just finished drinking, then drops the empty item
 * into the map. Three animator checks must pass first. Then the player gets a drinking sound and
 * has movement, input and damageability turned back on. The switch on the held item's drink type
 * heals, starts a buff, deals self-damage, shifts a primary statistic modifier, or spawns an
 * entity. Across the cases the chem_resistant trait mostly halves an effect, the innkeeper ability
 * mostly boosts good effects and softens bad ones, and stone_stomach gives a random chance to skip
 * a harmful one.
 */
using System;
using UnityEngine;
using Rewired;

public partial class PlayerEntity : CharacterEntity
{

	/// <summary>
	/// Reads InventoryItemInHandEntity with no null check and clears it at the end. It must
	/// therefore hold the drunk item whenever the three guards pass. Its DrinkType, PetPrefab and
	/// SpecObjectPrefab are all read before that final clear.
	/// </summary>
	private void OnDrinkDone()
	{
		// Any of these three early returns leaves everything untouched: no sound, no effect,
		// movement and input stay as they were, and the item stays in hand.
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
		// Unity's integer Random.Range excludes its upper bound, so this picks "drink_1" or
		// "drink_2" with equal odds.
		SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "drink_" + UnityEngine.Random.Range(1, 3), true, true);


		// Movement and the input/roll check are turned back on before the effect is applied. Cases
		// that stop or start buffs therefore run with the player already free to act.
		MoveEnabled = true;
		CheckPlayerInputBlockAndRollEnabled = true;

		// The player is made damageable again before the switch. The poison, tomato and
		// misfortune-style cases below call DoDamage on the player, so this order matters for
		// them.
		SetDamageable(true);

		// The tranquility extra statistic fires on every drink that gets past the guards, whatever
		// its type and before its effect.
		if (GetExtraStatistic(Entity.eExtraStatistic.tranquility))
		{
			DoExtraStatistic(Entity.eExtraStatistic.tranquility);
		}


		// There is no default branch. A drink type not listed here applies no effect, but still
		// gets the sound, the potion_ring heal and the item cleanup below.
		switch (InventoryItemInHandEntity.DrinkType)
		{
			// Instant heal of 80% of the modified max HP. chem_resistant halves it and innkeeper
			// multiplies it by 1.1. Example with modified max HP 100 and both: 80, then 40, then
			// 44.
			case ItemEntity.eDrinkType.healing_large:
			{
					// GetModifiedPrimaryStatistic is given _MaxHP, so the percentage is taken from
					// max HP after modifiers, not from current HP.
					float maxHPForModification = GetModifiedPrimaryStatistic(Entity.ePrimaryStatistic.hp, _MaxHP);
					float healAmount = 0.8f * maxHPForModification;
					if (GetTrait(Entity.eTrait.chem_resistant))
					{
						healAmount *= 0.5f;
					}
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						healAmount *= 1.1f;
					}
					// The cast truncates toward zero and Mathf.Max keeps the heal at least 1. A
					// tiny max HP, such as 0.3 × 2 = 0.6, still heals 1.
					Heal(Mathf.Max(1, (int)healAmount));
					break;
			}

			// Same formula as the large heal with a 50% base. Example: max HP 60 gives 30, then 15
			// with chem_resistant, then 16.5 with innkeeper, truncated to 16.
			case ItemEntity.eDrinkType.healing_medium:
			{
					float maxHPForModification = GetModifiedPrimaryStatistic(Entity.ePrimaryStatistic.hp, _MaxHP);
					float healAmount = 0.5f * maxHPForModification;
					if (GetTrait(Entity.eTrait.chem_resistant))
					{
						healAmount *= 0.5f;
					}
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						healAmount *= 1.1f;
					}
					Heal(Mathf.Max(1, (int)healAmount));
					break;
			}

			// Same formula with a 30% base. Example: max HP 50 gives 15, then 7.5 with
			// chem_resistant, then 8.25 with innkeeper, truncated to 8.
			case ItemEntity.eDrinkType.healing_small:
			{
					float maxHPForModification = GetModifiedPrimaryStatistic(Entity.ePrimaryStatistic.hp, _MaxHP);
					float healAmount = 0.3f * maxHPForModification;
					if (GetTrait(Entity.eTrait.chem_resistant))
					{
						healAmount *= 0.5f;
					}
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						healAmount *= 1.1f;
					}
					Heal(Mathf.Max(1, (int)healAmount));
					break;
			}

			// Heals over time by starting a buff instead of calling Heal. The buff's duration
			// carries the chem_resistant and innkeeper modifiers; the heal size per tick is
			// decided by the buff type elsewhere.
			case ItemEntity.eDrinkType.slow_healing_large:
			{
					// A fresh BuffProperty is built per drink. Clear() resets every field before
					// the ones below are set, so unset fields get their cleared values.
					DamageableEntity.BuffProperty buffProperty = new DamageableEntity.BuffProperty();
					buffProperty.Clear();
					buffProperty.BuffType = DamageableEntity.eBuffType.slow_healing_large;
					// Base duration is 15 s, or 7.5 s with chem_resistant. Innkeeper then
					// stretches either by 10%, to 16.5 s or 8.25 s.
					buffProperty.BuffFullSec = GetTrait(Entity.eTrait.chem_resistant) ? 7.5f : 15.0f;
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						buffProperty.BuffFullSec *= 1.1f;
					}
					// Both start times use the same Time.time, so the full-duration timer and the
					// half-second period timer begin together.
					buffProperty.BuffPeriodSec = 0.5f;
					buffProperty.EntityWhoAddedBuff = this;
					buffProperty.StartTimeFull = Time.time;
					buffProperty.StartTimePeriod = Time.time;
					// Singleton is false here, while the drunk, enraged, sprint and other buffs
					// below set it true. Change it only together with how StartBuff treats
					// repeated buffs of one type.
					buffProperty.Singleton = false;

					StartBuff(buffProperty);

					break;
			}

			// Medium slow heal: 10 s, or 5 s with chem_resistant. Innkeeper gives 11 s or 5.5 s.
			case ItemEntity.eDrinkType.slow_healing_medium:
			{
					DamageableEntity.BuffProperty buffProperty = new DamageableEntity.BuffProperty();
					buffProperty.Clear();
					buffProperty.BuffType = DamageableEntity.eBuffType.slow_healing_medium;
					buffProperty.BuffFullSec = GetTrait(Entity.eTrait.chem_resistant) ? 5.0f : 10.0f;
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						buffProperty.BuffFullSec *= 1.1f;
					}
					buffProperty.BuffPeriodSec = 0.5f;
					buffProperty.EntityWhoAddedBuff = this;
					buffProperty.StartTimeFull = Time.time;
					buffProperty.StartTimePeriod = Time.time;
					buffProperty.Singleton = false;

					StartBuff(buffProperty);

					break;
			}

			// Small slow heal: 5 s, or 2.5 s with chem_resistant. Innkeeper gives 5.5 s or 2.75 s.
			case ItemEntity.eDrinkType.slow_healing_small:
			{
					DamageableEntity.BuffProperty buffProperty = new DamageableEntity.BuffProperty();
					buffProperty.Clear();
					buffProperty.BuffType = DamageableEntity.eBuffType.slow_healing_small;
					buffProperty.BuffFullSec = GetTrait(Entity.eTrait.chem_resistant) ? 2.5f : 5.0f;
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						buffProperty.BuffFullSec *= 1.1f;
					}
					buffProperty.BuffPeriodSec = 0.5f;
					buffProperty.EntityWhoAddedBuff = this;
					buffProperty.StartTimeFull = Time.time;
					buffProperty.StartTimePeriod = Time.time;
					buffProperty.Singleton = false;

					StartBuff(buffProperty);

					break;
			}

			// Endurance uses integer amounts. chem_resistant halves with integer division and
			// innkeeper then adds a flat 1, so 20 becomes 10 and then 11.
			case ItemEntity.eDrinkType.endurance_large:
			{
					int amount = 20;
					if (GetTrait(Entity.eTrait.chem_resistant))
					{
						amount /= 2;
					}
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						amount += 1;
					}
					DoEnduranceUp(amount);
					break;
			}

			// 12 becomes 6 with chem_resistant and 7 with innkeeper as well. Without
			// chem_resistant, innkeeper alone gives 13.
			case ItemEntity.eDrinkType.endurance_medium:
			{
					int amount = 12;
					if (GetTrait(Entity.eTrait.chem_resistant))
					{
						amount /= 2;
					}
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						amount += 1;
					}
					DoEnduranceUp(amount);
					break;
			}

			// 6 halves to 3 and innkeeper makes it 4. An odd base would lose its remainder in the
			// division.
			case ItemEntity.eDrinkType.endurance_small:
			{
					int amount = 6;
					if (GetTrait(Entity.eTrait.chem_resistant))
					{
						amount /= 2;
					}
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						amount += 1;
					}
					DoEnduranceUp(amount);
					break;
			}

			// With stone_stomach unlocked, Random.value below 0.5 (about half the time) skips the
			// poison entirely and only plays the effect.
			case ItemEntity.eDrinkType.poison_large:
			{
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_stone_stomach) && UnityEngine.Random.value < 0.5f)
					{
						PlayEffect("ability_stone_stomach", GetFacingRight(), true);
					}
					else
					{

						// _DoDamageParameters is a shared field reused by every damaging case.
						// Clear() wipes values left from any earlier use before this case fills it
						// in.
						_DoDamageParameters.Clear();
						// No attacking entity is given, so the damage is applied as coming from no
						// one. The player hurts themself with DoDamage.
						_DoDamageParameters.entityWhoAttack = null;
						// Instant poison hit of 8, or 4 with chem_resistant. Innkeeper subtracts
						// 1, giving 7 or 3.
						_DoDamageParameters.damage1.Damage = GetTrait(Entity.eTrait.chem_resistant) ? 4.0f : 8.0f;
						if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
						{
							_DoDamageParameters.damage1.Damage -= 1;
						}
						_DoDamageParameters.damage1.DamageType = DamageableEntity.eDamageType.poison;
						// A second poison component of 1 damage every 1 s for 8 s (4 s with
						// chem_resistant). Innkeeper does not change this part.
						_DoDamageParameters.damage2.Damage = 1;
						_DoDamageParameters.damage2.DamageType = DamageableEntity.eDamageType.poison;
						_DoDamageParameters.damage2.DOT = true;
						_DoDamageParameters.damage2.DOTFullSec = GetTrait(Entity.eTrait.chem_resistant) ? 4.0f : 8.0f;
						_DoDamageParameters.damage2.DOTPeriodSec = 1.0f;   
						_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.alone;
						_DoDamageParameters.itemType = ItemEntity.eItemType.drink;
						// The parameters carry itemType drink and animation type alone, which tags
						// this as self-inflicted by a drink for DoDamage.
						DoDamage(_DoDamageParameters, false);
					}
					break;
			}

			// Medium poison: instant 6 (3 with chem_resistant), minus 1 with innkeeper, plus 1 per
			// second for 6 s (3 s with chem_resistant).
			case ItemEntity.eDrinkType.poison_medium:
			{
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_stone_stomach) && UnityEngine.Random.value < 0.5f)
					{
						PlayEffect("ability_stone_stomach", GetFacingRight(), true);
					}
					else
					{

						_DoDamageParameters.Clear();
						_DoDamageParameters.entityWhoAttack = null;
						_DoDamageParameters.damage1.Damage = GetTrait(Entity.eTrait.chem_resistant) ? 3.0f : 6.0f;
						if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
						{
							_DoDamageParameters.damage1.Damage -= 1;
						}
						_DoDamageParameters.damage1.DamageType = DamageableEntity.eDamageType.poison;
						_DoDamageParameters.damage2.Damage = 1;
						_DoDamageParameters.damage2.DamageType = DamageableEntity.eDamageType.poison;
						_DoDamageParameters.damage2.DOT = true;
						_DoDamageParameters.damage2.DOTFullSec = GetTrait(Entity.eTrait.chem_resistant) ? 3.0f : 6.0f;
						_DoDamageParameters.damage2.DOTPeriodSec = 1.0f;   
						_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.alone;
						_DoDamageParameters.itemType = ItemEntity.eItemType.drink;
						DoDamage(_DoDamageParameters, false);
					}
					break;
			}

			// Small poison: instant 4, or 2 with chem_resistant. With both chem_resistant and
			// innkeeper the hit is 2 - 1 = 1. The over-time part is 1 per second for 4 s or 2 s.
			case ItemEntity.eDrinkType.poison_small:
			{
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_stone_stomach) && UnityEngine.Random.value < 0.5f)
					{
						PlayEffect("ability_stone_stomach", GetFacingRight(), true);
					}
					else
					{
						_DoDamageParameters.Clear();
						_DoDamageParameters.entityWhoAttack = null;
						_DoDamageParameters.damage1.Damage = GetTrait(Entity.eTrait.chem_resistant) ? 2.0f : 4.0f; 
						if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
						{
							_DoDamageParameters.damage1.Damage -= 1;
						}
						_DoDamageParameters.damage1.DamageType = DamageableEntity.eDamageType.poison;
						_DoDamageParameters.damage2.Damage = 1;
						_DoDamageParameters.damage2.DamageType = DamageableEntity.eDamageType.poison;
						_DoDamageParameters.damage2.DOT = true;
						_DoDamageParameters.damage2.DOTFullSec = GetTrait(Entity.eTrait.chem_resistant) ? 2.0f : 4.0f;
						_DoDamageParameters.damage2.DOTPeriodSec = 1.0f;   
						_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.alone;
						_DoDamageParameters.itemType = ItemEntity.eItemType.drink;
						DoDamage(_DoDamageParameters, false);
					}
					break;
			}
			
			// Bleeds the player for a share of their modified max HP, with the same 50%
			// stone_stomach escape as poison.
			case ItemEntity.eDrinkType.tomato_large:
			{
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_stone_stomach) && UnityEngine.Random.value < 0.5f)
					{
						PlayEffect("ability_stone_stomach", GetFacingRight(), true);
					}
					else
					{
						float maxHPForModification = GetModifiedPrimaryStatistic(Entity.ePrimaryStatistic.hp, _MaxHP);
						// Base total is 20% of modified max HP, halved by chem_resistant. Example:
						// max HP 100 gives 20, or 10 with chem_resistant.
						float hp = 0.20f * maxHPForModification;
						if (GetTrait(Entity.eTrait.chem_resistant))
						{
							hp *= 0.5f;
						}

						_DoDamageParameters.Clear();
						_DoDamageParameters.entityWhoAttack = null;
						// A token instant bleed of 1, separate from the over-time part below.
						_DoDamageParameters.damage1.Damage = 1;
						_DoDamageParameters.damage1.DamageType = DamageableEntity.eDamageType.bleed;
						// The total is split by 10 to match the 10 s duration at a 1 s period.
						// Example: 20 gives 2 per tick, or 1.8 with innkeeper's 0.9 factor.
						_DoDamageParameters.damage2.Damage = hp / 10.0f;
						if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
						{
							_DoDamageParameters.damage2.Damage *= 0.9f;
						}
						_DoDamageParameters.damage2.DamageType = DamageableEntity.eDamageType.bleed;
						_DoDamageParameters.damage2.DOT = true;
						_DoDamageParameters.damage2.DOTFullSec = 10;
						_DoDamageParameters.damage2.DOTPeriodSec = 1.0f;
						_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.alone;
						_DoDamageParameters.itemType = ItemEntity.eItemType.drink;
						DoDamage(_DoDamageParameters, false);
					}
					break;
			}

			// Unlike the other harmful drinks, stone_stomach here dodges the drunk buff only when
			// Random.value is below 0.1, about one time in ten.
			case ItemEntity.eDrinkType.wine_medium:
			{
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_stone_stomach) && UnityEngine.Random.value < 0.1f)
					{
						PlayEffect("ability_stone_stomach", GetFacingRight(), true);
					}
					else
					{
						DamageableEntity.BuffProperty buffProperty = new DamageableEntity.BuffProperty();
						buffProperty.Clear();
						buffProperty.BuffType = DamageableEntity.eBuffType.drunk;
						// Drunk lasts 60 s, or 30 s with chem_resistant. Innkeeper shortens it by
						// 10%, to 54 s or 27 s. Every 3 s is the buff's period.
						buffProperty.BuffFullSec = GetTrait(Entity.eTrait.chem_resistant) ? 30.0f : 60.0f;
						if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
						{
							buffProperty.BuffFullSec *= 0.9f;
						}
						buffProperty.BuffPeriodSec = 3.0f;
						buffProperty.EntityWhoAddedBuff = this;
						buffProperty.StartTimeFull = Time.time;
						buffProperty.StartTimePeriod = Time.time;
						buffProperty.Singleton = true;

						StartBuff(buffProperty);

						// The drunk visual and sound play only when the buff is actually started,
						// not when stone_stomach blocked it.
						PlayDrunkEffectAndSfx();
					}
					// This block sits outside the stone_stomach if/else. An alcoholist gets the
					// heal and the invulnerability whether or not the drunk buff was dodged.
					if (GetTrait(Entity.eTrait.alcoholist))
					{
						float maxHPForModification = GetModifiedPrimaryStatistic(Entity.ePrimaryStatistic.hp, _MaxHP);
						// Full heal of 100% of modified max HP, halved by chem_resistant.
						// Innkeeper does not scale this heal. Example: max HP 80 heals 80, or 40
						// with chem_resistant.
						float healAmount = 1.0f * maxHPForModification;
						if (GetTrait(Entity.eTrait.chem_resistant))
						{
							healAmount *= 0.5f;
						}
						Heal(Mathf.Max(1, (int)healAmount));
						DamageableEntity.BuffProperty buffProperty = new DamageableEntity.BuffProperty();
						buffProperty.Clear();
						buffProperty.BuffType = DamageableEntity.eBuffType.invulnerability;
						// Invulnerability lasts 300 s, unaffected by chem_resistant. Innkeeper
						// raises it to 330 s. Period 0 means no periodic ticks are configured for
						// it.
						buffProperty.BuffFullSec = 300.0f;
						if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
						{
							buffProperty.BuffFullSec *= 1.1f;
						}
						buffProperty.BuffPeriodSec = 0.0f;
						buffProperty.EntityWhoAddedBuff = this;
						buffProperty.StartTimeFull = Time.time;
						buffProperty.StartTimePeriod = Time.time;
						buffProperty.Singleton = true;
						StartBuff(buffProperty);
					}
					break;
			}

			// Small tomato is one immediate bleed hit, with no over-time part.
			case ItemEntity.eDrinkType.tomato_small:
			{
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_stone_stomach) && UnityEngine.Random.value < 0.5f)
					{
						PlayEffect("ability_stone_stomach", GetFacingRight(), true);
					}
					else
					{
						float maxHPForModification = GetModifiedPrimaryStatistic(Entity.ePrimaryStatistic.hp, _MaxHP);
						// Damage is 10% of modified max HP, halved by chem_resistant, then times
						// 0.9 with innkeeper. Example: 100 gives 10, then 5, then 4.5.
						float hp = 0.10f * maxHPForModification;
						if (GetTrait(Entity.eTrait.chem_resistant))
						{
							hp *= 0.5f;
						}
						if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
						{
							hp *= 0.9f;
						}
						
						_DoDamageParameters.Clear();
						_DoDamageParameters.entityWhoAttack = null;
						// The value stays a float. Unlike the heals, it is neither truncated nor
						// floored to 1.
						_DoDamageParameters.damage1.Damage = hp;
						_DoDamageParameters.damage1.DamageType = DamageableEntity.eDamageType.bleed;
						_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.alone;
						_DoDamageParameters.itemType = ItemEntity.eItemType.drink;
						DoDamage(_DoDamageParameters, false);
					}
					break;
			}

			// Raises primary statistic modifier slot 4 by a whole-number amount, shown as a
			// percent. 12 halves to 6 with chem_resistant and innkeeper adds 1, giving 7.
			case ItemEntity.eDrinkType.serendipity_large:
			{
					int amount = 12;
					if (GetTrait(Entity.eTrait.chem_resistant))
					{
						amount /= 2;
					}
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						amount += 1;
					}

					// The modifier is cumulative: each drink adds to whatever Value already holds.
					// RefreshMaxHPAndStatisticsPanel must follow so that max HP and the panel
					// reflect the new value.
					PrimaryStatisticsModifiers[4].Value += amount;
					RefreshMaxHPAndStatisticsPanel();

					// Setting equal bounds on all three channels makes the floating number a grey.
					// DOT_color_Range picks where in 0.094 to 0.365 it falls.
					DOT_color_RMin = 0.094f;
					DOT_color_RMax = 0.365f;
					DOT_color_GMin = 0.094f;
					DOT_color_GMax = 0.365f;
					DOT_color_BMin = 0.094f;
					DOT_color_BMax = 0.365f;
					DOT_color.r = DOT_color_RMin + DOT_color_Range * (DOT_color_RMax - DOT_color_RMin);
					DOT_color.g = DOT_color_GMin + DOT_color_Range * (DOT_color_GMax - DOT_color_GMin);
					DOT_color.b = DOT_color_BMin + DOT_color_Range * (DOT_color_BMax - DOT_color_BMin);

					// The "+" is added by hand because positive ints have no sign from ToString.
					// The text appears using the heal number animation.
					CreateDamageNumberAnimated("+" + amount.ToString() + "%", DOT_color, DamageableEntity._Hash_heal);

					PlayEffect("serendipity_change", GetFacingRight(), true);

					break;
			}
			
			// Medium: 8 halves to 4 with chem_resistant. Innkeeper makes it 9, or 5 with both.
			case ItemEntity.eDrinkType.serendipity_medium:
			{
					int amount = 8;
					if (GetTrait(Entity.eTrait.chem_resistant))
					{
						amount /= 2;
					}
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						amount += 1;
					}

					PrimaryStatisticsModifiers[4].Value += amount;
					RefreshMaxHPAndStatisticsPanel();

					DOT_color_RMin = 0.094f;
					DOT_color_RMax = 0.365f;
					DOT_color_GMin = 0.094f;
					DOT_color_GMax = 0.365f;
					DOT_color_BMin = 0.094f;
					DOT_color_BMax = 0.365f;
					DOT_color.r = DOT_color_RMin + DOT_color_Range * (DOT_color_RMax - DOT_color_RMin);
					DOT_color.g = DOT_color_GMin + DOT_color_Range * (DOT_color_GMax - DOT_color_GMin);
					DOT_color.b = DOT_color_BMin + DOT_color_Range * (DOT_color_BMax - DOT_color_BMin);

					CreateDamageNumberAnimated("+" + amount.ToString() + "%", DOT_color, DamageableEntity._Hash_heal);

					PlayEffect("serendipity_change", GetFacingRight(), true);

					break;
			}

			// Small: 4 halves to 2 with chem_resistant. Innkeeper makes it 5, or 3 with both.
			case ItemEntity.eDrinkType.serendipity_small:
			{
					int amount = 4;
					if (GetTrait(Entity.eTrait.chem_resistant))
					{
						amount /= 2;
					}
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						amount += 1;
					}

					PrimaryStatisticsModifiers[4].Value += amount;
					RefreshMaxHPAndStatisticsPanel();

					DOT_color_RMin = 0.094f;
					DOT_color_RMax = 0.365f;
					DOT_color_GMin = 0.094f;
					DOT_color_GMax = 0.365f;
					DOT_color_BMin = 0.094f;
					DOT_color_BMax = 0.365f;
					DOT_color.r = DOT_color_RMin + DOT_color_Range * (DOT_color_RMax - DOT_color_RMin);
					DOT_color.g = DOT_color_GMin + DOT_color_Range * (DOT_color_GMax - DOT_color_GMin);
					DOT_color.b = DOT_color_BMin + DOT_color_Range * (DOT_color_BMax - DOT_color_BMin);

					CreateDamageNumberAnimated("+" + amount.ToString() + "%", DOT_color, DamageableEntity._Hash_heal);

					PlayEffect("serendipity_change", GetFacingRight(), true);

					break;
			}

			// Lowers modifier slot 4, with the 50% stone_stomach escape. Here chem_resistant is
			// applied before the innkeeper +1: -4 becomes -2 and then -1, or -3 with innkeeper
			// alone.
			case ItemEntity.eDrinkType.misfortune_large:
			{
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_stone_stomach) && UnityEngine.Random.value < 0.5f)
					{
						PlayEffect("ability_stone_stomach", GetFacingRight(), true);
					}
					else
					{
						int amount = -4;
						if (GetTrait(Entity.eTrait.chem_resistant))
						{
							amount /= 2;
						}
						if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
						{
							amount += 1;
						}

						// Adding a negative amount lowers the cumulative modifier. Nothing here
						// clamps it, so repeated drinks keep stacking downward.
						PrimaryStatisticsModifiers[4].Value += amount;
						RefreshMaxHPAndStatisticsPanel();

						// Only the red channel varies, from 0.714 to 0.922, with green and blue at
						// 0, so the number shows red.
						DOT_color_RMin = 0.714f;
						DOT_color_RMax = 0.922f;
						DOT_color_GMin = 0;
						DOT_color_GMax = 0;
						DOT_color_BMin = 0;
						DOT_color_BMax = 0;
						DOT_color.r = DOT_color_RMin + DOT_color_Range * (DOT_color_RMax - DOT_color_RMin);
						DOT_color.g = DOT_color_GMin + DOT_color_Range * (DOT_color_GMax - DOT_color_GMin);
						DOT_color.b = DOT_color_BMin + DOT_color_Range * (DOT_color_BMax - DOT_color_BMin);

						// No "+" here: a negative int's ToString already carries the "-", giving
						// for example "-3%".
						CreateDamageNumberAnimated(amount.ToString() + "%", DOT_color, DamageableEntity._Hash_heal);

						PlayEffect("serendipity_change", GetFacingRight(), true);

					}
					break;
			}
			
			// Medium and small apply innkeeper before chem_resistant, the reverse of the large
			// drink. Integer division truncates toward zero, so the order changes results.
			case ItemEntity.eDrinkType.misfortune_medium:
			{
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_stone_stomach) && UnityEngine.Random.value < 0.5f)
					{
						PlayEffect("ability_stone_stomach", GetFacingRight(), true);
					}
					else
					{
						// Example: -3 + 1 = -2, then -2 / 2 = -1. With chem_resistant alone, -3 /
						// 2 truncates to -1 as well.
						int amount = -3;
						if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
						{
							amount += 1;
						}
						if (GetTrait(Entity.eTrait.chem_resistant))
						{
							amount /= 2;
						}

						PrimaryStatisticsModifiers[4].Value += amount;
						RefreshMaxHPAndStatisticsPanel();

						DOT_color_RMin = 0.714f;
						DOT_color_RMax = 0.922f;
						DOT_color_GMin = 0;
						DOT_color_GMax = 0;
						DOT_color_BMin = 0;
						DOT_color_BMax = 0;
						DOT_color.r = DOT_color_RMin + DOT_color_Range * (DOT_color_RMax - DOT_color_RMin);
						DOT_color.g = DOT_color_GMin + DOT_color_Range * (DOT_color_GMax - DOT_color_GMin);
						DOT_color.b = DOT_color_BMin + DOT_color_Range * (DOT_color_BMax - DOT_color_BMin);

						CreateDamageNumberAnimated(amount.ToString() + "%", DOT_color, DamageableEntity._Hash_heal);

						PlayEffect("serendipity_change", GetFacingRight(), true);
					}
					break;
			}

			case ItemEntity.eDrinkType.misfortune_small:
			{
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_stone_stomach) && UnityEngine.Random.value < 0.5f)
					{
						PlayEffect("ability_stone_stomach", GetFacingRight(), true);
					}
					else
					{
						// Example with both modifiers: -2 + 1 = -1, then -1 / 2 truncates toward
						// zero to 0. The stat is unchanged and the text reads "0%".
						int amount = -2;
						if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
						{
							amount += 1;
						}
						if (GetTrait(Entity.eTrait.chem_resistant))
						{
							amount /= 2;
						}

						PrimaryStatisticsModifiers[4].Value += amount;
						RefreshMaxHPAndStatisticsPanel();

						DOT_color_RMin = 0.714f;
						DOT_color_RMax = 0.922f;
						DOT_color_GMin = 0;
						DOT_color_GMax = 0;
						DOT_color_BMin = 0;
						DOT_color_BMax = 0;
						DOT_color.r = DOT_color_RMin + DOT_color_Range * (DOT_color_RMax - DOT_color_RMin);
						DOT_color.g = DOT_color_GMin + DOT_color_Range * (DOT_color_GMax - DOT_color_GMin);
						DOT_color.b = DOT_color_BMin + DOT_color_Range * (DOT_color_BMax - DOT_color_BMin);

						CreateDamageNumberAnimated(amount.ToString() + "%", DOT_color, DamageableEntity._Hash_heal);

						PlayEffect("serendipity_change", GetFacingRight(), true);
					}
					break;
			}

			// Raises modifier slot 2 and shows the grey "+N%" number, using the same shape as the
			// serendipity drinks. 6 becomes 3 with chem_resistant and 4 with innkeeper too.
			case ItemEntity.eDrinkType.dexterity_large:
			{
					int amount = 6;
					if (GetTrait(Entity.eTrait.chem_resistant))
					{
						amount /= 2;
					}
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						amount += 1;
					}

					PrimaryStatisticsModifiers[2].Value += amount;
					RefreshMaxHPAndStatisticsPanel();

					DOT_color_RMin = 0.094f;
					DOT_color_RMax = 0.365f;
					DOT_color_GMin = 0.094f;
					DOT_color_GMax = 0.365f;
					DOT_color_BMin = 0.094f;
					DOT_color_BMax = 0.365f;
					DOT_color.r = DOT_color_RMin + DOT_color_Range * (DOT_color_RMax - DOT_color_RMin);
					DOT_color.g = DOT_color_GMin + DOT_color_Range * (DOT_color_GMax - DOT_color_GMin);
					DOT_color.b = DOT_color_BMin + DOT_color_Range * (DOT_color_BMax - DOT_color_BMin);

					CreateDamageNumberAnimated("+" + amount.ToString() + "%", DOT_color, DamageableEntity._Hash_heal);
					
					PlayEffect("dexterity_change", GetFacingRight(), true);

					break;
			}
			
			case ItemEntity.eDrinkType.dexterity_medium:
			{
					int amount = 4;
					if (GetTrait(Entity.eTrait.chem_resistant))
					{
						amount /= 2;
					}
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						amount += 1;
					}

					PrimaryStatisticsModifiers[2].Value += amount;
					RefreshMaxHPAndStatisticsPanel();

					DOT_color_RMin = 0.094f;
					DOT_color_RMax = 0.365f;
					DOT_color_GMin = 0.094f;
					DOT_color_GMax = 0.365f;
					DOT_color_BMin = 0.094f;
					DOT_color_BMax = 0.365f;
					DOT_color.r = DOT_color_RMin + DOT_color_Range * (DOT_color_RMax - DOT_color_RMin);
					DOT_color.g = DOT_color_GMin + DOT_color_Range * (DOT_color_GMax - DOT_color_GMin);
					DOT_color.b = DOT_color_BMin + DOT_color_Range * (DOT_color_BMax - DOT_color_BMin);

					CreateDamageNumberAnimated("+" + amount.ToString() + "%", DOT_color, DamageableEntity._Hash_heal);
					
					PlayEffect("dexterity_change", GetFacingRight(), true);

					break;
			}

			// Small: 2 halves to 1 with chem_resistant and innkeeper brings it back to 2.
			case ItemEntity.eDrinkType.dexterity_small:
			{
					int amount = 2;
					if (GetTrait(Entity.eTrait.chem_resistant))
					{
						amount /= 2;
					}
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						amount += 1;
					}

					PrimaryStatisticsModifiers[2].Value += amount;
					RefreshMaxHPAndStatisticsPanel();

					DOT_color_RMin = 0.094f;
					DOT_color_RMax = 0.365f;
					DOT_color_GMin = 0.094f;
					DOT_color_GMax = 0.365f;
					DOT_color_BMin = 0.094f;
					DOT_color_BMax = 0.365f;
					DOT_color.r = DOT_color_RMin + DOT_color_Range * (DOT_color_RMax - DOT_color_RMin);
					DOT_color.g = DOT_color_GMin + DOT_color_Range * (DOT_color_GMax - DOT_color_GMin);
					DOT_color.b = DOT_color_BMin + DOT_color_Range * (DOT_color_BMax - DOT_color_BMin);

					CreateDamageNumberAnimated("+" + amount.ToString() + "%", DOT_color, DamageableEntity._Hash_heal);
					
					PlayEffect("dexterity_change", GetFacingRight(), true);

					break;
			}
			
			// Lowers modifier slot 2 with the red number. The large drink halves first: -4 becomes
			// -2 and then -1 with both modifiers.
			case ItemEntity.eDrinkType.clumsiness_large:
			{
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_stone_stomach) && UnityEngine.Random.value < 0.5f)
					{
						PlayEffect("ability_stone_stomach", GetFacingRight(), true);
					}
					else
					{
						int amount = -4;
						if (GetTrait(Entity.eTrait.chem_resistant))
						{
							amount /= 2;
						}
						if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
						{
							amount += 1;
						}

						PrimaryStatisticsModifiers[2].Value += amount;
						RefreshMaxHPAndStatisticsPanel();
						 
						 DOT_color_RMin = 0.714f;
						 DOT_color_RMax = 0.922f;
						 DOT_color_GMin = 0;
						 DOT_color_GMax = 0;
						 DOT_color_BMin = 0;
						 DOT_color_BMax = 0;
						 DOT_color.r = DOT_color_RMin + DOT_color_Range*(DOT_color_RMax - DOT_color_RMin);
						 DOT_color.g = DOT_color_GMin + DOT_color_Range*(DOT_color_GMax - DOT_color_GMin);
						 DOT_color.b = DOT_color_BMin + DOT_color_Range*(DOT_color_BMax - DOT_color_BMin);

						 CreateDamageNumberAnimated(amount.ToString() + "%", DOT_color, DamageableEntity._Hash_heal);
						 
						 PlayEffect("dexterity_change", GetFacingRight(), true);
					}
					break;
			}

			// Innkeeper is applied before the halving here: -3 becomes -2 and then -1 with both.
			case ItemEntity.eDrinkType.clumsiness_medium:
			{
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_stone_stomach) && UnityEngine.Random.value < 0.5f)
					{
						PlayEffect("ability_stone_stomach", GetFacingRight(), true);
					}
					else
					{
						int amount = -3;
						if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
						{
							amount += 1;
						}
						if (GetTrait(Entity.eTrait.chem_resistant))
						{
							amount /= 2;
						}

						PrimaryStatisticsModifiers[2].Value += amount;
						RefreshMaxHPAndStatisticsPanel();

						DOT_color_RMin = 0.714f;
						DOT_color_RMax = 0.922f;
						DOT_color_GMin = 0;
						DOT_color_GMax = 0;
						DOT_color_BMin = 0;
						DOT_color_BMax = 0;
						DOT_color.r = DOT_color_RMin + DOT_color_Range * (DOT_color_RMax - DOT_color_RMin);
						DOT_color.g = DOT_color_GMin + DOT_color_Range * (DOT_color_GMax - DOT_color_GMin);
						DOT_color.b = DOT_color_BMin + DOT_color_Range * (DOT_color_BMax - DOT_color_BMin);

						CreateDamageNumberAnimated(amount.ToString() + "%", DOT_color, DamageableEntity._Hash_heal);

						PlayEffect("dexterity_change", GetFacingRight(), true);
					}
					break;
			}

			// With both modifiers: -2 becomes -1 and then 0, so slot 2 is left unchanged.
			case ItemEntity.eDrinkType.clumsiness_small:
			{
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_stone_stomach) && UnityEngine.Random.value < 0.5f)
					{
						PlayEffect("ability_stone_stomach", GetFacingRight(), true);
					}
					else
					{
						int amount = -2;
						if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
						{
							amount += 1;
						}
						if (GetTrait(Entity.eTrait.chem_resistant))
						{
							amount /= 2;
						}

						PrimaryStatisticsModifiers[2].Value += amount;
						RefreshMaxHPAndStatisticsPanel();

						DOT_color_RMin = 0.714f;
						DOT_color_RMax = 0.922f;
						DOT_color_GMin = 0;
						DOT_color_GMax = 0;
						DOT_color_BMin = 0;
						DOT_color_BMax = 0;
						DOT_color.r = DOT_color_RMin + DOT_color_Range * (DOT_color_RMax - DOT_color_RMin);
						DOT_color.g = DOT_color_GMin + DOT_color_Range * (DOT_color_GMax - DOT_color_GMin);
						DOT_color.b = DOT_color_BMin + DOT_color_Range * (DOT_color_BMax - DOT_color_BMin);

						CreateDamageNumberAnimated(amount.ToString() + "%", DOT_color, DamageableEntity._Hash_heal);

						PlayEffect("dexterity_change", GetFacingRight(), true);
					}
					break;
			}

			// Raises modifier slot 1 by 2, or by 1 with chem_resistant. Innkeeper adds 1, giving 3
			// or 2.
			case ItemEntity.eDrinkType.strenght_medium:
			{
					int amount = 2;
					if (GetTrait(Entity.eTrait.chem_resistant))
					{
						amount /= 2;
					}
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						amount += 1;
					}

					PrimaryStatisticsModifiers[1].Value += amount;
					RefreshMaxHPAndStatisticsPanel();

					DOT_color_RMin = 0.094f;
					DOT_color_RMax = 0.365f;
					DOT_color_GMin = 0.094f;
					DOT_color_GMax = 0.365f;
					DOT_color_BMin = 0.094f;
					DOT_color_BMax = 0.365f;
					DOT_color.r = DOT_color_RMin + DOT_color_Range * (DOT_color_RMax - DOT_color_RMin);
					DOT_color.g = DOT_color_GMin + DOT_color_Range * (DOT_color_GMax - DOT_color_GMin);
					DOT_color.b = DOT_color_BMin + DOT_color_Range * (DOT_color_BMax - DOT_color_BMin);

					// Slot 1 changes are shown as a plain "+N" with no percent sign, unlike slots
					// 2, 3 and 4.
					CreateDamageNumberAnimated("+" + amount.ToString(), DOT_color, DamageableEntity._Hash_heal);

					PlayEffect("strenght_change", GetFacingRight(), true);

					break;
			}

			// Lowers modifier slot 1, with the 50% stone_stomach escape and halving before the
			// innkeeper step.
			case ItemEntity.eDrinkType.weaken_medium:
			{
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_stone_stomach) && UnityEngine.Random.value < 0.5f)
					{
						PlayEffect("ability_stone_stomach", GetFacingRight(), true);
					}
					else
					{
						// Example: -2 becomes -1 with chem_resistant, then 0 with innkeeper.
						// Innkeeper alone gives -1.
						int amount = -2;
						if (GetTrait(Entity.eTrait.chem_resistant))
						{
							amount /= 2;
						}
						if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
						{
							amount += 1;
						}

						PrimaryStatisticsModifiers[1].Value += amount;
						RefreshMaxHPAndStatisticsPanel();

						DOT_color_RMin = 0.714f;
						DOT_color_RMax = 0.922f;
						DOT_color_GMin = 0;
						DOT_color_GMax = 0;
						DOT_color_BMin = 0;
						DOT_color_BMax = 0;
						DOT_color.r = DOT_color_RMin + DOT_color_Range * (DOT_color_RMax - DOT_color_RMin);
						DOT_color.g = DOT_color_GMin + DOT_color_Range * (DOT_color_GMax - DOT_color_GMin);
						DOT_color.b = DOT_color_BMin + DOT_color_Range * (DOT_color_BMax - DOT_color_BMin);

						// Also shown without a percent sign. The minus comes from ToString.
						CreateDamageNumberAnimated(amount.ToString(), DOT_color, DamageableEntity._Hash_heal);

						PlayEffect("strenght_change", GetFacingRight(), true);
					}
					break;
			}

			// Raises modifier slot 3: 12 becomes 6 with chem_resistant, and innkeeper adds 1.
			case ItemEntity.eDrinkType.intelligence_large:
			{
					int amount = 12;
					if (GetTrait(Entity.eTrait.chem_resistant))
					{
						amount /= 2;
					}
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						amount += 1;
					}

					PrimaryStatisticsModifiers[3].Value += amount;
					RefreshMaxHPAndStatisticsPanel();

					DOT_color_RMin = 0.094f;
					DOT_color_RMax = 0.365f;
					DOT_color_GMin = 0.094f;
					DOT_color_GMax = 0.365f;
					DOT_color_BMin = 0.094f;
					DOT_color_BMax = 0.365f;
					DOT_color.r = DOT_color_RMin + DOT_color_Range * (DOT_color_RMax - DOT_color_RMin);
					DOT_color.g = DOT_color_GMin + DOT_color_Range * (DOT_color_GMax - DOT_color_GMin);
					DOT_color.b = DOT_color_BMin + DOT_color_Range * (DOT_color_BMax - DOT_color_BMin);

					CreateDamageNumberAnimated("+" + amount.ToString() + "%", DOT_color, DamageableEntity._Hash_heal);

					PlayEffect("intelligence_change", GetFacingRight(), true);

					break;
			}

			case ItemEntity.eDrinkType.intelligence_medium:
			{
					int amount = 8;
					if (GetTrait(Entity.eTrait.chem_resistant))
					{
						amount /= 2;
					}
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						amount += 1;
					}

					PrimaryStatisticsModifiers[3].Value += amount;
					RefreshMaxHPAndStatisticsPanel();

					DOT_color_RMin = 0.094f;
					DOT_color_RMax = 0.365f;
					DOT_color_GMin = 0.094f;
					DOT_color_GMax = 0.365f;
					DOT_color_BMin = 0.094f;
					DOT_color_BMax = 0.365f;
					DOT_color.r = DOT_color_RMin + DOT_color_Range * (DOT_color_RMax - DOT_color_RMin);
					DOT_color.g = DOT_color_GMin + DOT_color_Range * (DOT_color_GMax - DOT_color_GMin);
					DOT_color.b = DOT_color_BMin + DOT_color_Range * (DOT_color_BMax - DOT_color_BMin);

					CreateDamageNumberAnimated("+" + amount.ToString() + "%", DOT_color, DamageableEntity._Hash_heal);

					PlayEffect("intelligence_change", GetFacingRight(), true);

					break;
			}

			// Small: 4 gives 2 with chem_resistant, then 3 with innkeeper.
			case ItemEntity.eDrinkType.intelligence_small:
			{
					int amount = 4;
					if (GetTrait(Entity.eTrait.chem_resistant))
					{
						amount /= 2;
					}
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						amount += 1;
					}

					PrimaryStatisticsModifiers[3].Value += amount;
					RefreshMaxHPAndStatisticsPanel();

					DOT_color_RMin = 0.094f;
					DOT_color_RMax = 0.365f;
					DOT_color_GMin = 0.094f;
					DOT_color_GMax = 0.365f;
					DOT_color_BMin = 0.094f;
					DOT_color_BMax = 0.365f;
					DOT_color.r = DOT_color_RMin + DOT_color_Range * (DOT_color_RMax - DOT_color_RMin);
					DOT_color.g = DOT_color_GMin + DOT_color_Range * (DOT_color_GMax - DOT_color_GMin);
					DOT_color.b = DOT_color_BMin + DOT_color_Range * (DOT_color_BMax - DOT_color_BMin);

					CreateDamageNumberAnimated("+" + amount.ToString() + "%", DOT_color, DamageableEntity._Hash_heal);

					PlayEffect("intelligence_change", GetFacingRight(), true);

					break;
			}

			// Lowers modifier slot 3 with the red number. The large drink halves first, so -4
			// becomes -2 and then -1.
			case ItemEntity.eDrinkType.silliness_large:
			{
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_stone_stomach) && UnityEngine.Random.value < 0.5f)
					{
						PlayEffect("ability_stone_stomach", GetFacingRight(), true);
					}
					else
					{
						int amount = -4;
						if (GetTrait(Entity.eTrait.chem_resistant))
						{
							amount /= 2;
						}
						if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
						{
							amount += 1;
						}

						PrimaryStatisticsModifiers[3].Value += amount;
						RefreshMaxHPAndStatisticsPanel();
						 
						 DOT_color_RMin = 0.714f;
						 DOT_color_RMax = 0.922f;
						 DOT_color_GMin = 0;
						 DOT_color_GMax = 0;
						 DOT_color_BMin = 0;
						 DOT_color_BMax = 0;
						 DOT_color.r = DOT_color_RMin + DOT_color_Range*(DOT_color_RMax - DOT_color_RMin);
						 DOT_color.g = DOT_color_GMin + DOT_color_Range*(DOT_color_GMax - DOT_color_GMin);
						 DOT_color.b = DOT_color_BMin + DOT_color_Range*(DOT_color_BMax - DOT_color_BMin);

						 CreateDamageNumberAnimated(amount.ToString() + "%", DOT_color, DamageableEntity._Hash_heal);
						 
						 PlayEffect("intelligence_change", GetFacingRight(), true);
					}
					break;
			}

			// Innkeeper first, then halving: -3 becomes -2 and then -1.
			case ItemEntity.eDrinkType.silliness_medium:
			{
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_stone_stomach) && UnityEngine.Random.value < 0.5f)
					{
						PlayEffect("ability_stone_stomach", GetFacingRight(), true);
					}
					else
					{
						int amount = -3;
						if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
						{
							amount += 1;
						}
						if (GetTrait(Entity.eTrait.chem_resistant))
						{
							amount /= 2;
						}

						PrimaryStatisticsModifiers[3].Value += amount;
						RefreshMaxHPAndStatisticsPanel();

						DOT_color_RMin = 0.714f;
						DOT_color_RMax = 0.922f;
						DOT_color_GMin = 0;
						DOT_color_GMax = 0;
						DOT_color_BMin = 0;
						DOT_color_BMax = 0;
						DOT_color.r = DOT_color_RMin + DOT_color_Range * (DOT_color_RMax - DOT_color_RMin);
						DOT_color.g = DOT_color_GMin + DOT_color_Range * (DOT_color_GMax - DOT_color_GMin);
						DOT_color.b = DOT_color_BMin + DOT_color_Range * (DOT_color_BMax - DOT_color_BMin);

						CreateDamageNumberAnimated(amount.ToString() + "%", DOT_color, DamageableEntity._Hash_heal);

						PlayEffect("intelligence_change", GetFacingRight(), true);
					}
					break;
			}

			// Small: -2 becomes -1 with innkeeper and then 0 with chem_resistant as well.
			case ItemEntity.eDrinkType.silliness_small:
			{
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_stone_stomach) && UnityEngine.Random.value < 0.5f)
					{
						PlayEffect("ability_stone_stomach", GetFacingRight(), true);
					}
					else
					{
						int amount = -2;
						if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
						{
							amount += 1;
						}
						if (GetTrait(Entity.eTrait.chem_resistant))
						{
							amount /= 2;
						}

						PrimaryStatisticsModifiers[3].Value += amount;
						RefreshMaxHPAndStatisticsPanel();

						DOT_color_RMin = 0.714f;
						DOT_color_RMax = 0.922f;
						DOT_color_GMin = 0;
						DOT_color_GMax = 0;
						DOT_color_BMin = 0;
						DOT_color_BMax = 0;
						DOT_color.r = DOT_color_RMin + DOT_color_Range * (DOT_color_RMax - DOT_color_RMin);
						DOT_color.g = DOT_color_GMin + DOT_color_Range * (DOT_color_GMax - DOT_color_GMin);
						DOT_color.b = DOT_color_BMin + DOT_color_Range * (DOT_color_BMax - DOT_color_BMin);

						CreateDamageNumberAnimated(amount.ToString() + "%", DOT_color, DamageableEntity._Hash_heal);

						PlayEffect("intelligence_change", GetFacingRight(), true);
					}
					break;
			}

			// Enraged lasts 20 s, or 10 s with chem_resistant. Innkeeper lengthens it to 22 s or
			// 11 s.
			case ItemEntity.eDrinkType.rage_large:
			{
					DamageableEntity.BuffProperty buffProperty = new DamageableEntity.BuffProperty();
					buffProperty.Clear();
					buffProperty.BuffType = DamageableEntity.eBuffType.enraged;
					buffProperty.BuffFullSec = GetTrait(Entity.eTrait.chem_resistant) ? 10.0f : 20.0f;  
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						buffProperty.BuffFullSec *= 1.1f;
					}
					// A period of 0 marks a buff that only lasts for its duration, with no
					// periodic tick set up, unlike the slow heals.
					buffProperty.BuffPeriodSec = 0.0f;
					buffProperty.EntityWhoAddedBuff = this;
					buffProperty.StartTimeFull = Time.time;
					buffProperty.StartTimePeriod = Time.time;
					buffProperty.Singleton = true;

					StartBuff(buffProperty);

					break;
			}
			
			// Small rage: 10 s, or 5 s with chem_resistant. Innkeeper gives 11 s or 5.5 s.
			case ItemEntity.eDrinkType.rage_small:
			{
					DamageableEntity.BuffProperty buffProperty = new DamageableEntity.BuffProperty();
					buffProperty.Clear();
					buffProperty.BuffType = DamageableEntity.eBuffType.enraged;
					buffProperty.BuffFullSec = GetTrait(Entity.eTrait.chem_resistant) ? 5.0f : 10.0f;   
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						buffProperty.BuffFullSec *= 1.1f;
					}
					buffProperty.BuffPeriodSec = 0.0f;
					buffProperty.EntityWhoAddedBuff = this;
					buffProperty.StartTimeFull = Time.time;
					buffProperty.StartTimePeriod = Time.time;
					buffProperty.Singleton = true;

					StartBuff(buffProperty);

					break;
			}
			
			// Sprint lasts 30 s, or 15 s with chem_resistant, and innkeeper lengthens it by 10%.
			case ItemEntity.eDrinkType.speed_small:
			{
					DamageableEntity.BuffProperty buffProperty = new DamageableEntity.BuffProperty();
					buffProperty.Clear();
					buffProperty.BuffType = DamageableEntity.eBuffType.sprint;
					buffProperty.BuffFullSec = GetTrait(Entity.eTrait.chem_resistant) ? 15.0f : 30.0f;   
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						buffProperty.BuffFullSec *= 1.1f;
					}
					buffProperty.BuffPeriodSec = 0.0f;
					buffProperty.EntityWhoAddedBuff = this;
					buffProperty.StartTimeFull = Time.time;
					buffProperty.StartTimePeriod = Time.time;
					buffProperty.Singleton = true;

					// Any slug buff is stopped before sprint starts, so the two never stay active
					// together from this path.
					StopBuffByType(DamageableEntity.eBuffType.slug);
					StartBuff(buffProperty);

					break;
			}
			
			// Slug is treated as harmful: the 50% stone_stomach escape applies and innkeeper
			// shortens it by 10%, to 27 s or 13.5 s.
			case ItemEntity.eDrinkType.slug_small:
			{
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_stone_stomach) && UnityEngine.Random.value < 0.5f)
					{
						PlayEffect("ability_stone_stomach", GetFacingRight(), true);
					}
					else
					{
						DamageableEntity.BuffProperty buffProperty = new DamageableEntity.BuffProperty();
						buffProperty.Clear();
						buffProperty.BuffType = DamageableEntity.eBuffType.slug;
						buffProperty.BuffFullSec = GetTrait(Entity.eTrait.chem_resistant) ? 15.0f : 30.0f;
						if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
						{
							buffProperty.BuffFullSec *= 0.9f;
						}
						buffProperty.BuffPeriodSec = 0.0f;
						buffProperty.EntityWhoAddedBuff = this;
						buffProperty.StartTimeFull = Time.time;
						buffProperty.StartTimePeriod = Time.time;
						buffProperty.Singleton = true;

						// Starting slug cancels an active sprint, mirroring the speed drink, which
						// cancels slug.
						StopBuffByType(DamageableEntity.eBuffType.sprint);
						StartBuff(buffProperty);
					}
					break;
			}

			// Disorientation lasts 20 s, or 10 s with chem_resistant, shortened by 10% with
			// innkeeper. It also ends any sprint first.
			case ItemEntity.eDrinkType.disorientation_large:
			{
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_stone_stomach) && UnityEngine.Random.value < 0.5f)
					{
						PlayEffect("ability_stone_stomach", GetFacingRight(), true);
					}
					else
					{
						DamageableEntity.BuffProperty buffProperty = new DamageableEntity.BuffProperty();
						buffProperty.Clear();
						buffProperty.BuffType = DamageableEntity.eBuffType.disorientation;
						buffProperty.BuffFullSec = GetTrait(Entity.eTrait.chem_resistant) ? 10.0f : 20.0f;
						if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
						{
							buffProperty.BuffFullSec *= 0.9f;
						}
						buffProperty.BuffPeriodSec = 0.0f;
						buffProperty.EntityWhoAddedBuff = this;
						buffProperty.StartTimeFull = Time.time;
						buffProperty.StartTimePeriod = Time.time;
						buffProperty.Singleton = true;

						StopBuffByType(DamageableEntity.eBuffType.sprint);
						StartBuff(buffProperty);
					}
					break;
			}
			
			// Starts the uglyface buff: 12 s, or 6 s with chem_resistant, with a 2 s period.
			// Innkeeper lengthens it to 13.2 s or 6.6 s.
			case ItemEntity.eDrinkType.beauty_large:
			{
					DamageableEntity.BuffProperty buffProperty = new DamageableEntity.BuffProperty();
					buffProperty.Clear();
					buffProperty.BuffType = DamageableEntity.eBuffType.uglyface;
					buffProperty.BuffFullSec = GetTrait(Entity.eTrait.chem_resistant) ? 6.0f : 12.0f;
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						buffProperty.BuffFullSec *= 1.1f;
					}
					buffProperty.BuffPeriodSec = 2.0f;
					buffProperty.EntityWhoAddedBuff = this;
					buffProperty.StartTimeFull = Time.time;
					buffProperty.StartTimePeriod = Time.time;
					buffProperty.Singleton = true;

					// uglyface and shithead cancel each other. Each drink stops the other buff
					// type before starting its own.
					StopBuffByType(DamageableEntity.eBuffType.shithead);
					StartBuff(buffProperty);
					
					break;
			}

			// Starts the shithead buff: 20 s, or 10 s with chem_resistant, with a 1 s period.
			// Innkeeper lengthens it by 10%.
			case ItemEntity.eDrinkType.chocolate_milk_large:
			{
					DamageableEntity.BuffProperty buffProperty = new DamageableEntity.BuffProperty();
					buffProperty.Clear();
					buffProperty.BuffType = DamageableEntity.eBuffType.shithead;
					buffProperty.BuffFullSec = GetTrait(Entity.eTrait.chem_resistant) ? 10.0f : 20.0f;
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						buffProperty.BuffFullSec *= 1.1f;
					}
					buffProperty.BuffPeriodSec = 1.0f;
					buffProperty.EntityWhoAddedBuff = this;
					buffProperty.StartTimeFull = Time.time;
					buffProperty.StartTimePeriod = Time.time;
					buffProperty.Singleton = true;

					StopBuffByType(DamageableEntity.eBuffType.uglyface);
					StartBuff(buffProperty);
					
					break;
			}

			// Fixed 45 s of invulnerability that chem_resistant does not shorten. Innkeeper raises
			// it to 49.5 s.
			case ItemEntity.eDrinkType.invulnerability_medium:
			{
					DamageableEntity.BuffProperty buffProperty = new DamageableEntity.BuffProperty();
					buffProperty.Clear();
					buffProperty.BuffType = DamageableEntity.eBuffType.invulnerability;
					buffProperty.BuffFullSec = 45.0f;
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper))
					{
						buffProperty.BuffFullSec *= 1.1f;
					}
					buffProperty.BuffPeriodSec = 0.0f;
					buffProperty.EntityWhoAddedBuff = this;
					buffProperty.StartTimeFull = Time.time;
					buffProperty.StartTimePeriod = Time.time;
					buffProperty.Singleton = true;

					StartBuff(buffProperty);
					
					break;
			}

			// Spawns a pet from the held item's PetPrefab, unless stone_stomach's 50% chance
			// blocks it.
			case ItemEntity.eDrinkType.poorness_medium:
			{
					if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_stone_stomach) && UnityEngine.Random.value < 0.5f)
					{
						PlayEffect("ability_stone_stomach", GetFacingRight(), true);
					}
					else
					{
						// The pet is placed 5 units on the side opposite the player's facing (x -
						// 5 when facing right), raised by EntityCreateYFromGround, and registered
						// under this MapData.
						GameObject goContainer = GameManager._Instance.CreateGameObject(InventoryItemInHandEntity.PetPrefab,
								new Vector3(this.transform.position.x + (this.GetFacingRight() ? -5 : 5), this.transform.position.y + Constants.EntityCreateYFromGround, this.transform.position.z),
								Quaternion.identity, GameManager.eParentType.mapdata, this.MapData);
						// Reparenting under PlayerStuff makes the pet's transform follow the
						// player's hierarchy rather than the map's.
						goContainer.transform.parent = this.PlayerStuff.transform;
						PetEntity petEntity = goContainer.GetComponent<PetEntity>();
						// The team leader is copied from this player's own leader and set before
						// Initialize; the owner is set after it. Keep this order, since Initialize
						// runs with the team already assigned.
						petEntity.SetTeamLeaderEntity(this.GetTeamLeaderEntity());
						petEntity.Initialize();
						petEntity.SetOwner(this);
						// Flip is a toggle, so it is called only when the facings differ, which
						// leaves the pet facing the same way as the player.
						if (petEntity.GetFacingRight() != this.GetFacingRight())
						{
							petEntity.Flip();
						}
						petEntity.SetDeltaPosition(0, 1);
					}
					break;
			}
			
			// Spawns a SpecialEntity from the held item's SpecObjectPrefab, with this player as
			// its team leader.
			case ItemEntity.eDrinkType.richness_medium:
			{

					// The 0f factor zeroes the horizontal offset whichever way the player faces,
					// so the object appears at the player's x, at the ground height GroundPos.y.
					GameObject goContainer = GameManager._Instance.CreateGameObject(InventoryItemInHandEntity.SpecObjectPrefab,
								new Vector3(this.transform.position.x + 0f*(this.GetFacingRight() ? 1 : -1), GroundPos.y, this.transform.position.z),
								Quaternion.identity, GameManager.eParentType.mapdata, this.MapData);
					SpecialEntity specEntity = goContainer.GetComponent<SpecialEntity>();
					specEntity.SetTeamLeaderEntity(this);
					specEntity.Initialize();
					
					break;
			}

		}


		// The potion_ring passive adds a flat 5 HP after every drink that passes the guards,
		// including ones stone_stomach blocked and types with no case.
		if (HasPassiveItem(ItemEntity.ePassiveType.potion_ring))
		{
			Heal(5);
		}

		// The drunk item is moved out of the player's hand and into the map's transform, along
		// with its shadow if it has one, so it stays where it falls.
		InventoryItemInHandEntity.transform.parent = this.MapData.transform;
		if (InventoryItemInHandEntity.Shadow)
		{
			InventoryItemInHandEntity.Shadow.transform.parent = this.MapData.transform;
		}
		// Scale is reset after reparenting because localScale is now relative to the map rather
		// than the player.
		InventoryItemInHandEntity.transform.localScale = Vector3.one;
		InventoryItemInHandEntity.UniqueSortingOrder = true;
		// The item is made to face the way the player faces before its rotation is rebuilt from
		// that facing.
		if (InventoryItemInHandEntity.GetFacingRight() != this.GetFacingRight())
		{
			InventoryItemInHandEntity.SetFacingRight(this.GetFacingRight());
		}
		InventoryItemInHandEntity.transform.localRotation = Quaternion.identity;
		// The world Y rotation of 0 or 180 mirrors the item to the player's side. The anim node's
		// X tilt takes its sign from the item's facing, which matches the player's after the step
		// above.
		InventoryItemInHandEntity.transform.rotation = Quaternion.Euler(0, (this.GetFacingRight() ? 0 : 180), 0);
		InventoryItemInHandEntity.ModifyAnimNodeRotation((InventoryItemInHandEntity.GetFacingRight() ? 1 : -1) * Constants.AnimRotationX, 0, 0);
		// The used animation state is set with the animator at normal speed and normal slow speed.
		InventoryItemInHandEntity.SetAnimState(ItemEntity.eAnimState.used);
		InventoryItemInHandEntity.SetAnimatorSpeed(1.0f);
		InventoryItemInHandEntity.SetAnimatorSlowSpeed(1.0f);
		// Clearing the reference ends the player's hold on the item. Any later call that reads
		// InventoryItemInHandEntity needs a new item assigned first.
		InventoryItemInHandEntity = null;

	}
}
