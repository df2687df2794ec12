/*
 * Behavior Designer shared variable holding an ItemType; the implicit conversion wraps a value in
 * a new instance.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace EvbeRo.Game
{
	[System.Serializable]
	public class SharedItemType : SharedVariable<ItemType>
	{
		public static implicit operator SharedItemType(ItemType value) { return new SharedItemType { mValue = value }; }

	}
}
