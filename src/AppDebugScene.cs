/*
 * Debug screen with two immediate-mode buttons, each opening its own confirmation window. The
 * windows' submit handlers either play a movie file full screen or pass a movie URL to the OS, and
 * the cancel handler closes both. Playback needs a local path from the asset load manager and
 * stops with a warning when none comes back.
 */
using UnityEngine;


public class AppDebugScene : MonoBehaviour
{
	[SerializeField] private CommonWindow confirmWindow1;
	[SerializeField] private CommonWindow confirmWindow2;
	[SerializeField] private CommonButton buttonSubmit1;
	[SerializeField] private CommonButton buttonSubmit2;
	[SerializeField] private CommonButton buttonCancel1;
	[SerializeField] private CommonButton buttonCancel2;

	
	void Awake()
	{
	}
	
	
	void OnGUI()
	{

      AppMain.GetInstance().AutoResize(720, 1280);

      
      if (GUI.Button(new Rect(20, 47, 144, 32), "(実機のみ)Movie1"))
        {
            // GUI.Button is true only in the pass where the click lands, so each click opens its
            // window once.
            OnClickGUIButton(1);
        }

      if (GUI.Button(new Rect(164, 47, 144, 32), "Movie2"))
        {
            OnClickGUIButton(2);
        }

	}
	
	
	void Start()
	{
	}
	

	void Update()
	{
	}




  private void OnClickGUIButton(int buttonNo)
  {
    if (buttonNo == 1)
    {
      confirmWindow1.Show(null);
    }
    else if (buttonNo == 2)
    {
      confirmWindow2.Show(null);
    }
  }

  public void OnClickButtonSubmit1()
  {
    PlayMovie("test.mp4");

  }
  public void OnClickButtonSubmit2()
  {
    Application.OpenURL("http://movies.example/movies/test.mp4");

  }


  public void OnClickCancel()
  {
    // Both windows are hidden, so one cancel handler serves either dialog.
    confirmWindow1.Hide();
    confirmWindow2.Hide();
  }




  public void PlayMovie(string file_name)
  {
    Debug.Log("PlayOpeningMovie. file=" + file_name);

    string path = null;
    if (AssetLoader.AssetLoadManager.Instance)
    {
      path = AssetLoader.AssetLoadManager.Instance.getAssetLocalSchema(file_name);
    }

    // The path stays null when the manager instance is absent, so that case and an empty lookup
    // both end here.
    if (string.IsNullOrEmpty(path))
    {
      Debug.LogWarning("movie path is null.");
      return;
    }

    Handheld.PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);

  }
    
}
