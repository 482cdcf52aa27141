using UnityEngine;

public class GoogleUniversalAnalyticsBoot : MonoBehaviour {

    [SerializeField]
	private GameObject guaPrefab;

    private void Awake()
    {
        // Without an assigned prefab nothing happens and this boot object stays in the scene.
        if(this.guaPrefab != null)
        {
            Instantiate(this.guaPrefab);

            Analytics.Instance.appVersion = Const.Version.VersionText;

            // Only this boot object is destroyed; the spawned prefab copy remains.
            Destroy(this.gameObject);
        }
    }
}
