/*
 * Handles the player's inventory: adding, using, dropping and removing items, and rebuilding the
 * grouped lists the panels display. Each category (usable, passive, pet, pendant, blueprint,
 * spell) has a raw ItemEntity list and a selected index, and some also have an ItemUIProperty list
 * with its own index. AddInventoryItem and RemoveInventoryItem edit the raw list first, then
 * rebuild the UI list, then push it to the top panel and status panel, so that order must hold.
 * The default player item and cloth are single slots: adding one drops the item already there
 * through DropInventoryItem, which ends in RemoveInventoryItem. Both paths end by refreshing max
 * HP and the statistics panel.
 */
using Rewired;
using System.Collections.Generic;
using UnityEngine;

public partial class PlayerEntity : CharacterEntity
{
    /// <summary>
    /// Chooses a storage branch by item type after the base class has stored the item. Same-name
    /// items are kept next to each other in the raw lists, because the UI rebuild methods merge
    /// equal names into one row with a count.
    /// </summary>
    protected override void AddInventoryItem(ItemEntity item)
    {
        base.AddInventoryItem(item);
        ChangeActiveStatusPanel(item._ItemType);
        // Usable items always go to the front of the list together with every earlier item of the
        // same name, and that group becomes the selection.
        if (item.IsUsableInventoryItem())
        {
            if (_InventoryItemsUsable == null)
            {
                _InventoryItemsUsable = new List<ItemEntity>();
            }
            // Matching items are pulled out of the list and put at the front of this buffer, so it
            // ends up with the earlier matches in reverse list order and the new item last.
            List<ItemEntity> sameNameItems = new List<ItemEntity>();
            sameNameItems.Add(item);
            // With the index at 0, the rebuilt group is inserted at the front and the newly added
            // name becomes the selected usable item.
            _InventoryItemsUsableIdx = 0;
            int i = 0;
            // The index only advances when nothing is removed, because RemoveAt shifts the next
            // element into slot i.
            while (i < _InventoryItemsUsable.Count)
            {
                if (_InventoryItemsUsable[i].GetItemName() == item.GetItemName())
                {
                    sameNameItems.Insert(0, _InventoryItemsUsable[i]);
                    _InventoryItemsUsable.RemoveAt(i);
                    if (i < _InventoryItemsUsableIdx)
                    {
                        _InventoryItemsUsableIdx--;
                    }
                }
                else
                {
                    i++;
                }
            }
            // Inserting each buffered item at the same index reverses the buffer again. Example:
            // list [A1, B, A2] plus new A3 gives buffer [A2, A1, A3], then the inserts produce
            // [A3, A1, A2, B].
            foreach (ItemEntity data_item in sameNameItems)
            {
                _InventoryItemsUsable.Insert(_InventoryItemsUsableIdx, data_item);
            }
            sameNameItems.Clear();
            // The UI list and its index must be rebuilt before the two panel calls, since both
            // take them as arguments.
            Update_InventoryItemsUsableUI();
            Update_InventoryItemsUsableUIOnTopPanel(_InventoryItemsUsableUI, _InventoryItemsUsableUIIdx);
            Update_InventoryItemsUIOnStatusPanel(PlayerStatusPanel.eStatusPanel.inventory_items, _InventoryItemsUsableUI, _InventoryItemsUsableUIIdx);
        }
        else if (item._ItemType == ItemEntity.eItemType.passive_inventory_item)
        {
            // Passive items share the grouping loop, with one difference: a name that is not held
            // yet is appended at the end instead of put at the front.
            if (_InventoryItemsPassive == null)
            {
                _InventoryItemsPassive = new List<ItemEntity>();
            }
            List<ItemEntity> sameNameItems = new List<ItemEntity>();
            sameNameItems.Add(item);
            _InventoryItemsPassiveIdx = 0;
            int j = 0;
            while (j < _InventoryItemsPassive.Count)
            {
                if (_InventoryItemsPassive[j].GetItemName() == item.GetItemName())
                {
                    sameNameItems.Insert(0, _InventoryItemsPassive[j]);
                    _InventoryItemsPassive.RemoveAt(j);
                    if (j < _InventoryItemsPassiveIdx)
                    {
                        _InventoryItemsPassiveIdx--;
                    }
                }
                else
                {
                    j++;
                }
            }
            // A count above 1 means at least one earlier item had this name. The whole group then
            // moves to index 0; otherwise the single new item goes last. In both cases the
            // selected index stays 0.
            if (sameNameItems.Count > 1)
            {
                foreach (ItemEntity data_item in sameNameItems)
                {
                    _InventoryItemsPassive.Insert(_InventoryItemsPassiveIdx, data_item);
                }
            }
            else
            {
                _InventoryItemsPassive.Add(item);
            }
            sameNameItems.Clear();
            Update_InventoryItemsPassiveUI();
            Update_InventoryItemsUIOnStatusPanel(PlayerStatusPanel.eStatusPanel.passive_items, _InventoryItemsPassiveUI, _InventoryItemsPassiveUIIdx);
            // A pharmacists_eye passive also triggers a rebuild of the usable UI rows. The null
            // check is needed because Update_InventoryItemsUsableUI iterates the raw usable list.
            if (item.PassiveType == ItemEntity.ePassiveType.pharmacists_eye && _InventoryItemsUsable != null)
            {
                Update_InventoryItemsUsableUI();
                Update_InventoryItemsUsableUIOnTopPanel(_InventoryItemsUsableUI, _InventoryItemsUsableUIIdx);
                Update_InventoryItemsUIOnStatusPanel(PlayerStatusPanel.eStatusPanel.inventory_items, _InventoryItemsUsableUI, _InventoryItemsUsableUIIdx);
            }
        }
        else if (item._ItemType == ItemEntity.eItemType.pet_item)
        {
            // Pets follow the passive grouping rules and also spawn a companion, after which all
            // pets are laid out again.
            if (_InventoryItemsPet == null)
            {
                _InventoryItemsPet = new List<ItemEntity>();
            }
            List<ItemEntity> sameNameItems = new List<ItemEntity>();
            sameNameItems.Add(item);
            _InventoryItemsPetIdx = 0;
            int k = 0;
            while (k < _InventoryItemsPet.Count)
            {
                if (_InventoryItemsPet[k].GetItemName() == item.GetItemName())
                {
                    sameNameItems.Insert(0, _InventoryItemsPet[k]);
                    _InventoryItemsPet.RemoveAt(k);
                    if (k < _InventoryItemsPetIdx)
                    {
                        _InventoryItemsPetIdx--;
                    }
                }
                else
                {
                    k++;
                }
            }
            if (sameNameItems.Count > 1)
            {
                foreach (ItemEntity data_item in sameNameItems)
                {
                    _InventoryItemsPet.Insert(_InventoryItemsPetIdx, data_item);
                }
            }
            else
            {
                _InventoryItemsPet.Add(item);
            }
            sameNameItems.Clear();
            Update_InventoryItemsPetUI();
            Update_InventoryItemsUIOnStatusPanel(PlayerStatusPanel.eStatusPanel.pets, _InventoryItemsPetUI, _InventoryItemsPetUIIdx);
            // After the pet is created, every pet gets its list index and the new total. Adding
            // one pet therefore also moves the position offsets of the pets already held.
            item.CreatePet(this);
            for (int l = 0; l < _InventoryItemsPet.Count; l++)
            {
                _InventoryItemsPet[l].SetPetDeltaPosition(l, _InventoryItemsPet.Count);
            }
        }
        else if (item._ItemType == ItemEntity.eItemType.pendant_inventory_item)
        {
            // Pendants are grouped exactly like passive items: a new name is appended, and a
            // repeated name moves its group to the front.
            if (_InventoryItemsPendant == null)
            {
                _InventoryItemsPendant = new List<ItemEntity>();
            }
            List<ItemEntity> sameNameItems = new List<ItemEntity>();
            sameNameItems.Add(item);
            _InventoryItemsPendantIdx = 0;
            int m = 0;
            while (m < _InventoryItemsPendant.Count)
            {
                if (_InventoryItemsPendant[m].GetItemName() == item.GetItemName())
                {
                    sameNameItems.Insert(0, _InventoryItemsPendant[m]);
                    _InventoryItemsPendant.RemoveAt(m);
                    if (m < _InventoryItemsPendantIdx)
                    {
                        _InventoryItemsPendantIdx--;
                    }
                }
                else
                {
                    m++;
                }
            }
            if (sameNameItems.Count > 1)
            {
                foreach (ItemEntity data_item in sameNameItems)
                {
                    _InventoryItemsPendant.Insert(_InventoryItemsPendantIdx, data_item);
                }
            }
            else
            {
                _InventoryItemsPendant.Add(item);
            }
            sameNameItems.Clear();
            Update_InventoryItemsPendantUI();
            Update_InventoryItemsUIOnStatusPanel(PlayerStatusPanel.eStatusPanel.pendants, _InventoryItemsPendantUI, _InventoryItemsPendantUIIdx);
        }
        else if (item._ItemType == ItemEntity.eItemType.blueprint_item)
        {
            // Blueprints, like usable items, always move their same-name group to the front.
            // RemoveABluePrintItem consumes index 0, so the most recently added name is spent
            // first.
            if (_InventoryItemsBlueprint == null)
            {
                _InventoryItemsBlueprint = new List<ItemEntity>();
            }
            List<ItemEntity> sameNameItems = new List<ItemEntity>();
            sameNameItems.Add(item);
            _InventoryItemsBlueprintIdx = 0;
            int n = 0;
            while (n < _InventoryItemsBlueprint.Count)
            {
                if (_InventoryItemsBlueprint[n].GetItemName() == item.GetItemName())
                {
                    sameNameItems.Insert(0, _InventoryItemsBlueprint[n]);
                    _InventoryItemsBlueprint.RemoveAt(n);
                    if (n < _InventoryItemsBlueprintIdx)
                    {
                        _InventoryItemsBlueprintIdx--;
                    }
                }
                else
                {
                    n++;
                }
            }
            foreach (ItemEntity data_item in sameNameItems)
            {
                _InventoryItemsBlueprint.Insert(_InventoryItemsBlueprintIdx, data_item);
            }
            sameNameItems.Clear();
            Update_InventoryItemsBlueprintUI();
            Update_InventoryItemsUIOnStatusPanel(PlayerStatusPanel.eStatusPanel.blueprints, _InventoryItemsBlueprintUI, _InventoryItemsBlueprintUIIdx);
        }
        else if (item._ItemType == ItemEntity.eItemType.spell_item)
        {
            // Spells are grouped to the front like usable items. They are then placed in the first
            // empty spell-selection slot, if there is one.
            if (_InventoryItemsSpell == null)
            {
                _InventoryItemsSpell = new List<ItemEntity>();
            }
            List<ItemEntity> sameNameItems = new List<ItemEntity>();
            sameNameItems.Add(item);
            _InventoryItemsSpellIdx = 0;
            int i = 0;
            while (i < _InventoryItemsSpell.Count)
            {
                if (_InventoryItemsSpell[i].GetItemName() == item.GetItemName())
                {
                    sameNameItems.Insert(0, _InventoryItemsSpell[i]);
                    _InventoryItemsSpell.RemoveAt(i);
                    if (i < _InventoryItemsSpellIdx)
                    {
                        _InventoryItemsSpellIdx--;
                    }
                }
                else
                {
                    i++;
                }
            }
            foreach (ItemEntity data_item in sameNameItems)
            {
                _InventoryItemsSpell.Insert(_InventoryItemsSpellIdx, data_item);
            }
            sameNameItems.Clear();
            Update_InventoryItemsSpellUI();
            Update_InventoryItemsUIOnStatusPanel(PlayerStatusPanel.eStatusPanel.spells, _InventoryItemsSpellUI, _InventoryItemsSpellUIIdx);
            // Only the first null slot gets the spell. When all slots are filled, the spell is
            // held but not selected.
            for (int slot = 0; slot < SpellsSelection.Length; slot++)
            {
                if (SpellsSelection[slot] == null)
                {
                    AddSpellToSpellsSelection(slot, item);
                    break;
                }
            }
        }
        else if (item._ItemType == ItemEntity.eItemType.default_player_item_guitar || item._ItemType == ItemEntity.eItemType.default_player_item_wheelchair || item._ItemType == ItemEntity.eItemType.default_player_item_belt || item._ItemType == ItemEntity.eItemType.default_player_item_crutch)
        {
            // The old item is dropped before the new one is assigned. DropInventoryItem ends in
            // RemoveInventoryItem, which sets this field to null, so assigning first would lose
            // the new item.
            if (_InventoryItemDefaultPlayerItem != null)
            {
                DropInventoryItem(_InventoryItemDefaultPlayerItem);
            }
            _InventoryItemDefaultPlayerItem = item;
            // The sprite set key for these four item types is always the fixed
            // "default_player_item".
            _InventoryItemDefaultPlayerItem.ChangeSprites("default_player_item", base.gameObject);
            StatusPanel.SetComplexItem(_PlayerId, PlayerStatusPanel.eStatusPanel.default_item, item);
        }
        else if (item._ItemType == ItemEntity.eItemType.cloth)
        {
            // Replacing cloth drops the old one and resets the head sprites before the new cloth's
            // sprites are applied.
            if (_InventoryItemDefaultCloth != null)
            {
                DropInventoryItem(_InventoryItemDefaultCloth);
                InitHeadSprites();
            }
            // The sprite key is the GameObject name cut before its first '(' (for example
            // "Hero(Clone)" becomes "Hero"). A name without '(' or beginning with '(' is used
            // whole, because the check needs an index above 0.
            string name = base.gameObject.name;
            int parenIdx = base.gameObject.name.IndexOf('(');
            if (parenIdx > 0)
            {
                name = base.gameObject.name.Substring(0, parenIdx);
            }
            _InventoryItemDefaultCloth = item;
            _InventoryItemDefaultCloth.ChangeSprites(name, base.gameObject);
            StatusPanel.SetComplexItem(_PlayerId, PlayerStatusPanel.eStatusPanel.cloth, item);
        }
        // This runs for every item type, including types that match no branch, so stats reflect
        // whatever the base class stored.
        RefreshMaxHPAndStatisticsPanel();
    }

