/*
 * Internal clock source: Update refreshes it, and it exposes availability flags, server time and
 * interpolated time.
 */
using System;
using UnityEngine;

namespace EvbeRo.State.TimeControllerImpl
{
	internal interface ITimeCtrl
	{
		void Update ();
		bool IsAvailable { get; }
		bool IsUnavailable { get; }
		System.DateTime ServerTime { get; }
		System.DateTime InterpolatedTime { get; }
	}
}
