using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>What the /api/system reply says about the servers and versions.</summary>
public class SystemData
{
	public string apiServer;
	public string assetServer;
	public int env;
	public int currentVersion;
	public int assetRevision;
	int revision;
	/// <summary>Reset to 0 when the server has new master data: the masters loaded before are outdated then, and the
	/// next check fetches them again.</summary>
	public int masterRevision {
		get { return revision; }
		set { revision = value; if (value == 0) AppData.GetInstance().isMasterLoaded = false; }
	}
	public int adType;
	public bool isForceUpdate;
}

/// <summary>The AdColony reward transaction being checked.</summary>
public class AdColonyData
{
	public long customId;
	public int status;
}

/// <summary>
/// What is kept on the device between runs: the player's settings and a copy of the player's data.
/// Written by AppData.SaveBackupData as XML, encrypted with Crypt, to ConstData.BACKUP_FILE_NAME.
/// </summary>
public class BackupData
{
	public long currentAreaId;
	public long currentQuestId;
	public long currentFormationId;
	public ConstData.SortType sortType = ConstData.SortType.Level;
	// The device's settings live in PlayerPrefs (SoundManager reads them when it starts), so they
	// are kept across runs as soon as they are set; the backup file does not carry them.
	[XmlIgnore] public bool muteBgm { get { return GetSetting("muteBgm", false); } set { SetSetting("muteBgm", value); } }
	[XmlIgnore] public bool muteSe { get { return GetSetting("muteSe", false); } set { SetSetting("muteSe", value); } }
	[XmlIgnore] public bool isNotification { get { return GetSetting("isNotification", true); } set { SetSetting("isNotification", value); } }
	public bool ageVerification;

	public UserData userData;
	public List<UserMedalData> userMedals = new List<UserMedalData>();
	public List<UserItemData> userItems = new List<UserItemData>();
	public List<UserEquipData> userEquips = new List<UserEquipData>();
	public UserEquipData userQuestEquip;
	public List<UserPresentData> userPresents = new List<UserPresentData>();
	public List<UserFriendData> userFriends = new List<UserFriendData>();
	public List<QuestRecordData> questRecords = new List<QuestRecordData>();
	public List<DramaRecordData> dramaRecords = new List<DramaRecordData>();
	public List<QuestMemberData> questMembers = new List<QuestMemberData>();

	static bool GetSetting(string key, bool defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
	}

	static void SetSetting(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
		PlayerPrefs.Save();
	}
}

/// <summary>
/// The game's shared state: the master tables, the player's data, the server settings and the
/// values scenes hand to each other. One instance for the life of the app (GetInstance).
/// </summary>
public class AppData
{
	/// <summary>Password of the backup file's encryption.</summary>
	const string BACKUP_PASSWORD = "LostChild.backup";

	static AppData instance;

	public static AppData GetInstance()
	{
		if (instance == null) {
			instance = new AppData();
		}
		return instance;
	}

