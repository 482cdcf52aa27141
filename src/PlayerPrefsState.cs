/// <summary>
/// The values of the PlayerPrefs int "prologueState": how far the player is through the prologue
/// and tutorials (-1 = key not set yet).
/// </summary>
public enum PlayerPrefsState
{
	NOT_SET = -1,
	FirstAssetDownload = 0,      // first asset download pending
	InputName = 1,               // download done, name entry next
	Prologue1 = 2,               // registered: drama prologue_1
	PlayableBattle = 3,          // tutorial battle
	Prologue2 = 4,               // drama prologue_2
	Area1Download = 5,           // area_1 package download
	Episode1_1 = 6,              // drama epi_1_1
	BattleReady = 7,             // preparing the first real battle
	SecondBattle = 8,            // the first real battle
	TutorialPrisonFinish = 9,    // medal / ability tutorial
	ChangingSoul1_1 = 10,        // ability learned
	ChangingSoul1_2 = 11,        // quest chosen in the changing-soul step
	TutorialRankup1 = 12,        // rank-up tutorial
	TutorialRankup2_1 = 13,      // rank-up done
	TutorialRankup2_2 = 14,      // quest chosen in rank-up step 2
	WorldMapTutorial = 15,       // world-map tutorial
	PrologueEnd = 99,            // tutorials finished
}

/// <summary>
/// The names MedalListMain uses for two of the same "prologueState" values (see PlayerPrefsState).
/// </summary>
public enum PrologueState
{
	Meta3Clear = (int)PlayerPrefsState.TutorialPrisonFinish,
	SerialQuestionna121Meta1Clear = (int)PlayerPrefsState.TutorialRankup1,
}
