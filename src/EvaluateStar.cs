/*
 * Shows one result star after a delay set by its index, growing it in with an added scale tween
 * and playing a sound as it appears. Skip jumps straight to the finished look.
 */
using UnityEngine;

public class EvaluateStar : MonoBehaviour
{
	[SerializeField]
	private UISprite on;

	private TweenScale tweenOn;

	private float passTime;
	private float delayTime;

	[HideInInspector]
	public bool isTween;

	void Awake()
	{
		on.gameObject.SetActive(false);
	}

	void Update()
	{
		if (0f < delayTime) {
			passTime += Time.deltaTime;
			if (passTime < delayTime) {
				return;
			}
			on.gameObject.SetActive(true);
			delayTime = 0f;
			SoundManager.GetInstance().PlaySE("036_se_quest_star");
		}
	}

	public void Ready(int index, bool active)
	{
		gameObject.SetActive(active);
		if (!active)
			return;

		tweenOn = on.gameObject.AddComponent<TweenScale>();
		tweenOn.duration = 0.5f;
		tweenOn.to = on.gameObject.transform.localScale;
		tweenOn.from.Set(3f, 3f, 0f);
		tweenOn.SetOnFinished(new EventDelegate.Callback(OnTweenFinished));
		isTween = true;

		// Stars appear 0.5 s apart by index, so index 2 waits 1.0 s; index 0 is shown at once and
		// plays its sound here, because Update only handles a positive delay.
		delayTime = index * 0.5f;
		passTime = 0f;
		on.gameObject.SetActive((delayTime == 0f) ? true : false);
		if (delayTime == 0f) {
			SoundManager.GetInstance().PlaySE("036_se_quest_star");
		}
	}

	public void Skip()
	{
		delayTime = passTime = 0f;
		// A star hidden by Ready with active false never got a tween, so returning here keeps
		// tweenOn from being read.
		if (!gameObject.activeSelf)
			return;

		on.gameObject.transform.localScale = tweenOn.to;
		on.gameObject.SetActive(true);
		tweenOn.enabled = false;
	}

	public void OnTweenFinished()
	{
		isTween = false;
	}
}
