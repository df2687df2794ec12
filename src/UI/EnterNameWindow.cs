/*
 * Asks the player for a name. The button is enabled only once the input has at least two non-space
 * characters, and pressing it stores the name via SocialController, hides the window and sends a
 * name-entered event to the level's behavior tree when one exists. While an on-screen keyboard is
 * visible the window moves to the top of its parent.
 */
using EvbeRo.State;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace EvbeRo.UI
{
	public class EnterNameWindow : MonoBehaviour
	{
		private Button button;
		private TMP_InputField input;
		private TMP_Text buttonLabel;
		private RectTransform trans;

		private void Awake()
		{
			trans = GetComponent<RectTransform>();
			button = GetComponentInChildren<Button>();
			button.interactable = false;
			button.onClick.AddListener(OnBtnClick);
			buttonLabel = button.GetComponentInChildren<TMP_Text>();
			buttonLabel.color = new Color(1f, 1f, 1f, 0.5f);
			input = GetComponentInChildren<TMP_InputField>();
			input.onValueChanged.AddListener(OnValueChange);
		}

		private void OnValueChange(string str)
		{
			// Spaces are removed before counting, so "a b" counts as 2 and passes while " a "
			// fails.
			bool valid = str.Replace(" ", "").Length >= 2;
			button.interactable = valid;
			buttonLabel.color = new Color(1f, 1f, 1f, valid ? 1f : 0.5f);
		}

		private void OnBtnClick()
		{
			SaveName();
		}

		private void SaveName()
		{
			// Repeats the OnValueChange check before saving.
			if (input.text.Replace(" ", "").Length >= 2)
			{
				// The text is stored as typed, spaces included.
				SocialController.Instance.SetPlayerName(input.text);
				GetComponent<WindowController>().Hide();
				EvbeRo.Game.LevelDirector director = FindObjectOfType<EvbeRo.Game.LevelDirector>();
				if (director)
				{
					var tree = director.gameObject.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>();
					if (tree)
						tree.SendEvent("name-entered");
				}
			}
		}

		private void Update()
		{
			if (TouchScreenKeyboard.isSupported)
			{
				if (TouchScreenKeyboard.visible)
				{
					// Anchors the window to the top of its parent while the keyboard is shown, and
					// recentres it otherwise.
					trans.anchorMin = new Vector2(0.5f, 1f);
					trans.anchorMax = new Vector2(0.5f, 1f);
					trans.pivot = new Vector2(0.5f, 1.08f);
				}
				else
				{
					trans.anchorMin = new Vector2(0.5f, 0.5f);
					trans.anchorMax = new Vector2(0.5f, 0.5f);
					trans.pivot = new Vector2(0.5f, 0.5f);
				}
			}
		}
	}
}
