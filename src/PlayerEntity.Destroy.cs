/*
 * Destroys the separate UI and helper objects that the player entity references when the entity
 * itself is destroyed. Every reference is tested before use, so unset ones are skipped.
 * Collections of buttons are walked entry by entry.
 */
using UnityEngine;

public partial class PlayerEntity : CharacterEntity
{

	#region  Setup

	protected override void OnDestroy()
	{
		// Base-class cleanup runs first, and the linked objects are destroyed after it.
		base.OnDestroy();


		if (PlayerTopPanel != null)
		{
			// Destroying the GameObject rather than the component removes the whole UI object,
			// children included.
			Destroy(PlayerTopPanel.gameObject);
		}
		if (StatusPanel != null)
		{
			Destroy(StatusPanel.gameObject);
		}
		if (PlayerSpellPanel != null)
		{
			Destroy(PlayerSpellPanel.gameObject);
		}
		if (PlayerPointer != null)
		{
			Destroy(PlayerPointer.gameObject);
		}
		if (PlayerPointerMulti != null)
		{
			Destroy(PlayerPointerMulti.gameObject);
		}
		if (SpeechBubble != null)
		{
			Destroy(SpeechBubble.gameObject);
		}
		if (SpecialAttackButtonBar != null)
		{
			Destroy(SpecialAttackButtonBar.gameObject);
		}
		if (SpecialAttackButtonUIs != null)
		{
			// The collection itself is left as it is. Only its non-null entries have their
			// GameObjects destroyed, and an empty collection does nothing.
			foreach (Entity _saUI in SpecialAttackButtonUIs)
			{
				if (_saUI != null)
				{
					Destroy(_saUI.gameObject);
				}
			}
		}
		if (CPRSignUI != null)
		{
			Destroy(CPRSignUI.gameObject);
		}
		if (CPRButtonBar != null)
		{
			Destroy(CPRButtonBar.gameObject);
		}
		if (CPRButtonUIs != null)
		{
			// The ready buttons below are a separate collection, so they are walked separately.
			foreach (Entity _cprUI in CPRButtonUIs)
			{
				if (_cprUI != null)
				{
					Destroy(_cprUI.gameObject);
				}
			}
		}
		if (CPRReadyButtonUIs != null)
		{
			foreach (Entity _cprUI in CPRReadyButtonUIs)
			{
				if (_cprUI != null)
				{
					Destroy(_cprUI.gameObject);
				}
			}
		}

		if (CounterAttackButtonUI != null)
		{
			Destroy(CounterAttackButtonUI.gameObject);
		}

		// NPC
		if (NPCTalkButtonBar != null)
		{
			Destroy(NPCTalkButtonBar.gameObject);
		}
		if (NPCTalkButtonUI)
		{
			Destroy(NPCTalkButtonUI.gameObject);
		}
		// Item
		if (InventoryPickUpOrBuyButtonBar != null)
		{
			Destroy(InventoryPickUpOrBuyButtonBar.gameObject);
		}
		if (InventoryPickUpButtonUI)
		{
			Destroy(InventoryPickUpButtonUI.gameObject);
		}
		if (InventoryNotPickableSignUI)
		{
			Destroy(InventoryNotPickableSignUI.gameObject);
		}
		if (InventoryBuyButtonUI)
		{
			Destroy(InventoryBuyButtonUI.gameObject);
		}
		if (InventoryNotBuyableSignUI)
		{
			Destroy(InventoryNotBuyableSignUI.gameObject);
		}
		if (WeaponPickUpButtonUI)
		{
			Destroy(WeaponPickUpButtonUI.gameObject);
		}
		if (ExecutionButtonUI != null)
		{
			Destroy(ExecutionButtonUI.gameObject);
		}

		// PlayerStuff is destroyed last, after every UI object above.
		if (PlayerStuff)
		{
			Destroy(PlayerStuff.gameObject);
		}
	}

	#endregion
}
