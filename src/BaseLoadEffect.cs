/*
 * Base component for loaded SPFX effects. It holds the shared settings and the instance, and
 * drives them through a table of per-state handlers that Update picks by assetEffectState. Here
 * Play only raises playFlg, after which Update counts delayTime down to zero. PlayWait starts the
 * effect once both hold, and PlayLoop keeps the instance above spineChara every frame.
 */
using AssetLoader;
using SPFX;
using UnityEngine;

public class BaseLoadEffect : MonoBehaviour
{
    public string prefabName;
    public Quaternion quaternion;
    public SpineChara spineChara;
    public Vector3 position = Vector3.zero;
    public Vector3 scale = new Vector3(1f, 1f, 1f);
    public Vector3 rotate = new Vector3(0f, 0f, 0f);
    public float y_padding = 1.2f;
    public float delayTime;
    public bool loop;
    public bool gui;
    public string seName;
    protected bool playFlg;
    public GameObject objEff;
    protected global::SPFX.SPFXInstance spfxEff;
    protected bool isLoad;
    protected funcArray[] taskTable;
    protected AssetEffectState assetEffectState;

    private void Start()
    {
        // Slot order matches AssetEffectState because Update indexes by the cast state; MaxLength
        // has no slot.
        this.taskTable = new funcArray[] { new funcArray(), new funcArray(), new funcArray(), new funcArray() };
        this.taskTable[0].funcTable = new taskFunction(this.LoadWait);
        this.taskTable[1].funcTable = new taskFunction(this.PlayWait);
        this.taskTable[2].funcTable = new taskFunction(this.PlayLoop);
        this.taskTable[3].funcTable = new taskFunction(this.Nothing);
        this.assetEffectState = AssetEffectState.LoadWait;
    }

    private void Update()
    {
        // The handler runs before the countdown, so playback starts one frame after delayTime
        // reaches zero. With a delay of 0.1 and 0.05 s frames, the effect plays on the third
        // frame.
        this.taskTable[(int) this.assetEffectState].funcTable();
        if (this.playFlg)
        {
            this.delayTime -= Time.deltaTime;
            if (this.delayTime <= 0f)
            {
                this.delayTime = 0f;
            }
        }
    }

    public void Term()
    {
        // Destroys the instance before the component.
        UnityEngine.Object.Destroy(this.objEff);
        UnityEngine.Object.Destroy(this);
    }

    protected void LoadWait()
    {
    }

    protected void PlayWait()
    {
        if (this.playFlg && (this.delayTime <= 0f))
        {
            if (this.seName != null)
            {
                SoundManager.GetInstance().PlaySE(this.seName, true, false);
            }
            this.spfxEff.Play();
            this.assetEffectState = AssetEffectState.PlayLoop;
        }
    }

    protected void PlayLoop()
    {
        // y_padding lifts the effect above the character; it is 1.2 by default.
        if (this.spineChara != null)
        {
            Vector3 position = this.spineChara.transform.position;
            position.y += this.y_padding;
            this.objEff.transform.position = position;
        }
    }

    protected void Nothing()
    {
    }

    public void Play()
    {
        this.playFlg = true;
    }

    public void KickTrigger(char trigger)
    {
        // Requires spfxEff, so this only works after loading.
        this.spfxEff.KickTrigger(trigger);
    }

    public bool GetLoad()
    {
        return this.isLoad;
    }

    public enum AssetEffectState
    {
        LoadWait,
        PlayWait,
        PlayLoop,
        Nothing,
        MaxLength
    }

    public struct funcArray
    {
        public BaseLoadEffect.taskFunction funcTable;
    }

    public delegate void taskFunction();
}
