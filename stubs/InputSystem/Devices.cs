// Stand-in for the Input System's devices (InputDevice, Keyboard, Mouse, Gamepad): the controls src reads; the host sets their values.
using System;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class InputDevice : InputControl
    {
        internal InputDevice(string layout) { name = layout; }
    }

    public class Keyboard : InputDevice
    {
        public static Keyboard current => InputSystem.keyboard;

        public ButtonControl anyKey { get; }

        internal Keyboard() : base("Keyboard") { anyKey = Add("anyKey", new ButtonControl()); }

        // Keys are made on first use, named as in binding paths ("e", "4", "space", "leftShift").
        internal override InputControl Child(string key) => base.Child(key) ?? Add(key, new KeyControl());
        internal KeyControl Key(string key) => (KeyControl)Child(key);

        internal void RefreshAnyKey()
        {
            bool any = false;
            foreach (InputControl c in children.Values) if (c is KeyControl k && k.isPressed) any = true;
            anyKey.SetFloat(any ? 1f : 0f);
        }

        public KeyControl aKey => Key("a"); public KeyControl bKey => Key("b"); public KeyControl cKey => Key("c"); public KeyControl dKey => Key("d");
        public KeyControl eKey => Key("e"); public KeyControl fKey => Key("f"); public KeyControl gKey => Key("g"); public KeyControl hKey => Key("h");
        public KeyControl iKey => Key("i"); public KeyControl jKey => Key("j"); public KeyControl kKey => Key("k"); public KeyControl lKey => Key("l");
        public KeyControl mKey => Key("m"); public KeyControl nKey => Key("n"); public KeyControl oKey => Key("o"); public KeyControl pKey => Key("p");
        public KeyControl qKey => Key("q"); public KeyControl rKey => Key("r"); public KeyControl sKey => Key("s"); public KeyControl tKey => Key("t");
        public KeyControl uKey => Key("u"); public KeyControl vKey => Key("v"); public KeyControl wKey => Key("w"); public KeyControl xKey => Key("x");
        public KeyControl yKey => Key("y"); public KeyControl zKey => Key("z");
        public KeyControl digit0Key => Key("0"); public KeyControl digit1Key => Key("1"); public KeyControl digit2Key => Key("2"); public KeyControl digit3Key => Key("3");
        public KeyControl digit4Key => Key("4"); public KeyControl digit5Key => Key("5"); public KeyControl digit6Key => Key("6"); public KeyControl digit7Key => Key("7");
        public KeyControl digit8Key => Key("8"); public KeyControl digit9Key => Key("9");
        public KeyControl escapeKey => Key("escape"); public KeyControl spaceKey => Key("space"); public KeyControl enterKey => Key("enter"); public KeyControl tabKey => Key("tab");
    }

    public class Mouse : InputDevice
    {
        public static Mouse current => InputSystem.mouse;

        public Vector2Control delta { get; }
        public Vector2Control position { get; }
        public Vector2Control scroll { get; }
        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }
        public ButtonControl middleButton { get; }

        internal Mouse() : base("Mouse")
        {
            delta = Add("delta", new Vector2Control());
            position = Add("position", new Vector2Control());
            scroll = Add("scroll", new Vector2Control());
            leftButton = Add("leftButton", new ButtonControl());
            rightButton = Add("rightButton", new ButtonControl());
            middleButton = Add("middleButton", new ButtonControl());
        }
    }

    public class Gamepad : InputDevice
    {
        public static Gamepad current => InputSystem.gamepad;

        public StickControl leftStick { get; }
        public StickControl rightStick { get; }
        public DpadControl dpad { get; }

        internal Gamepad() : base("Gamepad")
        {
            leftStick = Add("leftStick", new StickControl());
            rightStick = Add("rightStick", new StickControl());
            dpad = Add("dpad", new DpadControl());
            foreach (string b in new[] { "buttonSouth", "buttonEast", "buttonWest", "buttonNorth", "leftShoulder", "rightShoulder",
                "leftTrigger", "rightTrigger", "start", "select", "leftStickPress", "rightStickPress" })
                Add(b, new ButtonControl());
        }
    }
}
