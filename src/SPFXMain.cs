using UnityEngine;


	/// <summary>
	/// Holds only a public timer; Start and Update do nothing.
	/// </summary>
	public class SPFXMain : MonoBehaviour {
		
		public float timer;

		// Use this for initialization
		void Start () {

		}

		// Update is called once per frame
		void Update () {
		
		}
	}
