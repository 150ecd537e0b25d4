// The end of a level in the Runner scene: the celebration sign's gesture library and its result
// screen, the game over panel and the Facebook confirm box.
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Scenes
{
    /// <summary>
    /// QteManager reads the celebrations' library (one template per QteData.qteName); the check or
    /// cross screen registers itself with it. The game over panel holds the result's texts, stars,
    /// perfect mark and buttons; the Facebook confirm box has its label and its OK button.
    /// </summary>
    static void GameOverScreens()
    {
        Object.FindObjectOfType<QteManager>().gestureData = Resources.Load<TextAsset>("Data/Gestures/Celebrations");
        Object.FindObjectOfType<GestureRecognitionManager>().autoCheckGestureCountdown = 0.5f;
        New("QteScreen", typeof(MeshRenderer), typeof(QteScreenManager));
        GameOverGUIManager g = Object.FindObjectOfType<GameOverGUIManager>();
        Transform p = (g.gameOverPanel = New("GameOverPanel", g.transform)).transform;
        g.titleText = Add<Text>("GameOverTitle", p);
        g.scoreText = Add<Text>("GameOverScore", p);
        g.goldenBallsText = Add<Text>("GameOverGoldenBalls", p);
        g.distanceText = Add<Text>("GameOverDistance", p);
        g.stars = Many<Image>("GameOverStar", p, 3);
        g.perfect = Add<Image>("GameOverPerfect", p);
        g.retryButton = Tap("RetryButton", p, g.OnRetryButton);
        g.retryText = Add<Text>("RetryText", g.retryButton.transform);
        g.nextButton = Tap("NextButton", p, g.OnNextButton).gameObject;
        Tap("MapButton", p, g.OnMapButton);
        Tap("ShareButton", p, g.OnShareButton);
        Tap("FacebookButton", p, g.OnFacebookButton);
        Transform f = (g.confirmFacebookPopUp = New("ConfirmFacebook", g.transform)).transform;
        Labels(f, "[GAME-OVER-FACEBOOK-CONFIRM]");
        Tap("FacebookOkButton", f, g.OnCloseConfirmFacebookPopUp);
    }
}
