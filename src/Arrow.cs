using UnityEngine;

/// <summary>
/// The marker over the unit held for a cell move. It lives until InputManagerTerrain calls Term.
/// </summary>
public class Arrow : MonoBehaviour
{
	public SpineChara spineChara;

	GameObject objArrow;

	void Start()
	{
		// No prefab for the marker is named anywhere, so a plain object 3 units above the unit
		// stands for it.
		objArrow = new GameObject("Arrow");
		objArrow.transform.SetParent(spineChara.transform, false);
		objArrow.transform.localPosition = new Vector3(0f, 3f, 0f);
	}

	public void Term()
	{
		if (objArrow != null)
		{
			Destroy(objArrow);
		}
		Destroy(this);
	}
}
