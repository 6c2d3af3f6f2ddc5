/*
 * Drives the app as a state machine over the public state field: 0 home, -1 info panel, 1 an
 * animal selected with its video stopped, 2 that video playing. ClickTile hides the other tiles
 * with staggered coroutines, plays the tile's clip on Ecran, resets the REJOUER progress button,
 * fills Cartouche and sets state 2. finishClip drops the state to 1. From 1, clickReplay plays the
 * clip again, and clickReturn restores every tile and the background video and returns to 0.
 * Escape steps back one level. Controller reads isInteractable, and btnPlayer and hideBtn read
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class Remote : MonoBehaviour
{
    [Header("Références")]
    public GameObject Cartouche;
    public GameObject Btns;
    public GameObject Ecran;
    /// <summary>
    /// defaultClip holds Ecran's clip as set before Start. tmpClip keeps the last clicked tile's
    /// film so clickReplay can play it again.
    /// </summary>
    VideoClip defaultClip;
    public GameObject Screen;
    public Image fondClick;

    public GameObject[] Animaux;
    private GameObject actualTile;
    VideoClip tmpClip;

    /// <summary>
    /// These names are read in Start from the order of the clips on the Animation components, not
    /// set by hand.
    /// </summary>
    private string cartoucheShow;
    private string cartoucheHide;
    private string btnUp;
    private string btnDown;

    [Header("Controles")]
    public float moveSpeedNormal = 10;
    public float moveSpeedSlow = 2;
    public float tempoTile = 0.1f;

    [Header("Misc")]
    public bool isInteractable = true;
    /// <summary>
    /// Other scripts poll this every frame, so each change here immediately switches btnPlayer's
    /// and hideBtn's behaviour.
    /// </summary>
    public int state = 0;

    // Start is called before the first frame update
    void Start()
    {
        // Add Second display for videowall
        if (Display.displays.Length > 1 && Camera.allCamerasCount > 1)
        {
            // The second display is activated only when there is more than one display and more
            // than one camera.
            Display.displays[1].Activate();
            Debug.Log("Second display activated.");
        }

        // The fondClick image receives pointer raycasts only while a tile is open; ClickTile turns
        // this on and clickReturn turns it off.
        fondClick.raycastTarget = false;
        defaultClip = Ecran.GetComponent<VideoPlayer>().clip;

        // Animate TILE
        for(int k = 0; k < Animaux.Length; k++)
        {
            // Staggers tile reveals by tempoTile seconds each so they appear one after another.
            StartCoroutine(showAnimal(k * tempoTile, k));
        }

        isInteractable = true;

        int i = 0;
        // The first clip in the Animation component becomes the show animation and the second the
        // hide animation; any further clips are ignored. The loop variable hides the state field
        // only inside the loop.
        foreach (AnimationState state in Cartouche.GetComponent<Animation>())
        {
            if (i == 0)
            {
                cartoucheShow = state.name;
            }

            if (i == 1)
            {
                cartoucheHide = state.name;
            }

            i++;
        }

        i = 0;
        foreach (AnimationState state in Btns.GetComponent<Animation>())
        {
            if (i == 0)
            {
                btnUp = state.name;
            }

            if (i == 1)
            {
                btnDown = state.name;
            }

            i++;
        }
    }


    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // From state 2, Escape calls finishClip, which moves to 1, so a second Escape is
            // needed to return home.
            if(state == 0) // Home
            {
                appQuit();
            }
            else if(state == -1) // INFO
            {
                hideInfo();
            }
            else if (state == 1) // Home > Découverte
            {
                clickReturn();
            }
            else if (state == 2) // Découverte > video
            {
                finishClip();
            }
        }
    }

    // MAIN SCREEN --------------------------
    public void appQuit()
    {
        Application.Quit();
        Debug.Log("QUIT");
    }

    public void appInfo()
    {
        Screen.GetComponent<Animation>().Play("showInfo");
        state = -1;
    }

    public void hideInfo()
    {
        Screen.GetComponent<Animation>().Play("hideInfo");
        state = 0;
    }

    // MAIN - D Click ---------------------
    public void ClickTile(GameObject t)
    {
        // This blocks every other tile's click until releaseInteraction runs after clickReturn.
        isInteractable = false;

        actualTile = t;

        fondClick.raycastTarget = true;

        Controller controller = t.GetComponent<Controller>();

        // Animate TILE
        for (int k = 0; k < Animaux.Length; k++)
        {
            // ALL EXCEP MINE
            if (t != Animaux[k])
            {
                // Hides run at half the reveal stagger. With tempoTile 0.1, the tile at index 4
                // hides after 0.2 s instead of 0.4 s.
                StartCoroutine(hideAnimal(k * tempoTile * 0.5f, k));
            }
            else // MINE
            {
                // Set SCREEN video
                tmpClip = controller.film;
                Ecran.GetComponent<VideoPlayer>().clip = controller.film;
                Ecran.GetComponent<VideoPlayer>().isLooping = false;
                Ecran.GetComponent<VideoPlayer>().Play();

                // btnPlayer times progress itself from these values, so both are reset on every
                // new playback.
                Btns.transform.Find("REJOUER").GetComponent<btnPlayer>().clipLength = (float)controller.film.length;
                Btns.transform.Find("REJOUER").GetComponent<btnPlayer>().actualPlay = 0.0f;

                Ecran.GetComponent<video>().visible = true;
            }
        }

        // Bring to front
        // (after the loop, which puts the others back in their own slots)
        t.GetComponent<RectTransform>().SetSiblingIndex(t.GetComponent<RectTransform>().parent.childCount - 3);

        // Set meta inti cartouche
        string[] spl = controller.Nom.Split('+');
        // The '+' parts are joined with line breaks: "A+B" becomes "A\r\nB". Empty leading parts
        // add nothing because the separator is only written once text exists.
        string nameAnimal = "";
        for(int i = 0; i < spl.Length; i++)
        {
            if(nameAnimal != "")
            {
                nameAnimal += "\r\n";
            }
            nameAnimal += spl[i];
        }
        Cartouche.transform.Find("TITRE").GetComponent<Text>().text = nameAnimal;
        Cartouche.transform.Find("PAR").GetComponent<Text>().text = controller.Par;
        // Headings use Text rich-text tags, and each section is separated by a blank line.
        Cartouche.transform.Find("INFOS").GetComponent<Text>().text =
                "<color=#4F9594><size=16>HABITAT</size></color>\r\n"
                + controller.Habitat
                + "\r\n\r\n<color=#4F9594><size=16>ALIMENTATION</size></color>\r\n"
                + controller.Alimentation
                + "\r\n\r\n<color=#4F9594><size=16>DÉPLACEMENT</size></color>\r\n"
                + controller.Deplacement
                + "\r\n\r\n<color=#4F9594><size=16>OBSERVATIONS</size></color>\r\n"
                + controller.Observations;

        // Show CARTOUCHE UI
        Cartouche.GetComponent<Animation>().Play(cartoucheShow);
        // The button bar and the cartouche play their first clips, taken in Start.
        Btns.GetComponent<Animation>().Play(btnUp);

        // The background video pauses during the clip; clickReturn restarts it from the beginning,
        // and clickReplay pauses it again.
        GameObject.Find("FONDVIDEO").GetComponent<VideoPlayer>().Pause();

        // State 2 tells btnPlayer to run the progress bar, and makes hideBtn fade out.
        state = 2;
    }

    public void clickReturn()
    {
        // Only state 1 is handled, so a playing clip must first be finished by finishClip, through
        // Escape or btnPlayer's auto close.
        if (state == 1)
        {
            // Animate TILE
            for (int k = 0; k < Animaux.Length; k++)
            {
                // ALL EXCEP MINE
                if (actualTile != Animaux[k])
                {
                    StartCoroutine(showAnimal(k * tempoTile, k));
                }
                else // MINE
                {
                    // The clicked tile is not revealed by a coroutine; hideMe sends it back to its
                    // own position, scale and colours at once.
                    Animaux[k].GetComponent<Controller>().hideMe(k);
                }
            }

            // Hide UI
            Cartouche.GetComponent<Animation>().Play(cartoucheHide);
            Btns.GetComponent<Animation>().Play(btnDown);

            // Hide video
            finishClip();

            // Clicks are re-enabled one second later, giving the tiles time to settle.
            StartCoroutine(releaseInteraction(1));

            // This stops btnPlayer's idle countdown, which would otherwise call clickReturn again.
            Btns.transform.Find("REJOUER").GetComponent<btnPlayer>().waitingForReset = false;

            GameObject.Find("FONDVIDEO").GetComponent<VideoPlayer>().Stop();
            GameObject.Find("FONDVIDEO").GetComponent<VideoPlayer>().Play();

            // finishClip has just set state to 1; this moves it on to home.
            state = 0;
            fondClick.raycastTarget = false;
        }
    }

    public void clickReplay()
    {
        // Replay is only possible from state 1, after the clip has ended or been closed.
        if (state == 1)
        {
            Debug.Log("Replay");
            Ecran.GetComponent<VideoPlayer>().Stop();
            // tmpClip is reloaded because ClickTile is not run again for a replay.
            Ecran.GetComponent<VideoPlayer>().clip = tmpClip;
            Ecran.GetComponent<VideoPlayer>().isLooping = false;
            Ecran.GetComponent<VideoPlayer>().Play();

            Btns.transform.Find("REJOUER").GetComponent<btnPlayer>().clipLength = (float)tmpClip.length;
            Btns.transform.Find("REJOUER").GetComponent<btnPlayer>().actualPlay = 0.0f;

            Ecran.GetComponent<video>().visible = true;

            GameObject.Find("FONDVIDEO").GetComponent<VideoPlayer>().Pause();

            state = 2;
        }
    }

    private IEnumerator hideAnimal(float delay, int n)
    {
        // The sibling index is set before the wait, so StartCoroutine reorders the tiles during
        // ClickTile's loop, before the front-most move.
        Animaux[n].GetComponent<RectTransform>().SetSiblingIndex(n + 1);
        yield return new WaitForSeconds(delay);
        Animaux[n].GetComponent<Controller>().hideTile();
    }

    private IEnumerator showAnimal(float delay, int n)
    {
        yield return new WaitForSeconds(delay);
        // Reveals reorder only after their delay, just before the tile starts growing.
        Animaux[n].GetComponent<RectTransform>().SetSiblingIndex(n + 1);
        Animaux[n].GetComponent<Controller>().showTile();
    }

    public void finishClip()
    {
        Ecran.GetComponent<VideoPlayer>().Stop();
        Ecran.GetComponent<video>().visible = false;
        // The state is set to 1 whatever it was before. btnPlayer calls this when the timed clip
        // ends.
        state = 1;
    }

    private IEnumerator releaseInteraction(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Runs once after the delay; starting another releaseInteraction does not cancel an
        // earlier one.
        isInteractable = true;
    }
}
