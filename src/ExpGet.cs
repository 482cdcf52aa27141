/*
 * Counts an experience gain into an inherited gauge one point per frame. When the count reaches
 * the next threshold, it levels up below the cap and reloads the thresholds for the new level from
 * the character or medal table. SetCharactor or SetMedal must run first to set the type, level and
 * thresholds, and SetAddExp then sets the amount. Each point that reaches a threshold sends a
 * named message to a target object.
 */
using UnityEngine;

public class ExpGet : MedalExpView
{
	public enum Type
	{
		Charactor,
		Medal,
	}

	[SerializeField]
	private UILabel levelup;

	/// <summary>
	/// レベル.
	/// </summary>
	public int level;
	/// <summary>
	/// 最大レベル.
	/// </summary>
	public int maxLevel;

	/// <summary>
	/// 現在レベルに必要な経験値.
	/// </summary>
	private int baseExp;
	/// <summary>
	/// 次のレベルに必要な経験値.
	/// </summary>
	private int nextExp;
	/// <summary>
	/// 現在経験値.
	/// </summary>
	private int currentExp;
	/// <summary>
	/// 増加経験値.
	/// </summary>
	private int addExp;

	[SerializeField]
	private UILabel medalGetAp;

	private ExpGet.Type type;

	public GameObject target;
	public string functionName;

	private int leveUpCount;

	void Start()
	{
		levelup.enabled = false;
		medalGetAp.enabled = false;
	}

	void Update()
	{
		UpdateExp();
	}

	public void SetAddExp(int add, int maxLevel, int exp)
	{
		var appData = AppData.GetInstance();

		this.maxLevel = maxLevel;

		// MAXレベルじゃなかったらとりあえず 
		// exp を全部適用しとく
		int maxNextExp = appData.masterMedalLevelUps[(maxLevel + 1)].exp;

		if (level >= maxLevel && exp >= maxNextExp) {
			addExp = 0;
		} else {
			addExp = add;
		}
	}

	private void UpdateExp()
	{
		if (addExp <= 0) {
			return;
		}

		// One point per call: with currentExp 99, nextExp 100 and addExp 5, this call reaches 100,
		// levels up, and leaves 4 to count.
		addExp--;
		currentExp++;

		SetExp(currentExp, baseExp, nextExp);

		if (currentExp < nextExp) {
			return;
		}

		if (0 < maxLevel) {
			if (level < maxLevel) {
				// レベルアップ
				if (type == Type.Charactor) {
					SoundManager.GetInstance().PlaySE("037_se_quest_levelup");
				} else {
					SoundManager.GetInstance().PlaySE("038_se_quest_medal_levelup");
				}
				// とりあえず
				level++;
				// leveUpCount totals the level-ups of this run and feeds the AP label.
				leveUpCount++;

				levelup.enabled = true;
				medalGetAp.enabled = true;
				medalGetAp.text = "AP+" + leveUpCount;
			}
		}

		if (type == Type.Charactor) {
			SetCharactor(currentExp, level);
		} else {
			SetMedal(currentExp, level);
		}

		Send();
	}

	public void SkipExp()
	{
		while (addExp != 0) {
			UpdateExp();
		}
	}

	public bool IsCompleted()
	{
		return (addExp == 0);
	}

	public void SetCharactor(int exp, int level)
	{
		var appData = AppData.GetInstance();
		type = Type.Charactor;
		if (level < maxLevel) {
			baseExp = appData.masterUserLevelUps[level].exp;
			nextExp = appData.masterUserLevelUps[level+1].exp;
		} else {
			// レベルが達している場合は固定にして上げない
			baseExp = nextExp = appData.masterUserLevelUps[level].exp;
			// At max level the thresholds collapse to one value and the remaining gain is dropped,
			// which stops the counting.
			addExp = 0;
		}
		currentExp = exp;
		this.level = level;
		SetExp(currentExp, baseExp, nextExp);
	}

	public void SetMedal(int exp, int level)
	{
		var appData = AppData.GetInstance();
		type = Type.Medal;
		baseExp = appData.masterMedalLevelUps[level].exp;
		nextExp = appData.masterMedalLevelUps[level+1].exp;

		// レベルが足りていれば、とりあえず exp はすべて入れる
		if (level >= maxLevel && exp >= nextExp) {
			addExp = 0;
		}

		currentExp = exp;
		this.level = level;
		SetExp(currentExp, baseExp, nextExp);
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) {
			return;
		}
		if (target == null) {
			target = gameObject;
		}

		// DontRequireReceiver means no error is raised when nothing handles functionName.
		target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
