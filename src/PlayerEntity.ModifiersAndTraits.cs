/*
 * Folds the player's items, traits and blueprint progress into the numbers the shared entity code
 * asks for, and builds the strings and carry-over values that other systems read. Item-based
 * lookups all scan the same five sources in the same order: the passive, pet and pendant lists,
 * then the single default player item, then the default cloth, skipping any source that is null.
 * Damage reduction works from the incoming value captured before any reductions, so percentage
 * cuts add up rather than compound, and the result is clamped at zero. Badge money passes to and
 * from PlayerProgress through one cap set by the highest gold recovery ability unlocked, while
 * energy cells pass through unchanged.
 */
using UnityEngine;

public partial class PlayerEntity : CharacterEntity
{
	//
	// Overriders
	//
	public override float		GetModifiedUnarmedExtraDamage(Entity.eUnarmedExtraDamage id, float value)
	{
		// One scratch reference is reused for every source; nothing in it carries over from one
		// source to the next.
		ItemEntity itemEntity = null;
		
		// items gave players extra statistics
		if( _InventoryItemsPassive != null )
		{
			// Only the list itself is null-checked, so every entry must have non-null
			// _PlayerStatisticsModifiers with a non-null UnarmedExtraDamageModifiers array.
			for( int i = 0; i < _InventoryItemsPassive.Count; i++ )
			{
				itemEntity = _InventoryItemsPassive[i];
				
				// Every matching entry adds its Value, whether the duplicates sit in one item's
				// array or across several items, so two items each giving +3 for this id turn a
				// value of 10 into 16.
				for( int StatisticsIdx = 0; StatisticsIdx < itemEntity._PlayerStatisticsModifiers.UnarmedExtraDamageModifiers.Length; StatisticsIdx++ )
				{
					if( itemEntity._PlayerStatisticsModifiers.UnarmedExtraDamageModifiers[StatisticsIdx].ID == id )
					{
						value += itemEntity._PlayerStatisticsModifiers.UnarmedExtraDamageModifiers[StatisticsIdx].Value;
					}
				}
			}
		}
		
		// Pet and pendant items are summed exactly like passive items, so the same modifier counts
		// the same no matter which list holds the item.
		if( _InventoryItemsPet != null )
		{
			for( int i = 0; i < _InventoryItemsPet.Count; i++ )
			{
				itemEntity = _InventoryItemsPet[i];
				
				for( int StatisticsIdx = 0; StatisticsIdx < itemEntity._PlayerStatisticsModifiers.UnarmedExtraDamageModifiers.Length; StatisticsIdx++ )
				{
					if( itemEntity._PlayerStatisticsModifiers.UnarmedExtraDamageModifiers[StatisticsIdx].ID == id )
					{
						value += itemEntity._PlayerStatisticsModifiers.UnarmedExtraDamageModifiers[StatisticsIdx].Value;
					}
				}
			}
		}
		
		if( _InventoryItemsPendant != null )
		{
			for( int i = 0; i < _InventoryItemsPendant.Count; i++ )
			{
				itemEntity = _InventoryItemsPendant[i];
				
				for( int StatisticsIdx = 0; StatisticsIdx < itemEntity._PlayerStatisticsModifiers.UnarmedExtraDamageModifiers.Length; StatisticsIdx++ )
				{
					if( itemEntity._PlayerStatisticsModifiers.UnarmedExtraDamageModifiers[StatisticsIdx].ID == id )
					{
						value += itemEntity._PlayerStatisticsModifiers.UnarmedExtraDamageModifiers[StatisticsIdx].Value;
					}
				}
			}
		}

		// defalut player item
		if( _InventoryItemDefaultPlayerItem != null )
		{
			// The default player item is a single entity rather than a list, so its array is
			// scanned directly.
			itemEntity = _InventoryItemDefaultPlayerItem;

			for( int StatisticsIdx = 0; StatisticsIdx < itemEntity._PlayerStatisticsModifiers.UnarmedExtraDamageModifiers.Length; StatisticsIdx++ )
			{
				if( itemEntity._PlayerStatisticsModifiers.UnarmedExtraDamageModifiers[StatisticsIdx].ID == id )
				{
					value += itemEntity._PlayerStatisticsModifiers.UnarmedExtraDamageModifiers[StatisticsIdx].Value;
				}
			}
		}

		// defalut cloth
		if( _InventoryItemDefaultCloth != null )
		{
			itemEntity = _InventoryItemDefaultCloth;
			
			for( int StatisticsIdx = 0; StatisticsIdx < itemEntity._PlayerStatisticsModifiers.UnarmedExtraDamageModifiers.Length; StatisticsIdx++ )
			{
				if( itemEntity._PlayerStatisticsModifiers.UnarmedExtraDamageModifiers[StatisticsIdx].ID == id )
				{
					value += itemEntity._PlayerStatisticsModifiers.UnarmedExtraDamageModifiers[StatisticsIdx].Value;
				}
			}
		}

		// Nothing is clamped here, so negative modifiers can push the result below zero; with no
		// items or no matching IDs the input comes back unchanged.
		return value;
	}

