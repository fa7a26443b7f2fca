/*
 * Builds and runs a card inventory screen with three equipped-slot panels, a filterable scroll
 * list of every card, a detail popup, a recycle panel that sells cards for coins, and a popup for
 * swapping the card in a slot. Awake wires every button once, and OnInit fills the slot panels
 * from DataManager. OnInit creates the full card list only on the first init after
 * OnPreCreateView. List items call back into OpenDetailPopup, and switch-popup items call
 * UpdateMyCard after a swap. The requaireRefresh flag, set after swaps and recycles or copied from
 * DataManager, makes OpenSwitchPopup rebuild its list on its next open.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CardInventoryView : BaseView
{
    /// <summary>
    /// Per-slot widgets for the three equipped cards, indexed by slot number. Awake fills them by
    /// child order, so the "root/mycard" node must have no more than three children.
    /// </summary>
    private GameObject[] mycardobj = new GameObject[3];
    private Image[] mycard = new Image[3];
    private TextMeshProUGUI[] mycardatk = new TextMeshProUGUI[3];
    private TextMeshProUGUI[] mycarddef = new TextMeshProUGUI[3];
    private TextMeshProUGUI[] mycardspeed = new TextMeshProUGUI[3];
    private TextMeshProUGUI[] mycardhp = new TextMeshProUGUI[3];
    private Text[] mycardcount = new Text[3];
    private GameObject[] mycardfurymode = new GameObject[3];
    private Button[] mycardswitchbtn = new Button[3];
    /// <summary>
    /// One entry per quality filter button. Awake indexes them by child order under the button
    /// scroll content, so that node must have no more than nine children.
    /// </summary>
    private Button[] filterbtn = new Button[9];
    private Image[] filterbtnbg = new Image[9];

    /// <summary>
    /// Slot whose candidates the switch popup currently lists. It starts at -1, which matches no
    /// real slot, so the first OpenSwitchPopup call always builds the list.
    /// </summary>
    private int slotIndex = -1;

    private Transform cardroot;
    private Button closebtn;
    private GameObject detail;
    private Image card;
    private TextMeshProUGUI detailatk;
    private TextMeshProUGUI detaildef;
    private TextMeshProUGUI detailspeed;
    private TextMeshProUGUI detailhp;
    private Text count;
    private Button recyclebtn;
    private Button closedetailbtn;
    private GameObject recycle;
    private Text cardcount;
    private Text cardprice;
    private Button addbtn;
    private Button reducebtn;
    private Text recyclecount;
    private Button popuprecyclebtn;
    private Button popupadrecyclebtn;
    private Button popupclosebtn;
    private GameObject switchpopup;
    private RectTransform switchpopuproot;
    private Button switchpopupclosebtn;
    /// <summary>
    /// Items in the switch popup, rebuilt by OpenSwitchPopup. They are created in descending card
    /// index, which the guide steps rely on when they select by position.
    /// </summary>
    private List<CardItemView> cardItems = new List<CardItemView>();
    /// <summary>
    /// One item per card in the main list, created once in descending card index.
    /// </summary>
    private List<CardItemView> allCardItems = new List<CardItemView>();

    /// <summary>
    /// Index of the active filter button and the quality passed to each item's UpdateState. It
    /// defaults to 0, so a first click on filter 0 does nothing.
    /// </summary>
    private int curQuality;
    /// <summary>
    /// Card shown in the detail popup. The recycle panel reuses it and curCardCount as the card and
    /// upper bound it sells.
    /// </summary>
    private int selectCardIndex;
    private int curCardCount;
    /// <summary>
    /// Number of copies chosen for recycling, kept between 1 and curCardCount by
    /// ModifyRecycleCount.
    /// </summary>
    private int curRecycleCount;
    /// <summary>
    /// Total coin value of curRecycleCount copies, not the unit price, once ModifyRecycleCount has
    /// run.
    /// </summary>
    private int curCardPrice;
    /// <summary>
    /// When true, the next OpenSwitchPopup rebuilds its list even if it is opened for the same slot
    /// as last time.
    /// </summary>
    private bool requaireRefresh;
    /// <summary>
    /// Set by OnPreCreateView so that OnInit creates the main card list exactly once per view
    /// creation.
    /// </summary>
    private bool requaireRefreshUI;

    private void Awake()
    {
        var mycardroots = GetChild("root/mycard").transform;
        for (int i = 0; i < mycardroots.childCount; i++)
        {
            mycardobj[i] = mycardroots.GetChild(i).gameObject;

            mycard[i] = GetChildComponent<Image>("card", mycardobj[i], true);

            mycardatk[i] = GetChildComponent<TextMeshProUGUI>("atk", mycardobj[i], true);
            mycarddef[i] = GetChildComponent<TextMeshProUGUI>("def", mycardobj[i], true);
            mycardspeed[i] = GetChildComponent<TextMeshProUGUI>("speed", mycardobj[i], true);
            mycardhp[i] = GetChildComponent<TextMeshProUGUI>("hp", mycardobj[i], true);

            mycardcount[i] = GetChildComponent<Text>("count", mycardobj[i], true);
            mycardfurymode[i] = GetChild("furymode", mycardobj[i], true);

            // The loop variable is copied because a lambda capturing i directly would see its
            // final value in every listener.
            var temp = i;
            mycardswitchbtn[i] = GetChildComponent<Button>("switchbtn", mycardobj[i], true);
            mycardswitchbtn[i].onClick.AddListener(() => OpenSwitchPopup(temp));
        }

        var btnroot = GetChild("root/btnscrollview/viewport/content").transform;
        for (int i = 0; i < btnroot.childCount; i++)
        {
            var temp = i;
            filterbtn[i] = btnroot.GetChild(i).GetComponent<Button>();
            filterbtn[i].onClick.AddListener(() => FilterCard(temp));
            filterbtnbg[i] = filterbtn[i].GetComponent<Image>();
        }


        cardroot = GetChild("root/scrollview/viewport/content").transform;
        closebtn = GetChildComponent<Button>("root/closebtn");
        // Closing destroys the view and then asks other UI to refresh red-point indicators.
        closebtn.onClick.AddListener(() =>
        {
            Destroy(true);
            UINotify.Get().SendNotification(UIEvent.UpdateRedPoint);
        });

        detail = GetChild("detail", true);
        card = GetChildComponent<Image>("card", detail, true);
        detailatk = GetChildComponent<TextMeshProUGUI>("atk", detail, true);
        detaildef = GetChildComponent<TextMeshProUGUI>("def", detail, true);
        detailspeed = GetChildComponent<TextMeshProUGUI>("speed", detail, true);
        detailhp = GetChildComponent<TextMeshProUGUI>("hp", detail, true);
        count = GetChildComponent<Text>("count", detail, true);
        recyclebtn = GetChildComponent<Button>("recyclebtn", detail, true);
        recyclebtn.onClick.AddListener(() => OpenRecyclePanel());
        closedetailbtn = GetChildComponent<Button>("mask", detail, true);
        closedetailbtn.onClick.AddListener(() => CloseDetailPopup());

        recycle = GetChild("recycle", true);
        cardcount = GetChildComponent<Text>("count", recycle, true);
        cardprice = GetChildComponent<Text>("price", recycle, true);
        addbtn = GetChildComponent<Button>("addbtn", recycle, true);
        addbtn.onClick.AddListener(() => ModifyRecycleCount(1));
        reducebtn = GetChildComponent<Button>("reducebtn", recycle, true);
        reducebtn.onClick.AddListener(() => ModifyRecycleCount(-1));
        recyclecount = GetChildComponent<Text>("recyclecount", recycle, true);
        popuprecyclebtn = GetChildComponent<Button>("recyclebtn", recycle, true);
        popuprecyclebtn.onClick.AddListener(() => Recycle(1));
        popupadrecyclebtn = GetChildComponent<Button>("adrecyclebtn", recycle, true);
        // The ad button recycles only after the reward video completes, and it passes 2 so the
        // payout is doubled.
        popupadrecyclebtn.onClick.AddListener(() => AdManager.Get().PlayRewardVideo(() => Recycle(2)));
        popupclosebtn = GetChildComponent<Button>("closebtn", recycle, true);
        popupclosebtn.onClick.AddListener(() => CloseRecyclePanel());

        switchpopup = GetChild("switchpopup");
        switchpopuproot = GetChildComponent<RectTransform>("scrollview/viewport/content", switchpopup);
        switchpopupclosebtn = GetChildComponent<Button>("closebtn", switchpopup, true);
        switchpopupclosebtn.onClick.AddListener(() => CloseSwitchPopup());
    }

    protected override void ViewBind()
    {
        base.ViewBind();
        RegisterAction(nameof(CardInventoryViewAction));
    }

    public override void OnPreCreateView(int loaderId)
    {
        // The flag is set before base.OnPreCreateView, so it is already true when the subsequent
        // OnInit checks it.
        requaireRefreshUI = true;
        base.OnPreCreateView(loaderId);
    }

    protected override void OnInit()
    {
        for (int i = 0; i < mycard.Length; i++)
        {
            // A slot value of -1 means the slot is empty, so its panel is hidden and no data
            // lookup happens for it.
            if (DataManager.Get().DinosaurCardSlot[i] == -1)
            {
                mycardobj[i].SetActive(false);
                continue;
            }
            mycardobj[i].SetActive(true);
            mycard[i].sprite = DataManager.Get().DinosaurDatas[DataManager.Get().DinosaurCardSlot[i]].Card;

            var curAttack = DataManager.Get().GetDinosaurAttack(DataManager.Get().DinosaurCardSlot[i]);
            var curDefense = DataManager.Get().GetDinosaurDefence(DataManager.Get().DinosaurCardSlot[i]);
            var curSpeed = DataManager.Get().GetDinosaurSpeed(DataManager.Get().DinosaurCardSlot[i]);
            var curHp = DataManager.Get().GetDinosaurHp(DataManager.Get().DinosaurCardSlot[i]);

            // Each digit becomes its own TextMeshPro sprite tag. For example, an attack of 125
            // becomes "<sprite=1><sprite=2><sprite=5>".
            var attack = curAttack.ToString();
            mycardatk[i].text = "";
            for (int j = 0; j < attack.Length; j++)
            {
                mycardatk[i].text += string.Format("<sprite={0}>", attack.Substring(j, 1));
            }

            var defense = curDefense.ToString();
            mycarddef[i].text = "";
            for (int j = 0; j < defense.Length; j++)
            {
                mycarddef[i].text += string.Format("<sprite={0}>", defense.Substring(j, 1));
            }

            var speed = curSpeed.ToString();
            mycardspeed[i].text = "";
            for (int j = 0; j < speed.Length; j++)
            {
                mycardspeed[i].text += string.Format("<sprite={0}>", speed.Substring(j,1));
            }

            var hp = curHp.ToString();
            mycardhp[i].text = "";
            for (int j = 0; j < hp.Length; j++)
            {
                // HP digits are offset by 10 to use a second run of digit sprites. For example, an
                // HP of 37 becomes "<sprite=13><sprite=17>".
                mycardhp[i].text += String.Format("<sprite={0}>", int.Parse(hp.Substring(j, 1) )+ 10);
            }

            mycardcount[i].text = "x" + DataManager.Get().DinosaurCardCount[DataManager.Get().DinosaurCardSlot[i]];
            // The fury-mode marker appears once the card's copy count reaches 10.
            mycardfurymode[i].SetActive(DataManager.Get().DinosaurCardCount[DataManager.Get().DinosaurCardSlot[i]] >= 10);
        }

        if (requaireRefreshUI)
        {
            requaireRefreshUI = false;
            // The main list is built from the last card index down to 0, which fixes the
            // position-to-index mapping that Recycle relies on. Each item gets the flag "card i is
            // not in any slot" and OpenDetailPopup as its click callback.
            for (int i = DataManager.Get().DinosaurCardCount.Length - 1; i >= 0; i--)
            {
                var item = UIManager.Get().CreateView<CardItemView>(UI_Type_Enum.E_CardItem);
                item.transform.AddChild_ClearAll(cardroot, !DataManager.Get().DinosaurCardSlot.Contains(i));
                // slotIndex is the field value at this moment, which is -1 unless a switch popup
                // was opened earlier.
                item.InitUI(slotIndex, i, false, OpenDetailPopup);
                allCardItems.Add(item);
            }
        }
        else if (DataManager.Get().RefreshCardInventoryViewSwitchPopup)
        {
            // A pending refresh request from DataManager is consumed here. It is copied into
            // requaireRefresh so the switch popup also rebuilds, and then cleared so it fires
            // once.
            requaireRefresh = DataManager.Get().RefreshCardInventoryViewSwitchPopup;
            DataManager.Get().RefreshCardInventoryViewSwitchPopup = false;
            for (int i = 0; i < allCardItems.Count; i++)
            {
                allCardItems[i].UpdateCount();
                allCardItems[i].UpdateState(curQuality);
            }
        }

        // The native ad plays only once the guide index has reached 20.
        if (DataManager.Get().GuideIndex >= 20)
        {
            AdManager.Get().PlayNative();
        }
    }

    /// <summary>
    /// Shows the popup every time but rebuilds its list only when the slot changed or a refresh is
    /// pending. Reopening the same slot otherwise keeps the existing items and their scroll state.
    /// </summary>
    private void OpenSwitchPopup(int slotIndex)
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        switchpopup.SetActive(true);
        if (this.slotIndex != slotIndex || requaireRefresh)
        {
            this.slotIndex = slotIndex;
            requaireRefresh = false;
            if (cardItems.Count > 0)
            {
                // Old items are destroyed from the end before the list is cleared, and the scroll
                // content is reset to the top.
                for (int i = cardItems.Count - 1; i >= 0; i--)
                {
                    cardItems[i].Destroy(true, false);
                }
            }
            cardItems.Clear();
            switchpopuproot.localPosition = Vector3.zero;

            // Stats of the card currently in this slot are read once and handed to every candidate
            // so it can compare against them.
            var curCardIndex = DataManager.Get().DinosaurCardSlot[slotIndex];

            var curAttack = DataManager.Get().GetDinosaurAttack(curCardIndex);
            var curDefense = DataManager.Get().GetDinosaurDefence(curCardIndex);
            var curSpeed = DataManager.Get().GetDinosaurSpeed(curCardIndex);
            var curHp = DataManager.Get().GetDinosaurHp(curCardIndex);
            for (int i = DataManager.Get().DinosaurCardCount.Length - 1; i >= 0; i--)
            {
                // Only owned cards other than the one already in the slot are offered. Each
                // candidate reports a choice through UpdateMyCard.
                if (DataManager.Get().DinosaurCardCount[i] != 0 && curCardIndex != i)
                {
                    var item = UIManager.Get().CreateView<CardItemView>(UI_Type_Enum.E_CardItem);
                    item.transform.AddChild_ClearAll(switchpopuproot);
                    item.InitUI(slotIndex, i, true, UpdateMyCard, curAttack, curDefense, curSpeed, curHp);
                    cardItems.Add(item);
                }
            }
        }
    }

    private void CloseSwitchPopup()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        switchpopup.SetActive(false);
    }

    /// <summary>
    /// Called by a switch-popup item after a swap. It marks the switch list stale, closes the
    /// popup, and redraws every occupied slot panel the same way OnInit does.
    /// </summary>
    private void UpdateMyCard(int selectedCardIndex)
    {
        requaireRefresh = true;
        switchpopup.SetActive(false);
        for (int i = 0; i < mycard.Length; i++)
        {
            if (DataManager.Get().DinosaurCardSlot[i] != -1)
            {
                mycardobj[i].SetActive(true);
                mycard[i].sprite = DataManager.Get().DinosaurDatas[DataManager.Get().DinosaurCardSlot[i]].Card;

                var curAttack = DataManager.Get().GetDinosaurAttack(DataManager.Get().DinosaurCardSlot[i]);
                var curDefense = DataManager.Get().GetDinosaurDefence(DataManager.Get().DinosaurCardSlot[i]);
                var curSpeed = DataManager.Get().GetDinosaurSpeed(DataManager.Get().DinosaurCardSlot[i]);
                var curHp = DataManager.Get().GetDinosaurHp(DataManager.Get().DinosaurCardSlot[i]);

                var attack = curAttack.ToString();
                mycardatk[i].text = "";
                for (int j = 0; j < attack.Length; j++)
                {
                    mycardatk[i].text += string.Format("<sprite={0}>", attack.Substring(j, 1));
                }

                var defense = curDefense.ToString();
                mycarddef[i].text = "";
                for (int j = 0; j < defense.Length; j++)
                {
                    mycarddef[i].text += string.Format("<sprite={0}>", defense.Substring(j, 1));
                }

                var speed = curSpeed.ToString();
                mycardspeed[i].text = "";
                for (int j = 0; j < speed.Length; j++)
                {
                    mycardspeed[i].text += string.Format("<sprite={0}>", speed.Substring(j, 1));
                }

                var hp = curHp.ToString();
                mycardhp[i].text = "";
                for (int j = 0; j < hp.Length; j++)
                {
                    mycardhp[i].text += String.Format("<sprite={0}>", int.Parse(hp.Substring(j, 1)) + 10);
                }

                mycardcount[i].text = "x" + DataManager.Get().DinosaurCardCount[DataManager.Get().DinosaurCardSlot[i]];
                mycardfurymode[i].SetActive(DataManager.Get().DinosaurCardCount[DataManager.Get().DinosaurCardSlot[i]] >= 10);
            }
        }
        // Main list items are re-evaluated under the current filter so their state reflects the
        // new slot contents.
        for (int i = 0; i < allCardItems.Count; i++)
        {
            allCardItems[i].UpdateState(curQuality);
        }
    }

    private void FilterCard(int quality)
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        // Reselecting the active filter only plays the click sound.
        if (curQuality == quality)
        {
            return;
        }

        // The previous button gets the disabled material, and clearing the new button's material
        // returns it to its default look.
        filterbtnbg[curQuality].material = UIManager.Get().UIData.Mat_UI_DisableState;
        curQuality = quality;
        filterbtnbg[curQuality].material = null;

        // The list scroll is reset to the top because the visible set of items changes.
        cardroot.localPosition = Vector3.zero;

        for (int i = 0; i < allCardItems.Count; i++)
        {
            allCardItems[i].UpdateState(quality);
        }
    }

    /// <summary>
    /// Public because main list items receive it as their click callback. It records the card and
    /// its count for a later recycle.
    /// </summary>
    public void OpenDetailPopup(int cardIndex)
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        detail.SetActive(true);
        selectCardIndex = cardIndex;
        curCardCount = DataManager.Get().DinosaurCardCount[cardIndex];
        // Below 10 copies the text also shows how many copies remain until fury mode. For example,
        // 7 copies yields a shortfall of 3.
        count.text = curCardCount >= 10 ? string.Format("当前卡牌数量：{0}张。", curCardCount) : string.Format("当前卡牌数量：{0}张，距离狂暴模式还差{1}张。", curCardCount, 10 - curCardCount);
        card.sprite = DataManager.Get().DinosaurDatas[cardIndex].Card;

        // The detail view uses the Original stat getters, while the slot panels use the
        // current-stat getters.
        var curAttack = DataManager.Get().GetOriginalDinosaurAttack(cardIndex);
        var curDefense = DataManager.Get().GetOriginalDinosaurDefence(cardIndex);
        var curSpeed = DataManager.Get().GetOriginalDinosaurSpeed(cardIndex);
        var curHp = DataManager.Get().GetOriginalDinosaurHp(cardIndex);

        var attack = curAttack.ToString();
        detailatk.text = "";
        for (int j = 0; j < attack.Length; j++)
        {
            detailatk.text += string.Format("<sprite={0}>", attack.Substring(j, 1));
        }

        var defense = curDefense.ToString();
        detaildef.text = "";
        for (int j = 0; j < defense.Length; j++)
        {
            detaildef.text += string.Format("<sprite={0}>", defense.Substring(j, 1));
        }

        var speed = curSpeed.ToString();
        detailspeed.text = "";
        for (int j = 0; j < speed.Length; j++)
        {
            detailspeed.text += string.Format("<sprite={0}>", speed.Substring(j, 1));
        }

        var hp = curHp.ToString();
        detailhp.text = "";
        for (int j = 0; j < hp.Length; j++)
        {
            detailhp.text += String.Format("<sprite={0}>", int.Parse(hp.Substring(j, 1)) + 10);
        }
    }

    private void CloseDetailPopup()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        detail.SetActive(false);
    }

    private void OpenRecyclePanel()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        CloseDetailPopup();
        recycle.SetActive(true);
        // Each opening starts at one copy, so curCardPrice here is the unit price.
        curRecycleCount = 1;
        cardcount.text = curCardCount + "张";
        // QualityNumber is 1-based, so quality 2 reads DinosaurRecyclePrice[1].
        curCardPrice = DataManager.Get().DinosaurRecyclePrice[DataManager.Get().DinosaurDatas[selectCardIndex].QualityNumber - 1];
        // "N0" formats with no decimals and with digit grouping from the current culture. For
        // example, 12500 becomes "12,500" in an English culture.
        cardprice.text = curCardPrice.ToString("N0");
        recyclecount.text = curRecycleCount.ToString();
    }

    private void CloseRecyclePanel()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        recycle.SetActive(false);
    }

    private void ModifyRecycleCount(int number)
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        // Clicks that would move the count below 1 or above the owned count are ignored.
        if ((number == -1 && curRecycleCount == 1) || (number == 1 && curRecycleCount == curCardCount))
        {
            return;
        }
        curRecycleCount += number;
        // The total is recomputed from the unit price. For example, a unit price of 500 with 3
        // copies gives 1500.
        curCardPrice = DataManager.Get().DinosaurRecyclePrice[DataManager.Get().DinosaurDatas[selectCardIndex].QualityNumber - 1] * curRecycleCount;
        cardprice.text = curCardPrice.ToString("N0");
        recyclecount.text = curRecycleCount.ToString();
    }

    /// <summary>
    /// times is 1 for a normal sale and 2 after a reward video. Coins and card counts are each
    /// saved with ES3 immediately after they change.
    /// </summary>
    private void Recycle(int times)
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        CloseRecyclePanel();
        // For example, curCardPrice 1500 with times 2 adds 3000 coins.
        DataManager.Get().Coin += curCardPrice * times;
        ES3.Save(nameof(DataManager.Coin), DataManager.Get().Coin);
        UINotify.Get().SendNotification(UIEvent.UpdateCoin);
        // Removes exactly the copies chosen in the panel from the card selected in the detail
        // popup.
        DataManager.Get().DinosaurCardCount[selectCardIndex] -= curRecycleCount;
        ES3.Save(nameof(DataManager.DinosaurCardCount), DataManager.Get().DinosaurCardCount);
        // The switch popup must rebuild, because counts changed and a card may have dropped to
        // zero copies.
        requaireRefresh = true;
        // allCardItems was filled in descending card index, so card i sits at position Length - 1 - i.
        allCardItems[DataManager.Get().DinosaurCardCount.Length - 1 - selectCardIndex].UpdateCount();
        UINotify.Get().SendNotification(UIEvent.UpdateCard);
    }

    public void OnGuideNotifycation()
    {
        // Guide steps 7 to 12 alternate between opening the switch popup for slots 0, 1 and 2 and
        // selecting the matching candidate in it. Step 13 closes the view.
        switch (DataManager.Get().GuideIndex)
        {
            case 7:
                OpenSwitchPopup(0);
                break;
            case 8:
                // The index refers to cardItems as rebuilt by the preceding OpenSwitchPopup step,
                // which lists cards in descending card index.
                cardItems[0].Select();
                break;
            case 9:
                OpenSwitchPopup(1);
                break;
            case 10:
                cardItems[1].Select();
                break;
            case 11:
                OpenSwitchPopup(2);
                break;
            case 12:
                cardItems[2].Select();
                break;
            case 13:
                Destroy(true);
                break;
            default:
                break;
        }
    }
}
