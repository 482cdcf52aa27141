/*
 * Shows newly received medals one at a time, each with a timed sequence of SpriteStudio effects.
 * Show takes the caller's medal queue, raises this window's panels and effect renderers above the
 * parent window, and calls SetupNext. SetupNext takes the first medal off the queue, hides and
 * stops the effects, and schedules them with Invoke, ending with the Next button. OnClickNext
 * opens that medal's detail scene and hands ReadyForNext to the scene change, which shows the
 * following medal or, once the queue is empty, hides the window. Escape is disabled from Show
 * until that last hide.
 */
using UnityEngine;
using System.Collections.Generic;
using AssetLoader;

public class NewMedalWindow : MonoBehaviour
{

    /// <summary>
    /// Offset added to the panel's sorting order for effectRoot, which places it between panel and
    /// frontPanel.
    /// </summary>
    const int UNITE_PERCENT = 10;

    public UIPanel panel;
	public UIPanel frontPanel;
	public GameObject medalPosObject;
	public GameObject prefabMenuMedal;
    public Script_SpriteStudio_PartsRoot effectLogo;
    public Script_SpriteStudio_PartsRoot effectLight01;
    public Script_SpriteStudio_PartsRoot effectLight02;
    public Script_SpriteStudio_PartsRoot effectFlashMedal;
    public Script_SpriteStudio_PartsRoot effectBase02_1;
    public Script_SpriteStudio_PartsRoot effectBase02_2;
    public Script_SpriteStudio_PartsRoot effectBase01;
    public Script_SpriteStudio_DrawManagerView effectRoot;
    public Script_SpriteStudio_DrawManagerView effectRoot2;
    public GameObject nextButton;

	private AppData appData;
	private MenuMedal menuMedal;
	/// <summary>
	/// Same list object the caller passed to Show; SetupNext removes from its front, so the
	/// caller's list shrinks as medals are shown.
	/// </summary>
	private LinkedList<UserMedalData> materialUserMedals;
	/// <summary>
	/// Medal now on screen, kept after its removal from the queue so OnClickNext can still open its
	/// details.
	/// </summary>
	private UserMedalData targetUserMedal;

	public void Awake()
    {
		appData = AppData.GetInstance ();
		// The window starts hidden and only Show activates it; the single menuMedal cloned below
		// is reused for every medal.
		gameObject.SetActive (false);

		menuMedal = prefabMenuMedal.Clone<MenuMedal> (medalPosObject);
		menuMedal.SetDepth (1);
		menuMedal.SetAttributeEnable (true);
		menuMedal.SetRangeEnable (true);
		menuMedal.SetRareEnable (false);
	}

	public void Show(LinkedList<UserMedalData> materialUserMedals, CommonWindow parentWindow)
    {
        // An empty queue returns before escape is disabled or the window is activated, so nothing
        // changes.
        if (materialUserMedals.Count == 0)
        {
            return;
        }
        AppMain.GetInstance().DisableEscape();
		this.materialUserMedals = materialUserMedals;
		gameObject.SetActive (true);
		// With a parent sorting order of 50: panel 150, effectRoot 160, frontPanel 170,
		// effectRoot2 180.
		panel.sortingOrder = parentWindow.panel.sortingOrder + 100;
		panel.depth = panel.sortingOrder;
		frontPanel.sortingOrder = panel.sortingOrder + 20;
		frontPanel.depth = frontPanel.sortingOrder;
		effectRoot.GetComponent<Renderer> ().sortingOrder = panel.sortingOrder + UNITE_PERCENT;
        effectRoot2.GetComponent<Renderer>().sortingOrder = panel.sortingOrder + 30;

		SetupNext ();
	}

	public void OnClickNext()
    {
		MedalDetailMain.SetMedal (targetUserMedal);
		// The details open as those of a new medal (OK only), which MedalDetailMain.Start reads.
		appData.medalDetailsStartedForNewMedal = true;
		// ReadyForNext is passed as the before-change callback, so the next medal, or the hide, is
		// set up as the detail scene opens.
		AppMain.GetInstance ().ChangeScene (AppMain.Scene.MedalDetailMain, AppMain.SceneOption.KeepAlive, true,
                                            new AppMain.OnChangeSceneBefore (ReadyForNext));
	}

	private void ReadyForNext()
    {
		// Show and this check ensure SetupNext only runs with at least one medal queued.
		if (materialUserMedals.Count > 0)
        {
			SetupNext ();
		} 
		else 
		{
			gameObject.SetActive (false);
            AppMain.GetInstance().EnableEscape();
        }
	}

    private void StartFlashMedalEffect()
    {
        effectFlashMedal.gameObject.SetActive(true);
        effectFlashMedal.AnimationPlay();
    }

    private void StartBase02_1Effect()
    {
        menuMedal.gameObject.SetActive(true);
        effectBase02_1.gameObject.SetActive(true);
        effectBase02_1.AnimationPlay();
    }

    private void StartBase02_2Effect()
    {
        effectBase02_2.gameObject.SetActive(true);
        effectBase02_2.AnimationPlay();
    }

    private void StartBase01Effect()
    {
        effectBase01.gameObject.SetActive(true);
        effectBase01.AnimationPlay();
    }

    private void StartLogoEffect()
    {
        menuMedal.gameObject.SetActive(true);
        effectLogo.gameObject.SetActive(true);
        effectLogo.AnimationPlay();
    }

    private void StartLight01Effect()
    {
        effectLight01.gameObject.SetActive(true);
        effectLight01.AnimationPlay();
    }

    private void StartLight02Effect()
    {
        effectLight02.gameObject.SetActive(true);
        effectLight02.AnimationPlay();
    }

    private void DisplayNextButton()
    {
        nextButton.SetActive(true);
    }

    private void SetupNext()
    {
        SoundManager.GetInstance().PlaySE("041_jingle_gacha_newunit", true);

        effectFlashMedal.gameObject.SetActive(false);
        effectBase01.gameObject.SetActive(false);
        effectLogo.gameObject.SetActive(false);
        effectLight01.gameObject.SetActive(false);
        effectLight02.gameObject.SetActive(false);
        nextButton.SetActive(false);

        menuMedal.gameObject.SetActive(false);

		targetUserMedal = materialUserMedals.First.Value;
		menuMedal.gameObject.SetActive (false);

		// Each effect is stopped and hidden first, then started by Invoke: flash at 0 s, light01
		// at 0.5 s, logo with the medal at 0.6 s, light02 at 1.5 s, and the Next button at 2.0 s.
		effectFlashMedal.AnimationStop();
		effectFlashMedal.PlayTimes = 1;
        Invoke("StartFlashMedalEffect", 0);

        effectLogo.AnimationStop();
        effectLogo.PlayTimes = 1;
        Invoke("StartLogoEffect", 0.6f);

        effectLight01.AnimationStop();
        effectLight01.PlayTimes = 0;
        Invoke("StartLight01Effect", 0.5f);

        effectLight02.AnimationStop();
        effectLight02.PlayTimes = 0;
        Invoke("StartLight02Effect", 1.5f);

        Invoke("DisplayNextButton", 2.0f);


        // Removing only after the read means the next call takes the following medal.
        materialUserMedals.RemoveFirst ();
		menuMedal.SetUserMedalIgnore (targetUserMedal.masterMedal.id);
	}
}
