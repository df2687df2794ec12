/*
 * Per-servant-role queue of Interactable tasks with numbered on-screen markers, one queue per
 * role, kept in a static registry. Enqueue adds to the back up to maxQueueSize, counting the
 * active task. PopNextTask moves the head into activeTask, and OnTaskEnded clears it again. Cancel
 * removes a task and can swap an active task for a placeholder so the servant working on it is
 * redirected. Every change redraws the markers, with the active task first.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using EvbeRo.UI;
using TMPro;
using UnityEngine;

namespace EvbeRo.Game
{
    using BehaviorDesigner.Runtime;
    using UnityEngine.Events;
    using UI;

    public class TaskQueue : MonoBehaviour
	{
		public class TaskEndedEvent : UnityEvent<Interactable, Servant, TaskStatus> { };
		protected static Dictionary<Servant.Role, TaskQueue> Instances = new Dictionary<Servant.Role, TaskQueue>();

		public static TaskQueue GetInstance(Servant.Role role)
		{
			if (!Instances.ContainsKey(role))
				return null;
			return Instances[role];
		}

		public int maxQueueSize = 3;
		public Servant.Role servantRole;
		public GameObject markerPrefab;
        public Sprite[] specialSprites;
		public TaskEndedEvent OnTaskEnded = new TaskEndedEvent();
		protected LinkedList<Interactable> queue = new LinkedList<Interactable>();
		protected GameObject[] markers;
		protected Dictionary<Interactable, int> priorityMap;
		protected Interactable activeTask;

		private void Awake()
		{
			// A second queue for the same role replaces the first after the warning.
			if (Instances.ContainsKey(servantRole))
				Debug.LogWarning("Only one " + typeof(TaskQueue) + " for every sevant role should exist in a scene");
			Instances[servantRole] = this;
			OnTaskEnded.AddListener(OnTaskEnd);
			// Markers are built once here, and the prefab itself is then hidden.
			markers = new GameObject[maxQueueSize + 1];
			Transform parent = HintController.Instance.transform;
			for (int i = 0; i < maxQueueSize + 1; i++)
			{
				markers[i] = Instantiate(markerPrefab);
				markers[i].transform.SetParent(parent, true);
				markers[i].SetActive(false);
			}
			markerPrefab.SetActive(false);
			priorityMap = new Dictionary<Interactable, int>(maxQueueSize * 2);
		}

		private void OnDestroy()
		{
			foreach (var task in queue)
			{
				task.isQueued = false;
			}
			// Leaves a null entry that ClearAll skips.
			Instances[servantRole] = null;
		}

		public bool IsEmpty()
		{
			return queue.Count <= 0;
		}

		public bool Enqueue(Interactable task)
		{
			// With maxQueueSize 3, one active task and two queued ones, the count reaches 3 and
			// the new task is rejected. Each idle marker then plays its shake animation instead.
			if (queue.Count + (activeTask == null ? 0 : 1) >= maxQueueSize)
			{
				foreach (var marker in markers)
				{
					var animation = marker.GetComponent<Animation>();
					if (animation && !animation.isPlaying)
						animation.Play("shake");
				}
				return false;
			}
			queue.AddLast(task);
			UpdateMarkers(task);
			return true;
		}

		public bool Cancel(Interactable task, bool replaceActive = false)
		{
			bool removed = false;
			// A task can be queued more than once, so every copy is removed.
			while (queue.Contains(task))
			{
				removed = true;
				queue.Remove(task);
			}
			// The replacement is a FailedInteractable on a new object at the task's position, with
			// a child object copying the marker position, so the marker and the servant's route
			// stay where they were.
			if (task == activeTask && replaceActive)
			{
				GameObject dummy = new GameObject("taskDummy");
				dummy.transform.position = task.transform.position;
				activeTask = dummy.AddComponent<FailedInteractable>();
				if (task.markerTransform)
				{
					GameObject dummyMarker = new GameObject("markerTransform");
					dummyMarker.transform.parent = dummy.transform;
					dummyMarker.transform.position = task.markerTransform.position;
					activeTask.markerTransform = dummyMarker.transform;
				}
				// The servant whose current task was cancelled gets the dummy as its current and
				// next task. Its walker target moves to the dummy if it pointed at the task.
				var servant = System.Array.Find(FindObjectsOfType<Servant>(), s => s.CurrentTask == task);
				servant.CurrentTask = activeTask;
				servant.LogicBehavior.SetVariableValue("nextTask", activeTask.gameObject);
				var targetTransform = servant.GetComponent<PersonWalker>().behaviorTree.GetVariable("targetTransform") as SharedTransform;
				if (targetTransform.Value == task.transform)
				{
					targetTransform.Value = dummy.transform;
				}
				removed = true;
			}
			if (removed)
				UpdateMarkers();
			return removed;
		}

		public Interactable PopNextTask()
		{
			// Expects a non-empty queue, since First is null when the queue is empty.
			activeTask = queue.First.Value;
			queue.RemoveFirst();
			return activeTask;
		}

		public void Clear()
		{
			// Leaves activeTask in place; only waiting tasks are dropped.
			foreach (var task in queue)
			{
				task.isQueued = false;
			}
			queue.Clear();
			UpdateMarkers();
		}

		public static void ClearAll()
		{
			foreach (var instance in Instances)
			{
				// A destroyed queue leaves a null entry; there is nothing of it to clear.
				if (instance.Value)
					instance.Value.Clear();
			}
		}

		protected void OnTaskEnd(Interactable task, Servant servant, TaskStatus status)
		{
			if (task == activeTask)
			{
				activeTask = null;
			}
			UpdateMarkers();
		}

		protected void UpdateMarkers(Interactable wobble = null)
		{
            // Markers go to the active task first, then to the queue in order, and priorityMap
            // gives each distinct task a single marker index.
            priorityMap.Clear();
            int dupes = 0;
            int i = 0;
            GameObject marker;

            System.Func<Interactable, GameObject> addmarker = (task) =>
            {
                // A repeated task reuses its marker and gains a "+position" suffix, and dupes
                // shifts later tasks down so the markers stay packed. For example, with a queue of
                // A, B, A and no active task, A gets marker 0 reading "1", B gets marker 1 reading
                // "2", and the second A makes marker 0 read "1+3".
                if (priorityMap.ContainsKey(task))
                {
                    marker = markers[priorityMap[task]];
                    var text = marker.GetComponentInChildren<TMP_Text>();
                    if (text)
                        text.text += "+" + (i + 1);
                    dupes++;
                } else
                {
                    priorityMap[task] = i - dupes;
                    marker = markers[i - dupes];
                    marker.SetActive(true);
                    //position markers
                    var canvasPin = marker.GetComponent<CanvasPin>();
                    if ( canvasPin )
                    {
                        canvasPin.pinnedTo = task.markerTransform ? task.markerTransform : task.transform;
                        canvasPin.UpdatePosition();
                    }
                    else
                    {
                        var pos = task.markerTransform ? task.markerTransform.position : task.transform.position;
                        pos = Camera.main.WorldToViewportPoint(pos);
                        marker.transform.position = CommonStarter<LevelController>.Instance.stageUI.UICamera.ViewportToWorldPoint(pos);
                    }
                    //update text on markers
                    var textChild = marker.GetComponentInChildren<TMP_Text>();
                    if (textChild)
                        textChild.text = (i + 1).ToString();
                    // Only the marker of the task just enqueued plays the wobble animation.
                    if (task == wobble)
                        marker.GetComponent<Animation>().Play("wobble");

                    // Special sprites follow the position count i, not the marker index.
                    if (specialSprites.Length > i && specialSprites[i] != null)
                    {
                        var image = marker.GetComponent<UnityEngine.UI.Image>();
                        image.sprite = specialSprites[i];
                        image.SetNativeSize();
                    }
                }
                i++;
                return marker;
		    };
		    if (activeTask)
		    {
                addmarker(activeTask);
		    }
		    foreach (var task in queue)
		    {
                addmarker(task);
			}
		    // Markers from the first unused index on are hidden and their rotation is reset.
		    for (int si = i - dupes; si < markers.Length; si++)
		    {
                markers[si].transform.rotation = Quaternion.identity;
                markers[si].SetActive(false);
		    }

		}
	};
}
