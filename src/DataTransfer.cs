/*
 * Unity component that marks its data-transfer window open at start and sends both button handlers
 * to the name-input scene with the same transition and Destroy option.
 */
using UnityEngine;

public class DataTransfer : MonoBehaviour
{
	[SerializeField]
	private CommonButton buttonDataTransfer;

	[SerializeField]
	private CommonButton buttonNew;

	[SerializeField]
	private CommonWindow dataTransferWindow;

	private void Start()
	{
		// Set once when the component starts; no code in this class sets it back to false.
		this.dataTransferWindow.isOpen = true;
	}

	private void Update()
	{
	}

	public void OnClickDataTransfer()
	{
		AppMain.GetInstance().ChangeScene(AppMain.Scene.InputName, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DRAMA_SCENE_IN, AppMain.SceneOption.Destroy, false, true, null);
	}

	public void OnClickNew()
	{
		AppMain.GetInstance().ChangeScene(AppMain.Scene.InputName, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DRAMA_SCENE_IN, AppMain.SceneOption.Destroy, false, true, null);
	}
}
