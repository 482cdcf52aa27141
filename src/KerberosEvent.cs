/*
 * Plays a short timed cutscene around one character. On Start it darkens the background canvas and
 * every other character, then each frame runs the handler for kerberosEventState. The steps wait 2
 * s, play a voice clip, wait 2 s, trigger the Victory animation with an aura effect, wait 1.44 s,
 * fade everything back to white and remove the component after a further 0.8 s. spineChara must be
 * set before Start, since manager and the character lists are taken from it.
 */
using UnityEngine;
using UnityEngine.UI;

public class KerberosEvent : MonoBehaviour
{
	/// <summary>
	/// Must be assigned before Start runs; it is the one character left untinted.
	/// </summary>
	public SpineChara spineChara;
	private Manager manager;

	/// <summary>
	/// One timer is shared by every wait state and cleared on each transition.
	/// </summary>
	private float timer = 0.0f;

	public enum KerberosEventState
	{
		BlackInWait,
		KerberosVoice,
		KerberosVoiceWait,
		KerberosMotion,
		KerberosMotionWait,
		KerberosWait,
		BlackOut,
		BlackOutWait,

		MaxLength,
	};
	public delegate void taskFunction();
	public struct funcArray
	{
		public taskFunction funcTable;
	};
	private funcArray[] taskTable;
	private KerberosEventState kerberosEventState;

    void Start()
    {
        // MaxLength sizes the table so each enum value has a slot; the state starts at
        // BlackInWait, the enum's default value.
        taskTable = new funcArray[(int)KerberosEventState.MaxLength];
        taskTable[(int)KerberosEventState.BlackInWait].funcTable = BlackInWait;
        taskTable[(int)KerberosEventState.KerberosVoice].funcTable = KerberosVoice;
        taskTable[(int)KerberosEventState.KerberosVoiceWait].funcTable = KerberosVoiceWait;
        taskTable[(int)KerberosEventState.KerberosMotion].funcTable = KerberosMotion;
        taskTable[(int)KerberosEventState.KerberosMotionWait].funcTable = KerberosMotionWait;
        taskTable[(int)KerberosEventState.KerberosWait].funcTable = KerberosWait;
        taskTable[(int)KerberosEventState.BlackOut].funcTable = BlackOut;
        taskTable[(int)KerberosEventState.BlackOutWait].funcTable = BlackOutWait;

        manager = spineChara.manager;

        spineChara.isKerberos = true;

        //ブラックアウト
        ColorControll CC = manager.depthCanvasBG.AddComponent<ColorControll>();
        CC.image = manager.depthCanvasBG.GetComponent<Image>();
        // Fades the background image toward a dark grey over 0.8 s; BlackOut later fades it back
        // to white.
        CC.targetColor = new Color(0.25f, 0.25f, 0.25f, 1.0f);
        CC.playTime = 0.8f;

        SpineChangeColor(new Color(0.3f, 0.3f, 0.5f, 0.8f), 0.5f);
    }

    void Update()
    {
		taskTable[(int)kerberosEventState].funcTable();
    }

    // ブラックアウト
	private void BlackInWait()
	{
		timer += Time.deltaTime;
		if (timer > 2.0f)
		{
			timer = 0;
			kerberosEventState = KerberosEventState.KerberosVoice;
		}
	}

    // ボイス
    //ケルベロスの声
    private void KerberosVoice()
	{
        SoundManager.GetInstance().PlaySeDucking("st_keru_001", true);

		kerberosEventState = KerberosEventState.KerberosVoiceWait;
	}

	private void KerberosVoiceWait()
	{
		timer += Time.deltaTime;
		if (timer > 2.0f)
		{
			timer = 0;
			kerberosEventState = KerberosEventState.KerberosMotion;
		}
	}

	private void KerberosMotion()
	{
        GameObject obj = spineChara.transform.gameObject;

		Animator anim = obj.GetComponent<Animator>();
        anim.SetTrigger("Victory");

        spineChara.auraEffect.Play(spineChara.vecBasePosition, 0.32f);

		kerberosEventState = KerberosEventState.KerberosMotionWait;
	}

	private void KerberosMotionWait()
	{
		timer += Time.deltaTime;
		if (timer > 1.44f)
		{
			timer = 0;
			kerberosEventState = KerberosEventState.BlackOut;
		}
	}

	private void KerberosWait()
	{
	}

    //ブラックアウト
	private void BlackOut()
	{
		//ブラックアウト
		ColorControll CC = manager.depthCanvasBG.AddComponent<ColorControll>();
		CC.image = manager.depthCanvasBG.GetComponent<Image>();
		// White is the neutral tint, so this returns the background and characters to their
		// untinted colours.
		CC.targetColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        CC.playTime = 0.5f;
		SpineChangeColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.5f);

		kerberosEventState = KerberosEventState.BlackOutWait;
	}

	private void BlackOutWait()
	{
		timer += Time.deltaTime;

		if (timer > 0.8f)
		{
			timer = 0;
			Term();
		}
	}

	private void Term()
	{
        // Destroying only this component ends the cutscene; the character object remains.
        Destroy(this);
	}

    private void SpineChangeColor(Color targetColor, float playTime)
    {
        //色を変えるだけ
        for (int i = 0; i < manager.playerSpine.Length; i++)
        {
            SkeletonRenderer skeletonRenderer = manager.playerSpine[i].gameObject.GetComponent<SkeletonRenderer>();
            Spine.Skeleton skeleton = skeletonRenderer.skeleton;

            // A new ColorControllSpine is added on each call, and each one drives the skeleton's
            // colour toward targetColor over playTime.
            ColorControllSpine CC = manager.playerSpine[i].gameObject.AddComponent<ColorControllSpine>();
            CC.targetColor = targetColor;
            CC.skeleton = skeleton;
            CC.playTime = playTime;
        }
        for (int i = 0; i < manager.enemySpine.Length; i++)
        {
            // The featured character is skipped, so it stays at full colour while the rest are
            // dimmed.
            if (manager.enemySpine[i] != spineChara)
            {
                SkeletonRenderer skeletonRenderer = manager.enemySpine[i].gameObject.GetComponent<SkeletonRenderer>();
                Spine.Skeleton skeleton = skeletonRenderer.skeleton;

                ColorControllSpine CC = manager.enemySpine[i].gameObject.AddComponent<ColorControllSpine>();
                CC.targetColor = targetColor;
                CC.skeleton = skeleton;
                CC.playTime = playTime;
            }
        }
    }

}
