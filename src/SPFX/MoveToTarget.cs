/*
 * Moves the effect's root transform in a straight line from where it starts to targetPos over
 * moveTime seconds, as an update routine for the player.
 */
using System.Collections;
using UnityEngine;

namespace SPFX
{
    public class MoveToTarget
    {
        public float   moveTime;
        public Vector3 targetPos;
        public static MoveToTarget Config(float moveTime, Vector3 targetPos)
        {
            MoveToTarget inst = new MoveToTarget();
            inst.moveTime  = moveTime;
            inst.targetPos = targetPos;
            return inst;
        }

        public IEnumerator Update(GameObject spfxObj, SPFXInstance spfxInst)
        {
            float playTime = 0f;
            Vector3 rootPos = spfxInst.transform.position;
            while (playTime < moveTime)
            {
                // With moveTime 2 and playTime 1 the fraction is 0.5, the midpoint.
                spfxInst.transform.position = Vector3.Lerp(rootPos, targetPos, playTime / moveTime);
                yield return null;

                playTime += Time.deltaTime;
            }

            // Lands exactly on targetPos, which the loop never reaches.
            spfxInst.transform.position = Vector3.Lerp(rootPos, targetPos, 1);
            yield return null;
        }
    }
}
