/*
 * Sends the player to the app's store page with Application.OpenURL and closes the window.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using EvbeRo.State;

namespace EvbeRo.UI
{
	public class NewUpdateWindow : MonoBehaviour
	{
		public void OnClick()
		{
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.dalrevik.TurboTeam");
			this.GetComponent<WindowController>().Hide();
		}
	}
}
