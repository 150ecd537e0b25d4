/*
 * Runs one quick-time event. Start picks which QTE to perform, Init parses the gesture library,
 * and Activate hands the engine to GestureRecognitionManager and starts its timer. On each frame
 * while active, Update polls that manager for a recognized gesture name; a name equal to the
 * current QTE's qteName ends the QTE as a success. If the manager goes inactive when its duration
 * coroutine expires, the QTE ends as a failure. Both paths go through StopQte, which sets
 * IsFinished.
 */
using UnityEngine;

public class QteManager : MonoBehaviour {
	private GestureRecognitionManager gestureRecognitionManager;
	public QteGUIManager qteGUI;
	public QteData[] qteData;
	public QteData[] qteDataPack;
	public ShopItemData qtePackItem;
	private QteData[] totalQteDatas;
	public bool testParticularQTE;
	public float chanceOfUniqueQte = 50;

	public int endingQTESignNumber;
	public TextAsset gestureData;
	public QteCelebrationResult celebrationResult;
	private GREngine gestureRecognitionEngine;
	public float duration = 5f;
	private TimeManager timeManager;
	private float startTime;
	private bool isActivated;
	private bool isFinished;
	public PlayerData playerData;
	private AvatarController avatarController;
	private QteData currentQTE;
	public ObjectivesHud objectiveHud;
	private bool isMatchGesture;
	private bool _checksGesture = true;

	#region properties
	public bool IsActivated
	{
		get { return isActivated; }
	}
	public bool IsFinished
	{
		get{return isFinished;}
	}





	#endregion
	private static QteManager instance;

	public static QteManager GetInstance()
	{
		return instance;
	}

	public bool IsMatchGesture
	{
		get{return isMatchGesture;}
	}

	public bool ChecksGesture
	{
		get{return _checksGesture;}
	}

	/// <summary>
	/// GetInstance here returns null unless GestureRecognitionManager's Awake has already run.
	/// </summary>
	void Awake(){
		instance = this;
		this.gestureRecognitionManager = GestureRecognitionManager.GetInstance();
	}
	// Use this for initialization
	void Start () {

		timeManager = TimeManager.GetInstance();
		avatarController = AvatarController.GetInstance();
		if(HasCelebrationPack()){
			// If the pack was bought, base QTEs come first and pack QTEs follow; otherwise the
			// base array itself is used.
			totalQteDatas = new QteData[qteData.Length + qteDataPack.Length];
			System.Array.Copy(qteData, totalQteDatas, qteData.Length);
			System.Array.Copy(qteDataPack, 0, totalQteDatas, qteData.Length, qteDataPack.Length);
		}
		else{
			totalQteDatas = qteData;
		}
		if(!testParticularQTE){
		 // Random.Range with ints excludes the maximum, so the number is 1-based: with 5 QTEs it
		 // is 1 to 5, read as index 0 to 4 in SetCurrentQTE.
		 endingQTESignNumber= Random.Range(1, totalQteDatas.Length + 1);}
		SetCurrentQTE();

		// Clamping runs after the first pick. Since rolls are 1 to 100, values above 100 or below
		// 0 already behave like 100 or 0.
		if(chanceOfUniqueQte > 100){
			chanceOfUniqueQte = 100;
		}
		else if (chanceOfUniqueQte < 0){
			chanceOfUniqueQte = 0;
		}
}

	private bool HasCelebrationPack(){
		// A level above -1 for the pack item counts as bought.
		if(this.playerData.shopBuys.itemLevels[this.qtePackItem.id] > -1){
			return true;
		}
		else{
			return false;
		}
	}

	public GameObject resultScreen;


	public void SetScreen(GameObject screen)
	{
		this.resultScreen = screen;
	}

	private void DisplayOnScreen(bool success)
	{
		if(success)
		{
			DisplaySuccessOnScreen();
		}
		else
		{
			DisplayFailureOnScreen();
		}
	}

	private void DisplaySuccessOnScreen()
	{
		this.resultScreen.SendMessage("DisplayCheck");
	}

	private void DisplayFailureOnScreen()
	{
		this.resultScreen.SendMessage("DisplayCross");
	}

	private void StopDisplayingOnScreen (){
		this.resultScreen.SendMessage("Reset");
	}

	public QteData GetCurrentQTEData(){
		if(currentQTE == null){
			SetCurrentQTE();
		}
		return currentQTE;
	}

	/// <summary>
	/// A character's unique QTE is only considered outside test mode. For example, with
	/// chanceOfUniqueQte 50, rolls 1 to 50 pick it and rolls 51 to 100 pick the pool entry.
	/// </summary>
	private void SetCurrentQTE(){
		CharacterData character = avatarController.GetCharacter();
		if ((!testParticularQTE) && character != null && character.uniqueQTE != null){
			if(Random.Range(1, 101) <= chanceOfUniqueQte){
				currentQTE = character.uniqueQTE;
			}
			else{
			currentQTE = totalQteDatas[endingQTESignNumber - 1];
			}
		}
		else {
			currentQTE = totalQteDatas[endingQTESignNumber - 1];
		}
	}
	// Update is called once per frame
	void Update () {
		if(isActivated){

		if(gestureRecognitionManager.IsActivated){
			this.qteGUI.UpdateValue(timeManager.GetCurrentTime() - this.startTime);
			string gestureRecognized =	gestureRecognitionManager.ProcessGestureDetection();
			// A recognized gesture with a different name does not end the QTE; the player can keep
			// drawing until the timer ends.
			if(gestureRecognized != string.Empty && gestureRecognized.Equals(currentQTE.qteName)){
				celebrationResult.ShowResult(currentQTE);
				isMatchGesture = true;
				this.DisplayOnScreen(true);
				this.StopQte();
			}
		}
		else{
			this.DisplayOnScreen(false);
			this.StopQte();
			celebrationResult.Fail();
		}
			_checksGesture = this.gestureRecognitionManager.ChecksGesture;
		}
}

	private void StopQte(){
		this.gestureRecognitionManager.ClearParticles();
		this.gestureRecognitionManager.Deactivate();
		isActivated = false;
		isFinished = true;
		this.qteGUI.StopDisplaying();
		this.objectiveHud.Display();
	}


	public void Init()
	{
		// Must run before Activate, which passes this engine on.
		this.gestureRecognitionEngine = this.gestureRecognitionManager.Load(this.gestureData.text); // da faire avant QTE
	}

	public void Activate()
	{
		this.gestureRecognitionManager.Init(this.gestureRecognitionEngine);
		this.gestureRecognitionManager.Activate(this.duration);
		this.qteGUI.DisplayQteGui(this.duration);
		this.startTime = this.timeManager.GetCurrentTime();
		isActivated = true;
	}
}
