/*
 * Builds the running track one section at a time from pooled prefabs. Each new section is placed
 * at the previous one's end point, turned by the yaw the track has built up so far, and has its
 * splines joined to the previous section's. With dynamic loading, Awake picks the zone and a
 * coroutine fills the section and obstacle pools over several frames before LoadGame runs.
 * LoadGame spawns the first section and at once appends a curve or T-curve after it; later
 * sections come through OnPlayerReachNextLDCheckpoint. Once ReachedEndOfLevel is set, the next
 * append spawns the zone's last lane and both append methods stop.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using PathologicalGames;

public class LDChecker : MonoBehaviour {

	// CONSTANT
	private static LDChecker instance;

	// VARIABLES
	public bool dynamicLoading;
	private bool _reachedEndOfLevel;
	private DataManager dataManager;

	/// <summary>
	/// Zone whose lane arrays supply every section. It is set in the Inspector or, with dynamic
	/// loading, from the level or the ladder zone in Awake.
	/// </summary>
	public ZoneData currentZone;

	public SpawnPool mPoolLD;
	public SpawnPool mPoolObstacles;
	public bool testManualLD;
	public bool debugLD;
	public bool quickTest;
	public bool testCurrentPatterns;
	/// <summary>
	/// With testManualLD, sections come from lanesTestPattern and obstacle pattern names from
	/// lanesObstaclesTestPattern, both read at currentIndex.
	/// </summary>
	public SplineLDData[] lanesTestPattern;
	public string[] lanesObstaclesTestPattern;
	public Transform avatar;

	// RUNNER
	public RunnerController runnerController;
	public AvatarController avatarController;

	// LANES
	private SplineLDData firstLane;
	private SplineLDData lastLane;
	/// <summary>
	/// Anchor where the next section is placed. It is recomputed for each new section and again at
	/// each checkpoint.
	/// </summary>
	public Transform endOfLDPart;
	private SplineLDData currentSplineLDData;

	public Transform currentLDPart;
	public Transform currentChecker;
	/// <summary>
	/// The section before currentSplineLDData. GetFollowingSpline searches it for the runner's
	/// spline, and DeactivateMovingObjects reaches it too.
	/// </summary>
	private SplineLDData oldSplineLDData;
	/// <summary>
	/// The four lane arrays are added to zoneLanesData in LaneType order, empty ones too, so an
	/// index into zoneLanesData is a lane type.
	/// </summary>
	private ZoneLaneData[] straightLanes;
	private ZoneLaneData[] leftLanes;
	private ZoneLaneData[] rightLanes;
	private ZoneLaneData[] tCurvesLanes;
	/// <summary>
	/// Indexed by the value GetRandomLDPart returns, a lane type whose array is not empty.
	/// </summary>
	private List<ZoneLaneData[]> zoneLanesData = new List<ZoneLaneData[]>();

	// RUNNER INDEX
	private int currentIndex;
	/// <summary>
	/// Total yaw of the track in degrees. Connect changes it by 90 either way for each curve or
	/// T-curve left behind, and each new section is rotated by it.
	/// </summary>
	private int currentGlobalLaneRotation;

	// TRICKS ZONES FREQUENCY
	private int tricksFrequency;
	/// <summary>
	/// Counts every section spawned after the first one, including the last lane.
	/// randomTricksInstantiated holds this count from when a TricksZone section was last spawned,
	/// and the gap between the two is compared with tricksFrequency.
	/// </summary>
	private int nbSectionsInstantiated;
	private int randomTricksInstantiated;

	// LOADER FOR LEVEL
	private LevelLoader levelLoader;
	[HideInInspector]
	public bool IsLoadingResources;
	private SocialManager socialManager;
	private MusicController ambianceController;
	private MusicController tracksController;

	// LADDER DATA
	private LadderModeData ladderData;
	private ObstaclePatternDifficultyType currentDifficulty;
	private bool IsLadderOn;
	/// <summary>
	/// Used to stop the same section from being picked twice in a row, unless its lane type has no other.
	/// </summary>
	private string lastSectionName;
	/// <summary>
	/// Cleared whenever a section gets no obstacles, so the no-repeat rule only links consecutive
	/// sections that both have patterns.
	/// </summary>
	private string lastObstaclePatternName;
	private bool lastLaneInstantiated;

	// ACCESSOR
	public bool ReachedEndOfLevel {
		get{ return _reachedEndOfLevel; }
		set{ _reachedEndOfLevel = value; }
	}

	public static LDChecker GetInstance(){ 
		return instance;
	}

	/// <summary>
	/// Only the previous and current sections get the message, sent to each section and its
	/// children. Having a receiver method is optional.
	/// </summary>
	public void DeactivateMovingObjects(bool disable){
		if(oldSplineLDData != null){
			oldSplineLDData.BroadcastMessage("DeactivateMovingObjects", disable, SendMessageOptions.DontRequireReceiver);
		}

		if(currentSplineLDData != null){
			currentSplineLDData.BroadcastMessage("DeactivateMovingObjects", disable, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void Awake () {
		dataManager = DataManager.GetInstance();
		levelLoader = dataManager.GetLevelLoader();
		IsLadderOn = dataManager.LadderMode;
		ladderData = dataManager.LadderModeData;

		instance = this;

		// Acquisition des données de terrain
		if(dynamicLoading){
			if(dataManager.GetCurrentLevelData() != null){
				currentZone = dataManager.GetCurrentLevelData().zoneData;
			}
			// Ladder mode overrides the level's zone. The two loading coroutines also build their
			// resource paths differently: the normal one from the parent zone's name, the ladder
			// one from the zone's own name.
			if(IsLadderOn){
				currentZone = dataManager.GetCurrentLadderZone();
			}

			if(levelLoader.IsLoading()){
				levelLoader.AddLoadingLdListener(this);
			}

			if(!dataManager.LadderMode){
				StartCoroutine(LoadResources());
			}else{
				StartCoroutine(LoadResourcesLadder());
			}
		}

		if(quickTest){
			// quickTest puts the runner on the first center spline of a SplineLDData found in the
			// scene, without waiting for any loading.
			runnerController.Spline = ((SplineLDData)FindObjectOfType(typeof(SplineLDData))).centerSpline[0];
		}

		if(dataManager != null && dataManager.GetCurrentLevelData() != null){
			// Minimum number of sections between two TricksZone sections. It stays 0 when there is
			// no level data, and then no tricks zone is ever held back.
			tricksFrequency = dataManager.GetCurrentLevelData().tricksFrequency;
		}
	}

	private IEnumerator LoadResources(){
		// IsLoadingResources stays true through all four lane types. LoadGame only runs once every
		// pool has been created, and the social manager is then told that a new run has started.
		IsLoadingResources = true;
		yield return StartCoroutine(LoadLdPoolInstances(currentZone.straightLanes, "Patterns/Sections/" + currentZone.parentZone.name + "/Straight/", "Patterns/Obstacles/" + currentZone.parentZone.name + "/"));
		yield return StartCoroutine(LoadLdPoolInstances(currentZone.leftCurveLanes, "Patterns/Sections/" + currentZone.parentZone.name + "/LeftCurves/", "Patterns/Obstacles/" + currentZone.parentZone.name + "/"));
		yield return StartCoroutine(LoadLdPoolInstances(currentZone.rightCurveLanes, "Patterns/Sections/" + currentZone.parentZone.name + "/RightCurves/", "Patterns/Obstacles/" + currentZone.parentZone.name + "/"));
		yield return StartCoroutine(LoadLdPoolInstances(currentZone.tCurveLanes, "Patterns/Sections/" + currentZone.parentZone.name + "/TCurves/", "Patterns/Obstacles/" + currentZone.parentZone.name + "/"));
		IsLoadingResources = false;
		LoadGame();
		socialManager = dataManager.GetSocialManager();
		socialManager.NewRun();
	}

	private IEnumerator LoadResourcesLadder(){
		IsLoadingResources = true;
		yield return StartCoroutine(LoadLdPoolInstances(currentZone.straightLanes, "Patterns/Sections/" + currentZone.name + "/Straight/", "Patterns/Obstacles/" + currentZone.name + "/"));
		yield return StartCoroutine(LoadLdPoolInstances(currentZone.leftCurveLanes, "Patterns/Sections/" + currentZone.name + "/LeftCurves/", "Patterns/Obstacles/" + currentZone.name + "/"));
		yield return StartCoroutine(LoadLdPoolInstances(currentZone.rightCurveLanes, "Patterns/Sections/" + currentZone.name + "/RightCurves/", "Patterns/Obstacles/" + currentZone.name + "/"));
		yield return StartCoroutine(LoadLdPoolInstances(currentZone.tCurveLanes, "Patterns/Sections/" + currentZone.name + "/TCurves/", "Patterns/Obstacles/" + currentZone.name + "/"));
		IsLoadingResources = false;
		LoadGame();
		socialManager = dataManager.GetSocialManager();
		socialManager.NewRun();
	}

	private IEnumerator LoadLdPoolInstances(ZoneLaneData[] data, string sectionsPath, string obstaclesPath){
		// For each lane, its section prefab and then every obstacle pattern it lists get a pool
		// that preloads one instance. A prefab that is not found under the path gets no pool.
		for(int i = 0; i < data.Length; i++){
			Transform prefab = Resources.Load<Transform>(sectionsPath + data[i].laneName);
			if(prefab != null){
				PrefabPool prefabPool = new PrefabPool (prefab);
				prefabPool.preloadAmount = 1;
				prefabPool.cullDespawned = true;
				prefabPool.limitInstances = true;
				mPoolLD.CreatePrefabPool(prefabPool);

				// Waiting for the end of the frame after each created pool spreads the loading
				// over several frames; a skipped prefab costs no frame.
				yield return new WaitForEndOfFrame();
			}

			// LOAD OBSTACLES FOR CURRENT ZONE
			for(int j = 0; j < data[i].obstaclePatterns.Length; j++){
				Transform obstaclesPattern = Resources.Load<Transform>(obstaclesPath + data[i].obstaclePatterns[j].patternName);
				if(obstaclesPattern != null){
					PrefabPool obstaclePool = new PrefabPool (obstaclesPattern);
					obstaclePool.preloadAmount = 1;
					obstaclePool.cullDespawned = true;
					obstaclePool.limitInstances = true;
					mPoolObstacles.CreatePrefabPool(obstaclePool);

					yield return new WaitForEndOfFrame();
				}
			}
		}
	}

	// Use this for initialization
	private void Start () {
		nbSectionsInstantiated = 0;

		// Dynamic loading calls LoadGame from its coroutine once the pools are filled, so calling
		// it here as well would build the track twice.
		if(!dynamicLoading && !testCurrentPatterns){
			LoadGame();
		}

		// CHOOSE ZONE AMBIANCE MUSIC IF DATA MANAGER IS SET
		ambianceController = dataManager.ambianceController;
		// Outside ladder mode with level data, the music comes from the level's zone; otherwise it
		// comes from currentZone, which in ladder mode is the ladder zone.
		if(!IsLadderOn && ambianceController != null && dataManager.GetCurrentLevelData() != null){
			ambianceController.PlayStageMusic(dataManager.GetCurrentLevelData().zoneData.ambiance.ambianceName);
		}else if(ambianceController != null){
			ambianceController.PlayStageMusic(currentZone.ambiance.ambianceName);
		}
		

		tracksController = dataManager.musicController;
		tracksController.playSound("RUNNER", true);
	}

    /// <summary>
    /// Requires the zone's lane arrays to be non-null. They are added in LaneType order, which is
    /// what each index returned by GetRandomLDPart means.
    /// </summary>
    private void LoadGame(){
		// zoneLanesData is only filled when the zone has a first lane. The add order (straight,
		// T-curve, left, right) makes index 0 the straight lanes.
		if (currentZone != null && currentZone.firstLane != null) {
			GameObject lane = currentZone.firstLane;
			if (lane != null)
				firstLane = lane.GetComponent<SplineLDData>();

			GameObject lastLane = currentZone.lastLane;
			if (lastLane != null)
				this.lastLane = lastLane.GetComponent<SplineLDData> ();

			straightLanes = currentZone.straightLanes;
			leftLanes = currentZone.leftCurveLanes;
			rightLanes = currentZone.rightCurveLanes;
			tCurvesLanes = currentZone.tCurveLanes;

			zoneLanesData.Add (straightLanes);
			zoneLanesData.Add (tCurvesLanes);
			zoneLanesData.Add(leftLanes);
			zoneLanesData.Add(rightLanes);
		}
		// The first section goes at the origin. The section appended straight after it is spawned
		// with startWithCurve, which keeps straight lanes out.
		GetFirstLDParts ();
		if(currentSplineLDData != null){
			// Disable checker of first lane because it often bugs
			currentSplineLDData.checker.IsEnabled = false;

			OnStartWithCurve();
		}
    }

	/// <summary>
	/// Gets the random section position.
	/// </summary>
	/// <returns>The random section position.</returns>
	private int GetRandomSectionPos(int randomIndex){
		// Each rejected draw recurses, so the whole draw is repeated until a section passes both
		// rules below.
		int randomValue = Random.Range(0, zoneLanesData[randomIndex].Length);
		string sectionName = zoneLanesData[randomIndex][randomValue].laneName;

		// A repeat of the previous section is drawn again unless every section of this lane type
		// has that same name, as in a one-entry array.
		if(sectionName.Equals(lastSectionName) && !System.Array.TrueForAll(zoneLanesData[randomIndex], l => l.laneName == lastSectionName)){
			return GetRandomSectionPos(randomIndex);
		}

		// Example: with tricksFrequency 5 and the last tricks zone at count 3, a draw at count 6
		// gives 6 - 3 = 3, which is below 5, so it is drawn again. The count is taken before this
		// section is added. The first tricks zone is never held back, and ladder mode skips this
		// rule.
		if(!IsLadderOn && sectionName.Contains("TricksZone") 
			&& randomTricksInstantiated > 0 && (nbSectionsInstantiated - randomTricksInstantiated) < tricksFrequency)
		{
			return GetRandomSectionPos(randomIndex);
		}

		// Only an accepted draw becomes the name to avoid next time.
		lastSectionName = sectionName;
		return randomValue;
	}

	/// <summary>
	/// Gets the random obstacle pattern name.
	/// </summary>
	/// <returns>The random obstacle pattern name.</returns>
	/// <param name="obstaclePatterns">Obstacle patterns.</param>
	private string GetRandomObstaclePatternName(ObstaclePatternData[] obstaclePatterns){
		string obstaclePatternName = string.Empty;

		// We want to avoid a same pattern name to be spawned just after another but not throughout the run because it is very repetitive
		// (unless the list holds no other name); an empty list (a ladder tier without patterns) gives no pattern
		if(obstaclePatterns.Length == 0){
			return obstaclePatternName;
		}
		int randomValue = Random.Range(0, obstaclePatterns.Length);
		// A repeat is only accepted when every pattern in the list has that name; otherwise a new
		// draw is made.
		if(obstaclePatterns[randomValue].patternName != lastObstaclePatternName || System.Array.TrueForAll(obstaclePatterns, p => p.patternName == lastObstaclePatternName)){
			obstaclePatternName = obstaclePatterns[randomValue].patternName;
			lastObstaclePatternName = obstaclePatternName;
		}else{
			return GetRandomObstaclePatternName(obstaclePatterns);
		}
		return obstaclePatternName;
	}

	private SplineLDData InstantiateCurrentPatterns(bool startWithCurve){
		// The lane type is picked first, then a section of that type. Once the end of the level is
		// reached, the section draw is skipped and sectionName stays empty.
		int randomValue = GetRandomLDPart(startWithCurve);

		int sectionRandomValue = 0;
		string sectionName = string.Empty;
		bool createObstacles = false;

		if(!ReachedEndOfLevel){
			sectionRandomValue = GetRandomSectionPos(randomValue);
			sectionName = zoneLanesData[randomValue][sectionRandomValue].laneName;

			// Prevents pop of an obstacle too early at the beginning of the run
			if(startWithCurve){
				// testManualLD only removes obstacles from the start curve; later sections still
				// get them when their lane lists any.
				if(testManualLD){
					createObstacles = false;
				}else{
					createObstacles = zoneLanesData[randomValue][sectionRandomValue].obstaclePatterns != null 
						&& zoneLanesData[randomValue][sectionRandomValue].obstaclePatterns.Length > 0;
				}
			}else{
				createObstacles = zoneLanesData[randomValue][sectionRandomValue].obstaclePatterns != null 
					&& zoneLanesData[randomValue][sectionRandomValue].obstaclePatterns.Length > 0;
			}
		}else{
			createObstacles = false;
		}

		nbSectionsInstantiated++;
		// For the last lane the name is empty, so it never counts as a tricks zone.
		if(sectionName.Contains("TricksZone")){
			randomTricksInstantiated = nbSectionsInstantiated;
		}
		
		// CREATE THE LANE BASED ON POOL 
		SplineLDData newSplineData = null;

		if(!ReachedEndOfLevel){
			// Spawn is given the same laneName the prefab was loaded by. Every pooled section is
			// turned 180 degrees about Y here, and the caller then adds the global yaw.
			newSplineData = mPoolLD.Spawn(sectionName).GetComponent<SplineLDData>();
			newSplineData.transform.Rotate(0f, 180f, 0f);
		}else{
			lastLaneInstantiated = true;
			// The last lane comes from its own prefab at the origin with that prefab's rotation,
			// and lastLaneInstantiated stops any further sections.
			newSplineData = mPoolLD.Spawn(lastLane.transform, Vector3.zero, lastLane.transform.rotation).GetComponent<SplineLDData>();
		}

		newSplineData.currentObstaclePattern = null;
		// SPAWN OBSTACLES BASED ON RANDOM VALUE
		if(createObstacles){
			string newObstaclePatternName = string.Empty;
			if(!IsLadderOn){
				newObstaclePatternName = GetRandomObstaclePatternName(zoneLanesData[randomValue][sectionRandomValue].obstaclePatterns);
			}else{
				// Ladder difficulty follows the section count. With easyLaneQuantity 5 and
				// mediumLaneQuantity 12, sections 1 to 5 use easy patterns, 6 to 12 medium and 13
				// onwards hard, so mediumLaneQuantity is a running total rather than a length.
				if(nbSectionsInstantiated <= ladderData.easyLaneQuantity){
					newObstaclePatternName = GetRandomObstaclePatternName(zoneLanesData[randomValue][sectionRandomValue].easyObstaclePatterns);
				}else if(nbSectionsInstantiated > ladderData.easyLaneQuantity && nbSectionsInstantiated <= ladderData.mediumLaneQuantity){
					newObstaclePatternName = GetRandomObstaclePatternName(zoneLanesData[randomValue][sectionRandomValue].mediumObstaclePatterns);
				}else{
					newObstaclePatternName = GetRandomObstaclePatternName(zoneLanesData[randomValue][sectionRandomValue].hardObstaclePatterns);
				}
			}

			// An empty name means the chosen list had no patterns, so the section is left without
			// obstacles.
			if(newObstaclePatternName != string.Empty){
				Transform obstaclePattern = mPoolObstacles.Spawn(newObstaclePatternName);
				// Parenting makes the pattern follow the section's position and turns.
				obstaclePattern.SetParent(newSplineData.transform);
				newSplineData.currentObstaclePattern = obstaclePattern;
			}
		}else{
			lastObstaclePatternName = string.Empty;
			newSplineData.currentObstaclePattern = null;
		}

		return newSplineData;
	}

	private void GetFirstLDParts() {
		SplineLDData newSplineData = null;
		// The first section is spawned at the origin with the prefab's own rotation, and its Z is
		// then set to 0. testManualLD takes the test pattern at currentIndex but uses firstLane's
		// rotation.
		if(firstLane && !testManualLD){
			newSplineData = mPoolLD.Spawn(firstLane.transform, Vector3.zero, firstLane.transform.rotation).GetComponent<SplineLDData>();
		}else if(testManualLD){
			newSplineData = mPoolLD.Spawn(lanesTestPattern[currentIndex].transform, Vector3.zero, firstLane.transform.rotation).GetComponent<SplineLDData>();
		}

		if(newSplineData != null){
			currentLDPart = newSplineData.transform;
			newSplineData.checker.ld = this;
			currentChecker = newSplineData.checker.transform;
			endOfLDPart = GetEndOfLDPart (newSplineData);
			currentLDPart.transform.position = new Vector3(currentLDPart.transform.position.x, currentLDPart.transform.position.y, 0);

			if(runnerController != null && newSplineData != null){
				runnerController.Spline = newSplineData.FirstSpline;
			}
			currentSplineLDData = newSplineData;
		}
	}

	public Transform GetEndOfLDPart(SplineLDData data){
		// The exit point depends on the lane type. A T-curve's exit is only known from the
		// runner's current spline, where a tag of LeftCurve picks the left end. Any other case, or
		// no runner spline, gives null.
		if(data.laneData.laneType == LaneType.STRAIGHT || data.laneData.laneType == LaneType.RIGHT_CURVE || data.laneData.laneType == LaneType.LEFT_CURVE){
			if(data.laneData.laneType == LaneType.RIGHT_CURVE){
				return data.rightEnd;
			}else if(data.laneData.laneType == LaneType.LEFT_CURVE){
				return data.leftEnd;
			}else{
				return data.end;				
			}
		}else if(data.laneData.laneType == LaneType.T_CURVE){
			// the end point depends of the spline we are currently walking
			CurvySpline newSpline = runnerController.Spline;

			if(newSpline != null){
				return newSpline.tag.Equals("LeftCurve") ? data.leftEnd : data.rightEnd;
			}
		}

		return null;
	}

	public CurvySpline GetFollowingSpline(CurvySpline currentSpline){
		/*
		 * This method is called by t-curves splines after the previous part has been instantiated 
		 * (here, by t-curve splines in the spawned prefab, because they need the reference to the new lane
		 * they must be connected to, i.e. currentSplineLDData)
		 */
		for(int i = 0; i < oldSplineLDData.centerSpline.Length; i++){
			if(currentSpline.Equals(oldSplineLDData.centerSpline[i])){
				return currentSplineLDData.centerSpline != null && currentSplineLDData.centerSpline.Length > 0 ? currentSplineLDData.centerSpline[0] : null;
			}
		}

		for(int i = 0; i < oldSplineLDData.leftSpline.Length; i++){
			if(currentSpline.Equals(oldSplineLDData.leftSpline[i])){
				return currentSplineLDData.leftSpline != null && currentSplineLDData.leftSpline.Length > 0 ? currentSplineLDData.leftSpline[0] : null;
			}
		}

		for(int i = 0; i < oldSplineLDData.rightSpline.Length; i++){
			if(currentSpline.Equals(oldSplineLDData.rightSpline[i])){
				return currentSplineLDData.rightSpline != null && currentSplineLDData.rightSpline.Length > 0 ? currentSplineLDData.rightSpline[0] : null;
			}
		}

		return null;
	}

	/// <summary>
	/// Gets the random LD part.
	/// </summary>
	/// <returns>The random LD part.</returns>
	private int GetRandomLDPart(bool startWithCurve){
		int randomValue = 0;
		// After a curve or T-curve, any curve type is drawn again, so only a straight section can
		// follow a turn.
		bool isOnCurve = currentSplineLDData.laneData.laneType == LaneType.T_CURVE
			|| currentSplineLDData.laneData.laneType == LaneType.RIGHT_CURVE
			|| currentSplineLDData.laneData.laneType == LaneType.LEFT_CURVE;
		if(startWithCurve){
			// The draw covers all LaneType values. startWithCurve starts at 1, so index 0, the
			// straight lanes, is never drawn.
			randomValue = Random.Range(1, System.Enum.GetValues(typeof(LaneType)).Length); //Pour obliger le OnStartWithCurve à ne charger que des T ou des virages et pas des lignes droites
		}else{
			randomValue = Random.Range(0, System.Enum.GetValues(typeof(LaneType)).Length);
		}

		if(isOnCurve){
			if(randomValue == (int)LaneType.T_CURVE || randomValue == (int)LaneType.RIGHT_CURVE || randomValue == (int)LaneType.LEFT_CURVE){
				return GetRandomLDPart(startWithCurve);
			}			
		}

		// A lane type the zone has no section of is picked again.
		if(zoneLanesData[randomValue].Length == 0){
			return GetRandomLDPart(startWithCurve);
		}

		return randomValue;
	}

	private void GetNextLDPart(){
		// SETUP CURRENT SEGMENT
		currentIndex++;
		oldSplineLDData = currentSplineLDData;

		// CREATE THE LANE BASED ON POOL 
		SplineLDData newSplineData = null;
		if(testManualLD){
			// Manual test sections are instantiated directly instead of taken from the pool, with
			// an optional obstacle pattern from the matching test entry.
			newSplineData = Instantiate (lanesTestPattern[currentIndex]);
			if(!string.IsNullOrEmpty(lanesObstaclesTestPattern[currentIndex])){
				Transform obstaclePattern = mPoolObstacles.Spawn(lanesObstaclesTestPattern[currentIndex]);
				obstaclePattern.SetParent(newSplineData.transform);
			}

		}else{
			newSplineData = InstantiateCurrentPatterns(false);
		}

		currentLDPart = newSplineData.transform;
		// The new section goes where the previous one ends; endOfLDPart is only replaced after
		// that, with the new section's exit.
		currentLDPart.transform.position = endOfLDPart.position;
		newSplineData.checker.ld = this;
		currentChecker = newSplineData.checker.transform;
		endOfLDPart = GetEndOfLDPart(newSplineData);
		// Connect reads the previous section from currentSplineLDData and updates the global yaw.
		// It must therefore run before the Rotate below and before currentSplineLDData is
		// replaced.
		Connect (newSplineData);
		currentLDPart.Rotate(new Vector3(0, currentGlobalLaneRotation, 0));

		currentSplineLDData = newSplineData; 
	}

	private void Connect(SplineLDData newSplineData){
		// The joins depend on the previous section's type. From a straight into a T-curve, only
		// the left and right ends are joined, the right one into the T's secondary start.
		if(currentSplineLDData.laneData.laneType == LaneType.STRAIGHT && newSplineData.laneData.laneType == LaneType.T_CURVE){
			currentSplineLDData.leftEndSegment.ConnectTo(newSplineData.leftStartSegment, CurvyConnection.HeadingMode.Sharp);
			currentSplineLDData.rightEndSegment.ConnectTo(newSplineData.rightSecondaryStartSegment, CurvyConnection.HeadingMode.Sharp);

		}else if(currentSplineLDData.laneData.laneType == LaneType.STRAIGHT){
			// CONNECT LANE WITH SPLINES SEGMENTS
			currentSplineLDData.leftEndSegment.ConnectTo(newSplineData.leftStartSegment, CurvyConnection.HeadingMode.Sharp);
			currentSplineLDData.centerEndSegment.ConnectTo(newSplineData.centerStartSegment, CurvyConnection.HeadingMode.Sharp);
			currentSplineLDData.rightEndSegment.ConnectTo(newSplineData.rightStartSegment, CurvyConnection.HeadingMode.Sharp);

		}else if(currentSplineLDData.laneData.laneType == LaneType.T_CURVE){
			// CONNECT LANE WITH SPLINES 
			CurvySpline newSpline = runnerController.Spline;
			// The branch the runner is on decides the turn: a LeftCurve spline adds -90, any other
			// adds +90. The new section's matching outer start is tied to that spline's last
			// visible control point, and the other two starts to the matching ends of the T.
			currentGlobalLaneRotation += newSpline.tag.Equals("LeftCurve") ? -90 : 90;

			if(newSpline.gameObject.tag.Equals("LeftCurve")){
				newSplineData.leftStartSegment.ConnectTo(newSpline.LastVisibleControlPoint, CurvyConnection.HeadingMode.Sharp);

				currentSplineLDData.centerEndSegment.ConnectTo(newSplineData.centerStartSegment, CurvyConnection.HeadingMode.Sharp);
				currentSplineLDData.rightEndSegment.ConnectTo(newSplineData.rightStartSegment, CurvyConnection.HeadingMode.Sharp);
			}else{
				newSplineData.rightStartSegment.ConnectTo(newSpline.LastVisibleControlPoint, CurvyConnection.HeadingMode.Sharp);

				currentSplineLDData.centerSecondaryEndSegment.ConnectTo(newSplineData.centerStartSegment, CurvyConnection.HeadingMode.Sharp);
				currentSplineLDData.leftSecondaryEndSegment.ConnectTo(newSplineData.leftStartSegment, CurvyConnection.HeadingMode.Sharp);
			}			
		}else if(currentSplineLDData.laneData.laneType == LaneType.LEFT_CURVE){
			// Turns add up: a right curve followed by a T-curve taken left gives +90 - 90 = 0.
			currentGlobalLaneRotation -= 90;

			currentSplineLDData.leftEndSegment.ConnectTo(newSplineData.leftStartSegment, CurvyConnection.HeadingMode.Sharp);
			currentSplineLDData.centerEndSegment.ConnectTo(newSplineData.centerStartSegment, CurvyConnection.HeadingMode.Sharp);
			currentSplineLDData.rightEndSegment.ConnectTo(newSplineData.rightStartSegment, CurvyConnection.HeadingMode.Sharp);

		}else if(currentSplineLDData.laneData.laneType == LaneType.RIGHT_CURVE){
			currentGlobalLaneRotation += 90;

			currentSplineLDData.leftEndSegment.ConnectTo(newSplineData.leftStartSegment, CurvyConnection.HeadingMode.Sharp);
			currentSplineLDData.centerEndSegment.ConnectTo(newSplineData.centerStartSegment, CurvyConnection.HeadingMode.Sharp);
			currentSplineLDData.rightEndSegment.ConnectTo(newSplineData.rightStartSegment, CurvyConnection.HeadingMode.Sharp);
		}
	}
	
	public void OnPlayerReachNextLDCheckpoint() {
		if(lastLaneInstantiated){
			return;
		}

		// The exit is computed again here because a T-curve's exit depends on the branch the
		// runner has taken by now, not on the spline it was on when the section was spawned.
		endOfLDPart = GetEndOfLDPart (currentSplineLDData);
		GetNextLDPart ();
	}

	public void OnStartWithCurve() {
		// SEGMENTS SETUP
		if(lastLaneInstantiated){
			return;
		}

		// Same steps as GetNextLDPart, but with startWithCurve set and no manual test branch.
		// LoadGame calls it once, right after the first section.
		currentIndex++;
		endOfLDPart = GetEndOfLDPart (currentSplineLDData);
		oldSplineLDData = currentSplineLDData;

		// CREATE THE LANE BASED ON POOL 
		SplineLDData newSplineData = null;
		newSplineData = InstantiateCurrentPatterns(true);

		currentLDPart = newSplineData.transform;

		// LINK SPLINES / DATA WITH GAME OBJECT
		currentLDPart.transform.position = endOfLDPart.position;
		newSplineData.checker.ld = this;
		currentChecker = newSplineData.checker.transform;
		endOfLDPart = GetEndOfLDPart(newSplineData);

		// CONNECT NEXT DATA WITH OLDER ONE
		Connect (newSplineData);

		currentLDPart.Rotate(new Vector3(0, currentGlobalLaneRotation, 0));

		currentSplineLDData = newSplineData; 
	}

	public void OnPlayerAchievedAllObjectives(){
		// This only sets the flag; the next section appended will be the last lane.
		ReachedEndOfLevel = true;
		
	}

	public void OnPlayerReachedEndOfLevel(){
		// The avatar is only stopped if it is neither dead nor already stopped.
		if(!avatarController.IsDead && !avatarController.MoveStop){
			avatarController.StopsRunningAndEndOfLevel();
		}
	}
}
