/*
 * Progress bar drawn by a tiled SpriteRenderer whose width or height is scaled by a progress value
 * between 0 and 1. Setting Progress either animates toward the new value over animationTime or
 * applies it at once. A new animation or a call to SetInstant stops any running one.
 */
using System.Collections;
using UnityEngine;

namespace EvbeRo.Game
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class SpriteBar : MonoBehaviour
	{
		public enum Mode
		{
			Horizontal,
			Vertical
		}

		public Mode mode;
		public float animationTime;
		protected float progress = 0;
		protected SpriteRenderer sprite;
		private Coroutine anim;

		public float Progress
		{
			get
			{
				return progress;
			}
			set
			{
				if (progress == value)
					return;
				if (animationTime > 0)
				{
					AnimateTo(value, animationTime);
				}
				else
				{
					progress = Mathf.Clamp01(value);
					UpdateSprite();
				}
			}
		}

		private void OnEnable()
		{
			sprite = GetComponent<SpriteRenderer>();
			// Tiled draw mode makes the size set in UpdateSprite take effect.
			sprite.drawMode = SpriteDrawMode.Tiled;
			UpdateSprite();
		}

		private void UpdateSprite()
		{
			if (!sprite)
				return;
			// A sprite 200 px wide at 100 pixels per unit, with progress 0.5 in Horizontal mode,
			// gets a width of 1 unit and its full height.
			sprite.size = new Vector2(
				sprite.sprite.rect.width * (mode == Mode.Horizontal ? progress : 1) / sprite.sprite.pixelsPerUnit,
				sprite.sprite.rect.height * (mode == Mode.Vertical ? progress : 1) / sprite.sprite.pixelsPerUnit
			);
		}

		public void AnimateTo(float p, float t)
		{
			if (anim != null)
			{
				StopCoroutine(anim);
				anim = null;
			}
			if (t <= 0)
			{
				progress = Mathf.Clamp01(p);
				UpdateSprite();
			}
			else
			{
				anim = StartCoroutine(AnimateToCoroutine(p, t));
			}
		}

		private IEnumerator AnimateToCoroutine(float p, float t)
		{
			float revT = 1 / t;
			// Lerps on scaled time from the progress held at the start, then snaps to the clamped
			// target.
			float p0 = progress;
			for (float dt = 0; dt < t; dt += Time.deltaTime)
			{
				progress = Mathf.Clamp01(Mathf.Lerp(p0, p, dt * revT));
				UpdateSprite();
				yield return null;
			}
			progress = Mathf.Clamp01(p);
			UpdateSprite();
		}

		public void SetInstant(float p)
		{
			if (anim != null)
			{
				StopCoroutine(anim);
				anim = null;
			}
			progress = p;
			UpdateSprite();
		}
	}
}