	// in this function, player's resistance will down when it was appeared in item system
	public override float		GetDamageModifiedByResistance(Entity.eResistance id, float value)
	{
		ItemEntity itemEntity = null;
		
		// Each reduction below is a percentage of this original value, so cuts add linearly:
		// incoming 50 with two 20 modifiers gives 50 - 10 - 10 = 30, not the 32 that compounding
		// would give.
		float	oldValue = value;
		
		// items gave players addition resistance
		if( _InventoryItemsPassive != null )
		{
			for( int i = 0; i < _InventoryItemsPassive.Count; i++ )
			{
				itemEntity = _InventoryItemsPassive[i];
				
				for( int StatisticsIdx = 0; StatisticsIdx < itemEntity._PlayerStatisticsModifiers.ResistanceModifiers.Length; StatisticsIdx++ )
				{
					if( itemEntity._PlayerStatisticsModifiers.ResistanceModifiers[StatisticsIdx].ID == id )
					{
						// The modifier Value is read as a percent, so a Value of 25 removes a
						// quarter of the original damage.
						value -= 0.01f * itemEntity._PlayerStatisticsModifiers.ResistanceModifiers[StatisticsIdx].Value * oldValue;
					}
				}
			}
		}
		
		if( _InventoryItemsPet != null )
		{
			for( int i = 0; i < _InventoryItemsPet.Count; i++ )
			{
				itemEntity = _InventoryItemsPet[i];
				
				for( int StatisticsIdx = 0; StatisticsIdx < itemEntity._PlayerStatisticsModifiers.ResistanceModifiers.Length; StatisticsIdx++ )
				{
					if( itemEntity._PlayerStatisticsModifiers.ResistanceModifiers[StatisticsIdx].ID == id )
					{
						value -= 0.01f * itemEntity._PlayerStatisticsModifiers.ResistanceModifiers[StatisticsIdx].Value * oldValue;
					}
				}
			}
		}
		
		if( _InventoryItemsPendant != null )
		{
			for( int i = 0; i < _InventoryItemsPendant.Count; i++ )
			{
				itemEntity = _InventoryItemsPendant[i];
				
				for( int StatisticsIdx = 0; StatisticsIdx < itemEntity._PlayerStatisticsModifiers.ResistanceModifiers.Length; StatisticsIdx++ )
				{
					if( itemEntity._PlayerStatisticsModifiers.ResistanceModifiers[StatisticsIdx].ID == id )
					{
						value -= 0.01f * itemEntity._PlayerStatisticsModifiers.ResistanceModifiers[StatisticsIdx].Value * oldValue;
					}
				}
			}
		}
		
		// defalut player item
		if( _InventoryItemDefaultPlayerItem != null )
		{
			itemEntity = _InventoryItemDefaultPlayerItem;
			
			for( int StatisticsIdx = 0; StatisticsIdx < itemEntity._PlayerStatisticsModifiers.ResistanceModifiers.Length; StatisticsIdx++ )
			{
				if( itemEntity._PlayerStatisticsModifiers.ResistanceModifiers[StatisticsIdx].ID == id )
				{
					value -= 0.01f * itemEntity._PlayerStatisticsModifiers.ResistanceModifiers[StatisticsIdx].Value * oldValue;
				}
			}
		}
		
		// defalut cloth
		if( _InventoryItemDefaultCloth != null )
		{
			itemEntity = _InventoryItemDefaultCloth;
			
			for( int StatisticsIdx = 0; StatisticsIdx < itemEntity._PlayerStatisticsModifiers.ResistanceModifiers.Length; StatisticsIdx++ )
			{
				if( itemEntity._PlayerStatisticsModifiers.ResistanceModifiers[StatisticsIdx].ID == id )
				{
					value -= 0.01f * itemEntity._PlayerStatisticsModifiers.ResistanceModifiers[StatisticsIdx].Value * oldValue;
				}
			}
		}
		
		// After the item reductions, some resistances get a further cut from a passive item or a
		// trait; cases that only break leave the value as the items left it.
		switch( id )
		{
		case Entity.eResistance.general:		break;
		case Entity.eResistance.bleed:			break;
		case Entity.eResistance.fire:
			// dragon_skin wipes fire damage out entirely, whatever the items did before.
			if( GetTrait( Entity.eTrait.dragon_skin ) )	value = 0f;
			break;
		case Entity.eResistance.dark_fire:		break;
		case Entity.eResistance.ice:			break;
		case Entity.eResistance.acid:
			// HasPassiveItem only answers yes or no, so the cut of about 80% of the original
			// applies once even with several gloves; incoming 10 already cut 30% by items becomes
			// 7 - 8 = -1, which the final clamp turns into 0.
			if( HasPassiveItem(ItemEntity.ePassiveType.rubber_gloves) )		value -= 0.79999995f * oldValue;
			break;
		case Entity.eResistance.poison:
			if( HasPassiveItem(ItemEntity.ePassiveType.plastic_garbage_bag) )	value -= 0.79999995f * oldValue;
			break;
		case Entity.eResistance.smoke:
			// The gas mask cut comes first, but flower_lover then overrides it with zero, so the
			// order of these two lines does not change the outcome for holders of the trait.
			if( HasPassiveItem(ItemEntity.ePassiveType.old_gas_mask) )	value -= 0.79999995f * oldValue;
			if( GetTrait( Entity.eTrait.flower_lover ) )	value = 0f;
			break;
		case Entity.eResistance.electricity:	break;
		case Entity.eResistance.bullet:			break;
		case Entity.eResistance.explosion:		break;
		case Entity.eResistance.arrow:			break;
		}

		// Stacked percentage cuts can pass 100% of the original, so the result is clamped so that
		// a resistance never turns damage into healing.
		return Mathf.Max( 0f, value );
	}

