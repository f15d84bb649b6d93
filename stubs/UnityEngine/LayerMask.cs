// Stand-in for UnityEngine.LayerMask: a bit mask over a fixed table of the project's layer names.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        static readonly string[] names = new string[32];

        /// <summary>
        /// The layer names here come from a fixed table, while Unity reads them from the project's
        /// layer settings.
        /// </summary>
        static LayerMask()
        {
            string[] table = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
                "Terrain", "RaycastLayer", "NPC", "Player", "DamageDetection", "PlayerVisibility", "Illusion", "Invisible",
                "ItemCamera", "LoreSpecs", "IgnoreRaycast" };
            for (int i = 0; i < 32; i++) names[i] = i < table.Length ? table[i] : "";
        }

        int mask;

        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] : "";

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return Array.IndexOf(names, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int m = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l != -1) m |= 1 << l;
            }
            return m;
        }
    }
}
