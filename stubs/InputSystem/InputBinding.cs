// Stand-in for UnityEngine.InputSystem.InputBinding: a binding's path, override, groups and ids, and its readable key label.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.InputSystem
{
    public struct InputBinding
    {
        public string name { get; set; }
        public Guid id { get; set; }
        public string path { get; set; }
        public string overridePath { get; set; }
        public string interactions { get; set; }
        public string groups { get; set; }
        public string action { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }
        public string effectivePath => overridePath ?? path;

        /// <summary>
        /// This stub takes no DisplayStringOptions or control, unlike Unity's ToDisplayString; a
        /// composite gives an empty string, and other labels come only from the table below or from
        /// splitting the last path segment at its capitals.
        /// </summary>
        public string ToDisplayString() => isComposite ? "" : Label(effectivePath);

        static readonly Dictionary<string, string> labels = new Dictionary<string, string>
        {
            ["mouse/leftbutton"] = "LMB", ["mouse/rightbutton"] = "RMB", ["mouse/middlebutton"] = "MMB",
            ["mouse/delta"] = "Mouse", ["mouse/scroll"] = "Scroll Wheel", ["mouse/scroll/y"] = "Scroll Wheel",
            ["keyboard/backquote"] = "`", ["keyboard/minus"] = "-", ["keyboard/equals"] = "=",
            ["gamepad/buttonsouth"] = "A", ["gamepad/buttoneast"] = "B", ["gamepad/buttonwest"] = "X", ["gamepad/buttonnorth"] = "Y",
            ["gamepad/leftshoulder"] = "LB", ["gamepad/rightshoulder"] = "RB", ["gamepad/lefttrigger"] = "LT", ["gamepad/righttrigger"] = "RT",
            ["gamepad/leftstick"] = "LS", ["gamepad/rightstick"] = "RS", ["gamepad/leftstickpress"] = "LS Press", ["gamepad/rightstickpress"] = "RS Press",
            ["gamepad/dpad"] = "D-Pad", ["gamepad/dpad/up"] = "D-Pad Up", ["gamepad/dpad/down"] = "D-Pad Down",
            ["gamepad/dpad/left"] = "D-Pad Left", ["gamepad/dpad/right"] = "D-Pad Right", ["gamepad/<button>"] = "Any Button",
        };

        // "<Keyboard>/e" -> "E", "<Keyboard>/leftShift" -> "Left Shift", "<Mouse>/leftButton" -> "LMB", "<Gamepad>/buttonSouth" -> "A".
        internal static string Label(string path)
        {
            if (string.IsNullOrEmpty(path)) return "";
            int close = path.IndexOf('>');
            string layout = close > 0 ? path.Substring(1, close - 1) : "";
            string control = path.Substring(close + 1).TrimStart('/');
            if (labels.TryGetValue((layout + "/" + control).ToLowerInvariant(), out string label)) return label;
            string last = control.Substring(control.LastIndexOf('/') + 1);
            var sb = new StringBuilder();
            for (int i = 0; i < last.Length; i++)
            {
                if (i > 0 && char.IsUpper(last[i])) sb.Append(' ');
                sb.Append(i == 0 ? char.ToUpperInvariant(last[i]) : last[i]);
            }
            return sb.ToString();
        }
    }
}
