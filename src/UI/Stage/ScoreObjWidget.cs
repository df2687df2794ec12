using System;
using DG.Tweening;
using EvbeRo.Game;
using UnityEngine;

namespace EvbeRo.UI.Stage
{
    /// <summary>
    /// The score goal's widget: likes fly into it.
    /// </summary>
    public class ScoreObjWidget : ObjWidget
    {
        public void AnimateLikes(Transform origin, LikesBonus likes)
        {
            throw new NotImplementedException();
        }

        public Tween GetFade()
        {
            throw new NotImplementedException();
        }
    }
}
