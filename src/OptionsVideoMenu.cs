/*
 * Video options page where a button press either enters a setting mode for one row or, for cancel,
 * leaves that mode or closes the page. In setting mode the other buttons are made
 * non-interactable, and left/right input changes the selected value through GlobalManager, plays a
 * pressed animation on that row and rewrites every value label. Awake finds the row animators and
 * labels by child name before Start wires the buttons and before Activate or Update use them.
 * DoMenuButton only reacts to cancel, returning to the options menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class OptionsVideoMenu : MenuPage
{
	public enum eButtonType
	{
		invalid = 0,

		resolution_button = 100,
		display_mode_button = 200,
		brightness_button = 300,
		monitor_select_button = 400,
		aniso_filtering_button = 500,
		anti_aliasing_button = 600,
		v_sync_button = 700,

		cancel_button = 9999
	}

	[System.Serializable]
	public class ButtonTypeProperty
	{
		public eButtonType		Type;
		public ButtonExt		Button;
	}
	
	public ButtonTypeProperty[]	_Buttons;



	/// <summary>
	/// Last button pressed; while OptionsSettingMode is true it also names the row that left/right
	/// input edits.
	/// </summary>
	private eButtonType			ButtonPressed = eButtonType.invalid;

	/// <summary>
	/// True while one setting row is being edited; in this class only SetOptionsSettingMode changes
	/// it, so button interactability stays in step with it.
	/// </summary>
	protected bool				OptionsSettingMode = false;

	/// <summary>
	/// Each row has an Animator on its "&lt;name&gt;_setting" child and a Text on its
	/// "&lt;name&gt;_setting_text" child, both filled in by Awake.
	/// </summary>
	private Animator			ResolutionSettingAnimator;
	private Text				ResolutionSettingText;
	
	private Animator 			DisplayModeSettingAnimator;
	private Text				DisplayModeSettingText;
	
	private Animator 			BrightnessSettingAnimator;
	private Text				BrightnessSettingText;
	
	private Animator 			MonitorSelectSettingAnimator;
	private Text				MonitorSelectSettingText;
	
	private Animator 			AnisoFilteringSettingAnimator;
	private Text				AnisoFilteringSettingText;
	
	private Animator 			AntiAliasingSettingAnimator;
	private Text				AntiAliasingSettingText;
	
	private Animator 			VSyncSettingAnimator;
	private Text				VSyncSettingText;



	protected override void Awake()
	{
		base.Awake();

		// Passing true includes inactive children, so rows under disabled objects are still found;
		// a name with no match leaves its field null.
		Transform[] children = GetComponentsInChildren<Transform>( true );
		foreach (Transform child in children)
		{
			if (child.gameObject.name == "resolution_setting")
			{
				ResolutionSettingAnimator = child.gameObject.GetComponent<Animator>();
			}
			if (child.gameObject.name == "resolution_setting_text")
			{
				ResolutionSettingText = child.gameObject.GetComponent<Text>();
			}
			
			if (child.gameObject.name == "display_mode_setting")
			{
				DisplayModeSettingAnimator = child.gameObject.GetComponent<Animator>();
			}
			if (child.gameObject.name == "display_mode_setting_text")
			{
				DisplayModeSettingText = child.gameObject.GetComponent<Text>();
			}
			
			if (child.gameObject.name == "brightness_setting")
			{
				BrightnessSettingAnimator = child.gameObject.GetComponent<Animator>();
			}
			if (child.gameObject.name == "brightness_setting_text")
			{
				BrightnessSettingText = child.gameObject.GetComponent<Text>();
			}
			
			if (child.gameObject.name == "monitor_select_setting")
			{
				MonitorSelectSettingAnimator = child.gameObject.GetComponent<Animator>();
			}
			if (child.gameObject.name == "monitor_select_setting_text")
			{
				MonitorSelectSettingText = child.gameObject.GetComponent<Text>();
			}
			
			if (child.gameObject.name == "aniso_filtering_setting")
			{
				AnisoFilteringSettingAnimator = child.gameObject.GetComponent<Animator>();
			}
			if (child.gameObject.name == "aniso_filtering_setting_text")
			{
				AnisoFilteringSettingText = child.gameObject.GetComponent<Text>();
			}
			
			if (child.gameObject.name == "anti_aliasing_setting")
			{
				AntiAliasingSettingAnimator = child.gameObject.GetComponent<Animator>();
			}
			if (child.gameObject.name == "anti_aliasing_setting_text")
			{
				AntiAliasingSettingText = child.gameObject.GetComponent<Text>();
			}
			
			if (child.gameObject.name == "v_sync_setting")
			{
				VSyncSettingAnimator = child.gameObject.GetComponent<Animator>();
			}
			if (child.gameObject.name == "v_sync_setting_text")
			{
				VSyncSettingText = child.gameObject.GetComponent<Text>();
			}
		}
	}

	protected override void Start()
	{
		base.Start();

		for (int i = 0; i < _Buttons.Length; ++i)
		{
			// Local copy so each listener keeps its own button type instead of the final loop
			// index.
			eButtonType type = _Buttons[i].Type;
			
			_Buttons[i].Button.onClick.AddListener( delegate ()
			{
				this.OnClickButton( type );
			});
		}
	}

	public override void Activate(bool activate)
	{
		// Labels are rebuilt every time the page is activated, so they match GlobalManager's
		// current values whenever the page is shown.
		base.Activate( activate );

		if (activate == true)
			ShowOptionsSettingTexts();
	}

	void Update()
	{
		if (EventsEnabled == false)
			return;

		// Cancel input takes the same path as the cancel button: the first cancel leaves setting
		// mode, and only a cancel outside setting mode closes the page.
		if (IsCancelPressed() == true)
		{
			OnClickButton( eButtonType.cancel_button );
		}



		bool leftSide = false;
		bool rightSide = false;
		
		// Right is checked first, so when both directions are pressed in one frame only right is
		// applied.
		if (IsRightPressed() == true)
		{
			rightSide = true;
		}
		else if (IsLeftPressed() == true)
		{
			leftSide = true;
		}


		// Left/right changes only display mode, anisotropic filtering, anti-aliasing and v-sync;
		// other selected rows get no value change here.
		if (OptionsSettingMode == true)
		{
			if (ButtonPressed == eButtonType.display_mode_button)
			{
				if ((leftSide == true) ||
				    (rightSide == true))
				{
					// Display mode is stepped as an int between fullscreen and window_640x360 and
					// wraps at both ends, e.g. right at window_640x360 goes one past the last
					// value and is reset to fullscreen, and left at fullscreen goes to
					// window_640x360.
					int displayMode = GlobalManager._Instance.GetDisplayMode();
					if (rightSide == true)
					{
						DisplayModeSettingAnimator.Play( _Hash_pressed_right, 0, 0.0f );
					
						displayMode++;
						if (displayMode > (int)GlobalManager.eDisplayMode.window_640x360)
						{
							displayMode = (int)GlobalManager.eDisplayMode.fullscreen;
						}
					}
					else if (leftSide == true)
					{
						DisplayModeSettingAnimator.Play( _Hash_pressed_left, 0, 0.0f );

						displayMode--;
						if (displayMode < (int)GlobalManager.eDisplayMode.fullscreen)
						{
							displayMode = (int)GlobalManager.eDisplayMode.window_640x360;
						}
					}

					// Each change is written to GlobalManager first, then every label is rebuilt
					// from the values read back.
					GlobalManager._Instance.SetDisplayMode( displayMode );

					ShowOptionsSettingTexts();
				}
			}
			else if (ButtonPressed == eButtonType.aniso_filtering_button)
			{
				if ((leftSide == true) ||
				    (rightSide == true))
				{
					// A boolean has two states, so left and right both just flip it; only the
					// animation differs by side.
					bool		anisoFiltering = GlobalManager._Instance.GetAnisotropicFiltering();
					if (rightSide == true)
					{
						AnisoFilteringSettingAnimator.Play( _Hash_pressed_right, 0, 0.0f );
						anisoFiltering = !anisoFiltering;
					}
					else if (leftSide == true)
					{
						AnisoFilteringSettingAnimator.Play( _Hash_pressed_left, 0, 0.0f );
						anisoFiltering = !anisoFiltering;
					}
					GlobalManager._Instance.SetAnisotropicFiltering( anisoFiltering );

					ShowOptionsSettingTexts();
				}
			}
			else if (ButtonPressed == eButtonType.anti_aliasing_button)
			{
				if ((leftSide == true) ||
				    (rightSide == true))
				{
					bool		antiAliasing = GlobalManager._Instance.GetAntiAliasing();
					if (rightSide == true)
					{
						AntiAliasingSettingAnimator.Play( _Hash_pressed_right, 0, 0.0f );
						antiAliasing = !antiAliasing;
					}
					else if (leftSide == true)
					{
						AntiAliasingSettingAnimator.Play( _Hash_pressed_left, 0, 0.0f );
						antiAliasing = !antiAliasing;
					}

					GlobalManager._Instance.SetAntiAliasing( antiAliasing );

					ShowOptionsSettingTexts();
				}
			}
			else if (ButtonPressed == eButtonType.v_sync_button)
			{
				if ((leftSide == true) ||
				    (rightSide == true))
				{
					bool		vSync = GlobalManager._Instance.GetVSync();
					if (rightSide == true)
					{
						VSyncSettingAnimator.Play( _Hash_pressed_right, 0, 0.0f );
						vSync = !vSync;
					}
					else if (leftSide == true)
					{
						VSyncSettingAnimator.Play( _Hash_pressed_left, 0, 0.0f );
						vSync = !vSync;
					}

					GlobalManager._Instance.SetVSync( vSync );

					ShowOptionsSettingTexts();
				}
			}
		}
	}

	/// <summary>
	/// Choosing a setting does not end the page: it enters setting mode and plays "selected" on
	/// that row; only cancel outside setting mode starts the end animation.
	/// </summary>
	public void OnClickButton(eButtonType buttonType)
	{
		if (EventsEnabled == false)
			return;

		// Stored before the switch because SetOptionsSettingMode uses it to keep the chosen button
		// interactable.
		ButtonPressed = buttonType;

		switch (ButtonPressed)
		{
		case eButtonType.resolution_button:
			SetOptionsSettingMode( true );
			ResolutionSettingAnimator.Play( "selected", 0, 0.0f );
			break;
			
		case eButtonType.display_mode_button:
			SetOptionsSettingMode( true );
			DisplayModeSettingAnimator.Play( "selected", 0, 0.0f );
			break;
			
		case eButtonType.brightness_button:
			SetOptionsSettingMode( true );
			BrightnessSettingAnimator.Play( "selected", 0, 0.0f );
			break;
			
		case eButtonType.monitor_select_button:
			SetOptionsSettingMode( true );
			MonitorSelectSettingAnimator.Play( "selected", 0, 0.0f );
			break;
			
		case eButtonType.aniso_filtering_button:
			SetOptionsSettingMode( true );
			AnisoFilteringSettingAnimator.Play( "selected", 0, 0.0f );
			break;
			
		case eButtonType.anti_aliasing_button:
			SetOptionsSettingMode( true );
			AntiAliasingSettingAnimator.Play( "selected", 0, 0.0f );
			break;
			
		case eButtonType.v_sync_button:
			SetOptionsSettingMode( true );
			VSyncSettingAnimator.Play( "selected", 0, 0.0f );
			break;
			
		case eButtonType.cancel_button:
			// The first cancel only leaves setting mode and resets the display mode, filtering,
			// anti-aliasing and v-sync rows to "normal"; ButtonPressed is now cancel_button, so
			// left/right no longer edits a row.
			if (OptionsSettingMode == true)
			{
				SetOptionsSettingMode( false );

				// change back to normal
				DisplayModeSettingAnimator.Play( "normal", 0, 0.0f );
				AnisoFilteringSettingAnimator.Play( "normal", 0, 0.0f );
				AntiAliasingSettingAnimator.Play( "normal", 0, 0.0f );
				VSyncSettingAnimator.Play( "normal", 0, 0.0f );
			}
			else
			{
				StartEndAnim();
			}
			break;
		}
	}

	public override void DoMenuButton()
	{
		// Only cancel_button leads anywhere; the present manager decides between the main-menu and
		// pause-screen options pages.
		if (MenuManager._Instance != null)
		{
			// main menu

			switch (ButtonPressed)
			{
			case eButtonType.cancel_button:
				MenuManager._Instance.ShowMenu( MenuManager.eMenuType.options_menu );
				break;
			}
		}
		else
		{
			// pause screen
			
			switch (ButtonPressed)
			{
			case eButtonType.cancel_button:
				IngameMenuManager._Instance.ShowMenu( IngameMenuManager.eMenuType.options_menu );
				break;
			}
		}
	}

	/// <summary>
	/// Must run after ButtonPressed is set, since entering the mode compares each button's Type
	/// with it to pick the one left interactable.
	/// </summary>
	private void SetOptionsSettingMode(bool settingMode)
	{
		OptionsSettingMode = settingMode;

		if (OptionsSettingMode == true)
		{
			// make all other buttons non interactable
			for (int i = 0; i < _Buttons.Length; ++i)
			{
				if (_Buttons[i].Type != ButtonPressed)
				{
					_Buttons[i].Button.interactable = false;
				}
			}
		}
		else
		{
			// make all buttons interactable
			for (int i = 0; i < _Buttons.Length; ++i)
			{
				_Buttons[i].Button.interactable = true;
			}
		}
	}

	/// <summary>
	/// Reads each value from GlobalManager, maps it to a localization key and puts the localized
	/// text into that row's label; the display mode, filtering, anti-aliasing and v-sync labels are
	/// written, the others are not touched.
	/// </summary>
	private void ShowOptionsSettingTexts()
	{
		string optionString = string.Empty;


		// display mode
		switch (GlobalManager._Instance.GetDisplayMode())
		{
			case (int)GlobalManager.eDisplayMode.fullscreen:
				optionString = "menu_options_fullscreen";
				break;
			case (int)GlobalManager.eDisplayMode.window_1920x1080:
				optionString = "menu_options_window_1920x1080";
				break;
			case (int)GlobalManager.eDisplayMode.window_1600x900:
				optionString = "menu_options_window_1600x900";
				break;
			case (int)GlobalManager.eDisplayMode.window_1280x720:
				optionString = "menu_options_window_1280x720";
				break;
			case (int)GlobalManager.eDisplayMode.window_960x540:
				optionString = "menu_options_window_960x540";
				break;
			case (int)GlobalManager.eDisplayMode.window_640x360:
				optionString = "menu_options_window_640x360";
				break;
		}
		DisplayModeSettingText.text = LocalizationManager._Instance.GetLocalizedText( optionString );


		// aniso filtering
		if (GlobalManager._Instance.GetAnisotropicFiltering() == true)
		{
			optionString = "menu_options_on";
		}
		else
		{
			optionString = "menu_options_off";
		}
		AnisoFilteringSettingText.text = LocalizationManager._Instance.GetLocalizedText( optionString );


		// anti aliasing
		if (GlobalManager._Instance.GetAntiAliasing() == true)
		{
			optionString = "menu_options_on";
		}
		else
		{
			optionString = "menu_options_off";
		}
		AntiAliasingSettingText.text = LocalizationManager._Instance.GetLocalizedText( optionString );


		// v sync
		if (GlobalManager._Instance.GetVSync() == true)
		{
			// V-sync uses the enabled/disabled keys while the other two toggles use on/off.
			optionString = "menu_options_enabled";
		}
		else
		{
			optionString = "menu_options_disabled";
		}
		VSyncSettingText.text = LocalizationManager._Instance.GetLocalizedText( optionString );
	}
}
