/*
 * Plays an SPFX effect from an asset object handed in beforehand. Start instantiates and
 * configures it, and any failure logs an error and calls Term. Update runs Wait until the delay
 * has passed, Play has been called and the effect has loaded, then fires it and switches to Exec,
 * which tracks running time and can stop it after lifespanTime. Whenever the effect reports
 * stopping, the StoppedEvent handler calls Term.
 */
using SPFX;
using UnityEngine;

public class BaseResidentEffect : MonoBehaviour
{
    public Manager manager;
    public UnityEngine.Object assetObject;
    public Vector3 pos = Vector3.zero;
    public Vector3 scale = new Vector3(1f, 1f, 1f);
    public Vector3 rotate = new Vector3(0f, 0f, 0f);
    public float offsetY;
    /// <summary>
    /// Counted in seconds from the first Update, not from the Play call.
    /// </summary>
    public float delay;
    public string seFile;
    public bool gui;
    public bool lifespan;
    /// <summary>
    /// Used only when lifespan is true; measured from the moment the effect fires.
    /// </summary>
    public float lifespanTime;
    private GameObject objEff;
    private global::SPFX.SPFXInstance spfxEff;
    private bool isLoad;
    private bool isPlay;
    private float timer;
    private float execTime;
    private funcArray[] taskTable;
    private BaseResidentEffectState baseResidentEffectState;

    private void Start()
    {
        // The table is built before the checks, so Update still finds handlers on the frame after
        // a failed Start, since Destroy is deferred.
        this.taskTable = new funcArray[] { new funcArray(), new funcArray() };
        this.taskTable[0].funcTable = new taskFunction(this.Wait);
        this.taskTable[1].funcTable = new taskFunction(this.Exec);
        if (this.assetObject == null)
        {
            Debug.LogError((object) $"assetObjectにデータがありません");
            this.Term();
        }
        else
        {
            // offsetY is added into pos itself, so pos holds the raised position afterwards.
            this.pos.y += this.offsetY;
            this.objEff = UnityEngine.Object.Instantiate(this.assetObject, this.pos, Quaternion.identity) as GameObject;
            if (this.objEff == null)
            {
                Debug.LogError((object) $"Instantiateに失敗しました");
                this.Term();
            }
            else
            {
                this.objEff.transform.SetScale( this.scale.x, this.scale.y, this.scale.z);
                this.objEff.transform.localRotation = Quaternion.Euler(this.rotate);
                this.spfxEff = this.objEff.GetComponent<SPFX.SPFXInstance>();
                if (this.spfxEff == null)
                {
                    Debug.LogError((object) $"SPFX.SPFXInstanceの取得に失敗しました");
                    this.Term();
                }
                else
                {
                    // With auto-run off, the effect waits for the explicit Play in Wait.
                    this.spfxEff.IsAutoRun = false;
                    if (this.gui)
                    {
                        this.spfxEff.DrawLayer = global::SPFX.eDrawLayer.UI;
                    }
                    this.spfxEff.LoadedEvent = delegate (object spfxObj) {
                        this.isLoad = true;
                    };
                    this.spfxEff.StoppedEvent = delegate (object spfxObj) {
                        this.Term();
                    };
                }
            }
        }
    }

    private void Update()
    {
        this.taskTable[(int) this.baseResidentEffectState].funcTable();
    }

    private void Wait()
    {
        this.timer += Time.deltaTime;
        // The timer keeps growing while Play or loading is pending, so a late Play fires, with no
        // extra delay, once the effect has loaded.
        if (this.timer >= this.delay)
        {
            if (this.isPlay)
            {
                if (this.isLoad)
                {
                    if (this.seFile != null)
                    {
                        SoundManager.GetInstance().PlaySE(this.seFile, true, false);
                    }
                    this.timer = 0f;
                    this.spfxEff.Play();
                    this.baseResidentEffectState = BaseResidentEffectState.Exec;
                }
            }
        }
    }

    private void Exec()
    {
        this.execTime += Time.deltaTime;
        // After 3 s of running, a diagnostic line with the time and IsPlaying state is logged
        // every frame.
        if (this.execTime > 3f)
        {
            bool flag = this.spfxEff.IsPlaying();
            string str = "TRUE";
            if (!flag)
            {
                str = "FALSE";
            }
            Debug.Log($"Exec execTime:{this.execTime} isPlay:{str}");
        }
        // Stop is requested on every frame past lifespanTime; with lifespanTime 2, that begins on
        // the first frame after 2 s.
        if (this.lifespan && (this.execTime > this.lifespanTime))
        {
            this.spfxEff.Stop();
        }
    }

    public void Play()
    {
        this.isPlay = true;
    }

    public void Term()
    {
        UnityEngine.Object.Destroy(this.objEff);
        // Destroys the instance first, then this component.
        UnityEngine.Object.Destroy(this);
    }

    public enum BaseResidentEffectState
    {
        Wait,
        Exec,
        MaxLength
    }

    public struct funcArray
    {
        public BaseResidentEffect.taskFunction funcTable;
    }

    public delegate void taskFunction();
}
