/*
 * On Start, clears the VideoPlayer's target RenderTexture to transparent and then starts playback,
 * so the texture shows nothing until the first frame arrives. The previously active RenderTexture
 * is saved and restored around the GL.Clear, so later rendering is not redirected.
 */
using UnityEngine;
using UnityEngine.Video;

public class RTTPatch : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        ClearRenderTexture();
    }

    public void ClearRenderTexture()
    {
        RenderTexture rt = RenderTexture.active;
        RenderTexture.active = GetComponent<VideoPlayer>().targetTexture;
        GL.Clear(true, true, Color.clear);
        RenderTexture.active = rt;
        GetComponent<VideoPlayer>().Play();
    }
}
