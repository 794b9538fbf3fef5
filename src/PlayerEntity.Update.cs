/*
 * Runs the player's per-frame logic: it finds what is in reach (a player needing CPR, an
 * executable enemy, a weapon or inventory item, an NPC) and picks one target by distance. It then
 * drives the hold-to-fill bars that pick up, buy or talk, and applies trait and passive-item
 * effects. Prompt visibility is gathered in local flags during the scan and written to the widgets
 * once near the end, after the bottom panel is chosen by a fixed priority. base.Update runs in the
 * middle, after the interaction and healing steps and before the attached UI is moved to follow
 * the player. The remaining steps handle status panel pages, spell slot assignment, discarding
 * items and spell cooldowns, and the frame ends with the block-and-roll input check.
 */
using UnityEngine;
using System;
using Rewired;

public partial class PlayerEntity : CharacterEntity
{
  /// <summary>
  /// Most nearby-target fields are cleared at the top and found again below.
  /// InventoryItemEntityNearby and NPCEntityNearby are the exception: they are kept from the
  /// previous frame. They are only nulled when inputs are blocked, and only searched again when the
  /// player is idle or moving.
  /// </summary>
  protected override void Update()
  {
    // With a time scale of zero the whole frame is skipped, including base.Update, input polling
    // and repositioning of the attached UI, so every prompt keeps the state it had when the pause
    // began.
    if (Time.timeScale == 0.0f)
    {
      return;
    }
    // These flags only collect which prompts should show. They are written to the widgets at the
    // end, so each of those widgets gets exactly one SetVisible call per frame, whatever path the
    // scan takes.
    bool NPCTalkButton_Visible = false;
    bool InventoryPickUpButton_Visible = false;
    bool InventoryBuyButton_Visible = false;
    bool InventoryNotBuyableSign_Visible = false;
    bool InventoryNotPickableSign_Visible = false;
    // Cleared every frame. Unless a call made before the check after base.Update sets it back to
    // true, the spell panel is hidden at that check.
    PlayerSpellPanelShouldBeVisible = false;

    WeaponItemEntityNearby = null;
    WeaponPickUpButtonUI.SetVisible(false);

    CPRNeededEntityNearby = null;
    // Only the button at CPRButtonIdx is hidden here, and it is shown again below when someone
    // needing CPR is in range.
    CPRButtonUIs[CPRButtonIdx].SetVisible(false);

    ExecutableEntityNearby = null;
    ExecutionButtonUI.SetVisible(false);

    InventoryNotBuyableOrPickableEntityNearby = null;

    // Stays invalid when nothing is shown in the bottom panel. This value is what gets passed to
    // ChangeActiveStatusPanel when the status panel button is pressed later in the frame.
    InventoryPickUpBottomPanelItemType = ItemEntity.eItemType.invalid;

    if (_PlayerInput != null)
    {
      // While a modal UI is up or the game is lost, the input object is cleared instead of updated
      // from the devices.
      if (GameManager._Instance.ModalUIVisible || GameManager._Instance.Lost)
      {
        _PlayerInput.Clear();
      }
      else
      {
        _PlayerInput.UpdatePlayerInput();
      }
    }

    // Prompts and the pickup, buy and talk logic run only when none of these blocks apply: a modal
    // UI or loss (which also closes the status panel), the visible spell panel, the status panel
    // on its inventory page, or the player being held by a special attacker, dead, or with a
    // counter-attack start time set.
    bool can_use_panel_and_inputs = true;
    if (GameManager._Instance.ModalUIVisible || GameManager._Instance.Lost)
    {
      can_use_panel_and_inputs = false;
      CloseStatusPanel();
    }
    else if (PlayerSpellPanel.IsVisible())
    {
      can_use_panel_and_inputs = false;
    }
    else if (StatusPanelVisible && StatusPanel.GetActivePanel() == PlayerStatusPanel.eStatusPanel.inventory_items)
    {
      can_use_panel_and_inputs = false;
    }
    else if (this.SpecialAttackerEnemy != null || _CurrentHP <= 0.0f || CounterAttackButtonStartTime > 0.0f)
    {
      can_use_panel_and_inputs = false;
    }

    if (can_use_panel_and_inputs)
    {
      // CPR targets are searched within 1.2 units only while idle or moving; in any other
      // animation state the button hidden above stays hidden.
      if (_AnimState == eAnimState.idle || _AnimState == eAnimState.move)
      {
        this.CPRNeededEntityNearby = FindCPRNeededPlayerNearby(1.2f);
        if (this.CPRNeededEntityNearby != null)
        {
          CPRButtonUIs[CPRButtonIdx].SetVisible(true);
        }
      }
    }

    // check traits
    if (GetTrait(eTrait.ornithophobia) && HasBuff(eBuffType.disorientation) == false)
    {
      if (FindClosestEnemy_ornithophobia(4.0f, this.transform.position) != null)
      {
        DamageableEntity.BuffProperty buff_prop = new DamageableEntity.BuffProperty();
        buff_prop.Clear();
        buff_prop.BuffType = eBuffType.disorientation;

        // parameters should be setup before calling other methods
        buff_prop.BuffFullSec = 10.0f;
        // A zero period, with both start times set to the current frame, and the player recorded
        // as the source of its own 10-second buff.
        buff_prop.BuffPeriodSec = 0.0f;
        buff_prop.EntityWhoAddedBuff = this;
        buff_prop.StartTimeFull = Time.time;
        buff_prop.StartTimePeriod = Time.time;
        buff_prop.Singleton = true;

        // Sprint is stopped before the disorientation starts.
        StopBuffByType(eBuffType.sprint);
        StartBuff(buff_prop);
      }
    }

    // Clearing both while blocked also leaves the remembered previous item and NPC null on the
    // next frame. The hold bars therefore reset when interaction becomes possible again.
    if (can_use_panel_and_inputs == false)
    {
      InventoryItemEntityNearby = null;
      NPCEntityNearby = null;
    }
    else
    {
      // check if we can execute someone by button pressing
      ExecutableEntityNearby = FindExecutableEnemyInRange();
      // The execution button is placed on the found enemy. Because it was hidden at the top, it
      // vanishes on the first frame no enemy qualifies; unlike items, this search runs in any
      // animation state.
      if (ExecutableEntityNearby != null)
      {
        ExecutionButtonUI.transform.position = ExecutableEntityNearby.transform.position;
        ExecutionButtonUI.SetVisible(true);
      }

      if (_AnimState == eAnimState.idle || _AnimState == eAnimState.move)
      {
        // Weapon items are searched within 0.7 units only while idle or moving. The second
        // argument is whether _UsableItems is empty.
        WeaponItemEntityNearby = FindWeaponItemNearby(0.7f, (_UsableItems.Length == 0));
      }
      else
      {
        WeaponItemEntityNearby = null;
      }

      if (_AnimState == eAnimState.idle || _AnimState == eAnimState.move)
      {
        // Last frame's NPC is kept to detect a change of target, which resets the talk bar further
        // down.
        NPCEntity npc_entity_nearby = NPCEntityNearby;
        NPCEntityNearby = FindNPCNearby(1.5f);

        // Check for inventory item
        ItemEntity prev_inventory_item_nearby = InventoryItemEntityNearby;
        // Inventory items use the same 0.7-unit radius as weapons; the previous item is kept for
        // the same bar-reset check.
        InventoryItemEntityNearby = FindInventoryItemNearby(0.7f);

        // Weapon Item or Inventory Item?
        // Put priority at Item which is closer to the player.
        // First check if there is a weapon item close to player, next choose the one which is closer to player between weapon item and inventory item.
        if (WeaponItemEntityNearby != null && InventoryItemEntityNearby != null)
        {
          // Distances are taken on the XZ plane and compared squared, so height is ignored and no
          // square root is needed. On a tie the inventory item is dropped, since only a strictly
          // closer inventory item wins: both at a squared distance of 0.25 keeps the weapon.
          Vector2 pos_diff_weapon_item = new Vector2(WeaponItemEntityNearby.transform.position.x - this.transform.position.x, WeaponItemEntityNearby.transform.position.z - this.transform.position.z);
          float dist_sqr_weapon = pos_diff_weapon_item.sqrMagnitude;
          Vector2 pos_diff_inventory_item = new Vector2(InventoryItemEntityNearby.transform.position.x - this.transform.position.x, InventoryItemEntityNearby.transform.position.z - this.transform.position.z);
          float dist_sqr_inventory = pos_diff_inventory_item.sqrMagnitude;
          if (dist_sqr_inventory < dist_sqr_weapon)
          {
            WeaponItemEntityNearby = null;
          }
          else
          {
            InventoryItemEntityNearby = null;
          }
        }

        // Weapon item or NPC?
        // Put priority at weapon item or inventory item which is nearer the player rather than NPCs.
        if (NPCEntityNearby != null)
        {
          if (WeaponItemEntityNearby != null || InventoryItemEntityNearby != null)
          {
            ItemEntity nearby_item = null;
            // After the step above, at most one of the weapon and inventory item is still set, so
            // this picks whichever remains.
            if (WeaponItemEntityNearby != null)
            {
              nearby_item = WeaponItemEntityNearby;
            }
            else
            {
              nearby_item = InventoryItemEntityNearby;
            }

            Vector2 pos_diff_npc = new Vector2(NPCEntityNearby.transform.position.x - this.transform.position.x, NPCEntityNearby.transform.position.z - this.transform.position.z);
            // The NPC's squared distance gets 0.25 added, biasing the choice toward items. An NPC
            // at 1.0 units gives 1.0 + 0.25 = 1.25, so an item at 1.1 units (1.21) still wins and
            // the NPC is dropped. The loser is nulled so only one prompt remains.
            float dist_sqr_npc = pos_diff_npc.sqrMagnitude + 0.25f;
            Vector2 pos_diff_item = new Vector2(nearby_item.transform.position.x - this.transform.position.x, nearby_item.transform.position.z - this.transform.position.z);
            float dist_sqr_item = pos_diff_item.sqrMagnitude;
            if (dist_sqr_item <= dist_sqr_npc)
            {
              NPCEntityNearby = null;
            }
            else
            {
              WeaponItemEntityNearby = null;
              InventoryItemEntityNearby = null;
            }
          }
        }

        if (InventoryItemEntityNearby != null)
        {
          bool can_pickup_or_buy_item = IsInventoryItemNearbyPickable(InventoryItemEntityNearby);
          // An item that can't be picked up or bought still gets its sign and bottom panel text.
          // It is then moved into InventoryNotBuyableOrPickableEntityNearby and
          // InventoryItemEntityNearby is nulled, so the pickup and buy block below is skipped for
          // it.
          if (can_pickup_or_buy_item == false)
          {
            // A price above zero shows the not-buyable sign; a free item shows the not-pickable
            // sign.
            if (InventoryItemEntityNearby.GetPrice() > 0)
            {
              InventoryNotBuyableSign_Visible = true;
            }
            else
            {
              InventoryNotPickableSign_Visible = true;
            }
            // Cloth and the listed default player items go through SetComplexItem with the player
            // id; every other type gets a plain name, colour and description.
            if (InventoryItemEntityNearby._ItemType == ItemEntity.eItemType.cloth || InventoryItemEntityNearby._ItemType == ItemEntity.eItemType.default_player_item_guitar || InventoryItemEntityNearby._ItemType == ItemEntity.eItemType.default_player_item_wheelchair || InventoryItemEntityNearby._ItemType == ItemEntity.eItemType.default_player_item_belt || InventoryItemEntityNearby._ItemType==ItemEntity.eItemType.default_player_item_crutch)
            {
              InventoryPickUpBottomPanel.SetComplexItem(_PlayerId, InventoryItemEntityNearby);
            }
            else
            {
              InventoryPickUpBottomPanel.SetItem(InventoryItemEntityNearby.GetLocalizedItemName(_PlayerId), InventoryItemEntityNearby.GetItemNameColor(), InventoryItemEntityNearby.GetLocalizedItemDescription(_PlayerId));
            }
            InventoryPickUpBottomPanelItemType = InventoryItemEntityNearby._ItemType;
            InventoryNotBuyableSignUI.transform.position = InventoryItemEntityNearby.transform.position;
            InventoryNotPickableSignUI.transform.position = InventoryItemEntityNearby.transform.position;
            InventoryBuyButtonUI.transform.position = InventoryItemEntityNearby.transform.position;
            InventoryPickUpButtonUI.transform.position = InventoryItemEntityNearby.transform.position;
            InventoryPickUpOrBuyButtonBar.transform.position = InventoryItemEntityNearby.transform.position;
            InventoryNotBuyableOrPickableEntityNearby = InventoryItemEntityNearby;
            InventoryItemEntityNearby = null;
          }
        }

        if (InventoryItemEntityNearby != null)
        {
          // InventoryItemPickUpOrBuyButtonReleased is false right after a completed pickup or buy.
          // It only turns true again on a frame with neither hold input active. Keeping the button
          // held after taking one item therefore neither shows the prompt nor fills the bar for
          // the next one.
          if (InventoryItemPickUpOrBuyButtonReleased)
          {
            if (InventoryItemEntityNearby.GetPrice() > 0)
            {
              InventoryBuyButton_Visible = true;
            }
            else
            {
              InventoryPickUpButton_Visible = true;
            }
            if (InventoryItemEntityNearby._ItemType == ItemEntity.eItemType.cloth || InventoryItemEntityNearby._ItemType == ItemEntity.eItemType.default_player_item_guitar || InventoryItemEntityNearby._ItemType == ItemEntity.eItemType.default_player_item_wheelchair || InventoryItemEntityNearby._ItemType == ItemEntity.eItemType.default_player_item_belt || InventoryItemEntityNearby._ItemType == ItemEntity.eItemType.default_player_item_crutch)
            {
              InventoryPickUpBottomPanel.SetComplexItem(_PlayerId, InventoryItemEntityNearby);
            }
            else
            {
              InventoryPickUpBottomPanel.SetItem(InventoryItemEntityNearby.GetLocalizedItemName(_PlayerId), InventoryItemEntityNearby.GetItemNameColor(), InventoryItemEntityNearby.GetLocalizedItemDescription(_PlayerId));
            }
            InventoryPickUpBottomPanelItemType = InventoryItemEntityNearby._ItemType;
            InventoryBuyButtonUI.transform.position = InventoryItemEntityNearby.transform.position;
            InventoryPickUpButtonUI.transform.position = InventoryItemEntityNearby.transform.position;
            InventoryPickUpOrBuyButtonBar.transform.position = InventoryItemEntityNearby.transform.position;
          }

          // Moving to a different item throws away any progress made on the previous one.
          if (InventoryItemEntityNearby != prev_inventory_item_nearby)
          {
            InventoryPickUpOrBuyButtonBar.Reset();
          }

          // A free item fills the bar completely on the first held frame and hides the pickup
          // button at once.
          if (InventoryItemEntityNearby.GetPrice() == 0 && _PlayerInput != null && _PlayerInput.PickUpItemButtonPressedAndHold && (StatusPanelVisible == false || StatusPanel.GetActivePanel() != PlayerStatusPanel.eStatusPanel.inventory_items))
          {
            if (InventoryItemPickUpOrBuyButtonReleased)
            {
              InventoryPickUpOrBuyButtonBar.AddPercentDirectly(100f);
              InventoryPickUpButton_Visible = false;
            }
          }
          else if (InventoryItemEntityNearby.GetPrice() > 0 && _PlayerInput != null && _PlayerInput.BuyItemButtonPressedAndHold && (StatusPanelVisible == false || StatusPanel.GetActivePanel() != PlayerStatusPanel.eStatusPanel.inventory_items))
          {
            if (InventoryItemPickUpOrBuyButtonReleased)
            {
              // Priced items fill by 600 times the frame time on each held frame, e.g. 10 per
              // frame at 60 frames per second, so buying needs a sustained hold.
              InventoryPickUpOrBuyButtonBar.AddPercentDirectly(600f * Time.deltaTime);
            }
          }
          else
          {
            // Any frame without a matching hold marks the button as released and empties the bar.
            InventoryItemPickUpOrBuyButtonReleased = true;
            InventoryPickUpOrBuyButtonBar.Reset();
          }

          // The pickup or purchase completes once the bar is full and no inventory slide is
          // running. Clearing the released flag first stops the next frame from repeating it.
          if (InventoryPickUpOrBuyButtonBar.IsFilledUp() && InventorySliding == false)
          {
            InventoryItemPickUpOrBuyButtonReleased = false;

            if (InventoryItemEntityNearby.GetPrice() > 0)
            {
              int money = InventoryItemEntityNearby.GetPrice();
              if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_vip_card))
              {
                // The VIP card ability takes 20 percent off, rounded to the nearest integer: a
                // price of 13 gives 10.4, charged as 10.
                money = Mathf.RoundToInt(money * 0.8f);
                PlayEffect("ability_vip_card", GetFacingRight(), true);
              }
              DecreaseBadgeMondey(money);
              // Clearing the price after paying means later GetPrice checks on this item no longer
              // treat it as priced.
              InventoryItemEntityNearby.ClearPrice();

              if (InventoryItemEntityNearby._ItemType == ItemEntity.eItemType.pet_item)
              {
                if (GetTrait(eTrait.animal_saver))
                {
                  // With the animal_saver trait, two extra pets of the same PetType are created at
                  // the origin under MapData. Each is initialised, registered in the map's item
                  // list and put straight into the inventory.
                  for (int i = 0; i < 2; ++i)
                  {
                    GameObject go = GameManager._Instance.CreateGameObject(GameManager._Instance.GetPetPrefab(InventoryItemEntityNearby.PetType), Vector3.zero, Quaternion.identity, GameManager.eParentType.mapdata, this.MapData);
                    ItemEntity entity = go.GetComponent<ItemEntity>();
                    entity.Initialize();
                    this.MapData.GetItems().Add(entity);
                    this.AddInventoryItem(entity);
                  }
                }
              }
              else if (InventoryItemEntityNearby._ItemType == ItemEntity.eItemType.pendant_inventory_item)
              {
                if (GetTrait(eTrait.antiquarian))
                {
                  for (int i = 0; i < 2; ++i)
                  {
                    GameObject go = GameManager._Instance.CreateGameObject(GameManager._Instance.GetPendantPrefab(InventoryItemEntityNearby.PassiveType), Vector3.zero, Quaternion.identity, GameManager.eParentType.mapdata, this.MapData);
                    ItemEntity entity = go.GetComponent<ItemEntity>();
                    entity.Initialize();
                    this.MapData.GetItems().Add(entity);
                    this.AddInventoryItem(entity);
                  }

                  // The two extra pendants from antiquarian cost half the current HP, e.g. 80
                  // becomes 40. Max HP and the statistics panel are refreshed afterwards.
                  _CurrentHP = 0.5f * _CurrentHP;
                  RefreshMaxHPAndStatisticsPanel();
                }
              }
              else if (InventoryItemEntityNearby._ItemType == ItemEntity.eItemType.food)
              {
                if (GetTrait(eTrait.prepper))
                {
                  for (int i = 0; i < 5; ++i)
                  {
                    GameObject go_prefab = null;
                    // Integer Random.Range excludes its upper bound, so 0 to 2 picks small, medium
                    // or big food with equal odds, then a random prefab from that tier; the
                    // prepper trait adds five such items.
                    switch (UnityEngine.Random.Range(0, 3))
                    {
                      case 0:
                        go_prefab = GameManager._Instance._Items_food_small_hp[UnityEngine.Random.Range(0, GameManager._Instance._Items_food_small_hp.Length)];
                        break;
                      case 1:
                        go_prefab = GameManager._Instance._Items_food_medium_hp[UnityEngine.Random.Range(0, GameManager._Instance._Items_food_medium_hp.Length)];
                        break;
                      case 2:
                        go_prefab = GameManager._Instance._Items_food_big_hp[UnityEngine.Random.Range(0, GameManager._Instance._Items_food_big_hp.Length)];
                        break;
                    }
                    GameObject go = GameManager._Instance.CreateGameObject(go_prefab, Vector3.zero, Quaternion.identity, GameManager.eParentType.mapdata, this.MapData);
                    ItemEntity entity = go.GetComponent<ItemEntity>();
                    entity.Initialize();
                    this.MapData.GetItems().Add(entity);
                    this.AddInventoryItem(entity);
                  }
                }
              }
            }

            if (InventoryItemEntityNearby.IsWeaponItem())
            {
              // A weapon taken through the inventory path replaces the weapon in hand, which is
              // dropped first.
              if (WeaponItemInHandEntity != null)
              {
                DropWeaponItem();
              }

              WeaponItemInHandEntity = InventoryItemEntityNearby;
              if (WeaponItemInHandEntity != null)
              {
                SetAnimState(eAnimState.weapon_item_pickup);
              }
            }
            else
            {
              // Anything else becomes the inventory item in hand while the pickup animation plays.
              InventoryItemInHandEntity = InventoryItemEntityNearby;

              SetAnimState(eAnimState.inventory_item_pickup);

              if (InventoryItemEntityNearby._ItemType == ItemEntity.eItemType.blueprint_item)
              {
                // A blueprint is reported to GameManager once. Every other player on this map then
                // gets a separately created copy in their inventory, and the acquired blueprints
                // are written to the book last.
                GameManager._Instance.OnBluePrintPickedUp(InventoryItemEntityNearby.BluePrintCategory, InventoryItemEntityNearby.BluePrintType);

                foreach (PlayerEntity other_player in this.MapData._Players)
                {
                  if (other_player == this)
                  {
                    continue;
                  }
                  GameObject go = GameManager._Instance.CreateGameObject(GameManager._Instance.GetBluePrintPrefab(InventoryItemEntityNearby.BluePrintCategory, InventoryItemEntityNearby.BluePrintType), Vector3.zero, Quaternion.identity, GameManager.eParentType.mapdata, this.MapData);
                  ItemEntity entity = go.GetComponent<ItemEntity>();
                  entity.Initialize();
                  this.MapData.GetItems().Add(entity);
                  other_player.AddInventoryItem(entity);
                }

                GameManager._Instance.WriteAcquiredBluePrintsToBook(false);
              }
            }
          }
        }

        if (NPCEntityNearby != null)
        {
          // The talk prompt follows the same released-flag rule as items: once a talk has started,
          // the prompt stays hidden until the talk button is let go.
          if (NPCTalkButtonReleased)
          {
            NPCTalkButton_Visible = true;
            InventoryPickUpBottomPanel.SetItem(NPCEntityNearby.GetLocalizedNPCName(), Color.yellow, NPCEntityNearby.GetLocalizedNPCDescription());
            NPCTalkButtonUI.transform.position = NPCEntityNearby.transform.position;
            NPCTalkButtonBar.transform.position = NPCEntityNearby.transform.position;
          }

          // A different NPC than last frame resets the talk bar.
          if (npc_entity_nearby != NPCEntityNearby)
          {
            NPCTalkButtonBar.Reset();
          }

          if (_PlayerInput != null && _PlayerInput.NPCTalkButtonPressedAndHold && (StatusPanelVisible == false || StatusPanel.GetActivePanel() != PlayerStatusPanel.eStatusPanel.inventory_items))
          {
            if (NPCTalkButtonReleased)
            {
              // The talk bar fills by 600 times the frame time per held frame; releasing the
              // button resets it below.
              NPCTalkButtonBar.AddPercentDirectly(600f * Time.deltaTime);
            }
          }
          else
          {
            NPCTalkButtonReleased = true;
            NPCTalkButtonBar.Reset();
          }

          if (NPCTalkButtonBar.IsFilledUp())
          {
            NPCTalkButtonReleased = false;
            NPCEntityNearby.DoNPCInteraction(this);
            NPCEntityNearby = null;    // once interaction with an NPC starts, make it null so the NPC talk button doesn't show up again
          }
        }
      }
    }

    // The bottom panel shows one thing, chosen in this order: weapon item, NPC, pickable inventory
    // item, then an item that can't be taken. In each case it is shown only while idle and hidden
    // in every other animation state.
    if (WeaponItemEntityNearby != null)
    {
      WeaponPickUpButtonUI.transform.position = WeaponItemEntityNearby.transform.position;
      WeaponPickUpButtonUI.SetVisible(true);

      if (_AnimState == eAnimState.idle)
      {
        // Only the weapon case sets the panel text here; the other cases rely on the text written
        // during the scan. The weapon's type becomes the one later passed to the status panel.
        InventoryPickUpBottomPanel.SetPickupTextStyle(ItemBottomPanel.ePickupTextStyle.weapon);
        InventoryPickUpBottomPanel.SetItem(WeaponItemEntityNearby.GetLocalizedItemName(_PlayerId), WeaponItemEntityNearby.GetItemNameColor(), WeaponItemEntityNearby.GetLocalizedItemDescription(_PlayerId));
        InventoryPickUpBottomPanel.SetVisible(true);
        InventoryPickUpBottomPanelItemType = WeaponItemEntityNearby._ItemType;
      }
      else
      {
        InventoryPickUpBottomPanel.SetVisible(false);
      }
    }
    else if (NPCEntityNearby != null)
    {
      if (_AnimState == eAnimState.idle)
      {
        InventoryPickUpBottomPanel.SetPickupTextStyle(NPCEntityNearby.GetPickupTextStyle());
        // The NPC panel shows only when the talk prompt does, so it hides while the talk released
        // flag is false.
        InventoryPickUpBottomPanel.SetVisible(NPCTalkButton_Visible);
      }
      else
      {
        InventoryPickUpBottomPanel.SetVisible(false);
      }
    }
    else if (InventoryItemEntityNearby != null)
    {
      if (_AnimState == eAnimState.idle)
      {
        // For pickable items the panel follows the buy or pickup button flag. When a free item was
        // just taken, that flag was cleared above, so the panel hides as well.
        if (InventoryItemEntityNearby.GetPrice() > 0)
        {
          InventoryPickUpBottomPanel.SetPickupTextStyle(ItemBottomPanel.ePickupTextStyle.buyable_item);
          InventoryPickUpBottomPanel.SetVisible(InventoryBuyButton_Visible);
        }
        else
        {
          InventoryPickUpBottomPanel.SetPickupTextStyle(ItemBottomPanel.ePickupTextStyle.free_item);
          InventoryPickUpBottomPanel.SetVisible(InventoryPickUpButton_Visible);
        }
      }
      else
      {
        InventoryPickUpBottomPanel.SetVisible(false);
      }
    }
    else if(InventoryNotBuyableOrPickableEntityNearby != null)
    {
      if (_AnimState == eAnimState.idle)
      {
        if (InventoryNotBuyableOrPickableEntityNearby.GetPrice() > 0)
        {
          InventoryPickUpBottomPanel.SetPickupTextStyle(ItemBottomPanel.ePickupTextStyle.not_buyable_item);
          InventoryPickUpBottomPanel.SetVisible(true);
        }
        else
        {
          InventoryPickUpBottomPanel.SetPickupTextStyle(ItemBottomPanel.ePickupTextStyle.not_pickable_free_item);
          InventoryPickUpBottomPanel.SetVisible(true);
        }
      }
      else
      {
        InventoryPickUpBottomPanel.SetVisible(false);
      }
    }
    else
    {
      InventoryPickUpBottomPanel.SetVisible(false);
    }

    InventoryBuyButtonUI.SetVisible(InventoryBuyButton_Visible);
    InventoryPickUpButtonUI.SetVisible(InventoryPickUpButton_Visible);
    // The shared bar shows whenever either the buy or the pickup button does.
    InventoryPickUpOrBuyButtonBar.SetVisible(InventoryPickUpButton_Visible || InventoryBuyButton_Visible);

    NPCTalkButtonUI.SetVisible(NPCTalkButton_Visible);
    NPCTalkButtonBar.SetVisible(NPCTalkButton_Visible);

    InventoryNotBuyableSignUI.SetVisible(InventoryNotBuyableSign_Visible);
    InventoryNotPickableSignUI.SetVisible(InventoryNotPickableSign_Visible);

    // Healing pauses while players are moved to the next scene. Each timer fires once more than 2
    // seconds have passed since it last fired, and it is reset even when no healing happens: a
    // fire at 10.0 makes the next one the first frame after 12.0.
    if (GameManager._Instance.MovePlayersToNextSceneInProgress == false)
    {
      if (GetTrait(eTrait.natural_healer))
      {
        if (LastTime_eTrait_natural_healer + 2.0f < Time.time)
        {
          LastTime_eTrait_natural_healer = Time.time;
          if (_CurrentHP > 0.0f)
          {
            Heal(1.0f);
          }
        }
      }

      if (HasPassiveItem(ItemEntity.ePassiveType.blood_bag))
      {
        if (LastTime_ePassiveType_blood_bag + 2.0f < Time.time)
        {
          LastTime_ePassiveType_blood_bag = Time.time;
          // The blood bag heals only a living player below 30 HP, one point per firing.
          if (_CurrentHP > 0.0f && _CurrentHP < 30.0f)
          {
            Heal(1.0f);
          }
        }
      }
    }

    // base.Update runs after all interaction and healing logic and before the UI below is moved to
    // the player's position.
    base.Update();

    if (PlayerSpellPanelShouldBeVisible == false)
    {
      PlayerSpellPanel.SetSpellPanelVisible(false);
    }

    // Both pointers use the same facing-dependent offset.
    this.PlayerPointer.transform.position = this.transform.position + (GetFacingRight() ? this.PlayerPointerDelta : this.PlayerPointerDeltaFacingLeft);
    this.PlayerPointerMulti.transform.position = this.transform.position + (GetFacingRight() ? this.PlayerPointerDelta : this.PlayerPointerDeltaFacingLeft);

    PlayerSpellPanel.transform.position = this.transform.position;

    this.SpeechBubble.transform.position = this.transform.position + this.SpeechBubbleDelta;

    SpecialAttackButtonBar.transform.position = this.transform.position ;

    foreach (Entity e in SpecialAttackButtonUIs)
    {
      e.transform.position = this.transform.position;
    }

    // The CPR sign hangs off the pointer just positioned, so it has to come after that step.
    CPRSignUI.transform.position = this.PlayerPointer.transform.position + CPRSignUIDelta;

    // The CPR bar and every CPR button use the same anchor priority: the entity receiving CPR,
    // else the one needing it nearby, else the player. Each uses that entity's own facing and
    // offsets.
    if (CPRInProgressEntity != null)
    {
      CPRButtonBar.transform.position = CPRInProgressEntity.transform.position + (CPRInProgressEntity.GetFacingRight() ? CPRInProgressEntity.CPRButtonUIDelta : CPRInProgressEntity.CPRButtonUIDeltaFacingLeft);
    }
    else if (this.CPRNeededEntityNearby != null)
    {
      CPRButtonBar.transform.position = this.CPRNeededEntityNearby.transform.position + (this.CPRNeededEntityNearby.GetFacingRight() ? this.CPRNeededEntityNearby.CPRButtonUIDelta : this.CPRNeededEntityNearby.CPRButtonUIDeltaFacingLeft);
    }
    else
    {
      CPRButtonBar.transform.position = this.transform.position + (GetFacingRight() ? this.CPRButtonUIDelta : this.CPRButtonUIDeltaFacingLeft);
    }

    for (int i = 0; i < this.CPRButtonUIs.Count; ++i)
    {
      Entity e = this.CPRButtonUIs[i];
      if (CPRInProgressEntity != null)
      {
        e.transform.position = CPRInProgressEntity.transform.position + (CPRInProgressEntity.GetFacingRight() ? CPRInProgressEntity.CPRButtonUIDelta : CPRInProgressEntity.CPRButtonUIDeltaFacingLeft);
      }
      else if (this.CPRNeededEntityNearby != null)
      {
        e.transform.position = this.CPRNeededEntityNearby.transform.position + (this.CPRNeededEntityNearby.GetFacingRight() ? this.CPRNeededEntityNearby.CPRButtonUIDelta : this.CPRNeededEntityNearby.CPRButtonUIDeltaFacingLeft);
      }
      else
      {
        e.transform.position = this.transform.position + (GetFacingRight() ? this.CPRButtonUIDelta : this.CPRButtonUIDeltaFacingLeft);
      }
    }

    for (int i = 0; i < this.CPRReadyButtonUIs.Count; ++i)
    {
      Entity e = this.CPRReadyButtonUIs[i];
      if (CPRInProgressEntity != null)
      {
        e.transform.position = CPRInProgressEntity.transform.position + (CPRInProgressEntity.GetFacingRight() ? CPRInProgressEntity.CPRButtonUIDelta : CPRInProgressEntity.CPRButtonUIDeltaFacingLeft);
      }
      else if (this.CPRNeededEntityNearby != null)
      {
        e.transform.position = this.CPRNeededEntityNearby.transform.position + (this.CPRNeededEntityNearby.GetFacingRight() ? this.CPRNeededEntityNearby.CPRButtonUIDelta : this.CPRNeededEntityNearby.CPRButtonUIDeltaFacingLeft);
      }
      else
      {
        e.transform.position = this.transform.position + (GetFacingRight() ? this.CPRButtonUIDelta : this.CPRButtonUIDeltaFacingLeft);
      }
    }

    CounterAttackButtonUI.transform.position = this.transform.position;

    if (_PlayerInput != null && _PlayerInput.StatusPanelButtonPressed)
    {
      // Before toggling, the active page is chosen from the item type last shown in the bottom
      // panel, which is invalid when nothing was shown. The panel is then flipped and the on/off
      // sound plays.
      ChangeActiveStatusPanel(InventoryPickUpBottomPanelItemType);

      StatusPanelVisible = !StatusPanelVisible;
      StatusPanel.SetPanelVisible(StatusPanelVisible);

      SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "panel_on_off", true, true, false);
    }

    // Page changes and per-page sliding only happen while the panel is open; with it closed, only
    // usable items are slid.
    if (_PlayerInput != null && StatusPanelVisible)
    {
      if (_PlayerInput.PrevPagePressed)
      {
        StatusPanel.SetActivePanelLeft();
        SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "panel_left_right", true, true, false);
      }
      else if (_PlayerInput.NextPagePressed)
      {
        StatusPanel.SetActivePanelRight();
        SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "panel_left_right", true, true, false);
      }

      switch (StatusPanel.GetActivePanel())
      {
        case PlayerStatusPanel.eStatusPanel.inventory_items:
          Update_InventoryItemsUsableSliding();
          break;
        case PlayerStatusPanel.eStatusPanel.passive_items:
          Update_InventoryItemsPassiveSliding();
          break;
        case PlayerStatusPanel.eStatusPanel.pets:
          Update_InventoryItemsPetSliding();
          break;
        case PlayerStatusPanel.eStatusPanel.pendants:
          Update_InventoryItemsPendantSliding();
          break;
        case PlayerStatusPanel.eStatusPanel.blueprints:
          Update_InventoryItemsBlueprintSliding();
          break;
        case PlayerStatusPanel.eStatusPanel.spells:
          Update_InventoryItemsSpellSliding();

          if (StatusPanel.IsSpellPanelInSpellSelectionMode() == false)
          {
            // Skill button 1 enters selection mode only when at least one spell exists. The press
            // doesn't assign a slot on this frame, because assignment lives in the other branch.
            if (_PlayerInput.SkillButton1Pressed && _InventoryItemsSpell != null && _InventoryItemsSpell.Count > 0)
            {
              StatusPanel.SetSpellSelectionMode(true);
            }
          }
          else
          {
            // In selection mode, skill buttons 1 to 4 pick slots 0 to 3. They are checked in that
            // order, so the lowest pressed button wins.
            int skill_idx = -1;
            if (_PlayerInput.SkillButton1Pressed)
            {
              skill_idx = 0;
            }
            else if (_PlayerInput.SkillButton2Pressed)
            {
              skill_idx = 1;
            }
            else if (_PlayerInput.SkillButton3Pressed)
            {
              skill_idx = 2;
            }
            else if (_PlayerInput.SkillButton4Pressed)
            {
              skill_idx = 3;
            }
            if (skill_idx >= 0)
            {
              // If the chosen spell already sits in a slot, that slot and its icons in all three
              // panels are cleared first, so a spell occupies one slot at a time. Moving a spell
              // from slot 2 to slot 0 empties slot 2; the spell is then assigned and selection
              // mode ends.
              for (int i = 0; i < this.SpellsSelection.Length; ++i)
              {
                if (this.SpellsSelection[i] == _InventoryItemsSpell[_InventoryItemsSpellIdx])
                {
                  PlayerTopPanel.ClearSelectedSpellIcon(i);
                  PlayerSpellPanel.ClearSelectedSpellIcon(i);
                  StatusPanel.ClearSelectedSpellIcon(i);
                  SpellsSelection[i] = null;
                  break;
                }
              }

              AddSpellToSpellsSelection(skill_idx, _InventoryItemsSpell[_InventoryItemsSpellIdx]);
              StatusPanel.SetSpellSelectionMode(false);
            }
          }
          break;
        default:
          break;
      }
    }
    else
    {
      Update_InventoryItemsUsableSliding();
    }

    if (_AnimState == eAnimState.idle || _AnimState == eAnimState.move)
    {
      // Discarding works only while idle or moving and never during an inventory slide. With the
      // panel open it drops the selected item of the active page; spells can only be dropped
      // outside selection mode, and the blueprint page drops nothing. With the panel closed it
      // drops the selected usable item.
      if (_PlayerInput != null && _PlayerInput.DiscardItemButtonPressed)
      {
        if (InventorySliding == false)
        {
          if (StatusPanelVisible)
          {
            switch (StatusPanel.GetActivePanel())
            {
              case PlayerStatusPanel.eStatusPanel.inventory_items:
                if (_InventoryItemsUsableUI != null && _InventoryItemsUsableUI.Count > 0)
                {
                  DropInventoryItem(_InventoryItemsUsable[_InventoryItemsUsableIdx]);
                }
                break;
              case PlayerStatusPanel.eStatusPanel.passive_items:
                if (_InventoryItemsPassiveUI != null && _InventoryItemsPassiveUI.Count > 0)
                {
                  DropInventoryItem(_InventoryItemsPassive[_InventoryItemsPassiveIdx]);
                }
                break;
              case PlayerStatusPanel.eStatusPanel.pets:
                if (_InventoryItemsPetUI != null && _InventoryItemsPetUI.Count > 0)
                {
                  DropInventoryItem(_InventoryItemsPet[_InventoryItemsPetIdx]);
                }
                break;
              case PlayerStatusPanel.eStatusPanel.pendants:
                if (_InventoryItemsPendantUI != null && _InventoryItemsPendantUI.Count > 0)
                {
                  DropInventoryItem(_InventoryItemsPendant[_InventoryItemsPendantIdx]);
                }
                break;
              default:
                if (StatusPanel.GetActivePanel() == PlayerStatusPanel.eStatusPanel.spells && StatusPanel.IsSpellPanelInSpellSelectionMode() == false)
                {
                  if (_InventoryItemsSpellUI != null &&  _InventoryItemsSpellUI.Count > 0)
                  {
                    DropInventoryItem(_InventoryItemsSpell[_InventoryItemsSpellIdx]);
                  }
                }
                break;
            }
          }
          else
          {
            if (_InventoryItemsUsableUI != null && _InventoryItemsUsableUI.Count > 0)
            {
              DropInventoryItem(_InventoryItemsUsable[_InventoryItemsUsableIdx]);
            }
          }
        }
      }
    }

    if (_InventoryItemsSpell != null)
    {
      for (int i = 0; i < _InventoryItemsSpell.Count; ++i)
      {
        if (_InventoryItemsSpell[i].SpellParameters.CoolDownTimer > 0.0f)
        {
          // Cooldowns count down in seconds scaled by a rate. During a spell boost the rate is
          // Constants.SpellBoostTimeMultiplier; otherwise it is the recharge statistic read as a
          // percentage, so a modified recharge of 150 takes 1.5 seconds off per second. The
          // fast-recharge test flag raises the rate to 100.
          float multiplier = Time.deltaTime;
          if (SpellBoostTimer > Time.time)
          {
            multiplier = Constants.SpellBoostTimeMultiplier * Time.deltaTime;
          }
          else
          {
            multiplier = 0.01f * GetModifiedPrimaryStatistic(ePrimaryStatistic.recharge, _SpellRechargeSpeed) * Time.deltaTime;
            if (GameManager._Instance.SpellFastRechargeTest)
            {
              multiplier = 100.0f * Time.deltaTime;
            }
          }
          _InventoryItemsSpell[i].SpellParameters.CoolDownTimer -= multiplier;
        }
        // The timer is clamped at zero so an overshoot on the last frame never leaves it negative.
        if (_InventoryItemsSpell[i].SpellParameters.CoolDownTimer < 0.0f)
        {
          _InventoryItemsSpell[i].SpellParameters.CoolDownTimer = 0.0f;
        }
      }
    }
    for (int i = 0; i < this.SpellsSelection.Length; ++i)
    {
      if (SpellsSelection[i] == null)
      {
        continue;
      }
      // Bars show how much of the cooldown has passed: a default of 10 with a timer of 4 gives 100
      // - 100 * 4 / 10 = 60 percent.
      float percent = 100f - 100f * SpellsSelection[i].SpellParameters.CoolDownTimer / SpellsSelection[i].SpellParameters.SpellProperty.CoolDownTimeDefault;
      PlayerTopPanel.SetSpellBarPercent(i, percent, true, false);
      // The spell panel's flag argument is true only when no CPR is in progress, no special
      // attacker holds the player, HP is above zero and no counter attack has started.
      PlayerSpellPanel.SetSpellBarPercent(i, percent, (CPRInProgressEntity == null && this.SpecialAttackerEnemy == null && _CurrentHP > 0.0f && CounterAttackButtonStartTime <= 0.0f), false);
    }
    // The status panel's spell bars are refreshed only when no inventory slide is running.
    if (InventorySliding == false)
    {
      StatusPanel.UpdateSpellBarPercents();
    }

    // Block and roll input is checked last, after every other input of this frame has been
    // handled.
    CheckPlayerInputBlockAndRoll();
  }
}
