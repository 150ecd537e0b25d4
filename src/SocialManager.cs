using UnityEngine;

/// <summary>
/// Lives on the persistent boot object; other scripts reach it through
/// DataManager.GetSocialManager(). Rewarded videos, sharing and local notifications go through
/// their services (RewardedVideo, NativeShare, LocalNotifications).
/// </summary>
public class SocialManager : MonoBehaviour {

	/// <summary>
	/// Gold given for one free balls video, saved through PlayerDataManager.SaveVideoEarned.
	/// </summary>
	public int freeBallsVideoReward = 1;

	/// <summary>
	/// Notification id used when no character is given (the new run series reminder).
	/// </summary>
	private const int RUN_SERIE_NOTIFICATION_ID = -1;

	/// <summary>
	/// What the share button posts.
	/// </summary>
	public string shareText = "";

	//===========================================================
	// LOCAL NOTIFICATIONS
	//===========================================================

	/// <summary>
	/// Called once at boot. Notifications still planned from an earlier session are dropped.
	/// </summary>
	public void InitLocalNotifications()
	{
		LocalNotifications.CancelAll();
	}

	/// <summary>
	/// Plans a notification after delay days or seconds, depending on timeType. A character's
	/// notification is keyed by its id, so planning it again replaces the earlier one; a null
	/// character plans the run series reminder.
	/// </summary>
	public void SendLocalNotificationPlan(CharacterData data, string title, string message, LocalNotificationTimeType timeType, float delay)
	{
		double seconds = timeType == LocalNotificationTimeType.DAY ? delay * 86400.0 : delay;
		LocalNotifications.Schedule(data != null ? data.id : RUN_SERIE_NOTIFICATION_ID, title, message, seconds);
	}

	public void CancelLocalNotif(int id)
	{
		LocalNotifications.Cancel(id);
	}

	//===========================================================
	// RUNS
	//===========================================================

	private int nbRuns;

	/// <summary>
	/// Called each time a run has finished loading: every RunnerData.adsDisplayedEvery runs an
	/// interstitial ad is shown, unless the player has the premium pack (as for the menu's ad).
	/// </summary>
	public void NewRun()
	{
		nbRuns++;
		DataManager dataManager = DataManager.GetInstance();
		if (nbRuns % dataManager.runnerData.adsDisplayedEvery == 0 && !dataManager.getPlayerDataManager().HasPremium())
			InterstitialAd.Show();
	}

	//===========================================================
	// VIDEOS
	//===========================================================

	public bool IsVideoAvailable()
	{
		return RewardedVideo.IsReady();
	}

	/// <summary>
	/// After the video the reward is saved, then the screen that asked is refreshed: the given
	/// main menu, or else the map top bar when one is in the scene.
	/// </summary>
	public void LoadVideoForFreeBalls(MainMenuManager listener = null)
	{
		if (!IsVideoAvailable())
			return;

		RewardedVideo.Show(watched => { if (watched) OnFreeBallsVideoWatched(listener); });
	}

	private void OnFreeBallsVideoWatched(MainMenuManager listener)
	{
		PlayerDataManager playerDataManager = PlayerDataManager.GetInstance();
		if (playerDataManager != null)
			playerDataManager.SaveVideoEarned(freeBallsVideoReward);

		if (listener != null)
		{
			listener.RefreshCurrentPlayerData();
		}
		else
		{
			MapGUIManager mapGUI = FindObjectOfType<MapGUIManager>();
			if (mapGUI != null)
				mapGUI.Refresh();
		}
	}

	/// <summary>
	/// After the video the given character is playable again at no cost. Without one, the
	/// character shown on the scene's character board or chosen in the bus is.
	/// </summary>
	public void LoadVideoForRetrievePlayer(CharacterData character = null)
	{
		if (!IsVideoAvailable())
			return;

		RewardedVideo.Show(watched =>
		{
			PlayerSelectionManager board = FindObjectOfType<PlayerSelectionManager>();
			if (character == null && board != null)
				character = board.GetCurrentChosenCharacter();
			BusManager bus = FindObjectOfType<BusManager>();
			if (character == null && bus != null)
				character = bus.GetCurrentCharacter();
			PlayerDataManager playerDataManager = PlayerDataManager.GetInstance();
			if (watched && character != null && playerDataManager != null)
				playerDataManager.BuyRetrievePlayer(character, 0, MoneyType.FREE);
		});
	}

	/// <summary>
	/// After the video the quick player selection is told, through VideoForFreeRunComplete, that
	/// the extra run is unlocked.
	/// </summary>
	public void LoadVideoForFreeRun()
	{
		if (!IsVideoAvailable())
			return;

		RewardedVideo.Show(watched =>
		{
			QuickPlayersSelectionManager quickSelectManager = FindObjectOfType<QuickPlayersSelectionManager>();
			if (watched && quickSelectManager != null)
				quickSelectManager.VideoForFreeRunComplete();
		});
	}

	//===========================================================
	// SHARE
	//===========================================================

	public bool IsShareAvailable()
	{
		return NativeShare.IsAvailable();
	}

	public void Share()
	{
		NativeShare.Share(shareText);
	}
}