	// Master tables
	public Dictionary<long, MasterAbilityData> masterAbilities = new Dictionary<long, MasterAbilityData>();
	public Dictionary<long, MasterAbilityGroupData> masterAbilityGroups = new Dictionary<long, MasterAbilityGroupData>();
	public Dictionary<long, MasterAreaData> masterAreas = new Dictionary<long, MasterAreaData>();
	public Dictionary<long, MasterEnemyData> masterEnemies = new Dictionary<long, MasterEnemyData>();
	public Dictionary<long, MasterEnemyAi> masterEnemyAis = new Dictionary<long, MasterEnemyAi>();
	/// <summary>Keyed by enemy group id.</summary>
	public Dictionary<long, MasterEnemyFormation> masterEnemyFormations = new Dictionary<long, MasterEnemyFormation>();
	public Dictionary<long, MasterEnemyGroupData> masterEnemyGroups = new Dictionary<long, MasterEnemyGroupData>();
	public Dictionary<long, MasterItemData> masterItems = new Dictionary<long, MasterItemData>();
	public Dictionary<long, MasterMedalData> masterMedals = new Dictionary<long, MasterMedalData>();
	/// <summary>Index n holds level n (index 0 is a level 0, exp 0 entry).</summary>
	public List<MasterMedalLevelUpData> masterMedalLevelUps = new List<MasterMedalLevelUpData>();
	/// <summary>Keyed by master medal id.</summary>
	public Dictionary<long, MasterMedalRankUpData> masterMedalRankUps = new Dictionary<long, MasterMedalRankUpData>();
	/// <summary>Keyed by master medal id.</summary>
	public Dictionary<long, MasterMedalRecipeData> masterMedalRecipes = new Dictionary<long, MasterMedalRecipeData>();
	public Dictionary<long, MasterMonsterData> masterMonsters = new Dictionary<long, MasterMonsterData>();
	public List<MasterPurchaseData> masterPurchases = new List<MasterPurchaseData>();
	public Dictionary<long, MasterQuestData> masterQuests = new Dictionary<long, MasterQuestData>();
	public Dictionary<long, MasterRaidData> masterRaids = new Dictionary<long, MasterRaidData>();
	public Dictionary<long, MasterSkillData> masterSkills = new Dictionary<long, MasterSkillData>();
	public Dictionary<long, MasterSkillOffsetData> masterSkillOffsets = new Dictionary<long, MasterSkillOffsetData>();
	/// <summary>Index n holds level n (index 0 is a level 0, exp 0 entry).</summary>
	public List<MasterUserLevelUpData> masterUserLevelUps = new List<MasterUserLevelUpData>();
	/// <summary>Set by SetMasterData; cleared when the master revision is reset.</summary>
	public bool isMasterLoaded;

	// The player's data
	public UserData userData = new UserData();
	public Dictionary<long, UserMedalData> userMedals = new Dictionary<long, UserMedalData>();
	/// <summary>Keyed by master item id.</summary>
	public Dictionary<long, UserItemData> userItems = new Dictionary<long, UserItemData>();
	public List<UserEquipData> userEquips = new List<UserEquipData>();
	public UserEquipData userQuestEquip = new UserEquipData();
	public Dictionary<long, UserFormationData> userFormations = new Dictionary<long, UserFormationData>();
	public List<UserFriendData> userFriends = new List<UserFriendData>();
	public List<UserPresentData> userPresents = new List<UserPresentData>();
	public Dictionary<long, UserAreaMaterialData> userAreaMaterials = new Dictionary<long, UserAreaMaterialData>();
	/// <summary>Keyed by quest id.</summary>
	public Dictionary<long, QuestRecordData> questRecords = new Dictionary<long, QuestRecordData>();
	/// <summary>Keyed by drama script file name.</summary>
	public Dictionary<string, DramaRecordData> dramaRecords = new Dictionary<string, DramaRecordData>();
	public List<QuestMemberData> questMembers = new List<QuestMemberData>();

	// Server and device
	public SystemData systemData = new SystemData();
	public BackupData backupData = new BackupData();
	public string accessToken;
	public AdColonyData adColonyData = new AdColonyData();

	// Handed between scenes
	public List<BattleBridge> battleBridge = new List<BattleBridge>();
	public BattleResult battleResult = new BattleResult();
	public string dramaScriptFilename;
	public AppMain.Scene dramaNextScene;
	public MonoBehaviour dramaEventReceiver;
	public AppMain.Scene assetDownloadNextScene = AppMain.Scene.None;
	public UserMedalData selectDetailMedal;
	public bool medalDetailsStartedForNewMedal;
	public bool subjugationIsStartWithOnPerson;
	/// <summary>The notice page opens once per run.</summary>
	public bool bootNotice;
	public bool guideDungeonChainKill;

	/// <summary>Where the backup and debug files are written.</summary>
	public string currentDataPath {
		get { return Application.persistentDataPath; }
	}

