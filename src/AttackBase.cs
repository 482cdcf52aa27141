using UnityEngine;

/// <summary>
/// Base of the normal-attack components (AttackLong). The attacker's SpineChara works out the
/// damage and applies it; the attack component only plays the attack and spawns the soul orbs.
/// </summary>
public class AttackBase : MonoBehaviour
{
	public SpineChara spineChara;
	public SpineChara spineTarget;
	public Vector3 hitEffectScale = new Vector3(1f, 1f, 1f);
	public int damage;
}
