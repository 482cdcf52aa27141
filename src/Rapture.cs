/*
 * Plays a short celebration on a SpineChara's Animator and then removes itself. Update calls the
 * handler that the delegate table holds for the current RaptureState. After a random pause it
 * fires Victory and waits for the animator to enter that motion and return to "stand". It then
 * plays one randomly chosen second motion the same way and destroys this component.
 */
using UnityEngine;

public class Rapture : MonoBehaviour {
	public enum RaptureState {
		FirstWait				,
		FirstMotion				,
		FirstMotionCheck		,
		FirstMotionWait			,
		SecondMotion			,
		SecondMotionCheck		,
		SecondMotionWait		,

		MaxLength				,
	}

	public SpineChara		spineChara;
	private Animator		animator;
	private AnimatorStateInfo animInfo;
	private RaptureState	raptureState;
	private string			secondMotion;

	public delegate void taskFunction();
	public struct funcArray{
		public taskFunction funcTable;
	}
	private funcArray[]		taskTable;

	private float		timer;
	private float		wait;



	// Use this for initialization
	void Start () {
		// MaxLength sizes the table, so a new state has to sit before it and be given a handler
		// here.
		taskTable = new funcArray[(int)RaptureState.MaxLength];

		taskTable [(int)RaptureState.FirstWait].funcTable			= FirstWait;
		taskTable [(int)RaptureState.FirstMotion].funcTable			= FirstMotion;
		taskTable [(int)RaptureState.FirstMotionCheck].funcTable	= FirstMotionCheck;
		taskTable [(int)RaptureState.FirstMotionWait].funcTable		= FirstMotionWait;
		taskTable [(int)RaptureState.SecondMotion].funcTable		= SecondMotion;
		taskTable [(int)RaptureState.SecondMotionCheck].funcTable	= SecondMotionCheck;
		taskTable [(int)RaptureState.SecondMotionWait].funcTable	= SecondMotionWait;

		animator = spineChara.transform.GetComponent<Animator>();
		wait = Random.Range(0.0f, 0.8f);
	}

	void Update () {
		// raptureState is not assigned before the first Update, so it starts at FirstWait, the
		// enum's zero value.
		taskTable[(int)raptureState].funcTable ();
	}

	private void FirstWait() {
		timer += Time.deltaTime;
		if( timer > wait ) {
			raptureState = RaptureState.FirstMotion;
		}
	}

	private void FirstMotion() {
		animator.SetTrigger("Victory");
		raptureState = RaptureState.FirstMotionCheck;
	}

	private void FirstMotionCheck() {
		// A trigger changes state only on a later animator update. This check waits until
		// "victory" has begun; without it, FirstMotionWait could still see the old "stand" and
		// move on at once.
		if( animator.GetCurrentAnimatorStateInfo(0).IsName("victory") ) {
			raptureState = RaptureState.FirstMotionWait;
		}
	}

	private void FirstMotionWait() {
		if( animator.GetCurrentAnimatorStateInfo(0).IsName("stand") ) {
			raptureState = RaptureState.SecondMotion;
		}
	}

	private void SecondMotion() {
		// Random.Range with int bounds excludes the upper bound and returns 0, 1 or 2. Each case
		// stores the lowercase state name that SecondMotionCheck compares against.
		switch(Random.Range(0, 3)) {
		case 0:
			secondMotion = "victory";
			animator.SetTrigger("Victory");
			break;
		case 1:
			secondMotion = "attack";
			animator.SetTrigger("Attack");
			break;
		case 2:
			secondMotion = "skillsupport";
			animator.SetTrigger("SkillSupport");
			break;
		default:
			secondMotion = "victory";
			animator.SetTrigger("Victory");
			break;
		}
		
		raptureState = RaptureState.SecondMotionCheck;
	}

	private void SecondMotionCheck() {
		if( animator.GetCurrentAnimatorStateInfo(0).IsName(secondMotion) ) {
			raptureState = RaptureState.SecondMotionWait;
		}
	}

	private void SecondMotionWait() {
		if( animator.GetCurrentAnimatorStateInfo(0).IsName("stand") ) {
			Term();
		}
	}

	private void Term(){
		// Destroy(this) removes only this component; the character and its Animator remain.
		Destroy(this);
	}
}
