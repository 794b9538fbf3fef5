/*
 * Shows a health bar each time SetHP is called and slides the child bar_1 from the last shown
 * percent toward the new one by a fixed step per frame. It then fades the bar and deactivates it.
 * SetHP restarts the UpdateHPBar coroutine and cancels pending fades, and the coroutine schedules
 * FadeOutStart, which schedules HideHPBar.
 */
using System.Collections;
using UnityEngine;

public class HPBar : MonoBehaviour {

    protected GameObject HPBar1;

    private static int _Hash_hit = Animator.StringToHash("hit");
    private static int _Hash_fade_out = Animator.StringToHash("fade_out");

    private Animator _Animator;

    public int _MaxHPInPixels = 100;

    private float _Percent = 100;
    private float _OldPercent = 100;
    private float _AdditionalPercent = 1;

    private void Awake() {

        _Animator = GetComponent<Animator>();

        Transform[] ts = transform.GetComponentsInChildren<Transform>(true);

        foreach (Transform t in ts) {

            // Searches inactive children too.
            if (t.gameObject.name == "bar_1") {

                HPBar1 = t.gameObject;

                break;

            }

        }

    }

    private void Start() {

        gameObject.SetActive(false);

    }

    public void SetHP(float percent) {

        gameObject.SetActive(true);

        _Percent = Mathf.Clamp(percent, 0f, 100f);

        _Animator.Play(_Hash_hit, 0, 0f);

        // The step is fixed for the whole slide: going from 100 to 50 with smoothDeltaTime 0.016
        // moves -1.6 per frame.
        _AdditionalPercent = (_Percent - _OldPercent) * 2f * Time.smoothDeltaTime;

        StopCoroutine("UpdateHPBar");
        CancelInvoke("FadeOutStart");
        CancelInvoke("HideHPBar");
        StartCoroutine("UpdateHPBar");

    }

    IEnumerator UpdateHPBar() {

        while (_OldPercent != _Percent) {

            float deltaPercent = _Percent - _OldPercent;

            // The last step snaps to the target, so the exact float comparison in the loop can
            // end.
            if (Mathf.Abs(deltaPercent) > Mathf.Abs(_AdditionalPercent)) {

                _OldPercent += _AdditionalPercent;

            } else {

                _OldPercent += deltaPercent;

            }

            _OldPercent = Mathf.Clamp(_OldPercent, 0f, 100f);

            // For example, 50 percent with _MaxHPInPixels 100 gives x = 50.
            HPBar1.transform.localPosition = new Vector3(_OldPercent * .01f * _MaxHPInPixels, HPBar1.transform.localPosition.y, HPBar1.transform.localPosition.z);

            yield return null;

        }

        CancelInvoke("FadeOutStart");
        CancelInvoke("HideHPBar");

        // At zero HP the fade starts at once; otherwise it waits half a second.
        if (_Percent == 0) {

            FadeOutStart();

        } else {

            Invoke("FadeOutStart", .5f);

        }

    }

    private void FadeOutStart() {

        _Animator.Play(_Hash_fade_out, 0, 0f);

        CancelInvoke("HideHPBar");

        Invoke("HideHPBar", .5f);

    }

    public void HideHPBar() {

        CancelInvoke("FadeOutStart");
        CancelInvoke("HideHPBar");

        gameObject.SetActive(false);

    }

}
