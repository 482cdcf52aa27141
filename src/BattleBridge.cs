/*
 * Holds a player's medal id and slot, and loads that medal's spine prefab from an asset bundle.
 */
using System.Collections;
using UnityEngine;

public class BattleBridge : MonoBehaviour
{
    public long medalId;
    public int position;
    public GameObject assetSpinePlayer;
    public bool isAssetSpinePlayer;
    public string assetSpinePrefabName;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void LookAhead()
    {
    }

    public IEnumerator AssetLoadPlayerSpine()
    {
        AppData appData = AppData.GetInstance();
        // The bundle file name is the master monster's spineFileName plus .prefab; medalId must be
        // present in userMedals.
        string fileName = $"{appData.userMedals[this.medalId].masterMonster.spineFileName}.prefab";
        yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(fileName, typeof(GameObject), true, new AssetLoader.AssetLoadManager.OnLoadAssetBundleComplate((string asset_name, UnityEngine.Object asset) =>
        {
            if (asset == null)
            {
                Debug.LogError((object) $"ASSET:{appData.userMedals[this.medalId].masterMonster.spineFileName}がみつかりません", this.gameObject);
                Debug.Break();
            }
            // The name and asset are stored even when the asset is missing, so assetSpinePlayer
            // can be null.
            this.assetSpinePrefabName = fileName;
            this.assetSpinePlayer = asset as GameObject;
        }));
        // Set once the load enumerator finishes, whether or not the asset was found, so callers
        // waiting on it must still check assetSpinePlayer.
        this.isAssetSpinePlayer = true;
    }
}
