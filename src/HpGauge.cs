using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The unit's HP bar on the UI canvas, under the unit. The bar follows viewHp, which runs toward
/// hp after the unit's delayHp. It removes itself when the unit dies (Resurrection adds a new one).
/// </summary>
public class HpGauge : MonoBehaviour
{
	public Manager manager;
	public SpineChara spineChara;

	// Offset from the unit's screen position, in canvas units.
	static readonly Vector3 offset = new Vector3(0f, -24f, 0f);

	GameObject objGauge;
	GameObject objBar;

	void Start()
	{
		objGauge = new GameObject("HpGauge");
		objGauge.transform.SetParent(manager.uiCanvas2.transform, false);
		objGauge.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.6f);
		objGauge.transform.localScale = new Vector3(1f, 0.1f, 1f);

		objBar = new GameObject("Bar");
		objBar.transform.SetParent(objGauge.transform, false);
		// Players green, enemies red.
		objBar.AddComponent<Image>().color = spineChara.isEnemy ? new Color(1f, 0.3f, 0.2f, 1f) : new Color(0.3f, 1f, 0.3f, 1f);
		Draw();
	}

	void Update()
	{
		if (spineChara == null || spineChara.isDead)
		{
			Term();
			return;
		}
		// The shown HP waits delayHp seconds after a change, then runs to hp at maxHp per second.
		if (spineChara.delayHp > 0f)
		{
			spineChara.delayHp -= Time.deltaTime;
		}
		else
		{
			spineChara.viewHp = Mathf.MoveTowards(spineChara.viewHp, spineChara.hp, spineChara.maxHp * Time.deltaTime);
		}
		Draw();
	}

	void Draw()
	{
		float rate = spineChara.maxHp > 0 ? spineChara.viewHp / spineChara.maxHp : 0f;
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
