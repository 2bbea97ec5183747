/*
 * During play, turns this object on each render so its forward axis matches the camera's, using
 * the focus camera when set and the main camera otherwise.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpineBillboard : MonoBehaviour
{
    public Camera focus;

    void OnRenderObject()
    {
        if (Application.isPlaying)
        {
            Camera camera = Camera.main;

            if (focus != null)
                camera = focus;

            // Return if there is no main camera
            if (camera != null)
            {
                Vector3 target = transform.position + camera.transform.rotation * Vector3.forward;
                transform.LookAt(target);
            }
        }
    }
}
