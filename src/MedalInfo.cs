/*
 * Shows a medal's level, rank frame, attribute, range and experience. SetMedal stores the level,
 * rarity and exp, then starts an asset-bundle load; every label and sprite is filled only when the
 * icon texture arrives in the callback.
 */
using UnityEngine;
using System.Collections;
using AssetLoader;

public class MedalInfo : MonoBehaviour {

	[SerializeField]
	private UITexture medalIcon;
	public ExpGet medalExp;

	[SerializeField]
	private UILabel medalLv;

	//レベル表示
	private int lv;
	//経験値
	public int exp;

	[SerializeField]
	private UISprite medalFrame;

	public UISprite rangeIconSprite;

	[SerializeField]
	public MedalRankSprite rankSprite;
	public UISprite attributeSprite;

	public int rank
	{
		get;
		private set;
	}

	void Awake(){
	}

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {

	}

	//メダル情報を取得
	public void SetMedal(UserMedalData userMedal)
	{
		//レベル取得
		lv = userMedal.level;

		//ランク取得
		rank = userMedal.rarity;

		//経験値を取得
		exp = userMedal.exp;

		rankSprite.SetDepth (300);

		StartCoroutine (AssetCorutine (userMedal));
	}

	IEnumerator AssetCorutine(UserMedalData userMedal)
	{
		yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(
			string.Format("{0}.png",userMedal.masterMedal.medalIconFileName),
			typeof(Texture), true, (asset_name, asset) => {
				medalIcon.mainTexture = asset as Texture;
				medalFrame.spriteName = string.Format("rank{0}", rank);
				medalLv.text = string.Format("Lv.{0}", lv);

				// The attribute and range enum values index the name arrays directly here, with no
				// -1 offset.
				attributeSprite.spriteName 		= ConstData.ATTRIBUTE_ICON_NAMES[(int)userMedal.masterMonster.attribute];
				rangeIconSprite.spriteName		= ConstData.RANGE_ICON_NAMES[(int)userMedal.masterMonster.range] ;

				medalExp.SetMedal(userMedal.exp,userMedal.level);
			}
		);
	}

	/// <summary>
	/// Reads the level from medalExp rather than the stored lv; obj is not used.
	/// </summary>
	public void LevelUp(GameObject obj){
		medalLv.text = string.Format("Lv.{0}", medalExp.level);
	}
}
