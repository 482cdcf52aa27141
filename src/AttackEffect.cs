/*
 * Loads two effect prefabs from asset bundles and plays them as a chained attack hit. The main
 * effect is placed by Play; a second, attribute-specific effect stays at zero scale until the main
 * effect's StoppedEvent moves it onto the target and plays it. Start launches both load coroutines
 * and parks the state on Nothing, and each SPFX LoadedEvent raises its own flag, so IsLoad is true
 * only when both have fired. Play switches Update's dispatch to PlayWait, which starts the main
 * effect once the delay has passed and then returns to Nothing. Term destroys whichever instances
 * exist and then the component.
 */
using SPFX;
using UnityEngine;

public class AttackEffect : BaseLoadEffect
{
    public Manager manager;
    /// <summary>
    /// Indexes the fire/water/wind table in Start, so only 0, 1 and 2 are valid; any other value
    /// throws there.
    /// </summary>
    public int attribute;
    /// <summary>
    /// Added to the Y of every position this component sets: the main effect in Play and SetPos,
    /// and the second effect when it is moved onto the target.
    /// </summary>
    public float offsetY;
    /// <summary>
    /// Seconds accumulated in PlayWait; zeroed once the effect fires, so the next Play counts its
    /// delay from zero.
    /// </summary>
    private float timer;
    /// <summary>
    /// Set by Play; while it is null, the StoppedEvent handler never triggers the second effect.
    /// </summary>
    private SpineChara targetSpine;
    private GameObject objDxEff;
    private global::SPFX.SPFXInstance spfxDxEff;
    /// <summary>
    /// Raised by the second effect's LoadedEvent; IsLoad needs it together with the inherited
    /// isLoad.
    /// </summary>
    private bool isDxLoad;

    private void Start()
    {
        // With Manager.isNoSpark set, the component removes itself before building the table or
        // starting any load, so no effect objects are created.
        if (Manager.isNoSpark)
        {
            UnityEngine.Object.Destroy(this);
            return;
        }
        // Slots follow AssetEffectState order (LoadWait, PlayWait, PlayLoop, Nothing), because
        // Update indexes this table by casting the state to int.
        this.taskTable = new BaseLoadEffect.funcArray[] { new BaseLoadEffect.funcArray(), new BaseLoadEffect.funcArray(), new BaseLoadEffect.funcArray(), new BaseLoadEffect.funcArray() };
        this.taskTable[0].funcTable = new BaseLoadEffect.taskFunction(this.LoadWait);
        this.taskTable[1].funcTable = new BaseLoadEffect.taskFunction(this.PlayWait);
        this.taskTable[2].funcTable = new BaseLoadEffect.taskFunction(this.PlayLoop);
        this.taskTable[3].funcTable = new BaseLoadEffect.taskFunction(this.Nothing);
        string[] strArray = new string[] { "fire", "water", "wind" };
        base.StartCoroutine(this.effectLoadCoroutine($"{this.prefabName}.prefab"));
        // The second prefab's name comes from the attribute; for example, attribute 1 selects the
        // water variant.
        base.StartCoroutine(this.effectDxLoadCoroutine($"SPFXlc_dk_magic_{strArray[this.attribute]}.prefab"));
        // Parking on Nothing keeps Update idle while the coroutines load; only Play moves the
        // state on.
        this.assetEffectState = BaseLoadEffect.AssetEffectState.Nothing;
    }

    private void Update()
    {
        this.taskTable[(int) this.assetEffectState].funcTable();
    }

    public void PlayWait()
    {
        // Frame time accumulates until it exceeds delayTime; with a delay of 0.42 and 60 fps
        // frames, it fires on about the 26th frame. It then plays the sound if one is named,
        // starts the main effect and drops back to Nothing, so each Play call fires the effect
        // once.
        this.timer += Time.deltaTime;
        if (this.timer > this.delayTime)
        {
            if (this.seName != null)
            {
                SoundManager.GetInstance().PlaySE(this.seName, true, false);
            }
            this.spfxEff.Play();
            this.timer = 0f;
            this.assetEffectState = BaseLoadEffect.AssetEffectState.Nothing;
        }
    }

    public void Play(Vector3 vec, Vector3 scale, float delay = 0f, SpineChara targetSpine = null)
    {
        // objEff must already exist, so Play belongs after IsLoad returns true. targetSpine is
        // kept for the StoppedEvent handler that launches the second effect.
        this.delayTime = delay;
        this.targetSpine = targetSpine;
        this.assetEffectState = BaseLoadEffect.AssetEffectState.PlayWait;
        // vec is a struct copy, so raising its Y affects only this placement; y 1.0 with offsetY
        // 0.5 places the effect at 1.5.
        vec.y += this.offsetY;
        this.objEff.gameObject.transform.SetPos( vec.x, vec.y, vec.z);
        this.objEff.gameObject.transform.SetScale( scale.x, scale.y, scale.z);
    }

    public void SetPos(Vector3 vec)
    {
        // Moves the main effect without touching the state, applying the same offsetY as Play.
        this.objEff.gameObject.transform.SetPos(vec.x, vec.y + this.offsetY, vec.z);
    }

    public bool IsLoad()
    {
        if (!this.isLoad)
        {
            return false;
        }
        if (!this.isDxLoad)
        {
            return false;
        }
        return true;
    }

