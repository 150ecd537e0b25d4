/// <summary>
/// Game-wide enums for achievements, bonuses, purchases, menus, objectives, lanes, input and
/// tutorials; unless a value is written, members count up from 0 in declaration order, so inserting
/// or reordering a member shifts the numbers of every member after it.
/// </summary>
public enum AchievementType
{
	ACH_DISTANCE,
	ACH_BALLS,
	ACH_GOLDEN_BALLS,
	ACH_POWER_UP,
	ACH_DESTROY_OBJECTS,
	ACH_RUN_START,
	ACH_RUN_DISTRICT_1,
	ACH_RUN_DISTRICT_2,
	ACH_RUN_DISTRICT_3,
	ACH_RUN_DISTRICT_4,
	ACH_RUN_KEEPER,
	ACH_RUN_DEFENDER,
	ACH_RUN_MIDDLE,
	ACH_RUN_STRICKER
}

public enum AnimEventSyncType
{
	FOOT_STEP_LEFT,
	FOOT_STEP_RIGHT,
	JUMP,
	JUMP_LANDING,
	JUGGLE
}

public enum AvatarGabaritType
{
	NORMAL,
	SMALL,
	BIG
}

/// <summary>
/// NONE is 0, so an unset BonusType field reads as no bonus.
/// </summary>
public enum BonusType
{
	NONE,
	POWER_UP_GENERIC,
	MAGNET,
	TIME_SLOW,
	INVULNERABILITY,
	SHIELD,
	GOAL_KEEPER_PHASE,
	TACLE_PHASE,
	SHOOT_PHASE,
	DRIBBLE_PHASE,
	GOLD_BALL,
	FAST_FORWARD,
	SUPER_START
}

public enum BuyResultType
{
	BUY_IN_APP,
	NOT_ENOUGH_GOLD,
	NOT_ENOUGH_BALLS,
	VIDEO,
	BUY_UPGRADE_SKILL,
	UPGRADE_ALREADY_IN_PROGRESS
}

public enum CharacterUnlockedType
{
	BASIC,
	SOFT_CURRENCY,
	HARD_CURRENCY
}

public enum CollisionAnimationType
{
	NORMAL,
	FORWARD,
	BACKWARD
}

public enum DistrictType
{
	HAUSSMANN,
	MONTMARTRE,
	METRO,
	ST_GERMAIN
}

public enum ElementsToSave
{
	OPTIONS,
	MUTE,
	LANGUAGE,
	QUALITY,
	CONTROLS
}

public enum FailedMovementType
{
	NONE,
	FAILED,
	SUCCEED
}

public enum GlobalParticulesFXType
{
	NONE,
	RAIN
}

public enum GlobalSound
{
	BRAKE,
	FANS,
	KIDS,
	WORKER
}

/// <summary>
/// NONE is last (value 5), so default(KeyMapping) is LEFT; a no-key state has to be set to NONE
/// explicitly.
/// </summary>
public enum KeyMapping
{
	LEFT,
	RIGHT,
	UP,
	DOWN,
	ENTER,
	NONE
}

/// <summary>
/// RIGHT is 0 and LEFT is 1, unlike PlayerLanePosition where LEFT is 1 and RIGHT is 2, so casting
/// one to the other through int does not keep the name.
/// </summary>
public enum LaneChangeDirection
{
	RIGHT,
	LEFT
}

public enum LaneType
{
	STRAIGHT,
	T_CURVE,
	LEFT_CURVE,
	RIGHT_CURVE
}

public enum LocalNotificationTimeType
{
	DAY,
	SECONDS
}

public enum MenuWindowType
{
	NONE,
	REWARD,
	OPTIONS_MAIN,
	OPTIONS_CONFIRM_ERASE,
	OPTIONS_CREDITS,
	SHOP,
	SHOP_CONFIRM_CLOSE,
	SHOP_CONFIRM_BUY,
	SHOP_CONFIRM_BUY_UPGRADE,
	BUS_SHOP,
	BUS_SHOP_CONFIRM_CLOSE,
	BUS_SHOP_CONFIRM_BUY,
	BUS_DETAILS,
	MAP_PRE_RUN,
	MAP_CHOOSE_PLAYER,
	MAP_SHOP,
	MAP_SHOP_CONFIRM_CLOSE,
	MAP_SHOP_CONFIRM_BUY,
	MAP_BACK,
	MAIN_MENU_BACK,
	MAIN_QUIT_APP,
	BUS_BACK,
	MAIN_MENU_POTENTIAL_ITEM_BUY,
	MAIN_MENU_CHOICE_MODE,
	MAIN_MENU_ENDLESS_MODE,
	QUICK_PLAYER_SELECT,
	QUICK_SELECT_CONFIRM_BOX,
	QUICK_SELECT_CONFIRM_SINGLE_BOX
}

