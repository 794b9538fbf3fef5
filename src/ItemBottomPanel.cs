/*
 * Shows one player's item panel: the item's name, either a free-text description or a stack of
 * stat rows, and the prompt for what the player can do with the item. Awake finds each child
 * widget by its GameObject name and records the base heights and Y positions that layout is
 * measured from. SetPickupTextStyle chooses the prompt widgets and sets the two compare flags, and
 * SetItem or SetComplexItem read those flags when they stack the bottom, middle and top pieces. A
 * style change therefore only moves the layout on the next SetItem or SetComplexItem call.
 * SetDefaults shifts the panel sideways per player and tints its pointer.
 */
using UnityEngine;
using UnityEngine.UI;


public class ItemBottomPanel : MonoBehaviour
{
	private GameObject _UIGfx;

	/// <summary>
	/// Each value selects one prompt set in SetPickupTextStyle; free_item and buyable_item turn on
	/// the compare strip for SetComplexItem, and weapon turns it on for SetItem.
	/// </summary>
	public enum ePickupTextStyle
	{
		free_item,
		not_pickable_free_item,
		weapon,
		buyable_item,
		not_buyable_item,
		npc
	}

	protected Image PointerColor;

	protected Text ItemName;
	protected Text ItemDescription;

	protected Text HoldText;
	protected Text PressText;

	protected Image AButton;
	protected Image AButtonNPCTalk;
	protected Image YButton;
	protected Image XButton;

	protected Text PickUpText;
	protected Text BuyText;
	protected Text NPCInteractText;
	protected Text CannotBuy1Text;
	protected Image BadgeMoney;
	protected Text CannotBuy2Text;
	protected Text CannotPickUpText;

	private RectTransform PanelScalableTransform;
	/// <summary>
	/// Height of one text line minus 1, used as the per-line step when sizing text blocks; Awake
	/// sets it from "scalable" or from "scalable_1field_0", and whichever of the two it meets last
	/// wins.
	/// </summary>
	private float PanelScalableTransformOneLineHeight;
	private RectTransform PanelTopTransform;
	private RectTransform PanelBottomTransform;
	/// <summary>
	/// Y of the bottom piece as laid out in the scene; every layout starts from this value, not
	/// from the current position, so repeated calls don't drift.
	/// </summary>
	private float PanelBottomTransformBasePositionY;

	/// <summary>
	/// Vertical shift added to the bottom piece and to the first stat row whenever a compare flag
	/// is on, which leaves room for the compare object.
	/// </summary>
	private float CompareObjectHeightDelta = 55;
	private bool ShowCompareObjectSimpleItem;
	private bool ShowCompareObjectComplexItem;
	private GameObject CompareObject;

	/// <summary>
	/// Fixed slots for two-field stat rows. SetComplexItem fills them in order without a bound
	/// check, so an item's primary, unarmed and resistance modifiers together must number at most
	/// eight.
	/// </summary>
	private RectTransform[] ComplexItem2FieldTransform = new RectTransform[8];
	private Text[] ComplexItem2FieldDescription = new Text[8];
	private Text[] ComplexItem2FieldValue = new Text[8];
	private float ComplexItem2FieldBasePositionY;

	/// <summary>
	/// Slots for one-field rows; an item may carry at most two extra statistic modifiers, for the
	/// same reason.
	/// </summary>
	private RectTransform[] ComplexItem1FieldTransform = new RectTransform[2];
	private Text[] ComplexItem1FieldDescription = new Text[2];
	private float ComplexItem1FieldBasePositionY;

	private bool Visible = true;

