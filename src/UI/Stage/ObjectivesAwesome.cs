/*
 * Plays the objectives intro. It darkens the interface and brings in the valkyrie of each
 * objective whose parent is active. It then waits, fades their texts together, flies them all to
 * their targets, and clears the blackout. GetObjsIcons collects one icon per active ObjWidget
 * beneath this object, which WinWindow flies to its coin label.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace EvbeRo.UI.Stage
{
    public class ObjectivesAwesome : MonoBehaviour
    {
        public Image interfaceBlackout;
        public ObjectiveWow[] wows;
        public Transform[] wowsPositions;

        private Image[] objectives;

        private void OnEnable()
        {
            objectives = GetComponentsInChildren<Image>(true);
        }

        public Sequence StartObjectives()
        {
            var seq = DOTween.Sequence();
            var i = 0;
            var availWow = new List<ObjectiveWow>();
            seq.AppendCallback(() => { interfaceBlackout.gameObject.SetActive(true); })
                .Append(interfaceBlackout.DOFade(0.6f, 0.5f));

            foreach (var objWow in wows)
            {
                // Only objectives whose parent object is active take part. wowsPositions is
                // indexed by the count of these, so it needs at least that many entries.
                if (objWow.transform.parent.gameObject.activeSelf)
                {
                    availWow.Add(objWow);
                    // Join places each income at the start of the interval appended just before
                    // it. For four objectives the start times are 0, 0, 0.2 and 0.6 seconds.
                    seq.AppendInterval(i * 0.2f)
                        .Join(objWow.IncomeSeq(wowsPositions[i].position));
                    i++;
                }
            }

            // With three objectives the wait is 2 + 0.6 × 3 = 3.8 seconds.
            var waitTimeAfter = 2f + 0.6f * availWow.Count;
            seq.AppendInterval(waitTimeAfter);

            var textSeq = DOTween.Sequence();
            foreach (var objWow in availWow)
            {
                // Joining puts every text fade at the start of textSeq, so they all play together.
                textSeq.Join(objWow.TextDisappear());
            }

            seq.Append(textSeq);

            foreach (var objWow in availWow)
            {
                // Each flight joins at the start of textSeq and overlaps the fades. Its own delay,
                // set by the TextDisappear call above, holds it back until the text is gone.
                seq.Join(objWow.FlyToTarget());
            }
            seq.Append(interfaceBlackout.DOFade(0f, 0.5f));
            seq.AppendCallback(() => { interfaceBlackout.gameObject.SetActive(false); });

            return seq;
        }

        public List<ObjectiveIcon> GetObjsIcons()
        {
            var list = new List<ObjectiveIcon>();
            // Without includeInactive, inactive widgets are skipped, so hidden objectives give no
            // icon.
            var widgets = GetComponentsInChildren<ObjWidget>();
            for (var i = 0; i < widgets.Length; i++)
            {
                list.Add(widgets[i].GetIcon());
            }
            return list;
        }
    }
}