	//
	// Extra Behaviour
	//
	public override bool		GetExtraStatistic(Entity.eExtraStatistic id)
	{
		// Answers true at the first matching ID in any source, in the same scan order as the
		// damage lookups; the modifier's Value is never read, only its presence.
		ItemEntity itemEntity = null;
		
		// items gave players addition status
		if( _InventoryItemsPassive != null )
		{
			for( int i = 0; i < _InventoryItemsPassive.Count; i++ )
			{
				itemEntity = _InventoryItemsPassive[i];
				
				for( int StatisticsIdx = 0; StatisticsIdx < itemEntity._PlayerStatisticsModifiers.ExtraStatisticModifiers.Length; StatisticsIdx++ )
				{
					if( itemEntity._PlayerStatisticsModifiers.ExtraStatisticModifiers[StatisticsIdx].ID == id )
					{
						return true;
					}
				}
			}
		}
		
		if( _InventoryItemsPet != null )
		{
			for( int i = 0; i < _InventoryItemsPet.Count; i++ )
			{
				itemEntity = _InventoryItemsPet[i];
				
				for( int StatisticsIdx = 0; StatisticsIdx < itemEntity._PlayerStatisticsModifiers.ExtraStatisticModifiers.Length; StatisticsIdx++ )
				{
					if( itemEntity._PlayerStatisticsModifiers.ExtraStatisticModifiers[StatisticsIdx].ID == id )
					{
						return true;
					}
				}
			}
		}
		
		if( _InventoryItemsPendant != null )
		{
			for( int i = 0; i < _InventoryItemsPendant.Count; i++ )
			{
				itemEntity = _InventoryItemsPendant[i];
				
				for( int StatisticsIdx = 0; StatisticsIdx < itemEntity._PlayerStatisticsModifiers.ExtraStatisticModifiers.Length; StatisticsIdx++ )
				{
					if( itemEntity._PlayerStatisticsModifiers.ExtraStatisticModifiers[StatisticsIdx].ID == id )
					{
						return true;
					}
				}
			}
		}
		
		// defalut player item
		if( _InventoryItemDefaultPlayerItem != null )
		{
			itemEntity = _InventoryItemDefaultPlayerItem;
			
			for( int StatisticsIdx = 0; StatisticsIdx < itemEntity._PlayerStatisticsModifiers.ExtraStatisticModifiers.Length; StatisticsIdx++ )
			{
				if( itemEntity._PlayerStatisticsModifiers.ExtraStatisticModifiers[StatisticsIdx].ID == id )
				{
					return true;
				}
			}
		}
		
		// defalut cloth
		if( _InventoryItemDefaultCloth != null )
		{
			itemEntity = _InventoryItemDefaultCloth;
			
			for( int StatisticsIdx = 0; StatisticsIdx < itemEntity._PlayerStatisticsModifiers.ExtraStatisticModifiers.Length; StatisticsIdx++ )
			{
				if( itemEntity._PlayerStatisticsModifiers.ExtraStatisticModifiers[StatisticsIdx].ID == id )
				{
					return true;
				}
			}
		}

		// Reached only when no source, including null or empty ones, holds a matching ID.
		return false;
	}

