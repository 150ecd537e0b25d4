using UnityEngine;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// Keeps the player's best endless score of each world on the device, in scores.txt under
/// PlayerDataManager.GlobalSavePath (tag bestScore + world id). Lives on the persistent boot
/// object; the first instance is the one GetInstance returns.
/// </summary>
public class GameCenterLocalManager : MonoBehaviour {

	private static GameCenterLocalManager instance;

	private Dictionary<int, int> bestScores = new Dictionary<int, int>();

	public static GameCenterLocalManager GetInstance()
	{
		if (instance == null)
			instance = FindObjectOfType<GameCenterLocalManager>();
		return instance;
	}

	void Awake()
	{
		// A duplicate boot object destroys itself; it must not take over the instance.
		if (instance == null)
			instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	/// <summary>
	/// Called by DataManager once the player data is loaded. Scores cached before are read again
	/// from the save.
	/// </summary>
	public void Init()
	{
		bestScores.Clear();
	}

	/// <summary>
	/// Keeps the score only when it beats the world's best, and reports it to the world's
	/// leaderboard.
	/// </summary>
	public void PushScore(int score, int worldId)
	{
		if (score <= GetBestScoreForWorld(worldId))
			return;

		bestScores[worldId] = score;
		ES2.Save<int>(score, GetTag(worldId), PlayerDataManager.es2Settings);
		PlayGameServices.submitScore("world" + worldId, score);
	}

	/// <summary>
	/// 0 while the world has no score.
	/// </summary>
	public int GetBestScoreForWorld(int worldId)
	{
		int bestScore;
		if (bestScores.TryGetValue(worldId, out bestScore))
			return bestScore;

		bestScore = 0;
		string tag = GetTag(worldId);
		if (ES2.Exists(tag, PlayerDataManager.es2Settings))
			bestScore = ES2.Load<int>(tag, PlayerDataManager.es2Settings);

		bestScores[worldId] = bestScore;
		return bestScore;
	}

	private string GetTag(int worldId)
	{
		return PlayerDataManager.GlobalSavePath + "/scores.txt?tag=bestScore" + worldId;
	}
}
