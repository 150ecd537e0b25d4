// The Runner scene's tricks zone part: TricksManager's tricks by tier (the pack's and the base ones),
// its gesture library and times, the shop's tricks time, and the tutorial's hidden panel.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    static void Tricks(TricksManager tricks)
    {
        tricks.gestureData = Resources.Load<TextAsset>("Data/Tricks/Gestures");
        tricks.duration = 20f;
        tricks.percentOfTimeForSpecialTrick = 60f;
        TrickData[] all = Resources.LoadAll<TrickData>("Data/Tricks"), pack = Resources.LoadAll<TrickData>("Data/Tricks/Pack");
        System.Func<TrickData[], TrickPositionType, TrickData[]> tier = (l, p) => l.Where(t => t.positionType == p).ToArray();
        tricks.botTricks = tier(all, TrickPositionType.FEET);
        tricks.midTricks = tier(all, TrickPositionType.ABOVE_FEET);
        tricks.topTricks = tier(all, TrickPositionType.ABOVE_SHOULDERS);
        tricks.botTricksFromPack = tier(pack, TrickPositionType.FEET);
        tricks.midTricksFromPack = tier(pack, TrickPositionType.ABOVE_FEET);
        tricks.topTricksFromPack = tier(pack, TrickPositionType.ABOVE_SHOULDERS);
        tricks.bonusTimeBonuses = DataManager.GetInstance().shopItems.OfType<ShopTimeItemData>().Where(i => i.type == TimeItemType.TRICKS_ADDITIONAL_TIME).ToArray();
        TutoTricksGUIManager tuto = made.Select(g => g.GetComponent<TutoTricksGUIManager>()).First(c => c);
        tuto.tutoGUI = New("TutoTricks", tuto.transform);
        tuto.tutoGUI.SetActive(false);
    }
}