	/// <summary>
	/// Carries out the effect for an extra statistic; most cases build a fresh BuffProperty, clear
	/// it, set its type and length, start both timers at Time.time and pass it to StartBuff.
	/// </summary>
	public override void DoExtraStatistic(Entity.eExtraStatistic id)
	{
		switch( id )
		{
		case Entity.eExtraStatistic.fast_food:
			// The integer overload of Random.Range excludes its maximum, so this picks 0, 1 or 2,
			// one third each, and each food array must be non-empty or its index lookup fails.
			switch( Random.Range( 0, 3 ) )
			{
			case 0:	CreateItemAndDrop( GameManager._Instance._Items_food_small_hp	[Random.Range( 0, GameManager._Instance._Items_food_small_hp.Length )],	1f, true );	break;
			case 1:	CreateItemAndDrop( GameManager._Instance._Items_food_medium_hp	[Random.Range( 0, GameManager._Instance._Items_food_medium_hp.Length )],1f, true );	break;
			case 2:	CreateItemAndDrop( GameManager._Instance._Items_food_big_hp		[Random.Range( 0, GameManager._Instance._Items_food_big_hp.Length )],			1f, true );	break;
			}
			break;

		case Entity.eExtraStatistic.invincibility:								// Inv[0], Endu[-]
			// Clear is called before filling so any field not set below holds its reset value
			// rather than garbage from the struct or class defaults.
			DamageableEntity.BuffProperty buff = new DamageableEntity.BuffProperty();
			buff.Clear();
			buff.BuffType				= DamageableEntity.eBuffType.invulnerability;
			buff.BuffFullSec			= 2f;
			buff.BuffPeriodSec			= 0f;
			buff.EntityWhoAddedBuff		= this;
			buff.StartTimeFull			= Time.time;
			buff.StartTimePeriod		= Time.time;
			buff.Singleton				= true;
			StartBuff( buff );
			break;
		
		case Entity.eExtraStatistic.heavy_impact:								//  Str[Unsilenced Power], Dex[-]			
			// _DoDamageParameters is a shared field reused by every area-damage case in this
			// method, so it is cleared first to drop values left from an earlier attack.
			_DoDamageParameters.Clear();
			_DoDamageParameters.itemType				= ItemEntity.eItemType.shock_gun;
			_DoDamageParameters.damageAnimType			= DamageableEntity.eDamageAnimType.hit;
			_DoDamageParameters.entityWhoAttack			= this;
			_DoDamageParameters.damage1.DamageType		= DamageableEntity.eDamageType.electricity;
			_DoDamageParameters.damage1.Damage			= 10f;
			_DoDamageParameters.damage2.DamageType		= DamageableEntity.eDamageType.electricity;
			_DoDamageParameters.damage2.Damage			= 1f;
			_DoDamageParameters.damage2.DOT				= true;
			_DoDamageParameters.damage2.DOTFullSec		= 4f;
			// The damage-over-time part runs 1 electric damage per period of 0.4 s over a 4 s
			// span, on top of the 10 hit damage.
			_DoDamageParameters.damage2.DOTPeriodSec	= 0.4f;	// effect for shock_gun is 0.6f, so damage duration part of effect is 0.4f

			GameManager._Instance.DoAreaDamage( _DoDamageParameters, this, 2.5f, 0f );
			PlayEffect( "heavy_impact_electric_impulse", GetFacingRight(), true );
            break;
		case Entity.eExtraStatistic.fall_to_guard:								// Dex[Shield], Str[-]
			PlayEffect( "fall_to_guard", GetFacingRight(), true );
			
			// Each teammate gets its own newly built shield instance lasting 5 s; players for whom
			// AreWeInSameTeam is false are skipped.
			foreach( PlayerEntity player in MapData._Players )
			{
				if( AreWeInSameTeam( player ) == false )	continue;
				
				DamageableEntity.BuffProperty suicideShield = new DamageableEntity.BuffProperty();
				suicideShield.Clear();
				suicideShield.BuffType				= DamageableEntity.eBuffType.shield;
				suicideShield.BuffFullSec			= 5f;
				suicideShield.BuffPeriodSec			= 0f;
				suicideShield.EntityWhoAddedBuff	= this;
				suicideShield.StartTimeFull			= Time.time;
				suicideShield.StartTimePeriod		= Time.time;
				suicideShield.Singleton				= true;
				player.StartBuff( suicideShield );
			}
			break;

		case Entity.eExtraStatistic.tranquility:								// Vit[5], Int[-]
			DamageableEntity.BuffProperty vitBuff = new DamageableEntity.BuffProperty();
			vitBuff.Clear();
			// Same shape as the invincibility case but lasting 5 s instead of 2 s.
			vitBuff.BuffType			= DamageableEntity.eBuffType.invulnerability;
			vitBuff.BuffFullSec			= 5f;								// 일시무적
			vitBuff.BuffPeriodSec		= 0f;
			vitBuff.EntityWhoAddedBuff	= this;
			vitBuff.StartTimeFull		= Time.time;
			vitBuff.StartTimePeriod		= Time.time;
			vitBuff.Singleton			= true;
			StartBuff( vitBuff );
			break;

		case Entity.eExtraStatistic.necromancy:									// Int[Venomous Touch]
			// Necromancy heals directly for 2 and starts no buff.
			Heal( 2f );
			break;

		case Entity.eExtraStatistic.flow:										// Int[Increase reaction force], Vit[-]
			DamageableEntity.BuffProperty mindBuff = new DamageableEntity.BuffProperty();
			mindBuff.Clear();
			mindBuff.BuffType			= DamageableEntity.eBuffType.flow;
			mindBuff.BuffFullSec		= 2f;
			mindBuff.BuffPeriodSec		= 0f;
			mindBuff.EntityWhoAddedBuff	= this;
			mindBuff.StartTimeFull		= Time.time;
			mindBuff.StartTimePeriod	= Time.time;
			mindBuff.Singleton			= true;
			StartBuff( mindBuff );
			break;

		case Entity.eExtraStatistic.vengeance:									// Str[Last resort], Int[-]
			DamageableEntity.BuffProperty lastResortBuff = new DamageableEntity.BuffProperty();
			lastResortBuff.Clear();
			lastResortBuff.BuffType				= DamageableEntity.eBuffType.vengeance;
			lastResortBuff.BuffFullSec			= Constants.eExtraStatistic_vengeance_seconds;
			lastResortBuff.BuffPeriodSec		= 0f;
			lastResortBuff.EntityWhoAddedBuff	= this;
			lastResortBuff.StartTimeFull		= Time.time;
			lastResortBuff.StartTimePeriod		= Time.time;
			lastResortBuff.Singleton			= true;
			StartBuff( lastResortBuff );
			break;
		
		case Entity.eExtraStatistic.sprint:										// Dex[Swiff high speed], Str[-]
			DamageableEntity.BuffProperty sprintBuff = new DamageableEntity.BuffProperty();
			sprintBuff.Clear();
			sprintBuff.BuffType				= DamageableEntity.eBuffType.sprint;
			sprintBuff.BuffFullSec			= Constants.eExtraStatistic_sprint_seconds;
			sprintBuff.BuffPeriodSec		= 0f;
			sprintBuff.EntityWhoAddedBuff	= this;
			sprintBuff.StartTimeFull		= Time.time;
			sprintBuff.StartTimePeriod		= Time.time;
			sprintBuff.Singleton			= true;
			StartBuff( sprintBuff );
			break;
		
		// Deliberately does nothing for this id.
		case Entity.eExtraStatistic.immunity_to_curses:							// NOT USED YET
			break;

		case Entity.eExtraStatistic.firecracker_shoes:							// END[Explosion],	Str[-]
			
			// The firecracker_shoes buff doubles as a cooldown: the blast only fires while no such
			// buff is active, and it starts a new one, so calls within
			// Constants.eExtraStatistic_firecracker_shoes seconds do nothing.
			if( HasBuff( DamageableEntity.eBuffType.firecracker_shoes ) == false )
			{
				DamageableEntity.BuffProperty firecrackersTestBuff = new DamageableEntity.BuffProperty();
				firecrackersTestBuff.Clear();
				firecrackersTestBuff.BuffType				= DamageableEntity.eBuffType.firecracker_shoes;
				firecrackersTestBuff.BuffFullSec			= Constants.eExtraStatistic_firecracker_shoes;
				firecrackersTestBuff.BuffPeriodSec			= 0f;
				firecrackersTestBuff.EntityWhoAddedBuff		= this;
				firecrackersTestBuff.StartTimeFull			= Time.time;
				firecrackersTestBuff.StartTimePeriod		= Time.time;
				firecrackersTestBuff.Singleton				= true;
				StartBuff( firecrackersTestBuff );

				PlayEffect( "firecracker_shoes_explosion", GetFacingRight(), true );
				
				// The integer Random.Range excludes its maximum, so the sound name ends in 1 or 2.
				SoundManager._Instance.PlaySfx( gameObject, SoundManager.eSfxCategory.other, "explosion_" + UnityEngine.Random.Range( 1, 3 ), true, true, false  );

				// Damage
				_DoDamageParameters.Clear();
				// The item type is set to frag_grenade so the area damage uses that item's data,
				// while the damage figures come from the lines below.
				_DoDamageParameters.itemType				= ItemEntity.eItemType.frag_grenade;				// use frag_grenade's data
				_DoDamageParameters.damageAnimType			= DamageableEntity.eDamageAnimType.knock;
				_DoDamageParameters.entityWhoAttack			= this;
				// The float overload of Random.Range includes both ends, so the hit deals anywhere
				// from 20 to 30 explosion damage, plus a fire damage-over-time of 1 per 0.2 s
				// period over 2 s.
				_DoDamageParameters.damage1.Damage			= Random.Range( 20f, 30f );
				_DoDamageParameters.damage1.DamageType		= DamageableEntity.eDamageType.explosion;
				_DoDamageParameters.damage2.DOT				= true;
				_DoDamageParameters.damage2.DOTFullSec		= 2f;
				_DoDamageParameters.damage2.DOTPeriodSec	= 0.2f;
				_DoDamageParameters.damage2.Damage			= 1f;
				_DoDamageParameters.damage2.DamageType		= DamageableEntity.eDamageType.fire;
				
				GameManager._Instance.DoAreaDamage( _DoDamageParameters, this, 2f, 0f );
			}
			break;
		}
	}

