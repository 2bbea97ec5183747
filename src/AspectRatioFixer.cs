/*
 * Sets the attached camera's vertical field of view every frame, in edit mode as well as in play.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class AspectRatioFixer : MonoBehaviour
{
    void Start()
    {
        SetFOV();
    }
    void Update()
    {
        SetFOV();
    }

    void SetFOV()
    {
        float target_aspect = 16f / 9f;
        float window_aspect = (float)Screen.width / (float)Screen.height;
        var cam = GetComponent<Camera>();
            
        if (window_aspect < target_aspect)
        {
            // A 4:3 window gives 20 * 1.778 / 1.333, about 26.7 degrees.
            cam.fieldOfView = 20 * target_aspect / window_aspect;
        }
        else
        {
            cam.fieldOfView = 20;
        }
    }
}
