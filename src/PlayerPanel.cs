/*
 * Drives one player's HUD, covering health, two counters, five inventory slots and four spell
 * slots. Awake scans every child object, including inactive ones, and caches each object's Text,
 * Image or Animator by its exact name. Other code then calls the public setters, which write into
 * those cached references, so Awake must run before any setter. HP and the two counters move
 * toward a target value one step per frame in coroutines. When Visible is false they jump straight
 * to the target instead. Visible is one flag shared by SetTopPanelVisible and
 * SetSpellPanelVisible.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Rewired;

public class PlayerPanel : MonoBehaviour {

	/// <summary>
	/// Hashes of animator state names, passed to Play or compared with shortNameHash.
	/// </summary>
	private static int _Hash_hide = Animator.StringToHash("hide");
	private static int _Hash_ready = Animator.StringToHash ("ready");
	private static int _Hash_on = Animator.StringToHash("on");
	private static int _Hash_off = Animator.StringToHash("off"); 
	private static int _Hash_spell_up = Animator.StringToHash("spell_up");

	GameObject _UIGfx;

	public Sprite _EmptyInventoryIcon;

	protected GameObject HPBarStrip;
	protected Text HPNumber;
	/// <summary>
	/// Stays 0 until SetMaxHP runs, so until then SetHP shows "1/0" for any percent above zero.
	/// </summary>
	private float _MaxHP;

	protected Text ItemName;
	private Animator PanelCanvasAnimator;
	private Animator ItemNameAnimator;

	protected Image PlayerHead;
	private Image TraitIcon;

	protected Text BadgeNumber;
	private float _Badge;
	private float _OldBadge;

	protected Text EnergyCellNumber;
	private float _EnergyCell;
	private float _OldEnergyCell;

	/// <summary>
	/// Width of the HP strip in local units; at 0% the strip sits this far to the left of its full
	/// position.
	/// </summary>
	public int _MaxHPInPixels = 100;
	/// <summary>
	/// _Percent is the target, _OldPercent is what the bar currently shows, and _AdditionalPercent
	/// is the signed step added each frame.
	/// </summary>
	private float _Percent = 100f;
	private float _OldPercent = 100;
	private float _AdditionalPercent = 1;

	protected Image[] ItemIcons = new Image[5];
	protected Text[] ItemNumbers = new Text[5];
	protected string[] ItemNames = new string[5];

	/// <summary>
	/// When false, counters and the HP bar snap to their targets, and the ready animations in
	/// SetSpellBarPercent are allowed to play.
	/// </summary>
	private bool Visible = true;

	private float _AdditionalBadge = 1;
	private float _AdditionalEnergyCell = 1;

	//SPELLS
	public Sprite _EmptySpellIcon;

	/// <summary>
	/// Indices 0 to 3 map to the left, top, right and bottom spell objects, as assigned in Awake.
	/// </summary>
	private Image[] SpellIcons = new Image[4];
	private Animator[] SpellIconAnimators = new Animator[4];
	private Image[] SpellReadyIcons = new Image[4];
	private Animator[] SpellReadyIconAnimators = new Animator[4];
	private Image[] SpellBars = new Image[4];
	private float[] SpellPercents = new float[4];
	private Animator SpellButtonAnimator;

	/// <summary>
	/// Shared scratch colour. A bar whose RGB is exactly white counts as an empty slot in the
	/// visibility and ready checks.
	/// </summary>
	private Color SpellBarColor = new Color(1,1,1);

	private void Awake () 
	{
		// Passing true includes inactive children. Each object matches at most one branch of the
		// else-if chain.
		Transform[] transforms = gameObject.GetComponentsInChildren<Transform> (true);
		foreach (Transform transform in transforms)
		{
			if(transform.gameObject.name == "full_screen_canvas")
				_UIGfx = transform.gameObject;
			else if(transform.gameObject.name == "hp_bar_strip")
				HPBarStrip = transform.gameObject;
			else if(transform.gameObject.name == "hp_number")
				HPNumber = transform.gameObject.GetComponent<Text>();
			else if(transform.gameObject.name == "badge_number")
				BadgeNumber = transform.gameObject.GetComponent<Text>();
			else if(transform.gameObject.name == "e_cell_number")
				EnergyCellNumber = transform.gameObject.GetComponent<Text>();
			else if(transform.gameObject.name == "panel_canvas")
				PanelCanvasAnimator = transform.gameObject.GetComponent<Animator>();
			else if(transform.gameObject.name == "item_name")
			{
				// This test sits before the broader Contains("item_") branch, so the name label is
				// never treated as an inventory slot.
				ItemName = transform.gameObject.GetComponent<Text>();
				ItemNameAnimator = transform.gameObject.GetComponent<Animator>();
			}
			else if(transform.gameObject.name.Contains("item_"))
			{
				// Only item_0 to item_4 names ending in _icon or _number are stored; other names
				// containing "item_" are ignored.
				for(int i = 0 ; i < 5 ; ++ i)
				{
					if(transform.gameObject.name == "item_"+i+"_icon")
					{
						ItemIcons [i] = transform.gameObject.GetComponent<Image> ();
						ItemIcons[i].sprite = _EmptyInventoryIcon;
					}
					else if(transform.gameObject.name == "item_"+i+"_number")
						ItemNumbers [i] = transform.gameObject.GetComponent<Text> ();
				}
			}
			else if(transform.gameObject.name == "player_head")
				PlayerHead = transform.gameObject.GetComponent<Image>();
			else if(transform.gameObject.name == "trait_icon")
				TraitIcon = transform.gameObject.GetComponent<Image>();
			// SPELL LEFT
			else if(transform.gameObject.name == "spell_left_icon_ready")
			{
				SpellReadyIcons[0] = transform.gameObject.GetComponent<Image> ();
				SpellReadyIcons[0].sprite = _EmptySpellIcon;
				SpellReadyIconAnimators[0] = transform.gameObject.GetComponent<Animator> ();
			}
			else if(transform.gameObject.name == "spell_left_icon")
			{				
				SpellIcons[0] = transform.gameObject.GetComponent<Image> ();
				SpellIcons[0].sprite = _EmptySpellIcon;
			}
			else if(transform.gameObject.name == "spell_left")
				SpellIconAnimators[0] = transform.gameObject.GetComponent<Animator> ();
			else if(transform.gameObject.name == "spell_left_bar")
				SpellBars[0] = transform.gameObject.GetComponent<Image>();
			// SPELL TOP
			else if(transform.gameObject.name == "spell_top_icon_ready")
			{
				SpellReadyIcons[1] = transform.gameObject.GetComponent<Image> ();
				SpellReadyIcons[1].sprite = _EmptySpellIcon;
				SpellReadyIconAnimators[1] = transform.gameObject.GetComponent<Animator> ();
			}
			else if(transform.gameObject.name == "spell_top_icon")
			{
				SpellIcons[1] = transform.gameObject.GetComponent<Image> ();
				SpellIcons[1].sprite = _EmptySpellIcon;
			}
			else if(transform.gameObject.name == "spell_top")
				SpellIconAnimators[1] = transform.gameObject.GetComponent<Animator> ();
			else if(transform.gameObject.name == "spell_top_bar")
				SpellBars[1] = transform.gameObject.GetComponent<Image>();
			// SPELL RIGHT
			else if(transform.gameObject.name == "spell_right_icon_ready")
			{
				SpellReadyIcons[2] = transform.gameObject.GetComponent<Image> ();
				SpellReadyIcons[2].sprite = _EmptySpellIcon;
				SpellReadyIconAnimators[2] = transform.gameObject.GetComponent<Animator> ();
			}
			else if(transform.gameObject.name == "spell_right_icon")
			{				
				SpellIcons[2] = transform.gameObject.GetComponent<Image> ();
				SpellIcons[2].sprite = _EmptySpellIcon;
			}
			else if(transform.gameObject.name == "spell_right")
				SpellIconAnimators[2] = transform.gameObject.GetComponent<Animator> ();
			else if(transform.gameObject.name == "spell_right_bar")
				SpellBars[2] = transform.gameObject.GetComponent<Image>();
			// SPELL BOTTOM
			else if(transform.gameObject.name == "spell_bottom_icon_ready")
			{
				SpellReadyIcons[3] = transform.gameObject.GetComponent<Image> ();
				SpellReadyIcons[3].sprite = _EmptySpellIcon;
				SpellReadyIconAnimators[3] = transform.gameObject.GetComponent<Animator> ();
			}
			else if(transform.gameObject.name == "spell_bottom_icon")
			{				
				SpellIcons[3] = transform.gameObject.GetComponent<Image> ();
				SpellIcons[3].sprite = _EmptySpellIcon;
			}
			else if(transform.gameObject.name == "spell_bottom")
				SpellIconAnimators[3] = transform.gameObject.GetComponent<Animator> ();
			else if(transform.gameObject.name == "spell_bottom_bar")
				SpellBars[3] = transform.gameObject.GetComponent<Image>();
			// SPELL BUTTON
			else if (transform.gameObject.name == "spell_button") {
				SpellButtonAnimator = transform.gameObject.GetComponent<Animator> ();
			}

		}

		//Initialize spell percents
		for(int i = 0 ; i < SpellPercents.Length ; ++ i)
			SpellPercents[i] = 100f;

	}

	// Use this for initialization
	void Start () 
	{
		if(_UIGfx != null)
		{
			// Renders the full-screen canvas through the game camera on the "UI" sorting layer at
			// order 50; this needs GameManager._Instance to be set by Start.
			_UIGfx.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
			_UIGfx.GetComponent<Canvas>().worldCamera = GameManager._Instance._CameraScript.GetComponent<Camera>();
			_UIGfx.GetComponent<Canvas>().sortingLayerName = "UI";
			_UIGfx.GetComponent<Canvas>().sortingOrder = 50;
		}
	}

	public void SetDefaults(int playerID, Sprite playerHeadSprite, Color playerColor, int playerControllerID)
	{
		PlayerHead.sprite = playerHeadSprite;
		SetColor (playerColor);
		Transform[] transforms = gameObject.transform.GetComponentsInChildren<Transform> (true);
		bool bFoundCanvas = false;
		foreach(Transform aTransform in transforms)
		{
			// Only the first panel_canvas found is moved, but the loop keeps going so every glyph
			// child still gets the controller ID.
			if(!bFoundCanvas && aTransform.gameObject.name == "panel_canvas")
			{
				Vector3 position = aTransform.gameObject.GetComponent<RectTransform>().position;
				// Offset is 480 pixels per player at a 1920 width, scaled to the real width with
				// integer maths. For example, width 1280 and playerID 2 gives 480*1280/1920 = 320,
				// times 2 = 640.
				position.x += playerID * (480*Screen.width/1920);
				aTransform.gameObject.GetComponent<RectTransform>().position = position;
				bFoundCanvas = true;
			}
			//Player Controller Glyphs
			ShowControllerGlyph scg = aTransform.gameObject.GetComponent<ShowControllerGlyph>();
			if(scg!=null){
				scg.SetPlayerControllerID(playerControllerID);
			}
		}
	}

	public void SetSpellPanelDefault(int playerControllerID){
		// Does the same glyph setup as SetDefaults, without moving the panel or tinting it.
		ShowControllerGlyph[] scgs = gameObject.transform.GetComponentsInChildren<ShowControllerGlyph> (true);
		foreach(ShowControllerGlyph scg in scgs){
			scg.SetPlayerControllerID(playerControllerID);
		}
	}

	public void SetTraitIcon(Sprite icon)
	{
		TraitIcon.sprite = icon;
	}

	private void SetColor(Color color)
	{
		Transform[] transforms = gameObject.transform.GetComponentsInChildren<Transform> (true);
		foreach(Transform aTransform in transforms)
		{
			if(aTransform.gameObject.name == "top_player_color")
			{
				aTransform.gameObject.GetComponent<Image>().color = color;
				// Stops at the first match, so only one top_player_color object is tinted.
				break;
			}
		}
	}

	public void SetHP(float percent)
	{
		_Percent = Mathf.Clamp (percent, 0, 100);
		// The step is the gap times 2 times the frame time, so at a steady frame rate the bar
		// closes the gap in about half a second. For example, 100 to 40 at 0.016 gives -1.92 per
		// frame, about 31 frames. 0.01 is used when smoothDeltaTime is not positive.
		_AdditionalPercent = (_Percent - _OldPercent) * 2 * (Time.smoothDeltaTime>0?Time.smoothDeltaTime:0.01f);
		
		// Adding 0.5 before the int cast rounds to nearest: 33.3% of 200 is 66.6, plus 0.5 is
		// 67.1, shown as 67. Any remaining HP shows at least 1.
		float fCurrentHP = 0.5f + _Percent * 0.01f * _MaxHP;
		if(fCurrentHP < 1 && _Percent > 0)
			fCurrentHP = 1;
		HPNumber.text = ((int)fCurrentHP).ToString() + "/" + _MaxHP.ToString ( "0" );
		if(Visible)
		{
			// Stopping by name before restarting keeps a single bar animation running, with the
			// new step.
			StopCoroutine ("UpdateHPBar");
			StartCoroutine ("UpdateHPBar");
		}
		else
		{
			_OldPercent = _Percent;
			// x = percent/100*width - width: 100% gives 0, and 40% with width 100 gives -60.
			HPBarStrip.transform.localPosition = new Vector3 (_OldPercent * 0.01f * _MaxHPInPixels - _MaxHPInPixels, HPBarStrip.transform.localPosition.y, HPBarStrip.transform.localPosition.z);
		}
	}
	
	private IEnumerator UpdateHPBar()
	{

		// Ends on exact equality. The else branch snaps to the target once the remaining gap is no
		// larger than one step, which avoids overshoot.
		while (_OldPercent != _Percent)
		{
			float deltaPercent = _Percent - _OldPercent;
			if(Mathf.Abs(deltaPercent) > Mathf.Abs(_AdditionalPercent))
				_OldPercent += _AdditionalPercent; //can be negative
			else
				_OldPercent = _Percent;
			
			_OldPercent = Mathf.Clamp (_OldPercent, 0, 100);
			HPBarStrip.transform.localPosition = new Vector3 (_OldPercent * 0.01f * _MaxHPInPixels - _MaxHPInPixels, HPBarStrip.transform.localPosition.y, HPBarStrip.transform.localPosition.z);

			yield return null;
		}
	}

	public void SetXPLevel(int xpLevel)
	{
	}

	public void SetMaxHP ( float maxHP )
	{
		_MaxHP = maxHP;
		// Re-runs SetHP with the stored percent so the "current/max" text reflects the new
		// maximum.
		SetHP (_Percent);
	}

	public void SetTopPanelVisible(bool visible)
	{
		if (Visible == visible)
			return;
		
		Visible = visible;
		// Hides by scaling to zero rather than deactivating, so the object and its coroutines stay
		// active.
		this.transform.localScale = visible ? Vector3.one : Vector3.zero;
	}

	public void SetSpellPanelVisible(bool visible)
	{
		// Shares Visible with SetTopPanelVisible, so a state already set by that method makes this
		// call return early.
		if (Visible == visible)
			return;
		
		Visible = visible;

		int hash = Visible ? _Hash_on : _Hash_off;

		int bar_count = 0;

		for (int i = 0; i < SpellIconAnimators.Length; ++i) {

			// White bars mark empty slots. These are skipped and not counted.
			if ( SpellBars[i].color.r == Color.white.r && SpellBars[i].color.g == Color.white.g && SpellBars[i].color.b == Color.white.b ) 
			{
				continue;
			}

			++bar_count;

			// While hiding, a slot already in its hide state is left alone rather than restarted.
			if (!Visible && SpellIconAnimators [i].GetCurrentAnimatorStateInfo (0).shortNameHash == _Hash_hide )
			{
				continue;
			}

			SpellIconAnimators[i].Play (hash, 0, 0);
		}
		// The spell button animates only when at least one slot holds a spell.
		if (bar_count > 0) {
			if (!Visible && SpellButtonAnimator.GetCurrentAnimatorStateInfo (0).shortNameHash == _Hash_hide) {
				return;
			}
			SpellButtonAnimator.Play (hash, 0, 0);
		}
		
	}

	public bool IsVisible()
	{
		return Visible;
	}

	public void SetInventoryItems(int slot, PlayerEntity.ItemUIProperty itemProperty)
	{
		// A null property empties the slot: empty icon, no count, no name.
		if(itemProperty == null)
		{
			ItemIcons[slot].sprite = _EmptyInventoryIcon;
			ItemNumbers[slot].text = string.Empty;
			ItemNames[slot] = string.Empty;
		}
		else
		{
			ItemIcons[slot].sprite = itemProperty.Icon;
			// A stack of one shows no number.
			ItemNumbers[slot].text = itemProperty.Amount > 1 ? itemProperty.Amount.ToString() : string.Empty;
			ItemNames[slot] = itemProperty.LocalizedName;
		}
		// The label always shows slot 2's name, whichever slot changed.
		ItemName.text = ItemNames[2];

		// Restarts both timers, so the name fades 2 s and clears 2.5 s after the most recent
		// change.
		CancelInvoke("FadeOutItemName");
		Invoke("FadeOutItemName", 2.0f);

		CancelInvoke("ClearItemName");
		Invoke("ClearItemName", 2.5f);

		ItemNameAnimator.Play("idle", 0, 0);
		PanelCanvasAnimator.Play ("idle", 0, 0);
	}

	void FadeOutItemName()
	{
		ItemNameAnimator.Play("fadeout", 0, 0);
	}

	void ClearItemName()
	{
		ItemName.text = string.Empty;
		ItemNameAnimator.Play("idle", 0, 0);
	}

	public void SlideInventoryLeft()
	{
		PanelCanvasAnimator.Play("slide_left", 0, 0);
	}
	public void SlideInventoryRight()
	{
		PanelCanvasAnimator.Play("slide_right", 0, 0);
	}

	public void SetBadgeNumber(float num)
	{
		_Badge = num;
		_AdditionalBadge = (_Badge - _OldBadge) * 2 * (Time.smoothDeltaTime>0?Time.smoothDeltaTime:0.01f);

		// Forces a step of at least 0.5 either way. For example, 10 to 13 at 0.016 gives 0.096,
		// raised to 0.5, so it takes 6 frames.
		if(_AdditionalBadge > 0)
			_AdditionalBadge = Mathf.Max(0.5f, _AdditionalBadge);
		else if( _AdditionalBadge < 0)
			_AdditionalBadge = Mathf.Min (-0.5f, _AdditionalBadge);

		if(Visible)
		{
			StopCoroutine ("UpdateBadgeNumber");
			StartCoroutine ("UpdateBadgeNumber");
		}
		else
		{
			_OldBadge = _Badge;
			SetBadgeNumberText ();
		}
	}

	private IEnumerator UpdateBadgeNumber()
	{
		while (_OldBadge != _Badge)
		{
			float deltaBadge = _Badge - _OldBadge;
			if(Mathf.Abs(deltaBadge) > Mathf.Abs(_AdditionalBadge))
				_OldBadge += _AdditionalBadge; //can be negative
			else
				_OldBadge = _Badge;

			SetBadgeNumberText();
			
			yield return null;
		}
	}

	private void SetBadgeNumberText()
	{
		// The int cast truncates toward zero, and values above 9999 are capped on display.
		BadgeNumber.text = ((int)_OldBadge).ToString();
		if(_OldBadge > 9999)
			BadgeNumber.text = "9999";
	}

	public void SetEnergyCellNumber(float num)
	{
		_EnergyCell = num;
		// Uses the same stepping and minimum 0.5 step as SetBadgeNumber.
		_AdditionalEnergyCell = (_EnergyCell - _OldEnergyCell) * 2 * (Time.smoothDeltaTime>0?Time.smoothDeltaTime:0.01f);
		
		if(_AdditionalEnergyCell > 0)
			_AdditionalEnergyCell = Mathf.Max(0.5f, _AdditionalEnergyCell);
		else if( _AdditionalEnergyCell < 0)
			_AdditionalEnergyCell = Mathf.Min (-0.5f, _AdditionalEnergyCell);
		
		if(Visible)
		{
			StopCoroutine ("UpdateEnergyCellNumber");
			StartCoroutine ("UpdateEnergyCellNumber");
		}
		else
		{
			_OldEnergyCell = _EnergyCell;
			SetEnergyCellNumberText ();
		}
	}
	
	private IEnumerator UpdateEnergyCellNumber()
	{
		while (_OldEnergyCell != _EnergyCell)
		{
			float deltaEnergyCell = _EnergyCell - _OldEnergyCell;
			if(Mathf.Abs(deltaEnergyCell) > Mathf.Abs(_AdditionalEnergyCell))
				_OldEnergyCell += _AdditionalEnergyCell; //can be negative
			else
				_OldEnergyCell = _EnergyCell;
			
			SetEnergyCellNumberText();
			
			yield return null;
		}
	}
	
	private void SetEnergyCellNumberText()
	{
		EnergyCellNumber.text = ((int)_OldEnergyCell).ToString();
		if(_OldEnergyCell > 9999)
			EnergyCellNumber.text = "9999";
	}

	public void ClearSelectedSpellIcon(int idx)
	{
		// Resets the slot to empty: empty icons, full fill, 100% and a white bar. The white bar is
		// what the other checks read as empty.
		SpellIcons[idx].sprite = _EmptySpellIcon;
		// The ready icon may not exist for a slot, so it is checked before use.
		if (SpellReadyIcons [idx]) {
			SpellReadyIcons [idx].sprite = _EmptySpellIcon;
		}
		SpellBars[idx].fillAmount = 1f;
		SpellPercents[idx] = 100f;

		// Overwrites the shared colour. SetSpellBarPercent sets all three channels again before
		// using it.
		SpellBarColor = Color.white;
		SpellBars[idx].color = SpellBarColor;
	}

	public void ClearSelectedSpellIcons()
	{
		for (int i = 0; i < SpellIcons.Length; ++i) {
			ClearSelectedSpellIcon(i);
		}
	}
	
	public void SetSelectedSpellIcon(int spellIdx, Sprite spellIcon)
	{
		SpellIcons [spellIdx].sprite = spellIcon;
		if (SpellReadyIcons [spellIdx]) {
			SpellReadyIcons [spellIdx].sprite = spellIcon;
		}
	}

	public void SetSpellBarPercent(int spellIdx, float percent, bool enableSpellReadyAnims = false, bool startBoost = false)
	{
		// percent runs 0 to 100, and fillAmount runs 0 to 1.
		SpellBars [spellIdx].fillAmount = 0.01f*percent;
		// Red while charging and green once full.
		if (percent < 100f) {
			SpellBarColor.r = 1f;
			SpellBarColor.g = 0.12f;
			SpellBarColor.b = 0.12f;
		} else {
			SpellBarColor.r = 0.34f;
			SpellBarColor.g = 0.79f;
			SpellBarColor.b = 0.04f;
		}
		SpellBars[spellIdx].color = SpellBarColor;

		// The ready animation fires only when the slot moves from below 100 to exactly 100, and
		// only if the caller enables it.
		if (enableSpellReadyAnims && (SpellPercents[spellIdx] != 100f) && percent == 100f) {

			SpellReadyIconAnimators[spellIdx].Play(_Hash_ready, 0, 0);

			int bar_count = 0;
			for(int i = 0; i < SpellPercents.Length; ++i){

				if (SpellBars [i].color.r == Color.white.r && SpellBars [i].color.g == Color.white.g && SpellBars [i].color.b == Color.white.b) {
					continue;
				}

				++bar_count;

				// While the panel is hidden, each non-empty slot that is full, or is the one just
				// filled, replays its ready state if its animator has one.
				if ((SpellPercents [i] == 100f || spellIdx == i) 
					&& SpellIconAnimators [i].HasState (0, _Hash_ready) && !Visible) {
					SpellIconAnimators [i].Play (_Hash_ready, 0, 0);
				}
			}
		
			if(bar_count > 0 && SpellButtonAnimator != null && !Visible){
				 SpellButtonAnimator.Play(_Hash_ready, 0, 0);
			}

		}


		// Stored after the transition check, so that check compares against the previous value.
		SpellPercents [spellIdx] = percent;

		if(startBoost && SpellPercents [spellIdx] != 100f)
		{
			if (SpellBars [spellIdx].color.r == Color.white.r && SpellBars [spellIdx].color.g == Color.white.g && SpellBars [spellIdx].color.b == Color.white.b) {
				return;
			}

			if(SpellIconAnimators[spellIdx].HasState(0, _Hash_spell_up)){
				SpellIconAnimators[spellIdx].Play(_Hash_spell_up, 0, 0);
			}
		}
	}
}
