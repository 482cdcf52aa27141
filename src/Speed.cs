/*
 * Toggles the battle speed between 1 and 2 from a UI button and tints the button to show the
 * setting: white at double speed, dark grey at normal speed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Speed : MonoBehaviour
{
	public Manager manager;
	
	private Image image;
	
	void Start()
	{
		Button button = gameObject.GetComponent<Button>();
		button.onClick.AddListener(OnClick);
		image = GetComponent<Image>();
		image.color = new Color(0.32f, 0.32f, 0.32f, 1.0f);
	}
	
	void Update()
	{
	}
	
	public void OnClick()
	{
		// Any value other than 1 is treated as fast and reset to 1, and the colour fade component
		// is added to the manager's object rather than this one.
		if (manager.battleSpeed == 1) {
			manager.battleSpeed = 2;
			ColorControll cc = manager.gameObject.AddComponent<ColorControll>();
			cc.image = image;
			cc.playTime = 0.16f;
			cc.targetColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);		
		}
		else {
			manager.battleSpeed = 1;	
			ColorControll cc = manager.gameObject.AddComponent<ColorControll>();
			cc.image = image;
			cc.playTime = 0.16f;
			cc.targetColor = new Color(0.32f, 0.32f, 0.32f, 1.0f);
		}
	}
	

}
