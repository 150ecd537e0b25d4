using UnityEngine;

/// <summary>
/// End of run screen in the runner. AvatarController opens it after the celebration QTE or after
/// the player is sent off or crashes for good; DataManager calls showConfirmFacebookPopUp once a
/// Facebook login asked from this screen has succeeded.
/// </summary>
public class GameOverGUIManager : MonoBehaviour {

	public GameObject gameOverPanel;
	public GameObject confirmFacebookPopUp;

	private bool celebrationSucceeded;
	private bool playerDied;

	public void DisplayGameOver(bool _celebrationSucceeded, bool _playerDied)
	{
		celebrationSucceeded = _celebrationSucceeded;
		playerDied = _playerDied;

		if (gameOverPanel != null)
			gameOverPanel.SetActive(true);
	}

	public void showConfirmFacebookPopUp()
	{
		if (confirmFacebookPopUp != null)
			confirmFacebookPopUp.SetActive(true);
	}
}
