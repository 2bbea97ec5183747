/*
 * Scrolls the renderer's main texture by ScrollX and ScrollY per second of game time; at 0.5, the
 * offset is 2 after 4 seconds.
 */
using UnityEngine;

public class ScrollTexture : MonoBehaviour {

    public float ScrollX = 0.5F;
    public float ScrollY = 0.5F;

    // Update is called once per frame
	void Update () {
        float OffsetX = Time.time * ScrollX;
        float OffsetY = Time.time * ScrollY;
        // Reading material gives this renderer its own material copy.
        GetComponent<Renderer>().material.mainTextureOffset = new Vector2(OffsetX, OffsetY);
    }
}
