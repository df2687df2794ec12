/*
 * Keeps the TMP_Text on the same object showing the translation of id: it is filled on enable, on
 * each Id assignment and on every Settings_LanguageChange while enabled, and an empty id leaves
 * the text as it is.
 */
using EvbeRo.Events;
using EvbeRo.State;
using TMPro;
using UnityEngine;

namespace EvbeRo.UI
{
    /// <summary>
    /// A text that shows LocaleController's translation of its Id, again on each language change.
    /// </summary>
    public class LocaleText : MonoBehaviour
    {
        [SerializeField]
        private string id;

        public string Id
        {
            set
            {
                id = value;
                UpdateText();
            }
        }

        void OnEnable()
        {
            EventManager.Subscribe<Settings_LanguageChange>(this, OnLangChange);
            // This refresh also catches up on a language change made while the component was
            // disabled.
            UpdateText();
        }

        void OnDisable()
        {
            EventManager.Unsubscribe<Settings_LanguageChange>(OnLangChange);
        }

        void OnLangChange(Settings_LanguageChange e)
        {
            UpdateText();
        }

        void UpdateText()
        {
            if (!string.IsNullOrEmpty(id))
                GetComponent<TMP_Text>().text = LocaleController.Instance.Trans(id);
        }
    }
}
