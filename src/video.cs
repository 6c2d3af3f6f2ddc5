/*
 * Crossfades the video and the ambient sound through percentage, which runs from 0 to 1. Remote
 * sets visible. While visible, percentage rises one unit per second; when hidden, it falls at the
 * same rate. The value drives the RawImage alpha, audio track 0 of the VideoPlayer, and
 * ambiantSource at 1 minus percentage.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class video : MonoBehaviour
{
    public bool visible;
    public float percentage;
    public VideoPlayer videoPlayer;
    public AudioSource ambiantSource;

    // Start is called before the first frame update
    void Start()
    {
        visible = false;
        percentage = 0.0F;
        videoPlayer = GetComponent<VideoPlayer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (visible && videoPlayer.clip != null)
        {
            // In the last second of the clip, percentage is set to the seconds remaining, so the
            // fade ends with the clip. For example, at 19.4 s of a 20 s clip it is 0.6.
            if (videoPlayer.clip.length - 1 < videoPlayer.time)
            {
                percentage = (float)videoPlayer.clip.length - (float)videoPlayer.time;

                if (percentage < 0)
                { percentage = 0; }
            }
            else
            {
                if (percentage < 1)
                {
                    percentage += Time.deltaTime;
                    if (percentage >= 1)
                    {
                        percentage = 1;
                    }
                }
            }
        }
        else
        {
            if (percentage > 0)
            {
                percentage -= Time.deltaTime;

                if (percentage < 0)
                {
                    percentage = 0;
                }
            }
        }

        // 0.6 rounds to an alpha byte of 153, while the ambient volume becomes 0.4.
        int intFadeLevel = (int)Mathf.Round(percentage * 255);
        byte fadeLevel = 0;

        if (intFadeLevel > 0)
        {
            fadeLevel = intFadeLevel > 255 ? (byte)255 : (byte)intFadeLevel;
        }

        GetComponent<RawImage>().color = new Color32(255, 255, 255, fadeLevel);
        videoPlayer.SetDirectAudioVolume(0, percentage);
        ambiantSource.volume = 1 - percentage;
    }
}