	/// <summary>
	/// Applies a trait's one-off effect, and returns early so that calling it for a trait the
	/// player lacks has no effect.
	/// </summary>
	public void			DoTrait( Entity.eTrait id )
	{
		if( GetTrait( id ) == false )	return;

		switch( id )
		{
		case Entity.eTrait.gambler:
			// An even coin flip: either the first primary statistic modifier gains 5 and the
			// panels refresh, or half the badge money is lost, truncated by the int cast, so 15
			// badges lose 7.
			if( Random.value < 0.5f )	{	PrimaryStatisticsModifiers[0].Value += 5f; RefreshMaxHPAndStatisticsPanel(); }
			else						{	DecreaseBadgeMondey( (int)(0.5f * _BadgeMoney) ); }
			break;
		// good_genes cuts current HP to 80%, so 50 becomes 40, and then refreshes max HP and the
		// statistics panel.
		case Entity.eTrait.good_genes:	_CurrentHP = 0.8f * _CurrentHP; RefreshMaxHPAndStatisticsPanel(); break;
		}
	}

	public override bool		GetTrait(Entity.eTrait id)
	{
		// Linear scan of the owned traits; a trait listed twice still only reports true.
		for( int i = 0; i < Traits.Count; i++ )
		{
			if( Traits[i] == id )	return true;
		}

		return false;
	}

