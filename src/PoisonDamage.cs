/*
 * Shows poison damage on a character: Start triggers its Damage animation and, for a positive
 * damage value, builds two rows of digit images over its screen position, one normal and one with
 * the additive material, both tinted purple. The rows shrink from triple size and drift upward
 * through iTween, and Update destroys both rows and this component once viewTimer passes 1.5
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class PoisonDamage : MonoBehaviour
{
	/// <summary> マネージャ </summary>
	public Manager manager;
	/// <summary> スパイン </summary>
	public SpineChara spineChara;
	/// <summary> ダメージ </summary>
	public int damage;
	/// <summary> ビュータイマ </summary>
	public float viewTimer;
	/// <summary>  ダメージ数値用オブジェクト </summary>
	private GameObject damageObject1;
	/// <summary>
	/// Holds the additive-blend copy of the number, drawn on the same spot as damageObject1.
	/// </summary>
	private GameObject damageObject2;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		// ダメージアニメーションを開始///
		((Component)spineChara.transform).GetComponent<Animator>().SetTrigger("Damage");
		
		// Both objects are created even when damage is 0 or less, so Term always has something to
		// destroy; in that case only the animation is seen.
		damageObject1 = new GameObject ();
		damageObject2 = new GameObject ();
		if( damage > 0 ) {
			createNumber (false); //　通常の数字
			createNumber (true); //　加算合成の数字
		}
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		// viewTimer is public, so a caller can preset it; for example, starting it at 1.0 removes
		// the number after about 0.5 seconds.
		viewTimer += Time.deltaTime;
		if (viewTimer > 1.5f) {
			Term ();
		}
	}

	private void Term()
	{
		Destroy( damageObject1 );
		Destroy( damageObject2 );
		Destroy( this );
	}
	
	private void createNumber(bool blend) {
		GameObject number = damageObject1;
		if (blend == true) {
			number = damageObject2;
		}
		
		// The row is placed under the manager's canvas with its local values kept, so its
		// localPosition is in canvas space.
		number.transform.SetParent( spineChara.manager.uiCanvas2.transform, false );
		RectTransform rt = number.AddComponent<RectTransform>();
		rt.sizeDelta = new Vector2 (256, 40);
		number.transform.SetScale(3, 3, 3);
		HorizontalLayoutGroup hlg = number.AddComponent<HorizontalLayoutGroup>();
		hlg.spacing = -6;
		hlg.childForceExpandHeight = true;
		hlg.childForceExpandWidth = false;
		hlg.childAlignment = TextAnchor.MiddleCenter;
		string dmg = damage.ToString ();
		// One Image per decimal digit: damage 125 gives sprites 1, 2 and 5, so spriteNumbers must
		// cover indices 0 to 9.
		for (int i = 0; i < dmg.Length; i++) {
			GameObject num = new GameObject ();
			num.transform.SetParent ( number.transform, false);
			Image img = num.AddComponent<Image>();
			if (blend == true) {
				img.material = spineChara.manager.resident.materialAdd;
			}
			img.sprite = spineChara.manager.resident.spriteNumbers [int.Parse (dmg.Substring (i, 1))];
			if (blend == true) {
				img.color = new Color (0.5f, 0.1f, 0.5f, 0.75f);
			} else {
				img.color = new Color (0.5f, 0.1f, 0.5f, 0.8f);
			}
			
		}
		number.transform.localPosition = spineChara.screenPos;
		iTween.ScaleTo( number, iTween.Hash("x",  1.0f, "y", 1.0f, "time", 0.75f));
		// The rise of 40 units runs over 3 seconds after a 0.5 second delay, but the row is
		// destroyed at 1.5 seconds, so only about the first third of it is shown.
		iTween.MoveTo( number, iTween.Hash("x",  spineChara.screenPos.x, "y", spineChara.screenPos.y + 40.0f, "time", 3.0f, "delay", 0.5f, "islocal", true));
	}	
	
	
}
