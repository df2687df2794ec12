/*
 * Runs a UI window's show/hide cycle with DOTween. The states are Hidden, Appear, Shown, Disapper
 * and Suspended. Show and Hide build a tween sequence from the StartAnim or EndAnim setting, and a
 * callback in that sequence moves the window to its next state. Every state change goes through
 * ChangeState, which sets CanvasGroup interactability, plays sounds, fires window events and, on
 * reaching Hidden, deactivates or destroys the object according to HideAction. Only one managed
 * sequence is kept in _seq, and ResetSequence finishes it before any new one starts. Windows with
 * PauseEnabled pause through PauseController whenever a window of the same Type appears.
 */
using DG.Tweening;
using EvbeRo.Utils;
using EvbeRo.Events;
using EvbeRo.State;
using UnityEngine;
using UnityEngine.UI;

namespace EvbeRo.UI
{
	[RequireComponent(typeof(CanvasGroup))]
	public class WindowController : MonoBehaviour
	{
		public enum StartAnimType
		{
			NoAnim = 0,
			ScaleUp,
			FadeIn,
			FromLeft,
			FromRight,
			FromTop,
			FromDown,
			RotateScaleUp,
			EventStartShow
		}

		public enum EndAnimType
		{
			NoAnim = 0,
			ScaleDown,
			FadeOut,
			ToLeft,
			ToRight,
			ToTop,
			ToDown
		}

		public enum WindowState
		{
			Hidden,
			Appear,
			Shown,
			Disapper,
			/// <summary>
			/// Suspended counts as neither visible nor interactable, but CanShow still accepts it,
			/// so Show can resume from it.
			/// </summary>
			Suspended
		}

		public enum HideActionType
		{
			Deactivate,
			Destroy,
			None
		}

		[Header("Settings")]
		public WindowType Type;
		public StartAnimType StartAnim = StartAnimType.FromLeft;
		public EndAnimType EndAnim = EndAnimType.ScaleDown;
		public AudioEvent ShowSounds = AudioEvent.WindowShow;
		public AudioEvent HideSounds = AudioEvent.WindowHide;
		public bool WithBackground = true;
		public Button HideButton = null;
		public bool BackgroundHide = false;
		public HideActionType HideAction = HideActionType.Deactivate;
		public Canvas OverrideCanvas;
		public int MaxOrderInLayer = 0;
		public bool PauseEnabled = false;

		[Header("Runtime")]
		[SerializeField]
		WindowState _state = WindowState.Hidden;

		RectTransform _transform = null;
		CanvasGroup _canvasGroup = null;
		Sequence _seq = null;
		private bool _inited = false;

		float _showFadeTime = 0.125f;
		float _showMoveTime = 0.25f;
		float _showRotateTime = 0.25f;
		/// <summary>
		/// Offset in anchored-position units, so a window resting at (0,0) that uses FromLeft
		/// starts at (-3000,0).
		/// </summary>
		float _showOffset = 3000;
		float _showScaleUpTime = 0.34f;

		float _hideFadeDelay = 0.136f;
		float _hideFadeTime = 0.125f;
		float _hideScaleUp = 1.2f;
		float _hideScaleUpTime = 0.068f;
		float _hideScaleDownTime = 0.34f;
		float _hideMoveFadeTime = 0.5f;
		float _hideOffset = 3000;

		public bool IsSuspended
		{
			get
			{
				return _state == WindowState.Suspended;
			}
		}

		public bool IsVisible
		{
			get
			{
				return _state == WindowState.Shown;
			}
		}

		/// <summary>
		/// True during Appear as well as Shown, so controls turn on as soon as the show animation
		/// starts.
		/// </summary>
		public bool IsInteractable
		{
			get { return IsVisible || _state == WindowState.Appear; }
		}

		public RectTransform CachedTransform
		{
			get { return _transform; }
		}

		/// <summary>
		/// On the first activation, Init still runs, guarded by _inited so the hide listener and
		/// registration are added only once.
		/// </summary>
		public void SetActive(bool yesNo)
		{
			gameObject.SetActive(yesNo);

			if (yesNo && !_inited)
			{
				Init();
			}
		}

		/// <summary>
		/// Only logs a message; a window with type None still initialises and works.
		/// </summary>
		void CheckDescription()
		{
			if (Type == WindowType.None)
			{
				Debug.Log("WindowController: Unknown window type!");
			}
		}

		void OnValidate()
		{
			CheckDescription();
		}

		void Awake()
		{
			CheckDescription();
			if (!_inited)
			{
				Init();
			}
		}