	public override float		GetMoney()
	{
		return _BadgeMoney;
	}

	public override bool		IsAbilityUnlocked( ItemEntity.eBluePrintType id )
	{
		// The test flag short-circuits every check, so all abilities read as unlocked.
		if( GameManager._Instance.AllBluePrintUnlockedTest ) return true;

		PlayerProgress		progress = GameManager._Instance.GetPlayerProgress( _PlayerId );
		// Counts as unlocked once the blueprint reaches the unlocked phase (written once the unlock pop-up is shown) or any later one.
		// With no progress record it is locked.
		if( progress != null && progress.GetBluePrintPhase( ItemEntity.eBluePrintCategory.abilities, id ) >= GameManager.BluePrintProperty.eBluePrintPhase.unlocked )	return true;
		
		return false;
	}

	/// <summary>
	/// Traits count as enabled only once the player's progress records a defeated boss; with no
	/// progress record they stay off.
	/// </summary>
	public bool				 IsTraitsEnabled()
	{
		PlayerProgress		progress			= GameManager._Instance.GetPlayerProgress( _PlayerId );
		if( progress != null && progress.IsBossDefeated() )	return true;

		return false;
	}

	public override bool			HasPassiveItem(ItemEntity.ePassiveType id)
	{
		// Only the passive list is checked; pet, pendant and default items are never consulted
		// here.
		if( _InventoryItemsPassive != null )
		{
			for( int i = 0; i < _InventoryItemsPassive.Count; i++ )
			{
				if( _InventoryItemsPassive[i].PassiveType == id )	return true;
			}
		}

		return false;
	}

	public override int			GetPassiveItemNum(ItemEntity.ePassiveType id)
	{
		int		count		= 0;

		if( _InventoryItemsPassive != null )
		{
			for( int i = 0; i < _InventoryItemsPassive.Count; i++ )
			{
				// Counts duplicates, so two copies of the same passive item give 2 where
				// HasPassiveItem gives only true.
				if( _InventoryItemsPassive[i].PassiveType == id )	count++;
			}
		}
		
		return count;
	}
	
	/// <summary>
	/// Caps the badge count by the highest gold recovery tier unlocked, checking tier 4 first so
	/// the best tier wins; 130 badges stay 130 with tier 4, drop to 100 with tier 3, and become 0
	/// with no tier.
	/// </summary>
	int		GetMaxBadgeNum( int maxBadgeNum )
	{
		if     ( IsAbilityUnlocked( ItemEntity.eBluePrintType.ability_gold_recovery_4 ) )	maxBadgeNum = Mathf.Min( maxBadgeNum, 200 );
		else if( IsAbilityUnlocked( ItemEntity.eBluePrintType.ability_gold_recovery_3 ) )	maxBadgeNum = Mathf.Min( maxBadgeNum, 100 );
		else if( IsAbilityUnlocked( ItemEntity.eBluePrintType.ability_gold_recovery_2 ) )	maxBadgeNum = Mathf.Min( maxBadgeNum, 50 );
		else if( IsAbilityUnlocked( ItemEntity.eBluePrintType.ability_gold_recovery_1 ) )	maxBadgeNum = Mathf.Min( maxBadgeNum, 20 );
		else																				maxBadgeNum = 0;

		return maxBadgeNum;
	}

    //
    // Interface functions to ProgressManager
    //
    public void             LoadBadgeAndCell( PlayerProgress p, bool refreshStatus )
    {
        // if don't have ability, don't transfer
		int		badgeNum	= GetMaxBadgeNum( p.GetBadgeMoney() );

        // Badges arrive capped by GetMaxBadgeNum, while energy cells are copied without any cap.
        _BadgeMoney     = badgeNum;
        _EnergyCell     = p.GetEnergyCell();

		// When refreshStatus is false, only the fields change and the top panel and status panel
		// are not touched.
		if( refreshStatus )
		{
			PlayerTopPanel.SetBadgeNumber( _BadgeMoney );
			PlayerTopPanel.SetEnergyCellNumber( _EnergyCell );

			RefreshItemParametersOnStatusPanel();
		}
    }

    public void             SaveBadgeAndCell( PlayerProgress p )
    {
        // if don't have ability, don't transfer
		p.SetBadgeMoney( GetMaxBadgeNum( (int)_BadgeMoney ) );
        
        p.SetEnergyCell( (int)_EnergyCell );
    }

