// The special gameplay phases in the Runner scene (issue 11): the soccer field far above the
// track (its prefab, with the pool of dummies and targets), the SG avatar on the field's player
// spot, the field's camera and the phase's objective in the HUD.
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void SpecialGamePlays(AvatarControllerSG sg, ScoreGUIManager score, Camera mainCam)
    {
        FieldManager field = Object.Instantiate(Resources.Load<GameObject>("Prefabs/SoccerField")).GetComponentInChildren<FieldManager>();
        made.Add(field.gameObject);
        field.mSpawnPool = Pool("Field", field.transform);
        field.mSpawnPool.dontReparent = false;
        foreach (string prefab in new[] { "[OBS]-Dummy", "[OBS]-Target" })
            field.mSpawnPool.perPrefabPoolOptions.Add(new PrefabPool(Resources.Load<Transform>("Prefabs/Field/" + prefab)));
        sg.transform.SetParent(field.playerTransform, false);
        sg.mainCamera = score.mainCam = mainCam;
        sg.specialGamePlayCamera = score.specialGamePlayCam = Add<Camera>("FieldCamera");
        sg.specialGamePlayCamera.enabled = false;
        sg.obstacleLayer = LayerMask.GetMask("Obstacle");
        sg.GetComponent<AvatarDefenderControllerSG>().slideSounds = Clips("slide", 2);

        SpecialGamePlayObjectivesHud hud = New("SGObjectives", score.transform.parent, typeof(SpecialGamePlayObjectivesManager),
            typeof(SpecialGamePlayObjectivesHud)).GetComponent<SpecialGamePlayObjectivesHud>();
        hud.hudBloc = New("SGBloc", hud.transform);
        hud.scoreText = Add<Text>("sgScoreText", hud.hudBloc.transform);
        hud.hudBloc.SetActive(false);
    }
}
