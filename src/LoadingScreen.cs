using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Covers the screen while a scene loads. Kept across scene loads, because every scene that
/// loads another one calls it.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
	public static LoadingScreen _Instance = null;

	public GameObject LoadingUI;

	/// <summary>
	/// Optional bar filled with the load progress.
	/// </summary>
	public Image ProgressBar;

	private AsyncOperation LoadOperation;

	private void Awake()
	{
		// The copy in a later scene destroys itself, the same as the other kept managers.
		if (_Instance == null)
		{
			_Instance = this;
			DontDestroyOnLoad(base.gameObject);
		}
		else if (_Instance != this)
		{
			Destroy(base.gameObject);
			return;
		}
		this.LoadingUI.SetActive(false);
	}

	/// <summary>
	/// A scene that cannot be loaded gives no operation, and then nothing is shown.
	/// </summary>
	public void Show(AsyncOperation operation)
	{
		if (operation == null)
		{
			return;
		}
		this.LoadOperation = operation;
		this.LoadingUI.SetActive(true);
		this.UpdateProgress();
	}

	private void Update()
	{
		if (this.LoadOperation == null)
		{
			return;
		}
		this.UpdateProgress();
		if (this.LoadOperation.isDone)
		{
			this.LoadOperation = null;
			this.LoadingUI.SetActive(false);
		}
	}

	private void UpdateProgress()
	{
		if (this.ProgressBar != null)
		{
			this.ProgressBar.fillAmount = this.LoadOperation.progress;
		}
	}
}
