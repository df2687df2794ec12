/*
 * Marker attribute for Behavior Designer fields that adds nothing to ObjectDrawerAttribute.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace EvbeRo.Game.Routines
{
	public class BDMultilineAttribute : ObjectDrawerAttribute
	{
	}
}
