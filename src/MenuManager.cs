using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Front-end page switcher. One page is active at a time; the title prompt comes first.
/// </summary>
public class MenuManager : MonoBehaviour
{
	public static MenuManager _Instance = null;

	public Camera MenuCamera;

	public MenuManager.MenuTypeProperty[] _Menus;

	/// <summary>
	/// Full-screen image that FadeOut takes from transparent to opaque before a game starts.
	/// </summary>
	public Image FadeImage;

	private const float FadeTime = 0.16666667f;

	private void Awake()
	{
		_Instance = this;
	}

	private void Start()
	{
		if (this.FadeImage != null)
		{
			this.SetFadeAlpha(0f);
		}
		this.ShowMenu(MenuManager.eMenuType.press_a_button_menu);
	}

	/// <summary>
	/// Hides every other page, then shows the page of this type. A type without a page changes
	/// nothing.
	/// </summary>
	public void ShowMenu(MenuManager.eMenuType menuType)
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

	private MenuPage GetMenuPage(MenuManager.eMenuType menuType)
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

	public void FadeOut()
	{
		if (this.FadeImage != null)
		{
			base.StopAllCoroutines();
			base.StartCoroutine(this.Fade(1f));
		}
	}

	/// <summary>
	/// Real time is used so the fade does not depend on Time.timeScale.
	/// </summary>
	private IEnumerator Fade(float targetAlpha)
	{
		float startAlpha = this.FadeImage.color.a;
		float startTime = Time.realtimeSinceStartup;
		float t = 0f;
		while (t < 1f)
		{
			t = Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / FadeTime);
			this.SetFadeAlpha(Mathf.Lerp(startAlpha, targetAlpha, t));
			yield return null;
		}
	}

	private void SetFadeAlpha(float alpha)
	{
		Color color = this.FadeImage.color;
		color.a = alpha;
		this.FadeImage.color = color;
	}

	/// <summary>
	/// Runs on the calling page. The game starts with the intro scene, which loads the mission.
	/// </summary>
	public IEnumerator DoSinglePlayerGame(float delay)
	{
		GlobalManager._Instance.SinglePlayer = true;
		return this.StartGame(delay);
	}

	public IEnumerator DoMultiPlayerLocalCoopGame(float delay)
	{
		GlobalManager._Instance.SinglePlayer = false;
		return this.StartGame(delay);
	}

	private IEnumerator StartGame(float delay)
	{
		yield return new WaitForSeconds(delay);
		SoundManager._Instance.StopAllMusic(true);
		LoadingScreen._Instance.Show(SceneManager.LoadSceneAsync("intro"));
	}

	public IEnumerator DoExitGame(float delay)
	{
		yield return new WaitForSeconds(delay);
		Application.Quit();
	}

	public enum eMenuType
	{
		invalid,
		press_a_button_menu,
		main_menu,
		options_menu,
		multiplayer_menu,
		credits_menu,
		early_access_menu,
		exit_menu,
		gameplay_menu,
		controls_menu,
		video_menu,
		audio_menu
	}

	[Serializable]
	public class MenuTypeProperty
	{
		public MenuManager.eMenuType Type;

		public MenuPage Page;
	}
}
