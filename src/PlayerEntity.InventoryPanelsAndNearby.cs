/*
 * Turns the player's pendant, blueprint and spell item lists into grouped UI rows with counts. It
 * lays the selected row and its neighbours out in fixed slot strips on the top panel and the
 * status panel, wrapping around the list when it is long enough. It finds the nearest active NPC,
 * or the nearest pickable item, inside a range on the horizontal plane. It also fills head
 * sprites, with a special two-rig path for the wheelchaired character, and runs the idle state's
 * per-frame priority of actions and input. Each Update_*UI builder produces the list and selected
 * UI index that the slot layout methods take as arguments, so it has to run first whenever the
 * underlying list or its selection changes.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

using Rewired;

public partial class PlayerEntity : CharacterEntity
{
    #region For ItemEntity
    /// <summary>
    /// Rebuilds _InventoryItemsPendantUI from scratch, one row per distinct item name in first-seen
    /// order, then maps the raw selection _InventoryItemsPendantIdx onto the matching row index.
    /// The whole pass is quadratic in the list length, because each item scans all rows built so
    /// far.
    /// </summary>
    private void Update_InventoryItemsPendantUI()
    {
        if (_InventoryItemsPendantUI == null)
        {
            _InventoryItemsPendantUI = new List<ItemUIProperty>();
        }

        // Clearing and resetting to -1 means an empty pendant list leaves no stale rows and a UI
        // index of -1. The lookup loop below then never runs, so _InventoryItemsPendantIdx is not
        // read in that case.
        _InventoryItemsPendantUI.Clear();
        _InventoryItemsPendantUIIdx = -1;

        for (int i = 0; i < _InventoryItemsPendant.Count; i++)
        {
            bool IsExistingItem = false;
            // The row is changed through the loop variable, so the Amount update lands on the row
            // stored in the list. For example, raw items [Apple, Key, Apple] give rows Apple with
            // Amount 2 and Key with Amount 1.
            foreach (ItemUIProperty d in _InventoryItemsPendantUI)
            {
                if (d.Name == _InventoryItemsPendant[i].GetItemName())
                {
                    d.Amount++;
                    IsExistingItem = true;
                    break;
                }
            }

            if (!IsExistingItem)
            {
                // Display fields are taken from the first item seen with this name; later
                // duplicates only raise Amount.
                ItemUIProperty d = new ItemUIProperty
                {
                    Name = _InventoryItemsPendant[i].GetItemName(),
                    NameColor = _InventoryItemsPendant[i].GetItemNameColor(),
                    LocalizedName = _InventoryItemsPendant[i].GetLocalizedItemName(_PlayerId),
                    LocalizedDescription = _InventoryItemsPendant[i].GetLocalizedItemDescription(_PlayerId),
                    Amount = 1,
                    Icon = _InventoryItemsPendant[i].InventoryIcon
                };
                _InventoryItemsPendantUI.Add(d);
            }
        }

        // When the raw list is non-empty, _InventoryItemsPendantIdx must be a valid index into it.
        // The matching row is found by name, so selecting the second Apple in [Apple, Key, Apple]
        // gives UI index 0.
        for (int i = 0; i < _InventoryItemsPendantUI.Count; i++)
        {
            if (_InventoryItemsPendantUI[i].Name == _InventoryItemsPendant[_InventoryItemsPendantIdx].GetItemName())
            {
                _InventoryItemsPendantUIIdx = i;
                break;
            }
        }
    }

    /// <summary>
    /// Same grouping and selection mapping as the pendant builder, applied to the blueprint list
    /// and its own index fields.
    /// </summary>
    private void Update_InventoryItemsBlueprintUI()
    {
        if (_InventoryItemsBlueprintUI == null)
        {
            _InventoryItemsBlueprintUI = new List<ItemUIProperty>();
        }

        _InventoryItemsBlueprintUI.Clear();
        _InventoryItemsBlueprintUIIdx = -1;

        for (int i = 0; i < _InventoryItemsBlueprint.Count; i++)
        {
            bool IsExistingItem = false;
            foreach (ItemUIProperty d in _InventoryItemsBlueprintUI)
            {
                if (d.Name == _InventoryItemsBlueprint[i].GetItemName())
                {
                    d.Amount++;
                    IsExistingItem = true;
                    break;
                }
            }

            if (!IsExistingItem)
            {
                ItemUIProperty d = new ItemUIProperty
                {
                    Name = _InventoryItemsBlueprint[i].GetItemName(),
                    NameColor = _InventoryItemsBlueprint[i].GetItemNameColor(),
                    LocalizedName = _InventoryItemsBlueprint[i].GetLocalizedItemName(_PlayerId),
                    LocalizedDescription = _InventoryItemsBlueprint[i].GetLocalizedItemDescription(_PlayerId),
                    Amount = 1,
                    Icon = _InventoryItemsBlueprint[i].InventoryIcon
                };
                _InventoryItemsBlueprintUI.Add(d);
            }
        }

        for (int i = 0; i < _InventoryItemsBlueprintUI.Count; i++)
        {
            // When the blueprint list has items, _InventoryItemsBlueprintIdx must index into it;
            // on an empty list this line is never reached and the UI index stays -1.
            if (_InventoryItemsBlueprintUI[i].Name == _InventoryItemsBlueprint[_InventoryItemsBlueprintIdx].GetItemName())
            {
                _InventoryItemsBlueprintUIIdx = i;
                break;
            }
        }
    }

    /// <summary>
    /// Puts a spell into selection slot idx and refreshes that slot's icon on three panels. It
    /// refreshes the cooldown bar only on the top and spell panels.
    /// </summary>
    private void AddSpellToSpellsSelection(int idx, ItemEntity spellItem)
    {
        SpellsSelection[idx] = spellItem;

        PlayerTopPanel.SetSelectedSpellIcon(idx, SpellsSelection[idx].SpellParameters.SpellProperty.Icon);
        PlayerSpellPanel.SetSelectedSpellIcon(idx, SpellsSelection[idx].SpellParameters.SpellProperty.Icon);
        StatusPanel.SetSelectedSpellIcon(idx, SpellsSelection[idx].SpellParameters.SpellProperty.Icon);

        // The bar shows how far the cooldown has recovered. With CoolDownTimer 2 and
        // CoolDownTimeDefault 8 this gives 100 - 25 = 75, and a timer of 0 gives 100.
        float CoolTimePercent = 100f - 100f * SpellsSelection[idx].SpellParameters.CoolDownTimer / SpellsSelection[idx].SpellParameters.SpellProperty.CoolDownTimeDefault;

        // StatusPanel receives only the icon; no bar percent is pushed to it here.
        PlayerTopPanel.SetSpellBarPercent(idx, CoolTimePercent, false, false);
        PlayerSpellPanel.SetSpellBarPercent(idx, CoolTimePercent, false, false);
    }

    /// <summary>
    /// Same grouping as the pendant builder. In addition, each spell row records the first item
    /// instance carrying that name.
    /// </summary>
    private void Update_InventoryItemsSpellUI()
    {
        if (_InventoryItemsSpellUI == null)
        {
            _InventoryItemsSpellUI = new List<ItemUIProperty>();
        }

        _InventoryItemsSpellUI.Clear();
        _InventoryItemsSpellUIIdx = -1;

        for (int i = 0; i < _InventoryItemsSpell.Count; i++)
        {
            bool IsExistingItem = false;
            foreach (ItemUIProperty d in _InventoryItemsSpellUI)
            {
                if (d.Name == _InventoryItemsSpell[i].GetItemName())
                {
                    d.Amount++;
                    IsExistingItem = true;
                    break;
                }
            }

            if (!IsExistingItem)
            {
                // UniqueItem keeps a reference to an actual spell item, so a row can lead back to
                // an entity and not only to its display data.
                ItemUIProperty d = new ItemUIProperty
                {
                    Name = _InventoryItemsSpell[i].GetItemName(),
                    NameColor = _InventoryItemsSpell[i].GetItemNameColor(),
                    LocalizedName = _InventoryItemsSpell[i].GetLocalizedItemName(_PlayerId),
                    LocalizedDescription = _InventoryItemsSpell[i].GetLocalizedItemDescription(_PlayerId),
                    Amount = 1,
                    Icon = _InventoryItemsSpell[i].InventoryIcon,
                    UniqueItem = _InventoryItemsSpell[i]
                };
                _InventoryItemsSpellUI.Add(d);
            }
        }

        for (int i = 0; i < _InventoryItemsSpellUI.Count; i++)
        {
            if (_InventoryItemsSpellUI[i].Name == _InventoryItemsSpell[_InventoryItemsSpellIdx].GetItemName())
            {
                _InventoryItemsSpellUIIdx = i;
                break;
            }
        }
    }
    #endregion

    #region The inventory items on the left of the status panel (not on the right) (the usable items : the upper and middle ones)
    /// <summary>
    /// Fills the top panel's five slots with the selected row in slot 2 and its neighbours on each
    /// side; null clears a slot. When itemsUI is non-empty, itemsUIIdx must lie in [0, Count).
    /// </summary>
    private void Update_InventoryItemsUsableUIOnTopPanel(List<ItemUIProperty> itemsUI, int itemsUIIdx)
    {
        switch (itemsUI.Count)
        {
            case 0:
                PlayerTopPanel.SetInventoryItems(0, null);
                PlayerTopPanel.SetInventoryItems(1, null);
                PlayerTopPanel.SetInventoryItems(2, null);
                PlayerTopPanel.SetInventoryItems(3, null);
                PlayerTopPanel.SetInventoryItems(4, null);
                break;

            case 1:
                PlayerTopPanel.SetInventoryItems(0, null);
                PlayerTopPanel.SetInventoryItems(1, null);
                PlayerTopPanel.SetInventoryItems(2, itemsUI[itemsUIIdx]);
                PlayerTopPanel.SetInventoryItems(3, null);
                PlayerTopPanel.SetInventoryItems(4, null);
                break;

            // With two rows there is no wrap-around, so nothing shows twice. Index 0 puts the
            // other row on the right in slot 3, and index 1 puts it on the left in slot 1.
            case 2:
                PlayerTopPanel.SetInventoryItems(0, null);
                PlayerTopPanel.SetInventoryItems(1, (itemsUIIdx == 0) ? null : itemsUI[itemsUIIdx - 1]);
                PlayerTopPanel.SetInventoryItems(2, itemsUI[itemsUIIdx]);
                PlayerTopPanel.SetInventoryItems(3, (itemsUIIdx == 0) ? itemsUI[itemsUIIdx + 1] : null);
                PlayerTopPanel.SetInventoryItems(4, null);
                break;

            // From three rows up, neighbours wrap around the list. One add or subtract of Count is
            // enough because the offset is at most 2 and Count is at least 3. For Count 3 and
            // index 0, the slots show rows 1, 2, 0, 1, 2, so rows can repeat.
            default:
                int Idx;

                Idx = itemsUIIdx - 2;
                if (Idx < 0)
                {
                    Idx += itemsUI.Count;
                }
                PlayerTopPanel.SetInventoryItems(0, itemsUI[Idx]);

                Idx = itemsUIIdx - 1;
                if (Idx < 0)
                {
                    Idx += itemsUI.Count;
                }
                PlayerTopPanel.SetInventoryItems(1, itemsUI[Idx]);

                PlayerTopPanel.SetInventoryItems(2, itemsUI[itemsUIIdx]);

                Idx = itemsUIIdx + 1;
                if (Idx >= itemsUI.Count)
                {
                    Idx -= itemsUI.Count;
                }
                PlayerTopPanel.SetInventoryItems(3, itemsUI[Idx]);

                Idx = itemsUIIdx + 2;
                if (Idx >= itemsUI.Count)
                {
                    Idx -= itemsUI.Count;
                }
                PlayerTopPanel.SetInventoryItems(4, itemsUI[Idx]);
                break;
        }

    }
    #endregion

    #region The inventory items on the left of the status panel (not on the right) (the unusable items : the lower one)
    /// <summary>
    /// Fills the seven slots of the chosen status panel page with the selected row in slot 3 and up
    /// to three neighbours per side. Small lists use hand-written layouts, and only longer lists
    /// wrap by formula.
    /// </summary>
    private void Update_InventoryItemsUIOnStatusPanel(PlayerStatusPanel.eStatusPanel statusPanel, List<ItemUIProperty> itemsUI, int itemsUIIdx)
    {
        switch (itemsUI.Count)
        {
            case 0:
                StatusPanel.SetInventoryItems(statusPanel, 0, null);
                StatusPanel.SetInventoryItems(statusPanel, 1, null);
                StatusPanel.SetInventoryItems(statusPanel, 2, null);
                StatusPanel.SetInventoryItems(statusPanel, 3, null);
                StatusPanel.SetInventoryItems(statusPanel, 4, null);
                StatusPanel.SetInventoryItems(statusPanel, 5, null);
                StatusPanel.SetInventoryItems(statusPanel, 6, null);
                break;

            case 1:
                StatusPanel.SetInventoryItems(statusPanel, 0, null);
                StatusPanel.SetInventoryItems(statusPanel, 1, null);
                StatusPanel.SetInventoryItems(statusPanel, 2, null);
                StatusPanel.SetInventoryItems(statusPanel, 3, itemsUI[itemsUIIdx]);
                StatusPanel.SetInventoryItems(statusPanel, 4, null);
                StatusPanel.SetInventoryItems(statusPanel, 5, null);
                StatusPanel.SetInventoryItems(statusPanel, 6, null);
                break;

            case 2:
                StatusPanel.SetInventoryItems(statusPanel, 0, null);
                StatusPanel.SetInventoryItems(statusPanel, 1, null);
                StatusPanel.SetInventoryItems(statusPanel, 2, (itemsUIIdx == 0) ? null : itemsUI[itemsUIIdx - 1]);
                StatusPanel.SetInventoryItems(statusPanel, 3, itemsUI[itemsUIIdx]);
                StatusPanel.SetInventoryItems(statusPanel, 4, (itemsUIIdx == 0) ? itemsUI[itemsUIIdx + 1] : null);
                StatusPanel.SetInventoryItems(statusPanel, 5, null);
                StatusPanel.SetInventoryItems(statusPanel, 6, null);
                break;

            // Three rows are laid out in a contiguous run shifted so the selected row sits in slot
            // 3, without wrapping. An index outside 0..2 matches no case and leaves the slots
            // unchanged.
            case 3:
                switch (itemsUIIdx)
                {
                    case 0:
                        StatusPanel.SetInventoryItems(statusPanel, 0, null);
                        StatusPanel.SetInventoryItems(statusPanel, 1, null);
                        StatusPanel.SetInventoryItems(statusPanel, 2, null);
                        StatusPanel.SetInventoryItems(statusPanel, 3, itemsUI[0]);
                        StatusPanel.SetInventoryItems(statusPanel, 4, itemsUI[1]);
                        StatusPanel.SetInventoryItems(statusPanel, 5, itemsUI[2]);
                        StatusPanel.SetInventoryItems(statusPanel, 6, null);
                        break;
                    case 1:
                        StatusPanel.SetInventoryItems(statusPanel, 0, null);
                        StatusPanel.SetInventoryItems(statusPanel, 1, null);
                        StatusPanel.SetInventoryItems(statusPanel, 2, itemsUI[0]);
                        StatusPanel.SetInventoryItems(statusPanel, 3, itemsUI[1]);
                        StatusPanel.SetInventoryItems(statusPanel, 4, itemsUI[2]);
                        StatusPanel.SetInventoryItems(statusPanel, 5, null);
                        StatusPanel.SetInventoryItems(statusPanel, 6, null);
                        break;
                    case 2:
                        StatusPanel.SetInventoryItems(statusPanel, 0, null);
                        StatusPanel.SetInventoryItems(statusPanel, 1, itemsUI[0]);
                        StatusPanel.SetInventoryItems(statusPanel, 2, itemsUI[1]);
                        StatusPanel.SetInventoryItems(statusPanel, 3, itemsUI[2]);
                        StatusPanel.SetInventoryItems(statusPanel, 4, null);
                        StatusPanel.SetInventoryItems(statusPanel, 5, null);
                        StatusPanel.SetInventoryItems(statusPanel, 6, null);
                        break;
                }
                break;

            // Four rows wrap around, with one empty slot marking where the last row meets the
            // first. For index 0 the slots are rows 2, 3, empty, 0, 1, 2, 3.
            case 4:
                switch (itemsUIIdx)
                {
                    case 0:
                        StatusPanel.SetInventoryItems(statusPanel, 0, itemsUI[2]);
                        StatusPanel.SetInventoryItems(statusPanel, 1, itemsUI[3]);
                        StatusPanel.SetInventoryItems(statusPanel, 2, null);
                        StatusPanel.SetInventoryItems(statusPanel, 3, itemsUI[0]);
                        StatusPanel.SetInventoryItems(statusPanel, 4, itemsUI[1]);
                        StatusPanel.SetInventoryItems(statusPanel, 5, itemsUI[2]);
                        StatusPanel.SetInventoryItems(statusPanel, 6, itemsUI[3]);
                        break;
                    case 1:
                        StatusPanel.SetInventoryItems(statusPanel, 0, itemsUI[3]);
                        StatusPanel.SetInventoryItems(statusPanel, 1, null);
                        StatusPanel.SetInventoryItems(statusPanel, 2, itemsUI[0]);
                        StatusPanel.SetInventoryItems(statusPanel, 3, itemsUI[1]);
                        StatusPanel.SetInventoryItems(statusPanel, 4, itemsUI[2]);
                        StatusPanel.SetInventoryItems(statusPanel, 5, itemsUI[3]);
                        StatusPanel.SetInventoryItems(statusPanel, 6, null);
                        break;
                    case 2:
                        StatusPanel.SetInventoryItems(statusPanel, 0, null);
                        StatusPanel.SetInventoryItems(statusPanel, 1, itemsUI[0]);
                        StatusPanel.SetInventoryItems(statusPanel, 2, itemsUI[1]);
                        StatusPanel.SetInventoryItems(statusPanel, 3, itemsUI[2]);
                        StatusPanel.SetInventoryItems(statusPanel, 4, itemsUI[3]);
                        StatusPanel.SetInventoryItems(statusPanel, 5, null);
                        StatusPanel.SetInventoryItems(statusPanel, 6, itemsUI[0]);
                        break;
                    case 3:
                        StatusPanel.SetInventoryItems(statusPanel, 0, itemsUI[0]);
                        StatusPanel.SetInventoryItems(statusPanel, 1, itemsUI[1]);
                        StatusPanel.SetInventoryItems(statusPanel, 2, itemsUI[2]);
                        StatusPanel.SetInventoryItems(statusPanel, 3, itemsUI[3]);
                        StatusPanel.SetInventoryItems(statusPanel, 4, null);
                        StatusPanel.SetInventoryItems(statusPanel, 5, itemsUI[0]);
                        StatusPanel.SetInventoryItems(statusPanel, 6, itemsUI[1]);
                        break;
                }
                break;

            // From five rows up, offsets of up to 3 need only one wrap correction. For Count 5 and
            // index 0, the slots show rows 2, 3, 4, 0, 1, 2, 3.
            default:
                int Idx;

                Idx = itemsUIIdx - 3;
                if (Idx < 0)
                {
                    Idx += itemsUI.Count;
                }
                StatusPanel.SetInventoryItems(statusPanel, 0, itemsUI[Idx]);

                Idx = itemsUIIdx - 2;
                if (Idx < 0)
                {
                    Idx += itemsUI.Count;
                }
                StatusPanel.SetInventoryItems(statusPanel, 1, itemsUI[Idx]);

                Idx = itemsUIIdx - 1;
                if (Idx < 0)
                {
                    Idx += itemsUI.Count;
                }
                StatusPanel.SetInventoryItems(statusPanel, 2, itemsUI[Idx]);

                StatusPanel.SetInventoryItems(statusPanel, 3, itemsUI[itemsUIIdx]);

                Idx = itemsUIIdx + 1;
                if (Idx >= itemsUI.Count)
                {
                    Idx -= itemsUI.Count;
                }
                StatusPanel.SetInventoryItems(statusPanel, 4, itemsUI[Idx]);

                Idx = itemsUIIdx + 2;
                if (Idx >= itemsUI.Count)
                {
                    Idx -= itemsUI.Count;
                }
                StatusPanel.SetInventoryItems(statusPanel, 5, itemsUI[Idx]);

                Idx = itemsUIIdx + 3;
                if (Idx >= itemsUI.Count)
                {
                    Idx -= itemsUI.Count;
                }
                StatusPanel.SetInventoryItems(statusPanel, 6, itemsUI[Idx]);
                break;
        }
    }
    #endregion

    #region For Range Key
    /// <summary>
    /// Returns the closest active NPC on the map whose height is within 1.5 of the player's and
    /// whose horizontal distance is within range. Otherwise it returns null.
    /// </summary>
    protected NPCEntity FindNPCNearby(float range)
    {
        if (this.MapData._NPCs.Count == 0)
        {
            return null;
        }

        NPCEntity Entity = null;
        float DistSqr = Mathf.Infinity;

        foreach (NPCEntity npcEntity in this.MapData._NPCs)
        {
            // NPCs that are inactive in the hierarchy are still in the map list but are never
            // chosen.
            if (!npcEntity.gameObject.activeInHierarchy)
            {
                continue;
            }

            // Check height difference
            if (Mathf.Abs(npcEntity.transform.position.y - transform.position.y) > 1.5f)
            {
                continue;
            }

            // Distance is measured on X and Z only, since height was already filtered. DiffVector2
            // is a shared scratch field also used by the item search.
            DiffVector2.x = npcEntity.transform.position.x - transform.position.x;
            DiffVector2.y = npcEntity.transform.position.z - transform.position.z;

            float ThisDistSqr = DiffVector2.sqrMagnitude;
            if (ThisDistSqr < DistSqr)
            {
                Entity = npcEntity;
                DistSqr = ThisDistSqr;
            }
        }

        // Only the single nearest candidate is tested against the range, using squared values to
        // avoid a square root. With range 2, a nearest NPC at offset (1, 1) has DistSqr 2, which
        // is at most 4, so it is returned. When no NPC passed the filters, DistSqr stays infinite
        // and the result is null.
        if (DistSqr > range * range)
        {
            Entity = null;
        }

        return Entity;
    }

    /// <summary>
    /// Finds the nearest item the player could interact with within range. A pickable item is
    /// preferred; failing that, the method returns the nearest item that passed the filters but is
    /// not pickable.
    /// </summary>
    protected ItemEntity FindInventoryItemNearby(float range)
    {
        if (this.MapData.GetItems().Count == 0)
        {
            return null;
        }

        ItemEntity InventoryItemEntity = null;
        float InventoryItemDistSqr = Mathf.Infinity;

        ItemEntity WeaponItemEntity = null;
        float WeaponItemDistSqr = Mathf.Infinity;

        foreach (ItemEntity item in this.MapData.GetItems())
        {
            // Candidates are inventory items, plus weapon items only when they have a positive
            // price. Anything else is skipped before the in-use and height checks.
            if (!item.IsInventoryItem())
            {
                if (!item.IsWeaponItem() || item.GetPrice() <= 0)
                {
                    continue;
                }
            }

            if (item.IsItemInUse())
            {
                continue;
            }

            // Check height difference
            if (Mathf.Abs(item.transform.position.y - transform.position.y) > 0.5f)
            {
                continue;
            }

            DiffVector2.x = item.transform.position.x - transform.position.x;
            DiffVector2.y = item.transform.position.z - transform.position.z;

            float ThisDistSqr = DiffVector2.sqrMagnitude;
            // Candidates go into two separate nearest-tracking bins. The second bin holds every
            // candidate that fails the pickable test, such as one the player cannot afford, and
            // not only weapons.
            if (IsInventoryItemNearbyPickable(item))
            {
                if (ThisDistSqr < InventoryItemDistSqr)
                {
                    InventoryItemEntity = item;
                    InventoryItemDistSqr = ThisDistSqr;
                }
            }
            else
            {
                if (ThisDistSqr < WeaponItemDistSqr)
                {
                    WeaponItemEntity = item;
                    WeaponItemDistSqr = ThisDistSqr;
                }
            }
        }

        if (InventoryItemDistSqr > range * range)
        {
            InventoryItemEntity = null;
        }

        if (WeaponItemDistSqr > range * range)
        {
            WeaponItemEntity = null;
        }

        // Each bin is range-checked on its own. A pickable item in range wins even when an
        // unpickable one is closer.
        return (InventoryItemEntity != null) ? InventoryItemEntity : WeaponItemEntity;
    }

    /// <summary>
    /// Decides whether the player may take this item, using the discounted price against badge
    /// money, character-only default items, blueprints and spells already owned by name, and diet
    /// traits. The checks form an else-if chain, so only the first branch whose condition matches
    /// is evaluated.
    /// </summary>
    private bool IsInventoryItemNearbyPickable(ItemEntity item)
    {
        int ItemPrice = item.GetPrice();

        // The ability lowers the price to 80 percent, rounded to the nearest integer. For example,
        // 25 becomes 20 and 13 becomes 10.
        if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_vip_card))
        {
            ItemPrice = Mathf.RoundToInt(ItemPrice * 0.8f);
        }

        // Items with a price of zero or below skip the money check entirely.
        if (ItemPrice > 0 && _BadgeMoney < ItemPrice)
        {
            return false;
        }

        // Each default player item is reserved for one character; any other character cannot take
        // it.
        if (item._ItemType == ItemEntity.eItemType.default_player_item_guitar && _PlayerStringID != PlayerEntity.ePlayerStringID.punk_girl)
        {
            return false;
        }
        else if (item._ItemType == ItemEntity.eItemType.default_player_item_wheelchair && _PlayerStringID != PlayerEntity.ePlayerStringID.wheelchaired)
        {
            return false;
        }
        else if (item._ItemType == ItemEntity.eItemType.default_player_item_belt && _PlayerStringID != PlayerEntity.ePlayerStringID.redneck)
        {
            return false;
        }
        else if (item._ItemType == ItemEntity.eItemType.default_player_item_crutch && _PlayerStringID != PlayerEntity.ePlayerStringID.one_legged)
        {
            return false;
        }
        else if (item._ItemType == ItemEntity.eItemType.blueprint_item && _InventoryItemsBlueprint != null)
        {
            // A blueprint is refused if one with the same name is already held, so duplicate
            // blueprints are never picked up.
            for (int i = 0; i < _InventoryItemsBlueprint.Count; i++)
            {
                if (_InventoryItemsBlueprint[i].GetItemName() == item.GetItemName())
                {
                    return false;
                }
            }
        }
        else if (item._ItemType == ItemEntity.eItemType.spell_item && _InventoryItemsSpell != null)
        {
            // The same rule applies to spells: one copy per spell name.
            for (int i = 0; i < _InventoryItemsSpell.Count; i++)
            {
                if (_InventoryItemsSpell[i].GetItemName() == item.GetItemName())
                {
                    return false;
                }
            }
        }
        else if (GetTrait(eTrait.vegetarian) && item._ItemType == ItemEntity.eItemType.food && item.FoodType == ItemEntity.eFoodType.duck_leg)
        {
            return false;
        }
        else if (GetTrait(eTrait.low_carbohydrate_diet))
        {
            // Once the low-carb trait is set, this branch catches every item that reached it, but
            // it refuses only pears and donuts.
            if (item._ItemType == ItemEntity.eItemType.food && item.FoodType == ItemEntity.eFoodType.pear)
            {
                return false;
            }
            else if (item._ItemType == ItemEntity.eItemType.food && item.FoodType == ItemEntity.eFoodType.donut)
            {
                return false;
            }
        }

        return true;
    }
    #endregion
    
    /// <summary>
    /// Chooses the head sprite set on first use, then applies it. Every character except the
    /// wheelchaired one uses the base implementation; the wheelchaired one gets its own path over
    /// two head rigs.
    /// </summary>
    public override void InitHeadSprites()
    {
        if (_HeadSprites.Length == 0)
        {
            return;
        }

        if (HeadSpritesIdx < 0)
        {
            // A negative HeadSpritesIdx means no head has been chosen yet. The pick is limited to
            // the first 12 sets, or fewer if fewer exist, and Range's upper bound is exclusive.
            HeadSpritesIdx = UnityEngine.Random.Range(0, Mathf.Min(12, _HeadSprites.Length));
            if (RandomHeadIdx > -1)
            {
                // A RandomHeadIdx of 0 or more replaces the random pick with a fixed one. For
                // example, RandomHeadIdx 14 with 20 sets gives 14 % 12 = 2.
                HeadSpritesIdx = RandomHeadIdx % Mathf.Min(12, _HeadSprites.Length);
            }
            // This stores the chosen index so ChangeHeadToOriginal can return to it later.
            HeadOriginalSpritesIdx = HeadSpritesIdx;
        }

        if (_PlayerStringID != PlayerEntity.ePlayerStringID.wheelchaired)
        {
            base.InitHeadSprites();
            return;
        }

        // Headtop, headdress and hair renderers are blanked first, so pieces of a previous head
        // that the new set lacks do not stay visible. The search includes inactive children.
        Transform[] AllHeadChildren = GetNodeTransform("_n_head").GetComponentsInChildren<Transform>(true);
        foreach (Transform t in AllHeadChildren)
        {
            if (t.gameObject.name.Contains("nurse_headtop_"))
            {
                t.GetComponent<SpriteRenderer>().sprite = null;
            }
            else if (t.gameObject.name.Contains("nurse_headdress_"))
            {
                t.GetComponent<SpriteRenderer>().sprite = null;
            }
            else if (t.gameObject.name.Contains("nurse_hair_"))
            {
                t.GetComponent<SpriteRenderer>().sprite = null;
            }
        }

        // Sprites are matched to renderers by exact game object name; a sprite with no matching
        // child is ignored.
        foreach (Sprite s in _HeadSprites[HeadSpritesIdx].Sprites)
        {
            foreach (Transform t in AllHeadChildren)
            {
                if (t.gameObject.name == s.name)
                {
                    t.GetComponent<SpriteRenderer>().sprite = s;
                }
            }
        }

        // The same sprite set is applied to the second head rig under "_g_head", after its own
        // parts are blanked.
        Transform[] AllGrandPaHeadChildren = GetNodeTransform("_g_head").GetComponentsInChildren<Transform>(true);
        foreach (Transform t in AllGrandPaHeadChildren)
        {
            if (t.gameObject.name.Contains("grandpa_headtop_"))
            {
                t.GetComponent<SpriteRenderer>().sprite = null;
            }
            else if (t.gameObject.name.Contains("grandpa_headdress_"))
            {
                t.GetComponent<SpriteRenderer>().sprite = null;
            }
            else if (t.gameObject.name.Contains("grandpa_hair_"))
            {
                t.GetComponent<SpriteRenderer>().sprite = null;
            }
        }

        foreach (Sprite s in _HeadSprites[HeadSpritesIdx].Sprites)
        {
            foreach (Transform t in AllGrandPaHeadChildren)
            {
                if (t.gameObject.name == s.name)
                {
                    t.GetComponent<SpriteRenderer>().sprite = s;
                }
            }
        }
    }

    /// <summary>
    /// Sets the head index and re-applies it. A negative idx makes InitHeadSprites pick a new head
    /// and overwrite the stored original index.
    /// </summary>
    public void ChangeHeadByIdx(int idx)
    {
        HeadSpritesIdx = idx;
        InitHeadSprites();

        // The default cloth's sprites are re-applied after the head change on this game object.
        _InventoryItemDefaultCloth.ChangeSprites(gameObject.name, gameObject);
    }

    /// <summary>
    /// Restores the head chosen on first initialisation, then re-applies the default cloth as
    /// ChangeHeadByIdx does.
    /// </summary>
    public void ChangeHeadToOriginal()
    {
        HeadSpritesIdx = HeadOriginalSpritesIdx;
        InitHeadSprites();

        _InventoryItemDefaultCloth.ChangeSprites(gameObject.name, gameObject);
    }    

    /// <summary>
    /// Buffered input is discarded on entering idle, so presses from the previous state are not
    /// replayed.
    /// </summary>
    protected override void Enter_idle_OnAnimStateEnter()
    {
        _PlayerInputCache.Clear();
    }

    /// <summary>
    /// Runs each idle frame. Automatic actions come first, in this order: CPR, jump down, dance,
    /// cough. Then player input is checked in this order: spell, use item, jump, light attack,
    /// heavy attack, move. Door exit areas are refreshed last.
    /// </summary>
    protected override void Update_idle()
    {
        // While the boss UI is in progress, idle does nothing, including the door area refresh.
        if (this.MapData.BossUIInProgress)
        {
            return;
        }

        // Do CPR
        if (CPRNeededEntityNearby && CheckCPRPlayerInput(CPRButtonIdx))
        {
            // CPR needs both a nearby entity that needs it and the matching input; it comes before
            // every other idle action.
            SetAnimState(eAnimState.do_cpr);
            return;
        }
        else if (Update_NeedAnimJumpDown())
        {
            SetAnimState(eAnimState.jump_down);
            return;
        }
        else if (Update_NeedDance())
        {
            SetAnimState(eAnimState.dance);
            return;
        }
        else if (Update_NeedCough())
        {
            SetAnimState(eAnimState.cough);
            return;
        }

        if (_PlayerInput != null)
        {
            // Input checks form one else-if chain, so each frame at most one input branch runs. A
            // handled action returns before the door update.
            if (CheckPlayerInputSpellButton())
            {
                return;
            }
            else if (_PlayerInput.UseItemButtonPressed && StatusPanelVisible == false && UseInventoryItemUsable())
            {
                // Using an item is only tried while the status panel is hidden.
                return;
            }
            else if (CheckPlayerInputJump())
            {
                return;
            }
            else if (_PlayerInput.LightAttackButtonPressed)
            {
                // If an attack button is pressed together with a skill button while the spells
                // panel is open, no attack happens, because the press belongs to the panel.
                if (StatusPanelVisible && StatusPanel.GetActivePanel() == PlayerStatusPanel.eStatusPanel.spells &&
                    (_PlayerInput.SkillButton1Pressed || _PlayerInput.SkillButton2Pressed || _PlayerInput.SkillButton3Pressed || _PlayerInput.SkillButton4Pressed))
                {
                }
                else if ((InventoryItemEntityNearby != null && InventoryItemEntityNearby.GetPrice() > 0 && _PlayerInput.BuyItemButtonPressed) ||
                        (InventoryItemEntityNearby != null && InventoryItemEntityNearby.GetPrice() == 0 && _PlayerInput.PickUpItemButtonPressed) ||
                        (NPCEntityNearby && _PlayerInput.NPCTalkButtonPressed)
                )
                {
                    // nop here
                }
                else if (Update_ItemInHand_LightAttackButtonPressed())
                {
                    return;
                }
                else
                {
                    // Held-item handlers get the first chance to consume the attack press. Only
                    // when they decline does the plain light attack start.
                    SetAnimState(eAnimState.attack_light);
                    return;
                }
            }
            else if (_PlayerInput.HeavyAttackButtonPressed)
            {
                // Same rule as the light attack. If the press belongs to the spells panel or to
                // buy, pick up or talk, no attack starts and control falls through to the door
                // update without trying movement.
                if (StatusPanelVisible && StatusPanel.GetActivePanel() == PlayerStatusPanel.eStatusPanel.spells &&
                    (_PlayerInput.SkillButton1Pressed || _PlayerInput.SkillButton2Pressed || _PlayerInput.SkillButton3Pressed || _PlayerInput.SkillButton4Pressed))
                {
                }
                else if ((InventoryItemEntityNearby != null && InventoryItemEntityNearby.GetPrice() > 0 && _PlayerInput.BuyItemButtonPressed) ||
                        (InventoryItemEntityNearby != null && InventoryItemEntityNearby.GetPrice() == 0 && _PlayerInput.PickUpItemButtonPressed) ||
                        (NPCEntityNearby && _PlayerInput.NPCTalkButtonPressed)
                )
                {
                    // nop here
                }
                else if (Update_ItemInHand_HeavyAttackButtonPressed())
                {
                    return;
                }
                else
                {
                    SetAnimState(eAnimState.attack_heavy);
                    return;
                }
            }
            else if (CheckPlayerInputMove())
                return;
        }

        // Door exit areas are not refreshed while players are being moved to the next scene. The
        // small area is looked up only when a bigger area contains the player; otherwise it keeps
        // its previous value.
        if (!GameManager._Instance.MovePlayersToNextSceneInProgress)
        {
            DoorExitBiggerArea = MapData.GetDoorExitBiggerArea(transform.position);
            
            if (DoorExitBiggerArea != null)
            {
                DoorExitSmallArea = MapData.GetDoorExitSmallArea(transform.position);                
            }
        }
    }

    /// <summary>
    /// Input buffered before entering the move state is discarded, as on entering idle.
    /// </summary>
    protected override void Enter_move_OnAnimStateEnter()
    {
        _PlayerInputCache.Clear();
    }
}
