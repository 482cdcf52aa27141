using UnityEngine;

/// <summary>
/// The unit's HP bar on the UI canvas, under the unit. The bar follows viewHp, which runs toward
/// hp after the unit's delayHp. It removes itself when the unit dies (Resurrection adds a new one).
/// </summary>
public class HpGauge : UnitGauge
{
	// Offset from the unit's screen position, in canvas units.
	static readonly Vector3 offset = new Vector3(0f, -24f, 0f);

	void Start()
	{
		// Players green, enemies red.
		Build("HpGauge", 0.1f, spineChara.isEnemy ? new Color(1f, 0.3f, 0.2f, 1f) : new Color(0.3f, 1f, 0.3f, 1f));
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
		Draw(spineChara.maxHp > 0 ? spineChara.viewHp / spineChara.maxHp : 0f, offset);
	}
}
