/// <summary>
/// Tells whether a scene transition is playing: AppMain's scene change, from its start to the end
/// of its in transition.
/// </summary>
public class TransitionManager
{
	private static readonly TransitionManager instance = new TransitionManager();

	public static TransitionManager GetInstance()
	{
		return instance;
	}

	public bool IsBusy()
	{
		return AppMain.GetInstance().isSceneChanging;
	}
}
