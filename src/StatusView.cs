/*
 * Builds a stat table with five rows (life, attack, intelligence, defense, agility) and one column
 * per contributor. Each row is a StatusData that wraps a row object's labels, and the column
 * headers are cloned under parentAddObj. Init must run before any other method, because it creates
 * the rows and headers, lays them out and sizes sizeWidget. Per-column values go through SetAdd,
 * which hands one value per stat to each row. The medal setters choose the base, unite, ability or
 * summed parts of UserMedalData and write zeros for a null medal.
 */
using UnityEngine;

public class StatusView : MonoBehaviour
{
	public UIWidget sizeWidget;

	public GameObject[] objArray;

	public UILabel baseAddLabel;
	public UILabel baseNameLabel;

	public GameObject parentAddObj;

	public UILabel totalLabel;

	/// <summary>
	/// Rows are built from objArray[0] to objArray[4] in this order, so objArray needs at least
	/// five entries.
	/// </summary>
	private StatusData lifeStatus;
	private StatusData attackStatus;
	private StatusData intelligenceStatus;
	private StatusData defenseStatus;
	private StatusData agilityStatus;

	/// <summary>
	/// Header labels, one per column, cloned from baseNameLabel.
	/// </summary>
	private UILabel[] addLabelArray;

	public void Init(int addCount)
	{
		lifeStatus = new StatusData(objArray[0], baseAddLabel, addCount);
		attackStatus = new StatusData(objArray[1], baseAddLabel, addCount);
		intelligenceStatus = new StatusData(objArray[2], baseAddLabel, addCount);
		defenseStatus = new StatusData(objArray[3], baseAddLabel, addCount);
		agilityStatus = new StatusData(objArray[4], baseAddLabel, addCount);

		addLabelArray = new UILabel[addCount];

		// Column i is placed at x = 80 * i in the header and in every row, so each column's labels
		// line up vertically.
		Vector3 v = Vector3.zero;
		for (int i = 0; i < addLabelArray.Length; i++)
		{
			addLabelArray[i] = baseNameLabel.Clone<UILabel>(parentAddObj);
			addLabelArray[i].transform.localPosition = v;

			lifeStatus.addLabels[i].transform.localPosition = v;
			attackStatus.addLabels[i].transform.localPosition = v;
			intelligenceStatus.addLabels[i].transform.localPosition = v;
			defenseStatus.addLabels[i].transform.localPosition = v;
			agilityStatus.addLabels[i].transform.localPosition = v;

			v.x += 80;
		}

		// The end label sits 10 units past the last column's x. For example, addCount 3 leaves v.x
		// at 240, which puts the end label at 170 and makes the width 470. With addCount 0 the end
		// label is at -70 and the width is 230.
		v.x -= 70;
		lifeStatus.endLabel.transform.localPosition = v;
		attackStatus.endLabel.transform.localPosition = v;
		intelligenceStatus.endLabel.transform.localPosition = v;
		defenseStatus.endLabel.transform.localPosition = v;
		agilityStatus.endLabel.transform.localPosition = v;

		sizeWidget.width = (int)(v.x + 300);
	}

	public void SetTotal(int life, int attack, int intelligence, int defense, int agility)
	{
		lifeStatus.totalLabel.text = life.ToString();
		attackStatus.totalLabel.text = attack.ToString();
		intelligenceStatus.totalLabel.text = intelligence.ToString();
		defenseStatus.totalLabel.text = defense.ToString();
		agilityStatus.totalLabel.text = agility.ToString();
	}

	/// <summary>
	/// Each total is base plus unite plus ability, and there is no null check, so medal must be
	/// non-null.
	/// </summary>
	public void SetTotalMedal(UserMedalData medal)
	{
		lifeStatus.totalLabel.text = (medal.life + medal.uniteLife + medal.abilityLife).ToString();
		attackStatus.totalLabel.text = (medal.attack + medal.uniteAttack + medal.abilityAttack).ToString();
		intelligenceStatus.totalLabel.text = (medal.intelligence + medal.uniteIntelligence + medal.abilityIntelligence).ToString();
		defenseStatus.totalLabel.text = (medal.defense + medal.uniteDefense + medal.abilityDefense).ToString();
		agilityStatus.totalLabel.text = (medal.agility + medal.uniteAgility + medal.abilityAgility).ToString();
	}

	public void SetAdd(int index, int life, int attack, int intelligence, int defense, int agility)
	{
		lifeStatus.SetAdd(index, life);
		attackStatus.SetAdd(index, attack);
		intelligenceStatus.SetAdd(index, intelligence);
		defenseStatus.SetAdd(index, defense);
		agilityStatus.SetAdd(index, agility);
	}