    /// <summary>
    /// Rewrites the cached localized names on the spell UI rows for this player, then pushes the
    /// spell rows and the cloth slot to the status panel again. The usable, passive and pet rows
    /// are not touched here.
    /// </summary>
    public void RefreshItemParametersOnStatusPanel()
    {
        if (_InventoryItemsSpellUI != null)
        {
            for (int i = 0; i < _InventoryItemsSpellUI.Count; i++)
            {
                _InventoryItemsSpellUI[i].LocalizedName = _InventoryItemsSpellUI[i].UniqueItem.GetLocalizedItemName(_PlayerId);
            }
            Update_InventoryItemsUIOnStatusPanel(PlayerStatusPanel.eStatusPanel.spells, _InventoryItemsSpellUI, _InventoryItemsSpellUIIdx);
        }
        if (_InventoryItemDefaultCloth != null)
        {
            StatusPanel.SetComplexItem(_PlayerId, PlayerStatusPanel.eStatusPanel.cloth, _InventoryItemDefaultCloth);
        }
        RefreshMaxHPAndStatisticsPanel();
    }

    /// <summary>
    /// Uses the selected usable item. It returns false when there are no UI rows or the inventory
    /// is sliding; otherwise it returns true, even when the small_belly trait blocks eating.
    /// </summary>
    private bool UseInventoryItemUsable()
    {
        if (_InventoryItemsUsableUI == null)
        {
            return false;
        }
        if (_InventoryItemsUsableUI.Count == 0)
        {
            return false;
        }
        if (InventorySliding)
        {
            return false;
        }
        // The item is read from the raw list at the raw index, not from the grouped UI rows.
        // Same-name items sit next to each other, so the index points to one physical item inside
        // its group.
        ItemEntity itemEntity = _InventoryItemsUsable[_InventoryItemsUsableIdx];
        if (itemEntity._ItemType == ItemEntity.eItemType.food)
        {
            // With small_belly, a second food before the cooldown ends only plays the happy
            // animation and returns true. The item is not consumed and the timer is not reset.
            // Otherwise the timer is set to now plus the trait's delay and eating goes ahead.
            if (GetTrait(eTrait.small_belly))
            {
                if (TraitTimer_eTrait_small_belly > Time.time)
                {
                    SetAnimState(eAnimState.happy);
                    return true;
                }
                TraitTimer_eTrait_small_belly = Time.time + Constants.eTrait_small_belly_eat_again_time;
            }
            // The item is parented to the right-hand node and reset to local zero position and
            // identity rotation, so it sits in the hand while the animation runs.
            itemEntity.transform.parent = GetNodeTransform_right_hand_weapon_z(itemEntity);
            if (itemEntity.Shadow)
            {
                // The shadow is parented to the player body rather than the hand node.
                itemEntity.Shadow.transform.parent = base.transform;
            }
            itemEntity.transform.localPosition = Vector3.zero;
            itemEntity.transform.localRotation = Quaternion.identity;
            itemEntity.SetVisible(v: true);
            InventoryItemInHandEntity = itemEntity;
            SetAnimState(eAnimState.eat);
        }
        else if (itemEntity._ItemType == ItemEntity.eItemType.drink)
        {
            itemEntity.transform.parent = GetNodeTransform_right_hand_weapon_z(itemEntity);
            if (itemEntity.Shadow)
            {
                itemEntity.Shadow.transform.parent = base.transform;
            }
            itemEntity.transform.localPosition = Vector3.zero;
            itemEntity.transform.localRotation = Quaternion.identity;
            itemEntity.SetVisible(v: true);
            InventoryItemInHandEntity = itemEntity;
            SetAnimState(eAnimState.drink);
        }
        else if (itemEntity._ItemType == ItemEntity.eItemType.active_inventory_item)
        {
            itemEntity.transform.parent = GetNodeTransform_right_hand_weapon_z(itemEntity);
            if (itemEntity.Shadow)
            {
                itemEntity.Shadow.transform.parent = base.transform;
            }
            itemEntity.transform.localPosition = Vector3.zero;
            itemEntity.transform.localRotation = Quaternion.identity;
            itemEntity.SetVisible(v: true);
            InventoryItemInHandEntity = itemEntity;
            SetAnimState(eAnimState.use_inventory_item);
        }
        else if (itemEntity._ItemType == ItemEntity.eItemType.active_inventory_item_throw)
        {
            // The thrown and deployed branches do not change visibility here, unlike the food,
            // drink and active branches.
            itemEntity.transform.parent = GetNodeTransform_right_hand_weapon_z(itemEntity);
            if (itemEntity.Shadow)
            {
                itemEntity.Shadow.transform.parent = base.transform;
            }
            itemEntity.transform.localPosition = Vector3.zero;
            itemEntity.transform.localRotation = Quaternion.identity;
            InventoryItemInHandEntity = itemEntity;
            SetAnimState(eAnimState.throw_inventory_item);
        }
        else if (itemEntity._ItemType == ItemEntity.eItemType.active_inventory_item_deploy)
        {
            itemEntity.transform.parent = GetNodeTransform_right_hand_weapon_z(itemEntity);
            if (itemEntity.Shadow)
            {
                itemEntity.Shadow.transform.parent = base.transform;
            }
            itemEntity.transform.localPosition = Vector3.zero;
            itemEntity.transform.localRotation = Quaternion.identity;
            InventoryItemInHandEntity = itemEntity;
            SetAnimState(eAnimState.deploy_inventory_item);
            // DeployInventoryItem is called right after the deploy animation is set, and the item
            // is removed from the inventory after that.
            DeployInventoryItem();
        }
        else
        {
            // Usable types with no in-hand animation are moved back to the map root at unit scale
            // and destroyed at once.
            itemEntity.transform.parent = MapData.transform;
            if (itemEntity.Shadow)
            {
                itemEntity.Shadow.transform.parent = MapData.transform;
            }
            itemEntity.transform.localScale = Vector3.one;
            itemEntity.DestroyEntity();
        }
        // Every path that reaches here takes the item out of the inventory. In-hand items stay
        // referenced through InventoryItemInHandEntity.
        RemoveInventoryItem(itemEntity);
        return true;
    }

