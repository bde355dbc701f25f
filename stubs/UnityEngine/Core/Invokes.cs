// Part of the engine stand-in: MonoBehaviour.Invoke / InvokeRepeating timers (scaled time).
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Invokes
    {
        sealed class Entry
        {
            public MonoBehaviour Owner;
            public string Name;
            public float Time;
            public float Rate;
            public bool Cancelled;
        }

        static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Reset() { s_Entries.Clear(); }

        public static void Add(MonoBehaviour owner, string name, float delay, float rate)
        {
            Entry e = new Entry();
            e.Owner = owner;
            e.Name = name;
            e.Time = UnityEngine.Time.time + delay;
            e.Rate = rate;
            s_Entries.Add(e);
        }

        public static void Cancel(MonoBehaviour owner, string name)
        {
            foreach (Entry e in s_Entries)
            {
                if (ReferenceEquals(e.Owner, owner) && (name == null || e.Name == name)) e.Cancelled = true;
            }
            s_Entries.RemoveAll(e => e.Cancelled);
        }

        public static bool IsInvoking(MonoBehaviour owner, string name)
        {
            foreach (Entry e in s_Entries)
            {
                if (ReferenceEquals(e.Owner, owner) && !e.Cancelled && (name == null || e.Name == name)) return true;
            }
            return false;
        }

        // Calls the invokes that are due; invokes of destroyed objects are dropped.
        public static void Run()
        {
            if (s_Entries.Count == 0) return;
            float now = UnityEngine.Time.time;
            foreach (Entry e in s_Entries.ToArray())
            {
                if (e.Cancelled) continue;
                if (e.Owner.m_Destroyed)
                {
                    e.Cancelled = true;
                    continue;
                }
                if (e.Time > now || !e.Owner.gameObject.activeInHierarchy) continue;
                // A rate of zero or less turns the entry into a one-shot call here, whereas
                // Unity's InvokeRepeating throws when the repeat rate is not above 0.00001.
                if (e.Rate > 0f) e.Time += e.Rate;
                else e.Cancelled = true;
                MethodInfo m = null;
                foreach (MethodInfo c in Messages.Methods(e.Owner.GetType(), e.Name))
                {
                    if (c.GetParameters().Length == 0)
                    {
                        m = c;
                        break;
                    }
                }
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Name + " couldn't be called.");
                    e.Cancelled = true;
                    continue;
                }
                Messages.Invoke(m, e.Owner, null);
            }
            s_Entries.RemoveAll(e => e.Cancelled);
        }
    }
}
