// Stand-in for the on-screen joystick asset, a device that can't be had here: H and V are where a thumb holds the stick
// (-1 to 1), set by the host.
using UnityEngine;

namespace GeekGame.Input
{
    public class JoystickMove : MonoBehaviour
    {
        public static JoystickMove instance;
        public float H, V;

        void Awake()
        {
            instance = this;
        }
    }
}
