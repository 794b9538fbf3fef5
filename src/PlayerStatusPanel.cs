using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Per-player status panel with one tab per eStatusPanel value. As in PlayerPanel, children are
/// found by exact name in Awake: a tab is a child named "tab_" plus the value name (tab_weapon,
/// tab_spells, ...), and inside a tab "icon", "name", "description", "class", "slot_N_icon",
/// "slot_N_number", "slot_N_bar" (N 0..6, slot 3 is the selected one) and "row_N_id",
/// "row_N_value" (N 0..15). A missing child is skipped.
/// </summary>
public class PlayerStatusPanel : MonoBehaviour
{
	private static int _Hash_slide_left = Animator.StringToHash("slide_left");
	private static int _Hash_slide_right = Animator.StringToHash("slide_right");

	private const int NumSlots = 7;
	private const int SelectedSlot = 3;
	private const int NumSelectedSpells = 4;
	private const int NumRows = 16;

	public Sprite _EmptyInventoryIcon;
	public Sprite _EmptySpellIcon;

	private GameObject _UIGfx;

	private StatusTab[] Tabs;
	private eStatusPanel ActivePanel = eStatusPanel.none;

	private Image[] SelectedSpellIcons = new Image[NumSelectedSpells];
	private GameObject SpellSelectionModeUI;
	private bool SpellSelectionMode;

	public enum eStatusPanel
	{
		none,
		default_item,
		weapon,
		cloth,
		inventory_items,
		passive_items,
		pets,
		pendants,
		spells,
		blueprints,
		statistics,
		traits
	}

	private class StatusTab
	{
		public GameObject Root;
		public Animator Animator;
		public Image Icon;
		public Text Name;
		public Text Description;
		public Text Class;
		public Image[] SlotIcons = new Image[NumSlots];
		public Text[] SlotNumbers = new Text[NumSlots];
		public Image[] SlotBars = new Image[NumSlots];
		public PlayerEntity.ItemUIProperty[] Slots = new PlayerEntity.ItemUIProperty[NumSlots];
		public Text[] RowIDs = new Text[NumRows];
		public Text[] RowValues = new Text[NumRows];
	}

	private void Awake()
	{
		this.Tabs = new StatusTab[Enum.GetValues(typeof(eStatusPanel)).Length];
		foreach (Transform child in base.GetComponentsInChildren<Transform>(true))
		{
			string childName = child.gameObject.name;
			eStatusPanel tabType;
			if (childName == "full_screen_canvas")
			{
				this._UIGfx = child.gameObject;
			}
			else if (childName == "spell_selection_mode")
			{
				this.SpellSelectionModeUI = child.gameObject;
				this.SpellSelectionModeUI.SetActive(false);
			}
			else if (childName.StartsWith("tab_") && Enum.TryParse<eStatusPanel>(childName.Substring(4), out tabType))
			{
				this.Tabs[(int)tabType] = this.CreateTab(child);
				child.gameObject.SetActive(false);
			}
			else if (childName.StartsWith("selected_spell_"))
			{
				for (int i = 0; i < NumSelectedSpells; i++)
				{
					if (childName == "selected_spell_" + i + "_icon")
					{
						this.SelectedSpellIcons[i] = child.gameObject.GetComponent<Image>();
						this.SelectedSpellIcons[i].sprite = this._EmptySpellIcon;
					}
				}
			}
		}
	}

	private StatusTab CreateTab(Transform root)
	{
		StatusTab tab = new StatusTab();
		tab.Root = root.gameObject;
		tab.Animator = root.gameObject.GetComponent<Animator>();
		foreach (Transform child in root.GetComponentsInChildren<Transform>(true))
		{
			string childName = child.gameObject.name;
			if (childName == "icon")
			{
				tab.Icon = child.gameObject.GetComponent<Image>();
			}
			else if (childName == "name")
			{
				tab.Name = child.gameObject.GetComponent<Text>();
			}
			else if (childName == "description")
			{
				tab.Description = child.gameObject.GetComponent<Text>();
			}
			else if (childName == "class")
			{
				tab.Class = child.gameObject.GetComponent<Text>();
			}
			else if (childName.StartsWith("slot_"))
			{
				for (int i = 0; i < NumSlots; i++)
				{
					if (childName == "slot_" + i + "_icon")
					{
						tab.SlotIcons[i] = child.gameObject.GetComponent<Image>();
						tab.SlotIcons[i].sprite = this._EmptyInventoryIcon;
					}
					else if (childName == "slot_" + i + "_number")
					{
						tab.SlotNumbers[i] = child.gameObject.GetComponent<Text>();
					}
					else if (childName == "slot_" + i + "_bar")
					{
						tab.SlotBars[i] = child.gameObject.GetComponent<Image>();
					}
				}
			}
			else if (childName.StartsWith("row_"))
			{
				for (int i = 0; i < NumRows; i++)
				{
					if (childName == "row_" + i + "_id")
					{
						tab.RowIDs[i] = child.gameObject.GetComponent<Text>();
					}
					else if (childName == "row_" + i + "_value")
					{
						tab.RowValues[i] = child.gameObject.GetComponent<Text>();
					}
				}
			}
		}
		return tab;
	}

