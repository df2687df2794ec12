/*
 * Plans paths with a NavMeshAgent that no longer moves the transform, and keeps the Movement
 * behavior tree's room and floor variables current. Rooms report entry and exit, and the walker
 * keeps them in entry order so the latest room still occupied is current; a room change can change
 * floor, which moves the whole hierarchy to the floor's layer and limits the agent to that floor's
 * area. SetDestination turns a waypoint, room, floor or other transform into a target and floor,
 * and WarpTo teleports onto the nav mesh.
 */
using EvbeRo.Events;
using EvbeRo.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;
using Spine;
using Spine.Unity;
using Spine.Unity.AnimationTools;
using BehaviorDesigner.Runtime;

namespace EvbeRo.Game
{
    [SelectionBaseAttribute]
    public class PersonWalker : MonoBehaviour
    {
        /// <summary>
        /// WarpTo also uses this as the search radius for a nav mesh point.
        /// </summary>
        public float speed = 4.0f;
        public bool isPaused = false;
        float _currentSpeed;
        [HideInInspector] public float velocity;

        /// <summary>
        /// Rooms the person is inside, in order of entry; the last entry is the current room.
        /// </summary>
        LinkedList<RoomBase> _roomList = new LinkedList<RoomBase>();
        public Transform target;
        public RoomBase currentRoom;
        public Floor currentFloor;
        public Floor targetFloor;
        Transform _targetMarker;
        NavMeshAgent navAgent;
        [HideInInspector] public BehaviorTree behaviorTree;
        [HideInInspector] public SharedTransform room;
        [HideInInspector] public SharedTransform floor;
        /// <summary>
        /// Holds the collider a random destination was picked in, or null when the destination was
        /// used as given.
        /// </summary>
        [HideInInspector] public BoxCollider rerollOnPartial;
        [HideInInspector] public Animator characterAnimator;

        /// <summary>
        /// The scale at Awake counts as facing left; its mirror on x counts as facing right.
        /// </summary>
        Vector3 localScaleLeft;

        public float CurrentSpeed
        {
            get
            {
                return _currentSpeed;
            }
            set
            {
                _currentSpeed = value;
                if (characterAnimator)
                {
                    characterAnimator.SetFloat("Speed", _currentSpeed);
                }
            }
        }

        void Awake()
        {
            // Find behavior tree
            behaviorTree = System.Array.Find(GetComponents<BehaviorTree>(), (tree) => { return tree.BehaviorName == "Movement"; });
            // Requires a tree named Movement; its room and floor variables are kept so the walker
            // can write them directly.
            behaviorTree.SetVariableValue("self", gameObject);
            room = behaviorTree.GetVariable("room") as SharedTransform;
            floor = behaviorTree.GetVariable("floor") as SharedTransform;

            navAgent = GetComponent<NavMeshAgent>();
            // With updatePosition and updateRotation off, the agent only plans; the transform must
            // be moved separately, as WarpTo does.
            navAgent.updatePosition = false;
            navAgent.updateRotation = false;
            navAgent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
            characterAnimator = GetComponentInChildren<Animator>();
            localScaleLeft = transform.localScale;

            InitFloor();
        }

        private void InitFloor()
        {
            var f = Floor.GetFloorFor(transform);
            if (floor.Value == null)
            {
                floor.Value = f.transform;
            }
            ChangeFloor(f);
        }

        public void ChangeFloor(Floor f)
        {
            // Returns early on the same floor, so layers and the area mask are rebuilt only on a
            // real change.
            if (currentFloor == f) return;
            var transforms = GetComponentsInChildren<Transform>();
            this.gameObject.layer = f.gameObject.layer;
            currentFloor = f;
            floor.Value = f.transform;
            foreach (var t in transforms)
                t.gameObject.layer = gameObject.layer;

            // The area mask is a bit field: if the floor's area has index 3, the mask is 1 << 3 =
            // 8. Servants also get servants_only; at index 4 that makes 8 | 16 = 24.
            navAgent.areaMask = 1 << NavMesh.GetAreaFromName(f.navigationArea);
            if (GetComponent<Servant>())
            {
                navAgent.areaMask = navAgent.areaMask | 1 << NavMesh.GetAreaFromName("servants_only");
            }
        }

        void ChangeRoom(RoomBase room)
        {
            // Set room if its new
            if (room != null && this.currentRoom != room)
            {
                currentRoom = room;
                this.room.Value = room.transform;
                // Change current floor if it's not
                if (room.floor != null)
                {
                    ChangeFloor(room.floor);
                }
            }
        }

        

