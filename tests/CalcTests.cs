using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// The battle's rules in Calc (damage, attribute compatibility, distance, critical, wall units).
public class CalcTests
{
	[Fact]
	public void CalcBaseDamageIsTwentyTimesTheRatioWithinMinusFiveToPlusFourPercentAndAtLeastOne()
	{
		StandIn.Reset();
		int[] hits = Enumerable.Range(0, 400).Select(i => Calc.GetBaseDamage(100, 50)).ToArray();
		Assert.All(hits, d => Assert.InRange(d, 38, 41));
		Assert.True(hits.Distinct().Count() > 1);
		// a weak attacker still deals 1
		Assert.All(Enumerable.Range(0, 50).Select(i => Calc.GetBaseDamage(1, 500)), d => Assert.Equal(1, d));
	}

	[Fact]
	public void CalcAttributeWheelAndSameAttributeBonus()
	{
		// fire 1, wind 2, heavy 3: fire beats heavy, wind beats fire, heavy beats wind
		Assert.Equal(1.5f, Calc.GetAttributeCompatibility(1, 3));
		Assert.Equal(0.5f, Calc.GetAttributeCompatibility(1, 2));
		Assert.Equal(1.5f, Calc.GetAttributeCompatibility(2, 1));
		Assert.Equal(1.5f, Calc.GetAttributeCompatibility(3, 2));
		Assert.Equal(1.0f, Calc.GetAttributeCompatibility(4, 1));
		Assert.Equal(1.25f, Calc.GetAttributeCompatibility(5, 5));
		Assert.Equal(1.0f, Calc.GetAttributeCompatibility(5, 6));
		Assert.Throws<IndexOutOfRangeException>(() => Calc.GetAttributeCompatibility(0, 1));
	}

	[Fact]
	public void CalcDistanceCriticalAndWallUnitRates()
	{
		// range 1 attacking from the back row (1) onto the back row (2) loses all; the front rows lose nothing
		Assert.Equal(100, Calc.GetDistanceDecreaseRate(1, 1, 2));
		Assert.Equal(0, Calc.GetDistanceDecreaseRate(1, -1, 0));
		Assert.Equal(40, Calc.GetDistanceDecreaseRate(2, 1, 2));
		Assert.Equal(50, Calc.GetDistanceDecreaseRate(3, 2, 2));
		Assert.Equal(5, Calc.GetCriticalRate(50, 50, 0));
		Assert.Equal(12, Calc.GetCriticalRate(90, 10, 3));
		Assert.Equal(new[] { 0, 25, 50 }, Enumerable.Range(0, 3).Select(Calc.GetWallUnitSubstractRate));
	}
}
