/*
 * While a character is set, keeps this camera at the main camera's rotation and moves it in along
 * the main camera's view from 24 to 20.5 units, one unit higher. cutInStart restarts this.
 */
using UnityEngine;

public class CutInCamera : MonoBehaviour {

	public SpineChara spineChara;
	public GameObject planeObj;

	private float Timer;

	void Start () {
	
	}
	
	void Update () {

		if (spineChara != null) {

			Timer += Time.deltaTime;

            transform.localRotation = Camera.main.transform.localRotation;

            Vector3 mainPos = Camera.main.transform.position;
            Vector3 mainForward = Camera.main.transform.forward;
            mainForward = mainForward.normalized;
            // Timer * 1.2 reaches 1 after about 0.83 s; at 0.4 s the distance is Lerp(24, 20.5,
            // 0.48) = 22.32.
            mainPos += mainForward * (Mathf.Lerp(24, 20.5f, Mathf.Min(Timer * 1.2f,1)));
            mainPos.y +=1;
            transform.position = mainPos;
        }
    }

	public void cutInStart(){
        UnityEngine.Debug.Log("cutInStart");
        spineChara.gameObject.layer = LayerMask.NameToLayer("Unit");
        Timer = 0;
    }

}
