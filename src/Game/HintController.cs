/*
 * Singleton that shows hints: for a hint text it pings every active Hint object carrying that
 * text, and optionally shows a cloud with a matching icon over a character. Hint components add
 * and remove themselves in pingHints and raise OnHintAdded, which the item consumer notifier
 * listens to.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace EvbeRo.Game
{
    public class HintController : MonobehSingleton<HintController>
    {
        public ObjectPool pings;
        public ObjectPool clouds;

        public HashSet<Hint> pingHints = new HashSet<Hint>();

        public class OnHintAddedEvent : UnityEvent<string> { }
        public OnHintAddedEvent OnHintAdded = new OnHintAddedEvent();

        public static void Show(string hint, Character character = null)
        {
            // Returns quietly when there is no controller instance.
            if (!HintController.Instance)
            {
                return;
            }

            foreach (var o in HintController.Instance.pingHints)
            {
                if (o.isActiveAndEnabled && o.hint == hint)
                    HintController.Instance.ShowPing(o.gameObject);
            }

            if (character)
            {

                HintController.Instance.ShowCloud(character, hint);
            }
        }

        public void ShowPing(GameObject target)
        {
            var instance = pings.Get();

            //convert to canvas space
            var interactable = target.GetComponent<Interactable>();

            // The ping sits on the interactable's marker when there is one, else on the target
            // itself; the point passes through viewport coordinates so the main camera's view
            // lines up with the UI camera.
            var pos = (interactable && interactable.markerTransform ? interactable.markerTransform.transform : target.transform).position;
            pos = Camera.main.WorldToViewportPoint(pos);
            instance.transform.position = LevelController.Instance.stageUI.UICamera.ViewportToWorldPoint(pos);

            instance.SetActive(true);
        }

        public void ShowCloud(Character character, string hint)
        {
            var instance = clouds.Get();

            var canvasPin = instance.GetComponent<UI.CanvasPin>();
            canvasPin.pinnedTo = character.bubblePin;
            instance.transform.Find("content").GetComponent<Image>().sprite = GetCloudIcon(hint);

            Sound.Play(Utils.AudioEvent.ErrorFullHands);
            
            instance.SetActive(true);
        }

        protected Sprite GetCloudIcon(string hint)
        {
            var customHints = HotelConfig.Instance.customHints;
            var itemTypes = HotelConfig.Instance.itemTypes;

            // Custom hint icons take precedence over item type icons; with neither, the cloud gets
            // a null sprite.
            if (customHints.ContainsKey(hint))
            {
                return customHints[hint];
            }

            if (itemTypes.ContainsKey(hint))
            {
                return itemTypes[hint].icon;
            }

            return null;
        }
    }
}
