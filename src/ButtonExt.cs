/*
 * Hovering the pointer over the button selects it in the event system, and pointer exit is ignored
 * so the selection stays.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[AddComponentMenu("UI/ButtonExt", 30)]
public class ButtonExt : Button
{
	public override void OnPointerEnter(PointerEventData eventData)
	{
		EventSystem.current.SetSelectedGameObject(base.gameObject);
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
	}
}
