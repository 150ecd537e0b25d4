// The Intro scene.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The intro: the comic strip that Intro scrolls up, and the black cover it fades in at the end.</summary>
    static void Intro()
    {
        Intro intro = Add<Intro>("Intro");
        intro.image_BD = Add<RawImage>("BD", intro.transform);
        intro.blackBG = Add<Image>("BlackBG", intro.transform);
        intro.blackBG.color = new Color(0, 0, 0, 0);
        intro.blackBG.enabled = false;
        intro.moveDuration = 20f;
        intro.easeType = LeanTweenType.linear;
        Join();
    }
}