        public Transform SetRandomDestination(BoxCollider col)
        {
            if (!_targetMarker)
            {
                // Created once and reused, so every returned reference follows the latest random
                // point.
                _targetMarker = new GameObject(gameObject.name + "_marker").transform;
            }

            _targetMarker.transform.parent = col.transform;
            // Each axis is picked uniformly between the bounds; for x bounds 2 to 6 and a random
            // value of 0.25, x is 3.
            _targetMarker.position = new Vector3(
                Mathf.Lerp(col.bounds.min.x, col.bounds.max.x, UnityEngine.Random.value),
                Mathf.Lerp(col.bounds.min.y, col.bounds.max.y, UnityEngine.Random.value),
                Mathf.Lerp(col.bounds.min.z, col.bounds.max.z, UnityEngine.Random.value));
            return _targetMarker;
        }

        public void OnRoomEnter(RoomBase room)
        {
            // Re-entering a listed room keeps its place in the list, but the entered-room event is
            // still sent.
            if (!_roomList.Contains(room))
            {
                _roomList.AddLast(room);
                ChangeRoom(_roomList.Last.Value);
            }
            behaviorTree.SendEvent<object>("entered-room", room.transform);
        }

        public void OnRoomExit(RoomBase room)
        {
            if (_roomList.Contains(room))
            {
                _roomList.Remove(room);
                // When no room remains, currentRoom and the room variable keep the last room left.
                if (_roomList.Last != null)
                {
                    ChangeRoom(_roomList.Last.Value);
                }
            }
        }

        public bool IsInsideRoom(RoomBase room)
        {
            return _roomList.Contains(room);
        }

        /// <summary>
        /// Facing right mirrors the stored scale on x and moves the bubble pin to negative local x;
        /// facing left restores both.
        /// </summary>
        public void Face(bool left)
        {
            if (!left)
            {
                transform.localScale = Vector3.Scale(localScaleLeft, new Vector3(-1, 1, 1));
                var bubblePin = GetComponent<Character>().bubblePin;
                if (bubblePin)
                {
                    bubblePin.localPosition = new Vector3(Mathf.Abs(bubblePin.localPosition.x) * - 1, bubblePin.localPosition.y, bubblePin.localPosition.z);
                }
            }
            else
            {
                transform.localScale = localScaleLeft;
                var bubblePin = GetComponent<Character>().bubblePin;
                if (bubblePin)
                {
                    bubblePin.localPosition = new Vector3(Mathf.Abs(bubblePin.localPosition.x), bubblePin.localPosition.y, bubblePin.localPosition.z);
                }
            }
        }
        public bool IsFacingLeft
        {
            get { return transform.localScale.x == localScaleLeft.x; }
        }

        public Transform SetDestination(Transform targetTransform, out Floor targetFloor) {
            rerollOnPartial = null;
            Transform dest = targetTransform;

            // Checked in order: waypoint, room, floor, a floor above, then a lookup by position;
            // only rooms and floors are swapped for a random point.
            if (dest.GetComponent<Waypoint>())
            {
                targetFloor = dest.GetComponent<Waypoint>().floor;
            } else if (dest.GetComponent<RoomBase>())
            {
                targetFloor = dest.GetComponent<RoomBase>().floor;
                var col = dest.GetComponent<BoxCollider>();
                dest = SetRandomDestination(col);
                rerollOnPartial = col;
            }
            else if (dest.GetComponent<Floor>())
            {
                targetFloor = dest.GetComponent<Floor>();
                var rooms = dest.GetComponentsInChildren<RoomBase>();
                // Picks a child room at random; with 3 rooms, the index is 0, 1 or 2.
                var col = rooms[UnityEngine.Random.Range(0, rooms.Length)].GetComponent<BoxCollider>();
                dest = SetRandomDestination(col);
                rerollOnPartial = col;
            }
            else if (dest.GetComponentInParent<Floor>())
            {
                targetFloor = dest.GetComponentInParent<Floor>();
            }
            else
            {
                targetFloor = Floor.GetFloorFor(dest);
            }

            this.targetFloor = targetFloor;
            return dest;
        }

        public void WarpTo(Vector3 destination, Floor floor = null)
        {
            if (floor == null) floor = Floor.GetFloorFor(destination);
            NavMeshHit hit;
            // Samples within speed units on the floor's area only; on failure nothing moves and an
            // error is logged.
            if (NavMesh.SamplePosition(destination, out hit, speed, 1 << NavMesh.GetAreaFromName(floor.navigationArea)))
            {
                ChangeFloor(floor);
                // The agent gets the sampled point while the transform gets the exact destination,
                // since the agent no longer moves the transform.
                navAgent.Warp(hit.position);
                transform.position = destination;
            }
            else
            {
                Debug.LogError("Failed to warp " + name + " to " + destination + ": too far from nav mesh!");
            }
        }
    }
}
