// Stand-in for the Input System's controls (InputControl, AxisControl, ButtonControl, KeyControl, Vector2Control, StickControl, DpadControl): values the host sets, press edges by frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        internal readonly Dictionary<string, InputControl> children = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);

        internal T Add<T>(string controlName, T control) where T : InputControl
        {
            children[controlName] = control;
            return control;
        }

        internal virtual InputControl Child(string childName) => children.TryGetValue(childName, out InputControl c) ? c : null;
        internal virtual bool IsVector => false;
        internal virtual Vector2 Value => Vector2.zero;
        internal virtual void Set(Vector2 value) { }
        internal float Actuation => IsVector ? Value.magnitude : Math.Abs(Value.x);
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl
    {
        internal float value;

        internal override Vector2 Value => new Vector2(value, 0f);
        internal override void Set(Vector2 v) => SetFloat(v.x);
        internal virtual void SetFloat(float v) { value = v; }
    }

    public class ButtonControl : AxisControl
    {
        internal int pressedFrame = -1, releasedFrame = -1;

        public bool isPressed => value >= 0.5f;
        public bool wasPressedThisFrame => pressedFrame == Time.frameCount;
        public bool wasReleasedThisFrame => releasedFrame == Time.frameCount;

        internal override void SetFloat(float v)
        {
            bool was = isPressed;
            value = v;
            if (!was && isPressed) pressedFrame = Time.frameCount;
            else if (was && !isPressed) releasedFrame = Time.frameCount;
        }
    }

    public class KeyControl : ButtonControl { }

    public class Vector2Control : InputControl
    {
        public AxisControl x { get; }
        public AxisControl y { get; }

        public Vector2Control()
        {
            x = Add("x", new AxisControl());
            y = Add("y", new AxisControl());
        }

        public Vector2 ReadValue() => Value;
        internal override bool IsVector => true;
        internal override Vector2 Value => new Vector2(x.value, y.value);
        internal override void Set(Vector2 v) { x.SetFloat(v.x); y.SetFloat(v.y); }
    }

    public class StickControl : Vector2Control { }

    public class DpadControl : Vector2Control
    {
        public ButtonControl up { get; }
        public ButtonControl down { get; }
        public ButtonControl left { get; }
        public ButtonControl right { get; }

        public DpadControl()
        {
            up = Add("up", new ButtonControl());
            down = Add("down", new ButtonControl());
            left = Add("left", new ButtonControl());
            right = Add("right", new ButtonControl());
        }

        /// <summary>
        /// A diagonal press reads as (1, 1) here, about 1.41 long. The Input System's dpad
        /// normalizes diagonals to length 1, about (0.71, 0.71).
        /// </summary>
        internal override Vector2 Value => new Vector2(right.value - left.value, up.value - down.value);

        internal override void Set(Vector2 v)
        {
            right.SetFloat(Math.Max(v.x, 0f)); left.SetFloat(Math.Max(-v.x, 0f));
            up.SetFloat(Math.Max(v.y, 0f)); down.SetFloat(Math.Max(-v.y, 0f));
        }
    }
}
