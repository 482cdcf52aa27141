using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the enemy formation's bonuses ("攻撃力50％アップ" …) as a text in the middle of the UI
/// canvas for a short while. A wave without an enemy formation shows nothing.
/// </summary>
public class FormationText : MonoBehaviour
{
	public Manager manager;

	const float VIEW_TIME = 2.0f;

	GameObject objText;
	float timer;

	void Start()
	{
		if (manager.enemyFormation == null)
		{
			Destroy(this);
			return;
		}
		List<string> lines = new List<string>();
		for (int h = 0; h < 3; h++)
		{
			for (int v = 0; v < 3; v++)
			{
				string text = manager.enemyFormation.GetEffectiveText(h, v);
				if (!string.IsNullOrEmpty(text) && !lines.Contains(text))
				{
					lines.Add(text);
				}
			}
		}
		if (lines.Count == 0)
		{
			Destroy(this);
			return;
		}
		objText = new GameObject("FormationText");
		objText.transform.SetParent(manager.uiCanvas2.transform, false);
		objText.transform.localPosition = new Vector3(0f, 200f, 0f);
		Text label = objText.AddComponent<Text>();
		label.text = "敵陣形\n" + string.Join("\n", lines.ToArray());
	}

	void Update()
	{
		timer += Time.deltaTime;
		if (timer > VIEW_TIME)
		{
			Destroy(objText);
			Destroy(this);
		}
	}
}
