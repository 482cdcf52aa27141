using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of the scene "Main". It runs the sub-scenes (one screen each, the prefab
/// "Prefabs/Scenes/{Scene}" that carries the screen's script) under itself, keeps the history for
/// the back buttons, the back-key (escape) stack and the touch flag, and loads the Unity scene
/// "Battle" by name. It outlives scene loads, so the battle can reach it; when "Main" loads again
/// the new root replaces it and opens VariableManager.appMainCurrentScene instead of the Splash.
/// </summary>
public class AppMain : MonoBehaviour
{
	public enum Scene
	{
		Splash,
		TitleMain,
		InputName,
		AssetDownload,
		Drama,
		WorldMap,
		QuestSelect,
		BattleReady,
		Result,
		MedalListMain,
		MedalDetailMain,
		OtherMain,
		RaidListMain,
		EquipmentEdit,
		PlayerStatus,
		ItemListMain,
		FriendList,
		RaidStartMain,
		Exit,
		None,
	}

	/// <summary>
	/// What happens to the screen being left. KeepAlive hides it and records it in the history so
	/// ChangePrevScene returns to it; Destroy removes it. PrevScene (1) is the step count callers
	/// pass to ChangePrevScene.
	/// </summary>
	public enum SceneOption
	{
		Destroy = 0,
		PrevScene = 1,
		KeepAlive = 2,
	}

	/// <summary>Called once the out transition has covered the screen, just before the swap.</summary>
	public delegate void OnChangeSceneBefore();

	public const string SCENE_PREFAB_PATH = "Prefabs/Scenes/{0}";
	/// <summary>The setting that points the game at a server (environment variable).</summary>
	public const string API_URL_ENV = "GAME_API_URL";
	/// <summary>The same setting as a command-line argument: --api-url=URL.</summary>
	public const string API_URL_ARG = "--api-url=";

	public bool isSceneChanging = false;
	// The new screen is open and its transition-in runs; a change it asks for meanwhile waits in changeAfterOpening.
	bool sceneOpening;
	Action changeAfterOpening;
	public bool isTouchEnabled = true;
	public bool isEscapeEnabled = true;

	private static AppMain instance = null;

	// Made by GetInstance in a scene that has no AppMain (the battle): it opens no sub-scene.
	private bool isBare = false;
	// This root replaced an earlier AppMain, i.e. "Main" was loaded again (back from the battle).
	private bool isReturning = false;
	private Scene currentScene = Scene.None;
	private readonly Dictionary<Scene, GameObject> sceneObjects = new Dictionary<Scene, GameObject>();
	private readonly List<Scene> sceneHistory = new List<Scene>();
	private readonly List<Action> escapeStack = new List<Action>();
	private string lastErrorMessage = string.Empty;

	public static AppMain GetInstance()
	{
		if (instance == null) {
			AppMain app = new GameObject("AppMain").AddComponent<AppMain>();
			app.isBare = true;
			instance = app;
		}
		return instance;
	}

	/// <summary>The platform flag: the server's env says this is the Apple release.</summary>
	public static bool isApple()
	{
		return AppData.GetInstance().systemData.env == (int)ConstData.EnvironmentType.Apple;
	}

	/// <summary>Shown to the developer when something could not be loaded; logged here.</summary>
	public string errorMessage {
		get { return lastErrorMessage; }
		set {
			lastErrorMessage = value ?? string.Empty;
			if (lastErrorMessage.Length > 0) {
				Debug.LogWarning("AppMain error: " + lastErrorMessage);
			}
		}
	}

	void Awake()
	{
		if (instance != null && instance != this) {
			isReturning = true;
			Destroy(instance.gameObject);
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		if (GetComponent<FelloPush>() == null) {
			gameObject.AddComponent<FelloPush>();
		}
	}

	void Start()
	{
		if (isBare) {
			return;
		}
		// The debug overlay of the scene "Main" (it shows itself only in debug builds).
		if (GetComponent<AppDebug>() == null) {
			gameObject.AddComponent<AppDebug>();
		}
		// The scene's other boot objects: frame rate and resolution (SettingScript), analytics start.
		Instantiate(Resources.Load("Prefabs/SettingScript"));
		Instantiate(Resources.Load("Prefabs/GoogleUniversalAnalyticsBoot"));
		// The request queue of the menu scenes lives under the root (the battle brings its own).
		WebAPIProcess.Load(gameObject);
		// The asset loader is there from the start, as the Main scene's manager, so its Start has read the
		// local asset state (Revision) before the Splash compares it with the server's.
		DontDestroyOnLoad(AssetLoader.AssetLoadManager.Instance.gameObject);
		Scene first = isReturning ? VariableManager.appMainCurrentScene : Scene.Splash;
		ChangeScene(first, null, null, SceneOption.Destroy);
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && isEscapeEnabled && !isSceneChanging && escapeStack.Count > 0) {
			escapeStack[escapeStack.Count - 1]();
		}
	}

	void OnDestroy()
	{
		if (instance == this) {
			instance = null;
		}
	}

	// ---- sub-scenes ----

	public void ChangeScene(Scene scene, TransitionData outData, TransitionData inData, SceneOption option = SceneOption.Destroy, bool touchDisable = false, bool unloadAssets = false, OnChangeSceneBefore onBefore = null)
	{
		if (isSceneChanging) {
			// Asked for by the screen being opened (a screen that routes on at once, as the Splash does after
			// a fast reply): it runs when the opening ends. Asked for while leaving a screen: ignored.
			if (sceneOpening) {
				changeAfterOpening = () => ChangeScene(scene, outData, inData, option, touchDisable, unloadAssets, onBefore);
			}
			Debug.LogWarning("AppMain: " + (sceneOpening ? "delayed" : "ignored") + " ChangeScene(" + scene + ") during a scene change");
			return;
		}
		bool keep = option == SceneOption.KeepAlive;
		StartCoroutine(ChangeSceneCoroutine(scene, outData, inData, keep, keep, touchDisable, unloadAssets, onBefore));
	}

	public void ChangeScene(Scene scene, SceneOption option, bool touchDisable = false, OnChangeSceneBefore onBefore = null)
	{
		ChangeScene(scene, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DEFAULT_SCENE_IN, option, touchDisable, false, onBefore);
	}

	/// <summary>Leaves "Main" for a Unity scene (the battle), remembering the current sub-scene.</summary>
	public void ChangeScene(string levelName, TransitionData outData, TransitionData inData = null)
	{
		if (isSceneChanging) {
			Debug.LogWarning("AppMain: ignored ChangeScene(\"" + levelName + "\") during a scene change");
			return;
		}
		StartCoroutine(LoadLevelCoroutine(levelName, outData, inData));
	}

	/// <summary>Goes back count steps in the history, destroying the current screen.</summary>
	public void ChangePrevScene(int count)
	{
		ChangePrevScene(count, false);
	}

	/// <summary>Goes back one step; keepAlive hides the current screen instead of destroying it (it opens anew when next opened).</summary>
	public void ChangePrevScene(bool keepAlive)
	{
		ChangePrevScene(1, keepAlive);
	}

	private void ChangePrevScene(int count, bool keepAlive)
	{
		if (isSceneChanging) {
			Debug.LogWarning("AppMain: ignored ChangePrevScene during a scene change");
			return;
		}
		if (sceneHistory.Count == 0) {
			Debug.LogWarning("AppMain: no previous scene");
			return;
		}
		int index = Mathf.Max(sceneHistory.Count - Mathf.Max(count, 1), 0);
		Scene target = sceneHistory[index];
		// The target stays in the history until it opens (OpenScene goes back to it).
		sceneHistory.RemoveRange(index + 1, sceneHistory.Count - index - 1);
		StartCoroutine(ChangeSceneCoroutine(target, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DEFAULT_SCENE_IN, keepAlive, false, false, false, null));
	}

	/// <summary>Forgets the history and destroys the hidden screens kept for it.</summary>
	public void ClearSceneHistory()
	{
		sceneHistory.Clear();
		List<Scene> hidden = new List<Scene>();
		foreach (KeyValuePair<Scene, GameObject> pair in sceneObjects) {
			if (pair.Key != currentScene) {
				hidden.Add(pair.Key);
			}
		}
		foreach (Scene scene in hidden) {
			if (sceneObjects[scene] != null) {
				Destroy(sceneObjects[scene]);
			}
			sceneObjects.Remove(scene);
		}
	}

	public Scene GetScene()
	{
		return currentScene;
	}

	/// <summary>The live (shown or kept) object of a sub-scene, or null.</summary>
	public GameObject GetSceneObject(Scene scene)
	{
		GameObject obj;
		if (sceneObjects.TryGetValue(scene, out obj) && obj != null) {
			return obj;
		}
		return null;
	}

	private IEnumerator ChangeSceneCoroutine(Scene scene, TransitionData outData, TransitionData inData, bool keepCurrent, bool recordCurrent, bool touchDisable, bool unloadAssets, OnChangeSceneBefore onBefore)
	{
		isSceneChanging = true;
		if (touchDisable) {
			TouchDisable();
		}
		if (outData != null) {
			yield return new WaitForSeconds(outData.deray + outData.duration);
		}
		if (onBefore != null) {
			onBefore();
		}
		LeaveCurrentScene(keepCurrent, recordCurrent);
		if (scene == Scene.Exit) {
			Application.Quit();
		} else {
			OpenScene(scene);
		}
		sceneOpening = true;
		if (unloadAssets) {
			Resources.UnloadUnusedAssets();
		}
		if (inData != null) {
			yield return new WaitForSeconds(inData.deray + inData.duration);
		}
		if (touchDisable) {
			TouchEnable();
		}
		sceneOpening = false;
		isSceneChanging = false;
		if (changeAfterOpening != null) {
			Action next = changeAfterOpening;
			changeAfterOpening = null;
			next();
		}
	}

	private void LeaveCurrentScene(bool keep, bool record)
	{
		if (currentScene == Scene.None) {
			return;
		}
		GameObject obj = GetSceneObject(currentScene);
		if (record) {
			sceneHistory.Add(currentScene);
		}
		if (keep) {
			if (obj != null) {
				obj.SetActive(false);
			}
		} else {
			// Gone before the next screen opens, as a screen kept alive is hidden before it: what its closing
			// does (the menu bar hidden) comes before what the next screen's opening does.
			if (obj != null) {
				DestroyImmediate(obj);
			}
			sceneObjects.Remove(currentScene);
		}
		currentScene = Scene.None;
	}

	private void OpenScene(Scene scene)
	{
		if (scene == Scene.None) {
			return;
		}
		// Opening a screen that is in the history goes back to it: the entries above it go.
		int index = sceneHistory.IndexOf(scene);
		if (index >= 0) {
			sceneHistory.RemoveRange(index, sceneHistory.Count - index);
		}
		GameObject obj = GetSceneObject(scene);
		// A screen kept hidden but out of the history (left with ChangePrevScene(true)) opens anew, set up as its
		// caller asks (the medal details of another medal); one in the history is gone back to as it was.
		if (obj != null && index < 0) {
			DestroyImmediate(obj);
			obj = null;
		}
		if (obj != null) {
			obj.SetActive(true);
		} else {
			GameObject prefab = Resources.Load<GameObject>(string.Format(SCENE_PREFAB_PATH, scene));
			obj = prefab.Clone(gameObject);
			obj.name = scene.ToString();
			sceneObjects[scene] = obj;
		}
		currentScene = scene;
		Debug.Log("AppMain scene: " + scene);
	}

	private IEnumerator LoadLevelCoroutine(string levelName, TransitionData outData, TransitionData inData)
	{
		isSceneChanging = true;
		if (outData != null) {
			yield return new WaitForSeconds(outData.deray + outData.duration);
		}
		VariableManager.appMainCurrentScene = currentScene;
		foreach (GameObject obj in sceneObjects.Values) {
			if (obj != null) {
				Destroy(obj);
			}
		}
		sceneObjects.Clear();
		sceneHistory.Clear();
		currentScene = Scene.None;
		// The battle makes its own request queue under its manager.
		WebAPIProcess api = WebAPIProcess.GetInstance();
		if (api != null) {
			Destroy(api.gameObject);
		}
		yield return null;
		yield return Application.LoadLevelAsync(levelName);
		if (inData != null) {
			yield return new WaitForSeconds(inData.deray + inData.duration);
		}
		isSceneChanging = false;
	}

	// ---- back key ----

	public void AddEscape(Action handler)
	{
		escapeStack.Add(handler);
	}

	public void RemoveEscape(Action handler)
	{
		int index = escapeStack.LastIndexOf(handler);
		if (index >= 0) {
			escapeStack.RemoveAt(index);
		}
	}

	public void EnableEscape()
	{
		isEscapeEnabled = true;
	}

	public void DisableEscape()
	{
		isEscapeEnabled = false;
	}

	// ---- touch ----

	public void TouchEnable()
	{
		isTouchEnabled = true;
	}

	public void TouchDisable()
	{
		isTouchEnabled = false;
	}

	// ---- resources and settings ----

	public GameObject ResourceLoad(string path)
	{
		return Resources.Load<GameObject>(path);
	}

	public T ResourceLoad<T>(string path) where T : UnityEngine.Object
	{
		return Resources.Load<T>(path);
	}

	/// <summary>
	/// The server the game starts from: the command-line argument --api-url=URL, else the
	/// environment variable GAME_API_URL, else ConstData's URL (staging in debug builds).
	/// </summary>
	public string GetInitApiUrl()
	{
		foreach (string arg in Environment.GetCommandLineArgs()) {
			if (arg.StartsWith(API_URL_ARG, StringComparison.Ordinal) && arg.Length > API_URL_ARG.Length) {
				return arg.Substring(API_URL_ARG.Length).TrimEnd('/');
			}
		}
		string url = Environment.GetEnvironmentVariable(API_URL_ENV);
		if (!string.IsNullOrEmpty(url)) {
			return url.TrimEnd('/');
		}
		return Debug.isDebugBuild ? ConstData.INIT_API_URL_STG : ConstData.INIT_API_URL_PROD;
	}

	public string GetMovieAssetUrl()
	{
		return Debug.isDebugBuild ? ConstData.MOVIE_ASSET_URL_STG : ConstData.MOVIE_ASSET_URL_PROD;
	}

	/// <summary>Plays a downloaded movie full-screen from the asset folder (the path comes from the asset loader).</summary>
	public void PlayMovie(string fileName)
	{
		Movie.PlayMovie(AssetLoader.AssetLoadManager.Instance.getAssetLocalSchema(fileName));
	}

	/// <summary>Schedules the "stamina is full" notification (the device call is logged).</summary>
	public void SendLocalNotification(DateTime date)
	{
		Debug.Log("local notification: " + date.ToString("yyyy-MM-dd HH:mm:ss"));
	}

	/// <summary>Scales the IMGUI drawing from a width x height reference layout to the screen.</summary>
	public void AutoResize(int width, int height)
	{
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3((float)Screen.width / width, (float)Screen.height / height, 1f));
	}
}
