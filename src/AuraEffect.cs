/*
 * Loads a caster aura effect whose prefab is picked by side, red for enemies and blue for players,
 * and plays it at a given point after an optional delay. The inherited state stays on LoadWait
 * until Play switches it to PlayWait, which starts the effect once and drops to Nothing. Callers
 * poll IsLoad before playing and GetPlayEnd afterwards; the StoppedEvent handler sets the latter.
 */
using SPFX;
using System.Collections;
using UnityEngine;

public class AuraEffect : BaseLoadEffect
{
    public Manager manager;
    public SpineChara spineChara;
    private float timer;
    private bool isPlayEnd;

    private void Start()
    {
        // With Manager.isNoSpark set, the component removes itself before anything is loaded.
        if (Manager.isNoSpark)
        {
            UnityEngine.Object.Destroy(this);
            return;
        }
        this.taskTable = new BaseLoadEffect.funcArray[] { new BaseLoadEffect.funcArray(), new BaseLoadEffect.funcArray(), new BaseLoadEffect.funcArray(), new BaseLoadEffect.funcArray() };
        this.taskTable[0].funcTable = new BaseLoadEffect.taskFunction(this.LoadWait);
        this.taskTable[1].funcTable = new BaseLoadEffect.taskFunction(this.PlayWait);
        this.taskTable[2].funcTable = new BaseLoadEffect.taskFunction(this.PlayLoop);
        this.taskTable[3].funcTable = new BaseLoadEffect.taskFunction(this.Nothing);
        // The side decides the prefab, overriding any prefabName set beforehand.
        if (this.spineChara.isEnemy)
        {
            this.prefabName = "SPFXlc_caster_aura_red";
        }
        else
        {
            this.prefabName = "SPFXlc_caster_aura_blue";
        }        
        base.StartCoroutine(this.effectLoadCoroutine($"{this.prefabName}.prefab"));
    }

    private void Update()
    {
        this.taskTable[(int) this.assetEffectState].funcTable();
    }

    public bool IsLoad()
    {
        if (!this.isLoad)
        {
            return false;
        }
        return true;
    }

    public bool GetPlayEnd()
    {
        return this.isPlayEnd;
    }

    public void PlayWait()
    {
        // The timer is zeroed when the effect fires, so the next Play counts its delay from zero.
        this.timer += Time.deltaTime;
        if (this.timer > this.delayTime)
        {
            if (this.seName != null)
            {
                // Uses the ducking variant of sound playback, unlike the other effects here.
                SoundManager.GetInstance().PlaySeDucking(this.seName, true);
            }

            this.spfxEff.Play();
            this.timer = 0f;
            this.assetEffectState = BaseLoadEffect.AssetEffectState.Nothing;
        }
    }

    public void Play(Vector3 vec, float delay = 0f)
    {
        this.delayTime = delay;
        // Requires objEff, so Play must follow a true IsLoad. Clearing isPlayEnd makes GetPlayEnd
        // report only this play's end.
        this.objEff.transform.position = vec;
        this.isPlayEnd = false;
        this.assetEffectState = BaseLoadEffect.AssetEffectState.PlayWait;
    }

    private IEnumerator effectLoadCoroutine(string fileName)
    {
        yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(fileName, typeof(GameObject), true, new AssetLoader.AssetLoadManager.OnLoadAssetBundleComplate((string asset_name, UnityEngine.Object asset) =>
        {
            if (asset == null)
            {
                Debug.LogError((object) $"ASSET:{fileName}が見つかりません", this.gameObject);
                Manager.assetErrorMessage = $"ASSET:{fileName}が見つかりません";
                UnityEngine.Object.Destroy(this);
            }
            else
            {
                // The instance gets the configured scale and rotation at the origin; Play moves it
                // later.
                this.objEff = UnityEngine.Object.Instantiate(asset as GameObject, Vector3.zero, Quaternion.identity) as GameObject;
                this.objEff.transform.SetScale( this.scale.x, this.scale.y, this.scale.z);
                this.objEff.transform.localRotation = Quaternion.Euler(this.rotate);
                this.spfxEff = this.objEff.GetComponent<SPFX.SPFXInstance>();
                this.spfxEff.IsAutoRun = false;
                this.spfxEff.IsLoop = this.loop;
                this.spfxEff.LoadedEvent = delegate (object spfxObj)
                {
                    this.isLoad = true;
                };
                // The StoppedEvent handler is the only place where isPlayEnd becomes true.
                this.spfxEff.StoppedEvent = delegate (object spfxObj)
                {
                    this.isPlayEnd = true;
                };
            }
        }));
    }

    /// <summary>
    /// Synchronous Resources path with the same event wiring, plus the UI draw layer when gui is
    /// set.
    /// </summary>
    private void EffectLoad(string fileName)
    {
        UnityEngine.Object obj2 = Resources.Load(fileName);
        if (obj2 == null)
        {
            Debug.LogError((object) $"{fileName}がみつかりません");
            Debug.Break();
        }
        this.objEff = UnityEngine.Object.Instantiate(obj2, UnityEngine.Vector3.zero, Quaternion.identity) as GameObject;
        this.objEff.transform.SetScale( this.scale.x, this.scale.y, this.scale.z);
        this.objEff.transform.localRotation = Quaternion.Euler(this.rotate);
        this.spfxEff = this.objEff.GetComponent<global::SPFX.SPFXInstance>();
        this.spfxEff.IsAutoRun = false;
        this.spfxEff.IsLoop = this.loop;
        if (this.gui)
        {
            this.spfxEff.DrawLayer = global::SPFX.eDrawLayer.UI;
        }
        this.spfxEff.LoadedEvent = delegate (object spfxObj) {
            this.isLoad = true;
        };
        this.spfxEff.StoppedEvent = delegate (object spfxObj) {
            this.isPlayEnd = true;
        };
    }
}