	string BackupFilePath {
		get { return Path.Combine(currentDataPath, ConstData.BACKUP_FILE_NAME); }
	}

	/// <summary>
	/// Completes the master tables after the server's /api/masters reply: every table still empty
	/// is filled from the CSV files under Resources/Dummies (DummyData).
	/// </summary>
	public void SetMasterData()
	{
		if (masterAbilities.Count == 0) DummyData.CreateMasterAbilities(masterAbilities);
		if (masterAbilityGroups.Count == 0) DummyData.CreateMasterAbilityGroups(masterAbilityGroups);
		if (masterItems.Count == 0) DummyData.CreateMasterItems(masterItems);
		if (masterMonsters.Count == 0) DummyData.CreateMasterMonsters(masterMonsters);
		if (masterMedals.Count == 0) DummyData.CreateMasterMedals(masterMedals);
		if (masterMedalLevelUps.Count == 0) DummyData.CreateMasterMedalLevelUps(masterMedalLevelUps);
		if (masterMedalRankUps.Count == 0) DummyData.CreateMasterMedalRankUp(masterMedalRankUps);
		if (masterMedalRecipes.Count == 0) DummyData.CreateMasterMedalRecipes(masterMedalRecipes);
		if (masterSkills.Count == 0) DummyData.CreateMasterSkills(masterSkills);
		if (masterSkillOffsets.Count == 0) DummyData.CreateMasterSkillOffsets(masterSkillOffsets);
		if (masterPurchases.Count == 0) DummyData.CreateMasterPurchases(masterPurchases);
		if (masterUserLevelUps.Count == 0) DummyData.CreateMasterUserLevelUps(masterUserLevelUps);
		if (masterQuests.Count == 0) DummyData.CreateMasterQuests(masterQuests);
		if (masterAreas.Count == 0) DummyData.CreateMasterAreas(masterAreas, masterQuests);
		if (masterEnemies.Count == 0) DummyData.CreateMasterEnemies(masterEnemies);
		if (masterEnemyGroups.Count == 0) DummyData.CreateMasterEnemyGroups(masterEnemyGroups);
		if (masterRaids.Count == 0) DummyData.CreateMasterRaids(masterRaids);
		isMasterLoaded = true;
	}

	/// <summary>
	/// Called at boot with the keys kept in PlayerPrefs: reads the backup's settings into
	/// backupData and, when the backup belongs to this identity key, the player's UserData. The
	/// given keys then become userData's keys.
	/// </summary>
	public void LoadBackupUserData(string identityKey, string migrationKey)
	{
		BackupData saved = ReadBackupFile();
		if (saved != null) {
			backupData = saved;
			if (saved.userData != null && SameKey(saved.userData.identityKey, identityKey)) {
				DummyData.RestoreUserData(userData, saved.userData);
			}
		}
		userData.identityKey = identityKey;
		userData.migrationKey = migrationKey;
	}

	public void LoadBackupData()
	{
		LoadBackupData(true);
	}

	/// <summary>
	/// Puts the player's saved data back (medals, items, equips, presents, friends, quest and drama
	/// records, quest members; UserData too when <paramref name="withUserData"/>), linked to the
	/// loaded master tables. Nothing is restored when there is no backup or it belongs to another
	/// identity key.
	/// </summary>
	public void LoadBackupData(bool withUserData)
	{
		BackupData saved = ReadBackupFile();
		if (saved == null || saved.userData == null || !SameKey(saved.userData.identityKey, userData.identityKey)) {
			return;
		}
		if (withUserData) {
			DummyData.RestoreUserData(userData, saved.userData);
		}
		userMedals.Clear();
		DummyData.RestoreUserMedals(userMedals, saved.userMedals, masterMedals, masterMonsters, masterAbilityGroups, masterAbilities);
		userItems.Clear();
		DummyData.RestoreUserItems(userItems, saved.userItems, masterItems);
		userEquips.Clear();
		DummyData.RestoreUserEquips(userEquips, saved.userEquips);
		if (saved.userQuestEquip != null) {
			DummyData.RestoreUserQuestEquip(userQuestEquip, saved.userQuestEquip);
		}
		userPresents.Clear();
		DummyData.RestoreUserPresents(userPresents, saved.userPresents);
		userFriends.Clear();
		DummyData.RestoreUserFriends(userFriends, saved.userFriends, masterMedals, masterMonsters);
		questRecords.Clear();
		DummyData.RestoreQuestRecords(questRecords, saved.questRecords);
		dramaRecords.Clear();
		DummyData.RestoreDramaRecords(dramaRecords, saved.dramaRecords);
		questMembers.Clear();
		DummyData.RestoreQuestMembers(questMembers, saved.questMembers, userMedals);
	}

