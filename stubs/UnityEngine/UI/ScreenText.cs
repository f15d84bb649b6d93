// Host's helper (no engine counterpart): the texts a player would see now, for the host's `screen` command.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public static class ScreenText
    {
        // Every enabled Text/TMP text on an active object of a loaded scene whose Canvases up the chain are enabled
        // and whose CanvasGroups up the chain have alpha > 0: (hierarchy path, text as shown).
        public static List<(string path, string text)> Visible()
        {
            var list = new List<(string, string)>();
            foreach (Graphic g in EngineLoop.ActiveComponents<Graphic>())
            {
                string shown = g.Shown;
                if (shown == null || !Seen(g.transform)) continue;
                string path = g.name;
                for (Transform t = g.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
                list.Add((path, shown));
            }
            return list;
        }

        static bool Seen(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                foreach (CanvasGroup cg in t.GetComponents<CanvasGroup>()) if (cg.enabled && cg.alpha <= 0f) return false;
                foreach (Canvas c in t.GetComponents<Canvas>()) if (!c.enabled) return false;
            }
            return true;
        }
    }
}
