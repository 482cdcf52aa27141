/*
 * Plays one hit's damage sequence on a character as a state machine: Update calls the taskTable
 * handler for the current damageState. After the delays it adds a DamageView popup, then after 0.1
 * s may trigger the damage animation. It holds for one second, then removes itself.
 */
using UnityEngine;

public class Damage : MonoBehaviour {

	public Manager manager;
	public SpineChara spineChara;
	public float delayTime;
	public int hitCount;

	private Animator animator;
	private AnimatorStateInfo animatorStateInfo;
	private float localTimer = 0;
	private float viewDelayTime;

	public enum DamageState {
		DamageDelay,
		DamageViewDelay,
		DamageWait,
		DamageMotion,
		DamageView,
		DamageTerm,
		MaxLength,
	}

	public delegate void damageFunction();
	public struct funcArray{
		public damageFunction funcTable;
	}

	public int damageValue;
	public bool isCritical;
	public bool isBlock;
	public bool isMiss;
	public bool isTooFar;
	public bool isHeal;
	public float attributeCompatibility;

	private funcArray[] taskTable;
	public DamageState damageState = DamageState.DamageDelay;

	void Start () {

		// With no character there is nothing to show, so the component removes itself before
		// taskTable is built.
		if (spineChara == null) {
			Destroy (this);
			return;
		}

		// Spaces hits 0.2 s apart, so hit 2 waits for 0.4 s.
		viewDelayTime = hitCount * 0.2f;

		// The table is indexed by enum value, so any new state needs a handler set here.
		taskTable = new funcArray[(int)DamageState.MaxLength];

		taskTable [(int)DamageState.DamageDelay].funcTable = DamageDelay;
		taskTable [(int)DamageState.DamageViewDelay].funcTable = DamageViewDelay;
		taskTable [(int)DamageState.DamageWait].funcTable = DamageWait;
		taskTable [(int)DamageState.DamageMotion].funcTable = DamageMotion;
		taskTable [(int)DamageState.DamageView].funcTable = DamageView;
		taskTable [(int)DamageState.DamageTerm].funcTable = DamageTerm;
		
	}

	void ShowDamage(){

		DamageView damageView = spineChara.gameObject.AddComponent<DamageView> ();
		damageView.spineChara = spineChara;
		damageView.damage = damageValue;
		// Only the first hit carries the critical and block flags.
		if (hitCount == 0) {
			damageView.isCritical = isCritical;
			damageView.isBlock = isBlock;
		}

		damageView.isMiss = isMiss;
		damageView.isTooFar = isTooFar;
		damageView.isHeal = isHeal;
		damageView.attributeCompatibility = attributeCompatibility;

		
		// Each later hit is placed 16 units lower; hit 3 gets -48.
		damageView.offsetY = -(hitCount * 16 );
	}

	void Update () {
		taskTable [(int)damageState].funcTable();
	}

	void DamageDelay(){
		localTimer += Time.deltaTime;
		if (localTimer > delayTime) {
			damageState = DamageState.DamageViewDelay;
		}
	}

	void DamageViewDelay(){
		localTimer += Time.deltaTime;
		// localTimer is not reset after DamageDelay, so this compares total time. With delayTime
		// 0.5 and hitCount 3, the popup shows at 0.6 s; with hitCount 1 it shows on the next
		// frame.
		if (localTimer > viewDelayTime) {
			damageState = DamageState.DamageWait;
			localTimer = 0;
			ShowDamage ();
		}
	}

	void DamageWait(){
		localTimer += Time.deltaTime;
		if (localTimer > 0.1f) {
			// Only a first hit that really deals damage triggers the reaction.
			if(!isHeal && hitCount==0 && !isMiss && !isTooFar){

                animator = spineChara.transform.GetComponent<Animator>();
                animatorStateInfo = animator.GetCurrentAnimatorStateInfo(0);
                // The trigger is skipped if the damage state is already playing or the character
                // is paralysed.
                if (animatorStateInfo.fullPathHash != Animator.StringToHash("Base Layer.damage"))
                {
                    if (!spineChara.isParalysis) animator.SetTrigger("Damage");
                }

				if (isCritical) {
					iTween.ShakePosition(spineChara.gameObject, iTween.Hash("x",-1.5f,"islocal",true,"time",0.75f));
				}
			}

			localTimer = 0;
			damageState = DamageState.DamageMotion;
		}
	}

	void DamageMotion(){
		if (isHeal || isMiss) {
			damageState = DamageState.DamageView;
		} else {
			damageState = DamageState.DamageView;
		}
	}

	void DamageView(){
		localTimer += Time.deltaTime;
		// This keeps the component alive for one second before DamageTerm destroys it.
		if (localTimer > 1) {
			damageState = DamageState.DamageTerm;
		}
	}

	public void DamageTerm(){

		Destroy (this);

	}

}
