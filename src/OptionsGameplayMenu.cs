/*
 * Implements the gameplay options page with language, camera shake and controller icon rows, each
 * with an Animator and Text found by child name in Awake. Clicking a row's button enters setting
 * mode and disables the other buttons. Update then applies left and right input to the selected
 * row, stores the result in GlobalManager and redraws the texts from it. Cancel leaves setting
 * mode first; a second cancel plays the end animation, and DoMenuButton returns to the options
 * menu of whichever menu manager exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsGameplayMenu : MenuPage
{
	public enum eButtonType
	{
		invalid = 0,
		language_button = 200,
		camera_shake_button = 300,
		controller_icons_button = 400,
		cancel_button = 9999,
	}

	[System.Serializable]
	public class ButtonTypeProperty
	{
		public OptionsGameplayMenu.eButtonType Type;
		public ButtonExt Button;
	}

	public OptionsGameplayMenu.ButtonTypeProperty[] _Buttons;


	/// <summary>
	/// Selected row, read by Update, SetOptionsSettingMode and DoMenuButton. A cancel leaves it at
	/// cancel_button.
	/// </summary>
	private OptionsGameplayMenu.eButtonType ButtonPressed;

	protected bool OptionsSettingMode;
	private Animator LanguageSettingAnimator;
	private Text LanguageSettingText;
	private Animator CameraShakeSettingAnimator;
	private Text CameraShakeSettingText;
	private Animator ControllerIconsSettingAnimator;
	private Text ControllerIconsSettingText;


	/// <summary>
	/// Matches descendants, inactive ones included, by exact name. The fields remain null if a name
	/// is absent, and the rest of the class uses them unchecked.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		Transform[] CachedSelfTransforms = base.transform.GetComponentsInChildren<Transform>(true);
		foreach (Transform CachedTransform in CachedSelfTransforms)
		{
			if (CachedTransform.gameObject.name == "language_setting")
			{
				LanguageSettingAnimator = CachedTransform.gameObject.GetComponent<Animator>();
			}
			if (CachedTransform.gameObject.name == "language_setting_text")
			{
				LanguageSettingText = CachedTransform.gameObject.GetComponent<Text>();
			}

			if (CachedTransform.gameObject.name == "camera_shake_setting")
			{
				CameraShakeSettingAnimator = CachedTransform.gameObject.GetComponent<Animator>();
			}
			if (CachedTransform.gameObject.name == "camera_shake_setting_text")
			{
				CameraShakeSettingText = CachedTransform.gameObject.GetComponent<Text>();
			}

			if (CachedTransform.gameObject.name == "controller_icons_setting")
			{
				ControllerIconsSettingAnimator = CachedTransform.gameObject.GetComponent<Animator>();
			}
			if (CachedTransform.gameObject.name == "controller_icons_setting_text")
			{
				ControllerIconsSettingText = CachedTransform.gameObject.GetComponent<Text>();
			}
		}
	}

	protected override void Start()
	{
		base.Start();

		for (int i = 0; i < _Buttons.Length; i++)
		{
			// A per-iteration copy of the type, so each listener reports its own button.
			OptionsGameplayMenu.eButtonType LocalType = _Buttons[i].Type;
			_Buttons[i].Button.onClick.AddListener(() => OnClickButton(LocalType));
		}
	}


	public override void Activate(bool activate)
	{
		base.Activate(activate);

		if (activate)
		{
			ShowOptionsSettingTexts();
		}
	}


	void Update()
	{
		if (!EventsEnabled)
			return;

		// Cancel runs first. Leaving setting mode sets ButtonPressed to cancel_button, so no row
		// reacts to left or right in that frame.
		if (IsCancelPressed())
		{
			OnClickButton(OptionsGameplayMenu.eButtonType.cancel_button);
		}

		bool WasRightPressed = false;
		bool WasLeftPressed = false;

		// Right takes priority when both directions are pressed together.
		if (IsRightPressed())
		{
			WasRightPressed = true;
		}
		else if (IsLeftPressed())
		{
			WasLeftPressed = true;
		}

		if (OptionsSettingMode)
		{
			switch (ButtonPressed)
			{
				case OptionsGameplayMenu.eButtonType.language_button:
				{
					if (WasRightPressed || WasLeftPressed)
					{
						string Setting = GlobalManager._Instance.GetLanguage();

						if (WasRightPressed)
						{
							LanguageSettingAnimator.Play(_Hash_pressed_right, 0, 0.0f);
						}
						else if (WasLeftPressed)
						{
							LanguageSettingAnimator.Play(_Hash_pressed_left, 0, 0.0f);
						}

						GlobalManager._Instance.SetLanguage(Setting);
						ShowOptionsSettingTexts();
					}
				}
				break;

				case OptionsGameplayMenu.eButtonType.camera_shake_button:
				{
					if (WasRightPressed || WasLeftPressed)
					{
						// Both directions toggle the flag; only the animation differs.
						bool Setting = GlobalManager._Instance.GetCameraShake(true);

						if (WasRightPressed)
						{
							CameraShakeSettingAnimator.Play(_Hash_pressed_right, 0, 0.0f);

							Setting = !Setting;
						}
						else if (WasLeftPressed)
						{
							CameraShakeSettingAnimator.Play(_Hash_pressed_left, 0, 0.0f);

							Setting = !Setting;
						}

						GlobalManager._Instance.SetCameraShake(Setting);
						ShowOptionsSettingTexts();
					}
				}
				break;

				case OptionsGameplayMenu.eButtonType.controller_icons_button:
				{
					if (WasRightPressed || WasLeftPressed)
					{
						// The icon setting cycles through 0 to 6 and wraps. For example, right
						// from 6 gives 7, which becomes 0, and left from 0 gives -1, which becomes
						// 6. The bound 6 must match the cases in ShowOptionsSettingTexts.
						int Setting = GlobalManager._Instance.GetControllerIcons();

						if (WasRightPressed)
						{
							ControllerIconsSettingAnimator.Play(_Hash_pressed_right, 0, 0.0f);

							Setting++;
							if (Setting > 6)
							{
								Setting = 0;
							}
						}
						else if (WasLeftPressed)
						{
							ControllerIconsSettingAnimator.Play(_Hash_pressed_left, 0, 0.0f);

							Setting--;
							if (Setting < 0)
							{
								Setting = 6;
							}
						}

						GlobalManager._Instance.SetControllerIcons(Setting);
						ShowOptionsSettingTexts();
					}
				}
				break;
			}
		}
	}


	/// <summary>
	/// Does nothing while events are disabled. It records the type before entering setting mode, so
	/// SetOptionsSettingMode keeps the pressed button enabled.
	/// </summary>
	public void OnClickButton(OptionsGameplayMenu.eButtonType buttonType)
	{
		if (!EventsEnabled)
			return;

		ButtonPressed = buttonType;

		switch (ButtonPressed)
		{
			case OptionsGameplayMenu.eButtonType.language_button:
			{
				SetOptionsSettingMode(true);
				// Uses the string overload of Animator.Play with state names.
				LanguageSettingAnimator.Play("selected", 0, 0.0f);
			}
			break;

			case OptionsGameplayMenu.eButtonType.camera_shake_button:
			{
				SetOptionsSettingMode(true);
				CameraShakeSettingAnimator.Play("selected", 0, 0.0f);
			}
			break;

			case OptionsGameplayMenu.eButtonType.controller_icons_button:
			{
				SetOptionsSettingMode(true);
				ControllerIconsSettingAnimator.Play("selected", 0, 0.0f);
			}
			break;

			// The first cancel resets all three rows to normal and re-enables the buttons; only a
			// cancel outside setting mode starts the end animation.
			case OptionsGameplayMenu.eButtonType.cancel_button:
			{
				if (OptionsSettingMode)
				{
					SetOptionsSettingMode(false);
					LanguageSettingAnimator.Play("normal", 0, 0.0f);
					CameraShakeSettingAnimator.Play("normal", 0, 0.0f);
					ControllerIconsSettingAnimator.Play("normal", 0, 0.0f);
				}
				else
				{
					StartEndAnim();
				}
			}
			break;
		}
	}

	/// <summary>
	/// Acts only on cancel_button, routing to MenuManager when present and otherwise to
	/// IngameMenuManager.
	/// </summary>
	public override void DoMenuButton()
	{
		if (MenuManager._Instance != null)
		{
			switch (ButtonPressed)
			{
				case OptionsGameplayMenu.eButtonType.cancel_button:
				{
					MenuManager._Instance.ShowMenu(MenuManager.eMenuType.options_menu);
				}
				break;
			}
		}
		else
		{
			switch (ButtonPressed)
			{
				case OptionsGameplayMenu.eButtonType.cancel_button:
				{
					IngameMenuManager._Instance.ShowMenu(IngameMenuManager.eMenuType.options_menu);
				}
				break;
			}
		}
	}


	/// <summary>
	/// Entering setting mode disables every button whose type differs from ButtonPressed; leaving
	/// it re-enables all of them.
	/// </summary>
	private void SetOptionsSettingMode(bool settingMode)
	{
		OptionsSettingMode = settingMode;

		if (OptionsSettingMode)
		{
			for (int i = 0; i < _Buttons.Length; i++)
			{
				if (_Buttons[i].Type != ButtonPressed)
				{
					_Buttons[i].Button.interactable = false;
				}
			}
		}
		else
		{
			for (int i = 0; i < _Buttons.Length; i++)
			{
				_Buttons[i].Button.interactable = true;
			}
		}
	}

	/// <summary>
	/// Rebuilds all three texts from GlobalManager after each change and on activation.
	/// LocalizationID is reused, so each block sets it before its lookup.
	/// </summary>
	private void ShowOptionsSettingTexts()
	{
		string LocalizationID = string.Empty;

		switch (GlobalManager._Instance.GetLanguage())
		{
			case "en":
			{
				LocalizationID = "menu_options_english";
			}
			break;
		}

		LanguageSettingText.text = LocalizationManager._Instance.GetLocalizedText(LocalizationID);


		if (GlobalManager._Instance.GetCameraShake(true))
		{
			LocalizationID = "menu_options_on";
		}
		else
		{
			LocalizationID = "menu_options_off";
		}

		CameraShakeSettingText.text = LocalizationManager._Instance.GetLocalizedText(LocalizationID);


		// Each icon value from 0 to 6 has its own localization ID, with 0 meaning auto-detected.
		switch (GlobalManager._Instance.GetControllerIcons())
		{
			case 0:
			{
				LocalizationID = "menu_options_auto_detected";
			}
			break;

			case 1:
			{
				LocalizationID = "menu_options_xbox";
			}
			break;

			case 2:
			{
				LocalizationID = "menu_options_ps4";
			}
			break;

			case 3:
			{
				LocalizationID = "menu_options_switch_pro";
			}
			break;

			case 4:
			{
				LocalizationID = "menu_options_switch_joycon_dual";
			}
			break;

			case 5:
			{
				LocalizationID = "menu_options_switch_joycon_left";
			}
			break;

			case 6:
			{
				LocalizationID = "menu_options_switch_joycon_right";
			}
			break;
		}

		ControllerIconsSettingText.text = LocalizationManager._Instance.GetLocalizedText(LocalizationID);
	}
}
