// Stand-in for the Unity engine (UnityEngine): RectTransform, the Transform of UI objects, with the size the scripts set and read.
namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
	}
}
