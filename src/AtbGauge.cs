using UnityEngine;

/// <summary>
/// The unit's ATB bar under its HP bar: the share of SpineChara.wait in SpineChara.WAIT_MAX. It is
/// hidden while the unit is dead and shown again after a revival.
/// </summary>
public class AtbGauge : UnitGauge
{
	static readonly Vector3 offset = new Vector3(0f, -36f, 0f);

	void Start()
	{
		Build("AtbGauge", 0.06f, new Color(1f, 0.85f, 0.2f, 1f));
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
		Draw(spineChara.wait / SpineChara.WAIT_MAX, offset);
	}
}
