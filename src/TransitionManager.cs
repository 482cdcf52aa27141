/// <summary>
/// Tells whether a scene transition is playing. AppMain marks each scene change from its start
/// to the end of its in transition.
/// </summary>
public class TransitionManager
{
	private static readonly TransitionManager instance = new TransitionManager();

	private int busyCount = 0;

	public static TransitionManager GetInstance()
	{
		return instance;
	}

	public bool IsBusy()
	{
		return busyCount > 0;
	}

	public void Begin()
	{
		busyCount++;
	}

	/// <summary>Forgets transitions of a root that is gone (a new AppMain starts with none).</summary>
	public void Reset()
	{
		busyCount = 0;
	}

	public void End()
	{
		if (busyCount > 0) {
			busyCount--;
		}
	}
}