		/// <summary>
		/// Caches the components that every sequence builder reads, so this must run before any
		/// Get*Sequence call.
		/// </summary>
		void Init()
		{
			_transform = GetComponent<RectTransform>();
			_canvasGroup = GetComponent<CanvasGroup>();

			if (HideButton)
			{
				HideButton.onClick.AddListener(Hide);
			}
			WindowManager.Register(this);
			_inited = true;
		}

		void OnDestroy()
		{
			WindowManager.Unregister(this);
		}

		bool CanShow()
		{
			return _state == WindowState.Hidden || _state == WindowState.Suspended;
		}

		/// <summary>
		/// Stores the hide sequence in _seq without giving it a state callback, so the window stays
		/// Suspended instead of reaching Hidden.
		/// </summary>
		public void Suspend()
		{
			ChangeState(WindowState.Suspended);
			ResetSequence();
			_seq = GetHideSequence();
		}

		/// <summary>
		/// Sets Shown directly and replays the show animation with no OnShown callback, since the
		/// state is already final.
		/// </summary>
		public void WakeUp()
		{
			ChangeState(WindowState.Shown);
			ResetSequence();
			_seq = GetShowSequence();
		}

		/// <summary>
		/// With force set, the guard is bypassed and Complete jumps the new sequence to its end.
		/// The state is then still Appear, so OnShown moves it to Shown at once.
		/// </summary>
		void Show(bool force)
		{
			if (!CanShow() && !force)
				return;

			if (!_inited)
			{
				Init();
			}

			ChangeState(WindowState.Appear, force);
			// Completing the old sequence first leaves anchoredPosition at its resting value,
			// which the From builders read as the target.
			ResetSequence();
			_seq = GetShowSequence();
			if (force)
			{
				_seq.Complete();
				OnShown();
			}
			else
			{
				// The callback can fire before the animation ends. For FromTop it fires at 0.25/2
				// = 0.125 s while the move lasts 0.25 s.
				_seq.InsertCallback(GetCallbackTime(), () => OnShown());
			}
			_seq.Play();
		}

		public void Show()
		{
			Show(false);
		}


		bool CanHide()
		{
			return _state == WindowState.Shown;
		}

		void Hide(bool force)
		{
			if (!CanHide() && !force)
				return;

			ChangeState(WindowState.Disapper);
			ResetSequence();
			if (force)
			{
				OnHidden();
			}
			else
			{
				_seq = GetHideSequence();
				_seq.AppendCallback(OnHidden);
			}
			_seq.Play();
		}

		public void Hide()
		{
			Hide(false);
		}

		/// <summary>
		/// Suspend and ResetSequence together complete the hide animation at once, so the window
		/// sits in its hidden look for the delay. Show then passes CanShow because the state is
		/// Suspended.
		/// </summary>
		public void DelayedShow(float delay)
		{
			if (!_inited)
			{
				Init();
			}

			Suspend();
			ResetSequence();

			_seq = DOTween.Sequence();
			_seq.AppendInterval(delay);
			_seq.AppendCallback(Show);
		}

		/// <summary>
		/// Unlike ResetSequence, this kills without completing, so the visuals stay wherever the
		/// tween stopped. The change to Hidden then triggers HideAction.
		/// </summary>
		public void Kill()
		{
			_seq.SetAutoKill(false);
			_seq.Kill(false);
			_seq = null;
			ChangeState(WindowState.Hidden);
		}

		void ResetSequence()
		{
			// Turning auto-kill off keeps the tween alive through Complete so the explicit Kill
			// below acts on it. Complete(false) skips callbacks, so a pending OnShown or OnHidden
			// never fires.
			_seq.SetAutoKill(false);
			_seq.Complete(false);
			_seq.Kill(false);
			_seq = null;
		}

		void OnShown()
		{
			// Skips the change if the window left Appear before the callback ran.
			if (_state == WindowState.Appear)
				ChangeState(WindowState.Shown);
		}

		void OnHidden()
		{
			ChangeState(WindowState.Hidden);
		}

		void ChangeState(WindowState newState, bool force = false)
		{
			// Repeated requests for the current state fire no events and re-run no HideAction.
			if (_state == newState)
				return;

			_state = newState;

			if (IsInteractable)
			{
				EnableControls();
			}
			else
			{
				DisableControls();
			}

			switch (newState)
			{
				case WindowState.Appear:
					if (!gameObject.activeSelf)
						gameObject.SetActive(true);
					PlayAppearSounds();
					EventManager.Fire(new Window_Appear(this));
					break;

				case WindowState.Shown:
					EventManager.Fire(new Window_Show(this));
					break;

				case WindowState.Disapper:
					PlayHideSounds();
					EventManager.Fire(new Window_Disappear(this));
					break;

				case WindowState.Hidden:
					EventManager.Fire(new Window_Hide(this));
					break;
			}

			// Event handlers may call ChangeState again; StateChange is only reported if this
			// state is still current.
			if (_state == newState) // Events could changed state
			{
				EventManager.Fire(new Window_StateChange(this, newState, force));
			}

			// Acts on the current state, which an event handler may already have changed.
			ProcessHide();
		}

