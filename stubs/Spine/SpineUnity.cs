// Stand-in for spine-unity (SkeletonRenderer, SkeletonAnimation, SkeletonUtility, SkeletonDataAsset). The scripts
// name these components both without a namespace and after `using Spine.Unity;`, so they live in the global
// namespace, as this game's runtime version kept them, and Spine.Unity holds only its marker below.
using UnityEngine;

namespace Spine.Unity
{
	// makes the namespace exist for the scripts that import it
	internal static class NamespaceMarker {}
}

public class SkeletonDataAsset : Object
{
}

public class SkeletonRenderer : MonoBehaviour
{
	public SkeletonDataAsset skeletonDataAsset;
	public Spine.Skeleton skeleton = new Spine.Skeleton();

	// a copy builds its own skeleton, as a runtime skeleton is not part of the prefab's data
	internal override void ResetForClone()
	{
		base.ResetForClone();
		skeleton = new Spine.Skeleton();
	}

	protected virtual void Awake()
	{
		// the skeleton is drawn through its object's renderer (sorting order)
		if (GetComponent<Renderer>() == null) gameObject.AddComponent<MeshRenderer>();
	}
}

public class SkeletonAnimation : SkeletonRenderer
{
	public Spine.AnimationState state = new Spine.AnimationState();
	public float timeScale = 1f;

	// rebuilds the skeleton from skeletonDataAsset: a fresh skeleton, no animation on any track; the state and
	// its handlers stay
	public void Reset()
	{
		skeleton = new Spine.Skeleton();
		state.Clear();
	}

	internal override void ResetForClone()
	{
		base.ResetForClone();
		state = new Spine.AnimationState();
	}

	void Update()
	{
		state.Update(Time.deltaTime * timeScale);
	}
}

public class SkeletonUtility : MonoBehaviour
{
	// the object's skeleton component (one is added if the object has none)
	public SkeletonRenderer skeletonRenderer
	{
		get
		{
			SkeletonRenderer r = GetComponent<SkeletonRenderer>();
			if (r == null) r = gameObject.AddComponent<SkeletonAnimation>();
			return r;
		}
	}
}
