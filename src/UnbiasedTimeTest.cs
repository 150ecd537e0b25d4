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
        System.DateTime date = timeManager.GetUnbiasedTime();
        System.DateTime date2 = System.DateTime.Now;

        this.text.text = "UnbiasedTime : " + date.ToString();
        this.text3.text = "SystemTime : " + date2;

        // Any difference, even a tiny drift, counts as a mismatch here.
        if (date2.CompareTo(date) != 0)
        {
            this.text2.text = "Tricheur !";
        }
        else
        {
            this.text2.text = "Le joueur ne triche pas";
        }
	}
}
