/*
 * Fills one shop entry from its ShopItemData, with a branch for each exact runtime type: timed
 * item, skill, balls pack or pack. Activate writes the localized labels, then the price, buttons,
 * stars and colors from the player's saved progress. For a skill whose upgrade is still running, a
 * coroutine ticks the remaining time every second until it ends, then closes the upgrade and
 * redraws the entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class ShopItemGUI : MonoBehaviour {
    private DataManager dataManager;
    private PlayerDataManager playerDataManager;
    private LocalizationManager localizationManager;
    
    public bool hasLevels=true;
    
    public Text priceText;
    public Text timeToUpgradeText;
    public Text timeLeft;
    public Text completeUpgradeText;
    public Text itemName;
    public Text itemDescription;
    public Text qty_text;
    
    public Button buyButton;
    public Button completeButton;
    public Button restoreButton;
    
    public Image icon;
    public Sprite levelOffSPrite;
    public Sprite levelOnSPrite;
    public Image[] levels;
    public LocaleTextGUI[] localeTexts;
    
    public ShopItemData itemData;
    
    private TimeManager timeManager;
    
    private MainMenuManager mainMenuManager;
    
    void Awake()
    {
        dataManager = DataManager.GetInstance();
        playerDataManager=dataManager.getPlayerDataManager();
        localizationManager=dataManager.getLocalizationManager();
        
        timeManager=TimeManager.GetInstance();
        mainMenuManager=MainMenuManager.GetInstance();
    }
    
    /// <summary>
    /// Rewrites each label from its key, bringing back the %X% placeholders RefreshInfo fills. So
    /// it must run before each RefreshInfo; a lone second RefreshInfo would find no placeholder and
    /// keep the old number.
    /// </summary>
    private void RefreshTexts()
    {
        for (int i=0; i<localeTexts.Length;i++)
        {
            localeTexts[i].text.text=localizationManager.GetText(localeTexts[i].locale_key);
        }
    }
    
    private IEnumerator DisplayRemainingTime(ShopSkillData skillItem)
    {
        float percentage=0.0f;
        // Level and completion are read once, before the loop.
        int level=playerDataManager.GetPlayerShopItemLevel(skillItem.id);
        bool hasCompleteLastLevel= playerDataManager.HasPlayerCompletedLevel(skillItem.id);
        
        while(!hasCompleteLastLevel && percentage<1.0f)
        {
            TimeSpan remainingTime=mainMenuManager.GetUpgradeRemainingTime(skillItem);
            timeLeft.text=StaticMath.FormatTimeInHoursMinutesSecondsShort(remainingTime);
            
            // Fraction done: a 3600 s upgrade with 900 s remaining gives 0.75; the loop ends once
            // no time remains.
            percentage=(skillItem.upgradeDurations[level] -(float)remainingTime.TotalSeconds)/skillItem.upgradeDurations[level];
            
            yield return new WaitForSeconds(1.0f);
        }
        
        
        
        // Reached when the countdown ends, or at once if the level was already complete; the
        // upgrade is then closed and the entry redrawn.
        playerDataManager.EndUpgradeTime(skillItem);
        
        RefreshTexts();
        RefreshInfo();
    }
	
	public void OnRefreshSuperStartQty()
	{
		// Only the item with id 30 shows the super start count.
		if(itemData.id == 30)
		{
			qty_text.text=string.Empty+playerDataManager.playerData.nbSuperStarts;
		}
	}
    
    private void RefreshInfo()
    {
		OnRefreshSuperStartQty();
        // GetType compares exact types, so a subclass of these data types matches no branch.
        if(itemData.GetType()==typeof(ShopTimeItemData))
        {
            ShopTimeItemData itemTimeData= ((ShopTimeItemData)itemData);
            
            priceText.text=string.Empty+itemTimeData.price;
            localeTexts[2].text.text=localeTexts[2].text.text.Replace("%X%",string.Empty+itemTimeData.percentageValue);
            
            // Other timed items are bought once: when owned (level above -1) the buy button is
            // disabled and the entry drawn in white. Super starts stay buyable.
            if(!itemTimeData.isSuperStart)
            {
                int levelTime = playerDataManager.GetPlayerShopItemLevel(itemTimeData.id);
            
                if(levelTime>-1)
                {
                   buyButton.interactable=false;
                   icon.color=Color.white;
                   itemName.color=Color.white;
                   itemDescription.color=Color.white;                   
                }
            }
            else
            {
                buyButton.interactable=true;
                icon.color=Color.white;
                itemName.color=Color.white;
                itemDescription.color=Color.white;
            }
        }
        else
        if(itemData.GetType()==typeof(ShopSkillData))
        {            
            ShopSkillData theSkillItem = (ShopSkillData)itemData;
            int level=playerDataManager.GetPlayerShopItemLevel(theSkillItem.id);
            
            bool hasCompleteLastLevel = playerDataManager.HasPlayerCompletedLevel(theSkillItem.id);
            
            // Level -1 means not bought. The buy button shows when unowned or when the current
            // level is done; during an upgrade the complete button shows its price for the
            // remaining time and the countdown starts.
            if(hasCompleteLastLevel || level==-1)
            {
                buyButton.gameObject.SetActive(true);
                completeButton.gameObject.SetActive(false);
            }
            else
            {
                buyButton.gameObject.SetActive(false);
                completeButton.gameObject.SetActive(true);
                
                completeUpgradeText.text=completeUpgradeText.text.Replace("%X%",string.Empty+mainMenuManager.GetShopSkillDataPriceForRemainingTime(theSkillItem));
                
                StartCoroutine(DisplayRemainingTime(theSkillItem));
            }
            
            // A level still upgrading is not counted: level 2 in progress lights stars 0 and 1,
            // completed level 2 lights 0 to 2, and level -1 lights none.
            int levelStarsToDisplay;
            if(hasCompleteLastLevel)
            {
                levelStarsToDisplay=level;
            }
            else
            {
                levelStarsToDisplay=level -1;
            }
            
            for(int i=0; i<levels.Length;i++)
            {
                if(levelStarsToDisplay<i)
                {
                    levels[i].sprite=levelOffSPrite;
                }
                else
                {
                    levels[i].sprite=levelOnSPrite;
                }
            }
            
            
            // Shows the next upgrade's duration, or dashes when the next level is beyond the star
            // images.
            if(level+1<levels.Length)
            {
                timeToUpgradeText.text=StaticMath.formatTime(theSkillItem.upgradeDurations[level+1]);
            }
            else
            {
                timeToUpgradeText.text="--:--:--";
            }
            
            // With 5 prices, level 4 is the last: buying is disabled and the description shows the
            // current level's value instead of the next.
            bool maxLevel=level+1==theSkillItem.prices.Length;
            
            if(maxLevel)
            {
                buyButton.interactable=false;
                
            }
            else
            {
                priceText.text=string.Empty+theSkillItem.prices[level+1];
            }
            localeTexts[2].text.text=localeTexts[2].text.text.Replace("%X%",string.Empty+theSkillItem.values[maxLevel ?level:level+1]);
        }
        else
        if(itemData.GetType()==typeof(ShopBallsPackData))
        {            
            ShopBallsPackData ballsPack = (ShopBallsPackData)itemData;    
            
            // The null checks let prefabs lacking these fields use this branch; timeToUpgradeText
            // carries the real-money price string here.
            if(localeTexts!=null && localeTexts.Length>0)
                localeTexts[0].text.text= ballsPack.moneyType !=MoneyType.FREE? string.Empty:localizationManager.GetText("[SHOP-PACK-FREE]");
            
            if(priceText!=null)
                priceText.text=string.Empty+ballsPack.value;
            
            if(timeToUpgradeText!=null)
                timeToUpgradeText.text=ballsPack.realPrice;
        }
        else if(itemData.GetType()==typeof(ShopPackData))
        {
            ShopPackData shopPackData=(ShopPackData)itemData;
            priceText.text=string.Empty+shopPackData.price;
            
            int level=playerDataManager.GetPlayerShopItemLevel(shopPackData.id);
            
            // Packs are bought once: when owned, the buy button is disabled.
            if(level>-1)
            {
               buyButton.interactable=false;
               
                if(icon!=null)
                    icon.color=Color.white;
                
                itemName.color=Color.white;
                itemDescription.color=Color.white;
            }
            
            // Premium and all-stars packs hide the restore button, show their real price and lock
            // buying when the player already holds that pack.
            if(shopPackData.packType == ShopPackType.PREMIUM ||shopPackData.packType == ShopPackType.ALL_STARS )
            {
                restoreButton.gameObject.SetActive(false);
                
                if(timeToUpgradeText!=null)
                    timeToUpgradeText.text=shopPackData.realPrice;
                
                if(shopPackData.packType == ShopPackType.PREMIUM && playerDataManager.HasPremium() )
                {
                    buyButton.interactable = false;
                }
                
                if(shopPackData.packType == ShopPackType.ALL_STARS && playerDataManager.HasAllStars())
                {
                    buyButton.interactable = false;
                }
            }
        }
    }
    
    private void Activate()
    {
        RefreshTexts();
        RefreshInfo();
    }
}
