// Stands in for Unity's Standard Assets image effects (namespace UnityStandardAssets.ImageEffects): camera effect settings, no drawing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class GlobalFog : MonoBehaviour
    {
        public float heightDensity;
        public float startDistance;
    }

    public class SunShafts : MonoBehaviour
    {
        public Transform sunTransform;
    }

    public class Bloom : MonoBehaviour
    {
    }

    public class ScreenSpaceAmbientOcclusion : MonoBehaviour
    {
    }

    public class ScreenSpaceAmbientObscurance : MonoBehaviour
    {
    }

    public class DepthOfField : MonoBehaviour
    {
        public Transform focalTransform;
    }

    public class MotionBlur : MonoBehaviour
    {
        public float blurAmount;
    }
}
