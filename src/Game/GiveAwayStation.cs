/*
 * Hands items to the guest at the front of a queue by feeding them to that guest's item order;
 * nothing happens unless the current guest has an OrderItem, and only then does the pooled
 * overload take an object from the pool.
 */
using UnityEngine;
using EvbeRo.Game.Routines;

namespace EvbeRo.Game
{
    public class GiveAwayStation : MonoBehaviour
    {
        public GuestQueue queue;

        public void GiveAway(string item)
        {
            var guest = queue.current ? queue.current.GetComponent<Guest>() : null;
            if (guest && guest.order != null && guest.order is OrderItem)
            {
                (guest.order as OrderItem).OnItemReceived(item);
            }
        }

        public void GiveAway(ObjectPool pool)
        {
            var guest = queue.current ? queue.current.GetComponent<Guest>() : null;
            if (guest && guest.order != null && guest.order is OrderItem)
            {
                var item = pool.Get().GetComponent<Item>();
                var go = item.gameObject;

                // A balloon stays visible: it is parented to a fresh copy of the guest's item slot
                // whose Spine BoneFollower tracks position but not rotation or depth.
                if (item.GetComponent<Balloon>() != null)
                {
                    item.gameObject.SetActive(true);

                    //connect to the guest
                    var itemTarget = Instantiate(guest.itemSlot.gameObject, 
                        guest.itemSlot.transform.parent);
                    var follower = itemTarget.GetComponent<Spine.Unity.BoneFollower>();
                    follower.followBoneRotation = false;
                    follower.followZPosition = false;
                    follower.transform.localRotation = Quaternion.identity;

                    item.transform.parent = follower.transform;
                    item.transform.localRotation = Quaternion.identity;
                    item.transform.localPosition = Vector3.zero;

                    (guest.order as OrderItem).OnItemReceived(item.type);

                    // Destroying the Item component rather than its GameObject leaves the balloon
                    // attached to the guest while dropping its item behaviour.
                    Destroy(item);
                }
                else
                {
                    (guest.order as OrderItem).OnItemReceived(item.type, item);
                }

                // The Hint is removed so the handed-over object is no longer found as a hint
                // target.
                var hint = go.GetComponent<Hint>();
                if (hint != null) Destroy(hint);
            }
        }
    }
}
