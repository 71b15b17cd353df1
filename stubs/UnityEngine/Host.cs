// Stand-in for the Unity engine, which cannot run here: the host side that the example and the
// tests drive. It runs frames of a fixed step, sends the engine's messages, runs coroutines, holds
// the registered assets and the input for the next frame, and resets the world.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 60;

        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();

        private static readonly List<Routine> Routines = new List<Routine>();
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();
        private static int frameCount;
        private static double clock;
        private static bool inFrame, atEndOfFrame;

        private sealed class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public int ResumeFrame;
            public double ResumeTime;
            public bool AtEndOfFrame, Stopped;
        }

        #region Driving

        /// <summary>
        /// One frame: Start where due, Update, coroutines, OnPreRender, then the coroutines that
        /// wait for the end of the frame. The input set for this frame is cleared after it.
        /// </summary>
        public static void Step()
        {
            frameCount++;
            clock += FrameTime;
            Time.time = (float)clock;
            inFrame = true;

            var behaviours = ActiveComponents().OfType<Behaviour>().ToList();
            foreach (var behaviour in behaviours)
                if (!behaviour.started && Live(behaviour))
                {
                    behaviour.started = true;
                    if (Send(behaviour, "Start") is IEnumerator routine)
                        StartCoroutine((MonoBehaviour)behaviour, routine);
                }

            foreach (var behaviour in behaviours)
                if (behaviour.started && Live(behaviour))
                    Send(behaviour, "Update");

            Resume(r => !r.AtEndOfFrame && frameCount >= r.ResumeFrame && clock >= r.ResumeTime);

            foreach (var behaviour in behaviours)
                if (Live(behaviour))
                    Send(behaviour, "OnPreRender");

            atEndOfFrame = true;
            Resume(r => r.AtEndOfFrame && frameCount >= r.ResumeFrame);
            inFrame = atEndOfFrame = false;
            Input.Clear();
        }

        public static void Run(float seconds)
        {
            var frames = Math.Round(seconds / FrameTime);
            for (var i = 0; i < frames; i++)
                Step();
        }

        /// <summary>
        /// Destroys every object and clears the assets, input, time and shader globals.
        /// </summary>
        public static void Reset()
        {
            foreach (var root in SceneObjects.Where(o => o.transform.parent == null).ToList())
                Object.Destroy(root);

            SceneObjects.Clear();
            Routines.Clear();
            Resources.Assets.Clear();
            Shader.Globals.Clear();
            Input.Clear();
            Application.isEditor = false;
            frameCount = 0;
            clock = 0;
            Time.time = 0;
        }

        /// <summary>
        /// What Resources.Load finds under the name. A GameObject becomes a prefab: it leaves the
        /// scene and gets no messages.
        /// </summary>
        public static void RegisterAsset(string name, Object asset)
        {
            Resources.Assets[name] = asset;

            if (asset is GameObject prefab)
                foreach (var part in prefab.transform.Tree())
                {
                    part.gameObject.isAsset = true;
                    SceneObjects.Remove(part.gameObject);
                }
        }

        public static void PressKey(KeyCode key)
        {
            Input.KeysDown.Add(key);
        }

        public static void MoveMouse(float x, float y)
        {
            Input.MouseX = x;
            Input.MouseY = y;
        }

        public static void HoldMouseButton(int button)
        {
            Input.Buttons.Add(button);
        }
        #endregion

        internal static IEnumerable<Component> ActiveComponents()
        {
            return SceneObjects.Where(o => o.activeInHierarchy).SelectMany(o => o.components);
        }

        #region Messages

        internal static void Activate(GameObject gameObject)
        {
            foreach (var part in gameObject.transform.Tree())
                if (part.gameObject.activeInHierarchy)
                    foreach (var behaviour in part.gameObject.components.OfType<Behaviour>().ToList())
                        Activate(behaviour);
        }

        internal static void Activate(Behaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }

            if (!behaviour.enableSent && Live(behaviour))
            {
                behaviour.enableSent = true;
                Send(behaviour, "OnEnable");
            }
        }

        internal static void Deactivate(GameObject gameObject)
        {
            foreach (var part in gameObject.transform.Tree())
                foreach (var behaviour in part.gameObject.components.OfType<Behaviour>().ToList())
                    Halt(behaviour);
        }

        internal static void Disable(Behaviour behaviour)
        {
            if (!behaviour.enableSent)
                return;

            behaviour.enableSent = false;
            Send(behaviour, "OnDisable");
        }

        /// <summary>
        /// Its object went inactive or is destroyed: OnDisable, and its coroutines stop.
        /// </summary>
        internal static void Halt(Behaviour behaviour)
        {
            Disable(behaviour);
            StopRoutines(r => r.Owner == behaviour);
        }

        private static bool Live(Behaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Calls the parameterless method of that name, at any visibility up the class chain.
        /// </summary>
        private static object Send(Behaviour behaviour, string message)
        {
            var key = (behaviour.GetType(), message);
            if (!Messages.TryGetValue(key, out var method))
            {
                for (var type = behaviour.GetType(); method == null && type != typeof(Behaviour); type = type.BaseType)
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                Messages[key] = method;
            }

            return method == null ? null : method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
        #endregion

        #region Coroutines

        /// <summary>
        /// The body runs at once up to its first yield.
        /// </summary>
        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { Owner = owner, Body = body };
            Routines.Add(routine);
            Advance(routine);
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            StopRoutines(r => r.Owner == owner && r.Body == body);
        }

        /// <summary>
        /// A routine stopped while it runs is not advanced again.
        /// </summary>
        private static void StopRoutines(Predicate<Routine> match)
        {
            foreach (var routine in Routines.FindAll(match))
                routine.Stopped = true;
            Routines.RemoveAll(match);
        }

        /// <summary>
        /// null waits for the next frame, WaitForSeconds for that much frame time, and
        /// WaitForEndOfFrame for the end of this frame, or of the next one when outside a frame or
        /// already at its end.
        /// </summary>
        private static void Advance(Routine routine)
        {
            if (!routine.Body.MoveNext() || routine.Stopped)
            {
                routine.Stopped = true;
                Routines.Remove(routine);
                return;
            }

            var wait = routine.Body.Current;
            routine.AtEndOfFrame = wait is WaitForEndOfFrame;
            routine.ResumeFrame = frameCount + (routine.AtEndOfFrame && inFrame && !atEndOfFrame ? 0 : 1);
            routine.ResumeTime = wait is WaitForSeconds seconds ? clock + seconds.Seconds : 0;
        }

        private static void Resume(Func<Routine, bool> due)
        {
            foreach (var routine in Routines.Where(due).ToList())
                if (!routine.Stopped)
                    Advance(routine);
        }
        #endregion
    }

    public sealed class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }
}
