/*
 * A slideshow that steps through item every timeTransition seconds and crossfades the change
 * through imgDest and textDest. nextImg, prevImg and changeImg only pick the index and reset the
 * phase flags; Update runs the fade. Update fades the image out at speedTransition alpha per
 * second, swaps sprite and caption at zero, then fades back in. The caption fades only when its
 * description differs from the previous one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GalItem
{
    /// <summary>
    /// Serializable, so the list can be filled with caption and sprite pairs in the Inspector.
    /// </summary>
    public string Desc;
    public Sprite Image;

    public GalItem(string desc, Sprite image)
    {
        this.Desc = desc;
        this.Image = image;
    }
}

public class galerie : MonoBehaviour
{
    public Image imgDest;
    public Text textDest;

    public float timeTransition = 5;
    public float speedTransition = 1.5F;

    /// <summary>
    /// -1 means nothing is shown yet. Because timer starts at 0, the first Update calls nextImg,
    /// which selects index 0. item must hold at least one entry, since Update indexes it.
    /// </summary>
    private int actual = -1;

    [SerializeField]
    public List<GalItem> item = new List<GalItem>();

    private float timer = 0;

    private Color colorImg;
    private Color colorText;
    /// <summary>
    /// These are phase flags rather than alphas: 0 means fading out toward a swap, and 1 means
    /// fading in or finished.
    /// </summary>
    private float opacityImg = 0;
    private float opacityText = 0;

    // Update is called once per frame
    void Update()
    {
        timer -= Time.deltaTime;

        if (timer <= 0)
        {
            timer = timeTransition;
            nextImg();
        }

        colorImg = imgDest.color;

        if (opacityImg == 0 && imgDest.color.a >= 0)
        {
            float opacity = colorImg.a;

            // At speedTransition 1.5, a fade from 1 to 0 takes about 0.67 s, and the fade back in
            // takes the same time.
            opacity -= Time.deltaTime * speedTransition;

            if (opacity <= 0)
            {
                opacity = 0;
                // The content is swapped only at zero alpha, so the change is never visible.
                imgDest.sprite = item[actual].Image;
                textDest.text = item[actual].Desc;
                opacityImg = 1;
            }

            colorImg.a = opacity;
            imgDest.color = colorImg;

            // The caption follows the image alpha down only when changeImg asked for a text fade.
            if (opacityText == 0)
            {
                colorText = textDest.color;
                colorText.a = opacity;
                textDest.color = colorText;

                if (opacity == 0)
                {
                    opacityText = 1;
                }
            }
        }
        else if (opacityImg == 1 && imgDest.color.a <= 1)
        {
            float opacity = colorImg.a;

            opacity += Time.deltaTime * speedTransition;

            if (opacity > 1)
            {
                opacity = 1;
            }

            colorImg.a = opacity;
            imgDest.color = colorImg;

            colorText = textDest.color;

            // A caption that stayed visible is already at alpha 1 and is left alone; a faded one
            // rises with the image.
            if (colorText.a < 1)
            {
                colorText.a = opacity;
                textDest.color = colorText;
            }
        }
    }

    public void nextImg()
    {
        // The index wraps from the last item back to 0, and prevImg wraps from 0 to the last.
        int next = actual + 1;

        if (next >= item.Count)
        {
            next = 0;
        }

        changeImg(next);
    }

    public void prevImg()
    {
        int next = actual - 1;

        if (next < 0)
        {
            next = item.Count - 1;
        }

        changeImg(next);
    }

    public void changeImg(int next)
    {
        // On the first call there is no previous caption to compare, so the text always fades.
        if (actual < 0)
        {
            opacityText = 0;
        }
        else if (item[actual].Desc != item[next].Desc)
        {
            opacityText = 0;
        }

        // The timer is not reset, so a manual change keeps the current countdown to the next
        // automatic step.
        opacityImg = 0;
        actual = next;
    }
}
