/*
 * Runs a per-player blueprint screen where up to four players browse five catalogue tabs in a
 * 4-column grid and spend energy cells to unlock and upgrade blueprints. Awake builds four
 * PlayerPanel records and binds their widgets by looking up child objects by name. Activate pairs
 * each panel with the player whose id equals its index. Update then reads each panel's input and
 * drives a status machine whose transitions are finished by coroutines that wait for animator
 * states to end. When every visible panel is locked, or the back button is clicked, end animations
 * play and Deactivate drops the queued item prefabs from the chief NPC and returns control to
 * GameManager.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;


/// <summary>
/// Owns the four panels, the global input gate and the open and close sequence; each nested
/// PlayerPanel keeps one player's widgets, selection and popup state.
/// </summary>
public class BluePrintUI : MonoBehaviour
{
	/// <summary>
	/// The full_screen_canvas child found in Awake; Activate reconfigures its Canvas and plays its
	/// on animation, and DoEndAnim plays off on it.
	/// </summary>
	private GameObject _UIGfx;


	/// <summary>
	/// Receives the controller glyphs of the first player matched in Activate.
	/// </summary>
	private GameObject InfoBar;

	/// <summary>
	/// Sprite shown for blueprints that are not known yet, and the value every cell is reset to
	/// before SetBluePrintItemGraphics redraws it.
	/// </summary>
	public Sprite _EmptyInventoryIcon;

	/// <summary>
	/// Always four entries, indexed by player id 0 to 3, created in Awake whether or not a player
	/// is present.
	/// </summary>
	private List<PlayerPanel> PlayerPanels;

	/// <summary>
	/// Gate for Update: Activate sets it true at the end, and the close paths set it false as soon
	/// as the end sequence is scheduled, so no panel reacts while closing.
	/// </summary>
	private bool PlayerInputEnabled;

	/// <summary>
	/// Update handles only hidden, active, popup_panel and locked; in the pre_ and post_ states
	/// input is ignored while an animation runs. SetPanelStatus_off records hidden, not a separate
	/// value, and only equality tests are made on these values.
	/// </summary>
	public enum ePlayerPanelStatus
	{
		nothing = 0,
		hidden = 10,
		pre_active = 20,
		active = 30,
		pre_popup_panel = 34,
		popup_panel = 35,
		post_popup_panel = 36,
		locked = 40,
	};

	/// <summary>
	/// Hashed once so the many Animator.Play calls don't rehash strings each time.
	/// </summary>
	private static int _Hash_normal = Animator.StringToHash("normal");
	private static int _Hash_disabled = Animator.StringToHash("disabled");
	private static int _Hash_on = Animator.StringToHash("on");
	private static int _Hash_off = Animator.StringToHash("off");
	private static int _Hash_hide = Animator.StringToHash("hide");
	private static int _Hash_check_mark = Animator.StringToHash("check_mark");
	private static int _Hash_default = Animator.StringToHash("default");

	/// <summary>
	/// One player's side of the screen: the widget references bound in Awake, the player, progress
	/// and input bound in Activate, the tab and selection state, and the popup queue.
	/// </summary>
	private class PlayerPanel
	{
		/// <summary>
		/// Enum.GetValues returns these in ascending value order, so tab indices are weapons 0,
		/// clothes 1, spells 2, relics 3, abilities 4; changing the values reorders Tabs and
		/// NewTabSigns.
		/// </summary>
		public enum eBluePrintCategoryTab
		{
			weapons = 2000,
			clothes = 3000,
			spells = 4000,
			relics = 5000,
			abilities = 6000
		};

		public BluePrintUI _BluePrintUI;
		public PlayerEntity _PlayerEntity;
		public PlayerProgress _PlayerProgress;
		public PlayerInputRewired _PlayerInput;

		/// <summary>
		/// Created on first use by AddItemPrefabToDropList, filled on unlocks and free relics, and
		/// drained and cleared in Deactivate.
		/// </summary>
		public List<GameObject> ItemPrefabsToDrop;

		public ePlayerPanelStatus PlayerPanelStatus;

		public GameObject CanvasObject;
		public Animator CanvasAnimator;

		public GameObject ReadyBorder;

		public Image PointerColor;
		public GameObject ArrowUp;
		public GameObject ArrowDown;

		public Animator ArrowUpAnimator;
		public Animator ArrowDownAnimator;
		/// <summary>
		/// These flags mirror the arrow animation last played, so RefreshSelection plays an
		/// animation only when the state changes; Activate sets both back to true.
		/// </summary>
		public bool ArrowUpDisabled = true;
		public bool ArrowDownDisabled = true;

		/// <summary>
		/// Update handles active-panel input only while this is true; the transition setters turn
		/// it off and SetPanelStatus_active turns it on.
		/// </summary>
		public bool SelectedChangeEnabled = false;
		/// <summary>
		/// Scratch value written by each SetBluePrintItemGraphics call that shows a cost bar;
		/// SpendCell reads it straight after redrawing the selected cell and then sets it back to
		/// -1.
		/// </summary>
		public int NumCellsNeedToNextPhase = -1;

		public Text EnergyCellNumber;
		public ParticleSystem CellEffectOutParticleSystem;

		public Text ItemName;
		public Text ItemDescription;

		public GameObject ItemMoreInfoButton;
		public Text ItemMoreInfoText;

		public GameObject FreeItemButton;
		public Text FreeItemText;

		/// <summary>
		/// Time.time before which a held button does not repeat its action.
		/// </summary>
		public float PressedAndHoldTime;

		/// <summary>
		/// Picks the per-type work done in OnPopupPanelShown and OnPopupPanelClosing.
		/// </summary>
		public ePopupPanelType PopupPanelType;

		public GameObject PopupPanel;
		public Animator PopupPanelAnimator;
		public Text PopupHeader;
		public Text PopupItemName;
		public Text PopupItemDescription;
		/// <summary>
		/// Phase that ShowPopUpUpgradedItem computes and that OnPopupPanelShown writes into
		/// progress once the popup has opened.
		/// </summary>
		public GameManager.BluePrintProperty.eBluePrintPhase PopupNextPhaseToUpgrade;
		/// <summary>
		/// The large cell inside the popup, drawn by the same SetBluePrintItemGraphics as the grid
		/// cells.
		/// </summary>
		public BluePrintProperty PopupBluePrintProperty = new BluePrintProperty();
		/// <summary>
		/// Fixed capacity of 8 two-column rows and 2 one-column rows; SetComplexItem fills them in
		/// order, so an item's primary, unarmed and resistance modifiers must fit in 8 rows and its
		/// extra statistics in 2.
		/// </summary>
		public RectTransform[] PopupComplexItem2FieldTransform = new RectTransform[8];
		public Text[] PopupComplexItem2FieldDescription = new Text[8];
		public Text[] PopupComplexItem2FieldValue = new Text[8];
		/// <summary>
		/// Y of slot 0 taken in Awake; ClearComplexFields moves every slot back to it before a new
		/// layout.
		/// </summary>
		public float PopupComplexItem2FieldBasePositionY;
		public RectTransform[] PopupComplexItem1FieldTransform = new RectTransform[2];
		public Text[] PopupComplexItem1FieldDescription = new Text[2];
		public float PopupComplexItem1FieldBasePositionY;
		/// <summary>
		/// Height of scalable_1field_0 minus 1, taken in Awake, used as the height of one text line
		/// when sizing one-column rows.
		/// </summary>
		public float PopupScalableTransformOneLineHeight;

		public ParticleSystem PopupEffectNewParticleSystem;
		public ParticleSystem PopupEffectUnlockedParticleSystem;
		public ParticleSystem PopupEffectUpgradedParticleSystem;

		/// <summary>
		/// One TabProperty per tab enum value, in GetTabIdx order.
		/// </summary>
		public List<TabProperty> Tabs;
		public GameObject[] NewTabSigns = new GameObject[5];
		/// <summary>
		/// Queue of blueprints newly written to the book; entry 0 is the one on the popup and is
		/// removed when that popup closes.
		/// </summary>
		public List<JustWrittenItemProperty> JustWrittenItems;

		/// <summary>
		/// Twenty cell slots named bp_item_0 upward; selection addresses the first 16 as a 4 by 4
		/// grid with index Y * 4 + X.
		/// </summary>
		public BluePrintProperty[] BluePrintItems = new BluePrintProperty[20];
		/// <summary>
		/// Abilities is index 4, the last tab, so each new panel opens on it.
		/// </summary>
		public eBluePrintCategoryTab ActiveTab = eBluePrintCategoryTab.abilities;

		/// <summary>
		/// Position of the value in the sorted enum array, for example abilities gives 4 and
		/// weapons gives 0.
		/// </summary>
		public int GetTabIdx(eBluePrintCategoryTab type)
		{
			return Array.IndexOf(Enum.GetValues(type.GetType()), type);
		}

		/// <summary>
		/// Moves the bar sideways by percent * 0.77: 50 gives x 38.5 and 100 gives 77, while y and
		/// z are kept.
		/// </summary>
		private void SetEnergyCellSpentBarPercent(BluePrintProperty bluePrintProp, float percent) // percent from 0 to 100
		{
			bluePrintProp.EnergyCellSpentBar.transform.localPosition = new Vector3(percent * 0.01f * 77.0f, bluePrintProp.EnergyCellSpentBar.transform.localPosition.y, bluePrintProp.EnergyCellSpentBar.transform.localPosition.z);
		}

		/// <summary>
		/// Used for panels with no player; plays hide and sets hidden so Update and
		/// CheckIfAllPlayerLocked skip them.
		/// </summary>
		public void SetPanelStatus_hidden()
		{
			PlayerPanelStatus = ePlayerPanelStatus.hidden;
			CanvasAnimator.Play(_Hash_hide);
		}

		/// <summary>
		/// Starts the panel's on animation with input disabled and the ready border off; the
		/// coroutine below finishes the transition.
		/// </summary>
		public void SetPanelStatus_pre_active()
		{
			PlayerPanelStatus = ePlayerPanelStatus.pre_active;
			CanvasAnimator.Play(_Hash_on);
			SelectedChangeEnabled = false;
			ReadyBorder.SetActive(false);
		}

		/// <summary>
		/// Finishes opening: after a fixed delay it waits for layer 0 of the canvas animator to
		/// reach the end of its state, then goes to the popup if blueprints are queued or to active
		/// otherwise.
		/// </summary>
		public IEnumerator SetPanelStatus_pre_active_IEnumerator()
		{
			// Waiting first lets the on state begin before normalizedTime is polled, so a state
			// that already ended is not read as the finished one.
			yield return new WaitForSeconds(0.41666666f);

			while(CanvasAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
			{
				yield return null;
			}

			// Activate fills JustWrittenItems and the first popup's content before this coroutine
			// reaches here.
			if(JustWrittenItems.Count > 0)
			{
				SetPanelStatus_pre_popup();
			}
			else
			{
				SetPanelStatus_active();
			}
		}

		/// <summary>
		/// Hides the player's in-game top panel shortly after the screen starts opening;
		/// DoEndAnim_toppanel restores it.
		/// </summary>
		public IEnumerator SetPanelStatus_pre_active_toppanel_IEnumerator()
		{
			yield return new WaitForSeconds(0.25f);

			if(_PlayerEntity != null)
			{
				_PlayerEntity.PlayerTopPanel.SetTopPanelVisible(false);
			}
		}

		/// <summary>
		/// Callers fill the popup content either before or right after this call; input stays off
		/// until the coroutine sets popup_panel.
		/// </summary>
		public void SetPanelStatus_pre_popup()
		{
			PlayerPanelStatus = ePlayerPanelStatus.pre_popup_panel;
			PopupPanelAnimator.Play(_Hash_on);
			SelectedChangeEnabled = false;

			// The coroutine runs on the outer MonoBehaviour because this nested class can't start
			// coroutines itself.
			_BluePrintUI.StartCoroutine(SetPanelStatus_popup_on_IEnumerator());
		}

		public IEnumerator SetPanelStatus_popup_on_IEnumerator()
		{
			// Same fixed-delay-then-poll pattern as opening, here on the popup animator.
			yield return new WaitForSeconds(0.33333334f);

			while(PopupPanelAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
			{
				yield return null;
			}

			// The popup is fully open only now, so OnPopupPanelShown commits unlocks or upgrades
			// after the animation rather than when cells are spent.
			PlayerPanelStatus = ePlayerPanelStatus.popup_panel;
			OnPopupPanelShown();
		}

		/// <summary>
		/// Started from Update after the off animation is played; once the popup has closed it
		/// moves the just-written queue forward.
		/// </summary>
		public IEnumerator SetPanelStatus_popup_off_IEnumerator()
		{
			yield return new WaitForSeconds(0.16666667f);

			while(PopupPanelAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
			{
				yield return null;
			}

			// Drops the entry just shown; for unlock, upgrade and more_info popups the queue is
			// normally empty, so nothing is removed.
			if(JustWrittenItems.Count > 0)
				JustWrittenItems.RemoveAt(0);

			// If entries remain, the next one is filled in and the popup opens again, showing them
			// one after another.
			if(JustWrittenItems.Count > 0)
			{
				ShowPopUpAJustWrittenItem();
				SetPanelStatus_pre_popup();
			}
			else
			{
				// Back to normal browsing, and progress is saved once the queue has emptied.
				SetPanelStatus_active();
				GameManager._Instance.SavePlayerProgresses(false);
			}
		}

		/// <summary>
		/// Ready border off covers a return from locked through cancel.
		/// </summary>
		public void SetPanelStatus_active()
		{
			PlayerPanelStatus = ePlayerPanelStatus.active;
			SelectedChangeEnabled = true;
			ReadyBorder.SetActive(false);
		}

		/// <summary>
		/// Records hidden instead of a separate closed value, so closed panels are skipped by the
		/// locked check and by Update.
		/// </summary>
		public void SetPanelStatus_off()
		{
			PlayerPanelStatus = ePlayerPanelStatus.hidden;
			CanvasAnimator.Play(_Hash_off);
			SelectedChangeEnabled = false;
		}

		/// <summary>
		/// Shows the ready border; cancel in Update returns the panel to active, and
		/// CheckIfAllPlayerLocked decides whether the screen closes.
		/// </summary>
		public void SetPanelStatus_locked()
		{
			PlayerPanelStatus = ePlayerPanelStatus.locked;
			ReadyBorder.SetActive(true);
		}

		public void SetColor(Color color)
		{
			PointerColor.color = color;
		}

		/// <summary>
		/// Moves one tab left with wrap: from weapons (0) it goes to abilities (Tabs.Count - 1 =
		/// 4).
		/// </summary>
		public void SetActiveTabLeft()
		{
			int activeTabIdx = GetTabIdx(ActiveTab);
			if(activeTabIdx == 0)
			{
				activeTabIdx = Tabs.Count - 1;
			}
			else
			{
				activeTabIdx--;
			}

			// Turns the index back into an enum value through the same sorted array that GetTabIdx
			// uses.
			Array arr = Enum.GetValues(typeof(eBluePrintCategoryTab));
			SetActiveTab((eBluePrintCategoryTab)arr.GetValue(activeTabIdx));
		}

		/// <summary>
		/// Moves one tab right with wrap: from abilities (4) it goes to weapons (0).
		/// </summary>
		public void SetActiveTabRight()
		{
			int activeTabIdx = GetTabIdx(ActiveTab);
			if(activeTabIdx == Tabs.Count - 1)
			{
				activeTabIdx = 0;
			}
			else
			{
				activeTabIdx++;
			}

			Array arr = Enum.GetValues(typeof(eBluePrintCategoryTab));
			SetActiveTab((eBluePrintCategoryTab)arr.GetValue(activeTabIdx));
		}

		/// <summary>
		/// Shows only the chosen tab's object, redraws the grid from that tab's catalogue, resets
		/// the cell animations and then updates selection and info text.
		/// </summary>
		public void SetActiveTab(eBluePrintCategoryTab activeTab)
		{
			ActiveTab = activeTab;
			for(int i = 0; i < Tabs.Count; i++)
			{
				if(Tabs[i].TabObject == null) continue;

				// Tabs are hidden by zero scale instead of being deactivated, so they stay active
				// in the hierarchy.
				Tabs[i].TabObject.transform.localScale = (GetTabIdx(ActiveTab) == i) ? Vector3.one : Vector3.zero;
				if(GetTabIdx(ActiveTab) == i)
				{
					// Only the tab being shown is redrawn; each tab keeps its own scroll and
					// selection coordinates, so returning to a tab restores them.
					Tabs[i].RefreshItems();
				}

				// Resets the first 16 cells, the selectable grid: visible cells restart the
				// default animation and any cell-spend particles are stopped and cleared.
				for(int j = 0; j < Tabs[i].PlayerPanel.BluePrintItems.Length - 4; j++)
				{
					if(Tabs[i].PlayerPanel.BluePrintItems[j].BluePrintObject.activeSelf)
					{
						Tabs[i].PlayerPanel.BluePrintItems[j].BlueprintAnimator.Play(_Hash_default, 0, 0f);
					}

					Tabs[i].PlayerPanel.BluePrintItems[j].CellEffectParticleSystem.Stop();
					Tabs[i].PlayerPanel.BluePrintItems[j].CellEffectParticleSystem.Clear();
				}
			}

			RefreshSelection();
		}

		/// <summary>
		/// Moves the highlight to the tab's selected cell, clears a pending new sign on it, fills
		/// the item name and description and updates the scroll arrows.
		/// </summary>
		public void RefreshSelection()
		{
			// All 20 highlights are cleared first, so only the one set below remains visible.
			for(int j = 0; j < BluePrintItems.Length; j++)
			{
				BluePrintItems[j].BlueprintSelected.SetActive(false);
			}

			TabProperty tab = Tabs[GetTabIdx(ActiveTab)];

			// Example: X 2, Y 1 and FirstVisibleItemIdx 8 give visible cell 6 and catalogue entry
			// 14.
			var visibleBluePrintIdx = tab.SelectedCoordY * 4 + tab.SelectedCoordX;
			var realBluePrintIdx = tab.FirstVisibleItemIdx + visibleBluePrintIdx;
			var catalogue = tab.GetCatalogue();
			ItemEntity.eBluePrintType type = catalogue[realBluePrintIdx].Type;

			BluePrintItems[visibleBluePrintIdx].BlueprintSelected.SetActive(true);

			// A blueprint with no progress record falls back to the catalogue's default phase.
			var bluePrintProgressProp = _PlayerProgress.GetBluePrintProgressProperty(tab.BluePrintCategory, type);
			GameManager.BluePrintProperty.eBluePrintPhase bluePrintPhase = GameManager.BluePrintProperty.eBluePrintPhase.not_known;
			if(bluePrintProgressProp != null)
			{
				bluePrintPhase = bluePrintProgressProp.Phase;
			}
			else
			{
				bluePrintPhase = catalogue[realBluePrintIdx].PhaseDefault;
			}

			// Selecting a still-new blueprint ends its new state: progress moves to
			// use_cells_to_unlock, the cell is redrawn without the sign and tab signs are
			// recounted.
			if(bluePrintPhase == GameManager.BluePrintProperty.eBluePrintPhase.use_cells_to_unlock_still_new_sign)
			{
				_PlayerProgress.SetBluePrintPhase(tab.BluePrintCategory, type, GameManager.BluePrintProperty.eBluePrintPhase.use_cells_to_unlock);
				tab.SetBluePrintItemGraphics(BluePrintItems[visibleBluePrintIdx], realBluePrintIdx);

				UpdateNewItemSignOnTabs();
			}

			// Unknown or condition-not-met blueprints show "???" and hide both action buttons.
			if(bluePrintPhase == GameManager.BluePrintProperty.eBluePrintPhase.not_known ||
				bluePrintPhase == GameManager.BluePrintProperty.eBluePrintPhase.condition_not_met)
			{
				ItemName.text = "???";
		        ItemName.color = Constants.Color_ItemRarity_Common;
		        ItemDescription.text = "???";

		        ItemMoreInfoButton.SetActive(false);
		        ItemMoreInfoText.gameObject.SetActive(false);

		        FreeItemButton.SetActive(false);
		        FreeItemText.gameObject.SetActive(false);
			}
			else
			{
				// Abilities take their texts from localisation keys built from the type string;
				// the other categories take them from the item instance.
				switch(tab.BluePrintCategory)
				{
		            case ItemEntity.eBluePrintCategory.abilities:
		                ItemName.text = LocalizationManager._Instance.GetLocalizedText(ItemEntity.GetBluePrintTypeString(type));
				        ItemName.color = Constants.Color_ItemRarity_Common;
		                ItemDescription.text = LocalizationManager._Instance.GetLocalizedText("desc_" + ItemEntity.GetBluePrintTypeString(type));

				        ItemMoreInfoButton.SetActive(false);
				        ItemMoreInfoText.gameObject.SetActive(false);

				        FreeItemButton.SetActive(false);
				        FreeItemText.gameObject.SetActive(false);
		                break;

		            case ItemEntity.eBluePrintCategory.weapons:
		            case ItemEntity.eBluePrintCategory.spells:
					    ItemName.text = catalogue[realBluePrintIdx].GetItemInstance().GetLocalizedItemName(_PlayerEntity._PlayerId);
				        ItemName.color = catalogue[realBluePrintIdx].GetItemInstance().GetItemNameColor();
					    ItemDescription.text = catalogue[realBluePrintIdx].GetItemInstance().GetLocalizedItemDescription(_PlayerEntity._PlayerId);

				        ItemMoreInfoButton.SetActive(false);
				        ItemMoreInfoText.gameObject.SetActive(false);

				        FreeItemButton.SetActive(false);
				        FreeItemText.gameObject.SetActive(false);
		                break;

		            case ItemEntity.eBluePrintCategory.relics:
					    ItemName.text = catalogue[realBluePrintIdx].GetItemInstance().GetLocalizedItemName(_PlayerEntity._PlayerId);
				        ItemName.color = catalogue[realBluePrintIdx].GetItemInstance().GetItemNameColor();
					    ItemDescription.text = catalogue[realBluePrintIdx].GetItemInstance().GetLocalizedItemDescription(_PlayerEntity._PlayerId);

				        ItemMoreInfoButton.SetActive(false);
				        ItemMoreInfoText.gameObject.SetActive(false);

				        FreeItemButton.SetActive(false);
				        FreeItemText.gameObject.SetActive(false);

				        // The free relic button appears only for relics at unlocked phase or
				        // higher, when the player has the present-of-the-chief ability and its
				        // counter is still 0; Update raises that counter when the button is used.
				        if(_PlayerProgress.GetBluePrintPhase(tab.BluePrintCategory, type) >= GameManager.BluePrintProperty.eBluePrintPhase.unlocked &&
				        	_PlayerEntity.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_present_of_the_chief) &&
				        	_PlayerEntity.NumVariableAbility_ability_present_of_the_chief == 0)
				        {
					        FreeItemButton.SetActive(true);
					        FreeItemText.gameObject.SetActive(true);
				        }

		                break;

		            // Only clothes show the more-info button, and Update opens that popup only
		            // while this button is active.
		            case ItemEntity.eBluePrintCategory.clothes:
		                ItemName.text = catalogue[realBluePrintIdx].GetItemInstance().GetLocalizedItemName(_PlayerEntity._PlayerId);
				        ItemName.color = catalogue[realBluePrintIdx].GetItemInstance().GetItemNameColor();
		                ItemDescription.text = catalogue[realBluePrintIdx].GetItemInstance().GetLocalizedClothShortDescription();

		                ItemMoreInfoButton.SetActive(true);
		                ItemMoreInfoText.gameObject.SetActive(true);
		                
		                FreeItemButton.SetActive(false);
		                FreeItemText.gameObject.SetActive(false);
		                break;
				}
			}

			// Up is possible once the view has scrolled at least one row (first index 4 or more);
			// down is possible while more than 16 entries remain from the first visible one, for
			// example 22 - 4 = 18.
			bool isAtLeastOneItemAbove = (tab.FirstVisibleItemIdx > 3);
			bool isAtLeastOneItemBelow = tab.GetCatalogue().Length - tab.FirstVisibleItemIdx > 16;

			ArrowUp.SetActive(true);
			ArrowDown.SetActive(true);

			// Animations play only on a change of state, so repeated refreshes don't restart them.
			if(!ArrowUpDisabled && !isAtLeastOneItemAbove)
			{
				ArrowUpDisabled = true;
				ArrowUpAnimator.Play(_Hash_disabled);
			}
			else if(ArrowUpDisabled && isAtLeastOneItemAbove)
			{
				ArrowUpDisabled = false;
				ArrowUpAnimator.Play(_Hash_normal);
			}
			if(!ArrowDownDisabled && !isAtLeastOneItemBelow)
			{
				ArrowDownDisabled = true;
				ArrowDownAnimator.Play(_Hash_disabled);
			}
			else if(ArrowDownDisabled && isAtLeastOneItemBelow)
			{
				ArrowDownDisabled = false;
				ArrowDownAnimator.Play(_Hash_normal);
			}
		}

		/// <summary>
		/// Puts every detail row back at its base Y, hides it and empties its texts, so a layout
		/// can start again from slot 0.
		/// </summary>
		private void ClearComplexFields()
		{
			for(int i = 0; i < PopupComplexItem2FieldTransform.Length; i++)
			{
				PopupComplexItem2FieldTransform[i].transform.localPosition = new Vector3(PopupComplexItem2FieldTransform[i].transform.localPosition.x, PopupComplexItem2FieldBasePositionY, PopupComplexItem2FieldTransform[i].transform.localPosition.z);
				PopupComplexItem2FieldTransform[i].gameObject.SetActive(false);
				PopupComplexItem2FieldDescription[i].text = string.Empty;
				PopupComplexItem2FieldValue[i].text = string.Empty;
			}

			for(int i = 0; i < PopupComplexItem1FieldTransform.Length; i++)
			{
				PopupComplexItem1FieldTransform[i].transform.localPosition = new Vector3(PopupComplexItem1FieldTransform[i].transform.localPosition.x, PopupComplexItem1FieldBasePositionY, PopupComplexItem1FieldTransform[i].transform.localPosition.z);
				PopupComplexItem1FieldTransform[i].gameObject.SetActive(false);
				PopupComplexItem1FieldDescription[i].text = string.Empty;
			}
		}

		/// <summary>
		/// Lays out the more-info popup for a clothes item: modifier lists fill two-column rows one
		/// under another, then extra statistics fill one-column rows sized to their wrapped text.
		/// </summary>
		public void SetComplexItem(int playerId, TabProperty tab, int bluePrintCatalogueIdx)
		{
			PopupPanelType = ePopupPanelType.more_info;

			ItemEntity itemInst = tab.GetCatalogue()[bluePrintCatalogueIdx].GetItemInstance();

			ClearComplexFields();
			// The popup's cell goes through the same phase-driven redraw as a grid cell.
			tab.SetBluePrintItemGraphics(PopupBluePrintProperty, bluePrintCatalogueIdx);

			PopupItemDescription.text = string.Empty;
			PopupItemDescription.gameObject.SetActive(false);

			PopupItemName.text = itemInst.GetLocalizedItemName(playerId);
			PopupItemName.color = itemInst.GetItemNameColor();

			PopupHeader.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_header_cloth");
			int complexItem2FieldIdx = 0;
			int complexItem1FieldIdx = 0;
			float offsetY = 0.0f;
			float currentComplexItemBasePositionY = 0.0f;
			// offsetY is the distance below the first row at which the next row goes; it carries
			// over through all four loops so rows stack continuously.
			for(int i = 0; i < itemInst._PlayerStatisticsModifiers.PrimaryStatisticsModifiers.Length; i++)
			{
				PopupComplexItem2FieldTransform[complexItem2FieldIdx].gameObject.SetActive(true);
				// The first row keeps the Y restored by ClearComplexFields and sets the base the
				// later rows are measured from.
				if(complexItem2FieldIdx == 0)
				{
					currentComplexItemBasePositionY = PopupComplexItem2FieldBasePositionY;
				}
				else
				{
					PopupComplexItem2FieldTransform[complexItem2FieldIdx].transform.localPosition = new Vector3(PopupComplexItem2FieldTransform[complexItem2FieldIdx].transform.localPosition.x, currentComplexItemBasePositionY - offsetY, PopupComplexItem2FieldTransform[complexItem2FieldIdx].transform.localPosition.z);
				}
				PopupComplexItem2FieldDescription[complexItem2FieldIdx].text = itemInst.GetIDString(itemInst._PlayerStatisticsModifiers.PrimaryStatisticsModifiers[i].ID) + ":";
				PopupComplexItem2FieldValue[complexItem2FieldIdx].text = itemInst._PlayerStatisticsModifiers.PrimaryStatisticsModifiers[i].GetValueString();

				PopupComplexItem2FieldDescription[complexItem2FieldIdx].color = Constants.Color_PrimaryStatisticsModifiers;
				PopupComplexItem2FieldValue[complexItem2FieldIdx].color = Constants.Color_PrimaryStatisticsModifiers;

				// Each row adds its height minus 1, so neighbours overlap by one unit: with
				// 20-high rows the second sits at base - 19 and the third at base - 38.
				offsetY += PopupComplexItem2FieldTransform[complexItem2FieldIdx].sizeDelta.y - 1.0f;
				complexItem2FieldIdx++;
			}

			// Unarmed damage rows follow the primary rows in the same slot sequence and differ
			// only in colour.
			for(int i = 0; i < itemInst._PlayerStatisticsModifiers.UnarmedExtraDamageModifiers.Length; i++)
			{
				PopupComplexItem2FieldTransform[complexItem2FieldIdx].gameObject.SetActive(true);
				if(complexItem2FieldIdx == 0)
				{
					currentComplexItemBasePositionY = PopupComplexItem2FieldBasePositionY;
				}
				else
				{
					PopupComplexItem2FieldTransform[complexItem2FieldIdx].transform.localPosition = new Vector3(PopupComplexItem2FieldTransform[complexItem2FieldIdx].transform.localPosition.x, currentComplexItemBasePositionY - offsetY, PopupComplexItem2FieldTransform[complexItem2FieldIdx].transform.localPosition.z);
				}
				PopupComplexItem2FieldDescription[complexItem2FieldIdx].text = itemInst.GetIDString(itemInst._PlayerStatisticsModifiers.UnarmedExtraDamageModifiers[i].ID) + ":";
				PopupComplexItem2FieldValue[complexItem2FieldIdx].text = itemInst._PlayerStatisticsModifiers.UnarmedExtraDamageModifiers[i].GetValueString();

				PopupComplexItem2FieldDescription[complexItem2FieldIdx].color = Constants.Color_UnarmedExtraDamageModifiers;
				PopupComplexItem2FieldValue[complexItem2FieldIdx].color = Constants.Color_UnarmedExtraDamageModifiers;

				offsetY += PopupComplexItem2FieldTransform[complexItem2FieldIdx].sizeDelta.y - 1.0f;
				complexItem2FieldIdx++;
			}

			// Resistance rows continue the same sequence.
			for(int i = 0; i < itemInst._PlayerStatisticsModifiers.ResistanceModifiers.Length; i++)
			{
				PopupComplexItem2FieldTransform[complexItem2FieldIdx].gameObject.SetActive(true);
				if(complexItem2FieldIdx == 0)
				{
					currentComplexItemBasePositionY = PopupComplexItem2FieldBasePositionY;
				}
				else
				{
					PopupComplexItem2FieldTransform[complexItem2FieldIdx].transform.localPosition = new Vector3(PopupComplexItem2FieldTransform[complexItem2FieldIdx].transform.localPosition.x, currentComplexItemBasePositionY - offsetY, PopupComplexItem2FieldTransform[complexItem2FieldIdx].transform.localPosition.z);
				}
				PopupComplexItem2FieldDescription[complexItem2FieldIdx].text = itemInst.GetIDString(itemInst._PlayerStatisticsModifiers.ResistanceModifiers[i].ID) + ":";
				PopupComplexItem2FieldValue[complexItem2FieldIdx].text = itemInst._PlayerStatisticsModifiers.ResistanceModifiers[i].GetValueString();

				PopupComplexItem2FieldDescription[complexItem2FieldIdx].color = Constants.Color_ResistanceModifiers;
				PopupComplexItem2FieldValue[complexItem2FieldIdx].color = Constants.Color_ResistanceModifiers;

				offsetY += PopupComplexItem2FieldTransform[complexItem2FieldIdx].sizeDelta.y - 1.0f;
				complexItem2FieldIdx++;
			}

			// One-column rows use their own slot counter but the same offsetY, so they sit below
			// whatever two-column rows were placed.
			for(int i = 0; i < itemInst._PlayerStatisticsModifiers.ExtraStatisticModifiers.Length; i++)
			{
				PopupComplexItem1FieldTransform[complexItem1FieldIdx].gameObject.SetActive(true);

				// If no two-column row was placed the base is still 0, so the first one-column row
				// keeps its own base Y and becomes the anchor.
				if(complexItem1FieldIdx == 0 && currentComplexItemBasePositionY == 0)
				{
					currentComplexItemBasePositionY = PopupComplexItem1FieldBasePositionY;
				}
				else
				{
					PopupComplexItem1FieldTransform[complexItem1FieldIdx].transform.localPosition = new Vector3(PopupComplexItem1FieldTransform[complexItem1FieldIdx].transform.localPosition.x, currentComplexItemBasePositionY - offsetY, PopupComplexItem1FieldTransform[complexItem1FieldIdx].transform.localPosition.z);
				}
				PopupComplexItem1FieldDescription[complexItem1FieldIdx].text = itemInst.GetIDString(itemInst._PlayerStatisticsModifiers.ExtraStatisticModifiers[i].ID);

				// Colours alternate by slot: slot 0 gets the first colour and slot 1 the second.
				if(complexItem1FieldIdx % 2 == 0)
				{
					PopupComplexItem1FieldDescription[complexItem1FieldIdx].color = Constants.Color_ExtraStatisticModifiers_1;
				}
				else
				{
					PopupComplexItem1FieldDescription[complexItem1FieldIdx].color = Constants.Color_ExtraStatisticModifiers_2;
				}

				// Rebuilds the canvases so cachedTextGenerator holds the line count for the text
				// just set.
				Canvas.ForceUpdateCanvases();
				// Height is lines * one-line height + 1: three lines at 18 give 55; the following
				// row is then placed by that height.
				PopupComplexItem1FieldTransform[complexItem1FieldIdx].sizeDelta = new Vector2(PopupComplexItem1FieldTransform[complexItem1FieldIdx].sizeDelta.x, PopupComplexItem1FieldDescription[complexItem1FieldIdx].cachedTextGenerator.lines.Count * PopupScalableTransformOneLineHeight + 1.0f);
				offsetY += PopupComplexItem1FieldTransform[complexItem1FieldIdx].sizeDelta.y;
				complexItem1FieldIdx++;
			}
		}
 
		/// <summary>
		/// Moves the selection up one row, scrolling the view up by a row when already in the top
		/// row.
		/// </summary>
		public void OnSelectItemUp()
		{
			TabProperty tab = Tabs[GetTabIdx(ActiveTab)];
			if(tab.SelectedCoordY == 0)
			{
				// Already at the top of the catalogue, so nothing changes.
				if(tab.FirstVisibleItemIdx < 4) return;
				tab.FirstVisibleItemIdx -= 4;
				tab.RefreshItems();
				// Raising Y here cancels the decrement below, so after a scroll the selection
				// stays in row 0 showing the earlier entries.
				tab.SelectedCoordY++;
			}

			tab.SelectedCoordY--;
			RefreshSelection();
		}

		/// <summary>
		/// Moves the selection down one row, scrolling when in the last visible row, and clamps X
		/// when the new row is shorter.
		/// </summary>
		public void OnSelectItemDown()
		{
			TabProperty tab = Tabs[GetTabIdx(ActiveTab)];
			// Number of visible entries, at most 16; from it come the last row and the last column
			// used in that row.
			int numItemOnLastRow = Mathf.Min(16, tab.GetCatalogue().Length - tab.FirstVisibleItemIdx);
			int lastColumnIdx = (numItemOnLastRow - 1) % 4;
			int lastRowIdx = (numItemOnLastRow - 1) / 4;
			if(tab.SelectedCoordY == lastRowIdx)
			{
				// Nothing scrolls when no more than 16 entries remain, so the selection stays put.
				if(tab.GetCatalogue().Length - tab.FirstVisibleItemIdx <= 16) return;
				tab.FirstVisibleItemIdx += 4;
				tab.RefreshItems();
				tab.SelectedCoordY--;

				// Recomputed after the scroll. Example: 22 entries scrolled from 4 to 8 leaves 14
				// visible, so the last row is 3 and its last column is 1.
				numItemOnLastRow = Mathf.Min(16, tab.GetCatalogue().Length - tab.FirstVisibleItemIdx);
				lastColumnIdx = (numItemOnLastRow - 1) % 4;
				lastRowIdx = (numItemOnLastRow - 1) / 4;
			}

			// When moving into a short last row, X is pulled back to that row's last entry, so the
			// selection never lands on an empty cell.
			if(tab.SelectedCoordX > lastColumnIdx && tab.SelectedCoordY == lastRowIdx - 1)
			{
				tab.SelectedCoordX = lastColumnIdx;
			}

			// After a scroll Y was lowered by one, so this leaves the selection in the same screen
			// row with the view moved.
			tab.SelectedCoordY++;
			RefreshSelection();
		}

		/// <summary>
		/// Left stops at column 0; there is no wrap and no tab change.
		/// </summary>
		public void OnSelectItemLeft()
		{
			TabProperty tab = Tabs[GetTabIdx(ActiveTab)];
			if(tab.SelectedCoordX == 0)
			{
				return;
			}

			tab.SelectedCoordX--;
			RefreshSelection();
		}

		/// <summary>
		/// Right stops at column 3, or at the final entry when the selection is in the last visible
		/// row.
		/// </summary>
		public void OnSelectItemRight()
		{
			TabProperty tab = Tabs[GetTabIdx(ActiveTab)];

			int numItemOnLastRow = Mathf.Min(16, tab.GetCatalogue().Length - tab.FirstVisibleItemIdx);
			int lastColumnIdx = (numItemOnLastRow - 1) % 4;
			int lastRowIdx = (numItemOnLastRow - 1) / 4;

			if(tab.SelectedCoordX == 3) return;
			if(tab.SelectedCoordY == lastRowIdx && tab.SelectedCoordX == lastColumnIdx) return;

			tab.SelectedCoordX++;
			RefreshSelection();
		}

		/// <summary>
		/// Passes the spend to the active tab, which owns the selection coordinates.
		/// </summary>
		public void SpendCell()
		{
			TabProperty tab = Tabs[GetTabIdx(ActiveTab)];

			tab.SpendCell();
		}

		/// <summary>
		/// Queues the selected item's prefab for Deactivate to drop; abilities have no prefab and
		/// are skipped.
		/// </summary>
		public void AddItemPrefabToDropList()
		{
			TabProperty tab = Tabs[GetTabIdx(ActiveTab)];
			switch(tab.BluePrintCategory)
			{
	            case ItemEntity.eBluePrintCategory.weapons:
	            case ItemEntity.eBluePrintCategory.clothes:
	            case ItemEntity.eBluePrintCategory.spells:
	            case ItemEntity.eBluePrintCategory.relics:
	            	if(ItemPrefabsToDrop == null) ItemPrefabsToDrop = new List<GameObject>();
	            	ItemPrefabsToDrop.Add(tab.GetSelectedItemPrefab());
	            	break;
	        }
		}

		/// <summary>
		/// Turns each tab's new sign on when any of its blueprints is just-written or still-new;
		/// signs are matched to tabs by index.
		/// </summary>
		public void UpdateNewItemSignOnTabs()
		{
			for(int i = 0; i < Tabs.Count; i++)
			{
				NewTabSigns[i].SetActive(false);

				TabProperty tab = Tabs[i];
				var catalogue = tab.GetCatalogue();
				for(int j = 0; j < catalogue.Length; j++)
				{
					var phase = _PlayerProgress.GetBluePrintPhase(tab.BluePrintCategory, catalogue[j].Type);
					if(phase == GameManager.BluePrintProperty.eBluePrintPhase.just_written_to_blueprint_book ||
						phase == GameManager.BluePrintProperty.eBluePrintPhase.use_cells_to_unlock_still_new_sign)
					{
						NewTabSigns[i].SetActive(true);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the queue from progress with every just-written blueprint, in tab order and
		/// then catalogue order, and returns whether any were found.
		/// </summary>
		public bool CollectJustWrittenItems()
		{
			if(JustWrittenItems == null) JustWrittenItems = new List<JustWrittenItemProperty>();
			JustWrittenItems.Clear();
			for(int i = 0; i < Tabs.Count; i++)
			{
				TabProperty tab = Tabs[i];
				var catalogue = tab.GetCatalogue();
				for(int j = 0; j < catalogue.Length; j++)
				{
					var phase = _PlayerProgress.GetBluePrintPhase(tab.BluePrintCategory, catalogue[j].Type);
					if(phase == GameManager.BluePrintProperty.eBluePrintPhase.just_written_to_blueprint_book)
					{
						var jwip = new JustWrittenItemProperty();
						jwip.BluePrintCategory = tab.BluePrintCategory;
						jwip.BluePrintCatalogueIdx = j;
						JustWrittenItems.Add(jwip);
					}
				}
			}

			return JustWrittenItems.Count > 0;
		}

		/// <summary>
		/// Moves every queued blueprint to the still-new phase without showing popups, then empties
		/// the queue.
		/// </summary>
		public void DoNotShowPopUpAJustWrittenItem()
		{
			for(int i = 0; i < JustWrittenItems.Count; i++)
			{
				for(int j = 0; j < Tabs.Count; j++)
				{
					TabProperty tab = Tabs[j];
					if(tab.BluePrintCategory == JustWrittenItems[i].BluePrintCategory)
					{
						var catalogue = tab.GetCatalogue();
						var itemType = catalogue[JustWrittenItems[i].BluePrintCatalogueIdx].Type;

						_PlayerProgress.SetBluePrintPhase(tab.BluePrintCategory, itemType, GameManager.BluePrintProperty.eBluePrintPhase.use_cells_to_unlock_still_new_sign);
						break;	
					}
				}
			}
			JustWrittenItems.Clear();
		}

		/// <summary>
		/// Fills the popup for the queue head: finds that category's tab, draws the cell and sets
		/// the name, description and category header.
		/// </summary>
		public void ShowPopUpAJustWrittenItem()
		{
			PopupPanelType = ePopupPanelType.just_written_item;

			for(int i = 0; i < Tabs.Count; i++)
			{
				TabProperty tab = Tabs[i];
				if(tab.BluePrintCategory == JustWrittenItems[0].BluePrintCategory)
				{
					ClearComplexFields();
					// Graphics are drawn before the phase change below, so the popup shows the
					// blueprint in its just-written state.
					tab.SetBluePrintItemGraphics(PopupBluePrintProperty, JustWrittenItems[0].BluePrintCatalogueIdx);

					var catalogue = tab.GetCatalogue();
					var itemType = catalogue[JustWrittenItems[0].BluePrintCatalogueIdx].Type;

					switch(tab.BluePrintCategory)
					{
			            case ItemEntity.eBluePrintCategory.abilities:
			                PopupItemName.text = LocalizationManager._Instance.GetLocalizedText(ItemEntity.GetBluePrintTypeString(itemType));
			                PopupItemName.color = Constants.Color_ItemRarity_Common;
			                PopupItemDescription.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_description_new_ability_blueprint_saved");
			                break;

			            default:
		                    var itemInstance = catalogue[JustWrittenItems[0].BluePrintCatalogueIdx].GetItemInstance();
		                    PopupItemName.text = itemInstance.GetLocalizedItemName(_PlayerEntity._PlayerId);
		                    PopupItemName.color = itemInstance.GetItemNameColor();
			                PopupItemDescription.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_description_new_blueprint_saved");
			                break;
			        }

					switch(tab.BluePrintCategory)
					{
			            case ItemEntity.eBluePrintCategory.abilities:
			                PopupHeader.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_header_new_ability_blueprint");
			                break;

			            case ItemEntity.eBluePrintCategory.weapons:
			                PopupHeader.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_header_new_weapon_blueprint");
			                break;

			            case ItemEntity.eBluePrintCategory.clothes:
			                PopupHeader.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_header_new_cloth_blueprint");
			                break;

			            case ItemEntity.eBluePrintCategory.spells:
			                PopupHeader.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_header_new_skill_blueprint");
			                break;

			            case ItemEntity.eBluePrintCategory.relics:
			                PopupHeader.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_header_new_relic_blueprint");
			                break;
			        }

			        PopupItemDescription.gameObject.SetActive(true);

					// The queue head moves to still-new now, while the popup is built; the change
					// is not delayed until the popup opens.
					_PlayerProgress.SetBluePrintPhase(tab.BluePrintCategory, itemType, GameManager.BluePrintProperty.eBluePrintPhase.use_cells_to_unlock_still_new_sign);
					break;
				}
			}
		}

		/// <summary>
		/// Opens the clothes detail popup for the selected cell; the content is built during the
		/// opening delay, before input is allowed.
		/// </summary>
		public void ShowPopUpMoreInfo()
		{
			PopupPanelType = ePopupPanelType.more_info;

			SetPanelStatus_pre_popup();

			TabProperty tab = Tabs[GetTabIdx(ActiveTab)];
			var visibleBluePrintIdx = tab.SelectedCoordY * 4 + tab.SelectedCoordX;
			var realBluePrintIdx = tab.FirstVisibleItemIdx + visibleBluePrintIdx;

			SetComplexItem(_PlayerEntity._PlayerId, tab, realBluePrintIdx);
		}

		/// <summary>
		/// Opens the unlock popup for the selected cell; this only sets texts, and the phase
		/// changes to unlocked in OnPopupPanelShown after opening.
		/// </summary>
		public void ShowPopUpUnlockedItem()
		{
			PopupPanelType = ePopupPanelType.unlock;

			SetPanelStatus_pre_popup();

			ClearComplexFields();

			TabProperty tab = Tabs[GetTabIdx(ActiveTab)];
			var visibleBluePrintIdx = tab.SelectedCoordY * 4 + tab.SelectedCoordX;
			var realBluePrintIdx = tab.FirstVisibleItemIdx + visibleBluePrintIdx;
			var catalogue = tab.GetCatalogue();
			var itemType = catalogue[realBluePrintIdx].Type;

			tab.SetBluePrintItemGraphics(PopupBluePrintProperty, realBluePrintIdx);
			switch(tab.BluePrintCategory)
			{
	            case ItemEntity.eBluePrintCategory.abilities:
	            	// The second paragraph is added only when the blueprint has upgrades still to
	            	// earn.
	            	if(catalogue[realBluePrintIdx].GetNumUpgrades() == 0)
	            	{
		                PopupItemDescription.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_description_unlocked_ability_1");
		            }
		            else
		            {
		                PopupItemDescription.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_description_unlocked_ability_1") + "\n\n" + LocalizationManager._Instance.GetLocalizedText("blueprint_ui_description_unlocked_ability_2");		            	
		            }
	                PopupItemName.text = LocalizationManager._Instance.GetLocalizedText(ItemEntity.GetBluePrintTypeString(itemType));
	                PopupItemName.color = Constants.Color_ItemRarity_Common;
	                break;

	            default:
	            	if(catalogue[realBluePrintIdx].GetNumUpgrades() == 0)
	            	{
		                PopupItemDescription.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_description_unlocked_1");
		            }
		            else
		            {
		                PopupItemDescription.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_description_unlocked_1") + "\n\n" + LocalizationManager._Instance.GetLocalizedText("blueprint_ui_description_unlocked_2");
		            }
                    var itemInstance = catalogue[realBluePrintIdx].GetItemInstance();
                    PopupItemName.text = itemInstance.GetLocalizedItemName(_PlayerEntity._PlayerId);
                    PopupItemName.color = itemInstance.GetItemNameColor();
                    break;
	        }

			switch(tab.BluePrintCategory)
			{
	            case ItemEntity.eBluePrintCategory.abilities:
	                PopupHeader.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_header_ability_unlocked");
	                break;

	            case ItemEntity.eBluePrintCategory.weapons:
	                PopupHeader.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_header_weapon_unlocked");
	                break;

	            case ItemEntity.eBluePrintCategory.clothes:
	                PopupHeader.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_header_cloth_unlocked");
	                break;

	            case ItemEntity.eBluePrintCategory.spells:
	                PopupHeader.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_header_skill_unlocked");
	                break;

	            case ItemEntity.eBluePrintCategory.relics:
	                PopupHeader.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_header_relic_unlocked");
	                break;
	        }

	        PopupItemDescription.gameObject.SetActive(true);
		}

		/// <summary>
		/// Opens the upgrade popup and works out the next phase; the upgrade itself is committed in
		/// OnPopupPanelShown.
		/// </summary>
		public void ShowPopUpUpgradedItem()
		{
			PopupPanelType = ePopupPanelType.upgrade;

			SetPanelStatus_pre_popup();

			ClearComplexFields();

			TabProperty tab = Tabs[GetTabIdx(ActiveTab)];
			var visibleBluePrintIdx = tab.SelectedCoordY * 4 + tab.SelectedCoordX;
			var realBluePrintIdx = tab.FirstVisibleItemIdx + visibleBluePrintIdx;
			var catalogue = tab.GetCatalogue();
			var itemType = catalogue[realBluePrintIdx].Type;

			tab.SetBluePrintItemGraphics(PopupBluePrintProperty, realBluePrintIdx);

            PopupNextPhaseToUpgrade = GameManager.BluePrintProperty.eBluePrintPhase.not_known;
            bool isMaxUpgradeReached = false;
            // Example: an item with 2 upgrades currently at upgrade_1 gives upgrade_2 as next
            // phase and isMaxUpgradeReached true, so the ability text leaves out its second
            // paragraph.
            switch(_PlayerProgress.GetBluePrintPhase(tab.BluePrintCategory, itemType))
            {
                case GameManager.BluePrintProperty.eBluePrintPhase.unlocked:
                    if(catalogue[realBluePrintIdx].GetNumUpgrades() == 1) isMaxUpgradeReached = true;
                    PopupNextPhaseToUpgrade = GameManager.BluePrintProperty.eBluePrintPhase.upgrade_1;
                    break;

                case GameManager.BluePrintProperty.eBluePrintPhase.upgrade_1:
                    if(catalogue[realBluePrintIdx].GetNumUpgrades() == 2) isMaxUpgradeReached = true;
                    PopupNextPhaseToUpgrade = GameManager.BluePrintProperty.eBluePrintPhase.upgrade_2;
                    break;

                case GameManager.BluePrintProperty.eBluePrintPhase.upgrade_2:
                    if(catalogue[realBluePrintIdx].GetNumUpgrades() == 3) isMaxUpgradeReached = true;
                    PopupNextPhaseToUpgrade = GameManager.BluePrintProperty.eBluePrintPhase.upgrade_3;
                    break;

                case GameManager.BluePrintProperty.eBluePrintPhase.upgrade_3:
                    if(catalogue[realBluePrintIdx].GetNumUpgrades() == 4) isMaxUpgradeReached = true;
                    PopupNextPhaseToUpgrade = GameManager.BluePrintProperty.eBluePrintPhase.upgrade_4;
                    break;

                case GameManager.BluePrintProperty.eBluePrintPhase.upgrade_4:
                    if(catalogue[realBluePrintIdx].GetNumUpgrades() == 5) isMaxUpgradeReached = true;
                    PopupNextPhaseToUpgrade = GameManager.BluePrintProperty.eBluePrintPhase.upgrade_5;
                    break;

                // Upgrade_5 and any phase not listed leave PopupNextPhaseToUpgrade at not_known.
                case GameManager.BluePrintProperty.eBluePrintPhase.upgrade_5:
                    break;
            }

			switch(tab.BluePrintCategory)
			{
	            case ItemEntity.eBluePrintCategory.abilities:
	            	if(isMaxUpgradeReached)
	            	{
		                PopupItemDescription.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_description_upgraded_ability_1");
		            }
		            else
		            {
		                PopupItemDescription.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_description_upgraded_ability_1") + "\n\n" + LocalizationManager._Instance.GetLocalizedText("blueprint_ui_description_upgraded_ability_2");		            	
		            }
	                PopupItemName.text = LocalizationManager._Instance.GetLocalizedText(ItemEntity.GetBluePrintTypeString(itemType));
	                PopupItemName.color = Constants.Color_ItemRarity_Common;
	                break;

	            default:
	                PopupItemDescription.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_description_upgraded");
                    var itemInstance = catalogue[realBluePrintIdx].GetItemInstance();
                    PopupItemName.text = itemInstance.GetLocalizedItemName(_PlayerEntity._PlayerId);
                    PopupItemName.color = itemInstance.GetItemNameColor();
                    break;
	        }

			switch(tab.BluePrintCategory)
			{
	            case ItemEntity.eBluePrintCategory.abilities:
	                PopupHeader.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_header_ability_upgraded");
	                break;

	            case ItemEntity.eBluePrintCategory.weapons:
	                PopupHeader.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_header_weapon_upgraded");
	                break;

	            case ItemEntity.eBluePrintCategory.clothes:
	                PopupHeader.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_header_cloth_upgraded");
	                break;

	            case ItemEntity.eBluePrintCategory.spells:
	                PopupHeader.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_header_skill_upgraded");
	                break;

	            case ItemEntity.eBluePrintCategory.relics:
	                PopupHeader.text = LocalizationManager._Instance.GetLocalizedText("blueprint_ui_header_relic_upgraded");
	                break;
	        }

	        PopupItemDescription.gameObject.SetActive(true);
		}

		/// <summary>
		/// Runs once the popup is fully open: unlock and upgrade write the new phase to progress,
		/// redraw the grid cell and the popup cell, refresh the info and restart the matching
		/// particle burst.
		/// </summary>
		private void OnPopupPanelShown()
		{
			switch(PopupPanelType)
			{
				case (ePopupPanelType.just_written_item):
					// For a just-written popup only the info and the effect are refreshed; its
					// phase was already written when the popup was built.
					RefreshSelection();
					PopupEffectNewParticleSystem.Stop();
					PopupEffectNewParticleSystem.Clear();
					PopupEffectNewParticleSystem.Play();
					break;

				case (ePopupPanelType.unlock):
					TabProperty tab = Tabs[GetTabIdx(ActiveTab)];
					var visibleBluePrintIdx = tab.SelectedCoordY * 4 + tab.SelectedCoordX;
					var realBluePrintIdx = tab.FirstVisibleItemIdx + visibleBluePrintIdx;
					var catalogue = tab.GetCatalogue();
					ItemEntity.eBluePrintType itemType = catalogue[realBluePrintIdx].Type;

					// Writing unlocked before redrawing lets both cells show the unlocked state at
					// once.
					_PlayerProgress.SetBluePrintPhase(tab.BluePrintCategory, itemType, GameManager.BluePrintProperty.eBluePrintPhase.unlocked);
					tab.SetBluePrintItemGraphics(BluePrintItems[visibleBluePrintIdx], realBluePrintIdx);
					tab.SetBluePrintItemGraphics(PopupBluePrintProperty, realBluePrintIdx);

					switch(tab.BluePrintCategory)
					{
			            case ItemEntity.eBluePrintCategory.abilities:
			                PopupItemName.text = LocalizationManager._Instance.GetLocalizedText(ItemEntity.GetBluePrintTypeString(itemType));
			                break;

			            default:
		                    var itemInstance = catalogue[realBluePrintIdx].GetItemInstance();
		                    PopupItemName.text = itemInstance.GetLocalizedItemName(_PlayerEntity._PlayerId);
			                break;
			        }
					
					RefreshSelection();
					PopupEffectUnlockedParticleSystem.Stop();
					PopupEffectUnlockedParticleSystem.Clear();
					PopupEffectUnlockedParticleSystem.Play();
					break;

				case (ePopupPanelType.upgrade):
					TabProperty tab_ = Tabs[GetTabIdx(ActiveTab)];
					var visibleBluePrintIdx_ = tab_.SelectedCoordY * 4 + tab_.SelectedCoordX;
					var realBluePrintIdx_ = tab_.FirstVisibleItemIdx + visibleBluePrintIdx_;
					var catalogue_ = tab_.GetCatalogue();
					var itemType_ = catalogue_[realBluePrintIdx_].Type;

					// Uses the phase computed when the popup was built.
					_PlayerProgress.SetBluePrintPhase(tab_.BluePrintCategory, itemType_, PopupNextPhaseToUpgrade);
					tab_.SetBluePrintItemGraphics(BluePrintItems[visibleBluePrintIdx_], realBluePrintIdx_);
					tab_.SetBluePrintItemGraphics(PopupBluePrintProperty, realBluePrintIdx_);

					switch(tab_.BluePrintCategory)
					{
			            case ItemEntity.eBluePrintCategory.abilities:
			                PopupItemName.text = LocalizationManager._Instance.GetLocalizedText(ItemEntity.GetBluePrintTypeString(itemType_));
			                break;

			            default:
		                    var itemInstance = catalogue_[realBluePrintIdx_].GetItemInstance();
		                    PopupItemName.text = itemInstance.GetLocalizedItemName(_PlayerEntity._PlayerId);
			                break;
			        }

					RefreshSelection();
					PopupEffectUpgradedParticleSystem.Stop();
					PopupEffectUpgradedParticleSystem.Clear();
					PopupEffectUpgradedParticleSystem.Play();
					break;

				// More_info and help popups have no open work, and more_info has no case here at
				// all.
				case (ePopupPanelType.help): break;
			}
		}

		/// <summary>
		/// Stops and clears the particle effect started when the popup opened, so it doesn't keep
		/// playing while the popup closes.
		/// </summary>
		public void OnPopupPanelClosing()
		{
			switch(PopupPanelType)
			{
				case (ePopupPanelType.just_written_item):
					PopupEffectNewParticleSystem.Stop();
					PopupEffectNewParticleSystem.Clear();
					break;

				case (ePopupPanelType.unlock):
					PopupEffectUnlockedParticleSystem.Stop();
					PopupEffectUnlockedParticleSystem.Clear();
					break;

				case (ePopupPanelType.upgrade):
					PopupEffectUpgradedParticleSystem.Stop();
					PopupEffectUpgradedParticleSystem.Clear();
					break;

				case (ePopupPanelType.help): break;
			}
		}

		/// <summary>
		/// The count is cut to a whole number, and anything above 9999 is shown as 9999; for
		/// example 12345.6 shows 9999 and 42.9 shows 42.
		/// </summary>
		public void SetEnergyCellNumberText(float cells)
		{
			EnergyCellNumber.text = ((int)cells).ToString();
			if(cells > 9999.0f)
			{
				EnergyCellNumber.text = "9999";
			}
		}

		/// <summary>
		/// References into one cell's prefab, bound by AwakeBluePrintProperty from child names.
		/// </summary>
		public class BluePrintProperty
		{
			public GameObject BluePrintObject;
			public GameObject BlueprintSelected;
			public GameObject BlueprintBackNotKnown;
			public GameObject BlueprintBackLocked;
			public GameObject Lock;
			public GameObject CheckMark;
			public GameObject EnergyCellSpentBarBack;
			public GameObject EnergyCellSpentBar;
			public GameObject EnergyCellSpentNumber;
			public Text EnergyCellSpentNumberText;
			public GameObject NewItem;
			public ParticleSystem CellEffectParticleSystem;

			public GameObject BlueprintBackUnlocked;
			public GameObject StarObject; 
			/// <summary>
			/// Five slots each; NoStars marks how many upgrades exist and Stars how many are
			/// earned.
			/// </summary>
			public GameObject[] NoStars = new GameObject[5];
			public GameObject[] Stars = new GameObject[5];
			public GameObject BlueprintBackMaxed;

			public Image ItemImage;
			public Animator BlueprintAnimator;
		}

		/// <summary>
		/// Values are spaced but only compared for equality.
		/// </summary>
		public enum ePopupPanelType
		{
			invalid = 0,
			just_written_item = 1000,
			unlock = 2000,
			upgrade = 3000,
			more_info = 4000,
			help = 5000,
		};

		/// <summary>
		/// One category tab of a panel: which catalogue it reads, how far it is scrolled and where
		/// the selection sits.
		/// </summary>
		public class TabProperty
		{
			public BluePrintUI BluePrintUI;
			public PlayerPanel PlayerPanel;

			public GameObject TabObject;
			public ItemEntity.eBluePrintCategory BluePrintCategory;
			/// <summary>
			/// Catalogue index shown in cell 0; changed only in steps of 4, one row at a time.
			/// </summary>
			public int FirstVisibleItemIdx;
			public int SelectedCoordX;
			public int SelectedCoordY;

			/// <summary>
			/// Maps the tab's category to GameManager's catalogue array; any other category gives
			/// null.
			/// </summary>
			public GameManager.BluePrintProperty[] GetCatalogue()
			{
				switch(BluePrintCategory)
				{
					case (ItemEntity.eBluePrintCategory.abilities): return GameManager._Instance._BluePrintCatalogueAbilities;
					case (ItemEntity.eBluePrintCategory.weapons): return GameManager._Instance._BluePrintCatalogueWeapons;
					case (ItemEntity.eBluePrintCategory.clothes): return GameManager._Instance._BluePrintCatalogueClothes;
					case (ItemEntity.eBluePrintCategory.spells): return GameManager._Instance._BluePrintCatalogueSpells;
					case (ItemEntity.eBluePrintCategory.relics): return GameManager._Instance._BluePrintCatalogueRelics;
				}

				return null;
			}

			/// <summary>
			/// Draws one cell for a catalogue index: everything is hidden first, then the
			/// blueprint's phase chooses the back, the icon, the cost bar and text, the new sign
			/// and the stars.
			/// </summary>
			public void SetBluePrintItemGraphics(BluePrintProperty bluePrintProp, int bluePrintCatalogueIdx)
			{
				// Full reset, so drawing a new index over a reused cell leaves nothing from the
				// earlier state.
				bluePrintProp.BlueprintBackNotKnown.SetActive(false);
				bluePrintProp.BlueprintBackLocked.SetActive(false);
				bluePrintProp.Lock.SetActive(false);
				bluePrintProp.CheckMark.SetActive(false);
				bluePrintProp.EnergyCellSpentBarBack.SetActive(false);
				bluePrintProp.EnergyCellSpentNumber.SetActive(false);

				bluePrintProp.BlueprintBackUnlocked.SetActive(false);
				bluePrintProp.StarObject.SetActive(false);
				bluePrintProp.BlueprintBackMaxed.SetActive(false);

				bluePrintProp.ItemImage.sprite = this.BluePrintUI._EmptyInventoryIcon;
				bluePrintProp.NewItem.SetActive(false);

				var catalogue = GetCatalogue();
				// Indices past the catalogue end hide the whole cell; that is how a short last
				// page shows empty slots.
				if(bluePrintCatalogueIdx < catalogue.Length)
				{
					bluePrintProp.BluePrintObject.SetActive(true);
					bluePrintProp.ItemImage.sprite = catalogue[bluePrintCatalogueIdx].IconSprite;

					// Without a progress record the catalogue default phase is used and cells
					// spent counts as 0.
					var bluePrintProgressProperty = PlayerPanel._PlayerProgress.GetBluePrintProgressProperty(BluePrintCategory, catalogue[bluePrintCatalogueIdx].Type);
					GameManager.BluePrintProperty.eBluePrintPhase phase = GameManager.BluePrintProperty.eBluePrintPhase.not_known;
					int numCellsToUpgradeToThisLevel = 0;
					int numCellsToUpgradeToNextLevel = 0;
					if(bluePrintProgressProperty != null)
					{
						phase = bluePrintProgressProperty.Phase;
						numCellsToUpgradeToThisLevel = bluePrintProgressProperty.NumCellsSpentInThisPhase;
					}
					else
					{
						phase = catalogue[bluePrintCatalogueIdx].PhaseDefault;
						numCellsToUpgradeToThisLevel = 0;
					}

					switch(phase)
					{
						case (GameManager.BluePrintProperty.eBluePrintPhase.not_known):
							bluePrintProp.BlueprintBackNotKnown.SetActive(true);
							bluePrintProp.ItemImage.sprite = this.BluePrintUI._EmptyInventoryIcon;
							break;
						case (GameManager.BluePrintProperty.eBluePrintPhase.condition_not_met):
							bluePrintProp.BlueprintBackNotKnown.SetActive(true);
							bluePrintProp.ItemImage.sprite = this.BluePrintUI._EmptyInventoryIcon;
							break;
						// This phase shows just the item icon, with no back, bar or number.
						case (GameManager.BluePrintProperty.eBluePrintPhase.dropped_in_this_run):
							break;
						// Locked blueprints show the cost bar and spent/needed text, using the
						// global unlock cost when the entry asks for it; both new phases also show
						// the new sign.
						case (GameManager.BluePrintProperty.eBluePrintPhase.just_written_to_blueprint_book):
						case (GameManager.BluePrintProperty.eBluePrintPhase.use_cells_to_unlock_still_new_sign):
							bluePrintProp.BlueprintBackLocked.SetActive(true);
							bluePrintProp.EnergyCellSpentBarBack.SetActive(true);
							if(catalogue[bluePrintCatalogueIdx].UseGlobalNumCellsToUnlock)
							{
								numCellsToUpgradeToNextLevel = GameManager._Instance.GlobalNumCellsToUnlock;
							}
							else
							{
								numCellsToUpgradeToNextLevel = catalogue[bluePrintCatalogueIdx].NumCellsToUnlock;
							}
							// Example: 3 of 12 cells spent gives 25 percent, a bar at x 19.25, the
							// text "3/12" and 9 still needed.
							PlayerPanel.SetEnergyCellSpentBarPercent(bluePrintProp, 100 * numCellsToUpgradeToThisLevel / (float)numCellsToUpgradeToNextLevel);

							bluePrintProp.EnergyCellSpentNumber.SetActive(true);

							PlayerPanel.NumCellsNeedToNextPhase = numCellsToUpgradeToNextLevel - numCellsToUpgradeToThisLevel;
							bluePrintProp.EnergyCellSpentNumberText.text = numCellsToUpgradeToThisLevel.ToString() + "/" + numCellsToUpgradeToNextLevel.ToString();

			                bluePrintProp.NewItem.SetActive(true);
			                break;
						case (GameManager.BluePrintProperty.eBluePrintPhase.use_cells_to_unlock):
							bluePrintProp.BlueprintBackLocked.SetActive(true);
							bluePrintProp.EnergyCellSpentBarBack.SetActive(true);
							if(catalogue[bluePrintCatalogueIdx].UseGlobalNumCellsToUnlock)
							{
								numCellsToUpgradeToNextLevel = GameManager._Instance.GlobalNumCellsToUnlock;
							}
							else
							{
								numCellsToUpgradeToNextLevel = catalogue[bluePrintCatalogueIdx].NumCellsToUnlock;
							}
							PlayerPanel.SetEnergyCellSpentBarPercent(bluePrintProp, 100 * numCellsToUpgradeToThisLevel / (float)numCellsToUpgradeToNextLevel);

							bluePrintProp.EnergyCellSpentNumber.SetActive(true);

							PlayerPanel.NumCellsNeedToNextPhase = numCellsToUpgradeToNextLevel - numCellsToUpgradeToThisLevel;
							bluePrintProp.EnergyCellSpentNumberText.text = numCellsToUpgradeToThisLevel.ToString() + "/" + numCellsToUpgradeToNextLevel.ToString();
			                break;
						// Unlocked with no upgrades is already maxed: check mark, maxed back and a
						// full bar, with no stars.
						case (GameManager.BluePrintProperty.eBluePrintPhase.unlocked):
							if(catalogue[bluePrintCatalogueIdx].GetNumUpgrades() == 0)
							{
					            bluePrintProp.CheckMark.SetActive(true);
					            bluePrintProp.BlueprintBackMaxed.SetActive(true);
					            bluePrintProp.EnergyCellSpentBarBack.SetActive(true);
					            PlayerPanel.SetEnergyCellSpentBarPercent(bluePrintProp, 100);
							}
							else
							{
					            bluePrintProp.BlueprintBackUnlocked.SetActive(true);
					            bluePrintProp.EnergyCellSpentBarBack.SetActive(true);

					            if(catalogue[bluePrintCatalogueIdx].UseGlobalNumCellsToUpgrade)
					            {
					            	// Unlocked costs the first upgrade, index 0; each upgrade_n
					            	// phase uses index n for the next one.
					            	numCellsToUpgradeToNextLevel = GameManager._Instance.GlobalNumCellsToUpgrade[0];
					            }
					            else
					            {
					            	numCellsToUpgradeToNextLevel = catalogue[bluePrintCatalogueIdx].NumCellsToUpgrade[0];
					            }

					            PlayerPanel.SetEnergyCellSpentBarPercent(bluePrintProp, 100 * numCellsToUpgradeToThisLevel / (float)numCellsToUpgradeToNextLevel);

					            bluePrintProp.EnergyCellSpentNumber.SetActive(true);

					            PlayerPanel.NumCellsNeedToNextPhase = numCellsToUpgradeToNextLevel - numCellsToUpgradeToThisLevel;
					            bluePrintProp.EnergyCellSpentNumberText.text = numCellsToUpgradeToThisLevel.ToString() + "/" + numCellsToUpgradeToNextLevel.ToString();

					            bluePrintProp.StarObject.SetActive(true);
					            // In this phase no star is earned yet; NoStars shows one slot for
					            // each possible upgrade.
					            for(int j = 0; j < bluePrintProp.Stars.Length; j++)
					            {
					                bluePrintProp.Stars[j].SetActive(false);
					            }
					            for(int j = 0; j < bluePrintProp.NoStars.Length; j++)
					            {
					                bluePrintProp.NoStars[j].SetActive(j < catalogue[bluePrintCatalogueIdx].GetNumUpgrades());
					            }
					        }
			                break;
						// Upgrade_n at an item's final upgrade count is maxed; below that the cost
						// for step n is shown. The star rows are set in both cases.
						case (GameManager.BluePrintProperty.eBluePrintPhase.upgrade_1):
							if(catalogue[bluePrintCatalogueIdx].GetNumUpgrades() == 1)
							{
					            bluePrintProp.CheckMark.SetActive(true);
					            bluePrintProp.BlueprintBackMaxed.SetActive(true);
					            bluePrintProp.EnergyCellSpentBarBack.SetActive(true);
					            PlayerPanel.SetEnergyCellSpentBarPercent(bluePrintProp, 100);
							}
							else
							{
								bluePrintProp.BlueprintBackUnlocked.SetActive(true);
								bluePrintProp.EnergyCellSpentBarBack.SetActive(true);

								if(catalogue[bluePrintCatalogueIdx].UseGlobalNumCellsToUpgrade)
					            {
					            	numCellsToUpgradeToNextLevel = GameManager._Instance.GlobalNumCellsToUpgrade[1];
					            }
					            else
					            {
					            	numCellsToUpgradeToNextLevel = catalogue[bluePrintCatalogueIdx].NumCellsToUpgrade[1];
					            }

					            PlayerPanel.SetEnergyCellSpentBarPercent(bluePrintProp, 100 * numCellsToUpgradeToThisLevel / (float)numCellsToUpgradeToNextLevel);

					            bluePrintProp.EnergyCellSpentNumber.SetActive(true);
					            PlayerPanel.NumCellsNeedToNextPhase = numCellsToUpgradeToNextLevel - numCellsToUpgradeToThisLevel;
					            bluePrintProp.EnergyCellSpentNumberText.text = numCellsToUpgradeToThisLevel.ToString() + "/" + numCellsToUpgradeToNextLevel.ToString();
					        }

				            // Earned stars equal the phase number, here 1; for example an item
				            // with 3 upgrades shows one star and three slots.
				            bluePrintProp.StarObject.SetActive(true);
				            
				            for(int j = 0; j < bluePrintProp.Stars.Length; j++)
				            {
				                bluePrintProp.Stars[j].SetActive(j < 1);
				            }
				            for(int j = 0; j < bluePrintProp.NoStars.Length; j++)
				            {
				                bluePrintProp.NoStars[j].SetActive(j < catalogue[bluePrintCatalogueIdx].GetNumUpgrades());
				            }
				            break;

						case (GameManager.BluePrintProperty.eBluePrintPhase.upgrade_2):
							if(catalogue[bluePrintCatalogueIdx].GetNumUpgrades() == 2)
							{
					            bluePrintProp.CheckMark.SetActive(true);
					            bluePrintProp.BlueprintBackMaxed.SetActive(true);
					            bluePrintProp.EnergyCellSpentBarBack.SetActive(true);
					            PlayerPanel.SetEnergyCellSpentBarPercent(bluePrintProp, 100);
							}
							else
							{
								bluePrintProp.BlueprintBackUnlocked.SetActive(true);
								bluePrintProp.EnergyCellSpentBarBack.SetActive(true);

								if(catalogue[bluePrintCatalogueIdx].UseGlobalNumCellsToUpgrade)
					            {
					            	numCellsToUpgradeToNextLevel = GameManager._Instance.GlobalNumCellsToUpgrade[2];
					            }
					            else
					            {
					            	numCellsToUpgradeToNextLevel = catalogue[bluePrintCatalogueIdx].NumCellsToUpgrade[2];
					            }

					            PlayerPanel.SetEnergyCellSpentBarPercent(bluePrintProp, 100 * numCellsToUpgradeToThisLevel / (float)numCellsToUpgradeToNextLevel);

					            bluePrintProp.EnergyCellSpentNumber.SetActive(true);
					            PlayerPanel.NumCellsNeedToNextPhase = numCellsToUpgradeToNextLevel - numCellsToUpgradeToThisLevel;
					            bluePrintProp.EnergyCellSpentNumberText.text = numCellsToUpgradeToThisLevel.ToString() + "/" + numCellsToUpgradeToNextLevel.ToString();
					        }

				            bluePrintProp.StarObject.SetActive(true);
				            
				            for(int j = 0; j < bluePrintProp.Stars.Length; j++)
				            {
				                bluePrintProp.Stars[j].SetActive(j < 2);
				            }
				            for(int j = 0; j < bluePrintProp.NoStars.Length; j++)
				            {
				                bluePrintProp.NoStars[j].SetActive(j < catalogue[bluePrintCatalogueIdx].GetNumUpgrades());
				            }
				            break;
						case (GameManager.BluePrintProperty.eBluePrintPhase.upgrade_3):
							if(catalogue[bluePrintCatalogueIdx].GetNumUpgrades() == 3)
							{
					            bluePrintProp.CheckMark.SetActive(true);
					            bluePrintProp.BlueprintBackMaxed.SetActive(true);
					            bluePrintProp.EnergyCellSpentBarBack.SetActive(true);
					            PlayerPanel.SetEnergyCellSpentBarPercent(bluePrintProp, 100);
							}
							else
							{
								bluePrintProp.BlueprintBackUnlocked.SetActive(true);
								bluePrintProp.EnergyCellSpentBarBack.SetActive(true);

								if(catalogue[bluePrintCatalogueIdx].UseGlobalNumCellsToUpgrade)
					            {
					            	numCellsToUpgradeToNextLevel = GameManager._Instance.GlobalNumCellsToUpgrade[3];
					            }
					            else
					            {
					            	numCellsToUpgradeToNextLevel = catalogue[bluePrintCatalogueIdx].NumCellsToUpgrade[3];
					            }

					            PlayerPanel.SetEnergyCellSpentBarPercent(bluePrintProp, 100 * numCellsToUpgradeToThisLevel / (float)numCellsToUpgradeToNextLevel);

					            bluePrintProp.EnergyCellSpentNumber.SetActive(true);
					            PlayerPanel.NumCellsNeedToNextPhase = numCellsToUpgradeToNextLevel - numCellsToUpgradeToThisLevel;
					            bluePrintProp.EnergyCellSpentNumberText.text = numCellsToUpgradeToThisLevel.ToString() + "/" + numCellsToUpgradeToNextLevel.ToString();
					        }

				            bluePrintProp.StarObject.SetActive(true);
				            
				            for(int j = 0; j < bluePrintProp.Stars.Length; j++)
				            {
				                bluePrintProp.Stars[j].SetActive(j < 3);
				            }
				            for(int j = 0; j < bluePrintProp.NoStars.Length; j++)
				            {
				                bluePrintProp.NoStars[j].SetActive(j < catalogue[bluePrintCatalogueIdx].GetNumUpgrades());
				            }
				            break;
						case (GameManager.BluePrintProperty.eBluePrintPhase.upgrade_4):
							if(catalogue[bluePrintCatalogueIdx].GetNumUpgrades() == 4)
							{
					            bluePrintProp.CheckMark.SetActive(true);
					            bluePrintProp.BlueprintBackMaxed.SetActive(true);
					            bluePrintProp.EnergyCellSpentBarBack.SetActive(true);
					            PlayerPanel.SetEnergyCellSpentBarPercent(bluePrintProp, 100);
							}
							else
							{
								bluePrintProp.BlueprintBackUnlocked.SetActive(true);
								bluePrintProp.EnergyCellSpentBarBack.SetActive(true);

					            if(catalogue[bluePrintCatalogueIdx].UseGlobalNumCellsToUpgrade)
					            {
					            	numCellsToUpgradeToNextLevel = GameManager._Instance.GlobalNumCellsToUpgrade[4];
					            }
					            else
					            {
					            	numCellsToUpgradeToNextLevel = catalogue[bluePrintCatalogueIdx].NumCellsToUpgrade[4];
					            }

					            PlayerPanel.SetEnergyCellSpentBarPercent(bluePrintProp, 100 * numCellsToUpgradeToThisLevel / (float)numCellsToUpgradeToNextLevel);

					            bluePrintProp.EnergyCellSpentNumber.SetActive(true);
					            PlayerPanel.NumCellsNeedToNextPhase = numCellsToUpgradeToNextLevel - numCellsToUpgradeToThisLevel;
					            bluePrintProp.EnergyCellSpentNumberText.text = numCellsToUpgradeToThisLevel.ToString() + "/" + numCellsToUpgradeToNextLevel.ToString();
					        }

				            bluePrintProp.StarObject.SetActive(true);
				            
				            for(int j = 0; j < bluePrintProp.Stars.Length; j++)
				            {
				                bluePrintProp.Stars[j].SetActive(j < 4);
				            }
				            for(int j = 0; j < bluePrintProp.NoStars.Length; j++)
				            {
				                bluePrintProp.NoStars[j].SetActive(j < catalogue[bluePrintCatalogueIdx].GetNumUpgrades());
				            }
				            break;
						case (GameManager.BluePrintProperty.eBluePrintPhase.upgrade_5):
							if(catalogue[bluePrintCatalogueIdx].GetNumUpgrades() == 5)
							{
					            bluePrintProp.CheckMark.SetActive(true);
					            bluePrintProp.BlueprintBackMaxed.SetActive(true);
					            bluePrintProp.EnergyCellSpentBarBack.SetActive(true);
					            PlayerPanel.SetEnergyCellSpentBarPercent(bluePrintProp, 100);
							}
							else
							{
								bluePrintProp.BlueprintBackUnlocked.SetActive(true);
								bluePrintProp.EnergyCellSpentBarBack.SetActive(true);

					            if(catalogue[bluePrintCatalogueIdx].UseGlobalNumCellsToUpgrade)
					            {
					            	numCellsToUpgradeToNextLevel = GameManager._Instance.GlobalNumCellsToUpgrade[5];
					            }
					            else
					            {
					            	numCellsToUpgradeToNextLevel = catalogue[bluePrintCatalogueIdx].NumCellsToUpgrade[5];
					            }

					            PlayerPanel.SetEnergyCellSpentBarPercent(bluePrintProp, 100 * numCellsToUpgradeToThisLevel / (float)numCellsToUpgradeToNextLevel);

					            bluePrintProp.EnergyCellSpentNumber.SetActive(true);
					            PlayerPanel.NumCellsNeedToNextPhase = numCellsToUpgradeToNextLevel - numCellsToUpgradeToThisLevel;
					            bluePrintProp.EnergyCellSpentNumberText.text = numCellsToUpgradeToThisLevel.ToString() + "/" + numCellsToUpgradeToNextLevel.ToString();
					        }

				            bluePrintProp.StarObject.SetActive(true);
				            
				            for(int j = 0; j < bluePrintProp.Stars.Length; j++)
				            {
				                bluePrintProp.Stars[j].SetActive(j < 5);
				            }
				            for(int j = 0; j < bluePrintProp.NoStars.Length; j++)
				            {
				                bluePrintProp.NoStars[j].SetActive(j < catalogue[bluePrintCatalogueIdx].GetNumUpgrades());
				            }
				            break;
					}
				}
				else
				{
					bluePrintProp.BluePrintObject.SetActive(false);
				}
			}

			/// <summary>
			/// Redraws all 20 slots from FirstVisibleItemIdx, so slots past the catalogue end are
			/// hidden.
			/// </summary>
			public void RefreshItems()
			{
				for(int i = 0; i < PlayerPanel.BluePrintItems.Length; i++)
				{
					SetBluePrintItemGraphics(PlayerPanel.BluePrintItems[i], FirstVisibleItemIdx + i);
				}
			}

			/// <summary>
			/// Spends one energy cell on the selected blueprint when its phase takes cells, then
			/// redraws and opens the unlock or upgrade popup once the cost is met.
			/// </summary>
			public void SpendCell()
			{
				// The cell-out effect plays when the player has no cells as feedback, and the
				// spend stops further down.
				if(PlayerPanel._PlayerEntity._EnergyCell == 0)
				{
					PlayerPanel.CellEffectOutParticleSystem.Play();
				}
				var visibleBluePrintIdx = SelectedCoordY * 4 + SelectedCoordX;
				var realBluePrintIdx = FirstVisibleItemIdx + visibleBluePrintIdx;
				var catalogue = GetCatalogue();
				var itemType = catalogue[realBluePrintIdx].Type;

				var bluePrintProgressProp = PlayerPanel._PlayerProgress.GetBluePrintProgressProperty(BluePrintCategory, itemType);
				// Blueprints without a progress record can't take cells.
				if(bluePrintProgressProp == null) return;

				// Unknown, condition-not-met and dropped phases refuse cells; locked phases accept
				// them; unlocked and upgrade phases accept them until the final upgrade.
				switch(bluePrintProgressProp.Phase)
				{
					case(GameManager.BluePrintProperty.eBluePrintPhase.not_known): return;
					case(GameManager.BluePrintProperty.eBluePrintPhase.condition_not_met): return;
					case(GameManager.BluePrintProperty.eBluePrintPhase.dropped_in_this_run): return;
					case(GameManager.BluePrintProperty.eBluePrintPhase.just_written_to_blueprint_book):
					case(GameManager.BluePrintProperty.eBluePrintPhase.use_cells_to_unlock_still_new_sign):
					case(GameManager.BluePrintProperty.eBluePrintPhase.use_cells_to_unlock):break;
					case(GameManager.BluePrintProperty.eBluePrintPhase.unlocked):
						// At the final upgrade the check-mark animation plays and no cell is
						// taken.
						if(catalogue[realBluePrintIdx].GetNumUpgrades() == 0)
						{
				            PlayerPanel.BluePrintItems[visibleBluePrintIdx].BlueprintAnimator.Play(_Hash_check_mark, 0, 0f);
							return;
						}
						break;
					case(GameManager.BluePrintProperty.eBluePrintPhase.upgrade_1):
						if(catalogue[realBluePrintIdx].GetNumUpgrades() == 1)
						{
				            PlayerPanel.BluePrintItems[visibleBluePrintIdx].BlueprintAnimator.Play(_Hash_check_mark, 0, 0f);
							return;
						}
						break;
					case(GameManager.BluePrintProperty.eBluePrintPhase.upgrade_2):
						if(catalogue[realBluePrintIdx].GetNumUpgrades() == 2)
						{
				            PlayerPanel.BluePrintItems[visibleBluePrintIdx].BlueprintAnimator.Play(_Hash_check_mark, 0, 0f);
							return;
						}
						break;
					case(GameManager.BluePrintProperty.eBluePrintPhase.upgrade_3):
						if(catalogue[realBluePrintIdx].GetNumUpgrades() == 3)
						{
				            PlayerPanel.BluePrintItems[visibleBluePrintIdx].BlueprintAnimator.Play(_Hash_check_mark, 0, 0f);
							return;
						}
						break;
					case(GameManager.BluePrintProperty.eBluePrintPhase.upgrade_4):
						if(catalogue[realBluePrintIdx].GetNumUpgrades() == 4)
						{
				            PlayerPanel.BluePrintItems[visibleBluePrintIdx].BlueprintAnimator.Play(_Hash_check_mark, 0, 0f);
							return;
						}
						break;
					case(GameManager.BluePrintProperty.eBluePrintPhase.upgrade_5):
						if(catalogue[realBluePrintIdx].GetNumUpgrades() == 5)
						{
				            PlayerPanel.BluePrintItems[visibleBluePrintIdx].BlueprintAnimator.Play(_Hash_check_mark, 0, 0f);
							return;
						}
						break;
				}

				// Checked after the phase tests, so a maxed blueprint still plays its check mark
				// for a player with no cells.
				if(PlayerPanel._PlayerEntity._EnergyCell == 0) return;

				PlayerPanel._PlayerEntity._EnergyCell--;
				PlayerPanel._PlayerEntity.PlayerTopPanel.SetEnergyCellNumber(PlayerPanel._PlayerEntity._EnergyCell);
				PlayerPanel.SetEnergyCellNumberText(PlayerPanel._PlayerEntity._EnergyCell);
				// The new count is the record's count plus one.
				PlayerPanel._PlayerProgress.SetBluePrintNumCellsSpent(BluePrintCategory, itemType, 1 + bluePrintProgressProp.NumCellsSpentInThisPhase);
				PlayerPanel.BluePrintItems[visibleBluePrintIdx].CellEffectParticleSystem.Stop();
				PlayerPanel.BluePrintItems[visibleBluePrintIdx].CellEffectParticleSystem.Clear();
				PlayerPanel.BluePrintItems[visibleBluePrintIdx].CellEffectParticleSystem.Play();
				PlayerPanel.CellEffectOutParticleSystem.Play();

				// Both redraws rewrite NumCellsNeedToNextPhase for this blueprint from its stored
				// spent count, so the test below sees the result of this spend.
				SetBluePrintItemGraphics(PlayerPanel.BluePrintItems[visibleBluePrintIdx], realBluePrintIdx);
				SetBluePrintItemGraphics(PlayerPanel.PopupBluePrintProperty, realBluePrintIdx);


				// Cost met: the shared value goes back to -1 before a popup opens.
				if(PlayerPanel.NumCellsNeedToNextPhase <= 0)
				{
					PlayerPanel.NumCellsNeedToNextPhase = -1;

					// The < comparison treats every phase ordered before unlocked as still locked,
					// so that branch opens the unlock popup and queues the item prefab for
					// dropping; otherwise an upgrade popup opens.
					if(bluePrintProgressProp.Phase < GameManager.BluePrintProperty.eBluePrintPhase.unlocked)
					{
						PlayerPanel.ShowPopUpUnlockedItem();
						
						PlayerPanel.AddItemPrefabToDropList();
					}
					else
					{
						PlayerPanel.ShowPopUpUpgradedItem();
					}
				}
				

			}

			/// <summary>
			/// Returns the prefab of the selected entry, using the same index formula as the
			/// selection.
			/// </summary>
			public GameObject GetSelectedItemPrefab()
			{
				var visibleBluePrintIdx = SelectedCoordY * 4 + SelectedCoordX;
				var realBluePrintIdx = FirstVisibleItemIdx + visibleBluePrintIdx;
				var catalogue = GetCatalogue();

				return catalogue[realBluePrintIdx].ItemObject;
			}
		}

		/// <summary>
		/// One queue entry: the category and catalogue index of a just-written blueprint.
		/// </summary>
		public class JustWrittenItemProperty
		{
			public ItemEntity.eBluePrintCategory BluePrintCategory;
			public int BluePrintCatalogueIdx;
		}
	};

	/// <summary>
	/// Builds the four panel records and binds their widgets by walking named children; a player
	/// canvas that is missing leaves its panel unbound.
	/// </summary>
	private void Awake()
	{
		PlayerPanels = new List<PlayerPanel>();
		// Each panel gets 20 empty cells and one tab per tab enum value before any widget is
		// found.
		for(int i = 0; i < 4; i++)
		{
			var p = new PlayerPanel(); 

			for(int j = 0; j < p.BluePrintItems.Length; j++)
			{
				p.BluePrintItems[j] = new PlayerPanel.BluePrintProperty();
			}
			p.Tabs = new List<PlayerPanel.TabProperty>();
			for(int j = 0; j < Enum.GetValues(typeof(PlayerPanel.eBluePrintCategoryTab)).Length; j++)
			{
				var pt = new PlayerPanel.TabProperty();
				pt.BluePrintUI = this;
				pt.PlayerPanel = p;
				p.Tabs.Add(pt);
			}

			PlayerPanels.Add(p);
		}

		// full_screen_canvas must exist, since everything else is searched under it.
		var topLevelChildren = Utils.GetTopLevelChildren(transform);
		foreach(Transform child in topLevelChildren)
		{
			if(child.gameObject.name == "full_screen_canvas")
			{
				_UIGfx = child.gameObject;
			}
		}

		topLevelChildren = Utils.GetTopLevelChildren(_UIGfx.transform);
		foreach(Transform child in topLevelChildren)
		{
			if(child.gameObject.name == "p1_canvas")
			{
				PlayerPanels[0].CanvasObject = child.gameObject;
			}
			else if(child.gameObject.name == "p2_canvas")
			{
				PlayerPanels[1].CanvasObject = child.gameObject;
			}
			else if(child.gameObject.name == "p3_canvas")
			{
				PlayerPanels[2].CanvasObject = child.gameObject;
			}
			else if(child.gameObject.name == "p4_canvas")
			{
				PlayerPanels[3].CanvasObject = child.gameObject;
			}
			else if(child.gameObject.name == "info_bar")
			{
				InfoBar = child.gameObject;
			}
		}

		// The per-panel lookups below expect top, info, arrows, player_pointer and popup_panel
		// under each canvas.
		for(int i = 0; i < PlayerPanels.Count; i++)
		{
			var panel = PlayerPanels[i];
			if(panel.CanvasObject == null)
			{
				continue;
			}

			panel.CanvasAnimator = panel.CanvasObject.GetComponent<Animator>();

			// get children
			GameObject top = null;
			GameObject info = null;
			GameObject arrows = null;
			GameObject playerPointer = null;
			int bluePrintItemIdx = 0;
			topLevelChildren = Utils.GetTopLevelChildren(panel.CanvasObject.transform);
			foreach(Transform child in topLevelChildren)
			{
				// Cells are matched only in order: bp_item_1 is accepted after bp_item_0 has been
				// found, so the children must appear in index order.
				if(child.gameObject.name == "bp_item_" + bluePrintItemIdx)
				{
					panel.BluePrintItems[bluePrintItemIdx].BluePrintObject = child.gameObject;
					bluePrintItemIdx++;
				}
				else if(child.gameObject.name == "top")
				{
					top = child.gameObject;
				}
				else if(child.gameObject.name == "info")
				{
					info = child.gameObject;
				}
	            else if(child.gameObject.name == "ability_tab")
	            {
	            	int tabIdx = panel.GetTabIdx(PlayerPanel.eBluePrintCategoryTab.abilities);
	                panel.Tabs[tabIdx].TabObject = child.gameObject;
	                panel.Tabs[tabIdx].BluePrintCategory = ItemEntity.eBluePrintCategory.abilities;
	            }
	            else if(child.gameObject.name == "weapons_tab")
	            {
	            	int tabIdx = panel.GetTabIdx(PlayerPanel.eBluePrintCategoryTab.weapons);
	                panel.Tabs[tabIdx].TabObject = child.gameObject;
	                panel.Tabs[tabIdx].BluePrintCategory = ItemEntity.eBluePrintCategory.weapons;
	            }
	            else if(child.gameObject.name == "clothes_tab")
	            {
	            	int tabIdx = panel.GetTabIdx(PlayerPanel.eBluePrintCategoryTab.clothes);
	                panel.Tabs[tabIdx].TabObject = child.gameObject;
	                panel.Tabs[tabIdx].BluePrintCategory = ItemEntity.eBluePrintCategory.clothes;
	            }
	            else if(child.gameObject.name == "spells_tab")
	            {
	            	int tabIdx = panel.GetTabIdx(PlayerPanel.eBluePrintCategoryTab.spells);
	                panel.Tabs[tabIdx].TabObject = child.gameObject;
	                panel.Tabs[tabIdx].BluePrintCategory = ItemEntity.eBluePrintCategory.spells;
	            }
	            else if(child.gameObject.name == "items_tab")
	            {
	            	// items_tab is the relics tab.
	            	int tabIdx = panel.GetTabIdx(PlayerPanel.eBluePrintCategoryTab.relics);
	                panel.Tabs[tabIdx].TabObject = child.gameObject;
	                panel.Tabs[tabIdx].BluePrintCategory = ItemEntity.eBluePrintCategory.relics;
	            }
				else if(child.gameObject.name == "arrows")
				{
					arrows = child.gameObject;
				}
				else if(child.gameObject.name == "ready_border")
				{
					panel.ReadyBorder = child.gameObject;
				}
				else if(child.gameObject.name == "popup_panel")
				{
					panel.PopupPanel = child.gameObject;
					panel.PopupPanelAnimator = panel.PopupPanel.GetComponent<Animator>();
				}
	            else if(child.gameObject.name == "player_pointer")
	            {
	                playerPointer = child.gameObject;
	            }
			}

			// Each tab's new sign is the descendant named new_blueprint, searched including
			// inactive objects and stored by tab index.
			for(int i_ = 0; i_ < panel.Tabs.Count; i_++)
			{
				var children = panel.Tabs[i_].TabObject.transform.GetComponentsInChildren<Transform>(true);
				foreach(Transform child in children)
				{
		            if(child.gameObject.name == "new_blueprint")
		            {
		            	panel.NewTabSigns[i_] = child.gameObject;
		            }
				}
			}		

			topLevelChildren = Utils.GetTopLevelChildren(top.transform);
			foreach(Transform child in topLevelChildren)
			{
				if(child.gameObject.name == "e_cell_number")
				{
					panel.EnergyCellNumber = child.gameObject.GetComponent<Text>();
				}
				else if(child.gameObject.name == "effect_e_cell_out")
				{
					panel.CellEffectOutParticleSystem = child.gameObject.GetComponentInChildren<ParticleSystem>();
				}
			}

			topLevelChildren = Utils.GetTopLevelChildren(arrows.transform);
			foreach(Transform child in topLevelChildren)
			{
				if(child.gameObject.name == "arrow_up")
				{
					panel.ArrowUp = child.gameObject;
					panel.ArrowUpAnimator = child.gameObject.GetComponent<Animator>();
				}
				else if(child.gameObject.name == "arrow_down")
				{
					panel.ArrowDown = child.gameObject;
					panel.ArrowDownAnimator = child.gameObject.GetComponent<Animator>();
				}
			}

			// Searches every popup descendant, including inactive ones, because many popup widgets
			// are nested and hidden at startup.
			var children_ = panel.PopupPanel.transform.GetComponentsInChildren<Transform>(true);
			foreach(Transform child in children_)
			{
				if(child.gameObject.name == "bp_item")
				{
					panel.PopupBluePrintProperty.BluePrintObject = child.gameObject;
					bluePrintItemIdx++;
				}
				else if(child.gameObject.name == "popup_header")
				{
					panel.PopupHeader = child.gameObject.GetComponent<Text>();
				}
				else if(child.gameObject.name == "item_name")
				{
					panel.PopupItemName = child.gameObject.GetComponent<Text>();
				}
				else if(child.gameObject.name == "item_description")
				{
					panel.PopupItemDescription = child.gameObject.GetComponent<Text>();
				}

				else if(child.gameObject.name.Contains("scalable_2field"))
				{
					// Slot numbers come from the name suffix, so the rows may appear in any order;
					// slot 0 gives the base Y.
					for(int i_ = 0; i_ < panel.PopupComplexItem2FieldTransform.Length; i_++)
					{
						if(child.gameObject.name == "scalable_2field_" + i_)
						{
							panel.PopupComplexItem2FieldTransform[i_] = child.gameObject.GetComponent<RectTransform>();
							if(i_ == 0)
							{
								panel.PopupComplexItem2FieldBasePositionY = panel.PopupComplexItem2FieldTransform[i_].transform.localPosition.y;
							}
						}
					}
				}
				else if(child.gameObject.name.Contains("scalable_1field"))
				{
					for(int i_ = 0; i_ < panel.PopupComplexItem1FieldTransform.Length; i_++)
					{
						if(child.gameObject.name == "scalable_1field_" + i_)
						{
							panel.PopupComplexItem1FieldTransform[i_] = child.gameObject.GetComponent<RectTransform>();
							if(i_ == 0)
							{
								panel.PopupComplexItem1FieldBasePositionY = panel.PopupComplexItem1FieldTransform[i_].transform.localPosition.y;
								// One line's height is slot 0's designed height minus 1, matching
								// the +1 added when one-column rows are resized.
								panel.PopupScalableTransformOneLineHeight = panel.PopupComplexItem1FieldTransform[i_].sizeDelta.y - 1;
							}
						}
					}
				}

				else if(child.gameObject.name.Contains("2field_complex_item"))
				{
					for(int i_ = 0; i_ < panel.PopupComplexItem2FieldDescription.Length; i_++)
					{
						if(child.gameObject.name == "2field_complex_item_description_" + i_)
						{
							panel.PopupComplexItem2FieldDescription[i_] = child.gameObject.GetComponent<Text>();
						}
						else if(child.gameObject.name == "2field_complex_item_value_" + i_)
						{
							panel.PopupComplexItem2FieldValue[i_] = child.gameObject.GetComponent<Text>();
						}
					}
				}
				else if(child.gameObject.name.Contains("1field_complex_item"))
				{
					for(int i_ = 0; i_ < panel.PopupComplexItem1FieldDescription.Length; i_++)
					{
						if(child.gameObject.name == "1field_complex_item_description_" + i_)
						{
							panel.PopupComplexItem1FieldDescription[i_] = child.gameObject.GetComponent<Text>();
						}
					}
				}

				else if(child.gameObject.name == "effect_new")
				{
					panel.PopupEffectNewParticleSystem = child.gameObject.GetComponentInChildren<ParticleSystem>();
				}
				else if(child.gameObject.name == "effect_unlocked")
				{
					panel.PopupEffectUnlockedParticleSystem = child.gameObject.GetComponentInChildren<ParticleSystem>();
				}
				else if(child.gameObject.name == "effect_upgraded")
				{
					panel.PopupEffectUpgradedParticleSystem = child.gameObject.GetComponentInChildren<ParticleSystem>();
				}
			}
			// Binds the popup cell's parts the same way as the grid cells.
			AwakeBluePrintProperty(panel.PopupBluePrintProperty);

			topLevelChildren = Utils.GetTopLevelChildren(playerPointer.transform);
			foreach(Transform child in topLevelChildren)
			{
				if(child.gameObject.name == "pointer_color")
				{
					panel.PointerColor = child.gameObject.GetComponent<Image>();
				}
			}

			topLevelChildren = Utils.GetTopLevelChildren(info.transform);
			foreach(Transform child in topLevelChildren)
			{
				if(child.gameObject.name == "item_name")
				{
					panel.ItemName = child.gameObject.GetComponent<Text>();
				}
				else if(child.gameObject.name == "item_description")
				{
					panel.ItemDescription = child.gameObject.GetComponent<Text>();
				}

				else if(child.gameObject.name == "more_info_button_image")
				{
					panel.ItemMoreInfoButton = child.gameObject;
				}
				else if(child.gameObject.name == "more_info_text")
				{
					panel.ItemMoreInfoText = child.gameObject.GetComponent<Text>();
				}
				else if(child.gameObject.name == "free_item_button_image")
				{
					panel.FreeItemButton = child.gameObject;
				}
				else if(child.gameObject.name == "free_item_text")
				{
					panel.FreeItemText = child.gameObject.GetComponent<Text>();
				}
			}

			// Each grid cell's parts are bound after its bp_item object was found in the canvas
			// scan.
			for(int j = 0; j < panel.BluePrintItems.Length; j++)
			{
				AwakeBluePrintProperty(panel.BluePrintItems[j]);
			}
		}
	}

	/// <summary>
	/// Binds a cell's parts by name among all its descendants, including inactive ones, and takes
	/// the Animator from the cell root.
	/// </summary>
	private void AwakeBluePrintProperty(PlayerPanel.BluePrintProperty b)
	{
		b.BlueprintAnimator = b.BluePrintObject.GetComponent<Animator>();

		// GetComponentsInChildren also returns the root transform, and it walks the hierarchy
		// depth first.
		var children = b.BluePrintObject.transform.GetComponentsInChildren<Transform>(true);
		int i = 0;
		int j = 0;
		foreach(Transform child in children)
		{
			if(child.gameObject.name == "blueprint_selected")
			{
				b.BlueprintSelected = child.gameObject;
			}
			else if(child.gameObject.name == "blueprint_back")
			{
				b.BlueprintBackUnlocked = child.gameObject;
			}
			else if(child.gameObject.name == "blueprint_back_locked")
			{
				b.BlueprintBackLocked = child.gameObject;
			}
			else if(child.gameObject.name == "blueprint_back_maxed")
			{
				b.BlueprintBackMaxed = child.gameObject;
			}
			else if(child.gameObject.name == "blueprint_back_na")
			{
				b.BlueprintBackNotKnown = child.gameObject;
			}

			else if(child.gameObject.name == "blueprint_item")
			{
				b.ItemImage = child.gameObject.GetComponent<Image>();
				b.ItemImage.sprite = _EmptyInventoryIcon;
			}
			else if(child.gameObject.name == "star")
			{
				b.StarObject = child.gameObject;
			}
			else if(child.gameObject.name == "blueprint_nostar_" + (j + 1))
			{
				// Stars and empty slots are numbered from 1 and accepted only in order, filling
				// array slots 0 to 4.
				b.NoStars[j] = child.gameObject;
				j++;
			}
			else if(child.gameObject.name == "blueprint_star_" + (i + 1))
			{
				b.Stars[i] = child.gameObject;
				i++;
			}
			else if(child.gameObject.name == "e_cell_spent_bar_back")
			{
				b.EnergyCellSpentBarBack = child.gameObject;
			}
			else if(child.gameObject.name == "e_cell_spent_bar")
			{
				b.EnergyCellSpentBar = child.gameObject;
			}
			else if(child.gameObject.name == "lock")
			{
				b.Lock = child.gameObject;
			}
			else if(child.gameObject.name == "check_mark")
			{
				b.CheckMark = child.gameObject;
			}
			else if(child.gameObject.name == "e_cell_spent_number")
			{
				b.EnergyCellSpentNumber = child.gameObject;
				b.EnergyCellSpentNumberText = child.gameObject.GetComponent<Text>();
			}
			else if(child.gameObject.name == "new")
			{
				b.NewItem = child.gameObject;
			}
			else if(child.gameObject.name == "effect_e_cell_in")
			{
				b.CellEffectParticleSystem = child.gameObject.GetComponentInChildren<ParticleSystem>();
			}
		}
	}

	private void Start()
	{
	}

	/// <summary>
	/// Opens the screen: sets up the canvas and start animation, binds each present player to its
	/// panel and starts the opening coroutines, then records which camp abilities were already
	/// unlocked.
	/// </summary>
	public void Activate()
	{
		gameObject.SetActive(true);
		
		// The canvas is rendered by the game camera on the UI sorting layer at order 99.
		_UIGfx.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
		_UIGfx.GetComponent<Canvas>().worldCamera = GameManager._Instance._CameraScript.GetComponent<Camera>();
		_UIGfx.GetComponent<Canvas>().sortingLayerName = "UI";
		_UIGfx.GetComponent<Canvas>().sortingOrder = 99;

		_UIGfx.GetComponent<Animator>().Play(_Hash_on, 0, 0);


		// choose the first player in the list as the "main player"
		bool main = false;

		// for each player
		for(int i = 0; i < PlayerPanels.Count; i++)
		{
			var panel = PlayerPanels[i];
			// Panel i is given to the player whose id is i; panels with no such player are hidden
			// below.
			foreach(PlayerEntity pe in GameManager._Instance.GetActiveMapData()._Players)
			{
				if(pe._PlayerId == i)
				{
					panel._BluePrintUI = this;
					panel._PlayerEntity = pe;
					panel._PlayerProgress = GameManager._Instance.GetPlayerProgress(pe._PlayerId);
					// The input wrapper is built from the controller id minus one.
					panel._PlayerInput = new PlayerInputRewired(pe.GetPlayerControllerId() - 1);

            		Utils.SetControllerGlyphPlayerControllerID(panel.CanvasObject, pe.GetPlayerControllerId());

					panel.ArrowUpDisabled = true;
					panel.ArrowDownDisabled = true;

					if(!main)
					{
						main = true;
            			Utils.SetControllerGlyphPlayerControllerID(InfoBar, pe.GetPlayerControllerId());
					}

					panel.SetEnergyCellNumberText(pe._EnergyCell);

					// Called inside the loop, so it runs once for each present player.
					GameManager._Instance.WriteAcquiredBluePrintsToBook(true);

					// Opening is started before SetActiveTab and the just-written queue are
					// filled; the coroutine only reads the queue after its delay, when that setup
					// is done.
					panel.SetPanelStatus_pre_active();
					StartCoroutine(panel.SetPanelStatus_pre_active_IEnumerator());
					StartCoroutine(panel.SetPanelStatus_pre_active_toppanel_IEnumerator());
					// Colours are chosen by player number i + 1.
					panel.SetColor(GameManager._Instance.GetPlayerColor(i + 1));
					panel.SetActiveTab(panel.ActiveTab);

					panel.UpdateNewItemSignOnTabs();
					// The first queued popup is filled now; the opening coroutine then moves the
					// panel into the popup instead of active.
					if(panel.CollectJustWrittenItems())
					{
						panel.ShowPopUpAJustWrittenItem();
					}
				}
			}
			// A panel matched by no player keeps a null player and is hidden.
			if(panel._PlayerEntity == null)
			{
				PlayerPanels[i].SetPanelStatus_hidden();
			}
		}

		// Input is enabled only after every panel is set up.
		PlayerInputEnabled = true;

		SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "panel_on_off", true, true, false);

		// Records whether any player already had each of these abilities; Deactivate refreshes the
		// matching camp stands only when one was unlocked during this session.
		AlreadyUnlockedBluePrint_ability_gunsmith = false;
		foreach(PlayerEntity pe in GameManager._Instance.GetActiveMapData()._Players)
		{
			if(pe.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_gunsmith))
			{
				AlreadyUnlockedBluePrint_ability_gunsmith = true;
				break;
			}
		}

		AlreadyUnlockedBluePrint_ability_medic = false;
		foreach(PlayerEntity pe in GameManager._Instance.GetActiveMapData()._Players)
		{
			if(pe.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_medic))
			{
				AlreadyUnlockedBluePrint_ability_medic = true;
				break;
			}
		}

		AlreadyUnlockedBluePrint_ability_vr_specialist = false;
		foreach(PlayerEntity pe in GameManager._Instance.GetActiveMapData()._Players)
		{
			if(pe.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_vr_specialist))
			{
				AlreadyUnlockedBluePrint_ability_vr_specialist = true;
				break;
			}
		}
	}

	/// <summary>
	/// Snapshots taken in Activate and read in Deactivate.
	/// </summary>
	private bool AlreadyUnlockedBluePrint_ability_gunsmith;
	private bool AlreadyUnlockedBluePrint_ability_medic;
	private bool AlreadyUnlockedBluePrint_ability_vr_specialist;
	/// <summary>
	/// Closes the screen: drops queued item prefabs from the chief NPC, refreshes camp stands for
	/// newly unlocked abilities, tells GameManager and frees the panels.
	/// </summary>
	private void Deactivate()
	{
		foreach(NPCEntity ne in GameManager._Instance.GetActiveMapData()._NPCs)
		{
			// Drops happen only if an NPC named chief is in the active map; otherwise the queues
			// are kept.
			if(ne.gameObject.name == "chief")
			{
				for(int i = 0; i < PlayerPanels.Count; i++)
				{
					var panel = PlayerPanels[i];
					if(panel.ItemPrefabsToDrop == null) continue;
					for(int j = 0; j < panel.ItemPrefabsToDrop.Count; j++)
					{
						// Each queued prefab is counted as dropped in this run and then dropped
						// from the chief.
						GameManager._Instance.ChangeNumDroppedInThisRun(panel.ItemPrefabsToDrop[j], 1);
						ne.CreateItemAndDrop(panel.ItemPrefabsToDrop[j], 1.5f, false);
					}
					panel.ItemPrefabsToDrop.Clear();
				}

				// The two GameManager test flags each drop 50 random prefabs from the chief; a
				// lookup that returns nothing is skipped.
				if(GameManager._Instance.ChiefDropsLotOfBluePrintsTest)
				{
					for(int i = 0; i < 50; i++)
					{
						var item = GameManager._Instance.GetRandomBluePrintPrefab(100);
						if(item)
						{
							ne.CreateItemAndDrop(item, 1.5f, false);
						}
					}
				}

				if(GameManager._Instance.ChiefDropsLotOfActiveItemsTest)
				{
					for(int i = 0; i < 50; i++)
					{
						var item = GameManager._Instance.GetRandomActiveItemPrefab(100);
						if(item)
						{
							ne.CreateItemAndDrop(item, 1.5f, false);
						}
					}
				}
			}
		}

		// Weapon stands refresh only in the camp mission room and only if gunsmith was locked when
		// the screen opened and is now unlocked for some player.
		if(!AlreadyUnlockedBluePrint_ability_gunsmith && GameManager._Instance.IsMissionRoomActiveCamp())
		{
			foreach(PlayerEntity pe in GameManager._Instance.GetActiveMapData()._Players)
			{
				if(pe.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_gunsmith))
				{
					GameManager._Instance.GetActiveMapData().RefreshItemsOnWeaponStands();
					break;
				}
			}
		}

		if(!AlreadyUnlockedBluePrint_ability_medic && GameManager._Instance.IsMissionRoomActiveCamp())
		{
			foreach(PlayerEntity pe in GameManager._Instance.GetActiveMapData()._Players)
			{
				if(pe.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_medic))
				{
					GameManager._Instance.GetActiveMapData().RefreshItemsOnFreeDrinkStands();
					break;
				}
			}
		}

		if(!AlreadyUnlockedBluePrint_ability_vr_specialist && GameManager._Instance.IsMissionRoomActiveCamp())
		{
			foreach(PlayerEntity pe in GameManager._Instance.GetActiveMapData()._Players)
			{
				if(pe.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_vr_specialist))
				{
					GameManager._Instance.GetActiveMapData().RefreshItemsOnFreeSpellStands();
					break;
				}
			}
		}

		// GameManager is told before the player references are cleared.
		GameManager._Instance.BluePrintUIDeactivated();

		for(int i = 0; i < PlayerPanels.Count; i++)
		{
			var panel = PlayerPanels[i];
			// Clearing the player lets DoEndAnim and the next Activate see the panel as free.
			panel._PlayerEntity = null;
		}

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Reads each bound panel's input once per frame and acts on its status; within a status the
	/// else-if chain allows one action per frame, in listed priority.
	/// </summary>
	private void Update()
	{
		if(!PlayerInputEnabled) return;

		for(int i = 0; i < PlayerPanels.Count; i++)
		{
			var panel = PlayerPanels[i];
			// Panels never bound in Activate have no input and are skipped.
			if(panel._PlayerInput == null) continue;
			panel._PlayerInput.UpdatePlayerInput();

			switch(panel.PlayerPanelStatus)
			{
				case ePlayerPanelStatus.hidden: break;
				case ePlayerPanelStatus.active:
					if(panel.SelectedChangeEnabled)
					{
						if(panel._PlayerInput.UI_XPressed)
						{
							// The more-info popup opens only on the clothes tab and only while
							// RefreshSelection has shown its button.
							if(panel.ActiveTab == PlayerPanel.eBluePrintCategoryTab.clothes &&
								panel.ItemMoreInfoButton.activeSelf)
							{
								panel.ShowPopUpMoreInfo();
							}
						}
						else if(panel._PlayerInput.UI_YPressed)
						{
							// The free relic is used once: the counter rises, so RefreshSelection
							// won't show the button again, and the prefab is queued for Deactivate
							// to drop.
							if(panel.ActiveTab == PlayerPanel.eBluePrintCategoryTab.relics &&
								panel.FreeItemButton.activeSelf)
							{
								panel._PlayerEntity.NumVariableAbility_ability_present_of_the_chief++;
					        	panel.FreeItemButton.SetActive(false);
					        	panel.FreeItemText.gameObject.SetActive(false);

					        	panel.AddItemPrefabToDropList();

					        	panel._PlayerEntity.PlayEffect("ability_present_of_the_chief", panel._PlayerEntity.GetFacingRight(), true);
							}
						}
						else if(panel._PlayerInput.UI_CancelPressed)
						{
							// Cancel locks the panel; the screen closes once every visible panel
							// is locked.
							PlayerPanels[i].SetPanelStatus_locked();
							CheckIfAllPlayerLocked();
						}
						else if(panel._PlayerInput.UI_SubmitPressed)
						{
							// A fresh press spends at once and then holds back repeats for 0.3
							// seconds.
							panel.SpendCell();
							panel.PressedAndHoldTime = Time.time + 0.3f;
						}
						else if(panel._PlayerInput.UI_SubmitPressedAndHold && panel.PressedAndHoldTime < Time.time)
						{
							// Holding spends again every 0.03 seconds after that first delay.
							panel.SpendCell();
							panel.PressedAndHoldTime = Time.time + 0.03f;
						}
						else if(panel._PlayerInput.UI_Vertical_UpPressed)
						{
							// Navigation repeats follow the same scheme: 0.3 seconds after a
							// press, then every 0.1 seconds while held.
							panel.OnSelectItemUp();
							panel.PressedAndHoldTime = Time.time + 0.3f;
						}
						else if(panel._PlayerInput.UI_Vertical_DownPressed)
						{
							panel.OnSelectItemDown();
							panel.PressedAndHoldTime = Time.time + 0.3f;
						}
						else if(panel._PlayerInput.UI_Horizontal_LPressed)
						{
							panel.OnSelectItemLeft();
							panel.PressedAndHoldTime = Time.time + 0.3f;
						}
						else if(panel._PlayerInput.UI_Horizontal_RPressed)
						{
							panel.OnSelectItemRight();
							panel.PressedAndHoldTime = Time.time + 0.3f;
						}
						else if(panel._PlayerInput.UI_Vertical_UpPressedAndHold && panel.PressedAndHoldTime < Time.time)
						{
							panel.OnSelectItemUp();
							panel.PressedAndHoldTime = Time.time + 0.1f;
						}
						else if(panel._PlayerInput.UI_Vertical_DownPressedAndHold && panel.PressedAndHoldTime < Time.time)
						{
							panel.OnSelectItemDown();
							panel.PressedAndHoldTime = Time.time + 0.1f;
						}
						else if(panel._PlayerInput.UI_Horizontal_LPressedAndHold && panel.PressedAndHoldTime < Time.time)
						{
							panel.OnSelectItemLeft();
							panel.PressedAndHoldTime = Time.time + 0.1f;
						}
						else if(panel._PlayerInput.UI_Horizontal_RPressedAndHold && panel.PressedAndHoldTime < Time.time)
						{
							panel.OnSelectItemRight();
							panel.PressedAndHoldTime = Time.time + 0.1f;
						}

						else if(panel._PlayerInput.PrevPagePressed)
						{
							panel.SetActiveTabLeft();
						}
						else if(panel._PlayerInput.NextPagePressed)
						{
							panel.SetActiveTabRight();
						}
					}
					break;

				case ePlayerPanelStatus.popup_panel:
					if(panel._PlayerInput.UI_XPressed)
					{
						// Closing the popup: status leaves popup_panel at once so X isn't handled
						// twice, the effect stops, and the coroutine moves the queue and state on
						// after the animation.
						panel.PlayerPanelStatus = ePlayerPanelStatus.post_popup_panel;
						panel.PopupPanelAnimator.Play(_Hash_off);
						panel.OnPopupPanelClosing();
						StartCoroutine(panel.SetPanelStatus_popup_off_IEnumerator());
					}
					break;

				case ePlayerPanelStatus.locked:
					// Cancel while locked undoes the lock.
					if(PlayerPanels[i]._PlayerInput.UI_CancelPressed)
					{
						PlayerPanels[i].SetPanelStatus_active();
					}
					break;
			}
		}
	}

	/// <summary>
	/// Closes the screen at once, without the lock check: input stops, the end animations play and
	/// Deactivate runs after a fixed delay.
	/// </summary>
	public void OnClick_BackButton()
	{
		for(int i = 0; i < PlayerPanels.Count; i++)
		{
			PlayerPanels[i].SelectedChangeEnabled = false;
		}
		PlayerInputEnabled = false;

		DoEndAnim();
		DoEndAnim_toppanel();
		Invoke("Deactivate", 0.41666666f);
	}

	/// <summary>
	/// Closes the screen only when every panel that isn't hidden is locked and at least one is;
	/// panels in a transition or popup state block closing.
	/// </summary>
	public void CheckIfAllPlayerLocked()
	{
		bool everyoneLocked = true;
		bool isAtLeastOnePlayerLocked = false;
		for(int i = 0; i < PlayerPanels.Count; i++)
		{
			// Hidden panels, which covers closed and unused ones, are left out of the test.
			if(PlayerPanels[i].PlayerPanelStatus == ePlayerPanelStatus.hidden) continue;

			if(PlayerPanels[i].PlayerPanelStatus == ePlayerPanelStatus.locked)
			{
				isAtLeastOnePlayerLocked = true;
			}

			if(PlayerPanels[i].PlayerPanelStatus != ePlayerPanelStatus.locked)
			{
				everyoneLocked = false;
				break;
			}
		}

		if(!everyoneLocked) return;
		if(!isAtLeastOnePlayerLocked) return;

		PlayerInputEnabled = false;

		// The end steps are staggered: panel animations at 0.5 seconds, top panels at 0.6 and
		// Deactivate at 0.9166667.
		Invoke("DoEndAnim", 0.5f);
		Invoke("DoEndAnim_toppanel", 0.6f);
		Invoke("Deactivate", 0.9166667f);
	}

	/// <summary>
	/// Plays the off animation on the full canvas and on each panel that has a player, then the
	/// panel sound.
	/// </summary>
	protected virtual void DoEndAnim()
	{
		if(_UIGfx != null)
		{
			_UIGfx.GetComponent<Animator>().Play("off", 0, 0);
		}

		for(int i = 0; i < PlayerPanels.Count; i++)
		{
			if(PlayerPanels[i]._PlayerEntity != null)
			{
				PlayerPanels[i].SetPanelStatus_off();
			}
		}

		SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "panel_on_off", true, true, false);
	}

	/// <summary>
	/// Puts each bound player's top panel back to GameManager's visibility setting, undoing the
	/// hide done when the screen opened.
	/// </summary>
	protected virtual void DoEndAnim_toppanel()
	{
		for(int i = 0; i < PlayerPanels.Count; i++)
		{
			if(PlayerPanels[i]._PlayerEntity != null)
			{
				PlayerPanels[i]._PlayerEntity.PlayerTopPanel.SetTopPanelVisible(GameManager._Instance.PlayerTopPanelVisible);
			}
		}
	}
};
