/*
 * Handles the player's status panel tab selection, the scrolling of six inventory strips (usable,
 * passive, pet, pendant, blueprint, spell), and the per-frame input checks that turn buttons into
 * animation states. Each sliding method reads the previous/next presses and animates its strip. It
 * then moves a wrapping UI index, sets the InventorySliding flag and schedules a matching
 * "SlidingEnded" method through Invoke after about a sixth of a second. That callback clears the
 * flag, maps the selected UI entry back to an item index by name, and refreshes the panel. All six
 * strips share the one InventorySliding flag, so a slide in any strip blocks slides in the others
 * until its callback runs. The CheckPlayerInput and ItemInHand methods return true when they
 * picked an animation state or consumed the press, and false otherwise.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class PlayerEntity : CharacterEntity
{
    /// <summary>
    /// Only ever hides the panel: the toggle runs only when the panel is visible, so nothing
    /// happens when it is already hidden.
    /// </summary>
    public void CloseStatusPanel()
    {
        if (StatusPanelVisible)
        {
            // Negating a value known to be true, so this always stores false before the panel is
            // told to hide.
            StatusPanelVisible = !StatusPanelVisible;
            StatusPanel.SetPanelVisible(StatusPanelVisible);
        }
    }

    /// <summary>
    /// Picks the status panel tab that matches an item type, for example food or drink selects
    /// inventory_items and cloth selects cloth. Item types with no case leave the active tab as it
    /// was.
    /// </summary>
    public void ChangeActiveStatusPanel(ItemEntity.eItemType itemType)
    {
        // While the panel is visible the call is ignored, so a tab the player has open is not
        // switched from under them.
        if (!StatusPanelVisible)
        {
            switch (itemType)
            {
                case ItemEntity.eItemType.throwable_light:
                case ItemEntity.eItemType.throwable_heavy:
                case ItemEntity.eItemType.shotgun:
                case ItemEntity.eItemType.pistol:
                case ItemEntity.eItemType.flare_gun:
                case ItemEntity.eItemType.shock_gun:
                case ItemEntity.eItemType.assault_rifle:
                case ItemEntity.eItemType.melee_2handed:
                case ItemEntity.eItemType.melee_1handed:
                case ItemEntity.eItemType.sword:
                case ItemEntity.eItemType.chainsaw:
                case ItemEntity.eItemType.crossbow:
                case ItemEntity.eItemType.rpg:
                case ItemEntity.eItemType.grenade_launcher:
                case ItemEntity.eItemType.molotov:
                case ItemEntity.eItemType.frag_grenade:
                case ItemEntity.eItemType.gas_grenade:
                case ItemEntity.eItemType.acid_bottle:
                case ItemEntity.eItemType.flamethrower:
                    // Every ranged, melee, throwable and explosive weapon type shares the single
                    // weapon tab.
                    StatusPanel.SetActivePanel(PlayerStatusPanel.eStatusPanel.weapon);
                    break;

                case ItemEntity.eItemType.cloth:
                    StatusPanel.SetActivePanel(PlayerStatusPanel.eStatusPanel.cloth);
                    break;

                case ItemEntity.eItemType.default_player_item_guitar:
                case ItemEntity.eItemType.default_player_item_wheelchair:
                case ItemEntity.eItemType.default_player_item_belt:
                case ItemEntity.eItemType.default_player_item_crutch:
                    StatusPanel.SetActivePanel(PlayerStatusPanel.eStatusPanel.default_item);
                    break;

                case ItemEntity.eItemType.pendant_inventory_item:
                    StatusPanel.SetActivePanel(PlayerStatusPanel.eStatusPanel.pendants);
                    break;

                case ItemEntity.eItemType.pet_item:
                    StatusPanel.SetActivePanel(PlayerStatusPanel.eStatusPanel.pets);
                    break;

                case ItemEntity.eItemType.passive_inventory_item:
                    StatusPanel.SetActivePanel(PlayerStatusPanel.eStatusPanel.passive_items);
                    break;

                case ItemEntity.eItemType.blueprint_item:
                    StatusPanel.SetActivePanel(PlayerStatusPanel.eStatusPanel.blueprints);
                    break;

                case ItemEntity.eItemType.spell_item:
                    StatusPanel.SetActivePanel(PlayerStatusPanel.eStatusPanel.spells);
                    break;

                case ItemEntity.eItemType.active_inventory_item:
                case ItemEntity.eItemType.active_inventory_item_deploy:
                case ItemEntity.eItemType.active_inventory_item_throw:
                case ItemEntity.eItemType.food:
                case ItemEntity.eItemType.drink:
                    StatusPanel.SetActivePanel(PlayerStatusPanel.eStatusPanel.inventory_items);
                    break;

                // Having no item in hand shows the statistics tab rather than an item tab.
                case ItemEntity.eItemType.unarmed:
                    StatusPanel.SetActivePanel(PlayerStatusPanel.eStatusPanel.statistics);
                    break;
            }
        }
    }


    // ! shared inventory Items Usable & Items Passive ...
    private void Update_InventoryItemsUsableSliding()
    {
        // =================================================================
        // =================================================================
        if (_PlayerInput == null)
        {
            // Without an input source there are no prev/next presses to read this frame.
            return;
        }

        // Scrolling is frozen during the pickup animation so the selected entry cannot change
        // while an item is being added.
        if (_AnimState == eAnimState.inventory_item_pickup)
        {
            return;
        }
        // =================================================================
        // =================================================================
        if (InventorySliding)
        {
            // The flag is cleared only by one of the SlidingEnded callbacks, so at most one slide
            // across all strips starts per delay window.
            return;
        }


        if (_InventoryItemsUsableUI == null)
        {
            return;
        }

        // With zero or one entry there is nothing to scroll to.
        if (_InventoryItemsUsableUI.Count <= 1)
        {
            return;
        }


        // v is the size limit for wrapping. With at most v entries the strip stops at its ends,
        // and with more it wraps around. Example: 3 entries at index 0 with the panel hidden (v =
        // 2) makes Prev wrap to index 2. With the panel shown (v = 4) the same press does nothing.
        int v = 2;
        if (StatusPanelVisible)
        {
            v = 4;
        }

        // Prev is tested first, so if both buttons are down in the same frame only Prev is
        // handled.
        if (_PlayerInput.PrevItemPressed)
        {
            if (_InventoryItemsUsableUI.Count <= v &&
                _InventoryItemsUsableUIIdx == 0)
            {
                // no sliding ...
            }
            else
            {
                // Unlike the other strips, the usable strip animates on both the top panel and the
                // status panel's inventory_items tab, and both must move together to stay aligned
                // with the index.
                PlayerTopPanel.SlideInventoryRight();
                StatusPanel.SlideInventoryRight(PlayerStatusPanel.eStatusPanel.inventory_items);

                _InventoryItemsUsableUIIdx--;

                // Wraps from the first entry to the last, for example index 0 of 5 becomes 4.
                if (_InventoryItemsUsableUIIdx < 0)
                {
                    _InventoryItemsUsableUIIdx = _InventoryItemsUsableUI.Count - 1;
                }

                // The flag must be set before the delay starts. Invoke finds the callback by its
                // name string, so renaming InventoryItemsUsableSlidingEnded requires changing this
                // string too.
                InventorySliding = true;
                Invoke("InventoryItemsUsableSlidingEnded", 0.16666667f);
            }
        }
        else if (_PlayerInput.NextItemPressed)
        {
            // Unlike the Prev branch, this refusal returns at once, though both leave the index
            // and the flag untouched.
            if (_InventoryItemsUsableUI.Count <= v &&
                _InventoryItemsUsableUIIdx == _InventoryItemsUsableUI.Count - 1)
            {
                // no sliding ...
                return;
            }

            PlayerTopPanel.SlideInventoryLeft();
            StatusPanel.SlideInventoryLeft(PlayerStatusPanel.eStatusPanel.inventory_items);

            _InventoryItemsUsableUIIdx++;

            // Wraps past the last entry back to the first, for example index 4 of 5 becomes 0.
            if (_InventoryItemsUsableUIIdx == _InventoryItemsUsableUI.Count)
            {
                _InventoryItemsUsableUIIdx = 0;
            }

            InventorySliding = true;
            Invoke("InventoryItemsUsableSlidingEnded", 0.16666667f);
        }
    }

    /// <summary>
    /// Runs after the slide delay. It clears the shared flag and finds which real item the selected
    /// UI entry stands for by comparing the entry's Name with each item's GetItemName. It then
    /// redraws the selection on the top panel and on the status panel.
    /// </summary>
    private void InventoryItemsUsableSlidingEnded()
    {
        InventorySliding = false;

        // Stays -1 when no item name matches. If several items share a name, the first one in list
        // order is chosen.
        _InventoryItemsUsableIdx = -1;
        for (int i = 0; i < _InventoryItemsUsable.Count; i++)
        {
            // The UI list and the item list are separate collections linked only by name, so the
            // two indexes can differ.
            if (_InventoryItemsUsableUI[_InventoryItemsUsableUIIdx].Name == _InventoryItemsUsable[i].GetItemName())
            {
                _InventoryItemsUsableIdx = i;
                break;
            }
        }

        {
            // active bar on player top panel
            Update_InventoryItemsUsableUIOnTopPanel(_InventoryItemsUsableUI, _InventoryItemsUsableUIIdx);
            // The usable strip is the only one here that also refreshes the top panel's active
            // bar. The other strips update only their status panel tab.
            Update_InventoryItemsUIOnStatusPanel(PlayerStatusPanel.eStatusPanel.inventory_items, _InventoryItemsUsableUI, _InventoryItemsUsableUIIdx);
        }
    }


    /// <summary>
    /// Same scroll rules as the usable strip, with the same guards, v limit, wrap and shared flag.
    /// Only the status panel's passive_items tab slides, and the top panel is left unchanged.
    /// </summary>
    private void Update_InventoryItemsPassiveSliding()
    {
        // =================================================================
        // =================================================================
        if (_PlayerInput == null)
        {
            return;
        }

        if (_AnimState == eAnimState.inventory_item_pickup)
        {
            return;
        }
        // =================================================================
        // =================================================================
        if (InventorySliding)
        {
            return;
        }


        if (_InventoryItemsPassiveUI == null)
        {
            return;
        }

        if (_InventoryItemsPassiveUI.Count <= 1)
        {
            return;
        }


        // Same limit as the usable strip: 2 while the status panel is hidden, 4 while it is shown.
        int v = 2;
        if (StatusPanelVisible)
        {
            v = 4;
        }
 
        if (_PlayerInput.PrevItemPressed)
        {
            if (_InventoryItemsPassiveUI.Count <= v &&
                _InventoryItemsPassiveUIIdx == 0)
            {
                // no sliding ...
            }
            else
            {
                // A Prev press slides the strip right and moves the index down, matching the
                // usable strip's direction.
                StatusPanel.SlideInventoryRight(PlayerStatusPanel.eStatusPanel.passive_items);

                _InventoryItemsPassiveUIIdx--;

                if (_InventoryItemsPassiveUIIdx < 0)
                {
                    _InventoryItemsPassiveUIIdx = _InventoryItemsPassiveUI.Count - 1;
                }

                InventorySliding = true;
                // Must name InventoryItemsPassiveSlidingEnded exactly, or the flag is never
                // cleared and every strip stays blocked.
                Invoke("InventoryItemsPassiveSlidingEnded", 0.16666667f);
            }
        }
        else if (_PlayerInput.NextItemPressed)
        {
            if (_InventoryItemsPassiveUI.Count <= v &&
                _InventoryItemsPassiveUIIdx == _InventoryItemsPassiveUI.Count - 1)
            {
                // no sliding ...
                return;
            }

            StatusPanel.SlideInventoryLeft(PlayerStatusPanel.eStatusPanel.passive_items);

            _InventoryItemsPassiveUIIdx++;

            if (_InventoryItemsPassiveUIIdx == _InventoryItemsPassiveUI.Count)
            {
                _InventoryItemsPassiveUIIdx = 0;
            }

            InventorySliding = true;
            Invoke("InventoryItemsPassiveSlidingEnded", 0.16666667f);
        }
    }

    /// <summary>
    /// Resolves the new passive selection to an index in _InventoryItemsPassive by name, leaving -1
    /// when nothing matches, and redraws only the passive_items tab.
    /// </summary>
    private void InventoryItemsPassiveSlidingEnded()
    {
        InventorySliding = false;

        _InventoryItemsPassiveIdx = -1;
        for (int i = 0; i < _InventoryItemsPassive.Count; i++)
        {
            if (_InventoryItemsPassiveUI[_InventoryItemsPassiveUIIdx].Name == _InventoryItemsPassive[i].GetItemName())
            {
                _InventoryItemsPassiveIdx = i;
                break;
            }
        }


        Update_InventoryItemsUIOnStatusPanel(PlayerStatusPanel.eStatusPanel.passive_items, _InventoryItemsPassiveUI, _InventoryItemsPassiveUIIdx);
    }


    /// <summary>
    /// Scrolls the pet strip on the status panel's pets tab with the same guards, end limits and
    /// wrapping as the other strips. Because it shares InventorySliding, a pet slide also blocks
    /// the others until its callback runs.
    /// </summary>
    private void Update_InventoryItemsPetSliding()
    {
        // =================================================================
        // =================================================================
        if (_PlayerInput == null)
        {
            return;
        }

        if (_AnimState == eAnimState.inventory_item_pickup)
        {
            return;
        }
        // =================================================================
        // =================================================================
        if (InventorySliding)
        {
            return;
        }


        if (_InventoryItemsPetUI == null)
        {
            return;
        }

        if (_InventoryItemsPetUI.Count <= 1)
        {
            return;
        }


        int v = 2;
        if (StatusPanelVisible)
        {
            v = 4;
        }
 
        if (_PlayerInput.PrevItemPressed)
        {
            // A short strip stops at its first entry instead of wrapping, for example 2 pets at
            // index 0 with v = 2.
            if (_InventoryItemsPetUI.Count <= v &&
                _InventoryItemsPetUIIdx == 0)
            {
                // no sliding ...
            }
            else
            {
                StatusPanel.SlideInventoryRight(PlayerStatusPanel.eStatusPanel.pets);

                _InventoryItemsPetUIIdx--;

                if (_InventoryItemsPetUIIdx < 0)
                {
                    _InventoryItemsPetUIIdx = _InventoryItemsPetUI.Count - 1;
                }

                InventorySliding = true;
                Invoke("InventoryItemsPetSlidingEnded", 0.16666667f);
            }
        }
        else if (_PlayerInput.NextItemPressed)
        {
            if (_InventoryItemsPetUI.Count <= v &&
                _InventoryItemsPetUIIdx == _InventoryItemsPetUI.Count - 1)
            {
                // no sliding ...
                return;
            }

            StatusPanel.SlideInventoryLeft(PlayerStatusPanel.eStatusPanel.pets);

            _InventoryItemsPetUIIdx++;

            // Wraps back to 0 once the index reaches the entry count.
            if (_InventoryItemsPetUIIdx == _InventoryItemsPetUI.Count)
            {
                _InventoryItemsPetUIIdx = 0;
            }

            InventorySliding = true;
            Invoke("InventoryItemsPetSlidingEnded", 0.16666667f);
        }
    }

    /// <summary>
    /// Clears the shared flag, then finds the pet item whose name matches the selected UI entry (or
    /// -1), and refreshes the pets tab.
    /// </summary>
    private void InventoryItemsPetSlidingEnded()
    {
        InventorySliding = false;

        _InventoryItemsPetIdx = -1;
        for (int i = 0; i < _InventoryItemsPet.Count; i++)
        {
            if (_InventoryItemsPetUI[_InventoryItemsPetUIIdx].Name == _InventoryItemsPet[i].GetItemName())
            {
                _InventoryItemsPetIdx = i;
                break;
            }
        }


        Update_InventoryItemsUIOnStatusPanel(PlayerStatusPanel.eStatusPanel.pets, _InventoryItemsPetUI, _InventoryItemsPetUIIdx);
    }


    /// <summary>
    /// Scrolls the pendant strip on the status panel's pendants tab, following the same rules as
    /// the other strips.
    /// </summary>
    private void Update_InventoryItemsPendantSliding()
    {
        // =================================================================
        // =================================================================
        if (_PlayerInput == null)
        {
            return;
        }

        if (_AnimState == eAnimState.inventory_item_pickup)
        {
            return;
        }
        // =================================================================
        // =================================================================
        if (InventorySliding)
        {
            return;
        }


        if (_InventoryItemsPendantUI == null)
        {
            return;
        }

        if (_InventoryItemsPendantUI.Count <= 1)
        {
            return;
        }


        int v = 2;
        if (StatusPanelVisible)
        {
            v = 4;
        }

        if (_PlayerInput.PrevItemPressed)
        {
            if (_InventoryItemsPendantUI.Count <= v &&
                _InventoryItemsPendantUIIdx == 0)
            {
                // no sliding ...
            }
            else
            {
                StatusPanel.SlideInventoryRight(PlayerStatusPanel.eStatusPanel.pendants);

                _InventoryItemsPendantUIIdx--;

                if (_InventoryItemsPendantUIIdx < 0)
                {
                    _InventoryItemsPendantUIIdx = _InventoryItemsPendantUI.Count - 1;
                }

                InventorySliding = true;
                Invoke("InventoryItemsPendantSlidingEnded", 0.16666667f);
            }
        }
        else if (_PlayerInput.NextItemPressed)
        {
            // With 4 pendants at index 3 and the panel shown (v = 4), Next is refused. With 5
            // pendants it wraps to 0.
            if (_InventoryItemsPendantUI.Count <= v &&
                _InventoryItemsPendantUIIdx == _InventoryItemsPendantUI.Count - 1)
            {
                // no sliding ...
                return;
            }

            StatusPanel.SlideInventoryLeft(PlayerStatusPanel.eStatusPanel.pendants);

            _InventoryItemsPendantUIIdx++;

            if (_InventoryItemsPendantUIIdx == _InventoryItemsPendantUI.Count)
            {
                _InventoryItemsPendantUIIdx = 0;
            }

            InventorySliding = true;
            Invoke("InventoryItemsPendantSlidingEnded", 0.16666667f);
        }
    }

    /// <summary>
    /// Clears the flag and maps the selected pendant entry back to _InventoryItemsPendant by name,
    /// with -1 when there is no match.
    /// </summary>
    private void InventoryItemsPendantSlidingEnded()
    {
        InventorySliding = false;

        _InventoryItemsPendantIdx = -1;
        for (int i = 0; i < _InventoryItemsPendant.Count; i++)
        {
            if (_InventoryItemsPendantUI[_InventoryItemsPendantUIIdx].Name == _InventoryItemsPendant[i].GetItemName())
            {
                _InventoryItemsPendantIdx = i;
                break;
            }
        }

        Update_InventoryItemsUIOnStatusPanel(PlayerStatusPanel.eStatusPanel.pendants, _InventoryItemsPendantUI, _InventoryItemsPendantUIIdx);
    }


    /// <summary>
    /// Scrolls the blueprint strip on the status panel's blueprints tab under the same guards,
    /// limit and wrapping as the other strips.
    /// </summary>
    private void Update_InventoryItemsBlueprintSliding()
    {
        // =================================================================
        // =================================================================
        if (_PlayerInput == null)
        {
            return;
        }

        if (_AnimState == eAnimState.inventory_item_pickup)
        {
            return;
        }
        // =================================================================
        // =================================================================
        if (InventorySliding)
        {
            return;
        }


        if (_InventoryItemsBlueprintUI == null)
        {
            return;
        }

        if (_InventoryItemsBlueprintUI.Count <= 1)
        {
            return;
        }


        int v = 2;
        if (StatusPanelVisible)
        {
            v = 4;
        }

        if (_PlayerInput.PrevItemPressed)
        {
            if (_InventoryItemsBlueprintUI.Count <= v &&
                _InventoryItemsBlueprintUIIdx == 0)
            {
                // no sliding ...
            }
            else
            {
                StatusPanel.SlideInventoryRight(PlayerStatusPanel.eStatusPanel.blueprints);

                _InventoryItemsBlueprintUIIdx--;

                if (_InventoryItemsBlueprintUIIdx < 0)
                {
                    _InventoryItemsBlueprintUIIdx = _InventoryItemsBlueprintUI.Count - 1;
                }

                InventorySliding = true;
                // The delay is the same for every strip, so the blocking window is identical
                // whichever strip moved.
                Invoke("InventoryItemsBlueprintSlidingEnded", 0.16666667f);
            }
        }
        else if (_PlayerInput.NextItemPressed)
        {
            if (_InventoryItemsBlueprintUI.Count <= v &&
                _InventoryItemsBlueprintUIIdx == _InventoryItemsBlueprintUI.Count - 1)
            {
                // no sliding ...
                return;
            }

            StatusPanel.SlideInventoryLeft(PlayerStatusPanel.eStatusPanel.blueprints);

            _InventoryItemsBlueprintUIIdx++;

            if (_InventoryItemsBlueprintUIIdx == _InventoryItemsBlueprintUI.Count)
            {
                _InventoryItemsBlueprintUIIdx = 0;
            }

            InventorySliding = true;
            Invoke("InventoryItemsBlueprintSlidingEnded", 0.16666667f);
        }
    }

    /// <summary>
    /// Clears the flag, resolves the selected blueprint entry to an index in
    /// _InventoryItemsBlueprint by name (or -1), and refreshes the blueprints tab.
    /// </summary>
    private void InventoryItemsBlueprintSlidingEnded()
    {
        InventorySliding = false;

        _InventoryItemsBlueprintIdx = -1;
        for (int i = 0; i < _InventoryItemsBlueprint.Count; i++)
        {
            if (_InventoryItemsBlueprintUI[_InventoryItemsBlueprintUIIdx].Name == _InventoryItemsBlueprint[i].GetItemName())
            {
                _InventoryItemsBlueprintIdx = i;
                break;
            }
        }

        Update_InventoryItemsUIOnStatusPanel(PlayerStatusPanel.eStatusPanel.blueprints, _InventoryItemsBlueprintUI, _InventoryItemsBlueprintUIIdx);
    }


    /// <summary>
    /// Scrolls the spell strip on the status panel's spells tab with the same rules. This strip is
    /// separate from the four quick-cast slots read in CheckPlayerInputSpellButton.
    /// </summary>
    private void Update_InventoryItemsSpellSliding()
    {
        // =================================================================
        // =================================================================
        if (_PlayerInput == null)
        {
            return;
        }

        if (_AnimState == eAnimState.inventory_item_pickup)
        {
            return;
        }
        // =================================================================
        // =================================================================
        if (InventorySliding)
        {
            return;
        }


        if (_InventoryItemsSpellUI == null)
        {
            return;
        }

        if (_InventoryItemsSpellUI.Count <= 1)
        {
            return;
        }


        int v = 2;
        if (StatusPanelVisible)
        {
            v = 4;
        }

        if (_PlayerInput.PrevItemPressed)
        {
            if (_InventoryItemsSpellUI.Count <= v &&
                _InventoryItemsSpellUIIdx == 0)
            {
                // no sliding ...
            }
            else
            {
                StatusPanel.SlideInventoryRight(PlayerStatusPanel.eStatusPanel.spells);

                _InventoryItemsSpellUIIdx--;

                if (_InventoryItemsSpellUIIdx < 0)
                {
                    _InventoryItemsSpellUIIdx = _InventoryItemsSpellUI.Count - 1;
                }

                InventorySliding = true;
                Invoke("InventoryItemsSpellSlidingEnded", 0.16666667f);
            }
        }
        else if (_PlayerInput.NextItemPressed)
        {
            if (_InventoryItemsSpellUI.Count <= v &&
                _InventoryItemsSpellUIIdx == _InventoryItemsSpellUI.Count - 1)
            {
                // no sliding ...
                return;
            }

            StatusPanel.SlideInventoryLeft(PlayerStatusPanel.eStatusPanel.spells);

            _InventoryItemsSpellUIIdx++;

            if (_InventoryItemsSpellUIIdx == _InventoryItemsSpellUI.Count)
            {
                _InventoryItemsSpellUIIdx = 0;
            }

            InventorySliding = true;
            Invoke("InventoryItemsSpellSlidingEnded", 0.16666667f);
        }
    }

    /// <summary>
    /// Clears the flag, finds the spell item matching the selected UI entry by name (or -1), and
    /// refreshes the spells tab.
    /// </summary>
    private void InventoryItemsSpellSlidingEnded()
    {
        InventorySliding = false;

        _InventoryItemsSpellIdx = -1;
        for (int i = 0; i < _InventoryItemsSpell.Count; i++)
        {
            if (_InventoryItemsSpellUI[_InventoryItemsSpellUIIdx].Name == _InventoryItemsSpell[i].GetItemName())
            {
                _InventoryItemsSpellIdx = i;
                break;
            }
        }

        Update_InventoryItemsUIOnStatusPanel(PlayerStatusPanel.eStatusPanel.spells, _InventoryItemsSpellUI, _InventoryItemsSpellUIIdx);
    }
    // !
    // ! ---------------------------------------------------------------



    bool CheckPlayerInputSpellButton()
    {
        // Returns true when a skill button press was handled, even if the chosen slot is empty or
        // still cooling down. It returns false when casting is not allowed or no skill button is
        // down.
        if (_PlayerInput == null)
        {
            return false;
        }

        // An open status panel turns off spell casting from these buttons.
        if (StatusPanelVisible)
        {
            return false;
        }
        
        // Skill buttons are read only while the skill panel button is held, or at any time when
        // the controller is the keyboard.
        if (_PlayerInput.SkillPanelPressedAndHold
            || _PlayerInput.IsControllerKeyboard()
            )
        {
            // No casting while a special attacker enemy is set, while HP is zero or below, or
            // while the counter-attack timer is running.
            if (SpecialAttackerEnemy != null ||
                _CurrentHP <= 0 ||
                CounterAttackButtonStartTime > 0.0f
                )
            {
                return false;
            }

            // Always set these values ...
            if (_PlayerInput.SkillPanelPressedAndHold)
            {
                // The spell panel is shown and flagged to stay visible whenever the panel button
                // is held, before any slot button is checked.
                PlayerSpellPanel.SetSpellPanelVisible(true);
                PlayerSpellPanelShouldBeVisible = true;
            }

            // Buttons 1 to 4 select slots 0 to 3, and the first pressed button in that order wins.
            if (_PlayerInput.SkillButton1Pressed)
            {
                SpellsSelectionIdx = 0;
                // The cast animation starts only when the slot holds a spell and its cooldown is
                // exactly zero. Otherwise only the selection index changes and the press still
                // counts as handled.
                if (SpellsSelection[SpellsSelectionIdx] != null && SpellsSelection[SpellsSelectionIdx].SpellParameters.CoolDownTimer == 0.0f)
                {
                    SetAnimState(eAnimState.create_spell);
                }

                return true;
            }
            else if (_PlayerInput.SkillButton2Pressed)
            {
                SpellsSelectionIdx = 1;
                if (SpellsSelection[SpellsSelectionIdx] != null && SpellsSelection[SpellsSelectionIdx].SpellParameters.CoolDownTimer == 0.0f)
                {
                    SetAnimState(eAnimState.create_spell);
                }

                return true;
            }
            else if (_PlayerInput.SkillButton3Pressed)
            {
                SpellsSelectionIdx = 2;
                if (SpellsSelection[SpellsSelectionIdx] != null && SpellsSelection[SpellsSelectionIdx].SpellParameters.CoolDownTimer == 0.0f)
                {
                    SetAnimState(eAnimState.create_spell);
                }

                return true;
            }
            else if (_PlayerInput.SkillButton4Pressed)
            {
                SpellsSelectionIdx = 3;
                if (SpellsSelection[SpellsSelectionIdx] != null && SpellsSelection[SpellsSelectionIdx].SpellParameters.CoolDownTimer == 0.0f)
                {
                    SetAnimState(eAnimState.create_spell);
                }

                return true;
            }
        }

        // Reached when no skill button is pressed. The spell panel may still have been made
        // visible above.
        return false;
    }

    bool CheckPlayerInputMove()
    {
        if (_PlayerInput == null)
        {
            return false;
        }

        // Any horizontal or vertical input switches to the move state. There is no dead-zone check
        // here beyond what the input methods apply.
        if (_PlayerInput.IsHorizontalMoving() || _PlayerInput.IsVerticalMoving())
        {
            SetAnimState(eAnimState.move);
            return true;
        }

        return false;
    }

    bool CheckPlayerInputBlockAndRoll()
    {
        {
            // Nothing happens unless either block-and-roll or roll-only mode is enabled, and never
            // during the boss UI or a move to the next scene.
            if (!CheckPlayerInputBlockAndRollEnabled && !CheckPlayerInputBlockDisabledAndRollEnabled
                )
            {
                return false;
            }

            if (MapData.BossUIInProgress)
            {
                return false;
            }

            if (GameManager._Instance.MovePlayersToNextSceneInProgress)
            {
                return false;
            }
        }

        if (_PlayerInput == null)
        {
            return false;
        }

        // Holding the skill panel button disables both block and roll.
        if (_PlayerInput.SkillPanelPressedAndHold)
        {
            return false;
        }

        // A roll needs the block button held (live or cached) together with movement input. A
        // block without movement is checked further down.
        if (_PlayerInput.BlockAndRollPressedAndHold || _PlayerInputCache.BlockAndRollPressedAndHold)
        {
            if (_PlayerInput.IsHorizontalMoving() || _PlayerInput.IsVerticalMoving())
            {
                // Turns the player to face the horizontal direction before rolling. Purely
                // vertical input (HorizontalMovement of 0) leaves the facing as it is.
                if (_PlayerInput.HorizontalMovement > 0.0f && this.GetFacingRight() == false ||
                    _PlayerInput.HorizontalMovement < 0.0f && this.GetFacingRight() == true
                   )
                {
                    Flip();
                }

                SetAnimState(eAnimState.roll);
                return true;
            }
        }

        {
            // check again !
            if (CheckPlayerInputBlockDisabledAndRollEnabled)
            {
                // In roll-only mode, holding the button without moving does nothing instead of
                // blocking.
                return false;
            }
        }
        // Blocking reads only the live input, not the cached press.
        if (_PlayerInput.BlockAndRollPressedAndHold)
        {
            SetAnimState(eAnimState.block);
            return true;
        }

        return false;
    }

    bool CheckPlayerInputJump()
    {
        if (_PlayerInput == null)
        {
            return false;
        }

        // A live or cached jump press is accepted.
        if (_PlayerInput.JumpButtonPressed || _PlayerInputCache.JumpButtonPressed)
        {
            // With the status panel open and no tab active, a jump press that comes with any skill
            // button is not treated as a jump.
            if (StatusPanelVisible && StatusPanel.GetActivePanel() == PlayerStatusPanel.eStatusPanel.none)
            {
                if (_PlayerInput.SkillButton1Pressed ||
                    _PlayerInput.SkillButton2Pressed ||
                    _PlayerInput.SkillButton3Pressed ||
                    _PlayerInput.SkillButton4Pressed)
                {
                    return false;
                }
            }


            // The jump press is not taken as a jump when it also counts as buying a priced nearby
            // item, picking up a free one, or talking to a nearby NPC.
            if (InventoryItemEntityNearby && InventoryItemEntityNearby.GetPrice() > 0 && _PlayerInput.BuyItemButtonPressed)
            {
                return false;
            }

            if (InventoryItemEntityNearby && InventoryItemEntityNearby.GetPrice() == 0 && _PlayerInput.PickUpItemButtonPressed)
            {
                return false;
            }

            if (NPCEntityNearby && _PlayerInput.NPCTalkButtonPressed)
            {
                return false;
            }

            // Falls through to a jump only after all the shared-button cases are ruled out.
            SetAnimState(eAnimState.jump_up);
            return true;
        }

        return false;
    }

    // ! -------------------------------------------------------
    // !
    private bool Update_ItemInHand_LightAttackButtonPressed()
    {
        // Executing a nearby enemy takes priority over any weapon action.
        if (ExecutableEntityNearby)
        {
            SetAnimState(eAnimState.execute);
            return true;
        }

        // Without a usable weapon in hand, the light attack does nothing and returns false.
        if (WeaponItemInHand && WeaponItemInHandUsable)
        {
            // Push
            if (WeaponItemInHandEntity.IsRangedWeapon())
            {
                // Ranged weapons first look for an enemy within pushing reach: the weapon's
                // diameter, but never less than 0.8.
                SetEnemyWillBeDamaged(false,
                                      Mathf.Max(0.8f, WeaponItemInHandEntity._Diameter),
                                      0.0f, false, 0.0f, 0.0f, false);

                if (EnemyWillBeDamaged != null)
                {
                    // Unstoppable enemies cannot be pushed, so the press falls through to the
                    // weapon's normal attack.
                    if (EnemyWillBeDamaged.IsUnstoppable() == false)
                    {
                        {
                            // last push was at ...
                            bool b = true;
                            // LastPushTime marks the start of a push chain and is not updated by
                            // pushes inside the 2-second window. Trace: pushes at t = 0, 0.5, 1.0
                            // and 1.5 give counts 0 to 3 and all push. A press at t = 1.8 makes
                            // the count 4, so it attacks instead. After t = 2 the count resets and
                            // a new chain starts.
                            if (LastPushTime + 2.0f > Time.time)
                            {
                                NumPushInRow++;
                                b = false;
                            }
                            else
                            {
                                NumPushInRow = 0;
                            }

                            if (NumPushInRow < 4)
                            {
                                if (b)
                                {
                                    LastPushTime = Time.time;
                                }

                                SetAnimState(eAnimState.push);
                                return true;
                            }
                        }
                    }
                }
            }

            // Thrown weapon types play the throw animation, and every other weapon plays its
            // attack.
            switch (WeaponItemInHandEntity._ItemType)
            {
                case ItemEntity.eItemType.throwable_light:
                case ItemEntity.eItemType.throwable_heavy:
                case ItemEntity.eItemType.molotov:
                case ItemEntity.eItemType.frag_grenade:
                case ItemEntity.eItemType.gas_grenade:
                case ItemEntity.eItemType.acid_bottle:
                    SetAnimState(eAnimState.weapon_item_throw);
                    break;
                default:
                    SetAnimState(eAnimState.weapon_item_attack);
                    break;
            }

            return true;
        }

        return false;
    }

    private bool Update_ItemInHand_HeavyAttackButtonPressed()
    {
        // A weapon lying nearby takes priority: the held one is dropped, the nearby one becomes
        // the held weapon, and the pickup animation plays.
        if (WeaponItemEntityNearby)
        {
            if (WeaponItemInHandEntity)
            {
                DropWeaponItem();
            }

            {
                WeaponItemInHandEntity = WeaponItemEntityNearby;
            }

            // Checks the held weapon again after the swap, because the assignment may leave it
            // empty.
            if (WeaponItemInHandEntity)
            {
                SetAnimState(eAnimState.weapon_item_pickup);
                return true;
            }
        }
        else if (WeaponItemInHand && WeaponItemInHandUsable)
        {
            // With nothing to pick up, a usable held weapon is thrown instead.
            SetAnimState(eAnimState.weapon_item_throw);
            return true;
        }

        // Neither a nearby weapon nor a usable held weapon, so the press is not consumed.
        return false;
    }
    // !
    // ! -------------------------------------------------------
}
