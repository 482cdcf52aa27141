using UnityEngine;

namespace SPFX
{
    // SPFX

    public class SPFXCamera : SPFXCameraBase
    {
    }
}
