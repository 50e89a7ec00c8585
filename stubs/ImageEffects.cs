// Stand-in for the camera's VignetteAndChromaticAberration image effect (a renderer effect): only
// the two settings that the game fades; nothing is drawn.
namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : UnityEngine.MonoBehaviour
    {
        public float intensity = 0.036f;
        public float blur = 0.05f;
    }
}
