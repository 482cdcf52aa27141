/*
 * Shows the user's name, level and exp gauge from AppData; the gauge fills by progress from the
 * exp listed at this level to the exp listed at the next level in masterUserLevelUps.
 */
using UnityEngine;

/// <summary>The player's name, level and exp gauge shown at the top of the quest screens.</summary>
public class PlayerInfoView : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel levelLabel;
	public UISprite expGauge;

	public void ShowNameLevelGauge()
	{
		AppData appData = AppData.GetInstance();
		UserData user = appData.userData;
		nameLabel.text = user.name;
		levelLabel.text = string.Format("Lv.{0}", user.level);
		float rate = 1f;
		// At the table's last level, or when the next level needs no more exp, the gauge stays
		// full; otherwise base 100, next 300 and exp 150 give 0.25.
		if (user.level + 1 < appData.masterUserLevelUps.Count) {
			int baseExp = appData.masterUserLevelUps[user.level].exp;
			int nextExp = appData.masterUserLevelUps[user.level + 1].exp;
			if (nextExp > baseExp) {
				rate = Mathf.Clamp01((float)(user.exp - baseExp) / (nextExp - baseExp));
			}
		}
		expGauge.fillAmount = rate;
	}

	public void SetDepth(int depth)
	{
		expGauge.depth = depth;
		// One above the gauge, so both labels draw over it.
		nameLabel.depth = depth + 1;
		levelLabel.depth = depth + 1;
	}
}
