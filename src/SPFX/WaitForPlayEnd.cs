/*
 * Update routine that ends the effect once spfxInst.IsPlaying() returns false, checked each frame,
 * or at once if it already does.
 */
using System.Collections;
using UnityEngine;

namespace SPFX
{
    public class WaitForPlayEnd
    {
        public static WaitForPlayEnd Config()
        {
            WaitForPlayEnd inst = new WaitForPlayEnd();
            return inst;
        }

        public IEnumerator Update(GameObject spfxObj, SPFXInstance spfxInst)
        {
            while (spfxInst.IsPlaying())
                yield return null;
        }
    }
}
