// Stand-in for the CN Controls touch-input asset (namespace CnControls): CnInputManager and
// SimpleJoystick. Written from the game's callers; not the asset.
using UnityEngine;

namespace CnControls
{
    public static class CnInputManager
    {
        // A virtual axis fed by an enabled joystick on an active object wins over Input; with
        // several, the one pushed furthest answers.
        public static float GetAxis(string name) => Virtual(name, out float v) ? v : Input.GetAxis(name);
        public static float GetAxisRaw(string name) => Virtual(name, out float v) ? v : Input.GetAxisRaw(name);
        public static bool GetButton(string name) => Input.GetButton(name);
        public static bool GetButtonDown(string name) => Input.GetButtonDown(name);

        static bool Virtual(string name, out float value)
        {
            value = 0f;
            bool found = false;
            if (name != "Horizontal" && name != "Vertical") return false;
            foreach (SimpleJoystick j in Object.FindObjectsOfType<SimpleJoystick>())
            {
                if (!j.isActiveAndEnabled) continue;
                float v = name == "Horizontal" ? j.value.x : j.value.y;
                if (!found || Mathf.Abs(v) > Mathf.Abs(value)) value = v;
                found = true;
            }
            return found;
        }
    }

    public class SimpleJoystick : MonoBehaviour
    {
        internal Vector2 value;
        public bool released { get; private set; } = true;

        /// <summary>Host side: a finger holds the stick at this value (each axis -1..1).</summary>
        public void Hold(Vector2 stick)
        {
            value = stick.magnitude > 1f ? stick.normalized : stick;
            released = false;
        }

        /// <summary>Host side: the finger lets go; the stick returns to the centre.</summary>
        public void Release()
        {
            value = Vector2.zero;
            released = true;
        }
    }
}