	public void		WriteAcquiredBluePrintsToBook()
	{
		// Each inventory blueprint is marked just_written_to_blueprint_book; unlike
		// IsAbilityUnlocked, this needs a progress record to exist for _PlayerId because the
		// result is used without a null check.
		for( int i = 0; i < _InventoryItemsBlueprint.Count; i++ )
		{
			GameManager._Instance.GetPlayerProgress( _PlayerId ).SetBluePrintPhase( _InventoryItemsBlueprint[i].BluePrintCategory, _InventoryItemsBlueprint[i].BluePrintType, GameManager.BluePrintProperty.eBluePrintPhase.just_written_to_blueprint_book );
		}
	}

    public void             SetBaseStatisticsStrings()
    {
		// Fills slots 0 to 4 with a localized name and a rating: exactly 100 shows "++", above 100
		// shows "+++", and anything below shows "+".
		int		i = 0;
        
        StatisticsID[i]		= LocalizationManager._Instance.GetLocalizedText( "PlayerBaseStatistics.Endurance" );
		StatisticsValue[i]	= _PlayerBaseStatistics.GetEndurance()		== 100f ? "++" : _PlayerBaseStatistics.GetEndurance()		> 100f ? "+++" : "+";
		i++;
		
		StatisticsID[i]		= LocalizationManager._Instance.GetLocalizedText( "PlayerBaseStatistics.Strenght" );
		StatisticsValue[i]	= _PlayerBaseStatistics.GetStrenght()		== 100f ? "++" : _PlayerBaseStatistics.GetStrenght()		> 100f ? "+++" : "+";
		i++;
		
		StatisticsID[i]		= LocalizationManager._Instance.GetLocalizedText( "PlayerBaseStatistics.Dexterity" );
		StatisticsValue[i]	= _PlayerBaseStatistics.GetDexterity()		== 100f ? "++" : _PlayerBaseStatistics.GetDexterity()		> 100f ? "+++" : "+";
		i++;
		
		StatisticsID[i]		= LocalizationManager._Instance.GetLocalizedText( "PlayerBaseStatistics.Intelligence" );
		StatisticsValue[i]	= _PlayerBaseStatistics.GetIntelligence()	== 100f ? "++" : _PlayerBaseStatistics.GetIntelligence()	> 100f ? "+++" : "+";
		i++;
		
		StatisticsID[i]		= LocalizationManager._Instance.GetLocalizedText( "PlayerBaseStatistics.Serendipity" );
		StatisticsValue[i]	= _PlayerBaseStatistics.GetSerendipity()	== 100f ? "++" : _PlayerBaseStatistics.GetSerendipity()		> 100f ? "+++" : "+";
		
		// The loop runs to idx <= i because i was not advanced after the fifth entry, so i is 4
		// here; the color is chosen by the rating's length, from 1 to 3 characters.
		for( int idx = 0; idx <= i; idx++ )
		{
			if     ( StatisticsValue[idx].Length == 1 )	StatisticsColor[idx] = Constants.Color_PlayerBaseStatistics_1;
			else if( StatisticsValue[idx].Length == 2 )	StatisticsColor[idx] = Constants.Color_PlayerBaseStatistics_2;
			else if( StatisticsValue[idx].Length == 3 )	StatisticsColor[idx] = Constants.Color_PlayerBaseStatistics_3;
		}
		
		i++;												// last one must be empty for the last STSEntity
		// Slot 5 is blanked as an end marker only when the array has room; with exactly five slots
		// no marker is written.
		if( i < StatisticsID.Length )	StatisticsID[i]		= string.Empty;		// i == StatisticsID.Length means that player has an item(ex.fast_air_pump) which gives to player extra item
    }

