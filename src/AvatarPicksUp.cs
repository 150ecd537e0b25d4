/*
 * Turns trigger contacts into pickups: objects tagged as balls or bonuses receive a PicksUp
 * message. Balls also add one point to the score and refresh the score GUI at the avatar's
 * position.
 */
using UnityEngine;

public class AvatarPicksUp : MonoBehaviour 
{

	private const string BALL_TAG = "SoccerBall";
	private const string BONUS_TAG = "Bonus";

	public ParticleSystem particles;

	private int currentScore;
	private Transform mTransform;

    public ScoreGUIManager scoreGUIManger;

	private ScoreManager scoreManager;
	

	void Awake()
	{
		mTransform = transform;
		scoreManager = ScoreManager.GetInstance();
	}

	void OnTriggerEnter(Collider collision) 
	{
		if (collision.gameObject.tag.Equals(BALL_TAG))
		{
            collision.gameObject.SendMessage("PicksUp");
			AvatarPicksUpObject();
		}
		
		else if (collision.gameObject.tag.Equals(BONUS_TAG))
		{
            // Bonuses only get the message; no score is added here.
            collision.gameObject.SendMessage("PicksUp");
		}
	}

	
	private void AvatarPicksUpObject()
	{
        scoreManager.AddScore(1);
        scoreGUIManger.UpdateScore(mTransform.position);
	}
}