	private void Start()
	{
		if (this._UIGfx != null)
		{
			this._UIGfx.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
			this._UIGfx.GetComponent<Canvas>().worldCamera = GameManager._Instance._CameraScript.GetComponent<Camera>();
			this._UIGfx.GetComponent<Canvas>().sortingLayerName = "UI";
			this._UIGfx.GetComponent<Canvas>().sortingOrder = 91;
		}
	}

	/// <summary>
	/// Moves the panel into the player's quarter of the screen, like the top panel, gives the
	/// controller glyphs the controller id, and keeps only the children named after this player's
	/// character among those named after a character.
	/// </summary>
	public void SetDefaults(int playerID, PlayerEntity.ePlayerStringID playerStringID, int playerControllerID)
	{
		string[] characterNames = Enum.GetNames(typeof(PlayerEntity.ePlayerStringID));
		bool foundCanvas = false;
		foreach (Transform child in base.GetComponentsInChildren<Transform>(true))
		{
			if (!foundCanvas && child.gameObject.name == "panel_canvas")
			{
				Vector3 position = child.gameObject.GetComponent<RectTransform>().position;
				position.x += playerID * (480 * Screen.width / 1920);
				child.gameObject.GetComponent<RectTransform>().position = position;
				foundCanvas = true;
			}
			if (Array.IndexOf(characterNames, child.gameObject.name) >= 0)
			{
				child.gameObject.SetActive(child.gameObject.name == playerStringID.ToString());
			}
			ShowControllerGlyph showControllerGlyph = child.gameObject.GetComponent<ShowControllerGlyph>();
			if (showControllerGlyph != null)
			{
				showControllerGlyph.SetPlayerControllerID(playerControllerID);
			}
		}
	}

	/// <summary>
	/// Hiding the panel also leaves spell selection mode.
	/// </summary>
	public void SetPanelVisible(bool visible)
	{
		if (!visible)
		{
			this.SetSpellSelectionMode(false);
		}
		base.gameObject.SetActive(visible);
	}

	public eStatusPanel GetActivePanel()
	{
		return this.ActivePanel;
	}

	public void SetActivePanel(eStatusPanel statusPanel)
	{
		this.ActivePanel = statusPanel;
		this.SetSpellSelectionMode(false);
		for (int i = 0; i < this.Tabs.Length; i++)
		{
			if (this.Tabs[i] != null)
			{
				this.Tabs[i].Root.SetActive(i == (int)statusPanel);
			}
		}
	}

	public void SetActivePanelLeft()
	{
		this.MoveActivePanel(-1);
	}

	public void SetActivePanelRight()
	{
		this.MoveActivePanel(1);
	}

	/// <summary>
	/// Tabs cycle in declaration order from default_item to traits, wrapping at both ends and
	/// skipping tabs the prefab lacks. From none, right goes to the first tab and left to the last.
	/// </summary>
	private void MoveActivePanel(int step)
	{
		int first = (int)eStatusPanel.default_item;
		int count = (int)eStatusPanel.traits - first + 1;
		int idx = (this.ActivePanel < eStatusPanel.default_item) ? ((step > 0) ? (count - 1) : 0) : ((int)this.ActivePanel - first);
		for (int i = 0; i < count; i++)
		{
			idx = (idx + step + count) % count;
			if (this.Tabs[first + idx] != null)
			{
				break;
			}
		}
		this.SetActivePanel((eStatusPanel)(first + idx));
	}

	public void SlideInventoryLeft(eStatusPanel statusPanel)
	{
		StatusTab tab = this.Tabs[(int)statusPanel];
		if (tab != null && tab.Animator != null)
		{
			tab.Animator.Play(_Hash_slide_left, 0, 0f);
		}
	}

	public void SlideInventoryRight(eStatusPanel statusPanel)
	{
		StatusTab tab = this.Tabs[(int)statusPanel];
		if (tab != null && tab.Animator != null)
		{
			tab.Animator.Play(_Hash_slide_right, 0, 0f);
		}
	}

