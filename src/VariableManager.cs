using UnityEngine;

/// <summary>
/// State handed from one scene to the next (the battle scenes load by name and pick it up here).
/// </summary>
public class VariableManager : MonoBehaviour
{
	/// <summary>The scene to go to when the battle ends.</summary>
	public static AppMain.Scene appMainCurrentScene;
	public static AppData appData;
	/// <summary>Set when the next scene should keep the BGM that is playing.</summary>
	public static bool playBgmContinue;
}
