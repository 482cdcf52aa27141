/*
 * Runs the login bonus screen. Start picks one of two characters at random and a voice line from
 * voiceType; LoadTexture then loads that character's texture from an asset bundle and shows the
 * character and submit button only once it arrives. Submitting asks for the hourly login bonus and
 * passes the received medals and unite data to an AutoUniteWindow cloned in Awake. Closing that
 * window asks for the user's medal list again.
 */
using AssetLoader;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoginBonus : MonoBehaviour
{
	public enum Chara{
		Majo,
		Miru
	}
	private AppData appData;
	private LinkedList<UserMedalData> receivedMedals;
	public GameObject prefabUniteWindow;

	/// <summary>
	/// Read by Start: 1 and 2 pick the 001 and 002 voice lines, and any other value picks the 022
	/// line.
	/// </summary>
	public static long voiceType = 0;
	private AutoUniteWindow uniteWindow;

	private void Awake()
	{
		this.appData = AppData.GetInstance();
		
		this.receivedMedals = new LinkedList<UserMedalData>();

		this.uniteWindow = this.prefabUniteWindow.Clone<AutoUniteWindow>(this.gameObject);
		this.uniteWindow.onClose = this.OnCloseUniteWindow;
		
	}

	public void OnCloseUniteWindow() {
		WebAPIProcess.GetInstance().Begin(new WebAPI.Users.Medals.Get());
	}

	public IEnumerator LoadTexture(int rand,string voiceFileName){
		// The loading view stays up until the texture callback runs; that callback also sizes the
		// UITexture to the loaded texture's pixel size.
		WebAPIProcess.GetInstance().EnableLoadingView();
		if (rand == (int)Chara.Majo) {
			UITexture tex = this.gameObject.transform.Find("Background/Majo/Texture").GetComponent<UITexture>();
			var fileName = "others_loginbonus_part_majo.png";
			yield return AssetLoadManager.Instance.LoadAssetBundle(fileName, typeof(Texture), true, (asset_name, asset) => {
				var tAsset = asset as Texture;
				tex.mainTexture = tAsset;
				tex.width = tAsset.width;
				tex.height = tAsset.height;
				this.gameObject.transform.Find("Background/Majo").gameObject.SetActive(true);
				this.gameObject.transform.Find("Background/SubmitButton").gameObject.SetActive(true);
				WebAPIProcess.GetInstance().DisableLoadingView();
				SoundManager.GetInstance().PlaySeDucking(voiceFileName, isForce: true);
			});
		} else {
			UITexture tex = this.gameObject.transform.Find("Background/Miru/Texture").GetComponent<UITexture>();
			var fileName = "others_loginbonus_part_miru.png";
			yield return AssetLoadManager.Instance.LoadAssetBundle(fileName, typeof(Texture), true, (asset_name, asset) => {
				var tAsset = asset as Texture;
				tex.mainTexture = tAsset;
				tex.width = tAsset.width;
				tex.height = tAsset.height;
				this.gameObject.transform.Find("Background/Miru").gameObject.SetActive(true);
				this.gameObject.transform.Find("Background/SubmitButton").gameObject.SetActive(true);
				WebAPIProcess.GetInstance().DisableLoadingView();
				SoundManager.GetInstance().PlaySeDucking(voiceFileName, isForce: true);
			});
		}
	}


	private void Start(){
		// Range with int bounds leaves out the upper bound, so rand is 0 (Majo) or 1 (Miru).
		int rand = UnityEngine.Random.Range (0,2);
		var voiceFile = "";
		if(rand == (int)Chara.Majo) {
			if(voiceType == 1){
				voiceFile = "emo_majo_001";
			}else if(voiceType == 2){
				voiceFile = "emo_majo_002";
			}
			else{
				voiceFile = "emo_majo_022";
			}
		}else{
			if(voiceType == 1){
				voiceFile = "emo_miru_001";
			}else if(voiceType == 2){
				voiceFile = "emo_miru_002";
			}else{
				voiceFile = "emo_miru_022";
			}
		}
		StartCoroutine(LoadTexture(rand, voiceFile));
	}

	private void Update()
	{
	
	}
	
	public void OnClickSubmit() {
		
		var api = new WebAPI.Users.LoginBonusHourlies.Get();
		api.onFinished = (WebAPI.Base result) => {

			// A null parent makes Show move the unite window to its parent's parent. If no medals
			// were received, Show does nothing and this screen still deactivates.
			this.uniteWindow.Show(api.receivedMedals, null, api.uniteDataList);

			this.gameObject.SetActive(false);
		};
		WebAPIProcess.GetInstance().Begin(api);
	}
}
