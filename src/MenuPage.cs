/*
 * Base class for menu pages. Awake caches the Animator and Start puts the canvas on a camera.
 * Activate shows or hides the page and opens input through EventsEnabled. StartEndAnim closes
 * input and plays the end animation, and OnEndAnimFinished then hands control to the subclass's
 * DoMenuButton. The input helpers poll every Rewired player, so any player can drive the menu.
 */
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuPage : MonoBehaviour
{
	protected virtual void Awake()
	{
		this._Animator = base.GetComponent<Animator>();
	}

	protected virtual void Start()
	{
		this.SetOrderAndCanvasRenderModeToScreenSpaceCamera();
	}

	public virtual void Activate(bool activate)
	{
		// Clearing the horizontal flags means a direction still held when the page opens counts as
		// a fresh press on the next IsLeftPressed or IsRightPressed call.
		this.UI_Horizontal_LPressed = false;
		this.UI_Horizontal_RPressed = false;
		this.UI_Horizontal_LPressedAndHold = false;
		this.UI_Horizontal_RPressedAndHold = false;
		base.gameObject.SetActive(activate);
		if (activate && this._Animator != null)
		{
			this._Animator.Play("start", 0, 0f);
		}
		if (activate && this._FirstSelectedButton != null)
		{
			// Clearing the selection first makes the next call a real change even if this button
			// was already selected, so the button is highlighted again.
			EventSystem.current.SetSelectedGameObject(null);
			EventSystem.current.SetSelectedGameObject(this._FirstSelectedButton.gameObject);
		}
		this.EventsEnabled = activate;
	}

	protected virtual void StartEndAnim()
	{
		// Turning input off first stops a second press from replacing the recorded choice while
		// the end animation plays.
		this.EventsEnabled = false;
		if (this._Animator != null)
		{
			this._Animator.Play("end", 0, 0f);
		}
	}

	protected virtual void OnStartAnimFinished()
	{
	}

	private void OnEndAnimFinished()
	{
		this.DoMenuButton();
	}

	public virtual void DoMenuButton()
	{
	}

	protected bool IsSubmitPressed()
	{
		for (int i = 0; i < ReInput.players.playerCount; i++)
		{
			if (ReInput.players.GetPlayer(i).GetButtonDown(3))
			{
				return true;
			}
		}
		return false;
	}

	protected bool IsCancelPressed()
	{
		for (int i = 0; i < ReInput.players.playerCount; i++)
		{
			if (ReInput.players.GetPlayer(i).GetButtonDown(4))
			{
				return true;
			}
		}
		return false;
	}

	protected bool IsLeftPressed()
	{
		// This detects edges by keeping the previous call's hold state. It returns true only on
		// the first call where some player's axis 2 is below zero. If the axis is held across
		// three calls, it yields true, false, false.
		bool uI_Horizontal_LPressedAndHold = this.UI_Horizontal_LPressedAndHold;
		this.UI_Horizontal_LPressed = false;
		this.UI_Horizontal_LPressedAndHold = false;
		for (int i = 0; i < ReInput.players.playerCount; i++)
		{
			if (ReInput.players.GetPlayer(i).GetAxis(2) < 0f)
			{
				this.UI_Horizontal_LPressedAndHold = true;
				if (!uI_Horizontal_LPressedAndHold)
				{
					this.UI_Horizontal_LPressed = true;
				}
				break;
			}
		}
		return this.UI_Horizontal_LPressed;
	}

	protected bool IsRightPressed()
	{
		bool uI_Horizontal_RPressedAndHold = this.UI_Horizontal_RPressedAndHold;
		this.UI_Horizontal_RPressed = false;
		this.UI_Horizontal_RPressedAndHold = false;
		for (int i = 0; i < ReInput.players.playerCount; i++)
		{
			if (ReInput.players.GetPlayer(i).GetAxis(2) > 0f)
			{
				this.UI_Horizontal_RPressedAndHold = true;
				if (!uI_Horizontal_RPressedAndHold)
				{
					this.UI_Horizontal_RPressed = true;
				}
				break;
			}
		}
		return this.UI_Horizontal_RPressed;
	}

	protected bool IsIngameMenuButtonPressed()
	{
		for (int i = 0; i < ReInput.players.playerCount; i++)
		{
			if (ReInput.players.GetPlayer(i).GetButtonDown(51))
			{
				return true;
			}
		}
		return false;
	}

	protected void SetOrderAndCanvasRenderModeToScreenSpaceCamera()
	{
		base.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
		// Uses the menu camera when a MenuManager exists, and otherwise the camera on
		// GameManager's camera script.
		if (MenuManager._Instance != null)
		{
			base.GetComponent<Canvas>().worldCamera = MenuManager._Instance.MenuCamera;
		}
		else
		{
			base.GetComponent<Canvas>().worldCamera = GameManager._Instance._CameraScript.GetComponent<Camera>();
		}
		base.GetComponent<Canvas>().sortingLayerName = "UI";
		base.GetComponent<Canvas>().sortingOrder = 110;
	}

	protected static int _Hash_normal = Animator.StringToHash("normal");

	protected static int _Hash_selected = Animator.StringToHash("selected");

	protected static int _Hash_pressed_left = Animator.StringToHash("pressed_left");

	protected static int _Hash_pressed_right = Animator.StringToHash("pressed_right");

	private Animator _Animator;

	public ButtonExt _FirstSelectedButton;

	protected bool EventsEnabled;

	private bool UI_Horizontal_LPressed;

	private bool UI_Horizontal_RPressed;

	private bool UI_Horizontal_LPressedAndHold;

	private bool UI_Horizontal_RPressedAndHold;
}
