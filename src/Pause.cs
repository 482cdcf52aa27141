/*
 * Pause button: it pauses only from MainLoop and attaches a FailedAny component to the manager.
 */
using UnityEngine;

public class Pause : MonoBehaviour {
	public Manager manager;
	public bool isPause;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnClick()
	{
		if(manager.mainState != Manager.MainState.MainLoop)
		{
			return;
		}
		if(isPause == false)
		{
			isPause = true;
			manager.mainState = Manager.MainState.Pause;

		FailedAny script = manager.gameObject.AddComponent<FailedAny>();
		script.manager = manager;
		script.pause = this;
		}
	}

    public void Clean()
	{
		// Always sets the state back to MainLoop, whatever it was before.
		manager.mainState = Manager.MainState.MainLoop;
		isPause = false;
	}
}
