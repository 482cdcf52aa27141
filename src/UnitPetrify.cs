/*
 * Freezes a character while spineChara.isPetrify holds: Start stops its Animator and greys its
 * skeleton to 0.7. Once isPetrify clears, the colour returns to white, the animator resumes only
 * if the character is not paralysed, and the component removes itself. While the manager's
 * mainState is not MainLoop the freeze and grey are lifted, and they are restored when MainLoop
 * returns.
 */
using UnityEngine;

public class UnitPetrify : MonoBehaviour {
	
	public SpineChara spineChara;
	
	Animator animator;
	bool isPause;
	Spine.Skeleton skeleton;
	
	// Use this for initialization
	void Start () {
		animator = spineChara.transform.GetComponent<Animator> ();
		animator.speed = 0.0f;
		SkeletonRenderer spineAnim = spineChara.gameObject.GetComponent<SkeletonRenderer>();
		skeleton = spineAnim.skeleton;
		skeleton.r = 0.7f;
		skeleton.g = 0.7f;
		skeleton.b = 0.7f;
	}
	
	// Update is called once per frame
	void Update () {
		if (!spineChara.isPetrify) {
			// 麻痺中でなければ復活
			if (!spineChara.isParalysis) {
				animator.speed = 1.0f;
			}
			// 復活
			skeleton.r = 1.0f;
			skeleton.g = 1.0f;
			skeleton.b = 1.0f;
			Destroy (this);
			return;
		}
		// 一時停止中なら処理を止める
		if (spineChara.manager.mainState != Manager.MainState.MainLoop) {
			animator.speed = 1.0f;
			skeleton.r = 1.0f;
			skeleton.g = 1.0f;
			skeleton.b = 1.0f;
			isPause = true;
		}
		// 一時停止解除
		if (isPause && spineChara.manager.mainState == Manager.MainState.MainLoop) {
			isPause = false;
			animator.speed = 0.0f;
			skeleton.r = 0.7f;
			skeleton.g = 0.7f;
			skeleton.b = 0.7f;
		}
	}
}
