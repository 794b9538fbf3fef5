/*
 * Implements the audio options page: a mute toggle and five volume levels, each shown as a row
 * with its own Animator and Text, both found by child name in Awake. Clicking a row's button in
 * OnClickButton enters setting mode, which disables the other buttons. Update then reads left and
 * right input for the selected row, writes the new value to GlobalManager and redraws every text
 * from it. One cancel leaves setting mode; a second plays the end animation, after which
 * DoMenuButton returns to the options menu of whichever menu manager exists. Without a
 * MenuManager, SoundManager snapshots are switched on entry and exit.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsAudioMenu : MenuPage
{
	/// <summary>
	/// Identifies each selectable row. OnClickButton receives one of these values, and
	/// cancel_button is also raised by the cancel input in Update.
	/// </summary>
	public enum eButtonType
	{
		invalid = 0,
		mute_button = 100,
		main_volume_button = 200,
		music_volume_button = 300,
		sfx_volume_button = 400,
		player_voice_volume_button = 500,
		enemy_voice_volume_button = 600,
		cancel_button = 9999,
	}

	/// <summary>
	/// Serializable so _Buttons can be filled in the inspector, pairing each button with the type
	/// it reports when clicked.
	/// </summary>
	[System.Serializable]
	public class ButtonTypeProperty
	{
		public OptionsAudioMenu.eButtonType Type;
		public ButtonExt Button;
	}

	public OptionsAudioMenu.ButtonTypeProperty[] _Buttons;


	/// <summary>
	/// Last type passed to OnClickButton. Update uses it to pick the row that left and right
	/// adjust, SetOptionsSettingMode keeps that button enabled, and DoMenuButton reads it to decide
	/// where to go.
	/// </summary>
	private OptionsAudioMenu.eButtonType ButtonPressed;


	/// <summary>
	/// True while a row is selected for editing; left and right change values only while it is set.
	/// </summary>
	private bool OptionsSettingMode;
	/// <summary>
	/// Filled by Awake from named children. The hierarchy must contain each name, because Update,
	/// OnClickButton and ShowOptionsSettingTexts use these fields without null checks.
	/// </summary>
	private Animator MuteSettingAnimator;
	private Text MuteSettingText;
	private Animator MainVolumeSettingAnimator;
	private Text MainVolumeSettingText;
	private Animator MusicVolumeSettingAnimator;
	private Text MusicVolumeSettingText;
	private Animator SfxVolumeSettingAnimator;
	private Text SfxVolumeSettingText;
	private Animator PlayerVoiceVolumeSettingAnimator;
	private Text PlayerVoiceVolumeSettingText;
	private Animator EnemyVoiceVolumeSettingAnimator;
	private Text EnemyVoiceVolumeSettingText;


	/// <summary>
	/// Walks every descendant, inactive ones and this object included, and matches exact GameObject
	/// names. If two children share a name, the one visited last is kept.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		Transform[] CachedSelfTransforms = base.transform.GetComponentsInChildren<Transform>(true);
		foreach (Transform CachedTransform in CachedSelfTransforms)
		{
			if (CachedTransform.gameObject.name == "mute_setting")
			{
				MuteSettingAnimator = CachedTransform.gameObject.GetComponent<Animator>();
			}
			if (CachedTransform.gameObject.name == "mute_setting_text")
			{
				MuteSettingText = CachedTransform.gameObject.GetComponent<Text>();
			}

			if (CachedTransform.gameObject.name == "main_volume_setting")
			{
				MainVolumeSettingAnimator = CachedTransform.gameObject.GetComponent<Animator>();
			}
			if (CachedTransform.gameObject.name == "main_volume_setting_text")
			{
				MainVolumeSettingText = CachedTransform.gameObject.GetComponent<Text>();
			}

			if (CachedTransform.gameObject.name == "music_volume_setting")
			{
				MusicVolumeSettingAnimator = CachedTransform.gameObject.GetComponent<Animator>();
			}
			if (CachedTransform.gameObject.name == "music_volume_setting_text")
			{
				MusicVolumeSettingText = CachedTransform.gameObject.GetComponent<Text>();
			}

			if (CachedTransform.gameObject.name == "sfx_volume_setting")
			{
				SfxVolumeSettingAnimator = CachedTransform.gameObject.GetComponent<Animator>();
			}
			if (CachedTransform.gameObject.name == "sfx_volume_setting_text")
			{
				SfxVolumeSettingText = CachedTransform.gameObject.GetComponent<Text>();
			}

			if (CachedTransform.gameObject.name == "player_voice_volume_setting")
			{
				PlayerVoiceVolumeSettingAnimator = CachedTransform.gameObject.GetComponent<Animator>();
			}
			if (CachedTransform.gameObject.name == "player_voice_volume_setting_text")
			{
				PlayerVoiceVolumeSettingText = CachedTransform.gameObject.GetComponent<Text>();
			}

			if (CachedTransform.gameObject.name == "enemy_voice_volume_setting")
			{
				EnemyVoiceVolumeSettingAnimator = CachedTransform.gameObject.GetComponent<Animator>();
			}
			if (CachedTransform.gameObject.name == "enemy_voice_volume_setting_text")
			{
				EnemyVoiceVolumeSettingText = CachedTransform.gameObject.GetComponent<Text>();
			}
		}
	}

	protected override void Start()
	{
		base.Start();

		// Each listener gets its own copy of the type in LocalType. A lambda reading _Buttons[i]
		// directly would see the loop's final i when clicked.
		for (int i = 0; i < _Buttons.Length; i++)
		{
			OptionsAudioMenu.eButtonType LocalType = _Buttons[i].Type;
			_Buttons[i].Button.onClick.AddListener(() => OnClickButton(LocalType));
		}
	}


	public override void Activate(bool activate)
	{
		base.Activate(activate);

		// Texts are refreshed on every activation, so values changed elsewhere show up when the
		// page opens.
		if (activate)
		{
			ShowOptionsSettingTexts();

			// Ingame pause menu
			if (MenuManager._Instance == null)
			{
				SoundManager._Instance.DoUnpausedSnapshot(false);
			}
		}
	}


	/// <summary>
	/// Input is polled every frame while events are enabled.
	/// </summary>
	void Update()
	{
		if (!EventsEnabled)
			return;

		// Cancel is handled before left and right. In setting mode it leaves that mode and sets
		// ButtonPressed to cancel_button, so the switch below matches no row in the same frame.
		if (IsCancelPressed())
		{
			OnClickButton(OptionsAudioMenu.eButtonType.cancel_button);
		}

		bool WasRightPressed = false;
		bool WasLeftPressed = false;

		// If both directions are pressed in one frame, only right counts.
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
			// Types without a case here, such as cancel_button and invalid, make left and right do
			// nothing.
			switch (ButtonPressed)
			{
				case OptionsAudioMenu.eButtonType.mute_button:
				{
					// Both directions flip the mute flag; the direction only chooses which
					// animation plays.
					if (WasRightPressed || WasLeftPressed)
					{
						bool Setting = GlobalManager._Instance.GetIsMuted();

						if (WasRightPressed)
						{
							MuteSettingAnimator.Play(_Hash_pressed_right, 0, 0.0f);

							Setting = !Setting;
						}
						else if (WasLeftPressed)
						{
							MuteSettingAnimator.Play(_Hash_pressed_left, 0, 0.0f);

							Setting = !Setting;
						}

						GlobalManager._Instance.SetMuted(Setting);
						ShowOptionsSettingTexts();
					}
				}
				break;

				case OptionsAudioMenu.eButtonType.main_volume_button:
				{
					if (WasRightPressed || WasLeftPressed)
					{
						// Volumes are stored as 0 to 1 and edited in whole-percent steps of 5. For
						// example, a stored 0.35 becomes 35, right makes it 40, and 0.40 is
						// written back.
						float Setting = GlobalManager._Instance.GetMainVolume() * 100.0f;

						if (WasRightPressed)
						{
							MainVolumeSettingAnimator.Play(_Hash_pressed_right, 0, 0.0f);

							Setting += 5.0f;
						}
						else if (WasLeftPressed)
						{
							MainVolumeSettingAnimator.Play(_Hash_pressed_left, 0, 0.0f);

							Setting -= 5.0f;
						}

						// Keeps the value inside 0 to 100. For example, 97 plus 5 gives 102, which
						// is clamped to 100 and stored as 1.0; 3 minus 5 gives -2, which is stored
						// as 0.
						Setting = Mathf.Clamp(Setting, 0.0f, 100.0f);

						GlobalManager._Instance.SetMainVolume(0.01f * Setting);
						ShowOptionsSettingTexts();
					}
				}
				break;

				case OptionsAudioMenu.eButtonType.music_volume_button:
				{
					if (WasRightPressed || WasLeftPressed)
					{
						float Setting = GlobalManager._Instance.GetMusicVolume() * 100.0f;

						if (WasRightPressed)
						{
							MusicVolumeSettingAnimator.Play(_Hash_pressed_right, 0, 0.0f);

							Setting += 5.0f;
						}
						else if (WasLeftPressed)
						{
							MusicVolumeSettingAnimator.Play(_Hash_pressed_left, 0, 0.0f);

							Setting -= 5.0f;
						}

						Setting = Mathf.Clamp(Setting, 0.0f, 100.0f);

						GlobalManager._Instance.SetMusicVolume(0.01f * Setting);
						ShowOptionsSettingTexts();
					}
				}
				break;

				case OptionsAudioMenu.eButtonType.sfx_volume_button:
				{
					if (WasRightPressed || WasLeftPressed)
					{
						float Setting = GlobalManager._Instance.GetSfxVolume() * 100.0f;

						if (WasRightPressed)
						{
							SfxVolumeSettingAnimator.Play(_Hash_pressed_right, 0, 0.0f);

							Setting += 5.0f;
						}
						else if (WasLeftPressed)
						{
							SfxVolumeSettingAnimator.Play(_Hash_pressed_left, 0, 0.0f);

							Setting -= 5.0f;
						}

						Setting = Mathf.Clamp(Setting, 0.0f, 100.0f);

						GlobalManager._Instance.SetSfxVolume(0.01f * Setting);
						ShowOptionsSettingTexts();
						// Plays a clip in the other sfx category right after storing the volume,
						// so the change is heard at the new level.
						SoundManager._Instance.PlaySfx(GetAudioOwner(), SoundManager.eSfxCategory.other, "break_pot_2");
					}
				}
				break;

				case OptionsAudioMenu.eButtonType.player_voice_volume_button:
				{
					if (WasRightPressed || WasLeftPressed)
					{
						float Setting = GlobalManager._Instance.GetPlayerVoiceVolume() * 100.0f;

						if (WasRightPressed)
						{
							PlayerVoiceVolumeSettingAnimator.Play(_Hash_pressed_right, 0, 0.0f);

							Setting += 5.0f;
						}
						else if (WasLeftPressed)
						{
							PlayerVoiceVolumeSettingAnimator.Play(_Hash_pressed_left, 0, 0.0f);

							Setting -= 5.0f;
						}

						Setting = Mathf.Clamp(Setting, 0.0f, 100.0f);

						GlobalManager._Instance.SetPlayerVoiceVolume(0.01f * Setting);
						ShowOptionsSettingTexts();
						// Plays a clip in the player_voice category at the newly stored player
						// voice volume.
						SoundManager._Instance.PlaySfx(GetAudioOwner(), SoundManager.eSfxCategory.player_voice, "wheelchaired_attack_1");
					}
				}
				break;

				case OptionsAudioMenu.eButtonType.enemy_voice_volume_button:
				{
					if (WasRightPressed || WasLeftPressed)
					{
						float Setting = GlobalManager._Instance.GetEnemyVoiceVolume() * 100.0f;

						if (WasRightPressed)
						{
							EnemyVoiceVolumeSettingAnimator.Play(_Hash_pressed_right, 0, 0.0f);

							Setting += 5.0f;
						}
						else if (WasLeftPressed)
						{
							EnemyVoiceVolumeSettingAnimator.Play(_Hash_pressed_left, 0, 0.0f);

							Setting -= 5.0f;
						}

						Setting = Mathf.Clamp(Setting, 0.0f, 100.0f);

						GlobalManager._Instance.SetEnemyVoiceVolume(0.01f * Setting);
						ShowOptionsSettingTexts();
						// Plays a clip in the enemy_voice category at the newly stored enemy voice
						// volume.
						SoundManager._Instance.PlaySfx(GetAudioOwner(), SoundManager.eSfxCategory.enemy_voice, "army_commando_h_attack");
					}
				}
				break;
			}
		}
	}


	/// <summary>
	/// Called by the button listeners and by Update for cancel. It does nothing while events are
	/// disabled.
	/// </summary>
	public void OnClickButton(OptionsAudioMenu.eButtonType buttonType)
	{
		if (!EventsEnabled)
			return;

		// This must be set before SetOptionsSettingMode, which compares each button's type with it
		// to decide which buttons to disable.
		ButtonPressed = buttonType;

		switch (ButtonPressed)
		{
			case OptionsAudioMenu.eButtonType.mute_button:
			{
				SetOptionsSettingMode(true);
				MuteSettingAnimator.Play(_Hash_selected, 0, 0.0f);
			}
			break;

			case OptionsAudioMenu.eButtonType.main_volume_button:
			{
				SetOptionsSettingMode(true);
				MainVolumeSettingAnimator.Play(_Hash_selected, 0, 0.0f);
			}
			break;

			case OptionsAudioMenu.eButtonType.music_volume_button:
			{
				SetOptionsSettingMode(true);
				MusicVolumeSettingAnimator.Play(_Hash_selected, 0, 0.0f);
			}
			break;

			case OptionsAudioMenu.eButtonType.sfx_volume_button:
			{
				SetOptionsSettingMode(true);
				SfxVolumeSettingAnimator.Play(_Hash_selected, 0, 0.0f);
			}
			break;

			case OptionsAudioMenu.eButtonType.player_voice_volume_button:
			{
				SetOptionsSettingMode(true);
				PlayerVoiceVolumeSettingAnimator.Play(_Hash_selected, 0, 0.0f);
			}
			break;

			case OptionsAudioMenu.eButtonType.enemy_voice_volume_button:
			{
				SetOptionsSettingMode(true);
				EnemyVoiceVolumeSettingAnimator.Play(_Hash_selected, 0, 0.0f);
			}
			break;

			// Cancel works in two stages: it first leaves setting mode, and only a cancel outside
			// setting mode closes the page.
			case OptionsAudioMenu.eButtonType.cancel_button:
			{
				if (OptionsSettingMode)
				{
					SetOptionsSettingMode(false);

					// All six rows go back to the normal state, since only ButtonPressed records
					// which one was selected.
					MuteSettingAnimator.Play(_Hash_normal, 0, 0.0f);
					MainVolumeSettingAnimator.Play(_Hash_normal, 0, 0.0f);
					MusicVolumeSettingAnimator.Play(_Hash_normal, 0, 0.0f);
					SfxVolumeSettingAnimator.Play(_Hash_normal, 0, 0.0f);
					PlayerVoiceVolumeSettingAnimator.Play(_Hash_normal, 0, 0.0f);
					EnemyVoiceVolumeSettingAnimator.Play(_Hash_normal, 0, 0.0f);
				}
				else
				{
					// ButtonPressed stays cancel_button, which is the only case DoMenuButton acts
					// on.
					StartEndAnim();

					// Ingame pause menu
					if (MenuManager._Instance == null)
					{
						SoundManager._Instance.DoPausedSnapshot(false);
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// Any type other than cancel_button does nothing here. The existence of MenuManager decides
	/// which manager shows the options menu.
	/// </summary>
	public override void DoMenuButton()
	{
		if (MenuManager._Instance != null)
		{
			switch (ButtonPressed)
			{
				case OptionsAudioMenu.eButtonType.cancel_button:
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
				case OptionsAudioMenu.eButtonType.cancel_button:
				{
					IngameMenuManager._Instance.ShowMenu(IngameMenuManager.eMenuType.options_menu);
				}
				break;
			}
		}
	}


	/// <summary>
	/// Entering setting mode disables every button except the one matching ButtonPressed and leaves
	/// that one untouched. Leaving re-enables every button.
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
	/// Every value is read back from GlobalManager rather than from local state, so the texts show
	/// what was actually stored. Volumes are shown as whole percentages: 0.35 becomes "35%", and
	/// ToString("0") rounds, so 0.349 also shows "35%".
	/// </summary>
	private void ShowOptionsSettingTexts()
	{
		string LocalizationID = string.Empty;

		if (GlobalManager._Instance.GetIsMuted())
		{
			LocalizationID = "menu_options_yes";
		}
		else
		{
			LocalizationID = "menu_options_no";
		}

		// The mute flag is shown as a localized yes or no.
		MuteSettingText.text = LocalizationManager._Instance.GetLocalizedText(LocalizationID);

		MainVolumeSettingText.text = ((GlobalManager._Instance.GetMainVolume() * 100.0f).ToString("0") + "%");
		MusicVolumeSettingText.text = ((GlobalManager._Instance.GetMusicVolume() * 100.0f).ToString("0") + "%");
		SfxVolumeSettingText.text = ((GlobalManager._Instance.GetSfxVolume() * 100.0f).ToString("0") + "%");
		PlayerVoiceVolumeSettingText.text = ((GlobalManager._Instance.GetPlayerVoiceVolume() * 100.0f).ToString("0") + "%");
		EnemyVoiceVolumeSettingText.text = ((GlobalManager._Instance.GetEnemyVoiceVolume() * 100.0f).ToString("0") + "%");
	}

	/// <summary>
	/// Uses the MenuManager's GameObject when one exists. Otherwise it falls back to the active map
	/// data's GameObject from GameManager, which must then be available.
	/// </summary>
	GameObject GetAudioOwner()
	{
		GameObject AudioOwner = null;

		if (MenuManager._Instance != null)
		{
			AudioOwner = MenuManager._Instance.gameObject;
		}

		if (AudioOwner == null)
		{
			AudioOwner = GameManager._Instance.GetActiveMapData().gameObject;
		}

		return AudioOwner;
	}
}
