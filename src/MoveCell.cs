/*
 * Grid cell that darkens on pointer enter and restores white on exit.
 */
using UnityEngine;

public class MoveCell : MonoBehaviour {


	public int vertical;
	public int horizontal;

	public InputManager inputManager;

	public static int targetVertical;
	public static int targetHorizontal;


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void PointerEnter()
	{
		UnityEngine.UI.Image image = this.GetComponent<UnityEngine.UI.Image>();
		if(image)
		{
			Color color = new Color(0.2f,0.2f,0.2f,1);
			image.color = color;
		}
		// The static targets are shared by all cells, so the last cell entered wins; PointerExit
		// does not clear them.
		MoveCell.targetVertical = vertical;
		MoveCell.targetHorizontal = horizontal;
	}

	public void PointerExit()
	{
		UnityEngine.UI.Image image = this.GetComponent<UnityEngine.UI.Image>();
		if(image)
		{
			Color color = new Color(1f,1f,1f,1);
			image.color = color;
		}
	}
}
