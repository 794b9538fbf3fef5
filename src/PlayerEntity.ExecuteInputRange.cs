/*
 * Looks up a float for an execution category by exact-match checks on the category string and the
 * player's _PlayerStringID. Six blocks cover "e1", "e2" and "e3" for punk_girl and for
 * wheelchaired. At most one block can match a call, since each pairs one category with one player
 * id. Inside a matched block, a usable weapon in hand picks a value by its _ItemType, and an empty
 * or unusable hand returns that block's own fixed value. Any path that matches no block, or no
 * listed item type, ends at the final return of 0f.
 */
using UnityEngine;

public partial class PlayerEntity : CharacterEntity {
    
    /// <summary>
    /// Reads only the argument and instance state (_PlayerStringID, WeaponItemInHand,
    /// WeaponItemInHandUsable, WeaponItemInHandEntity) and changes nothing, so the same state
    /// always gives the same result. String == is ordinal and case-sensitive, so "E1" or " e1"
    /// match no block, and a null category fails every test and yields 0f.
    /// </summary>
    private float GetExecutePlayerInputRange(string executionCategory)

        {
            // Both tests must hold, so a punk_girl call with a category other than e1, e2 or e3
            // skips all three of her blocks.
            if (executionCategory == "e1" && _PlayerStringID == PlayerEntity.ePlayerStringID.punk_girl)
            {
                // Both flags must be true before the weapon's type is read; if either is false,
                // the else returns 1.3f for this block without touching WeaponItemInHandEntity.
                if (WeaponItemInHand && WeaponItemInHandUsable)


                {
                    // Each listed type returns at once. An unlisted type leaves the switch without
                    // returning, and control runs past the remaining blocks, whose category or
                    // player test cannot match. The method then returns 0f.
                    switch (WeaponItemInHandEntity._ItemType)
                    {
                        case ItemEntity.eItemType.throwable_light: return 1.5f;
                        case ItemEntity.eItemType.throwable_heavy: return 1.5f;
                        case ItemEntity.eItemType.melee_1handed: return 1.5f;
                        case ItemEntity.eItemType.melee_2handed: return 1.8f;
                        case ItemEntity.eItemType.molotov: return 1.5f;
                        case ItemEntity.eItemType.frag_grenade: return 1.5f;
                        // gas_grenade and acid_bottle return 1.8f, matching melee_2handed rather
                        // than the 1.5f of the other throwables.
                        case ItemEntity.eItemType.gas_grenade: return 1.8f;
                        case ItemEntity.eItemType.acid_bottle: return 1.8f;
                        case ItemEntity.eItemType.chainsaw: return 1.6f;
                        // The ranged types here, shotgun through rpg plus flamethrower, all return
                        // 3f, the largest value anywhere in this method.
                        case ItemEntity.eItemType.shotgun: return 3f;
                        case ItemEntity.eItemType.pistol: return 3f;
                        case ItemEntity.eItemType.flare_gun: return 3f;
                        case ItemEntity.eItemType.shock_gun: return 3f;
                        case ItemEntity.eItemType.assault_rifle: return 3f;
                        case ItemEntity.eItemType.crossbow: return 3f;
                        case ItemEntity.eItemType.rpg: return 3f;
                        // sword at 2.2f falls between melee_2handed at 1.8f and the ranged 3f.
                        case ItemEntity.eItemType.sword: return 2.2f;
                        case ItemEntity.eItemType.flamethrower: return 3f;
                    }
                }
                else
                return 1.3f;

            }

            //Execution E2
            if (executionCategory == "e2" && _PlayerStringID == PlayerEntity.ePlayerStringID.punk_girl)
            {
                // With no usable weapon this block returns 1.4f, just above the 1.3f of e1.
                if (WeaponItemInHand && WeaponItemInHandUsable)

                {
                    // Example: a punk_girl with a usable pistol and category "e2" reaches case
                    // pistol and gets 1.5f, while the same pistol gives 3f under "e1".
                    switch (WeaponItemInHandEntity._ItemType)
                    {
                        case ItemEntity.eItemType.throwable_light: return 1.9f;
                        case ItemEntity.eItemType.throwable_heavy: return 1.9f;
                        case ItemEntity.eItemType.melee_1handed: return 1.9f;
                        case ItemEntity.eItemType.melee_2handed: return 1.7f;
                        case ItemEntity.eItemType.molotov: return 1.9f;
                        case ItemEntity.eItemType.frag_grenade: return 1.9f;
                        case ItemEntity.eItemType.gas_grenade: return 1.8f;
                        case ItemEntity.eItemType.acid_bottle: return 1.8f;
                        case ItemEntity.eItemType.chainsaw: return 1.7f;
                        case ItemEntity.eItemType.shotgun: return 2.2f;
                        case ItemEntity.eItemType.pistol: return 1.5f;
                        case ItemEntity.eItemType.flare_gun: return 1.5f;
                        case ItemEntity.eItemType.shock_gun: return 1.5f;
                        case ItemEntity.eItemType.assault_rifle: return 2.2f;
                        case ItemEntity.eItemType.crossbow: return 2.2f;
                        case ItemEntity.eItemType.rpg: return 1.5f;
                        case ItemEntity.eItemType.sword: return 1.8f;
                        case ItemEntity.eItemType.flamethrower: return 2.2f;
                    }
                }
                else
                return 1.4f;
            }

            //Execution E3
            if (executionCategory == "e3" && _PlayerStringID == PlayerEntity.ePlayerStringID.punk_girl)
            {
                // The unarmed value here is 1.4f, the same as e2 for this player.
                if (WeaponItemInHand && WeaponItemInHandUsable)

                {
                    // Most types in this block share 1.8f. Chainsaw at 1.2f is the smallest armed
                    // value in the whole method.
                    switch (WeaponItemInHandEntity._ItemType)
                    {
                        case ItemEntity.eItemType.throwable_light: return 1.8f;
                        case ItemEntity.eItemType.throwable_heavy: return 1.8f;
                        case ItemEntity.eItemType.melee_1handed: return 1.8f;
                        case ItemEntity.eItemType.melee_2handed: return 1.8f;
                        case ItemEntity.eItemType.molotov: return 1.8f;
                        case ItemEntity.eItemType.frag_grenade: return 1.8f;
                        case ItemEntity.eItemType.gas_grenade: return 1.8f;
                        case ItemEntity.eItemType.acid_bottle: return 1.8f;
                        case ItemEntity.eItemType.chainsaw: return 1.2f;
                        case ItemEntity.eItemType.shotgun: return 1.8f;
                        case ItemEntity.eItemType.pistol: return 1.5f;
                        case ItemEntity.eItemType.flare_gun: return 1.5f;
                        case ItemEntity.eItemType.shock_gun: return 1.5f;
                        case ItemEntity.eItemType.assault_rifle: return 2f;
                        case ItemEntity.eItemType.crossbow: return 2f;
                        case ItemEntity.eItemType.rpg: return 1.5f;
                        case ItemEntity.eItemType.sword: return 1.5f;
                        case ItemEntity.eItemType.flamethrower: return 1.8f;
                    }
                }
                else
                return 1.4f;
            }

            //Execution E1 _wheelchaired
            if (executionCategory == "e1" && _PlayerStringID == PlayerEntity.ePlayerStringID.wheelchaired)
            {
                // The wheelchaired blocks use the same structure and type list as punk_girl's,
                // with their own numbers. Unarmed e1 returns 1.8f here, against 1.3f for
                // punk_girl.
                if (WeaponItemInHand && WeaponItemInHandUsable)


                {
                    // Compared with punk_girl's e1 rows, throwable_light, throwable_heavy,
                    // melee_1handed, molotov and frag_grenade rise from 1.5f to 1.6f, and chainsaw
                    // rises from 1.6f to 1.8f. The ranged types stay at 3f.
                    switch (WeaponItemInHandEntity._ItemType)
                    {
                        case ItemEntity.eItemType.throwable_light: return 1.6f;
                        case ItemEntity.eItemType.throwable_heavy: return 1.6f;
                        case ItemEntity.eItemType.melee_1handed: return 1.6f;
                        case ItemEntity.eItemType.melee_2handed: return 1.8f;
                        case ItemEntity.eItemType.molotov: return 1.6f;
                        case ItemEntity.eItemType.frag_grenade: return 1.6f;
                        case ItemEntity.eItemType.gas_grenade: return 1.8f;
                        case ItemEntity.eItemType.acid_bottle: return 1.8f;
                        case ItemEntity.eItemType.chainsaw: return 1.8f;
                        case ItemEntity.eItemType.shotgun: return 3f;
                        case ItemEntity.eItemType.pistol: return 3f;
                        case ItemEntity.eItemType.flare_gun: return 3f;
                        case ItemEntity.eItemType.shock_gun: return 3f;
                        case ItemEntity.eItemType.assault_rifle: return 3f;
                        case ItemEntity.eItemType.crossbow: return 3f;
                        case ItemEntity.eItemType.rpg: return 3f;
                        case ItemEntity.eItemType.sword: return 2.2f;
                        case ItemEntity.eItemType.flamethrower: return 3f;
                    }
                }
                else

                return 1.8f;
            }

            //Execution E2 _wheelchaired
            if (executionCategory == "e2" && _PlayerStringID == PlayerEntity.ePlayerStringID.wheelchaired)
            {
                // The unarmed value for this block is 1.5f, below the 1.8f of wheelchaired e1.
                if (WeaponItemInHand && WeaponItemInHandUsable)

                {
                    // Example: a wheelchaired player with a usable melee_2handed weapon and
                    // category "e2" gets 2.3f. This is the highest value of any e2 entry for
                    // either player.
                    switch (WeaponItemInHandEntity._ItemType)
                    {
                        case ItemEntity.eItemType.throwable_light: return 2f;
                        case ItemEntity.eItemType.throwable_heavy: return 2f;
                        case ItemEntity.eItemType.melee_1handed: return 2f;
                        case ItemEntity.eItemType.melee_2handed: return 2.3f;
                        case ItemEntity.eItemType.molotov: return 2f;
                        case ItemEntity.eItemType.frag_grenade: return 2f;
                        case ItemEntity.eItemType.gas_grenade: return 1.9f;
                        case ItemEntity.eItemType.acid_bottle: return 1.9f;
                        case ItemEntity.eItemType.chainsaw: return 1.9f;
                        case ItemEntity.eItemType.shotgun: return 2.2f;
                        case ItemEntity.eItemType.pistol: return 1.8f;
                        case ItemEntity.eItemType.flare_gun: return 1.8f;
                        case ItemEntity.eItemType.shock_gun: return 1.8f;
                        case ItemEntity.eItemType.assault_rifle: return 2.2f;
                        case ItemEntity.eItemType.crossbow: return 2.2f;
                        case ItemEntity.eItemType.rpg: return 1.8f;
                        case ItemEntity.eItemType.sword: return 1.9f;
                        case ItemEntity.eItemType.flamethrower: return 2.2f;
                    }
                }
                else

                return 1.5f;
            }

            //Execution E3 _wheelchaired
            if (executionCategory == "e3" && _PlayerStringID == PlayerEntity.ePlayerStringID.wheelchaired)
            {
                // The unarmed value is 1.5f, the same as wheelchaired e2.
                if (WeaponItemInHand && WeaponItemInHandUsable)

                {
                    // These rows differ from punk_girl's e3 rows only in chainsaw (1.4f against
                    // 1.2f) and in assault_rifle and crossbow (2.3f against 2f).
                    switch (WeaponItemInHandEntity._ItemType)
                    {
                        case ItemEntity.eItemType.throwable_light: return 1.8f;
                        case ItemEntity.eItemType.throwable_heavy: return 1.8f;
                        case ItemEntity.eItemType.melee_1handed: return 1.8f;
                        case ItemEntity.eItemType.melee_2handed: return 1.8f;
                        case ItemEntity.eItemType.molotov: return 1.8f;
                        case ItemEntity.eItemType.frag_grenade: return 1.8f;
                        case ItemEntity.eItemType.gas_grenade: return 1.8f;
                        case ItemEntity.eItemType.acid_bottle: return 1.8f;
                        case ItemEntity.eItemType.chainsaw: return 1.4f;
                        case ItemEntity.eItemType.shotgun: return 1.8f;
                        case ItemEntity.eItemType.pistol: return 1.5f;
                        case ItemEntity.eItemType.flare_gun: return 1.5f;
                        case ItemEntity.eItemType.shock_gun: return 1.5f;
                        case ItemEntity.eItemType.assault_rifle: return 2.3f;
                        case ItemEntity.eItemType.crossbow: return 2.3f;
                        case ItemEntity.eItemType.rpg: return 1.5f;
                        case ItemEntity.eItemType.sword: return 1.5f;
                        case ItemEntity.eItemType.flamethrower: return 1.8f;
                    }
                }
                else

                return 1.5f;
            }

            // Reached for any other player id, any other category string, or a usable weapon whose
            // type no case lists. 0f is the only result that is not a table entry, and the return
            // value carries no other sign that no entry was found.
            return 0f;
        }

}
