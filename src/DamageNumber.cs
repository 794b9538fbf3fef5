/*
 * On Awake, caches the child Text named damage_number, searching inactive children as well and
 * keeping the last match; SetDamage then writes the given text and color to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageNumber : MonoBehaviour {
  protected Text Number;

  private void Awake() {
    foreach (Transform componentsInChild in this.transform.GetComponentsInChildren<Transform>(true)) {
      if (componentsInChild.gameObject.name == "damage_number")
        this.Number = componentsInChild.gameObject.GetComponent<Text>();
    }
  }

  public void SetDamage(string num, Color color) {
    this.Number.text = num;
    this.Number.color = color;
  }
}
