/*
 * Initializes SPFX, turns off vsync for a 60 fps target and, on iOS and Android, shrinks the
 * resolution so its longer side is at most 960 pixels.
 */
using UnityEngine;

public class SettingScript : MonoBehaviour
{

	private const int SCREEN_WIDTH = 960;

	// ========================================
	void Awake()
	{
		SPFX.SPFXSystem.Initialize();

		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 60;

		switch (Application.platform)
		{
		case RuntimePlatform.IPhonePlayer:
		case RuntimePlatform.Android:
			// The scale is capped at 1, so nothing is upscaled; 1920x1080 gives 0.5, so 960x540.
			var scale = (float)SCREEN_WIDTH / System.Math.Max(Screen.width, Screen.height);
			if (scale > 1.0f)
			{
				scale = 1.0f;
			}
			Screen.SetResolution(width: (int)(Screen.width * scale), height: (int)(Screen.height * scale), fullscreen: true);
			break;
		}
	}
}
