/*
 * Announces a newly gained formation. Show puts its name into the text, sets the panels to fixed
 * sorting orders, plays a jingle and the effect, and shows the next button after 2 seconds.
 * OnClickNext hides everything and restores escape handling.
 */
using UnityEngine;

public class NewFormationWindow : MonoBehaviour
{
	public UIPanel panel;
	public UIPanel frontPanel;
	public UILabel description;
	public Script_SpriteStudio_PartsRoot effectFormation;
	public Script_SpriteStudio_DrawManagerView effectRoot;
	public CommonButton nextButton;

	private AppData appData;

	public void Awake()
	{
		this.appData = AppData.GetInstance();
	}

	public void Show(UserFormationData formation)
	{
		AppMain.GetInstance().DisableEscape();

		this.gameObject.SetActive(true);

		this.description.text = string.Format("新しい陣形「{0}」が\nソウルブックに記された。\nバトルで使ってみよう！", formation.name);
		
		// Fixed layering: panel 4100, effect 4110, front panel 4120.
		this.panel.sortingOrder = 4100;
		this.panel.depth = this.panel.sortingOrder;
		
		this.frontPanel.sortingOrder = this.panel.sortingOrder + 20;
		this.frontPanel.depth = this.frontPanel.sortingOrder;
		
		this.effectRoot.GetComponent<Renderer>().sortingOrder = this.panel.sortingOrder + 10;

		SetupNext();
	}

	// 「次へ」ボタン押下時のコールバック.
	public void OnClickNext() {
		// Hiding the button here keeps it hidden at the start of the next Show until the delayed
		// reveal.
		this.nextButton.gameObject.SetActive(false);
		this.gameObject.SetActive(false);
		AppMain.GetInstance().EnableEscape();
	}

	private void DisplayNextButton() {
		this.nextButton.gameObject.SetActive(true);
	}

	private void SetupNext()
	{
		SoundManager.GetInstance().PlaySE("041_jingle_gacha_newunit", true, false);

		// 表示あり.
		this.effectFormation.gameObject.SetActive(true);

		Invoke("DisplayNextButton", 2.0F);
	}
}
