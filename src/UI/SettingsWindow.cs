/*
 * Declares a window component with no members of its own.
 */
using EvbeRo.Configs;
using EvbeRo.Events;
using EvbeRo.State;
using EvbeRo.Utils;
using UnityEngine;

namespace EvbeRo.UI
{
	public class SettingsWindow : MonoBehaviour 
	{
	}
}
