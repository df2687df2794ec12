/*
 * Plays the "fireworks" clip on the target's Animation, which Start caches, whenever PlayAnim is
 * called.
 */
using UnityEngine;

public class actites : MonoBehaviour
{
    public GameObject target;
    Animation animation;
    // Use this for initialization
    void Start()
    {
        animation = target.GetComponent<Animation>();
    }

    public void PlayAnim()
    {
        animation.Play("fireworks");
        Debug.Log("Play");
    }
}
