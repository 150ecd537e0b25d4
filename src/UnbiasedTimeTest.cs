using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug screen comparing unbiased time with system time.
/// </summary>
public class UnbiasedTimeTest : MonoBehaviour {

    public Text text;
    public Text text2;
    public Text text3;

    private TimeManager timeManager;
    
	// Use this for initialization
	void Start () {
        timeManager = TimeManager.GetInstance();
	}
	
	// Update is called once per frame
	void Update () {
        System.DateTime unbiasedTime = timeManager.GetUnbiasedTime();
        System.DateTime systemTime = System.DateTime.Now;

        this.text.text = "UnbiasedTime : " + unbiasedTime.ToString();
        this.text3.text = "SystemTime : " + systemTime;

        // The two clocks are read one after the other, so only a difference of a second or more,
        // the precision shown, counts as a mismatch.
        if (System.Math.Abs(systemTime.Subtract(unbiasedTime).TotalSeconds) >= 1)
        {
            this.text2.text = "Tricheur !";
        }
        else
        {
            this.text2.text = "Le joueur ne triche pas";
        }
	}
}
