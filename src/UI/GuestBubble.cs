/*
 * Draws the order bubble pinned to a guest: a big and a small shape whose fill drains as the
 * order's current stage decays, tinted by order speed and faded toward gray copies in the last
 * seconds. Display binds an order and subscribes to the guest's update and decay events, and
 * OnDisable unbinds them. Update drives the fills and gray overlays each frame while an order is
 * bound. The animator parameters Locked, Complete and Expire drive the visual states, and clicks
 * on the big shape reach the order's interactable through ClickProxy. Show presents a bubble with
 * no order, using a fixed icon and the pinky sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using EvbeRo.Game;
using EvbeRo.UI.Stage;
using EvbeRo.Utils;

namespace EvbeRo.UI
{
	public class GuestBubble : MonoBehaviour
	{

		public GameObject big;
		public GameObject small;

		/// <summary>
		/// Found by name in Awake; small and big each need children named base, fill, baseGrayCode
		/// and fillGrayCode.
		/// </summary>
		protected Image smallBase;
		protected Image smallFill;
		protected Image smallBaseGray;
		protected Image smallFillGray;
		protected Image bigBase;
		protected Image bigFill;
		protected Image bigBaseGray;
		protected Image bigFillGray;

		public Image icon;

		public SpriteSet red;
		public SpriteSet yellow;
		public SpriteSet green;
		public SpriteSet blue;
		public SpriteSet pinky;

		public Color bigColor = Color.white;
		public Color smallColor = Color.white;

		public AnimationCurve grayOutCurve;
		/// <summary>
		/// Remaining seconds at which the gray overlay starts; it is static, so every bubble shares
		/// it.
		/// </summary>
		public static float GrayOutTime = 3.0f;

		private Order order;
		private CanvasPin pin;
		private bool isComplete = false;
		private Animator animator;

		public Interactable Interactable { get; set; }

		[System.Serializable]
		public struct SpriteSet
		{
			public Sprite smallBase;
			public Sprite smallFill;
			public Sprite bigBase;
			public Sprite bigFill;
		}

		void Awake()
		{
			pin = GetComponent<CanvasPin>();
			animator = GetComponent<Animator>();

			// Starts hidden; Display or Show activates it.
			gameObject.SetActive(false);

			smallBase = small.transform.Find("base").GetComponent<Image>();
			smallFill = small.transform.Find("fill").GetComponent<Image>();
			smallBaseGray = small.transform.Find("baseGrayCode").GetComponent<Image>();
			smallFillGray = small.transform.Find("fillGrayCode").GetComponent<Image>();
			bigBase = big.transform.Find("base").GetComponent<Image>();
			bigFill = big.transform.Find("fill").GetComponent<Image>();
			bigBaseGray = big.transform.Find("baseGrayCode").GetComponent<Image>();
			bigFillGray = big.transform.Find("fillGrayCode").GetComponent<Image>();

			// Lets mouse clicks on the big shape reach OnMouseDown on this component.
			var proxy = big.AddComponent<ClickProxy>();
			proxy.Owner = this;
		}

		public void Display(Order o)
		{
			order = o;
			pin.pinnedTo = order.guest.bubblePin;
			order.guest.OnOrderUpdate.AddListener(OnOrderUpdate);
			order.guest.OnOrderDecay.AddListener(OnOrderDecay);

			isComplete = (order.state == Order.State.COMPLETE);
			icon.sprite = order.Icon;
			icon.SetNativeSize();
			// Called directly so the sprites match the order's speed before the bubble first
			// appears.
			OnOrderDecay(order);

			gameObject.SetActive(true);

			transform.localScale = Vector3.one;
			transform.SetAsLastSibling();
			animator.SetBool("Locked", order.IsLocked);

			smallBaseGray.gameObject.SetActive(false);
			smallFillGray.gameObject.SetActive(false);
			bigBaseGray.gameObject.SetActive(false);
			bigFillGray.gameObject.SetActive(false);

			Sound.Play(AudioEvent.BubbleAppear);
		}

		public void OnDisable()
		{
			// Unsubscribes and drops the order, which also stops Update from redrawing fills.
			if (order != null)
			{
				order.guest.OnOrderUpdate.RemoveListener(OnOrderUpdate);
				order.guest.OnOrderDecay.RemoveListener(OnOrderDecay);
				order = null;
			}
		}

		public void OnOrderDecay(Order order)
		{
			// Blue is used for any speed other than the three listed.
			var set = blue;
			switch (order.speed)
			{
				case Order.Speed.FAST: set = green; break;
				case Order.Speed.MEDIUM: set = yellow; break;
				case Order.Speed.SLOW: set = red; break;
			}

			SetSpriteSet(set);
		}

		protected void SetSpriteSet(SpriteSet set)
		{
			smallBase.sprite = set.smallBase;
			smallFill.sprite = set.smallFill;
			bigBase.sprite = set.bigBase;
			bigFill.sprite = set.bigFill;
		}

		public void OnOrderUpdate(Order order)
		{
			animator.SetBool("Locked", order.IsLocked);
			// Locked bubbles move to the end of the sibling list and draw on top; unlocked ones
			// move to the front and draw beneath.
			if (order.IsLocked)
            {
				transform.SetAsLastSibling();
			} else
            {
				transform.SetAsFirstSibling();
			}

			// Servable and in-service states only update the lock; only complete and expired
			// states fire animation triggers.
			if(order.state == Order.State.SERVABLE || order.state == Order.State.IN_SERVICE)
			{
				return;
			}
			
			if (order.state == Order.State.COMPLETE)
			{
				if (!isComplete)
				{
					isComplete = true;
				}
				
				animator.SetTrigger("Complete");
			}
			else if (order.state == Order.State.EXPIRED)
			{
				Sound.Play(AudioEvent.BubbleDeath);
				animator.SetTrigger("Expire");
			}
		}

		void Update()
		{
			if (order != null)
			{
				// The share of the stage still left: a decay of 0.25 gives a fill of 0.75.
				var fill = 1.0f - order.GetStageDecayPercent();
				smallFill.fillAmount = fill;
				bigFill.fillAmount = fill;

				smallBase.color = smallColor;
				smallFill.color = smallColor;
				bigBase.color = bigColor;
				bigFill.color = bigColor;

				// Gray starts once remaining time is at or below GrayOutTime and never for expired
				// orders. With the default 3 s, 1.5 s remaining evaluates the curve at 0.5, and 0
				// s remaining evaluates it at 1. The alpha is the curve value clamped to 0..1 by
				// Lerp.
				var graying = order.state != Order.State.EXPIRED && order.GetRemainingTime() <= GrayOutTime;
				if (graying)
				{
					var time = 1.0f - order.GetRemainingTime() / GrayOutTime;
					var grayPercent = grayOutCurve.Evaluate(time);
					var smallGrayColor = new Color(smallColor.r, smallColor.g, smallColor.b, Mathf.Lerp(0.0f, 1.0f, grayPercent));
					var bigGrayColor = new Color(bigColor.r, bigColor.g, bigColor.b, Mathf.Lerp(0.0f, 1.0f, grayPercent));

					smallFillGray.fillAmount = fill;
					bigFillGray.fillAmount = fill;
					smallBaseGray.color = smallGrayColor;
					smallFillGray.color = smallGrayColor;
					bigBaseGray.color = bigGrayColor;
					bigFillGray.color = bigGrayColor;
				}

				// Outside the gray window the overlays are hidden again each frame.
				smallBaseGray.gameObject.SetActive(graying);
				smallFillGray.gameObject.SetActive(graying);
				bigBaseGray.gameObject.SetActive(graying);
				bigFillGray.gameObject.SetActive(graying);
			}
		}

		public void ShowLikes()
		{
			// Does nothing without a bound order; it animates only when a ScoreObjWidget exists
			// and the reward is positive.
			if (order == null)
				return;

			var widget = FindObjectOfType<ScoreObjWidget>();
			var reward = order.Reward;

			if (widget && reward.Calculate() > 0)
				widget.AnimateLikes(icon.transform, order.Reward);
		}

		/// <summary>
		/// Lets the caller pick the origin and the bonus, but still requires a bound order.
		/// </summary>
		public void ShowLikes(Transform trans, LikesBonus likes)
		{
			if (order == null)
				return;

			var widget = FindObjectOfType<ScoreObjWidget>();
		
			if (widget && likes.Calculate() > 0)
				widget.AnimateLikes(trans, likes);
		}

		protected class ClickProxy : MonoBehaviour
        {
			public GuestBubble Owner;
			
			private void OnMouseDown()
            {
				Owner.OnMouseDown();
            }
        }

        #region Click
        public void OnMouseDown()
		{
			// A bound order's interactable takes precedence, and the Interactable property is used
			// only when no order is bound. Clicks are ignored when the target is missing or
			// inactive.
			var interactable = order != null ? order.Interactable : Interactable;
			if(interactable && interactable.gameObject.activeSelf)
				interactable.OnMouseDown();
		}
		#endregion

		/// <summary>
		/// Binds no order, so Update leaves both fills at 1 with no decay or graying.
		/// </summary>
		public void Show(Sprite icon)
		{
			this.icon.sprite = icon;
			this.icon.SetNativeSize();
			transform.localScale = Vector3.one;
			transform.SetAsLastSibling();
			animator.SetBool("Locked", false);

			gameObject.SetActive(true);

			SetSpriteSet(pinky);
			smallFill.fillAmount = 1.0f;
			bigFill.fillAmount = 1.0f;

			smallBaseGray.gameObject.SetActive(false);
			smallFillGray.gameObject.SetActive(false);
			bigBaseGray.gameObject.SetActive(false);
			bigFillGray.gameObject.SetActive(false);
		}

		/// <summary>
		/// Reuses the Complete trigger to play the bubble out.
		/// </summary>
		public void Hide()
		{
			animator.SetTrigger("Complete");
		}
	}
}
