using System;
using UnityEngine;

/// <summary>
/// Damage and modifier formulas for battles.
/// </summary>
public class Calc
{
	// 壁ユニット位置補正
	public static readonly int[] WALLUNIT = new int[] {0, 25, 50};
	
	// 危険度補正
	public static readonly int[,] DISTANCE = new int[,] {
		// 前  横  後  前  横  後
		{   0,   0,   0,  25, 100, 100 },	//　遠
		{   0,   0,   0,   5,  40, 100 },	//　中
		{   0,   0,   0,   0,  25,  50 }	//　近
	};
	
	// 属性補正
	public static readonly float[,] ATTRIBUTE = new float[,] {
		//　炎   風   重   気   聖   幻
		{ 1.0f, 0.5f, 1.5f, 1.0f, 1.0f, 1.0f },	//　炎
		{ 1.5f, 1.0f, 0.5f, 1.0f, 1.0f, 1.0f },	//　風
		{ 0.5f, 1.5f, 1.0f, 1.0f, 1.0f, 1.0f },	//　重
		{ 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f },	//　気
		{ 1.0f, 1.0f, 1.0f, 1.0f, 1.25f, 1.0f },	//　聖
		{ 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.25f }	//　幻
	};
	
	// クリティカルダメージ計算ロジック
	public static readonly int CRITICAL_COEFFICIENT = 2;
	
	// 基本ダメージ計算
	public static int GetBaseDamage (int atk, int def)
	{
		float calcAtk = atk;
		float calcDef = def;
		// Division is in float, so def 0 gives infinity rather than throwing.
		float calcDamage = calcAtk / calcDef;
		
		// At least 1 before the random offset; atk 100 and def 50 gives 40.
		float baseDamage = Mathf.Max (1.0f, calcDamage * 20.0f);
		
		// Range(-5, 5) on ints returns -5 to 4, so the offset is -5% to +4%, truncated; 40 gives
		// -2 to +1.
		int damageOffset = (int) (baseDamage * (UnityEngine.Random.Range (-5, 5) / 100.0f));
		
		return (int)baseDamage + damageOffset;
	}
	
	// 危険属性補正
	public static int GetDistanceDecreaseRate (int range, int atkPosVer, int defPosVer)
	{
		// range is 1 to 3 and the column is atkPosVer + defPosVer + 1, which must fall in 0 to 5.
		return DISTANCE [range - 1, atkPosVer + defPosVer + 1];
	}
	
	// クリティカルレベル算出
	// atkAgi:		攻撃者の基本技術力
	// defAgi:		防御者の回避力
	// skillEffect:	クリティカル率上昇スキル効果
	public static int GetCriticalRate (int atkAgi, int defAgi, int skillEffect)
	{
		// (攻撃者の基本技術 / 攻撃者の基本技術 + 防御者の回避力) * 10 + クリティカル率上昇スキル効果
		return atkAgi * 10 / (atkAgi + defAgi) + skillEffect;
	}
	
	// 壁ユニット補正
	public static int GetWallUnitSubstractRate (int count)
	{
		return WALLUNIT [count];
	}
	
	// 属性相性補正
	// atkAttribute:	攻撃者属性
	// defAttribute:	防御者属性
	public static float GetAttributeCompatibility (int atkAttribute, int defAttribute)
	{
		// Attributes are numbered from 1, so the values must be 1 to 6.
		return ATTRIBUTE [atkAttribute - 1, defAttribute - 1];
	}
}
