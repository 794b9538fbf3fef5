using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pause menu page switcher. Show pauses the game and opens the main page; the pages lift the
/// pause themselves through SetPause(false) after their end animation.
/// </summary>
public class IngameMenuManager : MonoBehaviour
{
	public static IngameMenuManager _Instance = null;

	public IngameMenuManager.MenuTypeProperty[] _Menus;

	/// <summary>
	/// Dimming image behind the pages; shown by Show and faded away by FadeOut.
	/// </summary>
	public Image FadeImage;

	private const float FadeTime = 0.16666667f;

	private float FadeImageAlpha;

	private bool Paused;

	private float TimeScaleBeforePause = 1f;

	private void Awake()
	{
		_Instance = this;
		if (this.FadeImage != null)
		{
			this.FadeImageAlpha = this.FadeImage.color.a;
		}
	}

	private void Start()
	{
		for (int i = 0; i < this._Menus.Length; i++)
		{
			this._Menus[i].Page.Activate(false);
		}
		if (this.FadeImage != null)
		{
			this.FadeImage.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Ignored while the menu is already open, so the in-game menu button that closes the main
	/// page does not reopen it in the same frame.
	/// </summary>
	public void Show()
	{
		if (this.Paused)
		{
			return;
		}
		this.SetPause(true);
		if (this.FadeImage != null)
		{
			base.StopAllCoroutines();
			this.SetFadeAlpha(this.FadeImageAlpha);
			this.FadeImage.gameObject.SetActive(true);
		}
		this.ShowMenu(IngameMenuManager.eMenuType.main_menu);
	}

	/// <summary>
	/// Hides every other page, then shows the page of this type. A type without a page changes
	/// nothing.
	/// </summary>
	public void ShowMenu(IngameMenuManager.eMenuType menuType)
	{
		MenuPage page = this.GetMenuPage(menuType);
		if (page == null)
		{
			return;
		}
		for (int i = 0; i < this._Menus.Length; i++)
		{
			if (this._Menus[i].Page != page && this._Menus[i].Page.gameObject.activeSelf)
			{
				this._Menus[i].Page.Activate(false);
			}
		}
		page.Activate(true);
	}

	private MenuPage GetMenuPage(IngameMenuManager.eMenuType menuType)
	{
		for (int i = 0; i < this._Menus.Length; i++)
		{
			if (this._Menus[i].Type == menuType)
			{
				return this._Menus[i].Page;
			}
		}
		return null;
	}

	/// <summary>
	/// Starts closing the menu: the dimming fades while the page plays its end animation.
	/// </summary>
	public void FadeOut()
	{
		if (this.FadeImage != null && this.FadeImage.gameObject.activeSelf)
		{
			base.StopAllCoroutines();
			base.StartCoroutine(this.FadeOutCoroutine());
		}
	}

	/// <summary>
	/// Real time is used because scaled time stands still while paused.
	/// </summary>
	private IEnumerator FadeOutCoroutine()
	{
		float startAlpha = this.FadeImage.color.a;
		float startTime = Time.realtimeSinceStartup;
		float t = 0f;
		while (t < 1f)
		{
			t = Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / FadeTime);
			this.SetFadeAlpha(Mathf.Lerp(startAlpha, 0f, t));
			yield return null;
		}
		this.FadeImage.gameObject.SetActive(false);
	}

	private void SetFadeAlpha(float alpha)
	{
		Color color = this.FadeImage.color;
		color.a = alpha;
		this.FadeImage.color = color;
	}

	/// <summary>
	/// Pausing stops scaled time and switches to the paused audio snapshot. Unpausing gives back
	/// the time scale from before the pause, so a slow motion in progress goes on.
	/// </summary>
	public void SetPause(bool pause)
	{
		if (this.Paused == pause)
		{
			return;
		}
		this.Paused = pause;
		if (pause)
		{
			this.TimeScaleBeforePause = Time.timeScale;
			Time.timeScale = 0f;
		}
		else
		{
			Time.timeScale = (this.TimeScaleBeforePause > 0f) ? this.TimeScaleBeforePause : 1f;
		}
		SoundManager._Instance.OnPaused(pause);
	}

	public enum eMenuType
	{
		invalid,
		main_menu,
		options_menu,
		exit_menu,
		gameplay_menu,
		controls_menu,
		video_menu,
		audio_menu
	}

	[Serializable]
	public class MenuTypeProperty
	{
		public IngameMenuManager.eMenuType Type;

		public MenuPage Page;
	}
}
