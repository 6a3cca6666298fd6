/*
 * Runs cutscene coroutines on a lazily created singleton and tracks whether any of them is still
 * active. AddTask wraps each coroutine in a TaskState and raises CutscenePlayEvent when the first
 * one starts. TaskEnd raises CutsceneEndEvent once the list empties, and ClearTask stops
 * everything and raises the end event itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace NorbeVex
{

    public class CutsceneManager : MonoBehaviour
    {
        private static CutsceneManager m_instance;

        public static CutsceneManager Instance
        {
            get
            {
                // The instance is created on first access and kept across scene loads, so running
                // tasks survive scene changes.
                if (m_instance == null)
                {
                    GameObject go = new GameObject("CutsceneManager");
                    DontDestroyOnLoad(go);
                    m_instance = go.AddComponent<CutsceneManager>();
                }

                return m_instance;
            }
        }

        List<TaskState> taskList = new List<TaskState>();
        public bool IsCutSceneRunning { get; set; }

        public void ClearTask()
        {
            for (int i = 0; i < taskList.Count; i++)
            {
                // Stop only sets a flag. Each wrapper exits at its next resume and still fires
                // Finished, which runs any callback and then TaskEnd. IsCutSceneRunning is already
                // false by then, so no second end event is raised.
                taskList[i].Stop();
            }
            taskList.Clear();
            if (IsCutSceneRunning)
            {
                IsCutSceneRunning = false;
                EventDispatcher.Instance.Raise(new CutsceneEndEvent());
            }
        }

        public void AddTask(IEnumerator co, Action callback = null)
        {
            if (!IsCutSceneRunning)
            {
                EventDispatcher.Instance.Raise(new CutscenePlayEvent());
                IsCutSceneRunning = true;
            }
            TaskState taskState = new TaskState(co);
            if (callback != null)
            {
                // Subscribed before TaskEnd, so the callback runs before any end event.
                taskState.Finished += (TaskState x) => { callback(); };
            }
            taskState.Finished += TaskEnd;
            // The task is listed before Start because StartCoroutine runs the wrapper up to its
            // first yield at once. A null or empty coroutine finishes right there, and TaskEnd
            // must find it in the list.
            taskList.Add(taskState);
            taskState.Start();
        }

        void TaskEnd(TaskState ts)
        {
            taskList.Remove(ts);
            if (taskList.Count == 0 && IsCutSceneRunning)
            {
                IsCutSceneRunning = false;
                EventDispatcher.Instance.Raise(new CutsceneEndEvent());
            }
        }
        public class TaskState
        {
            public delegate void FinishedHandler(TaskState ts);
            public event FinishedHandler Finished;
            IEnumerator coroutine;
            bool running;
            public bool Running
            {
                get { return running; }
            }

            public TaskState(IEnumerator c)
            {
                coroutine = c;
            }

            public void Start()
            {
                running = true;
                Instance.StartCoroutine(CallWrapper());
            }

            public void Stop()
            {
                running = false;
            }

            /// <summary>
            /// Steps the wrapped enumerator by hand so that Stop can end it between steps. Finished
            /// fires whether the enumerator ran out or was stopped.
            /// </summary>
            IEnumerator CallWrapper()
            {
                IEnumerator e = coroutine;
                while (running)
                {
                    if (e != null && e.MoveNext())
                        yield return e.Current;
                    else
                        running = false;
                }
                if (Finished != null)
                    Finished(this);
            }
        }
    }

    public class CutscenePlayEvent : Event { }

    public class CutsceneEndEvent : Event { }

}