	public string		GetPlayerClass()
    {
        // Player types not listed fall through to the unlocalized "invalid".
        string      res = "invalid";

        switch( _PlayerStringID )
        {
        case ePlayerStringID.punk_girl:		res = LocalizationManager._Instance.GetLocalizedText( "player_class.punk_girl" );	break;
        case ePlayerStringID.wheelchaired:	res = LocalizationManager._Instance.GetLocalizedText( "player_class.wheelchaired" );		break;
        case ePlayerStringID.redneck:		res = LocalizationManager._Instance.GetLocalizedText( "player_class.redneck" );		break;
        case ePlayerStringID.one_legged:	res = LocalizationManager._Instance.GetLocalizedText( "player_class.one_legged" );	break;
        default:																				break;
        }

        return res;
    }
    private void			SetPlayerName()
    {
        PlayerName          = "invalid";
        
        // The integer Random.Range excludes its maximum, hence the + 1 to get 1 to N inclusive;
        // all three numbers are rolled even when a case uses only two.
        int     woman       = UnityEngine.Random.Range( 1, Constants.NumPlayerNameWoman + 1 ),
                man         = UnityEngine.Random.Range( 1, Constants.NumPlayerNameMan + 1 ),
                surName     = UnityEngine.Random.Range( 1, Constants.NumPlayerSurname + 1 );
        switch( _PlayerStringID )
        {
        case ePlayerStringID.punk_girl:
			PlayerName = LocalizationManager._Instance.GetLocalizedText( "player_name.woman_" + woman ) + " " + LocalizationManager._Instance.GetLocalizedText( "player_name.surname_" + surName );
            break;
            
        case ePlayerStringID.wheelchaired:
			// This type's name joins a woman's and a man's first name with the localized "and",
			// then adds the surname.
			PlayerName = LocalizationManager._Instance.GetLocalizedText( "player_name.woman_" + woman ) + " " + LocalizationManager._Instance.GetLocalizedText( "player_name.and" ) + " " + LocalizationManager._Instance.GetLocalizedText( "player_name.man_" + man ) + " " + LocalizationManager._Instance.GetLocalizedText( "player_name.surname_" + surName );
            break;
            
        case ePlayerStringID.redneck:
			PlayerName = LocalizationManager._Instance.GetLocalizedText( "player_name.man_" + man ) + " " + LocalizationManager._Instance.GetLocalizedText( "player_name.surname_" + surName );
            break;
        
        case ePlayerStringID.one_legged:
			PlayerName = LocalizationManager._Instance.GetLocalizedText( "player_name.man_" + man ) + " " + LocalizationManager._Instance.GetLocalizedText( "player_name.surname_" + surName );
            break;

        default:																				break;
        }
    }

	private void		SetTraitsPanel()
	{
		// The base statistic strings must be built before the panel reads them.
		SetBaseStatisticsStrings();
		StatusPanel.SetTraitsPanel( PlayerStatusPanel.eStatusPanel.traits, this );
	}

	private void		SetStatisticsStringsHP( int idx )
	{
		StatisticsID[idx]		= GetIDString(Entity.ePrimaryStatistic.hp);
		StatisticsColor[idx]	= Constants.Color_PrimaryStatisticsModifiers;

		// The shown value is the modified HP rounded by the "0" format, and when it differs from
		// _MaxHP the difference is appended.
		float	hp				= GetModifiedPrimaryStatistic( Entity.ePrimaryStatistic.hp, _MaxHP );
		StatisticsValue[idx]	= hp.ToString("0");
		
		if( hp != _MaxHP )
		{
			float	modifiedHp				= hp - _MaxHP;
			// The difference is rounded half away from zero by adding 0.5 with its sign before
			// truncating: 12.6 gives (int)13.1 = 13, shown as "(+13)", and -2.6 gives (int)-3.1 =
			// -3, shown as "(-3)".
			StatisticsValue[idx]			+= " (" + ( modifiedHp > 0f ? "+" : "" ) + (int)( ( modifiedHp > 0f ? 0.5f : -0.5f ) + modifiedHp ) + ")";
		}
	}
	
	private float		GetModifiedUnarmedBaseDamage()
	{
		// Starts from the unarmed base damage after primary statistic modifiers and then
		// multiplies in one constant for each held trait; because every step is a product, the
		// order of the checks does not change the result.
		float		modifiedUnarmedBaseDamage		= GetModifiedPrimaryStatistic( Entity.ePrimaryStatistic.unarmed_damage, _UnarmedBaseDamage );

		if( GetTrait( Entity.eTrait.bruiser ) ) 				modifiedUnarmedBaseDamage *= Constants.eTrait_bruiser_damage_multiplier;
		if( GetTrait( Entity.eTrait.berserker ) ) 				modifiedUnarmedBaseDamage *= Constants.eTrait_berserker_damage_deal_multiplier;
		if( GetTrait( Entity.eTrait.lunatic ) ) 				modifiedUnarmedBaseDamage *= Constants.eTrait_lunatic_damage_deal_multiplier;
		if( GetTrait( Entity.eTrait.glass ) ) 					modifiedUnarmedBaseDamage *= Constants.eTrait_glass_damage_multiplier;
		if( GetTrait( Entity.eTrait.finesse ) ) 				modifiedUnarmedBaseDamage *= Constants.eTrait_finesse_damage_multiplier;
		if( GetTrait( Entity.eTrait.firearm ) ) 				modifiedUnarmedBaseDamage *= Constants.eTrait_firearm_unarmed_damage_multiplier;
		if( GetTrait( Entity.eTrait.pyromaniac ) ) 				modifiedUnarmedBaseDamage *= Constants.eTrait_pyromaniac_unarmed_and_melee_damage_multiplier;
		if( GetTrait( Entity.eTrait.iron_fist ) ) 				modifiedUnarmedBaseDamage *= Constants.eTrait_iron_fist_unarmed_damage_multiplier;
		if( GetTrait( Entity.eTrait.flower_lover ) ) 			modifiedUnarmedBaseDamage *= Constants.eTrait_flower_lover_unarmed_damage_multiplier;
		if( GetTrait( Entity.eTrait.shaman ) ) 					modifiedUnarmedBaseDamage *= Constants.eTrait_shaman_unarmed_damage_multiplier;

		return modifiedUnarmedBaseDamage;
	}
}
