/*
 * Clickable marker that shows a green or red indicator depending on whether it is selectable, and
 * calls onSelected when clicked while selectable.
 */
using UnityEngine;

namespace EvbeRo.Game
{
	public class Selector : MonoBehaviour
	{
		public delegate void Callback();

		private bool isSelectable;
		public Callback onSelected;
		public GameObject greenSelector;
		public GameObject redSelector;

		public bool IsSelectable
		{
			get
			{
				return isSelectable;
			}
			set
			{
				isSelectable = value;
				// Either indicator may be unset, and each one is toggled only if it is present.
				if (greenSelector)
					greenSelector.SetActive(isSelectable);
				if (redSelector)
					redSelector.SetActive(!isSelectable);
			}
		}

		public void OnMouseDown()
		{
			if (IsSelectable)
			{
				onSelected();
			}
		}
	}
}
