/*
 * Reports the device's state: whether the network is reachable, whether the screen follows the
 * device's rotation, and, each frame, raises OnChangeOrientation when the device's orientation
 * differs from the one seen before.
 */
using UnityEngine;
using UnityEngine.Events;

namespace HyperCasual
{
    public class ApplicationStatusDetector : SingletonMonoBehaviour<ApplicationStatusDetector>
    {
        public UnityEvent<DeviceOrientation> OnChangeOrientation = new UnityEvent<DeviceOrientation>();

        DeviceOrientation orientation;

        public static bool HasNetworkConnection()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        /// <summary>
        /// True when the screen rotates with the device.
        /// </summary>
        public static bool IsOrientationRotatable()
        {
            return Screen.orientation == ScreenOrientation.AutoRotation;
        }

        protected override void AwakeValidly()
        {
            orientation = Input.deviceOrientation;
        }

        void Update()
        {
            if (orientation != Input.deviceOrientation)
            {
                orientation = Input.deviceOrientation;
                OnChangeOrientation.Invoke(orientation);
            }
        }
    }
}
