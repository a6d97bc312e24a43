// Stand-in for Unity's Input: the host sets the pointer; button edges last for the one frame after a change.
namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        static bool pressed, pendingDown, pendingUp, down, up;

        static Input() { PlayerLoop.OnInput += () => { down = pendingDown; up = pendingUp; pendingDown = pendingUp = false; }; }

        public static Vector3 mousePosition { get; private set; }

        /// <summary>Host: moves the pointer (screen pixels) and presses or releases the left button.</summary>
        public static void SetMouse(Vector3 position, bool isPressed)
        {
            mousePosition = position;
            if (isPressed && !pressed) pendingDown = true;
            if (!isPressed && pressed) pendingUp = true;
            pressed = isPressed;
        }

        public static bool GetMouseButton(int button) => button == 0 && pressed;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => touches[index];

        public static float GetAxis(string axisName) => 0f;
    }
}
