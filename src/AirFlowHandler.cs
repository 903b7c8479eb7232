using UnityEngine;

// Hack for hardcoded rotation of mesh child (rotated 90 deg on x axes) of this object
public class AirFlowHandler : MonoBehaviour
{
    /// <summary>
    /// Runs after all Update calls, so any rotation applied this frame is undone before rendering.
    /// </summary>
    void LateUpdate()
    {
        transform.rotation = Quaternion.identity;
    }

}
