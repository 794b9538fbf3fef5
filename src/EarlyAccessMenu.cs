/*
 * Runs the early-access page. Start wires each configured button to OnClickButton, and a cancel
 * press in Update counts as the cancel button. OnClickButton records the choice and starts the end
 * animation, which turns off further input. DoMenuButton later acts on the recorded choice, and
 * every listed choice returns to the main menu.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class EarlyAccessMenu : MenuPage
{
	protected override void Start()
	{
		base.Start();
		for (int i = 0; i < this._Buttons.Length; i++)
		{
			// Copying the type into a fresh local on each pass gives each listener its own value;
			// capturing the shared loop variable would not.
			EarlyAccessMenu.eButtonType localType = this._Buttons[i].Type;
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
		if (base.IsCancelPressed())
		{
			this.OnClickButton(EarlyAccessMenu.eButtonType.cancel_button);
		}
	}

	public void OnClickButton(EarlyAccessMenu.eButtonType buttonType)
	{
		if (!base.EventsEnabled)
		{
			return;
		}
		base.StartEndAnim();
		this.ButtonPressed = buttonType;
	}

	public override void DoMenuButton()
	{
		switch (this.ButtonPressed)
		{
		case EarlyAccessMenu.eButtonType.early_access_forum_button:
			MenuManager._Instance.ShowMenu(MenuManager.eMenuType.main_menu);
			return;
		case EarlyAccessMenu.eButtonType.patch_notes_button:
			MenuManager._Instance.ShowMenu(MenuManager.eMenuType.main_menu);
			return;
		case EarlyAccessMenu.eButtonType.cancel_button:
			MenuManager._Instance.ShowMenu(MenuManager.eMenuType.main_menu);
			return;
		default:
			return;
		}
	}

	public EarlyAccessMenu.ButtonTypeProperty[] _Buttons;

	private EarlyAccessMenu.eButtonType ButtonPressed;

	public enum eButtonType
	{
		invalid,
		early_access_forum_button = 100,
		patch_notes_button = 200,
		cancel_button = 9999
	}

	[Serializable]
	public class ButtonTypeProperty
	{
		public EarlyAccessMenu.eButtonType Type;

		public ButtonExt Button;
	}
}
