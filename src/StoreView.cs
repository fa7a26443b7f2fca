/*
 * Store screen offering dinosaur cards from DataManager's StoreCardId slots, priced by card
 * quality. OnInit restocks when the StoreRefresh flag is set or the saved day of year differs from
 * today; it draws cards from GetCardPackageReward(1) and clears every sold-out mark. Buying
 * deducts coins, adds one to the owned count and marks the slot sold out, saving each change
 * through ES3. It then refreshes the view and notifies coin and card listeners.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 商店: four cards a day, bought with coins, each once.
/// </summary>
public class StoreView : BaseView
{
    private Button closebtn;
    private Button[] itembtn = new Button[4];
    private Image[] itemcard = new Image[4];
    private Text[] itemname = new Text[4];
    private Text[] itemprice = new Text[4];
    private Text[] itemcount = new Text[4];
    private GameObject[] itemsoldout = new GameObject[4];

    /// <summary>
    /// 卡牌价格 (by QualityNumber - 1)
    /// </summary>
    private readonly int[] cardPrice = { 50, 100, 200, 300, 500, 800, 1500, 3000 };

    private void Awake()
    {
        closebtn = this.GetChildComponent<Button>("root/closebtn", false);
        closebtn.onClick.AddListener(() =>
        {
            Destroy(true);
            UINotify.Get().SendNotification(UIEvent.UpdateRedPoint);
        });
        Transform items = GetChild("root/items", false).transform;
        for (int i = 0; i < items.childCount; i++)
        {
            // Each child of root/items is one slot, and the captured copy keeps each listener
            // bound to its own index.
            int temp = i;
            itembtn[i] = items.GetChild(i).GetComponent<Button>();
            itembtn[i].onClick.AddListener(() =>
            {
                Buy(temp);
            });
            itemcard[i] = this.GetChildComponent<Image>("card", itembtn[i].gameObject);
            itemname[i] = this.GetChildComponent<Text>("name", itembtn[i].gameObject);
            itemprice[i] = this.GetChildComponent<Text>("price", itembtn[i].gameObject);
            itemcount[i] = this.GetChildComponent<Text>("count", itembtn[i].gameObject);
            itemsoldout[i] = GetChild("soldout", itembtn[i].gameObject);
        }
    }

    protected override void OnInit()
    {
        // New stock once a day.
        if (DataManager.Get().StoreRefresh || DataManager.Get().StoreRefreshTime != DateTime.Now.DayOfYear)
        {
            int[] cardId = DataManager.Get().GetCardPackageReward(1);
            // Only as many ids as StoreCardId holds are copied, so the reward array must have at
            // least that many entries.
            for (int i = 0; i < DataManager.Get().StoreCardId.Length; i++)
            {
                DataManager.Get().StoreCardId[i] = cardId[i];
                DataManager.Get().StoreCardSoldOut[i] = false;
            }
            DataManager.Get().StoreRefreshTime = DateTime.Now.DayOfYear;
            ES3.Save("StoreCardId", DataManager.Get().StoreCardId);
            ES3.Save("StoreCardSoldOut", DataManager.Get().StoreCardSoldOut);
            ES3.Save("StoreRefreshTime", DataManager.Get().StoreRefreshTime);
            // The refresh request is consumed here, so later openings on the same day keep the
            // current stock.
            DataManager.Get().StoreRefresh = false;
        }
        UpdateUI();
    }

    private int GetPrice(int index)
    {
        // Quality is one-based: QualityNumber 3 gives cardPrice[2] = 200, and qualities 1 to 8 are
        // covered.
        return cardPrice[DataManager.Get().DinosaurDatas[DataManager.Get().StoreCardId[index]].QualityNumber - 1];
    }

    private void UpdateUI()
    {
        for (int i = 0; i < itembtn.Length; i++)
        {
            int cardId = DataManager.Get().StoreCardId[i];
            itemcard[i].sprite = DataManager.Get().DinosaurDatas[cardId].Card;
            itemname[i].text = DataManager.Get().DinosaurDatas[cardId].Name;
            itemprice[i].text = GetPrice(i).ToString();
            // The count shows how many of that card the player already owns.
            itemcount[i].text = "x" + DataManager.Get().DinosaurCardCount[cardId];
            itemsoldout[i].SetActive(DataManager.Get().StoreCardSoldOut[i]);
        }
    }

    private void Buy(int index)
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        // A sold-out slot ignores taps silently, while a short balance shows a tip instead.
        if (DataManager.Get().StoreCardSoldOut[index])
            return;
        if (DataManager.Get().Coin < GetPrice(index))
        {
            FxManager.Get().SpawnFx(UIManager.Get().UIData.Fx_Tips, TipsType.TipsType_DiamondIsNotEnough);
            return;
        }
        // Coins are taken and saved before the card count changes, and the slot is marked sold out
        // last; UpdateUI then shows the overlay.
        DataManager.Get().Coin -= GetPrice(index);
        ES3.Save("Coin", DataManager.Get().Coin);
        DataManager.Get().DinosaurCardCount[DataManager.Get().StoreCardId[index]]++;
        ES3.Save("DinosaurCardCount", DataManager.Get().DinosaurCardCount);
        DataManager.Get().StoreCardSoldOut[index] = true;
        ES3.Save("StoreCardSoldOut", DataManager.Get().StoreCardSoldOut);
        UpdateUI();
        FxManager.Get().SpawnFx(UIManager.Get().UIData.Fx_Tips, TipsType.TipsType_PurchaseSuccess);
        UINotify.Get().SendNotification(UIEvent.UpdateCoin);
        UINotify.Get().SendNotification(UIEvent.UpdateCard);
    }
}
