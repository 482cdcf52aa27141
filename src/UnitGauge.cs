using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A gauge on the UI canvas that follows a unit (its HP bar, its ATB bar): a dark back and a coloured bar
/// whose width is the gauge's rate.
/// </summary>
public abstract class UnitGauge : MonoBehaviour
{
	public Manager manager;
	public SpineChara spineChara;

	protected GameObject objGauge;
	GameObject objBar;

	protected void Build(string name, float height, Color barColor)
	{
		objGauge = new GameObject(name);
		objGauge.transform.SetParent(manager.uiCanvas2.transform, false);
		objGauge.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.6f);
		objGauge.transform.localScale = new Vector3(1f, height, 1f);

		objBar = new GameObject("Bar");
		objBar.transform.SetParent(objGauge.transform, false);
		objBar.AddComponent<Image>().color = barColor;
	}

	/// <summary>Fills the bar to rate (0 to 1) and moves the gauge under the unit, offset in canvas units.</summary>
	protected void Draw(float rate, Vector3 offset)
	{
		objBar.transform.localScale = new Vector3(Mathf.Clamp01(rate), 1f, 1f);
		objGauge.transform.localPosition = spineChara.screenPos + offset;
	}

	public void Term()
	{
		if (objGauge != null)
		{
			Destroy(objGauge);
		}
		Destroy(this);
	}
}
