using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The unit's ATB bar under its HP bar: the share of SpineChara.wait in SpineChara.WAIT_MAX. It is
/// hidden while the unit is dead and shown again after a revival.
/// </summary>
public class AtbGauge : MonoBehaviour
{
	public Manager manager;
	public SpineChara spineChara;

	static readonly Vector3 offset = new Vector3(0f, -36f, 0f);

	GameObject objGauge;
	GameObject objBar;

	void Start()
	{
		objGauge = new GameObject("AtbGauge");
		objGauge.transform.SetParent(manager.uiCanvas2.transform, false);
		objGauge.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.6f);
		objGauge.transform.localScale = new Vector3(1f, 0.06f, 1f);

		objBar = new GameObject("Bar");
		objBar.transform.SetParent(objGauge.transform, false);
		objBar.AddComponent<Image>().color = new Color(1f, 0.85f, 0.2f, 1f);
		Draw();
	}

	void Update()
	{
		if (spineChara == null)
		{
			Term();
			return;
		}
		Draw();
	}

	void Draw()
	{
		objGauge.SetActive(!spineChara.isDead);
		objBar.transform.localScale = new Vector3(Mathf.Clamp01(spineChara.wait / SpineChara.WAIT_MAX), 1f, 1f);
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
