/*
 * Shows the battle counters for gold and collected items, records the IDs of items and medals
 * dropped during the battle, and plays a treasure-box effect for each drop that flies toward the
 * item counter. Start must run before addGold or a drop call, because it creates the view and
 * finds the two Text fields they update. Term destroys the view, the getters hand the recorded IDs
 * back as new arrays, and drawBonusIcon shows at most one bonus banner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SPFX;



public class GoldItemView : MonoBehaviour
{
	public Manager manager;
	public int goldNum = 0;
	public List<long> itemIds = new List<long>();
	public List<long> dropMedals = new List<long>();

	GameObject objGoldItemViewInst;
	Text textGold;
	Text textItem;
	public int expRate ;
	public int dropMedalRate ;

	// Use this for initialization
	void Start ()
	{
		GameObject prefabGoldItemView = AppMain.GetInstance().ResourceLoad("prefab/BattleUI/GoldItemView");
		objGoldItemViewInst = Instantiate(prefabGoldItemView);
		objGoldItemViewInst.transform.SetParent(manager.depthCanvasBG.transform, false);

		goldNum = 0;
		textGold = objGoldItemViewInst.transform.FindChild("textGold").GetComponent<Text>();
		textGold.text = goldNum.ToString();
		
		textItem = objGoldItemViewInst.transform.FindChild("textItem").GetComponent<Text>();
		textItem.text = "0";
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	/// <summary>
	/// eftPos is not used; only the gold total and its text change.
	/// </summary>
	public void addGold(int add, Vector3 eftPos)
	{
		goldNum += add;
		textGold.text = goldNum.ToString();
	}
	
	// medal drop
	public void dropMedal(long masterMedalId, Vector3 eftPos)
	{
		// The ID is recorded at once, while the counter only changes when the effect ends, so
		// overlapping drops update the text later than the lists.
		dropMedals.Add(masterMedalId);
		StartCoroutine(ItemGetParticle(eftPos));
	}
	public void dropItem(long masterItemId, Vector3 eftPos)
	{
		itemIds.Add(masterItemId);
		StartCoroutine(ItemGetParticle(eftPos));
	}
	
	private IEnumerator ItemGetParticle(Vector3 eftPos)
	{
		SPFXPlayer.Play("SPFXlc_tresurebox_drop", eftPos, Quaternion.identity, WaitForTresureBox);
		yield return new WaitForSeconds(1.0f);
			
		// Keeping the camera distance of the drop point puts the target on the same depth plane as
		// the effect; the item text's position is treated as screen coordinates, shifted 30 units
		// left.
		float dist = Vector3.Distance(UnityEngine.Camera.main.transform.position, eftPos);
		Vector3 targetPos = UnityEngine.Camera.main.ScreenToWorldPoint(new Vector3(textItem.transform.position.x - 30.0f, textItem.transform.position.y, dist));
		SPFXPlayer spfx = SPFXPlayer.Play("SPFXlc_tresurebox_open", eftPos, Quaternion.identity, MoveToTarget.Config(0.3f, targetPos).Update, spfxp => {
			spfxp.spfxInst.DrawLayer = eDrawLayer.POST_3D;
		});
		yield return StartCoroutine( spfx.WaitForDestroy() );

		// Shows the combined count of items and medals recorded so far, which can include drops
		// whose effects are still playing.
		textItem.text = (itemIds.Count + dropMedals.Count).ToString();
	}
	/// <summary>
	/// Passed as the drop effect's callback: after one second it fires trigger 1 on the effect
	/// instance, then waits one more second.
	/// </summary>
	public IEnumerator WaitForTresureBox(GameObject spfxObj, SPFXInstance spfxInst)
	{
		yield return new WaitForSeconds(1.0f);
		spfxInst.KickTrigger(1);
		yield return new WaitForSeconds(1.0f);
	}
	//===================================================================================


	public void Term()
	{
		Destroy(objGoldItemViewInst);
	}
	
	public long[] getDropItemIds()
	{
		return itemIds.ToArray();
	}
	public long[] getDropMedalIds()
	{
		return dropMedals.ToArray();
	}

	//--------------------------------------------------------

	public void drawBonusIcon()
	{
		// The experience bonus takes priority, so when expRate is above 1 no medal banner is
		// shown; expRate 2 renders as "2倍!!".
		if (expRate > 1) {
			
			GameObject layout = Instantiate(AppMain.GetInstance().ResourceLoad("prefab/BattleUI/Reward_base"));
			layout.transform.SetParent(manager.uiCanvas2.transform, false);
			GameObject title = layout.transform.FindChild("TextTitle").gameObject;
			
			GameObject value = layout.transform.FindChild("TextValue").gameObject;
			
			title.GetComponent<Text>().text = "経験値";
			title.GetComponent<Text>().fontSize = 22;
			Vector3 titlePos = title.GetComponent<Text>().rectTransform.position;
			// Nudges the title down 3 units in world position.
			titlePos.y -= 3.0f;
			title.GetComponent<Text>().rectTransform.position = titlePos;
			
			value.GetComponent<Text>().text = string.Format("{0}倍!!", expRate);
		}else if(dropMedalRate > 0){
			
			// Reached only when there is no experience bonus; dropMedalRate 20 renders as
			// "20%UP!!".
			GameObject layout = Instantiate(AppMain.GetInstance().ResourceLoad("prefab/BattleUI/Reward_base"));
			layout.transform.SetParent(manager.uiCanvas2.transform, false);

			GameObject value = layout.transform.FindChild("TextValue").gameObject;
			
			value.GetComponent<Text>().text = string.Format("{0}%UP!!", dropMedalRate);
			
		}
	}

}
