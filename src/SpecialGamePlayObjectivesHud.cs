/*
 * Shows a special gameplay's objective progress as score over target with its icon, keeping the
 * ball icons grey until OnObjectiveComplete turns them white. OnActivate must run first, since the
 * other methods read the data it stores.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpecialGamePlayObjectivesHud : MonoBehaviour
{
	public GameObject hudBloc;
	public Text scoreText;
	private SpecialGamePlayData currentGPData;
	public Image specialGameplayIcon;
	
	public Image ballIcon;
	public Image ballBlocImage;
	
	public void OnActivate(SpecialGamePlayData data)
	{
		currentGPData=data;
		
		specialGameplayIcon.sprite=currentGPData.icon;
		
		hudBloc.SetActive(true);
		
		ballBlocImage.color=Color.grey;
		ballIcon.color=Color.grey;
	}
	
	public void OnDeactivate()
	{
		hudBloc.SetActive(false);
	}
	
	public void OnScoreUpdate(int score)
	{
		scoreText.text=score+" / "+currentGPData.objectiveToReach;
	}
	
	public void OnObjectiveComplete()
	{
		scoreText.text=currentGPData.objectiveToReach+"/"+currentGPData.objectiveToReach;
		
		ballBlocImage.color=Color.white;
		ballIcon.color=Color.white;
	}
}
