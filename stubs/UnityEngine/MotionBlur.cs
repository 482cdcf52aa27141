// Stand-in for Unity Standard Assets, Image Effects (UnityStandardAssets.ImageEffects): MotionBlur, a camera effect that the
// scripts only switch on and off (Behaviour.enabled); nothing is drawn.
namespace UnityStandardAssets.ImageEffects
{
	public class MotionBlur : UnityEngine.MonoBehaviour {}
}
