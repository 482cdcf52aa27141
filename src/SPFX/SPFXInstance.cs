/*
 * Concrete effect instance; all its behaviour comes from SPFXInstanceBase.
 */
using UnityEngine;

namespace SPFX
{   // SPFX
    public class SPFXInstance : SPFXInstanceBase
    {
    }
}