		/// <summary>
		/// HideActionType.None leaves the object active at zero alpha.
		/// </summary>
		void ProcessHide()
		{
			if (_state == WindowState.Hidden)
			{
				switch (HideAction)
				{
					case HideActionType.Deactivate:
						gameObject.SetActive(false);
						break;

					case HideActionType.Destroy:
						Destroy(gameObject);
						break;
				}
			}
		}

		void EnableControls()
		{
			SetControlState(true);
		}

		void DisableControls()
		{
			SetControlState(false);
		}

		void SetControlState(bool enabled)
		{
			_canvasGroup.interactable = enabled;
		}

		void PlayAppearSounds()
		{
			if (ShowSounds != AudioEvent.Unknown)
			{
				Sound.PlayAll(ShowSounds);
			}
		}

		void PlayHideSounds()
		{
			if (HideSounds != AudioEvent.Unknown)
			{
				Sound.PlayAll(HideSounds);
			}
		}

		/// <summary>
		/// The ScaleUp callback fires when the fade ends (0.125 s), while the scale runs until
		/// 0.125 + 0.34 = 0.465 s. FadeIn, From* and EventStartShow fall to the default of 0.25 s.
		/// </summary>
		float GetCallbackTime()
		{
			switch (StartAnim)
			{
				case StartAnimType.ScaleUp:
					return _showFadeTime;

				case StartAnimType.NoAnim:
					return 0f;

				case StartAnimType.FromTop:
					return _showMoveTime / 2f;

				case StartAnimType.RotateScaleUp:
					return _showRotateTime;

				default:
					return _showMoveTime;
			}
		}

		public Sequence GetShowSequence()
		{
			switch (StartAnim)
			{
				case StartAnimType.ScaleUp:
					return GetShowSequence_Scaled();

				case StartAnimType.FadeIn:
					return GetShowSequence_Faded();

				case StartAnimType.FromDown:
					return GetShowSequence_From(Vector2.down);

				case StartAnimType.FromTop:
					return GetShowSequence_From(Vector2.up);

				case StartAnimType.FromLeft:
					return GetShowSequence_From(Vector2.left);

				case StartAnimType.FromRight:
					return GetShowSequence_From(Vector2.right);

				case StartAnimType.RotateScaleUp:
					return GetShowSequence_RotateScaled();

				case StartAnimType.EventStartShow:
					return GetShowSequence_EventStartShow();
			}

			// NoAnim resets the scale and returns an empty sequence, so the 0 s callback makes the
			// window Shown at once.
			_transform.localScale = Vector3.one;
			return DOTween.Sequence();
		}


		public Sequence GetShowSequence_Scaled()
		{
			var seq = DOTween.Sequence();

			_canvasGroup.alpha = 0f;
			seq.Append(_canvasGroup.DOFade(1f, _showFadeTime));
			// Scales from whatever scale is current, for example 0 after a ScaleDown hide,
			// starting once the fade is done.
			seq.Insert(_showFadeTime, _transform.DOScale(1f, _showScaleUpTime));

			return seq;
		}

		public Sequence GetShowSequence_Faded()
		{
			var seq = DOTween.Sequence();

			_canvasGroup.alpha = 0f;
			_transform.localScale = new Vector3(1f, 1f, 1f);
			seq.Append(_canvasGroup.DOFade(1f, _showFadeTime));

			return seq;
		}

		public Sequence GetShowSequence_From(Vector2 dir)
		{
			var seq = DOTween.Sequence();

			_canvasGroup.alpha = 0f;
			seq.Append(_canvasGroup.DOFade(1f, _showFadeTime));
			_transform.localScale = Vector3.one;
			var pos = _transform.anchoredPosition;
			_transform.anchoredPosition = pos + dir * _showOffset;
			// Fade and move both start at 0; the fade ends at 0.125 s and the move at 0.25 s.
			seq.Insert(0f, _transform.DOAnchorPos(pos, _showMoveTime));

			return seq;
		}

		public Sequence GetShowSequence_EventStartShow()
		{
			var dir = Vector2.left;
			var seq = DOTween.Sequence();

			_canvasGroup.alpha = 0f;
			seq.Append(_canvasGroup.DOFade(1f, _showFadeTime));
			_transform.localScale = Vector3.one;
			var pos = _transform.anchoredPosition;
			_transform.anchoredPosition = pos + dir * _showOffset;
			// The move starts 0.05 s in and lasts 0.5 s, well past the default 0.25 s callback.
			seq.Insert(0.05f, _transform.DOAnchorPos(pos, 0.5f));

			return seq;
		}

