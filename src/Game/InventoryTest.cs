/*
 * Shows the two hand slots of the inventory as icons with drop buttons and lets the player trash
 * either slot. Slot contents are cached as ItemType values, and a slot counts as empty when its
 * ItemType converts to no GameObject. Drops go through the Bellboy servant, play a sound, fail the
 * NoTrash objective when it is active and send an analytics event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EvbeRo.Game
{
    using State;
    using Utils;
    public class InventoryTest : MonobehSingleton<InventoryTest>
	{
		public static bool EnableJugglerTest = false;
		public Image leftPos;
		public Image rightPos;
		public GameObject leftButton;
		public GameObject rightButton;

		private ItemType leftType;
		private ItemType rightType;

		protected void SetItem(ItemType type, Image pos, GameObject button)
		{
			pos.sprite = type.Icon;
			pos.SetNativeSize();
			// The icon and the drop button show only when the type has a sprite.
			pos.enabled = pos.sprite != null;
			button.SetActive(pos.sprite != null);
		}

		public void UpdateItems(ItemType left, ItemType right)
		{
			// Only slots whose type changed are redrawn.
			if (left != leftType)
			{
				leftType = left;
				SetItem(left, leftPos, leftButton);
			}
			if (right != rightType)
			{
				rightType = right;
				SetItem(right, rightPos, rightButton);
			}
		}

		public void DropLeft()
		{
			var go = (GameObject)leftType;
			// An empty slot or an indestructible item is left alone.
			if (!go || go.GetComponent<Item>().indestructible)
				return;
			bool sameType = leftType == rightType;
			System.Array.Find(FindObjectsOfType<Servant>(), s => s.role == Servant.Role.Bellboy).DropItem(leftType, true);
			// When both hands hold the same type, the left slot ends empty and the right slot
			// keeps the item.
			if (sameType)
			{
				rightType = leftType;
				leftType = default(ItemType);
				SetItem(leftType, leftPos, leftButton);
				SetItem(rightType, rightPos, rightButton);
			}
			Sound.Play(AudioEvent.InventoryTrash);
			if (ObjectivesController.NoTrash.IsActive)
				ObjectivesController.NoTrash.Failed();
			StateController<AnalyticsController>.Instance.CustomEvent(
				"item-dropped",
				new System.Collections.Generic.Dictionary<string, object>{
					{"level", StateController<ProgressController>.Instance.LevelId.String()},
					{"hand", "left"},
					{"item", go.name}
				}
			);
		}

		public void DropRight()
		{
			var go = (GameObject)rightType;
			if (!go)
				return;
			System.Array.Find(FindObjectsOfType<Servant>(), s => s.role == Servant.Role.Bellboy).DropItem(rightType, true);
			Sound.Play(AudioEvent.InventoryTrash);
			if (ObjectivesController.NoTrash.IsActive)
				ObjectivesController.NoTrash.Failed();
			StateController<AnalyticsController>.Instance.CustomEvent(
				"item-dropped",
				new System.Collections.Generic.Dictionary<string, object>{
					{"level", StateController<ProgressController>.Instance.LevelId.String()},
					{"hand", "right"},
					{"item", go.name}
				}
			);
		}

		public void AddItem(ItemType type)
		{
			// The left slot fills first. Once it is taken, the new type replaces whatever is in
			// the right slot.
			if (!(GameObject)leftType)
			{
				leftType = type;
				SetItem(leftType, leftPos, leftButton);
			}
			else
			{
				rightType = type;
				SetItem(rightType, rightPos, rightButton);
			}
		}

		public void RemoveItem(ItemType type)
		{
			// Right is checked first, so with the same type in both hands only the right slot is
			// cleared.
			if (rightType == type)
			{
				rightType = default(ItemType);
				SetItem(rightType, rightPos, rightButton);
			}
			else if (leftType == type)
			{
				leftType = default(ItemType);
				SetItem(leftType, leftPos, leftButton);
			}
		}

	}
}