	private void Awake()
	{
		// Passing true includes inactive children, so widgets hidden in the scene are still found;
		// the search also includes this object itself.
		Transform[] children = transform.GetComponentsInChildren<Transform>(true);
		foreach (Transform child in children)
		{
			// The exact "scalable" test comes before the Contains tests, so the description block
			// is not taken for a stat row; names that match nothing are ignored and their fields
			// stay null.
			if (child.gameObject.name == "full_screen_canvas")
			{
				_UIGfx = child.gameObject;
			}
			else if (child.gameObject.name == "scalable")
			{
				PanelScalableTransform = child.gameObject.GetComponent<RectTransform>();
				// Sizes are stored minus 1 because neighbouring pieces overlap by one unit; a
				// 31-high block gives a 30-unit line step.
				PanelScalableTransformOneLineHeight = PanelScalableTransform.sizeDelta.y - 1;
			}
			else if (child.gameObject.name.Contains("scalable_2field"))
			{
				for (int i=0; i<ComplexItem2FieldTransform.Length; ++i)
				{
					if (child.gameObject.name == "scalable_2field_" + i)
					{
						ComplexItem2FieldTransform[i] = child.gameObject.GetComponent<RectTransform>();
						if (i == 0)
						{
							// Only slot 0's Y is kept; every two-field row is reset to it before a
							// layout.
							ComplexItem2FieldBasePositionY = ComplexItem2FieldTransform[i].transform.localPosition.y;
						}
					}
				}
			}
			else if (child.gameObject.name.Contains("scalable_1field"))
			{
				for (int i=0; i<ComplexItem1FieldTransform.Length; ++i)
				{
					if (child.gameObject.name == "scalable_1field_" + i)
					{
						ComplexItem1FieldTransform[i] = child.gameObject.GetComponent<RectTransform>();
						if (i == 0)
						{
							ComplexItem1FieldBasePositionY = ComplexItem1FieldTransform[i].transform.localPosition.y;
							// The one-field row's height replaces the line step taken from
							// "scalable", so both text blocks grow by the same step.
							PanelScalableTransformOneLineHeight = ComplexItem1FieldTransform[i].sizeDelta.y - 1;
						}
					}
				}
			}
			else if (child.gameObject.name.Contains("2field_complex_item"))
			{
				for (int i=0; i<ComplexItem2FieldDescription.Length; ++i)
				{
					if (child.gameObject.name == "2field_complex_item_description_" + i)
					{
						ComplexItem2FieldDescription[i] = child.gameObject.GetComponent<Text>();
					}
					else if (child.gameObject.name == "2field_complex_item_value_" + i)
					{
						ComplexItem2FieldValue[i] = child.gameObject.GetComponent<Text>();
					}
				}
			}
			else if (child.gameObject.name.Contains("1field_complex_item"))
			{
				for (int i=0; i<ComplexItem1FieldDescription.Length; ++i)
				{
					if (child.gameObject.name == "1field_complex_item_description_" + i)
					{
						ComplexItem1FieldDescription[i] = child.gameObject.GetComponent<Text>();
					}
				}
			}
			else if (child.gameObject.name == "top")
			{
				PanelTopTransform = child.gameObject.GetComponent<RectTransform>();
			}
			else if (child.gameObject.name == "bottom")
			{
				PanelBottomTransform = child.gameObject.GetComponent<RectTransform>();
				PanelBottomTransformBasePositionY = PanelBottomTransform.localPosition.y;
			}
			else if (child.gameObject.name == "compare")
			{
				CompareObject = child.gameObject;
			}
			else if (child.gameObject.name == "pointer_color")
			{
				PointerColor = child.gameObject.GetComponent<Image>();
			}
			else if (child.gameObject.name == "item_name")
			{
				ItemName = child.gameObject.GetComponent<Text>();
			}
			else if (child.gameObject.name == "item_description")
			{
				ItemDescription = child.gameObject.GetComponent<Text>();
			}
			else if (child.gameObject.name == "hold_text")
			{
				HoldText = child.gameObject.GetComponent<Text>();
			}
			else if (child.gameObject.name == "press_text")
			{
				PressText = child.gameObject.GetComponent<Text>();
			}
			else if (child.gameObject.name == "a_button_image")
			{
				AButton = child.gameObject.GetComponent<Image>();
			}
			else if (child.gameObject.name == "a_button_npctalk_image")
			{
				AButtonNPCTalk = child.gameObject.GetComponent<Image>();
			}
			else if (child.gameObject.name == "y_button_image")
			{
				YButton = child.gameObject.GetComponent<Image>();
			}
			else if (child.gameObject.name == "x_button_image")
			{
				XButton = child.gameObject.GetComponent<Image>();
			}
			else if (child.gameObject.name == "badge_image")
			{
				BadgeMoney = child.gameObject.GetComponent<Image>();
			}
			else if (child.gameObject.name == "pick_up_text")
			{
				PickUpText = child.gameObject.GetComponent<Text>();
			}
			else if (child.gameObject.name == "buy_text")
			{
				BuyText = child.gameObject.GetComponent<Text>();
			}
			else if (child.gameObject.name == "cannot_buy_1_text")
			{
				CannotBuy1Text = child.gameObject.GetComponent<Text>();
			}
			else if (child.gameObject.name == "cannot_buy_2_text")
			{
				CannotBuy2Text = child.gameObject.GetComponent<Text>();
			}
			else if (child.gameObject.name == "cannot_pick_up_text")
			{
				CannotPickUpText = child.gameObject.GetComponent<Text>();
			}
			else if (child.gameObject.name == "interact_text")
			{
				NPCInteractText = child.gameObject.GetComponent<Text>();
			}
		}
	}

