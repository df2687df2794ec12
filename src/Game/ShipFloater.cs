/*
 * Rocks the scene like a ship by tweening the camera with DOTween. Three sequences move the camera
 * on x and y and roll it on z, and each ends with a callback that starts the next leg in the
 * opposite direction, with random strength and duration. Every Update copies the camera's z
 * rotation onto each PersonWalker found at Start. BlowUp slows the sea animation and plays punch
 * tweens before normal swaying resumes, and Fix restores the sea speed.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace EvbeRo.Game
{
	public class ShipFloater : MonoBehaviour
	{
		private Transform[] pivotedObjects;
		public Transform camera;
		public Animation seaAnimation;

		private float swayXDir = 0.5f;
		private float swayYDir = 0.5f;
		public float swayXStrength = 1f;
		public float swayYStrength = 1f;

		private float swayAngleDir = 1f;
		public float swayAngleStrength = 1f;
		public float angleOffset = 1f;
		
		public float minSwayTime = 3f;
		public float maxSwayTime = 7f;

		public float blowUpStrength = 30f;

		public void Start()
		{

			// Only walkers present at Start are tilted; walkers created later are not in this
			// array.
			PersonWalker[] pws = GameObject.FindObjectsOfType<PersonWalker>();
			pivotedObjects = new Transform[pws.Length];
			int i = 0;
			foreach (PersonWalker pw in pws)
			{
				pivotedObjects[i++] = pw.transform;
			}

			SwayX();
			SwayY();
			SwayAngle();
			// The baseline sea speed is stored so BlowUp can scale it and Fix can restore it.
			seaSpeed = seaAnimation[seaAnimation.clip.name].speed;
		}

		private Sequence swayX;
		private Sequence swayY;
		private Sequence swayAngle;
		private float seaSpeed;

		public void SwayX()
		{
			if (xSeq != null) xSeq.Complete();
			xSeq = DOTween.Sequence();
			// The target is a world x of ±(0.75–1.25)×swayXStrength×0.5; e.g. strength 1 gives
			// 0.375 to 0.625, and the sign flips for the next leg.
			xSeq.Append(camera.DOMoveX(UnityEngine.Random.Range(.75f, 1.25f) * swayXStrength * swayXDir, UnityEngine.Random.Range(minSwayTime, maxSwayTime)));
			xSeq.AppendCallback(SwayX);
			xSeq.Restart();
			swayXDir *= -1f;
		}

		public void SwayY()
		{
			if (ySeq != null) ySeq.Complete();
			ySeq = DOTween.Sequence();
			ySeq.Append(camera.DOMoveY(UnityEngine.Random.Range(.75f, 1.25f) * swayYStrength * swayYDir, UnityEngine.Random.Range(minSwayTime, maxSwayTime)));
			ySeq.AppendCallback(SwayY);
			ySeq.Restart();
			swayYDir *= -1f;
		}

		public void SwayAngle()
		{
			if (angleSeq != null) angleSeq.Complete();
			angleSeq = DOTween.Sequence();
			Vector3 rot = camera.rotation.eulerAngles;
			angleSeq.Append(camera.DORotate(new Vector3(rot.x, rot.y, angleOffset + UnityEngine.Random.Range(.75f, 1.25f) * swayAngleStrength * swayAngleDir), UnityEngine.Random.Range(minSwayTime, maxSwayTime)));
			angleSeq.AppendCallback(SwayAngle);
			angleSeq.Restart();
			swayAngleDir *= -1f;
		}

		private Sequence xSeq;
		private Sequence ySeq;
		private Sequence angleSeq;

		public void BlowUp()
		{
			// Dividing by blowUpStrength slows the sea, e.g. 30 gives a thirtieth of its normal
			// speed.
			seaAnimation[seaAnimation.clip.name].speed = seaSpeed / blowUpStrength;
			if (angleSeq != null) angleSeq.Complete();
			angleSeq = DOTween.Sequence();
			Vector3 rot = camera.rotation.eulerAngles;
			angleSeq.Append(camera.DOPunchRotation(new Vector3(rot.x, rot.y, angleOffset + 5f), 4f, 2, 1f));
			angleSeq.AppendCallback(SwayAngle);
			angleSeq.Restart();
			if (xSeq != null) xSeq.Complete();
			if (ySeq != null) ySeq.Complete();
			ySeq = DOTween.Sequence();
			ySeq.Append(camera.DOPunchPosition(new Vector3(UnityEngine.Random.Range(.75f, 1.25f) * swayXStrength * swayXDir, 1f, 0f), 5f, 2, 1f));
			ySeq.AppendCallback(SwayY);
			// After the punch, both the y and x sways restart from this one sequence, since the x
			// sequence was only completed here and not replaced.
			ySeq.AppendCallback(SwayX);
			ySeq.Restart();
		}

		public void Fix()
		{
			seaAnimation[seaAnimation.clip.name].speed = seaSpeed;
		}

		public void Update()
		{
			Vector3 rot = camera.rotation.eulerAngles;
			for (int i = 0; i < pivotedObjects.Length; i++)
			{
				Vector3 rr = pivotedObjects[i].transform.localRotation.eulerAngles;
				// Only z is copied, so each walker keeps its own x and y rotation.
				pivotedObjects[i].transform.localRotation = Quaternion.Euler(rr.x, rr.y, rot.z);
			}
		}
	}
}
