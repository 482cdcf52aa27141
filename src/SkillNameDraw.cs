/*
 * Shows a skill name as six stacked UI text copies that iTween shrinks from scale 6 toward 1 in x
 * and y, then destroys them all once more than one second has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkillNameDraw : MonoBehaviour
{
	public Manager manager;
	public string skillName;

	private GameObject[] objText;
	private List<UnityEngine.UI.Text> listText = new List<UnityEngine.UI.Text>();
	private float timer;

	// Use this for initialization
	void Start ()
	{
		objText = new GameObject[6];
		for( int i = 0; i < objText.Length; i++ )
		{
			objText[i] = (GameObject)Instantiate(AppMain.GetInstance().ResourceLoad("prefab/BattleUI/SkillText"));
			objText[i].transform.SetParent(manager.rectTransFormCanvas2, false);

			UnityEngine.UI.Text text = objText[i].GetComponent<UnityEngine.UI.Text>();
			text.text = skillName;

			objText[i].layer = LayerMask.NameToLayer("UI");
			// Alpha rises with the index, from 1/6 for the first copy to 1 for the sixth; each
			// 0.3-second shrink starts 0.02 seconds after the previous one, the last at 0.1
			// seconds.
			float a = 1.0f / objText.Length * (i + 1);
			text.color = new Color(1, 1, 1, a);
			objText[i].transform.SetScale(6.0f, 6.0f, 6.0f);

			Hashtable hash = new Hashtable();
			hash.Add("x", 1.0f);
			hash.Add("y", 1.0f);
			hash.Add("time", 0.3f);
			hash.Add("delay", 0 + 0.02f * i);
			
			iTween.ScaleTo(objText[i], hash);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		timer += Time.deltaTime;
		if( timer > 1.0f )
		{
			Term();
		}
	}

	private void Term()
	{
		for( int i = 0; i < objText.Length; i++ )
		{
			Destroy(objText[i]);
		}
		Destroy(this);
	}
}
