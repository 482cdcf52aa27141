/*
 * Pops up a skill's name over a character, fades it out, then removes itself. A state table is
 * stepped once per Update. Delay waits half a second, Init creates the text under the manager's
 * canvas at 6x scale and starts a shrink to 1x, and ScaleExec holds for 1.6 seconds. FadeExec then
 * fades the text over 0.96 seconds before Term destroys the text objects and the component.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SkillText : MonoBehaviour
{
	public Manager manager;
    public string skillName;
	public SpineChara spineChara;
	private float timer;
	private GameObject[] objText;
	private funcArray[] taskTable;
	public delegate void taskFunction();
	public struct funcArray {
		public taskFunction funcTable;
	}
	
	public enum SkillTextState {
		Delay = 0,
		Init,
		ScaleExec,
		FadeExec,
		MaxLength,
	}
	
	/// <summary>
	/// Starts at Delay, the first enum member, because Start never assigns it.
	/// </summary>
	private SkillTextState skillTextState;
	
	private List<Text> listText = new List<Text>();
	
	void Start()
	{
		taskTable = new funcArray[(int)SkillTextState.MaxLength];
		taskTable[(int)SkillTextState.Delay   ].funcTable   = Delay;
		taskTable[(int)SkillTextState.Init    ].funcTable   = Init;
		taskTable[(int)SkillTextState.ScaleExec     ].funcTable   = ScaleExec;
		taskTable[(int)SkillTextState.FadeExec      ].funcTable   = FadeExec;
	}

	void Update()
	{
		taskTable[(int)skillTextState].funcTable();
	}
	
	private void Delay()
	{
		timer += Time.deltaTime;
		if (timer > 0.5f) {
			timer = 0.0f;
			skillTextState = SkillTextState.Init;
		}
	}
	
	private void Init()
	{
		// With a length of one, the loop creates a single label and its per-index tween delay is
		// 0.
		objText = new GameObject[1];
		for (int i = 0; i < objText.Length; i++) {
			objText[i]= (GameObject)Instantiate(AppMain.GetInstance().ResourceLoad("prefab/BattleUI/SkillText"));
			objText[i].transform.SetParent(manager.rectTransFormCanvas2, false);
			objText[i].GetComponent<Text>().text = skillName;
			// Placed 32 units below the character's screen position.
			objText[i].transform.SetPos(spineChara.screenPos.x, spineChara.screenPos.y - 32, 0.0f);
			var layer = (1.0f/objText.Length)*(i+1);
			listText.Add(objText[i].GetComponent<Text>());
			listText[i].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			objText[i].transform.SetScale(6.0f, 6.0f, 6.0f);
			iTween.ScaleTo(objText[i], iTween.Hash("x", 1.0f, "y", 1.0f, "time", 0.8f, "delay", 0.0f + 0.025f*i));
		}
		skillTextState = SkillTextState.ScaleExec;
	}
	
	
	private void ScaleExec()
	{
		timer += Time.deltaTime;			
		if (timer > 1.6f) {
			timer = 0.0f;
			skillTextState = SkillTextState.FadeExec;
		}
	}
	
	private void FadeExec()
	{
		timer += Time.deltaTime;			
		// Alpha falls linearly from 1 to 0 over 0.96 seconds; at 0.48 seconds it is 0.5.
		var alpha = Mathf.Lerp(1.0f, 0.0f, timer/0.96f);
		float r = alpha, g = alpha, b = alpha;
		// The channel matching the character's attribute stays at 1 while the other two follow
		// alpha, so the text tints toward red, green or blue as it fades; for any other attribute
		// all three channels follow alpha.
		switch(spineChara.GetAttribute())
		{
			case ConstData.Attribute.Fire:
				r = 1.0f;	
				break;
			case ConstData.Attribute.Wind:
				g = 1.0f;	
				break;
			case ConstData.Attribute.Water:
				b = 1.0f;	
				break;
		}
		for (int i = 0; i < listText.Count; ++i)
		{
			listText[i].color = new Color(r, g, b, alpha);
		}
		if (timer > 0.96f) {
			timer = 0.0f;
			Term();
		}
	}
	
	private void Term()
	{
		for (int i = 0; i < objText.Length; i++) {
			Destroy(objText[i]);
		}
		Destroy(this);
	}
}
