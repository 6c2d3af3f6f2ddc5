/*
 * Runs the kiosk end to end and reads the outcome off scene objects found by name, off the
 * Remote's state number and off the captured console. xUnit makes a new instance for every test,
 * so the constructor rebuilds the scene and redirects Console each time. Because Engine, Display
 * and Application hold static state, that rebuild is what keeps one test from seeing another's
 * scene. Time moves only through wait and key commands, at 0.02 s a frame, so every timing below
 * is a count of frames. The asserts read state -1 as the info panel, 0 as home, 2 while a clip
 * plays and 1 once it has ended.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

/// <summary>
/// Each test builds the scene through the example's scene builder and drives it with the example's
/// commands, as the program does; one test a job of the kiosk, then the rules the jobs rest on.
/// </summary>
public class KioskTests
{
    /// <summary>
    /// Three tiles at x -200, 0 and 200 with clips of 4, 3 and 5 s. Grand+Duc has an empty picture
    /// field, so its sprite is null. The first two photos share the caption Savane, so only the
    /// step to Forêt changes the caption.
    /// </summary>
    const string Scene = "displays|2\n"
        + "tile|Lion|Par A|H|A|D|O|4|lion.png\n"
        + "tile|Grand+Duc|Par B|H|A|D|O|3|\n"
        + "tile|Tortue|Par C|H|A|D|O|5|tortue.png\n"
        + "photo|Savane|a.jpg\nphoto|Savane|b.jpg\nphoto|Forêt|c.jpg";

    /// <summary>
    /// Receives all Console output, including Debug.Log messages and anything a show command
    /// prints.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    readonly Remote remote;

    public KioskTests()
    {
        // Redirected before Build so that messages from the first frames are captured too.
        Console.SetOut(log);
        remote = Program.Build(Scene.Split('\n'));
    }

    void Do(params string[] commands) => Array.ForEach(commands, command => Program.Command(remote, command));

    /// <summary>
    /// Takes the first object of that name in tree order; an unknown name throws
    /// NullReferenceException.
    /// </summary>
    static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

    /// <summary>
    /// Graphic covers Image, RawImage and Text alike.
    /// </summary>
    static float Alpha(string name) => Get<Graphic>(name).color.a;

    [Fact]
    public void Start_RevealsTilesInTurn_ClearsAndPlaysTheBackground_ActivatesTheSecondDisplay()
    {
        // 3 frames in, the first tile already answers, the second does not yet and the third is
        // still at scale 0, so tiles come in one after another.
        Do("wait 0.06");
        Assert.True(Get<Button>("Lion").interactable);
        Assert.False(Get<Button>("Grand+Duc").interactable);
        Assert.Equal(0, Get<Transform>("Tortue").localScale.x);
        Do("wait 1");
        Assert.All(remote.Animaux, tile => Assert.Equal(1, tile.transform.localScale.x, 0.01f));
        Assert.All(remote.Animaux, tile => Assert.True(tile.GetComponent<Button>().interactable));
        Assert.Equal(Color.clear, Get<VideoPlayer>("FONDVIDEO").targetTexture.color);
        Assert.True(Get<VideoPlayer>("FONDVIDEO").isPlaying);
        // Display 1 exists only because Scene declares displays|2.
        Assert.True(Display.displays[1].active);
        Assert.Contains("Second display activated.", log.ToString());
    }

    [Fact]
    public void PickingATile_HidesTheOthers_OpensItsCard_AndPlaysItsVideo()
    {
        // The first second lets the tiles finish coming in before the touch.
        Do("wait 1", "click Lion", "wait 0.06");
        Assert.False(Get<Button>("Grand+Duc").interactable);
        Assert.True(Get<Button>("Tortue").interactable);
        Do("wait 3");
        Transform lion = Get<Transform>("Lion");
        // Hall holds Fond, three tiles, fondClick and Shade, so childCount - 3 is the last tile
        // slot: the picked tile is moved behind the other tiles but still before fondClick and
        // Shade.
        Assert.Same(lion, lion.parent.GetChild(lion.parent.childCount - 3));
        Assert.Equal(3.5f, lion.localScale.x, 0.01f);
        Assert.Equal(240, lion.localPosition.x, 1f);
        Assert.Equal(90, lion.localPosition.y, 1f);
        Assert.Equal(0, Alpha("Lion"), 0.01f);
        Assert.Equal("lion.png", Get<Image>("ANIMALIMAGE").sprite.name);
        Assert.Equal("Lion", Get<Text>("TITRE").text);
        Assert.Equal("Par A", Get<Text>("PAR").text);
        // The four card fields joined with coloured headings, each block separated by a blank line
        // in \r\n form.
        Assert.Equal("<color=#4F9594><size=16>HABITAT</size></color>\r\nH\r\n\r\n<color=#4F9594><size=16>ALIMENTATION</size></color>\r\nA"
            + "\r\n\r\n<color=#4F9594><size=16>DÉPLACEMENT</size></color>\r\nD\r\n\r\n<color=#4F9594><size=16>OBSERVATIONS</size></color>\r\nO",
            Get<Text>("INFOS").text);
        Assert.Equal("show", Get<Animation>("Cartouche").played);
        Assert.Equal("up", Get<Animation>("Btns").played);
        VideoPlayer ecran = Get<VideoPlayer>("Ecran");
        Assert.Equal("Lion", ecran.clip.name);
        Assert.True(ecran.isPlaying);
        Assert.False(ecran.isLooping);
        Assert.False(Get<VideoPlayer>("FONDVIDEO").isPlaying);
        Assert.Equal(2, remote.state);
    }

    [Fact]
    public void Video_FadesInOverASecond_OutInItsLastSecondAndWhenHidden()
    {
        Do("wait 1", "click Lion", "wait 0.5");
        // 25 frames into a one-second fade give alpha 0.5; clip volume matches, and the ambiance
        // is at 1 - 0.5.
        Assert.Equal(0.5f, Alpha("Ecran"), 0.01f);
        Assert.Equal(0.5f, Get<VideoPlayer>("Ecran").GetDirectAudioVolume(0), 0.01f);
        Assert.Equal(0.5f, Get<AudioSource>("Ambiance").volume, 0.01f);
        Do("wait 1");
        Assert.Equal(1, Alpha("Ecran"));
        // In each assert here, the ambiance volume is one minus the screen alpha.
        Assert.Equal(0, Get<AudioSource>("Ambiance").volume);
        Do("wait 1.8");
        // The clip time is 0.5 + 1 + 1.8 = 3.3 s of 4, leaving 0.7 s, so the last-second fade is
        // at 0.7.
        Assert.Equal(0.7f, Alpha("Ecran"), 0.01f);
        Do("key Escape", "wait 0.48");
        // The key takes one frame and the wait 24 more, 0.5 s in all, so the alpha falls from 0.7
        // to 0.2 and the ambiance rises to 0.8.
        Assert.Equal(0.2f, Alpha("Ecran"), 0.01f);
        Assert.Equal(0.8f, Get<AudioSource>("Ambiance").volume, 0.01f);
    }

    [Fact]
    public void ReplayBar_FollowsTheClip_ThenGoesHomeAfterAMinute()
    {
        Do("wait 1", "click Lion", "wait 2");
        // Two seconds into a 4-second clip, LOADER is at half its 160 width.
        Assert.Equal(80, Get<Transform>("LOADER").localPosition.x, 1f);
        Assert.Equal(100 / 255f, Alpha("BG"), 0.01f);
        Assert.False(Get<Button>("REJOUER").interactable);
        // 4.1 s have now passed, just beyond the 4-second clip's end.
        Do("wait 2.1");
        Assert.Equal(1, remote.state);
        Assert.Equal(160, Get<Transform>("LOADER").localPosition.x);
        Assert.Equal(1, Alpha("BG"));
        Assert.True(Get<Button>("REJOUER").interactable);
        Do("wait 59");
        Assert.Equal(1, remote.state);
        Do("wait 1.1");
        // The clip ended at 4 s. The state is still 1 at 63.1 s and back to 0 by 64.2 s, so the
        // return comes about a minute after the end.
        Assert.Equal(0, remote.state);
    }

    [Fact]
    public void Replay_PlaysTheSameClipAgain()
    {
        // Five seconds is past the 4-second clip, so REJOUER answers; half a second later the clip
        // time is 0.5 to within one frame.
        Do("wait 1", "click Lion", "wait 5", "click REJOUER", "wait 0.5");
        VideoPlayer ecran = Get<VideoPlayer>("Ecran");
        Assert.Equal("Lion", ecran.clip.name);
        Assert.True(ecran.isPlaying);
        Assert.Equal(0.5, ecran.time, 0.02);
        Assert.Equal(2, remote.state);
        Assert.Contains("Replay", log.ToString());
    }

    [Fact]
    public void Return_BringsTheTilesBackInTurn_AndRestartsTheBackground()
    {
        // Set before the first frame; the return is expected to restore this scale, not 1.
        Get<Transform>("Lion").localScale = new Vector3(0.8f, 0.8f, 0.8f);
        Do("wait 1", "click Lion", "wait 5", "click RETOUR", "wait 0.06");
        Assert.Equal(0, remote.state);
        Assert.False(Get<Button>("Grand+Duc").interactable);
        Assert.Equal("hide", Get<Animation>("Cartouche").played);
        Assert.Equal("down", Get<Animation>("Btns").played);
        Assert.False(Get<VideoPlayer>("Ecran").isPlaying);
        Assert.True(Get<VideoPlayer>("FONDVIDEO").isPlaying);
        Assert.True(Get<VideoPlayer>("FONDVIDEO").time < 0.1);
        Transform lion = Get<Transform>("Lion");
        // Back at index 1, right after Fond, where it was built.
        Assert.Same(lion, lion.parent.GetChild(1));
        Do("wait 3");
        Assert.Equal(0.8f, lion.localScale.x, 0.01f);
        // Its build position for k = 0.
        Assert.Equal(-200, lion.localPosition.x, 0.1f);
        Assert.Equal(1, Alpha("Lion"), 0.01f);
        Assert.All(remote.Animaux, tile => Assert.True(tile.GetComponent<Button>().interactable));
    }

    [Fact]
    public void InfoPanel_OpensAndCloses()
    {
        Do("click INFO");
        Assert.Equal("showInfo", Get<Animation>("Screen").played);
        // The info panel opens straight from home, with no wait.
        Assert.Equal(-1, remote.state);
        Do("click FERMER");
        Assert.Equal("hideInfo", Get<Animation>("Screen").played);
        Assert.Equal(0, remote.state);
    }

    [Fact]
    public void Escape_StepsBackFromEachState_AndQuitsFromHome()
    {
        // Each Escape steps back one state: playing to ended, ended to home, info to home, and
        // home to quit.
        Do("wait 1", "click Lion", "key Escape");
        Assert.Equal(1, remote.state);
        Assert.False(Get<VideoPlayer>("Ecran").isPlaying);
        Do("key Escape");
        Assert.Equal(0, remote.state);
        Assert.Equal("hide", Get<Animation>("Cartouche").played);
        Do("click INFO", "key Escape");
        Assert.Equal(0, remote.state);
        Assert.Equal("hideInfo", Get<Animation>("Screen").played);
        Assert.False(Application.hasQuit);
        Do("key Escape");
        Assert.True(Application.hasQuit);
        // "QUIT" is the last line written.
        Assert.EndsWith("QUIT" + Environment.NewLine, log.ToString());
    }

    [Fact]
    public void Slideshow_ShowsEachPhotoInTurn_FadingTheCaptionOnlyWhenItChanges()
    {
        Do("wait 1");
        Assert.Equal("a.jpg", Get<Image>("PHOTO").sprite.name);
        Assert.Equal("Savane", Get<Text>("LEGENDE").text);
        // At 5.3 s the photo is mid-fade, but the caption stays at full alpha because the next
        // caption is the same Savane.
        Do("wait 4.3");
        Assert.InRange(Alpha("PHOTO"), 0.1f, 0.9f);
        Assert.Equal(1, Alpha("LEGENDE"));
        Do("wait 1");
        Assert.Equal("b.jpg", Get<Image>("PHOTO").sprite.name);
        Do("wait 4");
        // At 10.3 s the next caption is Forêt, so this time the caption fades too.
        Assert.InRange(Alpha("LEGENDE"), 0.1f, 0.9f);
        Do("wait 1");
        Assert.Equal("c.jpg", Get<Image>("PHOTO").sprite.name);
        Assert.Equal("Forêt", Get<Text>("LEGENDE").text);
    }

    [Fact]
    public void HomeOnlyImage_FadesOutAwayFromHome_AndBackIn()
    {
        // Away from home, the INFO image fades out at 1 per second.
        Do("click INFO", "wait 0.5");
        Assert.Equal(0.5f, Alpha("INFO"), 0.01f);
        Do("wait 1");
        Assert.Equal(0, Alpha("INFO"));
        Do("click FERMER", "wait 0.5");
        Assert.Equal(0.5f, Alpha("INFO"), 0.01f);
    }

    [Fact]
    public void Shade_StretchesOverItsParent_InBlackWithItsReferenceAlpha()
    {
        Do("wait 1", "click Lion", "wait 1.5");
        RectTransform shade = Get<RectTransform>("Shade");
        Assert.Equal((0f, 0f, 1f, 1f), (shade.anchorMin.x, shade.anchorMin.y, shade.anchorMax.x, shade.anchorMax.y));
        Assert.Equal((0f, 0f, 0f, 0f), (shade.offsetMin.x, shade.offsetMin.y, shade.offsetMax.x, shade.offsetMax.y));
        // 0.8 is the scaler's factor times the screen alpha, which is 1 at 1.5 s.
        Assert.Equal(new Color(0, 0, 0, 0.8f), Get<Image>("Shade").color);
    }

    [Fact]
    public void AnimalPicture_IsWhiteWithItsReferenceAlpha()
    {
        Do("wait 1", "click Lion", "wait 0.5");
        Assert.Equal(new Color(1, 1, 1, Alpha("Shade")), Get<Image>("ANIMALIMAGE").color);
        // Half a second in, the screen alpha is 0.5 and the shade's is 0.8 × 0.5 = 0.4.
        Assert.InRange(Alpha("ANIMALIMAGE"), 0.3f, 0.5f);
    }

    [Fact]
    public void ReturnAndReplay_AnswerOnlyOnceTheClipIsFinished()
    {
        // Before any clip, REJOUER changes nothing. Then RETOUR, pressed while the clip still
        // plays, leaves state 2 and the card shown.
        Do("wait 1", "click REJOUER");
        Assert.Equal(0, remote.state);
        Assert.False(Get<VideoPlayer>("Ecran").isPlaying);
        Do("click Lion", "click RETOUR");
        Assert.Equal(2, remote.state);
        Assert.Equal("show", Get<Animation>("Cartouche").played);
    }

    [Fact]
    public void TileTouches_AreIgnoredWhileAnAnimalIsOpen_AndForASecondAfterReturning()
    {
        Do("wait 1", "click Lion", "wait 5", "click Lion");
        Assert.Equal(1, remote.state);
        // Half a second after the return the tiles still ignore a touch; 1.1 s after it they
        // answer.
        Do("click RETOUR", "wait 0.5", "click Tortue");
        Assert.Equal(0, remote.state);
        Do("wait 0.6", "click Tortue");
        Assert.Equal(2, remote.state);
    }

    [Fact]
    public void Card_BreaksTheNameAtPlus_AndATileWithNoPictureLeavesThePictureAsItWas()
    {
        // Two Escapes go home, and 1.1 s clears the lockout before Grand+Duc is picked. Its '+'
        // becomes a line break, and its missing picture leaves lion.png in place.
        Do("wait 1", "click Lion", "key Escape", "key Escape", "wait 1.1", "click Grand+Duc");
        Assert.Equal("Grand\r\nDuc", Get<Text>("TITRE").text);
        Assert.Equal("lion.png", Get<Image>("ANIMALIMAGE").sprite.name);
    }

    [Fact]
    public void Slideshow_PrevAndNextWrapAround()
    {
        // PREV from the first photo wraps to the last, and NEXT from the last wraps to the first;
        // each wait lets the fade complete.
        Do("wait 1", "click PREV", "wait 1");
        Assert.Equal("c.jpg", Get<Image>("PHOTO").sprite.name);
        Do("click NEXT", "wait 1");
        Assert.Equal("a.jpg", Get<Image>("PHOTO").sprite.name);
    }

    [Fact]
    public void Shade_TakesItsRawImageBeforeItsImage()
    {
        screenScaler shade = Get<screenScaler>("Shade");
        // refRawImage is still the Ecran RawImage, which this test expects at alpha 0 at home, so
        // the shade stays at 0 even with Fond set.
        shade.refImage = Get<Image>("Fond");
        Do("wait 0.1");
        Assert.Equal(0, Alpha("Shade"));
        shade.refRawImage = null;
        Do("wait 0.02");
        // With refRawImage gone, the shade follows Fond's alpha of 1 within one frame: 0.8 × 1.
        Assert.Equal(0.8f, Alpha("Shade"), 0.01f);
    }

    [Fact]
    public void EscapeDuringTheClip_LeavesNoAutomaticReturn()
    {
        // Escape 1 s into the clip; 65 s later, no return to home has happened.
        Do("wait 1", "click Lion", "wait 1", "key Escape", "wait 65");
        Assert.Equal(1, remote.state);
    }

    [Fact]
    public void SecondDisplay_IsLeftAloneWithOneConnected()
    {
        // A second Build with one display resets the static engine, replacing the constructor's
        // scene.
        Program.Command(Program.Build(Scene.Replace("displays|2", "displays|1").Split('\n')), "wait 0.1");
        Assert.Single(Display.displays);
        Assert.DoesNotContain("Second display", log.ToString());
    }
}
