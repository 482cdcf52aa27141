/*
 * Flies one tinted particle from a start point to an end point along a quadratic Bezier curve with
 * a random control point, then adds soulPower to a character's skill gauge. Start places the
 * hidden particle and sets its colour, DelayWait reveals it after delayTime, and Exec moves it
 * before Term.
 */
using UnityEngine;

public class SkillSuction : MonoBehaviour
{
	public SpineChara spineSuction;
	public ConstData.Attribute attributeType;
	public float delayTime;
	public float soulPower;			//	吸い込む魂の量
	public Vector3 vecStart;
	public Vector3 vecEnd;
	public Vector3 vecControll;
	public bool isDefence;

	public enum SkillSuctionState
	{
		DelayWait,
		Exec,

		MaxLength,
	};

	public struct funcArray
	{
		public taskFunction funcTable;
	};

	public delegate void taskFunction();

	private GameObject objSuction;
	private float timer;

	private funcArray[] taskTable;
	private SkillSuctionState skillSuctionState;
	
	// Use this for initialization
	void Start ()
	{
		// The control point is offset from the start before vecStart is raised by 2.8; isDefence
		// swaps which x range the random offset is drawn from.
		vecControll = vecStart;
		if (isDefence == true)
		{
			vecControll.x += Random.Range(4.0f, -12.0f);
		}
		else
		{
			vecControll.x += Random.Range(-4.0f, 12.0f);
		}
		vecControll.y += Random.Range(10.0f, 18.0f);
		vecControll.z += Random.Range(-8.0f, 8.0f);
		vecStart.y += 2.8f;

		objSuction = (GameObject)Instantiate(spineSuction.manager.resident.skillPerticleEffect);
		objSuction.transform.SetPos(vecStart.x, vecStart.y, vecStart.z);
		// Scale zero keeps the particle invisible until DelayWait sets it to 1.
		objSuction.transform.SetScale(0, 0, 0);

		//	カメラに向ける
		objSuction.transform.localRotation = Camera.main.transform.localRotation;

		MeshRenderer meshRenderer = objSuction.GetComponent<MeshRenderer>();
		// Starts from 0.4 grey and lifts only the attribute's own channel, so Fire gives (1, 0.4,
		// 0.4); any other attribute gives white.
		Color color = new Color(0.4f, 0.4f, 0.4f, 1);
		switch( attributeType )
		{
		case ConstData.Attribute.Fire:
			color.r = 1.0f;
			break;
		case ConstData.Attribute.Water:
			color.b = 1.0f;
			break;
		case ConstData.Attribute.Wind:
			color.g = 1.0f;
			break;
		default:
			color.r = 1;
			color.g = 1;
			color.b = 1;
			break;
		}
		meshRenderer.material.SetColor("_TintColor", color);

		//	テーブルの初期化
		taskTable = new funcArray[(int)SkillSuctionState.MaxLength];
		taskTable[(int)SkillSuctionState.DelayWait].funcTable = DelayWait;
		taskTable[(int)SkillSuctionState.Exec].funcTable = Exec;
	}

	// Update is called once per frame
	void Update ()
	{
		taskTable[(int)skillSuctionState].funcTable();
	}

	//	ディレイ待ち
	private void DelayWait()
	{
		timer += Time.deltaTime;
		if( timer > delayTime )
		{
			timer = 0;
			objSuction.transform.SetScale(1, 1, 1);
			skillSuctionState = SkillSuctionState.Exec;
		}
	}
	
	private void Exec()
	{
		// timer is the curve parameter, so the flight takes about one second; at timer 0.5 the
		// point is a quarter start, a half control point and a quarter end.
		timer += Time.deltaTime;

		//  2次ベジェ曲線  
		float x = (1 - timer) * (1 - timer) * vecStart.x
		 + 2 * (1 - timer) * timer * vecControll.x
			+ timer * timer * vecEnd.x;

		float y = (1 - timer) * (1 - timer) * vecStart.y
		    + 2 * (1 - timer) * timer * vecControll.y
		    + timer * timer * vecEnd.y;

		float z = (1 - timer) * (1 - timer) * vecStart.z
		    + 2 * (1 - timer) * timer * vecControll.z
		    + timer * timer * vecEnd.z;

		objSuction.transform.SetPos(x, y,z);

		//	カメラに向ける
		objSuction.transform.localRotation = Camera.main.transform.localRotation;

		if ( timer > 1.0f )
		{
			Term();
		}
	}

	public void Term()
	{
		// soulPower is added only while the character is not using a skill; the gauge is clamped
		// to its maximum and flashes unless exactly full, so 90 + 20 with max 100 gives 100 and no
		// flash.
		if (spineSuction.isSkill == false)
		{
			(spineSuction).currentSkillGauge += soulPower;
		}
		if ((spineSuction).currentSkillGauge > (spineSuction).maxSkillGauge)
		{
			(spineSuction).currentSkillGauge = (spineSuction).maxSkillGauge;
		}
		if ((spineSuction).currentSkillGauge != (spineSuction).maxSkillGauge)
		{
			spineSuction.skillGauge.StartFlash();
		}
		if ((spineSuction).medalIcon != null)
		{
			(spineSuction).medalIcon.SetAttrColorStart();
		}

		Destroy(objSuction);

		Destroy(this);
	}
}