	/// <summary>
	/// Slot 3 is the selected item, so it also fills the tab's icon, name and description. A null
	/// entry empties the slot.
	/// </summary>
	public void SetInventoryItems(eStatusPanel statusPanel, int slot, PlayerEntity.ItemUIProperty itemProperty)
	{
		StatusTab tab = this.Tabs[(int)statusPanel];
		if (tab == null)
		{
			return;
		}
		tab.Slots[slot] = itemProperty;
		if (tab.SlotIcons[slot] != null)
		{
			tab.SlotIcons[slot].sprite = (itemProperty != null) ? itemProperty.Icon : this._EmptyInventoryIcon;
		}
		if (tab.SlotNumbers[slot] != null)
		{
			tab.SlotNumbers[slot].text = (itemProperty != null && itemProperty.Amount > 1) ? itemProperty.Amount.ToString() : string.Empty;
		}
		if (slot == SelectedSlot)
		{
			if (itemProperty != null)
			{
				this.ShowItem(tab, itemProperty.Icon, itemProperty.LocalizedName, itemProperty.NameColor, itemProperty.LocalizedDescription);
			}
			else
			{
				this.ShowItem(tab, null, string.Empty, Color.white, string.Empty);
			}
		}
		if (statusPanel == eStatusPanel.spells)
		{
			this.UpdateSpellBarPercent(tab, slot);
		}
	}

	public void SetItem(eStatusPanel statusPanel, Sprite icon, string itemName, Color nameColor, string itemDescription = "")
	{
		StatusTab tab = this.Tabs[(int)statusPanel];
		if (tab != null)
		{
			this.ShowItem(tab, icon, itemName, nameColor, itemDescription);
		}
	}

	/// <summary>
	/// Shows the item with one row per statistic modifier, in the order and colours that the item
	/// bottom panel uses.
	/// </summary>
	public void SetComplexItem(int playerId, eStatusPanel statusPanel, ItemEntity item)
	{
		StatusTab tab = this.Tabs[(int)statusPanel];
		if (tab == null)
		{
			return;
		}
		this.ShowItem(tab, item.InventoryIcon, item.GetLocalizedItemName(playerId), item.GetItemNameColor(), item.GetLocalizedItemDescription(playerId));
		ItemEntity.PlayerStatisticsModifiers modifiers = item._PlayerStatisticsModifiers;
		int row = 0;
		for (int i = 0; i < modifiers.PrimaryStatisticsModifiers.Length; i++)
		{
			this.SetRow(tab, row++, item.GetIDString(modifiers.PrimaryStatisticsModifiers[i].ID) + ":", modifiers.PrimaryStatisticsModifiers[i].GetValueString(), Constants.Color_PrimaryStatisticsModifiers);
		}
		for (int i = 0; i < modifiers.UnarmedExtraDamageModifiers.Length; i++)
		{
			this.SetRow(tab, row++, item.GetIDString(modifiers.UnarmedExtraDamageModifiers[i].ID) + ":", modifiers.UnarmedExtraDamageModifiers[i].GetValueString(), Constants.Color_UnarmedExtraDamageModifiers);
		}
		for (int i = 0; i < modifiers.ResistanceModifiers.Length; i++)
		{
			this.SetRow(tab, row++, item.GetIDString(modifiers.ResistanceModifiers[i].ID) + ":", modifiers.ResistanceModifiers[i].GetValueString(), Constants.Color_ResistanceModifiers);
		}
		for (int i = 0; i < modifiers.ExtraStatisticModifiers.Length; i++)
		{
			this.SetRow(tab, row++, item.GetIDString(modifiers.ExtraStatisticModifiers[i].ID), string.Empty, (i % 2 == 0) ? Constants.Color_ExtraStatisticModifiers_1 : Constants.Color_ExtraStatisticModifiers_2);
		}
		this.ClearRows(tab, row);
	}

	private void ShowItem(StatusTab tab, Sprite icon, string itemName, Color nameColor, string itemDescription)
	{
		if (tab.Icon != null)
		{
			tab.Icon.sprite = (icon != null) ? icon : this._EmptyInventoryIcon;
		}
		if (tab.Name != null)
		{
			tab.Name.text = itemName;
			tab.Name.color = nameColor;
		}
		if (tab.Description != null)
		{
			tab.Description.text = itemDescription;
		}
	}

	private void SetRow(StatusTab tab, int row, string id, string value, Color color)
	{
		if (row >= NumRows)
		{
			return;
		}
		if (tab.RowIDs[row] != null)
		{
			tab.RowIDs[row].text = id;
			tab.RowIDs[row].color = color;
		}
		if (tab.RowValues[row] != null)
		{
			tab.RowValues[row].text = value;
			tab.RowValues[row].color = color;
		}
	}