    /// <summary>
    /// Puts the item back on the map near the player's hand and throws it in a random arc without
    /// damage, then removes it from the inventory and its panels.
    /// </summary>
    private void DropInventoryItem(ItemEntity item)
    {
        item.SetVisible(v: true);
        item.transform.parent = MapData.transform;
        if (item.Shadow)
        {
            item.Shadow.transform.parent = MapData.transform;
        }
        item.transform.localScale = Vector3.one;
        // The item is made visible, reparented to the map at unit scale, given its own sorting
        // order and turned to face the same way as the player.
        item.UniqueSortingOrder = true;
        if (item.GetFacingRight() != GetFacingRight())
        {
            item.SetFacingRight(GetFacingRight());
        }
        // The start point is the hand node. If the map reports that point as blocked, it falls
        // back to the player position raised by 0.5 on y.
        Vector3 position = GetNodeTransform_right_hand_weapon_z(item).transform.position;
        if (MapData.IsBlock(position))
        {
            position = new Vector3(base.transform.position.x, 0.5f + base.transform.position.y, base.transform.position.z);
        }
        // The node tilt uses Constants.AnimRotationX with its sign taken from the item's facing.
        // The transform rotation is then cleared so only the node carries the tilt.
        item.ModifyAnimNodeRotation((item.GetFacingRight() ? 1 : (-1)) * Constants.AnimRotationX, item.transform.rotation.eulerAngles.y, item.transform.rotation.eulerAngles.z);
        item.transform.rotation = Quaternion.identity;
        // z is snapped to the player's z, and y is shifted by the z difference times
        // Constants.AnimRotationXTan.
        item.transform.position = new Vector3(position.x, position.y + (position.z - base.transform.position.z) * Constants.AnimRotationXTan, base.transform.position.z);
        // _ThrowParameters is a shared object reused by each drop, so it is cleared before every
        // field is set.
        _ThrowParameters.Clear();
        _ThrowParameters.entityWhoThrown = this;
        _ThrowParameters.doDamageWhenThrown = false;
        // The side is a 50/50 draw. The angles fall in 0..90 (XY) and -90..90 (Z), the force in
        // 1.5..2.5 and the curve force in 4..7, all as float ranges.
        _ThrowParameters.throwingRight = (Random.Range(0f, 1f) < 0.5f);
        _ThrowParameters.directionXY = Random.Range(0f, 90f);
        _ThrowParameters.directionZ = Random.Range(-90f, 90f);
        _ThrowParameters.force = Random.Range(1.5f, 2.5f);
        _ThrowParameters.forceInCurveY = Random.Range(4f, 7f);
        _ThrowParameters.rotation = 0f;
        _ThrowParameters.randomRotation = false;
        item.StartThrowInCurve(_ThrowParameters);
        RemoveInventoryItem(item);
    }

