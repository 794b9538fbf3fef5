/*
 * Asks whether to quit. Button clicks and cancel presses both go through OnClickButton, which
 * records the choice, starts the end animation and fades out for yes only. When the end animation
 * finishes, DoMenuButton either starts the exit coroutine or returns to the main menu.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class ExitMenu : MenuPage
{
	protected override void Start()
	{
		base.Start();
		for (int i = 0; i < this._Buttons.Length; i++)
		{
			// This copy is made on each pass, so each listener reports its own button type.
			ExitMenu.eButtonType localType = this._Buttons[i].Type;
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
			this.OnClickButton(ExitMenu.eButtonType.cancel_button);
		}
	}

	public void OnClickButton(ExitMenu.eButtonType buttonType)
	{
		if (!base.EventsEnabled)
		{
			return;
		}
		base.StartEndAnim();
		this.ButtonPressed = buttonType;
		if (buttonType == ExitMenu.eButtonType.yes_button)
		{
			MenuManager._Instance.FadeOut();
		}
	}

	public override void DoMenuButton()
	{
		switch (this.ButtonPressed)
		{
		case ExitMenu.eButtonType.yes_button:
			base.StartCoroutine(MenuManager._Instance.DoExitGame(0.16666667f));
			return;
		case ExitMenu.eButtonType.no_button:
			MenuManager._Instance.ShowMenu(MenuManager.eMenuType.main_menu);
			return;
		case ExitMenu.eButtonType.cancel_button:
			MenuManager._Instance.ShowMenu(MenuManager.eMenuType.main_menu);
			return;
		// This case is reached for invalid, the value ButtonPressed holds before any click, and
		// then nothing happens.
		default:
			return;
		}
	}

	public ExitMenu.ButtonTypeProperty[] _Buttons;

	private ExitMenu.eButtonType ButtonPressed;

	public enum eButtonType
	{
		invalid,
		yes_button = 100,
		no_button = 200,
		cancel_button = 9999
	}

	[Serializable]
	public class ButtonTypeProperty
	{
		public ExitMenu.eButtonType Type;

		public ButtonExt Button;
	}
}