	/// <summary>Writes backupData with a copy of the player's data to the backup file.</summary>
	public void SaveBackupData()
	{
		backupData.userData = userData;
		backupData.userMedals = new List<UserMedalData>(userMedals.Values);
		backupData.userItems = new List<UserItemData>(userItems.Values);
		backupData.userEquips = new List<UserEquipData>(userEquips);
		backupData.userQuestEquip = userQuestEquip;
		backupData.userPresents = new List<UserPresentData>(userPresents);
		backupData.userFriends = new List<UserFriendData>(userFriends);
		backupData.questRecords = new List<QuestRecordData>(questRecords.Values);
		backupData.dramaRecords = new List<DramaRecordData>(dramaRecords.Values);
		backupData.questMembers = new List<QuestMemberData>(questMembers);

		using (var xml = new MemoryStream()) {
			new XmlSerializer(typeof(BackupData)).Serialize(xml, backupData);
			xml.Position = 0;
			Directory.CreateDirectory(currentDataPath);
			using (var file = new FileStream(BackupFilePath, FileMode.Create, FileAccess.Write)) {
				Crypt.Encrypt(file, xml, BACKUP_PASSWORD);
			}
		}
	}

	/// <summary>The saved backup, or null when there is none or it cannot be read.</summary>
	BackupData ReadBackupFile()
	{
		if (!File.Exists(BackupFilePath)) {
			return null;
		}
		using (var file = new FileStream(BackupFilePath, FileMode.Open, FileAccess.Read))
		using (var xml = new MemoryStream()) {
			if (!Crypt.Decrypt(xml, file, BACKUP_PASSWORD)) {
				return null;
			}
			xml.Position = 0;
			try {
				return (BackupData)new XmlSerializer(typeof(BackupData)).Deserialize(xml);
			} catch (InvalidOperationException e) {
				AppDebug.Log(e.Message);
				return null;
			}
		}
	}

	static bool SameKey(string a, string b)
	{
		return (a ?? string.Empty) == (b ?? string.Empty);
	}

	/// <summary>A quest counts as cleared once a win has been recorded for it.</summary>
	public bool QuestRecordIsClear(long questId)
	{
		QuestRecordData record;
		return questRecords.TryGetValue(questId, out record) && record.isClear;
	}

	/// <summary>Records a win: one more play, cleared, and the best evaluation kept.</summary>
	public void QuestRecordClear(long questId, int evaluation)
	{
		QuestRecordData record;
		if (!questRecords.TryGetValue(questId, out record)) {
			record = new QuestRecordData();
			record.questId = questId;
			questRecords.Add(questId, record);
		}
		record.playCount++;
		record.isClear = true;
		record.evaluation = Math.Max(record.evaluation, evaluation);
	}

	/// <summary>Marks a drama script as read.</summary>
	public void DramaRecordRead(string fileName)
	{
		DramaRecordData record;
		if (!dramaRecords.TryGetValue(fileName, out record)) {
			record = new DramaRecordData();
			record.fileName = fileName;
			dramaRecords.Add(fileName, record);
		}
		record.readCount++;
	}
}