		public Sequence GetShowSequence_RotateScaled()
		{
			var seq = DOTween.Sequence();

			_transform.localScale = Vector3.zero;
			seq.Append(_transform.DOScale(Vector3.one, _showRotateTime));
			// FastBeyond360 makes the 360° target spin a full turn instead of counting as no
			// rotation.
			seq.Join(_transform.DORotate(Vector3.forward * 360, _showRotateTime, RotateMode.FastBeyond360));

			return seq;
		}


		public Sequence GetHideSequence()
		{
			switch (EndAnim)
			{
				case EndAnimType.ScaleDown:
					return GetHideSequence_Scaled();

				case EndAnimType.FadeOut:
					return GetHideSequence_Faded();

				case EndAnimType.ToDown:
					return GetHideSequence_To(Vector2.down);

				case EndAnimType.ToTop:
					return GetHideSequence_To(Vector2.up);

				case EndAnimType.ToLeft:
					return GetHideSequence_To(Vector2.left);

				case EndAnimType.ToRight:
					return GetHideSequence_To(Vector2.right);
			}

			return DOTween.Sequence();
		}



		public Sequence GetHideSequence_Scaled()
		{
			var seq = DOTween.Sequence();

			// Timeline: the scale grows to 1.2 over 0–0.068 s and shrinks to 0 over 0.068–0.408 s.
			// The fade waits 0.136 s and runs until 0.261 s.
			seq.AppendInterval(_hideFadeDelay);
			seq.Append(_canvasGroup.DOFade(0f, _hideFadeTime));
			seq.Insert(0f, _transform.DOScale(_hideScaleUp, _hideScaleUpTime));
			seq.Insert(_hideScaleUpTime, _transform.DOScale(0f, _hideScaleDownTime));

			return seq;
		}

		public Sequence GetHideSequence_Faded()
		{
			var seq = DOTween.Sequence();

			seq.AppendInterval(_hideFadeDelay);
			seq.Append(_canvasGroup.DOFade(0f, 0.3f));

			return seq;
		}

		public Sequence GetHideSequence_To(Vector2 dir)
		{
			var seq = DOTween.Sequence();

			seq.Append(_canvasGroup.DOFade(0, _hideMoveFadeTime));
			_transform.localScale = Vector3.one;
			var pos = _transform.anchoredPosition + dir * _hideOffset;
			// The move uses the show move time (0.25 s), while the fade lasts 0.5 s, so the
			// sequence ends at 0.5 s.
			seq.Insert(0, _transform.DOAnchorPos(pos, _showMoveTime));

			return seq;
		}

		/// <summary>
		/// Builds a separate sequence that is never stored in _seq, so ResetSequence cannot stop
		/// it, and the window state does not change; only alpha moves.
		/// </summary>
		public void SoftHide()
		{
			var seq = DOTween.Sequence();

			seq.Append(_canvasGroup.DOFade(0f, 0.2f));

			seq.PlayForward();
		}
		
		public void SoftShow()
		{
			var seq = DOTween.Sequence();

			seq.Append(_canvasGroup.DOFade(1f, 0.2f));

			seq.PlayForward();
		}

		/// <summary>
		/// Passing false does nothing; the unpause happens in OnDisable or OnHide.
		/// </summary>
		public void EnablePause( bool enabled )
		{
			if ( enabled )
			{
				EventManager.Subscribe<Window_Appear>( this, OnAppear );
				EventManager.Subscribe<Window_Hide>( this, OnHide );
				StateController<PauseController>.Instance.PauseBy( this );
			}
		}

		private void OnEnable()
		{
			if (PauseEnabled)
			{
				EventManager.Subscribe<Window_Appear>( this, OnAppear );
				EventManager.Subscribe<Window_Hide>( this, OnHide );
			}
		}

		/// <summary>
		/// Always unpauses and unsubscribes, whether or not PauseEnabled was set.
		/// </summary>
		private void OnDisable()
		{
			StateController<PauseController>.Instance.UnpauseBy( this );
			EventManager.Unsubscribe<Window_Appear>( OnAppear );
			EventManager.Unsubscribe<Window_Hide>( OnHide );
		}

		/// <summary>
		/// Matches by Type, so any window of the same type, including this one, triggers the pause.
		/// </summary>
		private void OnAppear( Window_Appear e )
		{
			if ( e.Window.Type == Type )
			{
				StateController<PauseController>.Instance.PauseBy( this );
			}
		}

		private void OnHide( Window_Hide e )
		{
			if ( e.Window.Type == Type )
			{
				StateController<PauseController>.Instance.UnpauseBy( this );
			}
		}
	}
}
