/*
 * Empty component that lets WindowManager open the sync success window by its type.
 */
using UnityEngine;
using EvbeRo.State;
using TMPro;

namespace EvbeRo.UI
{
	public class FacebookSuccessSyncWindow : MonoBehaviour
	{

	}
}
