/*
 * A Unity UI tile for one animal that eases toward target scale, position and colours every frame,
 * so other methods only set targets. Start records the layout position and scale, collapses the
 * tile to zero and disables its Button. Remote then calls showTile, hideTile and hideMe to set new
 * targets. A click is accepted only while remoteScript.isInteractable is true; it hands the tile
 * to remoteScript.ClickTile, enlarges and moves the tile, fades its images to clear and copies its
 * sprite to the ANIMALIMAGE object. Remote reads the tile's text fields to fill the info panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class Controller : MonoBehaviour
{

    public Remote remoteScript;

    [Header("Infos")]
    public VideoClip film;
    public Sprite image;

    /// <summary>
    /// initPosition and initScale are captured once in Start so hideMe can restore them. The actual
    /// fields are the targets that Update eases the transform toward.
    /// </summary>
    Vector3 initPosition;
    Vector3 actualPosition;

    Vector3 initScale;
    Vector3 actualScale;

    /// <summary>
    /// Remote.ClickTile copies these strings into the Cartouche texts, and splits Nom on '+' so
    /// each part goes on its own line.
    /// </summary>
    public string Nom = "Animal";
    public string Par = "Par Jules & Lina";
    public string Habitat = "Il dort dans un grand trou";
    public string Alimentation = "Il est végétarien, il mange des feuilles";
    public string Deplacement = "Il vole avec ses grandes ailes. Au sol il se déplace en rebondissant avec sa queue en forme de ressort";
    public string Observations = "Il est très mignon, mais assez peureux, il est difficile de le voir dans la forêt";

    private float moveSpeed = 10;

    Image imgBtn;
    Image imgBg;
    Color imgBtnColor;
    Color imgBtnColorOrig;
    Color imgBgColor;
    Color imgBgColorOrig;

    // Start is called before the first frame update
    void Start()
    {
        // The tile starts at zero scale with a disabled button. It only appears when Remote's
        // showAnimal coroutine calls showTile, which sets the target back to initScale.
        actualPosition = initPosition = transform.localPosition;
        initScale = transform.localScale;
        actualScale = transform.localScale = new Vector3(0, 0, 0);

        GetComponent<Button>().interactable = false;
        GetComponent<Button>().onClick.AddListener(() => clickMe());
        imgBtn = GetComponent<Image>();
        imgBtnColor = imgBtnColorOrig = imgBtn.color;
        // The bg child is optional; without it imgBg stays null and Update skips the background
        // fade.
        if (transform.Find("bg") != null)
        {
            imgBg = transform.Find("bg").GetComponent<Image>();
            imgBgColor = imgBgColorOrig = imgBg.color;
        }

        // remoteScript must be assigned, since Start reads its speed here and Update and clickMe
        // use it every frame.
        moveSpeed = remoteScript.moveSpeedNormal;
    }

    public void hideTile()
    {
        actualScale = new Vector3(0, 0, 0);
        GetComponent<Button>().interactable = false;
    }

    public void showTile()
    {
        actualScale = initScale;
        GetComponent<Button>().interactable = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (transform.localScale != actualScale)
        {
            // Lerp clamps t to 0..1. At moveSpeed 10 and 0.016 s per frame, each step covers 16%
            // of the remaining gap; a 0.1 s frame gives t = 1 and snaps straight to the target.
            // Unity's vector inequality is approximate, so the easing stops once the values are
            // close enough.
            transform.localScale = Vector3.Lerp(transform.localScale, actualScale, Time.deltaTime * moveSpeed);
        }

        if (transform.localPosition != actualPosition)
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition, actualPosition, Time.deltaTime * moveSpeed);
        }

        if(imgBtn.color != imgBtnColor)
        {
            // Colours always fade at Remote's slow speed, independent of the tile's current
            // moveSpeed.
            imgBtn.color = Color.Lerp(imgBtn.color, imgBtnColor, Time.deltaTime * remoteScript.moveSpeedSlow);
        }

        if (imgBg != null && imgBg.color != imgBgColor)
        {
            imgBg.color = Color.Lerp(imgBg.color, imgBgColor, Time.deltaTime * remoteScript.moveSpeedSlow);
        }
    }

    void clickMe()
    {
        // Clicks are ignored while another tile is open, because ClickTile clears isInteractable
        // first.
        if (remoteScript.isInteractable)
        {
            remoteScript.ClickTile(this.gameObject);

            // The enlargement to 3.5 at local (240, 90) eases at Remote's slow speed instead of
            // the normal one.
            moveSpeed = remoteScript.moveSpeedSlow;
            actualScale = new Vector3(3.5f, 3.5f, 3.5f);
            actualPosition = new Vector3(240, +90, 0);

            imgBtnColor = Color.clear;
            // This is set even when there is no bg image; Update's null check keeps it unused
            // then.
            imgBgColor = Color.clear;

            if(this.image != null)
            {
                // The target is looked up by name on each click, so an object named ANIMALIMAGE
                // must exist whenever this tile has a sprite.
                GameObject r = GameObject.Find("ANIMALIMAGE");
                r.GetComponent<Image>().sprite = this.image;
            }
        }
    }

    /// <summary>
    /// Restores the tile to its initial scale and colours; n + 1 puts it back in its own sibling slot,
    /// matching showAnimal.
    /// </summary>
    public void hideMe(int n)
    {
        // The return eases at normal speed. The button's interactable flag is left as showTile set
        // it.
        moveSpeed = remoteScript.moveSpeedNormal;
        actualScale = initScale;
        actualPosition = initPosition;
        imgBtnColor = imgBtnColorOrig;
        imgBgColor = imgBgColorOrig;
        GetComponent<RectTransform>().SetSiblingIndex(n + 1);
    }
}
