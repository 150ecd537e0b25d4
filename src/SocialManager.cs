using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lives on the persistent boot object; other scripts reach it through
/// DataManager.GetSocialManager(). Rewarded videos, sharing and local notifications are services
/// with no real provider here: a video is always available and counts as watched as soon as it is
/// asked for, sharing does nothing, and planned notifications are only kept in a list.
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

	private Dictionary<int, PlannedNotification> plannedNotifications = new Dictionary<int, PlannedNotification>();
	private int nbRuns;

	private class PlannedNotification
	{
		public string title;
		public string message;
		public LocalNotificationTimeType timeType;
		public float delay;
	}

	//===========================================================
	// LOCAL NOTIFICATIONS
	//===========================================================

	/// <summary>
	/// Called once at boot. Notifications still planned from an earlier session are dropped.
	/// </summary>
	public void InitLocalNotifications()
	{
		plannedNotifications.Clear();
	}

	/// <summary>
	/// Plans a notification after delay days or seconds, depending on timeType. A character's
	/// notification is keyed by its id, so planning it again replaces the earlier one; a null
	/// character plans the run series reminder.
	/// </summary>
	public void SendLocalNotificationPlan(CharacterData data, string title, string message, LocalNotificationTimeType timeType, float delay)
	{
		PlannedNotification notification = new PlannedNotification();
		notification.title = title;
		notification.message = message;
		notification.timeType = timeType;
		notification.delay = delay;
		plannedNotifications[data != null ? data.id : RUN_SERIE_NOTIFICATION_ID] = notification;
	}

	public void CancelLocalNotif(int id)
	{
		plannedNotifications.Remove(id);
	}

	//===========================================================
	// RUNS
	//===========================================================

	/// <summary>
	/// Called each time a run has finished loading.
	/// </summary>
	public void NewRun()
	{
		nbRuns++;
	}

	//===========================================================
	// VIDEOS
	//===========================================================

	public bool IsVideoAvailable()
	{
		return true;
	}

	/// <summary>
	/// After the video the reward is saved, then the screen that asked is refreshed: the given
	/// main menu, or else the map top bar when one is in the scene.
	/// </summary>
	public void LoadVideoForFreeBalls(MainMenuManager listener = null)
	{
		if (!IsVideoAvailable())
			return;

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
	/// After the video the given character is playable again at no cost. Without a character
	/// there is nothing to give back.
	/// </summary>
	public void LoadVideoForRetrievePlayer(CharacterData character = null)
	{
		if (!IsVideoAvailable())
			return;

		PlayerDataManager playerDataManager = PlayerDataManager.GetInstance();
		if (character != null && playerDataManager != null)
			playerDataManager.BuyRetrievePlayer(character, 0, MoneyType.FREE);
	}

	/// <summary>
	/// After the video the quick player selection is told, through VideoForFreeRunComplete, that
	/// the extra run is unlocked.
	/// </summary>
	public void LoadVideoForFreeRun()
	{
		if (!IsVideoAvailable())
			return;

		QuickPlayersSelectionManager quickSelectManager = FindObjectOfType<QuickPlayersSelectionManager>();
		if (quickSelectManager != null)
			quickSelectManager.VideoForFreeRunComplete();
	}

	//===========================================================
	// SHARE
	//===========================================================

	public bool IsShareAvailable()
	{
		return true;
	}

	public void Share()
	{
	}
}
