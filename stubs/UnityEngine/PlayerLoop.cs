// Stand-in for Unity's player loop, not Unity's code: the loaded scene's objects, Awake and Start,
// coroutines, and frames of a fixed Time.deltaTime in game time that a host program runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double due;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> unstarted = new List<MonoBehaviour>();
        static readonly List<Routine> routines = new List<Routine>();
        static double now;

        /// <summary>
        /// Replaces the scene with these roots and their children, whose fields the host has set as
        /// the scene file would; then every Awake runs.
        /// </summary>
        public static void Load(params GameObject[] roots)
        {
            objects.Clear();
            unstarted.Clear();
            routines.Clear();
            now = 0;
            foreach (var behaviour in roots.SelectMany(Register).ToList())
            {
                Call(behaviour, "Awake");
            }
        }

        /// <summary>An object made by Instantiate joins the scene and runs its Awake at once.</summary>
        internal static void Add(GameObject gameObject)
        {
            foreach (var behaviour in Register(gameObject).ToList())
            {
                Call(behaviour, "Awake");
            }
        }

        static IEnumerable<MonoBehaviour> Register(GameObject gameObject)
        {
            objects.Add(gameObject);
            var behaviours = gameObject.components.OfType<MonoBehaviour>().ToList();
            unstarted.AddRange(behaviours);
            return behaviours.Concat(gameObject.transform.children.ToList().SelectMany(c => Register(c.gameObject)));
        }

        /// <summary>One frame: Start for each object that has not had it, then the coroutines that are due.</summary>
        public static void Frame()
        {
            now += Time.deltaTime;
            while (unstarted.Count > 0)
            {
                var behaviour = unstarted[0];
                unstarted.RemoveAt(0);
                Call(behaviour, "Start");
            }
            foreach (var routine in routines.ToList())
            {
                // A small margin, so that a wait of n frames' time is not put off by rounding.
                if (routines.Contains(routine) && routine.due <= now + 1e-6)
                {
                    Resume(routine);
                }
            }
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0; i--)
            {
                Frame();
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Resume(new Routine { owner = owner, body = body });
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            routines.RemoveAll(r => r.owner == owner && r.body == body);
        }

        static void Resume(Routine routine)
        {
            routines.Remove(routine);
            try
            {
                if (!routine.body.MoveNext()) return;
            }
            catch (Exception e)
            {
                // As in Unity, an exception ends the coroutine and is logged.
                Debug.LogError(e);
                return;
            }
            routine.due = now + (routine.body.Current is WaitForSeconds wait ? wait.seconds : 0);
            routines.Add(routine);
        }

        static void Call(MonoBehaviour behaviour, string message)
        {
            behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public static class Time
    {
        public static float deltaTime { get { return 0.02f; } }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
