/// <summary>
/// A scene-transition effect: it waits deray seconds, then plays for duration seconds (game time).
/// An out transition covers the screen at deray + duration, when AppMain swaps the sub-scene; an in
/// transition uncovers the new one.
/// </summary>
public class TransitionData
{
	public static readonly TransitionData TITLE_OUT = new TransitionData("TITLE_OUT", 0.3f, 0.5f);
	public static readonly TransitionData MYPAGE_IN = new TransitionData("MYPAGE_IN", 0.0f, 0.3f);
	public static readonly TransitionData MYPAGE_OUT = new TransitionData("MYPAGE_OUT", 0.2f, 0.3f);
	public static readonly TransitionData WORLD_MAP_IN = new TransitionData("WORLD_MAP_IN", 0.0f, 0.5f);
	public static readonly TransitionData WORLD_MAP_OUT = new TransitionData("WORLD_MAP_OUT", 0.2f, 0.5f);
	public static readonly TransitionData DEFAULT_SCENE_IN = new TransitionData("DEFAULT_SCENE_IN", 0.1f, 0.3f);
	public static readonly TransitionData DEFAULT_SCENE_OUT = new TransitionData("DEFAULT_SCENE_OUT", 0.1f, 0.3f);
	public static readonly TransitionData DRAMA_SCENE_IN = new TransitionData("DRAMA_SCENE_IN", 0.0f, 0.5f);
	public static readonly TransitionData DRAMA_SCENE_OUT = new TransitionData("DRAMA_SCENE_OUT", 0.2f, 0.5f);
	public static readonly TransitionData BATTLE_READY_OUT = new TransitionData("BATTLE_READY_OUT", 0.2f, 0.5f);
	public static readonly TransitionData BATTLE_SCENE_OUT = new TransitionData("BATTLE_SCENE_OUT", 0.2f, 0.5f);
	public static readonly TransitionData NORMAL_BLACK_IN = new TransitionData("NORMAL_BLACK_IN", 0.0f, 0.3f);
	public static readonly TransitionData NORMAL_BLACK_OUT = new TransitionData("NORMAL_BLACK_OUT", 0.1f, 0.3f);

	public readonly string name;
	/// <summary>Seconds before the effect starts (spelled so by the callers).</summary>
	public readonly float deray;
	/// <summary>Seconds the effect plays.</summary>
	public readonly float duration;

	public TransitionData(string name, float deray, float duration)
	{
		this.name = name;
		this.deray = deray;
		this.duration = duration;
	}
}
