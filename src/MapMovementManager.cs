/*
 * Scrolls the map vertically by moving a target transform in response to EasyTouch drags. Handlers
 * are subscribed on enable and removed on disable and on destroy. A drag shifts the target's y by
 * the finger's movement, clamped to targetLimits. When the drag ends, the y position picks a
 * district index for MapManager. Drags are ignored while the player panel is open.
 */
using UnityEngine;

public class MapMovementManager : MonoBehaviour 
{
	public GameObject mCollider;
	public float scrollSpeed = 5f;
	public float SPEED = 0.1f;
	public Transform target;

	/// <summary>
	/// Only x and y are used, as the lower and upper bounds of the scroll y.
	/// </summary>
	public Vector3 targetLimits;

	Vector3 currentPosition;

	float timeOfLastEvent;
	float scrollYPosition;

	void Awake()
	{

	}

	Vector3 startPosition;
	public MapManager mapManager;
	public PlayerSelectionManager playerSelectionBoard;

	public void SetTarget(Vector3 pos)
	{
		this.target.position = pos;
		// currentPosition is resynced so the next drag continues from the new spot instead of
		// jumping back.
		currentPosition = this.target.position;
	}

	 void Start()
	{
		currentPosition = target.position;
		scrollYPosition = currentPosition.y;
	}

	void OnDisable()
	{
		OnMapDisable();
	}

	void OnEnable()
	{
		OnMapEnable();
	}

	void OnDestroy()
	{
		OnMapDisable();
	}

	public void OnMapEnable()
	{
		EasyTouch.On_DragStart += On_Start;
		EasyTouch.On_Drag += On_Movement;
		EasyTouch.On_DragEnd += On_End;
	}

	public void OnMapDisable()
	{
		EasyTouch.On_DragStart -= On_Start;
		EasyTouch.On_Drag -= On_Movement;
		EasyTouch.On_DragEnd -= On_End;
	}

	void On_Start(Gesture gesture)
	{
		startPosition = gesture.startPosition;
    }
	
	void On_Movement(Gesture gesture)
	{
		if (playerSelectionBoard.IsPlayerPanelEnabled())
			return;

		// Dragging up lowers y: a 20-pixel upward delta at SPEED 0.1 moves the target down 2
		// units.
		currentPosition.y -= (gesture.deltaPosition.y) * SPEED;
		currentPosition.y = Mathf.Clamp(currentPosition.y, targetLimits.x, targetLimits.y);
		this.target.position = currentPosition;
	}

    void Update()
    {
        if (playerSelectionBoard.IsPlayerPanelEnabled() || mapManager.IsSelectLevelDisplayed())
            return;
    }

    void On_End(Gesture gesture)
	{
		if (playerSelectionBoard.IsPlayerPanelEnabled())
			return;

        // Bands of y map to district indices 0 to 5. For example, y 20 falls in [15.5, 28.5) and
        // picks district 2. A y below 0 picks none.
        if (currentPosition.y >= 0 && currentPosition.y < 11.5f)
			mapManager.OnChangeDistrict(0);
        else if (currentPosition.y >= 11.5f && currentPosition.y < 15.5f)
            mapManager.OnChangeDistrict(1);
        else if (currentPosition.y >= 15.5f && currentPosition.y < 28.5f)
            mapManager.OnChangeDistrict(2);
        else if (currentPosition.y >= 28.5f && currentPosition.y < 35)
            mapManager.OnChangeDistrict(3);
        else if (currentPosition.y >= 35 && currentPosition.y < 50)
            mapManager.OnChangeDistrict(4);
        else if (currentPosition.y >= 50)
            mapManager.OnChangeDistrict(5);
    }
}
