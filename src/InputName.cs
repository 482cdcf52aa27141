/*
 * Runs the new-game naming screen: the player enters three names in turn, first their own and then
 * two characters' names, and the last one registers the user with the server. Start reloads any
 * backed-up user data from stored keys, opens the window and loads three character textures in a
 * coroutine. OnClickSubmit moves inputState from playerName to majoName to miruName, swapping the
 * visible character and prefilling the defaults. Once registration finishes, the keys are stored
 * in PlayerPrefs, master and page data are requested and the drama scene starts. OnValidate
 * filters each typed character, and OnInputChange keeps submit disabled while the field is empty.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

public class InputName : MonoBehaviour
{
    public enum InputState
    {
        playerName,
        majoName,
        miruName
    };

    public UITexture chara1;
    public UITexture chara2;
    public UITexture chara3;

    [SerializeField]
    private UIInput inputName;

    [SerializeField]
    private CommonButton buttonSubmit;

    [SerializeField]
    private CommonWindow windowNewGame;

    /// <summary>
    /// Held as an int cast from InputState and advanced only by OnClickSubmit; Awake resets it to
    /// playerName.
    /// </summary>
    public int inputState = (int)InputState.playerName;

    public UILabel inputDescriptionMain;
    public UILabel inputDescriptionSub;

    public string playerName;
    /// <summary>
    /// Defaults prefilled into the field when their step begins, then overwritten with what the
    /// player submits.
    /// </summary>
    public string majoName = "マジョリカ";
    public string miruName = "ミルドナ";

    private AppData appData;

    void Awake()
    {
        inputState = (int)InputState.playerName;
        // Hooking the validator here makes each added character pass through OnValidate before it
        // is accepted.
        inputName.onValidate = OnValidate;
    }

    /// <summary>
    /// Returns the character to accept it, or '\0' to drop it. Surrogate halves are refused, so any
    /// character outside the Basic Multilingual Plane is blocked, and so is any single character
    /// that falls in one of the listed code point ranges.
    /// </summary>
    public char OnValidate(string text, int charIndex, char addedChar)
    {
        var unicationCharPattern = @"[\u2600-\u26FF]" +
            @"|[\u2700-\u27BF]" +
            @"|[\uE63E-\uE6A5]" +
            @"|[\uE6AC-\uE6AE]" +
            @"|[\uE6B1-\uE6BA]" +
            @"|[\uE6CE-\uE757]" +
            @"|[\uE468-\uE5DF]" +
            @"|[\uEA80-\uEB88]" +
            @"|[\uE001-\uE05A]" +
            @"|[\uE101-\uE15A]" +
            @"|[\uE201-\uE253]" +
            @"|[\uE301-\uE34D]" +
            @"|[\uE401-\uE44C]" +
            @"|[\uE501-\uE537]";

        if (!char.IsSurrogate(addedChar)
            && !Regex.IsMatch(addedChar.ToString(), unicationCharPattern))
        {
            return addedChar;
        }
        return '\0';
    }

    /// <summary>
    /// Loads the three textures one after another, each yield waiting for its load, with the
    /// loading view shown for the whole sequence; each callback sizes its UITexture to the
    /// texture's own width and height.
    /// </summary>
    public IEnumerator LoadCharas()
    {
        WebAPIProcess.GetInstance().EnableLoadingView();

        string fileName = "chara_01_normal.png";
        yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(fileName, typeof(Texture), true, (asset_name, asset) =>
        {
            Texture t = asset as Texture;
            chara1.mainTexture = t;
            chara1.width = t.width;
            chara1.height = t.height;
        });

        fileName = "chara_02_normal.png";
        yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(fileName, typeof(Texture), true, (asset_name, asset) =>
        {
            Texture t = asset as Texture;
            chara2.mainTexture = t;
            chara2.width = t.width;
            chara2.height = t.height;
        });

        fileName = "chara_03_normal.png";
        yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(fileName, typeof(Texture), true, (asset_name, asset) =>
        {
            Texture t = asset as Texture;
            chara3.mainTexture = t;
            chara3.width = t.width;
            chara3.height = t.height;
        });

        WebAPIProcess.GetInstance().DisableLoadingView();
    }

    void Start()
    {
        GoogleUniversalAnalytics tracker = GoogleUniversalAnalytics.Instance;
        tracker.sendEventHit("ClientState", "input_name_start");

        appData = AppData.GetInstance();

        var identityKey = PlayerPrefs.GetString("identityKey", string.Empty);
        var migrationKey = PlayerPrefs.GetString("migrationKey", string.Empty);
        // Both keys default to empty strings when they were never saved.
        appData.LoadBackupUserData(identityKey, migrationKey);

        windowNewGame.isOpen = true;
        // Sets the submit button to match whatever the field starts with.
        OnInputChange();

        StartCoroutine(LoadCharas());
    }

    void Update()
    {

    }



    public void OnClickSubmit()
    {
        if (inputState == (int)InputState.playerName)
        {
            chara1.gameObject.SetActive(false);
            chara2.gameObject.SetActive(true);
            playerName = inputName.value.ToString();
            inputState = (int)InputState.majoName;
            inputDescriptionMain.text = "あなたが想いを寄せる太陽の様な女の子の名前は？";
            inputName.value = majoName;
        }
        else if (inputState == (int)InputState.majoName)
        {
            chara2.gameObject.SetActive(false);
            chara3.gameObject.SetActive(true);
            majoName = inputName.value.ToString();
            inputState = (int)InputState.miruName;
            inputDescriptionMain.text = "あなたのことを慕う年下の元気な女の子の名前は？";
            inputName.value = miruName;
        }
        else
        {
            // Disabling submit first stops a second click from starting another registration while
            // this one is running.
            buttonSubmit.Disable();
            miruName = inputName.value.ToString();

            var api = new WebAPI.Users.Regist.Post();
            api.name = playerName;
            api.majoName = majoName;
            api.miruName = miruName;

            // A new identity key, 32 hex digits without hyphens from the N format, is made on each
            // final submit and is written to PlayerPrefs only after the request finishes.
            appData.userData.identityKey = System.Guid.NewGuid().ToString("N");

            api.onFinished = (apiBase) =>
            {
                PlayerPrefs.SetString("identityKey", appData.userData.identityKey);
                // migrationKey is read from userData when the request completes, so whatever
                // registration left there is what gets stored.
                PlayerPrefs.SetString("migrationKey", appData.userData.migrationKey);
                PlayerPrefs.Save();
                LoadMasterAndBackupData();
            };

            // The delay given to Begin is the title fade-out's deray plus the page fade-in's
            // duration.
            WebAPIProcess.GetInstance().Begin(api, TransitionData.TITLE_OUT.deray + TransitionData.MYPAGE_IN.duration);
        }
    }

    /// <summary>
    /// Master data is requested only if it is not loaded yet, and its callback then applies it and
    /// loads backup data; the page data request is always sent. The change to the prologue drama
    /// scene is issued right after both requests are queued, not from their callbacks.
    /// </summary>
    private void LoadMasterAndBackupData()
    {
        if (!appData.isMasterLoaded)
        {
            var apiMaster = new WebAPI.Master.Get();
            apiMaster.onFinished = (api) =>
            {
                AppData.GetInstance().SetMasterData();
                appData.LoadBackupData(false);
            };
            WebAPIProcess.GetInstance().Begin(apiMaster, 0);
        }

        var apiBackup = new WebAPI.Users.MyPage.Get();
        WebAPIProcess.GetInstance().Begin(apiBackup, 0);

        PlayerPrefs.SetInt("prologueState", 2);
        PlayerPrefs.Save();
        appData.dramaScriptFilename = "prologue_1";
        AppMain.GetInstance().ChangeScene(AppMain.Scene.Drama, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DRAMA_SCENE_IN, AppMain.SceneOption.Destroy, false, true);

        GoogleUniversalAnalytics tracker = GoogleUniversalAnalytics.Instance;
        tracker.sendEventHit("ClientState", "input_name_end");
    }

    /// <summary>
    /// Empty text disables submit; one or more characters enable it.
    /// </summary>
    public void OnInputChange()
    {
        if (inputName.value.Length > 0)
        {
            buttonSubmit.Enable();
        }
        else
        {
            buttonSubmit.Disable();
        }
    }
}
