/*
 * Shows one district tile on the endless-mode screen, switched between an available look and a
 * locked look by a single access flag. Refresh reads the stored best score for the district's id,
 * then swaps the background sprite and image tint, shows the lock icon and disables the button
 * when access is missing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class EndlessModeDistrictGUIElement : MonoBehaviour
{
    public DistrictData data;
    public Animator mAnimator;

    public Image background;
    public Sprite backgroundSprite_available;
    public Sprite backgroundSprite_unavailable;

    public Sprite imageDistrictSprite;

    public Text districtNameText;
    public Image districtImage;

    public Image lockImage;

    public Color districtImageColor_whenUnavailable;
    public Color districtImageColor_whenAvailable;

    public Button districtButton;

    public Text highestScoreText;

    private GameCenterLocalManager gameCenterManager;

    public void Refresh (bool hasAccess)
	{
        gameCenterManager = GameCenterLocalManager.GetInstance();

        // The score gets a " m." suffix, so a best score of 120 reads "120 m.".
        highestScoreText.text = gameCenterManager.GetBestScoreForWorld(data.id) + " m.";

		background.sprite = hasAccess ? backgroundSprite_available : backgroundSprite_unavailable;
		districtNameText.text = data.districtName;
        districtImage.sprite = imageDistrictSprite;
		districtImage.color = hasAccess ? districtImageColor_whenAvailable : districtImageColor_whenUnavailable;
        lockImage.enabled = !hasAccess;

        districtButton.interactable = hasAccess;
    }
}
