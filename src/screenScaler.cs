/*
 * Stretches its RectTransform over the whole parent and keeps its Image black, with alpha equal to
 * the reference image's alpha times opacicityfactor. For example, a reference alpha of 0.8 with a
 * factor of 0.5 gives 0.4.
 */
using UnityEngine;
using UnityEngine.UI;

public class screenScaler : MonoBehaviour
{
    public RawImage refRawImage;
    public Image refImage;
    private Image mainImage;
    [Range(0f, 1f)]
    public float opacicityfactor = 1;

    // Start is called before the first frame update
    void Start()
    {
        GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
        GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);

        GetComponent<RectTransform>().offsetMin = Vector2.zero;
        GetComponent<RectTransform>().offsetMax = Vector2.zero;

        mainImage = GetComponent<Image>();
        // The image starts fully transparent; it stays that way when neither reference is
        // assigned.
        mainImage.color = new Color32(0, 0, 0, 0);
    }

    // Update is called once per frame
    void Update()
    {
        if(refRawImage != null)
        {
            // refRawImage takes priority; refImage is used only when no RawImage is assigned.
            mainImage.color = new Color(0, 0, 0, refRawImage.color.a * opacicityfactor);
        }
        else if (refImage != null)
        {
            mainImage.color = new Color(0, 0, 0, refImage.color.a * opacicityfactor);
        }
    }
}
