/*
 * Update routine that keeps the effect alive for waitTime seconds of scaled game time before the
 * player destroys it.
 */
using System.Collections;
using UnityEngine;

namespace SPFX
{
    public class WaitForTimeout
    {
        public float waitTime;
        public static WaitForTimeout Config(float waitTime)
        {
            WaitForTimeout inst = new WaitForTimeout();
            inst.waitTime = waitTime;
            return inst;
        }

        public IEnumerator Update(GameObject spfxObj, SPFXInstance spfxInst)
        {
            yield return new WaitForSeconds(waitTime);
        }
    }
}