	// Use this for initialization
	private void Start()
	{
		if (_UIGfx != null)
		{
			// Renders the full-screen canvas through the game camera, sorted in the "UI" layer at
			// order 92. GameManager._Instance and its camera script must already exist when Start
			// runs.
			_UIGfx.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
			_UIGfx.GetComponent<Canvas>().worldCamera = GameManager._Instance._CameraScript.GetComponent<Camera>();
			_UIGfx.GetComponent<Canvas>().sortingLayerName = "UI";
			_UIGfx.GetComponent<Canvas>().sortingOrder = 92;
		}
	}

	public void SetPickupTextStyle(ePickupTextStyle pickupTextStyle)
	{
		// Every prompt widget is hidden and both compare flags cleared first, so each call fully
		// replaces the previous style instead of adding to it.
		PressText.gameObject.SetActive(false);
		HoldText.gameObject.SetActive(false);
		YButton.gameObject.SetActive(false);
		AButton.gameObject.SetActive(false);
		AButtonNPCTalk.gameObject.SetActive(false);
		XButton.gameObject.SetActive(false);
		PickUpText.gameObject.SetActive(false);
		BuyText.gameObject.SetActive(false);
		CannotBuy1Text.gameObject.SetActive(false);
		BadgeMoney.gameObject.SetActive(false);
		CannotBuy2Text.gameObject.SetActive(false);
		CannotPickUpText.gameObject.SetActive(false);
		NPCInteractText.gameObject.SetActive(false);

		ShowCompareObjectSimpleItem = false;
		ShowCompareObjectComplexItem = false;

		switch (pickupTextStyle)
		{
		case ePickupTextStyle.free_item:
		{
			PressText.gameObject.SetActive(true);
			AButton.gameObject.SetActive(true);
			PickUpText.gameObject.SetActive(true);
			ShowCompareObjectComplexItem = true;
			break;
		}
		case ePickupTextStyle.not_pickable_free_item:
		{
			// This style and the other two refusal or talk styles below leave both compare flags
			// false, so the panel is laid out without the compare strip.
			CannotPickUpText.gameObject.SetActive(true);
			break;
		}
		case ePickupTextStyle.weapon:
		{
			PressText.gameObject.SetActive(true);
			YButton.gameObject.SetActive(true);
			PickUpText.gameObject.SetActive(true);
			ShowCompareObjectSimpleItem = true;
			break;
		}
		case ePickupTextStyle.buyable_item:
		{
			HoldText.gameObject.SetActive(true);
			XButton.gameObject.SetActive(true);
			BuyText.gameObject.SetActive(true);
			ShowCompareObjectComplexItem = true;
			break;
		}
		case ePickupTextStyle.not_buyable_item:
		{
			CannotBuy1Text.gameObject.SetActive(true);
			BadgeMoney.gameObject.SetActive(true);
			CannotBuy2Text.gameObject.SetActive(true);
			break;
		}
		case ePickupTextStyle.npc:
		{
			HoldText.gameObject.SetActive(true);
			AButtonNPCTalk.gameObject.SetActive(true);
			NPCInteractText.gameObject.SetActive(true);
			break;
		}
		}
	}