	/// <summary>
	/// A null user shows zeros in that column rather than leaving old values behind.
	/// </summary>
	public void SetAddPlayer(int index, UserData userData)
	{
		if (userData == null)
		{
			SetAdd(index, 0, 0, 0, 0, 0);
		}
		else
		{
			SetAdd(index, userData.life, userData.attack, userData.intelligence, userData.defense, userData.agility);
		}
	}

	/// <summary>
	/// The summed medal stat is scaled by mul and cast to int, which truncates toward zero: a sum
	/// of 105 with mul 1.5 gives 157.5, shown as 157.
	/// </summary>
	public void SetAddMedalTotal(int index, UserMedalData medal, float mul)
	{
		if (medal == null)
		{
			SetAdd(index, 0, 0, 0, 0, 0);
		}
		else
		{
			int life = (int)((medal.life + medal.uniteLife + medal.abilityLife) * mul);
			int attack = (int)((medal.attack + medal.uniteAttack + medal.abilityAttack) * mul);
			int intelligence = (int)((medal.intelligence + medal.uniteIntelligence + medal.abilityIntelligence) * mul);
			int defense = (int)((medal.defense + medal.uniteDefense + medal.abilityDefense) * mul);
			int agility = (int)((medal.agility + medal.uniteAgility + medal.abilityAgility) * mul);
			SetAdd(index, life, attack, intelligence, defense, agility);
		}
	}

	public void SetAddMedalBase(int index, UserMedalData medal)
	{
		if (medal == null)
		{
			SetAdd(index, 0, 0, 0, 0, 0);
		}
		else
		{
			SetAdd(index, medal.life, medal.attack, medal.intelligence, medal.defense, medal.agility);
		}
	}

	public void SetAddMedalUnite(int index, UserMedalData medal)
	{
		if (medal == null)
		{
			SetAdd(index, 0, 0, 0, 0, 0);
		}
		else
		{
			SetAdd(index, medal.uniteLife, medal.uniteAttack, medal.uniteIntelligence, medal.uniteDefense, medal.uniteAgility);
		}
	}

	public void SetAddMedalAability(int index, UserMedalData medal)
	{
		if (medal == null)
		{
			SetAdd(index, 0, 0, 0, 0, 0);
		}
		else
		{
			SetAdd(index, medal.abilityLife, medal.abilityAttack, medal.abilityIntelligence, medal.abilityDefense, medal.abilityAgility);
		}
	}

	/// <summary>
	/// Sets label depth on every column header and on every label of each row.
	/// </summary>
	public void SetDepth(int sprite, int label)
	{
		foreach (UILabel addLabel in addLabelArray)
		{
			addLabel.depth = label;
		}
		lifeStatus.SetDepth(sprite, label);
		attackStatus.SetDepth(sprite, label);
		intelligenceStatus.SetDepth(sprite, label);
		defenseStatus.SetDepth(sprite, label);
		agilityStatus.SetDepth(sprite, label);
	}

	/// <summary>
	/// Indices at or past the column count are ignored, so the name is dropped without error.
	/// </summary>
	public void SetAddName(int index, string name)
	{
		if (index < addLabelArray.Length)
		{
			addLabelArray[index].text = name;
			addLabelArray[index].color = new Color(1f, 0.99607843f, 0.8627451f, 1f);
		}
	}

	public void SetTotalName(string name)
	{
		totalLabel.text = name;
	}

	/// <summary>
	/// Holds one stat row, found through the child objects named Name, Total, Add, Start and End on
	/// the given object. Each of those children must exist, because their components or game
	/// objects are read straight away.
	/// </summary>
	public class StatusData
	{
		public UILabel nameLabel;
		public UILabel totalLabel;
		public GameObject addObj;
		public UILabel[] addLabels;
		public UILabel startLabel;
		public UILabel endLabel;

		public StatusData(GameObject obj, UILabel baseAdd, int count)
		{
			nameLabel = obj.transform.Find("Name").GetComponent<UILabel>();
			totalLabel = obj.transform.Find("Total").GetComponent<UILabel>();
			addObj = obj.transform.Find("Add").gameObject;

			startLabel = obj.transform.Find("Start").GetComponent<UILabel>();
			endLabel = obj.transform.Find("End").GetComponent<UILabel>();

			addLabels = new UILabel[count];
			for (int i = 0; i < addLabels.Length; i++)
			{
				// The cloned value labels go under the Add child, and StatusView.Init sets their
				// positions afterwards.
				addLabels[i] = baseAdd.Clone<UILabel>(addObj);
			}
		}

		public void SetDepth(int sprite, int label)
		{
			nameLabel.depth = label;
			totalLabel.depth = label;
			foreach (UILabel addLabel in addLabels)
			{
				addLabel.depth = label;
			}
			startLabel.depth = label;
			endLabel.depth = label;
		}

		public void SetAdd(int index, int add)
		{
			// Only the upper bound is checked, so a negative index throws instead of being
			// ignored.
			if (index < addLabels.Length)
			{
				addLabels[index].text = add.ToString();
			}
		}
	}
}