    /// <summary>
    /// Removes the item from its category list and rebuilds that category's UI and panels. For
    /// single-slot types it only clears the slot. It does not destroy, reparent or move the item.
    /// </summary>
    private void RemoveInventoryItem(ItemEntity item)
    {
        if (item.IsUsableInventoryItem())
        {
            _InventoryItemsUsable.Remove(item);
            // The index is pulled back only when it equals the new count, which is the case when
            // it pointed just past the end. Example: 3 items, index 2, remove one, count 2, index
            // becomes 1. If the list becomes empty the index drops to -1; the rebuild then finds
            // no rows and does not read the list.
            if (_InventoryItemsUsableIdx == _InventoryItemsUsable.Count)
            {
                _InventoryItemsUsableIdx--;
            }
            Update_InventoryItemsUsableUI();
            Update_InventoryItemsUsableUIOnTopPanel(_InventoryItemsUsableUI, _InventoryItemsUsableUIIdx);
            Update_InventoryItemsUIOnStatusPanel(PlayerStatusPanel.eStatusPanel.inventory_items, _InventoryItemsUsableUI, _InventoryItemsUsableUIIdx);
        }
        else if (item._ItemType == ItemEntity.eItemType.passive_inventory_item)
        {
            _InventoryItemsPassive.Remove(item);
            if (_InventoryItemsPassiveIdx == _InventoryItemsPassive.Count)
            {
                _InventoryItemsPassiveIdx--;
            }
            Update_InventoryItemsPassiveUI();
            Update_InventoryItemsUIOnStatusPanel(PlayerStatusPanel.eStatusPanel.passive_items, _InventoryItemsPassiveUI, _InventoryItemsPassiveUIIdx);
            // Losing pharmacists_eye triggers a rebuild of the usable rows as well, in the same
            // way adding it does.
            if (item.PassiveType == ItemEntity.ePassiveType.pharmacists_eye && _InventoryItemsUsable != null)
            {
                Update_InventoryItemsUsableUI();
                Update_InventoryItemsUsableUIOnTopPanel(_InventoryItemsUsableUI, _InventoryItemsUsableUIIdx);
                Update_InventoryItemsUIOnStatusPanel(PlayerStatusPanel.eStatusPanel.inventory_items, _InventoryItemsUsableUI, _InventoryItemsUsableUIIdx);
            }
        }
        else if (item._ItemType == ItemEntity.eItemType.pet_item)
        {
            _InventoryItemsPet.Remove(item);
            if (_InventoryItemsPetIdx == _InventoryItemsPet.Count)
            {
                _InventoryItemsPetIdx--;
            }
            Update_InventoryItemsPetUI();
            Update_InventoryItemsUIOnStatusPanel(PlayerStatusPanel.eStatusPanel.pets, _InventoryItemsPetUI, _InventoryItemsPetUIIdx);
            // The pet's companion is deleted before the remaining pets get new index and count
            // offsets.
            item.DeletePet();
            for (int i = 0; i < _InventoryItemsPet.Count; i++)
            {
                _InventoryItemsPet[i].SetPetDeltaPosition(i, _InventoryItemsPet.Count);
            }
        }
        else if (item._ItemType == ItemEntity.eItemType.pendant_inventory_item)
        {
            _InventoryItemsPendant.Remove(item);
            if (_InventoryItemsPendantIdx == _InventoryItemsPendant.Count)
            {
                _InventoryItemsPendantIdx--;
            }
            Update_InventoryItemsPendantUI();
            Update_InventoryItemsUIOnStatusPanel(PlayerStatusPanel.eStatusPanel.pendants, _InventoryItemsPendantUI, _InventoryItemsPendantUIIdx);
        }
        else if (item._ItemType == ItemEntity.eItemType.blueprint_item)
        {
            _InventoryItemsBlueprint.Remove(item);
            if (_InventoryItemsBlueprintIdx == _InventoryItemsBlueprint.Count)
            {
                _InventoryItemsBlueprintIdx--;
            }
            Update_InventoryItemsBlueprintUI();
            Update_InventoryItemsUIOnStatusPanel(PlayerStatusPanel.eStatusPanel.blueprints, _InventoryItemsBlueprintUI, _InventoryItemsBlueprintUIIdx);
        }
        else if (item._ItemType == ItemEntity.eItemType.spell_item)
        {
            // The spell is cleared from the top, spell and status panels and from its selection
            // slot before it leaves the list. Only the first matching slot is cleared.
            for (int i = 0; i < SpellsSelection.Length; i++)
            {
                if (SpellsSelection[i] == item)
                {
                    PlayerTopPanel.ClearSelectedSpellIcon(i);
                    PlayerSpellPanel.ClearSelectedSpellIcon(i);
                    StatusPanel.ClearSelectedSpellIcon(i);
                    SpellsSelection[i] = null;
                    break;
                }
            }
            _InventoryItemsSpell.Remove(item);
            if (_InventoryItemsSpellIdx == _InventoryItemsSpell.Count)
            {
                _InventoryItemsSpellIdx--;
            }
            Update_InventoryItemsSpellUI();
            Update_InventoryItemsUIOnStatusPanel(PlayerStatusPanel.eStatusPanel.spells, _InventoryItemsSpellUI, _InventoryItemsSpellUIIdx);
        }
        else if (item._ItemType == ItemEntity.eItemType.default_player_item_guitar || item._ItemType == ItemEntity.eItemType.default_player_item_wheelchair || item._ItemType == ItemEntity.eItemType.default_player_item_belt || item._ItemType == ItemEntity.eItemType.default_player_item_crutch)
        {
            // The single-slot types only clear their field. The displayed item and sprites are
            // left unchanged here.
            _InventoryItemDefaultPlayerItem = null;
        }
        else if (item._ItemType == ItemEntity.eItemType.cloth)
        {
            _InventoryItemDefaultCloth = null;
        }
        RefreshMaxHPAndStatisticsPanel();
    }

