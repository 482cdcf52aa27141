/*
 * Lets the player choose between a solo raid and joining others. Both buttons set
 * appData.subjugationIsStartWithOnPerson and move to RaidListMain, destroying this scene. Start
 * adds the player info view and battle point label. MyMenu is shown in Start and OnEnable and
 * hidden in OnDestroy and OnDisable. The back key is bound to OnClickBack only while the scene is
 * enabled.
 */
using UnityEngine;

/// <summary>
/// レイド開始スタイルの選択
/// </summary>
public class RaidStartMain : MonoBehaviour
{
	private AppData appData;

	public GameObject prefabPlayerInfoView;
	// 情報ビュー
	private PlayerInfoView playerInfoView;

	public UILabel battlePointLabel;

	public void Start()
	{

		appData = AppData.GetInstance();

		// プレイヤーステータス (プレハブインスタンス)
		playerInfoView = GameObjectExtentions.Clone<PlayerInfoView>(prefabPlayerInfoView, gameObject);
		playerInfoView.ShowNameLevelGauge();
		// Depth 100 keeps the player info view above this scene's other widgets.
		playerInfoView.SetDepth(100); // 最前面へ

		// 戦闘力
		battlePointLabel.text = appData.userData.battlePoint.ToString();
		// マイメニュー表示
		MyMenu.GetInstance().Show();
	}

	public void OnDestroy()
	{
		MyMenu.GetInstance().Hide();
	}

	/// <summary>
	/// 一人で討伐スタート
	/// </summary>
	public void OnClickStartWithOnePerson()
	{
		
		appData.subjugationIsStartWithOnPerson = true;
		// RaidListMain reads the flag set just above, so it must be set before the scene change.
		AppMain.GetInstance().ChangeScene(AppMain.Scene.RaidListMain, AppMain.SceneOption.Destroy, true, null);
	}
	/// <summary>
	/// 皆と討伐スタート
	/// </summary>
	public void OnClickJoinBattle()
	{
		
		appData.subjugationIsStartWithOnPerson = false;
		AppMain.GetInstance().ChangeScene(AppMain.Scene.RaidListMain, AppMain.SceneOption.Destroy, true, null);
	}

	public void OnClickBack()
	{
		AppMain.GetInstance().ChangePrevScene(1);
	}

	private void OnEnable()
	{
		MyMenu.GetInstance().Show();
		AppMain.GetInstance().AddEscape(OnClickBack);
		SoundManager.GetInstance().PlayBGM("03", 1.0f, true);
	}

	private void OnDisable()
	{
		MyMenu.GetInstance().Hide();
		AppMain.GetInstance().RemoveEscape(OnClickBack);
	}
}