	private void ClearRows(StatusTab tab, int firstRow)
	{
		for (int i = firstRow; i < NumRows; i++)
		{
			this.SetRow(tab, i, string.Empty, string.Empty, Color.white);
		}
	}

	/// <summary>
	/// Copies the player's statistic strings, which end at the first empty ID, into the rows.
	/// </summary>
	private void SetStatisticsRows(StatusTab tab, PlayerEntity player)
	{
		int row = 0;
		while (row < NumRows && row < player.StatisticsID.Length && !string.IsNullOrEmpty(player.StatisticsID[row]))
		{
			this.SetRow(tab, row, player.StatisticsID[row], player.StatisticsValue[row], player.StatisticsColor[row]);
			row++;
		}
		this.ClearRows(tab, row);
	}

	public void SetStatisticsPanel(eStatusPanel statusPanel, PlayerEntity player)
	{
		StatusTab tab = this.Tabs[(int)statusPanel];
		if (tab != null)
		{
			this.SetStatisticsRows(tab, player);
		}
	}

	/// <summary>
	/// Only the HP row, the first one, is refreshed.
	/// </summary>
	public void SetHPOnStatisticsPanel(eStatusPanel statusPanel, PlayerEntity player)
	{
		StatusTab tab = this.Tabs[(int)statusPanel];
		if (tab != null)
		{
			this.SetRow(tab, 0, player.StatisticsID[0], player.StatisticsValue[0], player.StatisticsColor[0]);
		}
	}

	/// <summary>
	/// Name, class, the icon of the first trait and every trait's text, with the base statistic
	/// strings that the player has just written in the rows.
	/// </summary>
	public void SetTraitsPanel(eStatusPanel statusPanel, PlayerEntity player)
	{
		StatusTab tab = this.Tabs[(int)statusPanel];
		if (tab == null)
		{
			return;
		}
		string traitsText = string.Empty;
		for (int i = 0; i < player.Traits.Count; i++)
		{
			traitsText += ((i > 0) ? "\n" : string.Empty) + player.GetIDString(player.Traits[i]);
		}
		if (tab.Icon != null)
		{
			tab.Icon.sprite = GameManager._Instance.GetTraitIcon(player.Traits[0]);
		}
		if (tab.Name != null)
		{
			tab.Name.text = player.PlayerName;
		}
		if (tab.Class != null)
		{
			tab.Class.text = player.GetPlayerClass();
		}
		if (tab.Description != null)
		{
			tab.Description.text = traitsText;
		}
		this.SetStatisticsRows(tab, player);
	}

	public void SetSelectedSpellIcon(int spellIdx, Sprite spellIcon)
	{
		if (this.SelectedSpellIcons[spellIdx] != null)
		{
			this.SelectedSpellIcons[spellIdx].sprite = spellIcon;
		}
	}

	public void ClearSelectedSpellIcon(int spellIdx)
	{
		this.SetSelectedSpellIcon(spellIdx, this._EmptySpellIcon);
	}

	public void ClearSelectedSpellIcons()
	{
		for (int i = 0; i < NumSelectedSpells; i++)
		{
			this.ClearSelectedSpellIcon(i);
		}
	}

	public bool IsSpellPanelInSpellSelectionMode()
	{
		return this.SpellSelectionMode;
	}

	/// <summary>
	/// In selection mode the next skill button puts the selected spell into that slot.
	/// </summary>
	public void SetSpellSelectionMode(bool selectionMode)
	{
		this.SpellSelectionMode = selectionMode;
		if (this.SpellSelectionModeUI != null)
		{
			this.SpellSelectionModeUI.SetActive(selectionMode);
		}
	}

	/// <summary>
	/// The spell tab's bars show each spell's recharge, read from the spell item of its slot.
	/// </summary>
	public void UpdateSpellBarPercents()
	{
		StatusTab tab = this.Tabs[(int)eStatusPanel.spells];
		if (tab == null)
		{
			return;
		}
		for (int i = 0; i < NumSlots; i++)
		{
			this.UpdateSpellBarPercent(tab, i);
		}
	}

	private void UpdateSpellBarPercent(StatusTab tab, int slot)
	{
		if (tab.SlotBars[slot] == null)
		{
			return;
		}
		ItemEntity spell = (tab.Slots[slot] != null) ? tab.Slots[slot].UniqueItem : null;
		if (spell == null)
		{
			tab.SlotBars[slot].fillAmount = 0f;
			return;
		}
		// A cooldown of 3 left out of 12 fills three quarters of the bar.
		tab.SlotBars[slot].fillAmount = 1f - spell.SpellParameters.CoolDownTimer / spell.SpellParameters.SpellProperty.CoolDownTimeDefault;
	}
}
