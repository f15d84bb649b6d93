// Stand-in for UnityEngine.Rendering.PostProcessing (volume, profile, ColorGrading, parameters): settings kept, no image effect.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile;
        public float weight = 1f;
        [NonSerialized] PostProcessProfile own;

        // Like Unity: the first read makes this volume its own copy of the shared profile (an empty one if it has none).
        public PostProcessProfile profile
        {
            get
            {
                if (own == null)
                {
                    own = ScriptableObject.CreateInstance<PostProcessProfile>();
                    if (sharedProfile != null) foreach (PostProcessEffectSettings s in sharedProfile.settings) own.settings.Add(Instantiate(s));
                }
                return own;
            }
            set => own = value;
        }
    }

    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public T GetSetting<T>() where T : PostProcessEffectSettings
        {
            foreach (PostProcessEffectSettings s in settings) if (s is T t) return t;
            return null;
        }

        // Host: adds an effect to the profile.
        public T AddSettings<T>() where T : PostProcessEffectSettings
        {
            T s = CreateInstance<T>();
            settings.Add(s);
            return s;
        }
    }

    public class PostProcessEffectSettings : ScriptableObject { }

    public sealed class ColorGrading : PostProcessEffectSettings
    {
        public ColorParameter colorFilter = new ColorParameter { value = Color.white };
    }

    [Serializable]
    public class ParameterOverride<T>
    {
        public T value;

        public void Override(T x) => value = x;
    }

    [Serializable]
    public sealed class ColorParameter : ParameterOverride<Color> { }
}
