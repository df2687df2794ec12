/*
 * Tap minigame with a fill bar in the stage UI. Each click adds tapValue, the bar decays over
 * time, and reaching a full bar completes the game. Completion awards likes, disables this object,
 * fires onDone and a TapTapTap_OnDone event, and fires onDoneAfterPause after OnDonePause seconds.
 * State1 to State3 appear one by one as taps that do not complete land.
 */
using System.Collections;
using EvbeRo.UI.Stage;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using EvbeRo.State;
using EvbeRo.UI;
using EvbeRo.Events;

namespace EvbeRo.Game
{
	public class TapTapTap : MonoBehaviour
	{
	    public Transform uiRoot;
		public GameObject UIPrefab;
		public float OnDonePause = 1f;
		public float decayTime = 5f;
		public float tapValue = 0.1f;
		public int prizeLikes = 10;
		public TapTapTapType type;
		int state = 0;
		public GameObject State1;
		public GameObject State2;
		public GameObject State3;
		public UnityEvent onDone;
		public UnityEvent onTap;
		public UnityEvent onDecay;
		public UnityEvent onDoneAfterPause;

	    private float value = 0;
		private GameObject ui;
		private Image bar;
		bool decayTrigger = false;

		private void OnEnable()
		{
			value = 0;
			decayTrigger = false;
			// The UI is created once and reused on later enables.
			if (ui == null)
				ui = Instantiate(UIPrefab, CommonStarter<LevelController>.Instance.stageUI.transform);
			if ( ui.GetComponent<CanvasPin>() )
			{
			    var pin = ui.GetComponent<CanvasPin>();
			    pin.pinnedTo = uiRoot;
			    pin.UpdatePosition();
			}
		    else
		    {
		        // Without a CanvasPin, the UI is placed by mapping the world point through the
		        // main camera's viewport into the UI camera.
		        var pos = Camera.main.WorldToViewportPoint(uiRoot.position);
		        pos = CommonStarter<LevelController>.Instance.stageUI.UICamera.ViewportToWorldPoint(pos);
		        ui.transform.position = pos;
            }
			ui.SetActive(true);
			var images = ui.transform.GetComponentsInChildren<Image>();
			// The bar is the first filled Image found in the UI.
			bar = System.Array.Find(images, (image) => image.type == Image.Type.Filled);
			bar.fillAmount = value;
		}

		void OnDisable()
		{
			var animator = ui.GetComponent<Animator>();
			if (animator)
				animator.SetTrigger("Disappear");
			else
				ui.SetActive(false);
		}

		void Update()
		{
			if (decayTime > 0)
				value -= (1.0f / decayTime) * Time.deltaTime;
			// This check runs before clamping, so onDecay fires once after a tap, when the bar
			// runs out.
			if (decayTrigger && value < 0)
			{
				decayTrigger = false;
				onDecay.Invoke();
			}
			value = Mathf.Clamp01(value);
			bar.fillAmount = value;
		}

		void Complete()
		{
			if (prizeLikes > 0)
			{
				var scoreWidget = FindObjectOfType<ScoreObjWidget>();
				if (scoreWidget)
				    scoreWidget.AnimateLikes(transform, new LikesBonus(prizeLikes));
			}
			// Disabling here runs OnDisable, which hides the UI. The pause coroutine runs on the
			// level controller because this object is now inactive.
			gameObject.SetActive(false);
			CommonStarter<LevelController>.Instance.StartCoroutine(OnDoneAfterPauseCoroutine());
			onDone.Invoke();
			EventManager.Fire(new TapTapTap_OnDone(type));
		}

		public void OnMouseDown()
		{
			decayTrigger = true;
			// With the SuperCoon booster active, one tap fills the bar.
			value += StateController<BoostersController>.Instance.IsBoosterActive(BoosterName.SuperCoon) ? 1 : tapValue;
			if (value >= 1)
			{
				value = Mathf.Clamp01(value);
				bar.fillAmount = value;
				Complete();
			}
			else
			{
				onTap.Invoke();
				state++;
			}
			// The state count only grows, so stage objects stay on once shown.
			if (state >= 1 && State1)
				State1.SetActive(true);
			if (state >= 2 && State2)
				State2.SetActive(true);
			if (state >= 3 && State3)
				State3.SetActive(true);
		}

		public IEnumerator OnDoneAfterPauseCoroutine()
		{
			yield return new WaitForSeconds(OnDonePause);
			onDoneAfterPause.Invoke();
		}
	}
}
