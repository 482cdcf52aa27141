/*
 * Moves the object toward a local target position with iTween after a countdown, and can fire a
 * Run trigger when that countdown ends. setMove stores the target, time and delay. Update spends
 * the delay first, then resets Speed and steps the move each frame.
 */
using UnityEngine;

public class MoveControll : MonoBehaviour {

	public CharacterController characterController;
	public Animator	animator;

	public Vector3 vecMove;

	private float courseTime = 0.0f;
	private float moveTime = 0.0f;
	private Vector3 vecFrom;
	private Vector3 vecTo;

	private float delayTime;
	private bool  delayFlg = false;

	private bool runFlg = false;
	private float runTime;
	private bool runSe = false;

	void Start () {
		this.characterController = this.GetComponent<CharacterController>();
		this.characterController.center = new Vector3(0.0f, 1.4f,1.0f);
		this.characterController.radius = 1.6f;
		this.animator = this.GetComponent<Animator>();
		
		vecMove = Vector3.zero;
	}

	void Update () {
		if(this.delayFlg) {
			this.delayTime -= Time.deltaTime;
			if(0.0f >= this.delayTime) {
				this.delayTime = 0.0f;
				this.delayFlg = false;
				if( runFlg ) {
					this.animator.SetTrigger("Run");
					this.runFlg = false;
				}
			}
			// No movement is applied on any frame that counts delay, including the frame the delay
			// runs out.
			return;
		}

		Vector3 position = this.gameObject.transform.position;
		Vector3 rotation = Vector3.zero;

		this.animator.SetFloat("Speed",0.0f);

		// moveTime starts at zero, so the object stays still until setMove gives a positive time.
		if( this.moveTime > 0.0f) {
			iTween.MoveUpdate(this.gameObject, iTween.Hash(
				"position",	this.vecTo,
				"time",		this.moveTime,
				"islocal",	true
				));
		}
	}

	public void setMove(Vector3 vecFrom, Vector3 vecTo, float moveTime, bool run, float delayTime = 0.0f, bool runSe = false) {

		Vector3 vecDir = vecTo - vecFrom;

		this.courseTime = 0.0f;

		this.moveTime = moveTime;

		this.vecFrom = vecFrom;
		this.vecTo   = vecTo;
		this.delayTime = delayTime;
		// Even with the default zero delay, this costs one Update, which clears the flag and fires
		// Run if it was requested.
		this.delayFlg = true;
		this.runFlg = run;
		this.runTime = 0.0f;

		this.runSe = runSe;
	}
}