    /// <summary>
    /// Consumes the first food in the raw usable list without any animation: the item is destroyed,
    /// an eating sound plays and the item is removed. It does nothing if there are no usable rows
    /// or the inventory is sliding.
    /// </summary>
    public void RemoveAFoodItem()
    {
        if (_InventoryItemsUsable == null)
        {
            return;
        }
        if (_InventoryItemsUsableUI == null)
        {
            return;
        }
        if (_InventoryItemsUsableUI.Count == 0)
        {
            return;
        }
        if (InventorySliding)
        {
            return;
        }
        for (int i = 0; i < _InventoryItemsUsable.Count; i++)
        {
            if (_InventoryItemsUsable[i]._ItemType == ItemEntity.eItemType.food)
            {
                // The selected index is moved to the food before removal, so afterwards the
                // selection lands on the neighbor under the usual index rule rather than where it
                // was.
                _InventoryItemsUsableIdx = i;
                ItemEntity itemEntity = _InventoryItemsUsable[_InventoryItemsUsableIdx];
                itemEntity.transform.parent = MapData.transform;
                if (itemEntity.Shadow)
                {
                    itemEntity.Shadow.transform.parent = MapData.transform;
                }
                itemEntity.transform.localScale = Vector3.one;
                itemEntity.DestroyEntity();
                // The integer overload of Random.Range excludes its upper bound, so the sound name
                // ends in 1 or 2.
                SoundManager._Instance.PlaySfx(base.gameObject, SoundManager.eSfxCategory.character, "eat_" + Random.Range(1, 3));
                RemoveInventoryItem(itemEntity);
                break;
            }
        }
    }

