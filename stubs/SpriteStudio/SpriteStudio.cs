// Stand-in for the SpriteStudio 5 player for Unity (SS5Player): the parts-root animation component and the draw
// manager; no drawing, an animation only counts its play time and reports its end.
using UnityEngine;

public static class Library_SpriteStudio
{
	// Called when an animation has played its times; returning true removes the animation's object.
	public delegate bool FunctionCallBackPlayEnd(GameObject ObjectControl);
}

public class Script_SpriteStudio_PartsRoot : MonoBehaviour
{
	public enum PlayStyle
	{
		NO_CHANGE = -1,
		NORMAL = 0,
		PINGPONG,
	}

	// One play of an animation lasts this many frames of game time.
	public const int FramesPerPlay = 30;

	// How many times an animation plays; 0 loops for ever.
	public int PlayTimes = 1;
	public Library_SpriteStudio.FunctionCallBackPlayEnd FunctionPlayEnd;

	bool playing;
	int frame;
	int played;

	public bool AnimationPlay(int No = -1, int TimesPlay = -1, int FrameInitial = -1, float RateTime = 0.0f, PlayStyle KindStylePlay = PlayStyle.NO_CHANGE, string LabelStart = "", int FrameOffsetStart = int.MinValue, string LabelEnd = "", int FrameOffsetEnd = int.MaxValue)
	{
		if (TimesPlay >= 0) PlayTimes = TimesPlay;
		frame = FrameInitial > 0 ? FrameInitial : 0;
		played = 0;
		playing = true;
		return true;
	}

	public void AnimationStop()
	{
		playing = false;
	}

	void Update()
	{
		if (!playing) return;
		frame++;
		if (frame < FramesPerPlay) return;
		frame = 0;
		played++;
		if (PlayTimes <= 0 || played < PlayTimes) return;
		playing = false;
		if (FunctionPlayEnd != null && FunctionPlayEnd(gameObject)) Destroy(gameObject);
	}
}

public class Script_SpriteStudio_DrawManagerView : MonoBehaviour
{
	void Awake()
	{
		// the draw manager draws through its object's renderer (sorting order)
		if (GetComponent<Renderer>() == null) gameObject.AddComponent<MeshRenderer>();
	}
}
