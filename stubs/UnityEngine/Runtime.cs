// Stand-in for the Unity engine, which cannot run here: application paths, logging, time, input,
// the cursor and the inspector's attributes. Time and input are set by the host (Host).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// The folder that the host sets.
        /// </summary>
        public static string streamingAssetsPath { get; set; } = "StreamingAssets";

        /// <summary>
        /// Whether the host plays in the editor; a build unless the host sets it.
        /// </summary>
        public static bool isEditor { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Time
    {
        public static float deltaTime
        {
            get { return Host.FrameTime; }
        }

        public static float time { get; internal set; }
    }

    /// <summary>
    /// Holds what the host set for the frame being run.
    /// </summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        internal static readonly HashSet<int> Buttons = new HashSet<int>();
        internal static float MouseX, MouseY;

        public static bool GetKeyDown(KeyCode key)
        {
            return KeysDown.Contains(key);
        }

        public static float GetAxisRaw(string axisName)
        {
            if (axisName == "Mouse X")
                return MouseX;
            if (axisName == "Mouse Y")
                return MouseY;
            throw new ArgumentException("Input axis " + axisName + " is not set up.");
        }

        public static bool GetMouseButton(int button)
        {
            return Buttons.Contains(button);
        }

        internal static void Clear()
        {
            KeysDown.Clear();
            Buttons.Clear();
            MouseX = MouseY = 0;
        }
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public enum KeyCode
    {
        None = 0,
        Space = 32
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }
}
