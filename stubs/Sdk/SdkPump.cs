// Stand-in plumbing for the SDK stand-ins: a hidden object that runs SDK callbacks on the main loop in a later frame (waiting for background work, so runs stay deterministic).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Stubs
{
    public class SdkPump : MonoBehaviour
    {
        struct Item
        {
            public int frame, gen;
            public Action action;
            public Task task;
        }

        static readonly object gate = new object();
        static readonly List<Item> queue = new List<Item>();
        static SdkPump instance;
        static int generation;

        public static int Generation { get { lock (gate) { return generation; } } }

        public static void Ensure()
        {
            if (instance != null) return;
            lock (gate)
            {
                generation++;
                queue.Clear();
            }
            var go = new GameObject("[SdkPump]");
            instance = go.AddComponent<SdkPump>();
            DontDestroyOnLoad(go);
        }

        public static void Post(Action action)
        {
            Ensure();
            lock (gate) queue.Add(new Item { frame = Time.frameCount, gen = generation, action = action });
        }

        public static void PostAfter(Task task, Action action)
        {
            Ensure();
            lock (gate) queue.Add(new Item { frame = Time.frameCount, gen = generation, action = action, task = task });
        }

        void Update()
        {
            int now = Time.frameCount;
            List<Item> due = new List<Item>();
            lock (gate)
            {
                for (int i = 0; i < queue.Count; i++)
                {
                    Item it = queue[i];
                    if (it.gen != generation) { queue.RemoveAt(i--); continue; }
                    if (it.frame < now) { due.Add(it); queue.RemoveAt(i--); }
                }
            }
            foreach (Item it in due)
            {
                try
                {
                    if (it.task != null) it.task.Wait(TimeSpan.FromSeconds(120));
                    it.action();
                }
                catch (Exception e) { Debug.LogError("SdkPump callback failed: " + e); }
            }
        }

        void OnDestroy()
        {
            if (instance != this) return;
            instance = null;
            lock (gate)
            {
                generation++;
                queue.Clear();
            }
        }
    }
}