    /// <summary>
    /// Spends the blueprint at index 0 and reports its category and type. If no blueprint is held,
    /// both out values stay invalid and the method returns false.
    /// </summary>
    public bool RemoveABluePrintItem(out ItemEntity.eBluePrintCategory category, out ItemEntity.eBluePrintType type)
    {
        category = ItemEntity.eBluePrintCategory.invalid;
        type = ItemEntity.eBluePrintType.invalid;
        if (_InventoryItemsBlueprint == null)
        {
            return false;
        }
        if (_InventoryItemsBlueprint.Count > 0)
        {
            _InventoryItemsBlueprintIdx = 0;
            ItemEntity itemEntity = _InventoryItemsBlueprint[_InventoryItemsBlueprintIdx];
            category = itemEntity.BluePrintCategory;
            type = itemEntity.BluePrintType;
            // The blueprint is reparented to the map, destroyed and then removed.
            // RemoveInventoryItem fixes the index and rebuilds the blueprint panel.
            itemEntity.transform.parent = MapData.transform;
            if (itemEntity.Shadow)
            {
                itemEntity.Shadow.transform.parent = MapData.transform;
            }
            itemEntity.transform.localScale = Vector3.one;
            itemEntity.DestroyEntity();
            RemoveInventoryItem(itemEntity);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns a new list on each call, with one entry per pet item in list order. The list is
    /// empty when no pets have been added.
    /// </summary>
    public List<PetEntity> GetPetEntities()
    {
        List<PetEntity> list = new List<PetEntity>();
        if (_InventoryItemsPet != null)
        {
            for (int i = 0; i < _InventoryItemsPet.Count; i++)
            {
                list.Add(_InventoryItemsPet[i].PetInstance);
            }
        }
        return list;
    }

    /// <summary>
    /// Sends the order to every held pet of the given type, not just the first one.
    /// </summary>
    public void TellOrderToPet(PetEntity.ePetType petType)
    {
        if (_InventoryItemsPet != null)
        {
            for (int i = 0; i < _InventoryItemsPet.Count; i++)
            {
                if (petType == _InventoryItemsPet[i].PetInstance._Type)
                {
                    _InventoryItemsPet[i].PetInstance.OnOwnerTellOrder();
                }
            }
        }
    }

    /// <summary>
    /// End-of-room effects, in this order: labrador orders, the gambler and good_genes traits, then
    /// war_hero and medic_badge.
    /// </summary>
    public void OnLastEnemyDiedInRoom()
    {
        TellOrderToPet(PetEntity.ePetType.labrador_dog);
        DoTrait(eTrait.gambler);
        DoTrait(eTrait.good_genes);
        // war_hero gives 5 endurance only if the player took no damage in this room.
        if (HasPassiveItem(ItemEntity.ePassiveType.war_hero) && !DamagedInThisRoom)
        {
            DoEnduranceUp(5f);
        }
        if (HasPassiveItem(ItemEntity.ePassiveType.medic_badge))
        {
            // medic_badge heals 10 when current HP is below half of the modified max. Example: a
            // modified max of 80 gives a threshold of 40, so 35 HP heals to 45.
            float modifiedPrimaryStatistic = GetModifiedPrimaryStatistic(Entity.ePrimaryStatistic.hp, _MaxHP);
            if (_CurrentHP < 0.5f * modifiedPrimaryStatistic)
            {
                Heal(10f);
            }
        }
    }

    /// <summary>
    /// Rebuilds the grouped usable rows from scratch: one row per distinct name, in first-seen
    /// order, with Amount counting duplicates. It then finds the row of the selected raw item.
    /// Example: raw [A, A, B] with index 2 gives rows [A x2, B x1] and a UI index of 1.
    /// </summary>
    private void Update_InventoryItemsUsableUI()
    {
        if (_InventoryItemsUsableUI == null)
        {
            _InventoryItemsUsableUI = new List<ItemUIProperty>();
        }
        _InventoryItemsUsableUI.Clear();
        // The UI index starts at -1 and stays there when no row matches, for example when the raw
        // list is empty.
        _InventoryItemsUsableUIIdx = -1;
        for (int i = 0; i < _InventoryItemsUsable.Count; i++)
        {
            bool alreadyListed = false;
            // Each raw item is checked against the rows built so far, so the work grows with items
            // times distinct names.
            foreach (ItemUIProperty item in _InventoryItemsUsableUI)
            {
                if (item.Name == _InventoryItemsUsable[i].GetItemName())
                {
                    item.Amount++;
                    alreadyListed = true;
                    break;
                }
            }
            if (!alreadyListed)
            {
                // The name, color, localized text and icon are taken from the first item seen with
                // that name.
                ItemUIProperty itemUIProperty = new ItemUIProperty();
                itemUIProperty.Name = _InventoryItemsUsable[i].GetItemName();
                itemUIProperty.NameColor = _InventoryItemsUsable[i].GetItemNameColor();
                itemUIProperty.LocalizedName = _InventoryItemsUsable[i].GetLocalizedItemName(_PlayerId);
                itemUIProperty.LocalizedDescription = _InventoryItemsUsable[i].GetLocalizedItemDescription(_PlayerId);
                itemUIProperty.Amount = 1;
                itemUIProperty.Icon = _InventoryItemsUsable[i].InventoryIcon;
                _InventoryItemsUsableUI.Add(itemUIProperty);
            }
        }
        // This lookup reads the raw list at the selected index whenever rows exist, so that index
        // must be valid for a non-empty list.
        for (int j = 0; j < _InventoryItemsUsableUI.Count; j++)
        {
            if (_InventoryItemsUsableUI[j].Name == _InventoryItemsUsable[_InventoryItemsUsableIdx].GetItemName())
            {
                _InventoryItemsUsableUIIdx = j;
                break;
            }
        }
    }

    /// <summary>
    /// Builds the passive rows the same way as the usable rows: merged by name, counted, and
    /// matched to the selected passive item.
    /// </summary>
    private void Update_InventoryItemsPassiveUI()
    {
        if (_InventoryItemsPassiveUI == null)
        {
            _InventoryItemsPassiveUI = new List<ItemUIProperty>();
        }
        _InventoryItemsPassiveUI.Clear();
        _InventoryItemsPassiveUIIdx = -1;
        for (int i = 0; i < _InventoryItemsPassive.Count; i++)
        {
            bool alreadyListed = false;
            foreach (ItemUIProperty item in _InventoryItemsPassiveUI)
            {
                if (item.Name == _InventoryItemsPassive[i].GetItemName())
                {
                    item.Amount++;
                    alreadyListed = true;
                    break;
                }
            }
            if (!alreadyListed)
            {
                ItemUIProperty itemUIProperty = new ItemUIProperty();
                itemUIProperty.Name = _InventoryItemsPassive[i].GetItemName();
                itemUIProperty.NameColor = _InventoryItemsPassive[i].GetItemNameColor();
                itemUIProperty.LocalizedName = _InventoryItemsPassive[i].GetLocalizedItemName(_PlayerId);
                itemUIProperty.LocalizedDescription = _InventoryItemsPassive[i].GetLocalizedItemDescription(_PlayerId);
                itemUIProperty.Amount = 1;
                itemUIProperty.Icon = _InventoryItemsPassive[i].InventoryIcon;
                _InventoryItemsPassiveUI.Add(itemUIProperty);
            }
        }
        for (int j = 0; j < _InventoryItemsPassiveUI.Count; j++)
        {
            if (_InventoryItemsPassiveUI[j].Name == _InventoryItemsPassive[_InventoryItemsPassiveIdx].GetItemName())
            {
                _InventoryItemsPassiveUIIdx = j;
                break;
            }
        }
    }

    /// <summary>
    /// Builds the pet rows the same way: one row per pet name with its count, and the UI index set
    /// to the selected pet's row.
    /// </summary>
    private void Update_InventoryItemsPetUI()
    {
        if (_InventoryItemsPetUI == null)
        {
            _InventoryItemsPetUI = new List<ItemUIProperty>();
        }
        _InventoryItemsPetUI.Clear();
        _InventoryItemsPetUIIdx = -1;
        for (int i = 0; i < _InventoryItemsPet.Count; i++)
        {
            bool alreadyListed = false;
            foreach (ItemUIProperty item in _InventoryItemsPetUI)
            {
                if (item.Name == _InventoryItemsPet[i].GetItemName())
                {
                    item.Amount++;
                    alreadyListed = true;
                    break;
                }
            }
            if (!alreadyListed)
            {
                ItemUIProperty itemUIProperty = new ItemUIProperty();
                itemUIProperty.Name = _InventoryItemsPet[i].GetItemName();
                itemUIProperty.NameColor = _InventoryItemsPet[i].GetItemNameColor();
                itemUIProperty.LocalizedName = _InventoryItemsPet[i].GetLocalizedItemName(_PlayerId);
                itemUIProperty.LocalizedDescription = _InventoryItemsPet[i].GetLocalizedItemDescription(_PlayerId);
                itemUIProperty.Amount = 1;
                itemUIProperty.Icon = _InventoryItemsPet[i].InventoryIcon;
                _InventoryItemsPetUI.Add(itemUIProperty);
            }
        }
        for (int j = 0; j < _InventoryItemsPetUI.Count; j++)
        {
            if (_InventoryItemsPetUI[j].Name == _InventoryItemsPet[_InventoryItemsPetIdx].GetItemName())
            {
                _InventoryItemsPetUIIdx = j;
                break;
            }
        }
    }
}
