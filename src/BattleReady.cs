using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Battle preparation: the screen QuestSelect, the Splash (prologue states 7–8) and a quest's start drama open
/// before a quest's battle (AppMain.Scene.BattleReady). Its start button fetches the quest's enemy tables and the
/// quest party, hands the party to the battle as appData.battleBridge and loads the scene "Battle".
/// </summary>
public class BattleReady : MonoBehaviour
{
	/// <summary>The quest's name.</summary>
	public UILabel labelQuestName;

	bool isStarting;

	void Start()
	{
		MasterQuestData quest;
		if (AppData.GetInstance().masterQuests.TryGetValue(AppData.GetInstance().battleResult.questId, out quest)) {
			labelQuestName.text = quest.name;
		}
	}

	/// <summary>
	/// The start button: the medals when none are loaded, the quest party (equip slot 1), then the quest's enemy
	/// tables, then the battle (the first real battle moves prologueState 7 to 8).
	/// </summary>
	public void OnClickBattleStart()
	{
		if (isStarting) {
			return;
		}
		isStarting = true;
		AppData appData = AppData.GetInstance();
		if (appData.userMedals.Count == 0) {
			WebAPIProcess.GetInstance().Begin(new WebAPI.Users.Medals.Get());
		}
		WebAPIProcess.GetInstance().Begin(new WebAPI.Users.QuestEquip.Get());
		WebAPI.Area.QuestBattleData.Get api = new WebAPI.Area.QuestBattleData.Get();
		api.areaId = (int)appData.battleResult.areaId;
		api.questId = (int)appData.battleResult.questId;
		api.onFinished = delegate(WebAPI.Base api_) {
			BuildBattleBridge(appData);
			VariableManager.appData = appData;
			if (PlayerPrefs.GetInt("prologueState", -1) == (int)PlayerPrefsState.BattleReady) {
				PlayerPrefs.SetInt("prologueState", (int)PlayerPrefsState.SecondBattle);
				PlayerPrefs.Save();
			}
			AppMain.GetInstance().ChangeScene("Battle", TransitionData.BATTLE_READY_OUT);
		};
		WebAPIProcess.GetInstance().Begin(api);
	}

	/// <summary>
	/// One BattleBridge per medal of the quest equip (main, then subs; empty slots skipped; at most 3, the battle's
	/// medal slots), each placed on a cell of the 3×3 grid (code: tens digit = row 1..3, ones digit = column 3..1)
	/// — the current formation's bonus cells first, then the other cells — and each preloading its Spine.
	/// The bridges live on one object kept across the scene load (the battle and then Result read them).
	/// </summary>
	void BuildBattleBridge(AppData appData)
	{
		if (appData.battleBridge != null) {
			foreach (BattleBridge old in appData.battleBridge) {
				if (old != null) {
					Destroy(old.gameObject);
				}
			}
		}
		appData.battleBridge = new List<BattleBridge>();

		UserFormationData formation;
		appData.userFormations.TryGetValue(appData.backupData.currentFormationId, out formation);
		List<int> cells = new List<int>();
		for (int pass = 0; pass < 2; pass++) {
			for (int v = 0; v < 3; v++) {
				for (int h = 0; h < 3; h++) {
					bool bonus = formation != null && formation.effective[h, v] > 0;
					if (bonus == (pass == 0)) {
						cells.Add((v + 1) * 10 + (3 - h));
					}
				}
			}
		}

		GameObject holder = new GameObject("BattleBridge");
		DontDestroyOnLoad(holder);
		foreach (long userMedalId in appData.userQuestEquip.userMedalIds) {
			if (userMedalId == 0 || !appData.userMedals.ContainsKey(userMedalId) || appData.battleBridge.Count == 3) {
				continue;
			}
			BattleBridge bridge = holder.AddComponent<BattleBridge>();
			bridge.medalId = userMedalId;
			bridge.position = cells[appData.battleBridge.Count];
			appData.battleBridge.Add(bridge);
			bridge.StartCoroutine(bridge.AssetLoadPlayerSpine());
		}
	}
}
