using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws a dotted line between From and To by cloning a base sprite at even steps; From and To must
/// be set before Start runs.
/// </summary>
public class WorldMapLine : MonoBehaviour {

	private float 	fromX;
	private float 	fromY;
	private float 	toX;
	private float 	toY;

	private UISprite			sprite;
	private UISprite			spriteSub;
	private int  length;	//!< 印を打つ場所の長さ用変数 
	private int  width ;	//!< 印を打つ場所のx方向の長さ用変数 
	private int  hight ;	//!< 印を打つ場所のy方向の長さ用変数 
	private bool isSub = false;

	private static WorldMapLine		instance = null;
	private void Awake() {
		instance = this;
	}
	void Start () {
		if(GetIsSub()) {
			sprite		= this.gameObject.transform.Find("SpriteBaseSub").GetComponent<UISprite>();
		}
		else {
			sprite		= this.gameObject.transform.Find("SpriteBase").GetComponent<UISprite>();
		}
		
		DrawLine(GetPointCount());
	}
	
	public static WorldMapLine GetInstance() {
		return instance;
	}	
	public void SetIsSub(bool isSub) {
		this.isSub = isSub;
	}
	public bool GetIsSub() {
		return this.isSub;
	}
	
	/// <summary> 印を打つ個数を返す </summary>
	private int GetPointCount()
	{
		this.length = 0;
		
		// 距離の計算
		this.width = (int)(this.fromX - this.toX);
		this.width *= -1;
		
		this.hight = (int)(this.fromY - this.toY);
		this.hight *= -1;
		
		if(0 > this.width) this.width *= -1;
		if(0 > this.hight) this.hight *= -1;
		
		// 大きい方は何ピクセル先にいるかを把握する
		if(this.width >= this.hight) this.length = this.width;
		else	 this.length = this.hight;
		
		// Number of gaps along the longer axis, counted in sprite widths; e.g. a distance of 300
		// with width 20 gives 15 gaps and 16 dots.
		return  this.length / this.sprite.width;
	}
	
	private void DrawLine(int pointCount)
	{
		// 必要な黄色い○の個数から分けていき1個あたりの進む幅と高さを求める
		// (with no gap, under one sprite width, the one dot stands at From)
		float widthNum = (float)this.width / (float)Mathf.Max(pointCount, 1);
		
		float hightNum = (float)this.hight / (float)Mathf.Max(pointCount, 1);
		
		// X値から Y値 を足していき等間隔にする
		for(int i = 0 ; i <= pointCount; i++)
		{
			UISprite point = sprite.Clone<UISprite>(gameObject).GetComponent<UISprite>();

			if(this.fromX > this.toX) {
				point.gameObject.transform.SetPosX(this.fromX - widthNum * i);
			}
			else {
				point.gameObject.transform.SetPosX(this.fromX + widthNum * i);
			}
			if (this.fromY > this.toY) {
				point.gameObject.transform.SetPosY(this.fromY - hightNum * i);
			}
			else {
				point.gameObject.transform.SetPosY(this.fromY + hightNum * i);
			}

			// 引いた値が足りずに、黄色い○が消えているかもしれないので全てのオブジェクトを表示する
			point.gameObject.SetActive(true);
		}
	}

	void Update () 
	{
		// Intentionally blank
	}
	
	// 点で打つ起点の位置情報取得
	public void From(float x = 0, float y = 0) {
		this.fromX = x;
		this.fromY = y;
	}
	// 点で打つ終点の位置情報取得
	public void To  (float x = 0, float y = 0) {
		this.toX = x;
		this.toY = y;
	}
}