public enum MoneyType
{
	BALLS,
	GOLD,
	FREE,
	REAL_MONEY
}

public enum NewRunType
{
	NONE,
	RETRY,
	NEXT
}

/// <summary>
/// NONE is last (value 16), so an unset ObjectiveType is DISTANCE.
/// </summary>
public enum ObjectiveType
{
	DISTANCE,
	BALLS,
	TIME,
	TACLES,
	DRIBBLES,
	GOALS,
	GOAL_KEEPER,
	GLOVE_BALLS,
	SHIELD_TIME,
	INVULNERABILITY_DISTANCE,
	SLOW_DOWN_DISTANCE,
	TRICKS,
	DISTANCE_PERFECT,
	DESTROY_OBSTACLES,
	GET_POWER_UPS,
	GET_SPECIAL_GAMEPLAYS,
	NONE
}

/// <summary>
/// MIXED is 3, after the three single difficulty levels.
/// </summary>
public enum ObstaclePatternDifficultyType
{
	EASY,
	NORMAL,
	HARD,
	MIXED
}

public enum ObstaclePatternType
{
	ESQUIVE,
	SAUT,
	SLIDE,
	SAUT_SLIDE,
	ESQUIVE_SAUT,
	ESQUIVE_SLIDE,
	ESQUIVE_SAUT_SLIDE,
	COLLECTE_BALLONS,
	CHANTIER,
	ECHAFFAUDAGE,
	CIRCULATION,
	MIXED
}

public enum PlayerDataToSave
{
	LAST_MAPS_NODES
}

public enum PlayerLanePosition
{
	CENTER,
	LEFT,
	RIGHT
}

public enum PlayerType
{
	NONE,
	ATTACK,
	DEFENSE,
	MIDDLE,
	GOAL_KEEPER
}

/// <summary>
/// Values start at 1, so a default QteDifficulty of 0 matches no member.
/// </summary>
public enum QteDifficulty
{
	EASY = 1,
	NORMAL = 2,
	HARD = 3
}

public enum QualityAppSettings
{
	FAST,
	AVERAGE,
	HIGH
}

public enum RayCastObstacleResult
{
	NONE,
	OBSTACLE,
	REACH_EDGE
}

public enum RotationType
{
	X,
	Y,
	Z
}

public enum RunBonusType
{
	BALL_MULTIPLY,
	ARBITRE,
	FAST_FORWARD,
	BALLS_PACK,
	GOLDEN_BALL,
	CONTINUE
}

/// <summary>
/// State of the daily endless bonus run, saved as an int in PlayerData.dailyEndless_bonusRunStatus:
/// 0 none, 1 bought (the quick player selection is shown for it), 2 played. A new day brings it
/// back to NONE.
/// </summary>
public enum RunRequirementState
{
	NONE,
	DISPLAY,
	PLAYED
}

public enum ShaderTypeProject
{
	UNLIT,
	BEND
}

public enum ShopPackType
{
	TRICKS,
	CELEBRATIONS,
	PREMIUM,
	ALL_STARS
}

public enum SpecialGamePlayFxType
{
	RED_CONFETTI,
	GREEN_CONFETTI,
	GLOBAL_CONFETTI
}

/// <summary>
/// START is 1 and STOP is 2; 0 matches no member.
/// </summary>
public enum StartStopTutoTriggerType
{
	START = 1,
	STOP = 2
}

/// <summary>
/// NONE is 4 and UP is 0, so an unset SwipeDirection means UP; TutoTrigger uses NONE to accept any
/// key.
/// </summary>
public enum SwipeDirection
{
	UP,
	DOWN,
	LEFT,
	RIGHT,
	NONE
}

public enum TimeItemType
{
	PLAYERS_COOLDOWN,
	TRICKS_ADDITIONAL_TIME
}

public enum TrickPositionType
{
	FEET,
	ABOVE_FEET,
	ABOVE_SHOULDERS
}

public enum TrickTransitionType
{
	BOT_MID,
	MID_TOP,
	TOP_MID,
	MID_BOT
}

/// <summary>
/// Numbered from 1; TutoTrigger acts only on SWIPE and TEXT, so an unset value of 0 shows no
/// tutorial when its trigger is entered.
/// </summary>
public enum TutoType
{
	SWIPE = 1,
	TEXT = 2
}
