/*
 * Plays start and stop tween sequences for a timer widget whose images the caller passes in, and
 * reports through IsStopping while the stop sequence runs. The static instance is set in each
 * Awake and is null before one has run. Both methods return coroutines the caller must start.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TimerGUIManager : MonoBehaviour {
	
	static TimerGUIManager instance;
	
	private bool isStopping;
	
	
	public bool IsStopping{get{return isStopping;}}
	
	public static TimerGUIManager GetInstance()
	{
		return instance;
	}
	
	void Awake()
	{
		instance=this;	
	}
	
	/// <summary>
	/// Fades the background in, flies trans to the fill background over 1.5 s, pops the background
	/// to 1.25 and back, then places the floating image on the fill and pulses it between 1 and
	/// 1.15 with no end.
	/// </summary>
	public IEnumerator ProcessStartEffects(RectTransform trans, Image background,Image fillBackground,Image floatingImage,LTDescr quickScaleFloatingImage,LTDescr quickScaleBGImage)
	{
		LeanTween.alpha(background.rectTransform,1.0f,0.25f);
		
		LeanTween.move(trans.gameObject,fillBackground.transform.position,1.5f).setEase(LeanTweenType.easeOutExpo);
		
		yield return new WaitForSeconds(0.5f);
		
		LeanTween.scale(background.rectTransform,new Vector3(1.25f,1.25f,1.25f),0.25f);
		
		yield return new WaitForSeconds(0.25f);
		
		LeanTween.scale(background.rectTransform,new Vector3(1.0f,1.0f,1.0f),0.75f);
		
		floatingImage.rectTransform.anchoredPosition=fillBackground.rectTransform.anchoredPosition;
			
		quickScaleFloatingImage= LeanTween.scale(floatingImage.rectTransform,new Vector3(1.15f,1.15f,1.15f),0.75f).setFrom(new Vector3(1.0f,1.0f,1.0f)).setLoopPingPong();

	}
	
	public IEnumerator ProcessStopEffects(Image background,Image fillBackground,Image floatingImage,LTDescr quickScaleFloatingImage,LTDescr quickScaleBGImage)
	{	
		// The pulse's handle never reaches the caller (it is passed by value), so every tween on
		// the floating image is cancelled.
		LeanTween.cancel(floatingImage.gameObject);
		
		LeanTween.scale(floatingImage.rectTransform,new Vector3(0.0f,0.0f,0.0f),0.75f);
		LeanTween.moveLocal(floatingImage.gameObject,new Vector3(0.0f,0.0f,0.0f),0.75f);
		
		floatingImage.enabled=false;
		fillBackground.enabled=false;
		background.enabled=false;
		
		// IsStopping stays true through the 0.25 s background fade, then the fill resets to empty.
		isStopping=true;
		
		LeanTween.alpha(background.rectTransform,0.15f,0.25f);
		
		yield return new WaitForSeconds(0.25f);

		fillBackground.fillAmount=0.0f;
		
		isStopping=false;
	}
}
