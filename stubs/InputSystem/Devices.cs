// Stand-in for the Input System's devices (InputDevice, Keyboard, Mouse, Gamepad): the controls src reads; the host sets their values.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class InputDevice : InputControl { }

    public class Keyboard : InputDevice
    {
        public static Keyboard current => InputSystem.keyboard;

        public ButtonControl anyKey { get; }

        internal Keyboard() { anyKey = Add("anyKey", new ButtonControl()); }

        // Keys are made on first use, named as in binding paths ("e", "4", "space", "leftShift").
        internal override InputControl Child(string key) => base.Child(key) ?? Add(key, new KeyControl());
        internal KeyControl Key(string key) => (KeyControl)Child(key);

        internal void RefreshAnyKey()
        {
            bool any = false;
            foreach (InputControl c in children.Values) if (c is KeyControl k && k.isPressed) any = true;
            anyKey.SetFloat(any ? 1f : 0f);
        }

        public KeyControl aKey => Key("a"); public KeyControl bKey => Key("b"); public KeyControl dKey => Key("d"); public KeyControl eKey => Key("e");
        public KeyControl gKey => Key("g"); public KeyControl hKey => Key("h"); public KeyControl lKey => Key("l"); public KeyControl mKey => Key("m");
        public KeyControl pKey => Key("p"); public KeyControl sKey => Key("s"); public KeyControl tKey => Key("t"); public KeyControl uKey => Key("u");
        public KeyControl digit0Key => Key("0"); public KeyControl digit2Key => Key("2"); public KeyControl digit4Key => Key("4");
    }

    public class Mouse : InputDevice
    {
        public static Mouse current => InputSystem.mouse;

        /// <summary>
        /// This delta keeps the last value set. The Input System's mouse delta returns to zero in
        /// each frame the mouse does not move.
        /// </summary>
        public Vector2Control delta { get; }
        public ButtonControl leftButton { get; }

        internal Mouse()
        {
            delta = Add("delta", new Vector2Control());
            Add("position", new Vector2Control());
            Add("scroll", new Vector2Control());
            leftButton = Add("leftButton", new ButtonControl());
            Add("rightButton", new ButtonControl());
            Add("middleButton", new ButtonControl());
        }
    }

    public class Gamepad : InputDevice
    {
        public static Gamepad current => InputSystem.gamepad;

        public StickControl leftStick { get; }
        public DpadControl dpad { get; }

        internal Gamepad()
        {
            // The sticks give raw values with no dead zone. The Input System's gamepad applies a
            // stick dead-zone processor to its sticks by default.
            leftStick = Add("leftStick", new StickControl());
            Add("rightStick", new StickControl());
            dpad = Add("dpad", new DpadControl());
            foreach (string b in new[] { "buttonSouth", "buttonEast", "buttonWest", "buttonNorth", "leftShoulder", "rightShoulder",
                "leftTrigger", "rightTrigger", "start", "select", "leftStickPress", "rightStickPress" })
                Add(b, new ButtonControl());
        }
    }
}