	/// <summary>
	/// Must run after Awake, since PointerColor is filled there.
	/// </summary>
	public void SetDefaults(int playerID, Color playerColor, int playerControllerID)
	{
		PointerColor.color = playerColor;

		Transform[] children = transform.GetComponentsInChildren<Transform>(true);
		bool Found = false;
		foreach (Transform child in children)
		{
			if (!Found && child.gameObject.name == "panel_canvas")
			{
				Vector3 pos = child.gameObject.GetComponent<RectTransform>().position;
				// Integer arithmetic scales a 480-unit step from a 1920-wide screen: at width
				// 1366, 480*1366/1920 truncates to 341, so player 2 moves 682 to the right.
				pos.x += playerID * (480 * Screen.width / 1920);
				child.gameObject.GetComponent<RectTransform>().position = pos;
				// Only the first "panel_canvas" is moved, but the loop goes on so that every
				// ShowControllerGlyph in the hierarchy gets the controller id.
				Found = true;
			}

			ShowControllerGlyph showControllerGlyph = child.gameObject.GetComponent<ShowControllerGlyph>();
			if (showControllerGlyph != null)
			{
				showControllerGlyph.SetPlayerControllerID(playerControllerID);
			}
		}
	}

	public void SetItem(string itemName, Color nameColor, string itemDescription)
	{
		// Shows the description block and hides every stat row, since the two layouts share the
		// space between the bottom and top pieces.
		PanelScalableTransform.gameObject.SetActive(true);

		for (int j = 0; j < ComplexItem2FieldTransform.Length; ++j)
		{
			ComplexItem2FieldTransform[j].gameObject.SetActive(false);
		}
		for (int j = 0; j < ComplexItem1FieldTransform.Length; ++j)
		{
			ComplexItem1FieldTransform[j].gameObject.SetActive(false);
		}

		ItemName.text = itemName;
		ItemName.color = nameColor;
		ItemDescription.text = itemDescription;
		// Forces a layout pass so cachedTextGenerator holds the lines of the new description
		// before they are counted.
		Canvas.ForceUpdateCanvases();
		// With a line step of 30, a description wrapping to 3 lines gives a height of 3*30+1 = 91.
		PanelScalableTransform.sizeDelta = new Vector2(PanelScalableTransform.sizeDelta.x, ItemDescription.cachedTextGenerator.lines.Count * PanelScalableTransformOneLineHeight + 1); //The 1 is here so it is never (on most cases) 1 pixel wider than what the text really need (so there is no any hidden text)

		// Only the weapon style sets this flag. Pieces stack bottom-up, each one starting one unit
		// below the top edge of the piece under it. With a base of 0, a bottom 41 high and a
		// middle 91 high, the middle sits at 40 and the top at 130. With the compare strip they
		// sit at 55, 95 and 185.
		if (ShowCompareObjectSimpleItem)
		{
			CompareObject.SetActive(true);

			PanelBottomTransform.localPosition = new Vector3(PanelBottomTransform.localPosition.x, PanelBottomTransformBasePositionY + CompareObjectHeightDelta, PanelBottomTransform.localPosition.z);

			PanelScalableTransform.localPosition = new Vector3(PanelScalableTransform.localPosition.x, PanelBottomTransformBasePositionY + CompareObjectHeightDelta + PanelBottomTransform.sizeDelta.y - 1, PanelScalableTransform.localPosition.z);

			PanelTopTransform.localPosition = new Vector3(PanelTopTransform.localPosition.x, PanelScalableTransform.localPosition.y + PanelScalableTransform.sizeDelta.y - 1, PanelTopTransform.localPosition.z);
		}
		else
		{
			CompareObject.SetActive(false);

			PanelBottomTransform.localPosition = new Vector3(PanelBottomTransform.localPosition.x, PanelBottomTransformBasePositionY, PanelBottomTransform.localPosition.z);

			PanelScalableTransform.localPosition = new Vector3(PanelScalableTransform.localPosition.x, PanelBottomTransformBasePositionY + PanelBottomTransform.sizeDelta.y - 1, PanelScalableTransform.localPosition.z);

			PanelTopTransform.localPosition = new Vector3(PanelTopTransform.localPosition.x, PanelScalableTransform.localPosition.y + PanelScalableTransform.sizeDelta.y - 1, PanelTopTransform.localPosition.z);
		}
	}

