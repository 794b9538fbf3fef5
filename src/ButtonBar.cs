/*
 * Drives an Image fill bar from a 0 to 100 percent value, either jumping at once or animating
 * through a coroutine, and shows or hides a child canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ButtonBar : MonoBehaviour {
	
	private Image _ImageBar;

	float _Percent;
	float _AdditionalPercent;

	GameObject _Canvas;

	// Use this for initialization
	void Awake () {
		// Inactive children are searched too; if several share a name, the last one found is kept.
		Transform[] transforms = transform.GetComponentsInChildren<Transform>(true);
		foreach (var obj in transforms) {
			if (obj.gameObject.name == "bar") {
				_ImageBar = obj.gameObject.GetComponent<Image>();
			}

			if (obj.gameObject.name == "canvas") {
				_Canvas = obj.gameObject;
			}
		}
	}

	public void AddPercentDirectly(float percent) {
		_AdditionalPercent = 0;
		_Percent += percent;

		_Percent = Mathf.Clamp(_Percent, 0.0f, 100.0f);
		_ImageBar.fillAmount = _Percent * 0.01f;
	}

	public void AddPercentSlowly(float percent) {
		_AdditionalPercent = Mathf.Clamp(percent, 0.0f, 100.0f);

		// if bar is about to finish, accelerate filling
		if (_Percent > 85.0f && 100.0f - _Percent < 2 * _AdditionalPercent) {
			_AdditionalPercent *= 2;
		}

		// Restarting by name leaves at most one fill animation running.
		StopCoroutine("UpdateBar");
		StartCoroutine("UpdateBar");
	}

	IEnumerator UpdateBar() {
		while (_AdditionalPercent > 0 || _Percent < 100.0f) {
			// Fills at 120 percent per second; a remainder of 1 or less is added in one frame.
			if (_AdditionalPercent > 1.0f) {
				_Percent += 120 * Time.deltaTime;
				_AdditionalPercent -= 120 * Time.deltaTime;
			} else {
				_Percent += _AdditionalPercent;
				_AdditionalPercent = 0.0f;
			}
			
			_Percent = Mathf.Clamp(_Percent, 0.0f, 100.0f);
			_ImageBar.fillAmount = _Percent * 0.01f;

			yield return null;
		}
	}

	public void Reset() {
		_Percent = 0;
		_AdditionalPercent = 0;
		_ImageBar.fillAmount = _Percent * 0.01f;
	}

	public bool IsFilledUp() {
		return _Percent >= 100.0f;
	}

	public void SetVisible(bool visible) {
		_Canvas.SetActive(visible);
	}
}
