/*
 * Empty component type for the last-level window, with no behavior of its own.
 */
using DG.Tweening;
using EvbeRo.Game;
using EvbeRo.State;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using TMPro;

namespace EvbeRo.UI
{
	public class LastLevelWindow : MonoBehaviour
	{
	}
}
