// Stand-in for PigeonCoopToolkit.Effects.Trails (TrailRenderer_Base, PCTrailRendererData): trail settings kept, nothing drawn.
using System;
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
    [Serializable]
    public class PCTrailRendererData
    {
        public float Lifetime = 1f;
    }

    public abstract class TrailRenderer_Base : MonoBehaviour
    {
        public PCTrailRendererData TrailData = new PCTrailRendererData();
        public bool Emit;
    }
}
