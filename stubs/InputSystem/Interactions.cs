// Stand-in for the Input System's interactions (IInputInteraction, PressInteraction, TapInteraction, HoldInteraction): what a callback's context reports; InputAction runs them.
namespace UnityEngine.InputSystem
{
    public interface IInputInteraction { }
}

namespace UnityEngine.InputSystem.Interactions
{
    // Performed on press, canceled on release.
    public class PressInteraction : IInputInteraction
    {
        internal bool active;
    }

    // Started on press; performed on a release within duration (default 0.2 s), canceled when held longer.
    public class TapInteraction : IInputInteraction
    {
        public float duration;
        internal bool active;
        internal double start;
        internal float Duration => duration > 0f ? duration : 0.2f;
    }

    // Started on press; performed once held for duration (default 0.4 s); canceled on release.
    public class HoldInteraction : IInputInteraction
    {
        public float duration;
        internal bool active, done;
        internal double start;
        internal float Duration => duration > 0f ? duration : 0.4f;
    }
}
