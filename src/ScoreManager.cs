/*
 * Keeps the run's score and golden ball count in a single instance set in Awake and raises
 * OnScoreUpdate or OnGoldUpdate whenever either changes. Added score is scaled by a bonus factor.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour {
	
	public delegate void ScoreUpdate(float value);
	public event ScoreUpdate OnScoreUpdate;
	
	public delegate void GoldUpdate(float value);
	public event GoldUpdate OnGoldUpdate;
	private static ScoreManager instance;
	public ScoreGUIManager scoreGUIManager;
	
	private int currentScore;
	private int currentGoldScore;
	
	private int multiplyFactor = 1;
	
	public static ScoreManager GetInstance()
	{
		return instance;
	}
	
	public int GetCurrentScore() {
		return currentScore;
	}
	
	public int GetCurrentGoldenBallsScore()
	{
		return currentGoldScore;
	}
	
	public void UpdateScore(int newScore) {
		currentScore = newScore;
		if(OnScoreUpdate != null)
			OnScoreUpdate(currentScore);
	}
	
	/// <summary>
	/// With factor 2 from SetBallMultiplyBonusFactor, AddScore(5) on a score of 100 gives 110.
	/// </summary>
	public void AddScore(int scoreToAdd) {
		UpdateScore(currentScore + multiplyFactor * scoreToAdd);
	}
	
	public void AddGoldBall(Vector3 playerPosition) {
		// Each call adds exactly one ball; the GUI is updated before event listeners.
		currentGoldScore++;
		
		scoreGUIManager.UpdateGold(currentGoldScore, playerPosition);
		
		if(OnGoldUpdate != null) {
			OnGoldUpdate(currentGoldScore);
		}
	}
	
	void Awake()
	{
		instance = this;
		UpdateScore(0);
	}
	
	public void SetBallMultiplyBonusFactor(int factor)
	{
		multiplyFactor = factor;
	}
}
