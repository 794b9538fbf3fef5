/*
 * Runs the pause menu. Start binds each configured button to OnClickButton, and Update treats
 * either cancel or the in-game menu button as cancel. OnClickButton records the choice and starts
 * the end animation, fading out for resume or cancel. DoMenuButton then either closes the page and
 * unpauses, or opens the options or exit page through IngameMenuManager.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class IngameMainMenu : MenuPage
{
	protected override void Start()
	{
		base.Start();
		for (int i = 0; i < this._Buttons.Length; i++)
		{
			IngameMainMenu.eButtonType localType = this._Buttons[i].Type;
			this._Buttons[i].Button.onClick.AddListener(delegate()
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
		// Pressing the in-game menu button while this page takes input closes the page the same
		// way cancel does.
		if (base.IsCancelPressed() || base.IsIngameMenuButtonPressed())
		{
			this.OnClickButton(IngameMainMenu.eButtonType.cancel_button);
		}
	}

	public void OnClickButton(IngameMainMenu.eButtonType buttonType)
	{
		if (!base.EventsEnabled)
		{
			return;
		}
		base.StartEndAnim();
		this.ButtonPressed = buttonType;
		IngameMainMenu.eButtonType eButtonType = buttonType;
		if (eButtonType == IngameMainMenu.eButtonType.resume_button || eButtonType == IngameMainMenu.eButtonType.cancel_button)
		{
			IngameMenuManager._Instance.FadeOut();
		}
	}

	public override void DoMenuButton()
	{
		IngameMenuManager.eMenuType eMenuType = IngameMenuManager.eMenuType.invalid;
		switch (this.ButtonPressed)
		{
		case IngameMainMenu.eButtonType.resume_button:
		case IngameMainMenu.eButtonType.cancel_button:
			base.Activate(false);
			IngameMenuManager._Instance.SetPause(false);
			return;
		case IngameMainMenu.eButtonType.options_button:
			eMenuType = IngameMenuManager.eMenuType.options_menu;
			break;
		case IngameMainMenu.eButtonType.exit_button:
			eMenuType = IngameMenuManager.eMenuType.exit_menu;
			break;
		}
		// The value stays invalid when ButtonPressed matches no case, and then no page is shown.
		if (eMenuType != IngameMenuManager.eMenuType.invalid)
		{
			IngameMenuManager._Instance.ShowMenu(eMenuType);
		}
	}

	public IngameMainMenu.ButtonTypeProperty[] _Buttons;

	private IngameMainMenu.eButtonType ButtonPressed;

	public enum eButtonType
	{
		invalid,
		resume_button = 100,
		options_button = 300,
		exit_button = 600,
		cancel_button = 9999
	}

	[Serializable]
	public class ButtonTypeProperty
	{
		public IngameMainMenu.eButtonType Type;

		public ButtonExt Button;
	}
}
