/*
 * Defines the serializable value types that DamageableEntity uses to describe a hit, a throw and
 * an active damage-over-time effect. DamageProperty holds one damage component. DoDamageParameters
 * holds up to three components inline and an optional list for any further ones, along with hit
 * context. ThrowParameters holds throw settings, and DOTProperty holds the timing for one running
 * damage-over-time effect. Each Clear method resets a reused instance before it is filled again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class DamageableEntity
{
    [System.Serializable]
    public struct DamageProperty
    {
        public eDamageType DamageType;
        public float Damage;
        /// <summary>
        /// Range only limits the inspector slider; values assigned in code are not clamped to
        /// 0–100.
        /// </summary>
        [Range(0f, 100f)]
        public float CriticalAdditionPercent;
        public bool DOT;
        public float DOTFullSec;
        public float DOTPeriodSec;

        public void Clear()
        {
            this.DamageType = eDamageType.normal;
            this.Damage = 0.0f;
            this.CriticalAdditionPercent = 0.0f;
            this.DOT = false;
            this.DOTFullSec = 0.0f;
            this.DOTPeriodSec = 0.0f;
        }
    }

    [System.Serializable]
    public struct DoDamageParameters
    {
        public DamageProperty damage1;
        public DamageProperty damage2;
        public DamageProperty damage3;
        /// <summary>
        /// This list stays null until NeedMoreThan3Damages runs. The struct is copied by value but
        /// the list is a reference, so every copy of one parameters value shares the same list.
        /// </summary>
        public List<DamageProperty> damage4AndMore;
        public eDamageAnimType damageAnimType;
        public ItemEntity.eItemType itemType;
        public bool successfulBlock;
        public DamageableEntity entityWhoAttack;

        public void Clear()
        {
            this.damage1.Clear();
            this.damage2.Clear();
            this.damage3.Clear();
            // Clear drops the list instead of emptying it, so after Clear you must call
            // NeedMoreThan3Damages before adding a fourth or later damage.
            this.damage4AndMore = null;
            this.damageAnimType = eDamageAnimType.no_damageanim;
            this.itemType = ItemEntity.eItemType.invalid;
            this.successfulBlock = false;
            this.entityWhoAttack = null;
        }

        /// <summary>
        /// Creates the list on first use and reuses it afterwards. Either way the list is emptied,
        /// so any extra damages added before this call are discarded.
        /// </summary>
        public void NeedMoreThan3Damages()
        {
            if(this.damage4AndMore == null)
            {
                this.damage4AndMore = new List<DamageProperty>();
            }

            this.damage4AndMore.Clear();
        }
    }

    [System.Serializable]
    public struct ThrowParameters
    {
        public DamageableEntity entityWhoThrown;
        public bool doDamageWhenThrown;
        public bool throwingRight;
        public float directionXY;
        public float directionZ;
        public float force;
        public float forceInCurveY;
        public float rotation;
        public bool randomRotation;

        public void Clear()
        {
            entityWhoThrown = null;
            doDamageWhenThrown = false;
            throwingRight = false;
            directionXY = 0.0f;
            directionZ = 0.0f;
            force = 0.0f;
            // These two fields are reset to non-zero values, unlike the others. A cleared
            // ThrowParameters therefore differs from default(ThrowParameters), which has 0 for
            // both.
            forceInCurveY = 11f;
            rotation = -720.0f;
            randomRotation = false;
        }
    }

    [System.Serializable]
    public struct DOTProperty
    {
        public DamageProperty damageProperty;
        public bool successfulBlock;
        public DamageableEntity entityWhoAttack;
        public float startTimeFull;
        public float startTimePeriod;
        public SpriteRenderer IconRenderer;
    }
}
