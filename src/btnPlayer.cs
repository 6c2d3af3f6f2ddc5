/*
 * A replay button that shows playback progress while Remote.state is 2, sliding its LOADER child
 * from 0 to LOADER's own width. Remote sets clipLength and actualPlay when a clip starts, and
 * progress is counted here from Time.deltaTime, not read from the player. When the time runs out,
 * the button calls remoteScript.finishClip, becomes clickable again and starts a 60 second idle
 * countdown that ends in remoteScript.clickReturn.
 */
using UnityEngine;
using UnityEngine.UI;

public class btnPlayer : MonoBehaviour
{

    public Remote remoteScript;
    private float toRight = 160.0F;
    public float clipLength;
    public float actualPlay;
    public float remainingTime = 60.0F;

    Image BGImage;
    Button BGButton;

    RectTransform LOADER;
    Vector3 LOADERPos;

    public bool waitingForReset;

    // Start is called before the first frame update
    void Start()
    {
        BGImage = gameObject.transform.Find("BG").gameObject.GetComponent<Image>();
        BGButton = GetComponent<Button>();
        remainingTime = 60;
        LOADER = transform.Find("LOADER").GetComponent<RectTransform>();
        // The loader's full travel equals its own width, so at the end of a clip it sits one width
        // to the right.
        toRight = LOADER.sizeDelta.x;
    }

    // Update is called once per frame
    void Update()
    {
        // Update play timer
        if (actualPlay < clipLength)
        {
            actualPlay += Time.deltaTime;
        }

        // Clamp counter
        if (actualPlay > clipLength)
        {
            // This clamp is what makes the exact equality test below true once the clip time has
            // elapsed.
            actualPlay = clipLength;
        }

        // Reset loading state
        if (actualPlay == clipLength || remoteScript.state != 2)
        {
            // Leaving state 2 another way, such as Escape, zeroes clipLength so no automatic
            // finishClip follows.
            if(remoteScript.state != 2) // Reset the end of plat
            {
                clipLength = 0;
            }

            BGImage.color = new Color32(255, 255, 255, 255);
            LOADER.localPosition = new Vector3(toRight, 0, 0);

            // Reached only while still in state 2 with the time elapsed; finishClip then moves the
            // state to 1, and clipLength = 0 prevents a second call.
            if(clipLength > 0) // état 2 > état 1 Auto
            {
                // Auto close
                remoteScript.finishClip();
                waitingForReset = true;
                clipLength = 0;
            }

            BGButton.interactable = true;

            if (waitingForReset)
            {
                // The countdown runs only after an automatic close; any playback or clickReturn
                // resets it.
                remainingTime -= Time.deltaTime;
                if (remainingTime < 0)
                {
                    waitingForReset = false;
                    remainingTime = 60;
                    remoteScript.clickReturn();
                }
            }

            
        }
        else
        {
            // Any frame of playback restores the full 60 seconds.
            remainingTime = 60;
            waitingForReset = false;
            // Blocage du bouton
            BGButton.interactable = false;

            // Before play, on the right
            BGImage.color = new Color32(255, 255, 255, 100);

            float newLocalX = 0;
            if (clipLength > 0)
            {
                // For example, 15 s into a 30 s clip with a 160-wide loader gives x = 80.
                newLocalX = actualPlay * toRight / clipLength;
            }
            else
            {
                newLocalX = toRight;
            }
            LOADER.localPosition = new Vector3(newLocalX, 0, 0);
        }
    }
}
