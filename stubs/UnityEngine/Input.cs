// Stands in for Unity's Input (UnityEngine): the mouse that the host sets through EngineHost.SetMouse,
// and a device that stays upright.
namespace UnityEngine
{
    public static class Input
    {
        internal static bool held, down, up;

        public static Vector3 mousePosition { get; internal set; }
        /// <summary>The device is held upright and never turns.</summary>
        public static DeviceOrientation deviceOrientation => DeviceOrientation.Portrait;

        /// <summary>Whether the button is held; only button 0 exists.</summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        /// <summary>True during the one frame after the button went down.</summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        /// <summary>True during the one frame after the button went up.</summary>
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
    }
}
