// The MainMenu scene.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The main menu: MainMenuManager with its tabs, shop panels (a ShopItemGUI per item of
    /// DataManager.shopItems, under its tab; the main shop's five tabs, the packs shop's two) and
    /// labels, the Android back key, the endless-mode panel and its quick character selection, and
    /// the in-app purchases.
    /// </summary>
    static void MainMenu()
    {
        DataManager data = DataManager.GetInstance();
        MainMenuManager menu = Add<MainMenuManager>("MainMenu");
        Transform root = menu.transform;
        menu.localeTexts = Labels(root, "[MENU-PLAY]", "[MENU-SHOP]", "[MENU-TEAM]", "[MENU-OPTIONS]", "[MENU-SOUND]",
            "[MENU-LANGUAGE]", "[MENU-CREDITS]", "[MENU-ERASE]");
        menu.shopItemsData = data.shopItems.OfType<ShopTimeItemData>().ToArray();
        menu.shopSkillsData = data.shopItems.OfType<ShopSkillData>().Where(s => !s.name.Contains("Special")).ToArray();
        menu.shopSpecialData = data.shopItems.OfType<ShopSkillData>().Where(s => s.name.Contains("Special")).ToArray();
        menu.shopPacksData = data.shopItems.OfType<ShopBallsPackData>().ToArray();
        menu.shopPacksData_divers = data.shopItems.OfType<ShopPackData>().ToArray();
        Transform shop = New("ShopPanel", root).transform, packs = New("ShopPanel_Packs", root).transform;
        menu.shopPanel = shop.gameObject;
        menu.shopPanel_packs = packs.gameObject;
        // The main shop has the five tabs that SelectTab(4) expects (after a gold shortage, and
        // from the Map's golden balls button): items, skills, specials, then the two pack tabs.
        ShopItemData[][] packTabs = { menu.shopPacksData_divers, menu.shopPacksData };
        ShopItemData[][] tabs = { menu.shopItemsData, menu.shopSkillsData, menu.shopSpecialData, packTabs[0], packTabs[1] };
        menu.tabs_texts = tabs.Select((t, i) => Add<Button>("Tab" + (i + 1), shop)).ToArray();
        menu.tabs_images = menu.tabs_texts.Select(b => b.gameObject.AddComponent<Image>()).ToArray();
        menu.tabs_panels = tabs.Select((t, i) => ShopTab("TabPanel" + (i + 1), shop, t)).ToArray();
        menu.tabs_texts_packs = packTabs.Select((t, i) => Add<Button>("PacksTab" + (i + 4), packs)).ToArray();
        menu.tabs_images_packs = menu.tabs_texts_packs.Select(b => b.gameObject.AddComponent<Image>()).ToArray();
        menu.tabs_panels_packs = packTabs.Select((t, i) => ShopTab("PacksTabPanel" + (i + 4), packs, t)).ToArray();
        menu.freeBallsVideoButton = new[] { Add<Button>("FreeBallsVideo1", shop), Add<Button>("FreeBallsVideo2", packs) };

        New("MainMenuAndroid", typeof(MainMenuAndroid));
        New("InAppManager", typeof(InAppManager));
        EndlessModeGUIManager endless = Add<EndlessModeGUIManager>("EndlessMode");
        QuickPlayersSelectionManager quick = Add<QuickPlayersSelectionManager>("QuickSelect", endless.transform);
        PlayerSelectionManager selection = Add<PlayerSelectionManager>("PlayerSelection", quick.transform);
        selection.QuickSelect = true;
        selection.EndlessMode = true;
        selection.playerTypes = new[] { PlayerType.ATTACK, PlayerType.DEFENSE, PlayerType.MIDDLE, PlayerType.GOAL_KEEPER };
        quick.playersGUI = selection.playersGUI = ChoiceSlots(selection.transform);
        EndlessPanel(endless, quick);
        Join();
        // Hidden until the menu shows them: the social panel, the credits, the refund logo and the
        // reward amount.
        foreach (GameObject go in new[] { menu.panelSocialShit, menu.creditsGameObject, menu.logoRefund.gameObject, menu.rewardQtyTtext.gameObject })
            go.SetActive(false);
    }

    /// <summary>A character board's slots: as many as the largest squad of one player type.</summary>
    static PlayerSelectChoiceGUI[] ChoiceSlots(Transform parent)
    {
        int most = CharacterCollectionManager.GetInstance().characterGlobalCollection.GroupBy(c => c.playerType).Max(g => g.Count());
        return Enumerable.Range(0, most).Select(i => Add<PlayerSelectChoiceGUI>("PlayerChoice" + i, parent)).ToArray();
    }

    /// <summary>A shop tab's panel: one ShopItemGUI per item.</summary>
    static GameObject ShopTab(string name, Transform parent, ShopItemData[] items)
    {
        GameObject panel = New(name, parent);
        for (int i = 0; i < items.Length; i++)
        {
            ShopItemGUI gui = Add<ShopItemGUI>(items[i].name, panel.transform);
            gui.itemData = items[i];
            gui.hasLevels = items[i] is ShopSkillData;
            gui.levels = Enumerable.Range(0, 5).Select(l => Add<Image>("Level" + l, gui.transform)).ToArray();
            // A balls pack's first label is the free tag; only time items and skills show a value,
            // and skills a price to finish their upgrade.
            string key = items[i].name;
            gui.localeTexts = Labels(gui.transform, items[i] is ShopBallsPackData ? new[] { "[SHOP-PACK-FREE]", key }
                : items[i] is ShopPackData ? new[] { key, key }
                : new[] { key, key, "[SHOP-ITEM-VALUE]", "[SHOP-UPGRADE-COMPLETE]" }.Take(gui.hasLevels ? 4 : 3).ToArray());
            gui.itemName = gui.localeTexts[0].text;
            gui.itemDescription = gui.localeTexts[1].text;
            if (gui.hasLevels) gui.completeUpgradeText = gui.localeTexts[3].text;
        }
        return panel;
    }

    /// <summary>Labels shown in the current language, one LocaleTextGUI each.</summary>
    static LocaleTextGUI[] Labels(Transform parent, params string[] keys)
    {
        return keys.Select(k =>
        {
            LocaleTextGUI label = New(k.Trim('[', ']'), parent, typeof(Text), typeof(LocaleTextGUI)).GetComponent<LocaleTextGUI>();
            label.text = label.GetComponent<Text>();
            label.locale_key = k;
            return label;
        }).ToArray();
    }
}
