using UnityEngine;

/// <summary>A medal's rank mark: one sprite per rank.</summary>
public class MedalRankSprite : MonoBehaviour
{
	public UISprite rankSprite;
	public int rank = 0;

	public void SetRank(int rank)
	{
		this.rank = rank;
		rankSprite.spriteName = string.Format("rank_star{0}", rank);
	}

	public void SetDepth(int depth)
	{
		rankSprite.depth = depth;
	}
}
