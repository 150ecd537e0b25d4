// The endless mode's part of the MainMenu scene, and the Runner-Ladder scene.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The endless panel: the run slots' scroll list (the run-slot prefab is put under its content),
    /// one card per district of DataManager.districts with its ladder zone, and the quick
    /// selection's character buttons.
    /// </summary>
    static void EndlessPanel(EndlessModeGUIManager endless, QuickPlayersSelectionManager quick)
    {
        ScrollRect scroll = New("Runs", endless.transform, typeof(ScrollRect), typeof(ScrollRectEnsureVisible)).GetComponent<ScrollRect>();
        endless.scrollContent = scroll;
        endless.scrollRectParent = New("Content", scroll.transform);
        scroll.content = (RectTransform)endless.scrollRectParent.transform;
        endless.tryPrefab = Resources.Load<GameObject>("Prefabs/EndlessModeGUIRunElement");
        endless.endlessDistricts = DataManager.GetInstance().districts.Select(d =>
        {
            EndlessModeDistrictGUIElement card = Add<EndlessModeDistrictGUIElement>("District" + d.id, endless.transform);
            card.data = d;
            card.highestScoreText = Add<Text>("Best" + d.id, card.transform);
            card.districtButton = Tap(card.name, null, () => endless.ChooseDistrict(card), card.gameObject);
            return card;
        }).ToArray();
        foreach (PlayerSelectChoiceGUI slot in quick.playersGUI)
            slot.button = Tap(slot.name, null, slot.OnPressOnPlayer, slot.gameObject);
    }

    /// <summary>The ladder run: the Runner scene, in the ladder mode and zone that the endless panel chose.</summary>
    static void RunnerLadder()
    {
        Runner();
    }
}
