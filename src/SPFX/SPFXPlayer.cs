/*
 * Spawns an effect prefab from an asset bundle and drives it with a caller-supplied coroutine.
 * Play attaches a new player component to the sound manager's object and starts the load. The load
 * callback instantiates the prefab, stores its SPFXInstance and the update routine, then sets
 * isLoaded. Proc waits for that flag and for the instance's own IsLoaded, runs the routine to
 * completion, then destroys the instance and object and raises isDestroyed, which WaitForDestroy
 * polls.
 */
using System.Collections;
using UnityEngine;
using AssetLoader;

namespace SPFX
{
    public class SPFXPlayer : MonoBehaviour
    {
        public delegate void Init(SPFXPlayer spfxp);

        public delegate IEnumerator Update(GameObject spfxObj, SPFXInstance spfxInst);

        GameObject    spfxObj;
        public SPFXInstance spfxInst;
        public Update       updateDelegate  = null;

        public SPFXPlayer()
        {
            isDestroyed = false;
            isLoaded    = false;
        }

        public bool isLoaded   { get; private set; }
        public bool isDestroyed { get; private set; }

        public static SPFXPlayer Play(string resource, Vector3 pos, Quaternion rot, Update updateDelegate, Init initDelegate = null)
        {
            SPFXPlayer spfxp = global::SoundManager.GetInstance().gameObject.AddComponent<SPFXPlayer>();

            AssetLoadManager.Instance.LoadAssetBundle(resource + ".prefab", typeof(GameObject), true, (asset_name, asset) =>
            {
                if (asset == null)
                {
                    Debug.LogWarning(string.Format("This resource is not found:{0}", resource));
                    return;
                }

                spfxp.spfxObj  = GameObject.Instantiate(asset as GameObject, pos, rot);
                spfxp.spfxInst = spfxp.spfxObj.GetComponent<SPFXInstance>();
                spfxp.updateDelegate = updateDelegate;

                spfxp.isLoaded = true;

                // Runs after the fields and isLoaded are set, so the init callback can already use
                // spfxObj and spfxInst.
                if (initDelegate != null) { initDelegate(spfxp); }
            });

            return spfxp;
        }

        // Use this for initialization
        void Start()
        {
            StartCoroutine(Proc());
        }

        IEnumerator Proc()
        {
            while (!isLoaded) { yield return null; }
            while (!spfxInst.IsLoaded()) { yield return null; }
            yield return null;   // 念のため1フレーム待つ

            // Yielding on the nested coroutine holds off destruction until the routine finishes.
            yield return StartCoroutine(updateDelegate(spfxObj, spfxInst));

            Destroy(spfxInst);
            Destroy(spfxObj);
            isDestroyed = true;
        }

        public IEnumerator WaitForDestroy()
        {
            while ( true)
            {
                if (isDestroyed) { break; }
                yield return null;
            }
        }
    }
}
