// Stand-in for the Universal Render Pipeline's post-processing volumes: they keep their settings.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        public VolumeProfile profile;
        public float weight = 1f;
    }

    public class VolumeComponent : ScriptableObject { }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public T Add<T>() where T : VolumeComponent
        {
            T component = CreateInstance<T>();
            components.Add(component);
            return component;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }

    public class VolumeParameter<T>
    {
        public T value;
        public bool overrideState;

        public VolumeParameter(T value) { this.value = value; }

        public void Override(T x)
        {
            overrideState = true;
            value = x;
        }
    }

    public class FloatParameter : VolumeParameter<float> { public FloatParameter(float value) : base(value) { } }

    public class ClampedFloatParameter : FloatParameter
    {
        /// <summary>
        /// Min and max are ignored here, so no value is ever clamped, unlike URP, where this
        /// parameter keeps its value within that range.
        /// </summary>
        public ClampedFloatParameter(float value, float min, float max) : base(value) { }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class LensDistortion : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, -1f, 1f);
    }

    public class ColorAdjustments : VolumeComponent
    {
        public FloatParameter postExposure = new FloatParameter(0f);
    }
}
