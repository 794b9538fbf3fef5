/*
 * Hosts the Rewired ControlMapper as a menu page. Start finds the mapper in this page's scene, and
 * OnStartAnimFinished activates it, subscribes its events and opens it. While a mapper popup is
 * open, cancel input is ignored; after the popup closes, events come back one frame later. Cancel,
 * whether from input or from the mapper's screen closing, closes and hides the mapper,
 * unsubscribes the handlers and flags controller glyphs for refresh. DoMenuButton then returns to
 * the options menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsControlsMenu : MenuPage
{
	/// <summary>
	/// Set when a popup closes. Update consumes it to re-enable events on the following frame.
	/// </summary>
	private bool EventsEnabledInNextFrame = false;


	public enum eButtonType
	{
		invalid = 0,
		cancel_button = 9999,
	}

	[System.Serializable]
	public class ButtonTypeProperty
	{
		public OptionsControlsMenu.eButtonType Type;
		public ButtonExt Button;
	}

	public OptionsControlsMenu.ButtonTypeProperty[] _Buttons;


	private OptionsControlsMenu.eButtonType ButtonPressed;


	private Rewired.UI.ControlMapper.ControlMapper ControlMapper;


	protected override void Start()
	{
		base.Start();

		for (int i = 0; i < _Buttons.Length; i++)
		{
			OptionsControlsMenu.eButtonType LocalType = _Buttons[i].Type;
			_Buttons[i].Button.onClick.AddListener(() => OnClickButton(LocalType));
		}

		// Searches each root object of this page's scene, inactive children included, and keeps
		// the first ControlMapper found. ControlMapper stays null if none exists.
		GameObject[] SceneRootGameObjects = gameObject.scene.GetRootGameObjects();
		for (int i = 0; i < SceneRootGameObjects.Length; i++)
		{
			ControlMapper = SceneRootGameObjects[i].GetComponentInChildren<Rewired.UI.ControlMapper.ControlMapper>(true);

			if (ControlMapper != null)
			{
				break;
			}
		}
	}


	public override void Activate(bool activate)
	{
		base.Activate(activate);
	}


	void Update()
	{
		// This is needed because we need to skip one frame
		// when we click on something in the ControlMapper.
		if (EventsEnabledInNextFrame)
		{
			EventsEnabledInNextFrame = false;
			EventsEnabled = true;
			return;
		}

		if (!EventsEnabled)
			return;

		// Reaches OnClickButton only after EventsEnabled has been restored, so cancel is ignored
		// while a popup is open.
		if (IsCancelPressed())
		{
			OnClickButton(OptionsControlsMenu.eButtonType.cancel_button);
		}
	}


	public void OnClickButton(OptionsControlsMenu.eButtonType buttonType)
	{
		if (!EventsEnabled)
			return;

		// The end animation starts for every type, before the switch.
		StartEndAnim();

		ButtonPressed = buttonType;

		switch (ButtonPressed)
		{
			case OptionsControlsMenu.eButtonType.cancel_button:
			{
				// The handlers are removed here because OnStartAnimFinished adds them each time
				// the page opens. Without this, they would pile up across visits.
				ControlMapper.Close(true);
				ControlMapper.onScreenOpened -= ControlMapper_onScreenOpened;
				ControlMapper.onScreenClosed -= ControlMapper_onScreenClosed;
				ControlMapper.onPopupWindowOpened -= ControlMapper_onPopupWindowOpened;
				ControlMapper.onPopupWindowClosed -= ControlMapper_onPopupWindowClosed;
				ControlMapper.onInputPollingStarted -= ControlMapper_onInputPollingStarted;
				ControlMapper.onInputPollingEnded -= ControlMapper_onInputPollingEnded;
				ControlMapper.gameObject.SetActive(false);

				// Tells GlobalManager to refresh controller glyphs, since bindings may have
				// changed.
				GlobalManager._Instance.RefreshControllerGlyphs = true;
			}
			break;
		}
	}

	public override void DoMenuButton()
	{
		if (MenuManager._Instance != null)
		{
			switch (ButtonPressed)
			{
				case OptionsControlsMenu.eButtonType.cancel_button:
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
				case OptionsControlsMenu.eButtonType.cancel_button:
				{
					IngameMenuManager._Instance.ShowMenu(IngameMenuManager.eMenuType.options_menu);
				}
				break;
			}
		}
	}


	protected override void OnStartAnimFinished()
	{
		// The mapper is shown only after the start animation, and it is subscribed before Open is
		// called.
		ControlMapper.gameObject.SetActive(true);
		ControlMapper.onScreenOpened += ControlMapper_onScreenOpened;
		ControlMapper.onScreenClosed += ControlMapper_onScreenClosed;
		ControlMapper.onPopupWindowOpened += ControlMapper_onPopupWindowOpened;
		ControlMapper.onPopupWindowClosed += ControlMapper_onPopupWindowClosed;
		ControlMapper.onInputPollingStarted += ControlMapper_onInputPollingStarted;
		ControlMapper.onInputPollingEnded += ControlMapper_onInputPollingEnded;
		ControlMapper.Open();
	}

	public void ControlMapper_onScreenOpened()
	{
	}

	public void ControlMapper_onScreenClosed()
	{
		// Closing the mapper's own screen follows the same path as the cancel input.
		OnClickButton(OptionsControlsMenu.eButtonType.cancel_button);
	}

	public void ControlMapper_onPopupWindowOpened()
	{
		// Clearing the pending flag as well stops a close followed by another open from
		// re-enabling events early.
		EventsEnabled = false;
		EventsEnabledInNextFrame = false;
	}

	public void ControlMapper_onPopupWindowClosed()
	{
		// Skip one frame before we enable events
		EventsEnabledInNextFrame = true;
	}

	public void ControlMapper_onInputPollingStarted()
	{
	}

	public void ControlMapper_onInputPollingEnded()
	{
	}
}