	public void SetComplexItem(int playerId, ItemEntity item)
	{
		// Hides the description block; stat rows take its place.
		PanelScalableTransform.gameObject.SetActive(false);

		ItemName.text = item.GetLocalizedItemName(playerId);
		ItemName.color = item.GetItemNameColor();

		// Every row is reset to its base Y, hidden and blanked, so rows left over from a previous
		// item with more modifiers don't stay visible.
		for (int j = 0; j < ComplexItem2FieldTransform.Length; ++j)
		{
			ComplexItem2FieldTransform[j].transform.localPosition = new Vector3(ComplexItem2FieldTransform[j].transform.localPosition.x, ComplexItem2FieldBasePositionY, ComplexItem2FieldTransform[j].transform.localPosition.z);
			ComplexItem2FieldTransform[j].gameObject.SetActive(false);
			ComplexItem2FieldDescription[j].text = string.Empty;
			ComplexItem2FieldValue[j].text = string.Empty;
		}
		for (int j = 0; j < ComplexItem1FieldTransform.Length; ++j)
		{
			ComplexItem1FieldTransform[j].transform.localPosition = new Vector3(ComplexItem1FieldTransform[j].transform.localPosition.x, ComplexItem1FieldBasePositionY, ComplexItem1FieldTransform[j].transform.localPosition.z);
			ComplexItem1FieldTransform[j].gameObject.SetActive(false);
			ComplexItem1FieldDescription[j].text = string.Empty;
		}
		// One counter indexes the two-field slots across all three modifier kinds, so primary,
		// unarmed and resistance rows follow each other with no gaps; accumulated sums each filled
		// row's height minus 1.
		int CurrentPrimaryStatisticsModifier = 0;
		int CurrentExtraStatisticModifiers = 0;
		float accumulated = 0;
		float startY = 0;
		for (int i = 0; i < item._PlayerStatisticsModifiers.PrimaryStatisticsModifiers.Length; ++i)
		{
			ComplexItem2FieldTransform[CurrentPrimaryStatisticsModifier].gameObject.SetActive(true);
			// The first filled row fixes startY: the two-field base, plus the compare shift if
			// that flag is on.
			if (CurrentPrimaryStatisticsModifier == 0)
			{
				startY = ComplexItem2FieldBasePositionY;

				if (ShowCompareObjectComplexItem)
				{
					startY += CompareObjectHeightDelta;
				}
			}
			else
			{
				// Positions set in these loops are provisional; the final pass at the end of the
				// method places every active row again.
				ComplexItem2FieldTransform[CurrentPrimaryStatisticsModifier].transform.localPosition = new Vector3(ComplexItem2FieldTransform[CurrentPrimaryStatisticsModifier].transform.localPosition.x, startY + accumulated, ComplexItem2FieldTransform[CurrentPrimaryStatisticsModifier].transform.localPosition.z);
			}
			ComplexItem2FieldDescription[CurrentPrimaryStatisticsModifier].text = item.GetIDString(item._PlayerStatisticsModifiers.PrimaryStatisticsModifiers[i].ID) + ":";
			ComplexItem2FieldValue[CurrentPrimaryStatisticsModifier].text = item._PlayerStatisticsModifiers.PrimaryStatisticsModifiers[i].GetValueString();
			ComplexItem2FieldDescription[CurrentPrimaryStatisticsModifier].color = Constants.Color_PrimaryStatisticsModifiers;
			ComplexItem2FieldValue[CurrentPrimaryStatisticsModifier].color = Constants.Color_PrimaryStatisticsModifiers;

			// Two-field rows are never resized, so each one adds its scene height minus 1.
			accumulated += ComplexItem2FieldTransform[CurrentPrimaryStatisticsModifier].sizeDelta.y - 1;

			++CurrentPrimaryStatisticsModifier;
		}
		for (int i = 0; i < item._PlayerStatisticsModifiers.UnarmedExtraDamageModifiers.Length; ++i)
		{
			ComplexItem2FieldTransform[CurrentPrimaryStatisticsModifier].gameObject.SetActive(true);
			if (CurrentPrimaryStatisticsModifier == 0)
			{
				startY = ComplexItem2FieldBasePositionY;

				if (ShowCompareObjectComplexItem)
				{
					startY += CompareObjectHeightDelta;
				}
			}
			else
			{
				ComplexItem2FieldTransform[CurrentPrimaryStatisticsModifier].transform.localPosition = new Vector3(ComplexItem2FieldTransform[CurrentPrimaryStatisticsModifier].transform.localPosition.x, startY + accumulated, ComplexItem2FieldTransform[CurrentPrimaryStatisticsModifier].transform.localPosition.z);
			}
			ComplexItem2FieldDescription[CurrentPrimaryStatisticsModifier].text = item.GetIDString(item._PlayerStatisticsModifiers.UnarmedExtraDamageModifiers[i].ID) + ":";
			ComplexItem2FieldValue[CurrentPrimaryStatisticsModifier].text = item._PlayerStatisticsModifiers.UnarmedExtraDamageModifiers[i].GetValueString();
			ComplexItem2FieldDescription[CurrentPrimaryStatisticsModifier].color = Constants.Color_UnarmedExtraDamageModifiers;
			ComplexItem2FieldValue[CurrentPrimaryStatisticsModifier].color = Constants.Color_UnarmedExtraDamageModifiers;

			accumulated += ComplexItem2FieldTransform[CurrentPrimaryStatisticsModifier].sizeDelta.y - 1;

			++CurrentPrimaryStatisticsModifier;
		}
		for (int i = 0; i < item._PlayerStatisticsModifiers.ResistanceModifiers.Length; ++i)
		{
			ComplexItem2FieldTransform[CurrentPrimaryStatisticsModifier].gameObject.SetActive(true);
			if (CurrentPrimaryStatisticsModifier == 0)
			{
				startY = ComplexItem2FieldBasePositionY;

				if (ShowCompareObjectComplexItem)
				{
					startY += CompareObjectHeightDelta;
				}
			}
			else
			{
				ComplexItem2FieldTransform[CurrentPrimaryStatisticsModifier].transform.localPosition = new Vector3(ComplexItem2FieldTransform[CurrentPrimaryStatisticsModifier].transform.localPosition.x, startY + accumulated, ComplexItem2FieldTransform[CurrentPrimaryStatisticsModifier].transform.localPosition.z);
			}
			ComplexItem2FieldDescription[CurrentPrimaryStatisticsModifier].text = item.GetIDString(item._PlayerStatisticsModifiers.ResistanceModifiers[i].ID) + ":";
			ComplexItem2FieldValue[CurrentPrimaryStatisticsModifier].text = item._PlayerStatisticsModifiers.ResistanceModifiers[i].GetValueString();
			ComplexItem2FieldDescription[CurrentPrimaryStatisticsModifier].color = Constants.Color_ResistanceModifiers;
			ComplexItem2FieldValue[CurrentPrimaryStatisticsModifier].color = Constants.Color_ResistanceModifiers;

			accumulated += ComplexItem2FieldTransform[CurrentPrimaryStatisticsModifier].sizeDelta.y - 1;

			++CurrentPrimaryStatisticsModifier;
		}

		for (int i = 0; i < item._PlayerStatisticsModifiers.ExtraStatisticModifiers.Length; ++i)
		{
			ComplexItem1FieldTransform[CurrentExtraStatisticModifiers].gameObject.SetActive(true);
			// startY is still 0 only if no two-field row was filled, in which case the one-field
			// base becomes the start instead.
			if (CurrentExtraStatisticModifiers == 0 && startY == 0)
			{
				startY = ComplexItem1FieldBasePositionY;

				if (ShowCompareObjectComplexItem)
				{
					startY += CompareObjectHeightDelta;
				}
			}
			else
			{
				ComplexItem1FieldTransform[CurrentExtraStatisticModifiers].transform.localPosition = new Vector3(ComplexItem1FieldTransform[CurrentExtraStatisticModifiers].transform.localPosition.x, startY + accumulated, ComplexItem1FieldTransform[CurrentExtraStatisticModifiers].transform.localPosition.z);
			}
			ComplexItem1FieldDescription[CurrentExtraStatisticModifiers].text = item.GetIDString(item._PlayerStatisticsModifiers.ExtraStatisticModifiers[i].ID);
			// Colours alternate by slot, so slot 0 uses the first extra colour and slot 1 the
			// second.
			if (CurrentExtraStatisticModifiers % 2 == 0)
			{
				ComplexItem1FieldDescription[CurrentExtraStatisticModifiers].color = Constants.Color_ExtraStatisticModifiers_1;
			}
			else
			{
				ComplexItem1FieldDescription[CurrentExtraStatisticModifiers].color = Constants.Color_ExtraStatisticModifiers_2;
			}
			// Each one-field row is resized to its wrapped text, the same way SetItem sizes the
			// description, so the new description must be laid out before its lines are counted.
			Canvas.ForceUpdateCanvases();
			ComplexItem1FieldTransform[CurrentExtraStatisticModifiers].sizeDelta = new Vector2(ComplexItem1FieldTransform[CurrentExtraStatisticModifiers].sizeDelta.x, ComplexItem1FieldDescription[CurrentExtraStatisticModifiers].cachedTextGenerator.lines.Count * PanelScalableTransformOneLineHeight + 1); //The 1 is here so it is never (on most cases) 1 pixel wider than what the text really need (so there is no any hidden text)

			accumulated += ComplexItem1FieldTransform[CurrentExtraStatisticModifiers].sizeDelta.y - 1;

			++CurrentExtraStatisticModifiers;
		}
		// With no modifiers at all, startY still gets a base so the top piece is placed right
		// above the bottom area.
		if (startY == 0)
		{
			startY = ComplexItem1FieldBasePositionY;

			if (ShowCompareObjectComplexItem)
			{
				startY += CompareObjectHeightDelta;
			}
		}

		if (ShowCompareObjectComplexItem)
		{
			CompareObject.SetActive(true);

			PanelBottomTransform.localPosition = new Vector3(PanelBottomTransform.localPosition.x, PanelBottomTransformBasePositionY + CompareObjectHeightDelta, PanelBottomTransform.localPosition.z);

			// The top piece sits directly above the stacked rows, whose total height is
			// accumulated.
			PanelTopTransform.localPosition = new Vector3(PanelTopTransform.localPosition.x, startY + accumulated, PanelTopTransform.localPosition.z);
		}
		else
		{
			CompareObject.SetActive(false);

			PanelBottomTransform.localPosition = new Vector3(PanelBottomTransform.localPosition.x, PanelBottomTransformBasePositionY, PanelBottomTransform.localPosition.z);

			PanelTopTransform.localPosition = new Vector3(PanelTopTransform.localPosition.x, startY + accumulated, PanelTopTransform.localPosition.z);
		}
		// Rows are placed again from the top down: helperTotal starts at the full stack height and
		// drops by each active row's height minus 1. For example, with startY 100 and two active
		// rows 31 high, accumulated is 60, so row 0 lands at 130 and row 1 at 100, with the top
		// piece at 160. Two-field rows therefore sit above one-field rows, in slot order.
		float helperTotal = accumulated;
		for (int i = 0; i < ComplexItem2FieldTransform.Length; ++i)
		{
			// activeSelf picks only the rows filled above, since every row was hidden at the start
			// of the method.
			if (ComplexItem2FieldTransform[i].gameObject.activeSelf)
			{
				helperTotal -= ComplexItem2FieldTransform[i].sizeDelta.y - 1;
				ComplexItem2FieldTransform[i].transform.localPosition = new Vector3(ComplexItem2FieldTransform[i].transform.localPosition.x, startY + helperTotal, ComplexItem2FieldTransform[i].transform.localPosition.z);
			}
		}
		for (int i = 0; i < ComplexItem1FieldTransform.Length; ++i)
		{
			if (ComplexItem1FieldTransform[i].gameObject.activeSelf)
			{
				helperTotal -= ComplexItem1FieldTransform[i].sizeDelta.y - 1;
				ComplexItem1FieldTransform[i].transform.localPosition = new Vector3(ComplexItem1FieldTransform[i].transform.localPosition.x, startY + helperTotal, ComplexItem1FieldTransform[i].transform.localPosition.z);
			}
		}
	}

	public void SetVisible(bool visible)
	{
		Visible = visible;
		// Turns the whole panel object on or off; Visible mirrors that state.
		gameObject.SetActive(Visible);
	}
}
