using UnityEngine;
/// <summary>
/// Concrete formation; all behaviour comes from FormationBase.
/// </summary>
public class Formation : FormationBase {
	// Use this for initialization
	void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	void Update () {
		base.Update();
	}
}
