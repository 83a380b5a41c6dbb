// Stand-in for RacingGameKit: the race camera keeps to its target's pose; a wheel only carries its location.
using UnityEngine;

namespace RacingGameKit
{
    public enum WheelLocationEnum { Front, Rear }

    public class RGKCar_Wheel : MonoBehaviour
    {
        public WheelLocationEnum WheelLocation = WheelLocationEnum.Rear;
    }

    public class Race_Camera : MonoBehaviour
    {
        public Transform target;

        void Update()
        {
            if (target != null)
            {
                transform.position = target.position;
                transform.rotation = target.rotation;
            }
        }
    }
}
