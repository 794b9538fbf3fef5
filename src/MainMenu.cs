/*
 * Runs the title menu. Start finds the child named version_text, writes the build string into it,
 * and binds each configured button to OnClickButton. OnClickButton records the choice, starts the
 * end animation and fades out for play only. Once the animation ends, DoMenuButton starts the
 * single-player coroutine or maps the choice to a MenuManager page.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MainMenu : MenuPage
{
	protected override void Start()
	{
		base.Start();
		// The true argument includes inactive children, so the version label is found even while
		// it is disabled. The loop stops at the first match.
		foreach (Transform transform in base.transform.GetComponentsInChildren<Transform>(true))
		{
			if (transform.gameObject.name == "version_text")
			{
				this.Version = transform.gameObject.GetComponent<Text>();
				this.Version.text = "Early-Access build (06-May-2019) - v.0.6.0506";
				break;
			}
		}
		for (int j = 0; j < this._Buttons.Length; j++)
		{
			// This is copied on each pass so each listener keeps its own button type.
			MainMenu.eButtonType localType = this._Buttons[j].Type;
			this._Buttons[j].Button.onClick.AddListener(delegate()
			{
				this.OnClickButton(localType);
			});
		}
	}

	private void Update()
	{
		if (!base.EventsEnabled)
		{
			return;
		}
		if (base.IsCancelPressed())
		{
			this.OnClickButton(MainMenu.eButtonType.cancel_button);
		}
	}

	public void OnClickButton(MainMenu.eButtonType buttonType)
	{
		if (!base.EventsEnabled)
		{
			return;
		}
		base.StartEndAnim();
		this.ButtonPressed = buttonType;
		if (buttonType == MainMenu.eButtonType.play_button)
		{
			MenuManager._Instance.FadeOut();
		}
	}

	public override void DoMenuButton()
	{
		MenuManager.eMenuType eMenuType = MenuManager.eMenuType.invalid;
		switch (this.ButtonPressed)
		{
		case MainMenu.eButtonType.play_button:
			base.StartCoroutine(MenuManager._Instance.DoSinglePlayerGame(0.16666667f));
			return;
		case MainMenu.eButtonType.multiplayer_button:
			eMenuType = MenuManager.eMenuType.multiplayer_menu;
			break;
		case MainMenu.eButtonType.options_button:
			eMenuType = MenuManager.eMenuType.options_menu;
			break;
		case MainMenu.eButtonType.credits_button:
			eMenuType = MenuManager.eMenuType.credits_menu;
			break;
		case MainMenu.eButtonType.early_access_button:
			eMenuType = MenuManager.eMenuType.early_access_menu;
			break;
		// Cancel shares the exit branch, so backing out of the title menu opens the quit prompt.
		case MainMenu.eButtonType.exit_button:
		case MainMenu.eButtonType.cancel_button:
			eMenuType = MenuManager.eMenuType.exit_menu;
			break;
		}
		MenuManager._Instance.ShowMenu(eMenuType);
	}

	public MainMenu.ButtonTypeProperty[] _Buttons;

	private MainMenu.eButtonType ButtonPressed;

	/// <summary>
	/// This field is set in Start only when a version_text child exists.
	/// </summary>
	private Text Version;

	public enum eButtonType
	{
		invalid,
		play_button = 100,
		multiplayer_button = 200,
		options_button = 300,
		credits_button = 400,
		early_access_button = 500,
		exit_button = 600,
		cancel_button = 9999
	}

	[Serializable]
	public class ButtonTypeProperty
	{
		public MainMenu.eButtonType Type;

		public ButtonExt Button;
	}
}
