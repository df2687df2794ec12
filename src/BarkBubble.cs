/*
 * Shows a text bubble pinned to a given transform through a CanvasPin component, optionally
 * pausing the game while visible. Play stores the pause flag before activating the object so
 * OnEnable can read it; Hide only fires the animator's Disappear trigger.
 */
using UnityEngine;

using TMPro;
using EvbeRo.State;

// distpaces a text bubble on the specified pindrop point via the CanvasPin component
public class BarkBubble : MonoBehaviour
{
    public TMP_Text text;
    protected Animator animator;
    protected bool pause;

    public void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void Play(Transform point, string text, bool pause = false)
    {
        GetComponent<EvbeRo.UI.CanvasPin>().pinnedTo = point;
        this.text.text = text;
        this.pause = pause;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        animator.SetTrigger("Disappear");
    }

    public void OnEnable()
    {
        if(pause)
        {
            StateController<PauseController>.Instance.PauseBy(this);
        }
    }

    public void OnDisable()
    {
        // Reads the current flag, so it must still match the value used at enable for PauseBy and
        // UnpauseBy to pair.
        if(pause)
        {
            StateController<PauseController>.Instance.UnpauseBy(this);
        }
    }
}
