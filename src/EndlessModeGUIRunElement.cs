/*
 * Shows one run slot: whether the try at its index is already played, is the next one to play, or
 * is still ahead, plus a video or gold offer on the bonus slot. Awake starts the slot locked.
 * Refresh compares the index with the player's daily run count to pick the state, first stopping
 * any icon animation from an earlier call.
 */
using UnityEngine;
using Prime31;
using UnityEngine.UI;

public class EndlessModeGUIRunElement : MonoBehaviour
{
    public Button mButton;

    public Image fillStatusImage;
    public Image playerStatus;
    public Text runStatusText;
    public Text runLocationText;
    public Image runIcon;
    public Sprite unknownPlayerSprite;
    public Sprite unknownPlayerSpriteBonus;
    public Sprite runEnabled;
    public Sprite runDisabled;

    private LTDescr currentScale;

    private SocialManager socialManager;

    public GameObject videoBloc;
    public GameObject goldBloc;

    [HideInInspector]
    public bool IsBonus;

    public GameObject fakeBefore;
    public GameObject fakeAfter;

    private DataManager dataManager;

    void Awake()
    {
        mButton.interactable = false;
        playerStatus.enabled = false;
        runIcon.sprite = runDisabled;
        runStatusText.enabled = false;
        dataManager = DataManager.GetInstance();
        socialManager = dataManager.GetSocialManager();
    }

    /// <summary>
    /// After a video or a bought try, only the bonus slot hides its offer blocks.
    /// </summary>
    public void OnVideoOrTryBought()
    {
        if (IsBonus)
        {
            videoBloc.SetActive(false);
            goldBloc.SetActive(false);
        }
    }

    public void Refresh(int index, PlayerData data, bool IsBonusTry, PlayerEndlessModeTry result, Sprite sprite)
    {
        IsBonus = IsBonusTry;

        if (index == 0)
    		fakeBefore.SetActive(true);
        // Cancels the pulse tween from an earlier Refresh and restores the icon scale, so a slot
        // that is no longer next does not keep bouncing.
        if (currentScale != null)
        {
            currentScale.pause();
            currentScale.cancel();
            currentScale.reset();
            runIcon.rectTransform.localScale = Vector3.one;
        }

        // With dailyEndlessRun_occurency at 2, index 3 is the next playable slot with a pulsing
        // icon and an enabled button. Indices 0 to 2 show as played, with score and district.
        // Index 4 and later keep the locked state set in Awake.
        if (data.dailyEndlessRun_occurency + 1 >= index)
        {
            if (data.dailyEndlessRun_occurency + 1 == index)
            {
                if (IsBonusTry)
                {
                    playerStatus.sprite = unknownPlayerSpriteBonus;
                }
                else
                {
                    playerStatus.sprite = unknownPlayerSprite;
                }
                playerStatus.enabled = true;
                runIcon.sprite = runEnabled;
                // The icon bounces between scale 1 and 1.2 over 0.8 seconds, ping-ponging until it
                // is cancelled.
                currentScale = LeanTween.scale(runIcon.rectTransform, new Vector3(1.2f, 1.2f, 1.2f), 0.8f).setEase(LeanTweenType.easeOutBounce).setLoopPingPong().setFrom(new Vector3(1f, 1f, 1f));
                mButton.interactable = true;
            }
            else if(index <= data.dailyEndlessRun_occurency)
            {
                runIcon.sprite = runEnabled;
                playerStatus.enabled = true;
                playerStatus.sprite = sprite;
                fillStatusImage.fillAmount = 1f;
                runStatusText.enabled = true;
                runStatusText.text = result.score + " M";
                runLocationText.text = dataManager.GetDistrictDataById(result.worldId).districtName;
                if (IsBonusTry)
                    fakeAfter.SetActive(true);
            }
        }

        // The bonus slot shows the video offer when a video is available and the gold offer
        // otherwise, whatever its played state.
        if (IsBonusTry)
        {
            if (socialManager.IsVideoAvailable())
            {
                videoBloc.SetActive(true);
            }
            else
            {
                goldBloc.SetActive(true);
            }
        }
    }
}
