/*
 * Pulses the emission of this object's mesh material: Start sets the emission color once, and
 * Update swings _EmissionPower between 0.12 and 0.85 at twice real time, about 0.37 s per
 * direction, with flg choosing rise or fall.
 */
using UnityEngine;
public class FormationPoint : MonoBehaviour {
	private	float			updateTime;
	private	bool			flg;
	public	Color			emissionColor = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
	Renderer	renderer;
	
	// Use this for initialization
	void Start () {
		renderer = gameObject.GetComponent< MeshRenderer >() as MeshRenderer;
		
		renderer.material.SetColor("_EmissionColor", emissionColor);
	}

	// Update is called once per frame
	void Update () {
		if( flg == false ) {
			updateTime += Time.deltaTime * 2;
			if( updateTime >= 0.85f ) {
				updateTime = 0.85f;
				flg = true;
			}
		}else {
			updateTime -= Time.deltaTime * 2;
			if( updateTime <= 0.12f ) {
				updateTime = 0.12f;
				flg = false;
			}
		}
		renderer.material.SetFloat("_EmissionPower", updateTime );
	}

	public void Term() {
		Destroy( this );
	}
}