    private System.Collections.IEnumerator effectLoadCoroutine(string fileName)
    {
        // On a missing asset, the callback logs the file name, stores the message in
        // Manager.assetErrorMessage and destroys this component. Otherwise it instantiates the
        // prefab at the origin with the configured scale and rotation and wires the load and stop
        // events.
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
                this.objEff = UnityEngine.Object.Instantiate(asset as GameObject, Vector3.zero, Quaternion.identity) as GameObject;
                this.objEff.transform.SetScale( this.scale.x, this.scale.y, this.scale.z);
                this.objEff.transform.localRotation = Quaternion.Euler(this.rotate);
                // The instance name gets this object's name appended, so each spawned effect
                // carries its owner's name.
                this.objEff.name = $"{this.objEff.name}{this.gameObject.name}";
                this.spfxEff = this.objEff.GetComponent<SPFX.SPFXInstance>();
                // With auto-run off, the effect waits for the explicit Play in PlayWait.
                this.spfxEff.IsAutoRun = false;
                this.spfxEff.IsLoop = this.loop;
                this.spfxEff.LoadedEvent = delegate (object spfxObj)
                {
                    this.isLoad = true;
                };
                // When the main effect stops, the second effect is scaled from zero to 1, moved to
                // the target's current position plus offsetY, and played. If no target was passed
                // to Play, nothing follows.
                this.spfxEff.StoppedEvent = delegate (object spfxObj)
                {
                    if ((this.objDxEff != null) && (this.targetSpine != null))
                    {
                        this.objDxEff.transform.SetScale( 1f, 1f, 1f);
                        this.objDxEff.transform.SetPos(this.targetSpine.transform.position.x, this.targetSpine.transform.position.y + this.offsetY, this.targetSpine.transform.position.z);
                        this.spfxDxEff.Play();
                    }
                };
            }
        }));
    }

    /// <summary>
    /// Loads the main effect synchronously from Resources instead of a bundle, wiring it like the
    /// coroutine callback, and also moves it to the UI draw layer when gui is set.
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
            if ((this.objDxEff != null) && (this.targetSpine != null))
            {
                this.objDxEff.transform.SetScale( 1f, 1f, 1f);
                this.objDxEff.transform.SetPos(this.targetSpine.transform.position.x, this.targetSpine.transform.position.y + this.offsetY, this.targetSpine.transform.position.z);
                this.spfxDxEff.Play();
            }
        };
    }

    /// <summary>
    /// Loads the attribute-specific effect; it takes rotate and loop from this component's
    /// settings, but not its scale.
    /// </summary>
    private System.Collections.IEnumerator effectDxLoadCoroutine(string fileName)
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
                this.objDxEff = UnityEngine.Object.Instantiate(asset as GameObject, Vector3.zero, Quaternion.identity) as GameObject;
                // Zero scale keeps this instance hidden until the main effect's StoppedEvent
                // handler sets it to 1.
                this.objDxEff.transform.SetScale(0f, 0f, 0f);
                this.objDxEff.transform.localRotation = Quaternion.Euler(this.rotate);
                this.objDxEff.gameObject.name = $"{this.objDxEff.name}{this.gameObject.name}";
                this.spfxDxEff = this.objDxEff.GetComponent<SPFX.SPFXInstance>();
                this.spfxDxEff.IsAutoRun = false;
                this.spfxDxEff.IsLoop = this.loop;
                this.spfxDxEff.LoadedEvent = delegate (object spfxObj)
                {
                    this.isDxLoad = true;
                };
                // The handler is empty, so nothing follows the second effect.
                this.spfxDxEff.StoppedEvent = delegate (object spfxObj)
                {
                };
            }
        }));
    }

    /// <summary>
    /// Synchronous Resources path for the second effect; unlike the bundle path, it applies the
    /// configured scale rather than zero.
    /// </summary>
    private void EffectDxLoad(string fileName)
    {
        UnityEngine.Object obj2 = Resources.Load(fileName);
        if (obj2 == null)
        {
            Debug.LogError((object) $"{fileName}がみつかりません");
            Debug.Break();
        }
        this.objDxEff = UnityEngine.Object.Instantiate(obj2, UnityEngine.Vector3.zero, Quaternion.identity) as GameObject;
        this.objDxEff.transform.SetScale( this.scale.x, this.scale.y, this.scale.z);
        this.objDxEff.transform.localRotation = Quaternion.Euler(this.rotate);
        this.spfxDxEff = this.objDxEff.GetComponent<global::SPFX.SPFXInstance>();
        this.spfxDxEff.IsAutoRun = false;
        this.spfxDxEff.IsLoop = this.loop;
        if (this.gui)
        {
            this.spfxDxEff.DrawLayer = global::SPFX.eDrawLayer.UI;
        }
        this.spfxDxEff.LoadedEvent = delegate (object spfxObj) {
            this.isDxLoad = true;
        };
        this.spfxDxEff.StoppedEvent = delegate (object spfxObj) {
        };
    }

    /// <summary>
    /// Each instance is null-checked because either load may have failed or not yet completed.
    /// </summary>
    public void Term()
    {
        if (this.objEff != null)
        {
            UnityEngine.Object.Destroy(this.objEff);
        }
        if (this.objDxEff != null)
        {
            UnityEngine.Object.Destroy(this.objDxEff);
        }
        UnityEngine.Object.Destroy(this);
    }
}
