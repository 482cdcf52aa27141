using UnityEngine;

/// <summary>
/// The prologue's tutorial overlay (Prefabs/Prologue/QuestSelect1): a message over a dark
/// background with a pointing hand. The screens set eventListener.onClick to the step a tap on the
/// background leads to.
/// </summary>
public class QuestSelect1 : MonoBehaviour
{
	private static QuestSelect1 instance = null;

	public UIEventListener eventListener;

	public static QuestSelect1 GetInstance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this) {
			instance = null;
		}
	}
}
