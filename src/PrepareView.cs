/*
 * Runs the pre-battle screen that compares the player's three dinosaur cards with the enemy's
 * three. Awake caches every widget by child path and wires the buttons, and OnInit fills both
 * teams, the power labels and the header, then restarts the start-button tweens. Tapping one of
 * your cards opens the info popup, which records slotIndex and cardIndex. Its switch button builds
 * a list of your other owned cards, and each list item calls UpdateCard back to redraw your side.
 * The start button and guide steps run StartGame, and the ad button changes your slots only inside
 * the reward-video callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class PrepareView : BaseView
{
    //title
    private Text enemyname;
    private Text maptitle;
    private Text mapnumber;

    //mid    
    private Button startbtn;
    /// <summary>
    /// Tweens on the start button's "icon" and "fx" children. OnInit restarts them, and StartGame
    /// pauses them and resets their scale.
    /// </summary>
    private DOTweenAnimation startbtndotween1;
    private DOTweenAnimation startbtndotween2;
    private Button adbtn;
    private Button closebtn;

    private Text mypower;
    private Text enemypower;
    /// <summary>
    /// Awake fills one entry per child of "mid/mycard", while OnInit and UpdateCard walk all three
    /// entries, so the layout needs exactly three card children.
    /// </summary>
    private Button[] mycardbtn = new Button[3];
    private Image[] mycard = new Image[3];
    private TextMeshProUGUI[] mycardatk = new TextMeshProUGUI[3];
    private TextMeshProUGUI[] mycarddef = new TextMeshProUGUI[3];
    private TextMeshProUGUI[] mycardspeed = new TextMeshProUGUI[3];
    private TextMeshProUGUI[] mycardhp = new TextMeshProUGUI[3];
    private GameObject[] mycardfurymode = new GameObject[3];
    private Text[] mycardcount = new Text[3];
    /// <summary>
    /// Indexed the same way as GameManager.EnemyCardId and EnemyCardCount, so enemy slot i always
    /// shows enemy card i.
    /// </summary>
    private Image[] enemycard = new Image[3];
    private TextMeshProUGUI[] enemycardatk = new TextMeshProUGUI[3];
    private TextMeshProUGUI[] enemycarddef = new TextMeshProUGUI[3];
    private TextMeshProUGUI[] enemycardspeed = new TextMeshProUGUI[3];
    private TextMeshProUGUI[] enemycardhp = new TextMeshProUGUI[3];
    private GameObject[] enemycardfurymode = new GameObject[3];
    private Text[] enemycardcount = new Text[3];
    private DOTweenAnimation[] enemycardanimation = new DOTweenAnimation[3];

    //infopopup
    private GameObject infopopup;
    private Button infopopupclosebtn;
    private Button infopopupswitchbtn;
    private Image infopopupcard;
    private TextMeshProUGUI infopopupatk;
    private TextMeshProUGUI infopopupdef;
    private TextMeshProUGUI infopopupspeed;
    private TextMeshProUGUI infopopuphp;
    private Text infopopupcount;
    /// <summary>
    /// Starts at -1: no slot has been inspected yet.
    /// </summary>
    private int slotIndex = -1;

    //switchpopup
    private GameObject switchpopup;
    private RectTransform switchpopuproot;
    private Button switchpopupclosebtn;
    /// <summary>
    /// Views currently shown in the switch list. They are destroyed and recreated only when
    /// OpenSwitchPopup decides the list is stale.
    /// </summary>
    private List<CardItemView> cardItems = new List<CardItemView>();

    //动画遮罩
    private GameObject mask;
    /// <summary>
    /// lastSlotIndex is the slot the switch list was last built for (-1 before the first build).
    /// cardIndex is the card id in the current slot when its info popup opened.
    /// </summary>
    private int lastSlotIndex = -1, cardIndex;

    /// <summary>
    /// Looks up every widget by a path relative to this view, so renaming or moving a child in the
    /// prefab breaks the lookup here.
    /// </summary>
    private void Awake()
    {
        enemyname = GetChildComponent<Text>("top/name");
        maptitle = GetChildComponent<Text>("top/title");
        mapnumber = GetChildComponent<Text>("top/num");

        startbtn = GetChildComponent<Button>("mid/startbtn");
        // Each click starts a new StartGame coroutine.
        startbtn.onClick.AddListener(() =>
        {
            StartCoroutine(StartGame());
        });
        startbtndotween1 = GetChildComponent<DOTweenAnimation>("icon", startbtn.gameObject, true);
        startbtndotween2 = GetChildComponent<DOTweenAnimation>("fx", startbtn.gameObject, true);

        adbtn = GetChildComponent<Button>("mid/adbtn");
        adbtn.onClick.AddListener(() => { GetBestSlot(); });
        closebtn = GetChildComponent<Button>("mid/closebtn");
        closebtn.onClick.AddListener(() =>
        {
            // Destroys the view first and then asks for a red-point update.
            Destroy(true, true);
            UINotify.Get().SendNotification(UIEvent.UpdateRedPoint);
        });

        mypower = GetChildComponent<Text>("mid/mypower/num");
        enemypower = GetChildComponent<Text>("mid/enemypower/num");

        Transform mycardtemp = GetChild("mid/mycard").transform;
        for (int i = 0; i < mycardtemp.childCount; i++)
        {
            // Copies the loop variable so each lambda captures its own slot number. If the lambda
            // captured i, every button would open the slot equal to childCount.
            int temp = i;
            mycardbtn[i] = mycardtemp.GetChild(i).GetComponent<Button>();
            mycardbtn[i].onClick.AddListener(() => { OpenInfoPopup(temp); });

            mycard[i] = GetChildComponent<Image>("card", mycardbtn[i].gameObject, true);
            mycardatk[i] = GetChildComponent<TextMeshProUGUI>("atk", mycardbtn[i].gameObject, true);
            mycarddef[i] = GetChildComponent<TextMeshProUGUI>("def", mycardbtn[i].gameObject, true);
            mycardspeed[i] = GetChildComponent<TextMeshProUGUI>("speed", mycardbtn[i].gameObject, true);
            mycardhp[i] = GetChildComponent<TextMeshProUGUI>("hp", mycardbtn[i].gameObject, true);
            mycardfurymode[i] = GetChild("furymode", mycardbtn[i].gameObject, true);
            mycardcount[i] = GetChildComponent<Text>("count", mycardbtn[i].gameObject, true);
        }

        Transform enemycardtemp = GetChild("mid/enemycard").transform;
        for (int i = 0; i < enemycardtemp.childCount; i++)
        {
            enemycard[i] = GetChildComponent<Image>("card", enemycardtemp.GetChild(i).gameObject, true);
            enemycardatk[i] = GetChildComponent<TextMeshProUGUI>("atk", enemycardtemp.GetChild(i).gameObject, true);
            enemycarddef[i] = GetChildComponent<TextMeshProUGUI>("def", enemycardtemp.GetChild(i).gameObject, true);
            enemycardspeed[i] = GetChildComponent<TextMeshProUGUI>("speed", enemycardtemp.GetChild(i).gameObject, true);
            enemycardhp[i] = GetChildComponent<TextMeshProUGUI>("hp", enemycardtemp.GetChild(i).gameObject, true);
            enemycardfurymode[i] = GetChild("furymode", enemycardtemp.GetChild(i).gameObject, true);
            enemycardcount[i] = GetChildComponent<Text>("count", enemycardtemp.GetChild(i).gameObject, true);
            enemycardanimation[i] = enemycard[i].GetComponent<DOTweenAnimation>();
        }

        infopopup = GetChild("infopopup");
        infopopupclosebtn = GetChildComponent<Button>("mask", infopopup, true);
        infopopupclosebtn.onClick.AddListener(() => { CloseInfoPopup(); });
        infopopupswitchbtn = GetChildComponent<Button>("switchbtn", infopopup, true);
        infopopupswitchbtn.onClick.AddListener(() => { OpenSwitchPopup(); });

        infopopupcard = GetChildComponent<Image>("card", infopopup, true);
        infopopupatk = GetChildComponent<TextMeshProUGUI>("atk", infopopup, true);
        infopopupdef = GetChildComponent<TextMeshProUGUI>("def", infopopup, true);
        infopopupspeed = GetChildComponent<TextMeshProUGUI>("speed", infopopup, true);
        infopopuphp = GetChildComponent<TextMeshProUGUI>("hp", infopopup, true);
        infopopupcount = GetChildComponent<Text>("count", infopopup, true);

        switchpopup = GetChild("switchpopup");
        switchpopuproot = GetChildComponent<RectTransform>("scrollview/viewport/content", switchpopup, false);
        switchpopupclosebtn = GetChildComponent<Button>("closebtn", switchpopup, true);
        switchpopupclosebtn.onClick.AddListener(() => { CloseSwitchPopup(); });

        mask = GetChild("mask", true);
    }

    protected override void ViewBind()
    {
        base.ViewBind();

        RegisterAction(typeof(PrepareViewAction).Name);
    }

    protected override void OnInit()
    {
        // The title text is set only in map mode. mapnumber shows MapIndex + 1 there (MapIndex 0
        // shows "1") and a fixed label in other modes.
        maptitle.text = GameManager.Get().GameMode == GameMode.GameMode_Map ? "第            关" : "";
        mapnumber.text = GameManager.Get().GameMode == GameMode.GameMode_Map ? (DataManager.Get().MapIndex + 1).ToString() : "竞技对决";
        mypower.text = "战斗力:" + DataManager.Get().FightPower;
        enemypower.text = "战斗力:" + GameManager.Get().EnemyPower;

        for (int i = 0; i < mycard.Length; i++)
        {
            // DinosaurCardSlot[i] gives the card id in slot i, and that id indexes DinosaurDatas,
            // the stat getters and DinosaurCardCount.
            mycard[i].sprite = DataManager.Get().DinosaurDatas[DataManager.Get().DinosaurCardSlot[i]].Card;

            int atk = DataManager.Get().GetDinosaurAttack(DataManager.Get().DinosaurCardSlot[i]);
            int def = DataManager.Get().GetDinosaurDefence(DataManager.Get().DinosaurCardSlot[i]);
            int speed = DataManager.Get().GetDinosaurSpeed(DataManager.Get().DinosaurCardSlot[i]);
            int hp = DataManager.Get().GetDinosaurHp(DataManager.Get().DinosaurCardSlot[i]);

            // Each digit becomes one TextMeshPro sprite tag whose index is the digit. For example,
            // atk 305 becomes "<sprite=3><sprite=0><sprite=5>". The label is cleared first so the
            // tags are not appended to old text.
            string atkstring = atk.ToString();
            mycardatk[i].text = "";
            for (int j = 0; j < atkstring.Length; j++)
            {
                mycardatk[i].text += string.Format("<sprite={0}>", atkstring.Substring(j, 1));
            }

            string defstring = def.ToString();
            mycarddef[i].text = "";
            for (int j = 0; j < defstring.Length; j++)
            {
                mycarddef[i].text += string.Format("<sprite={0}>", defstring.Substring(j, 1));
            }

            string speedstring = speed.ToString();
            mycardspeed[i].text = "";
            for (int j = 0; j < speedstring.Length; j++)
            {
                mycardspeed[i].text += string.Format("<sprite={0}>", speedstring.Substring(j, 1));
            }

            string hpstring = hp.ToString();
            mycardhp[i].text = "";
            for (int j = 0; j < hpstring.Length; j++)
            {
                // HP digits use sprite index digit + 10. For example, hp 128 gives sprites 11, 12
                // and 18, so HP draws from a different sprite range than atk, def and speed.
                mycardhp[i].text += string.Format("<sprite={0}>", int.Parse(hpstring.Substring(j, 1)) + 10);
            }

            // The fury marker shows when the owned count is 10 or more. A count of 9 hides it and
            // a count of 10 shows it.
            mycardfurymode[i].SetActive(DataManager.Get().DinosaurCardCount[DataManager.Get().DinosaurCardSlot[i]] >= 10);
            mycardcount[i].text = "x" + DataManager.Get().DinosaurCardCount[DataManager.Get().DinosaurCardSlot[i]];
        }

        for (int i = 0; i < enemycard.Length; i++)
        {
            enemycard[i].sprite = DataManager.Get().DinosaurDatas[GameManager.Get().EnemyCardId[i]].Card;

            // Enemy stats use the overloads that also take EnemyCardCount, while player stats pass
            // only the card id.
            int atk = DataManager.Get().GetDinosaurAttack(GameManager.Get().EnemyCardId[i], GameManager.Get().EnemyCardCount[i]);
            int def = DataManager.Get().GetDinosaurDefence(GameManager.Get().EnemyCardId[i], GameManager.Get().EnemyCardCount[i]);
            int speed = DataManager.Get().GetDinosaurSpeed(GameManager.Get().EnemyCardId[i], GameManager.Get().EnemyCardCount[i]);
            int hp = DataManager.Get().GetDinosaurHp(GameManager.Get().EnemyCardId[i], GameManager.Get().EnemyCardCount[i]);

            string atkstring = atk.ToString();
            enemycardatk[i].text = "";
            for (int j = 0; j < atkstring.Length; j++)
            {
                enemycardatk[i].text += string.Format("<sprite={0}>", atkstring.Substring(j, 1));
            }

            string defstring = def.ToString();
            enemycarddef[i].text = "";
            for (int j = 0; j < defstring.Length; j++)
            {
                enemycarddef[i].text += string.Format("<sprite={0}>", defstring.Substring(j, 1));
            }

            string speedstring = speed.ToString();
            enemycardspeed[i].text = "";
            for (int j = 0; j < speedstring.Length; j++)
            {
                enemycardspeed[i].text += string.Format("<sprite={0}>", speedstring.Substring(j, 1));
            }

            string hpstring = hp.ToString();
            enemycardhp[i].text = "";
            for (int j = 0; j < hpstring.Length; j++)
            {
                enemycardhp[i].text += string.Format("<sprite={0}>", int.Parse(hpstring.Substring(j, 1)) + 10);
            }

            enemycardfurymode[i].SetActive(GameManager.Get().EnemyCardCount[i] >= 10);
            // The enemy count label is switched on every time the view is initialised.
            enemycardcount[i].gameObject.SetActive(true);
            enemycardcount[i].text = "x" + GameManager.Get().EnemyCardCount[i];
        }

        // Restarting here plays the start-button animations from the beginning each time the view
        // is initialised.
        startbtndotween1.DORestart();
        startbtndotween2.DORestart();
    }

    /// <summary>
    /// Plays the click sound and shows the mask. It stops both button tweens and resets their scale
    /// to one so the icon is not left mid-scale. After a 1.5 s scaled-time wait, it destroys this
    /// view, sends CloseMenu and CloseView, creates the game view and then loads "scene_game".
    /// </summary>
    IEnumerator StartGame()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);

        mask.SetActive(true);
        startbtndotween1.DOPause();
        startbtndotween1.transform.localScale = Vector3.one;
        startbtndotween2.DOPause();
        startbtndotween2.transform.localScale = Vector3.one;
        yield return new WaitForSeconds(1.5f);
        mask.SetActive(false);

        Destroy(true, true);
        UINotify.Get().SendNotification(UIEvent.CloseMenu);
        UINotify.Get().SendNotification(UIEvent.CloseView);

        UIManager.Get().CreateView(UI_Type_Enum.E_Game);
        LoadingManager.Get().LoadNextScene("scene_game");
    }

    /// <summary>
    /// The click sound plays at once. Slot reassignment, the redraw, the UpdateCard broadcast and
    /// the tip effect run only inside the callback given to PlayRewardVideo.
    /// </summary>
    private void GetBestSlot()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        AdManager.Get().PlayRewardVideo(() =>
        {
            DataManager.Get().GetBestSlot();
            // Redraws all three player slots and the power label from DataManager after
            // GetBestSlot has changed the slots.
            UpdateCard(0);
            UINotify.Get().SendNotification(UIEvent.UpdateCard);
            FxManager.Get().SpawnFx(UIManager.Get().UIData.Fx_Tips, TipsType.TipsType_BestSlot);
        });
    }

    /// <summary>
    /// The parameter shadows the field, so it is stored through this.slotIndex. The slot and its
    /// current card id are kept for OpenSwitchPopup, which builds the switch list from them.
    /// </summary>
    private void OpenInfoPopup(int slotIndex)
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);

        this.slotIndex = slotIndex;
        cardIndex = DataManager.Get().DinosaurCardSlot[slotIndex];

        infopopup.SetActive(true);
        // Copies the sprite already shown in that slot so the popup matches the card the player
        // tapped.
        infopopupcard.sprite = mycard[slotIndex].sprite;

        int atk = DataManager.Get().GetDinosaurAttack(DataManager.Get().DinosaurCardSlot[slotIndex]);
        int def = DataManager.Get().GetDinosaurDefence(DataManager.Get().DinosaurCardSlot[slotIndex]);
        int speed = DataManager.Get().GetDinosaurSpeed(DataManager.Get().DinosaurCardSlot[slotIndex]);
        int hp = DataManager.Get().GetDinosaurHp(DataManager.Get().DinosaurCardSlot[slotIndex]);

        string atkstring = atk.ToString();
        infopopupatk.text = "";
        for (int i = 0; i < atkstring.Length; i++)
        {
            infopopupatk.text += string.Format("<sprite={0}>", atkstring.Substring(i, 1));
        }

        string defstring = def.ToString();
        infopopupdef.text = "";
        for (int i = 0; i < defstring.Length; i++)
        {
            infopopupdef.text += string.Format("<sprite={0}>", defstring.Substring(i, 1));
        }

        string speedstring = speed.ToString();
        infopopupspeed.text = "";
        for (int i = 0; i < speedstring.Length; i++)
        {
            infopopupspeed.text += string.Format("<sprite={0}>", speedstring.Substring(i, 1));
        }

        string hpstring = hp.ToString();
        infopopuphp.text = "";
        for (int i = 0; i < hpstring.Length; i++)
        {
            infopopuphp.text += string.Format("<sprite={0}>", int.Parse(hpstring.Substring(i, 1)) + 10);
        }

        // Shows how many copies of this card are owned, read from DinosaurCardCount by card id.
        infopopupcount.text = string.Format("当前卡牌数量:{0}张。", DataManager.Get().DinosaurCardCount[cardIndex]);
    }

    private void CloseInfoPopup()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);

        infopopup.SetActive(false);
    }

    /// <summary>
    /// Hides the info popup and shows the switch list. The list is rebuilt only when the inspected
    /// slot differs from the last build or DataManager.RefreshPrepareViewSwitchPopup is set.
    /// Otherwise the existing items are shown again unchanged.
    /// </summary>
    private void OpenSwitchPopup()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);

        infopopup.SetActive(false);
        switchpopup.SetActive(true);

        if (lastSlotIndex != slotIndex || DataManager.Get().RefreshPrepareViewSwitchPopup)
        {
            // The flag is cleared before rebuilding, so one request to refresh causes exactly one
            // rebuild.
            DataManager.Get().RefreshPrepareViewSwitchPopup = false;
            // Remember the slot the list is built for, so OpenSwitchPopup can tell whether it is stale.
            lastSlotIndex = slotIndex;

            if (cardItems.Count > 0)
            {
                // Destroys the old items from the end of the list, then empties it so no stale
                // views stay referenced.
                for (int i = cardItems.Count - 1; i >= 0; i--)
                {
                    cardItems[i].Destroy(true, false);
                }
            }
            cardItems.Clear();
            // Moves the scroll content back to its origin so a rebuilt list starts at its first
            // position.
            switchpopuproot.localPosition = Vector3.zero;

            // These are the stats of the card currently in the slot. Every item receives the same
            // four values.
            int atk = DataManager.Get().GetDinosaurAttack(cardIndex);
            int def = DataManager.Get().GetDinosaurDefence(cardIndex);
            int speed = DataManager.Get().GetDinosaurSpeed(cardIndex);
            int hp = DataManager.Get().GetDinosaurHp(cardIndex);
            // Walks card ids from the highest down and skips ids with a zero count as well as the
            // card already in the slot. For example, counts [2,0,5,1] with cardIndex 2 create
            // items for id 3 and then id 0.
            for (int i = DataManager.Get().DinosaurCardCount.Length - 1; i >= 0; i--)
            {
                if (DataManager.Get().DinosaurCardCount[i] != 0 && cardIndex != i)
                {
                    CardItemView cardItem = UIManager.Get().CreateView<CardItemView>(UI_Type_Enum.E_CardItem);
                    cardItem.transform.AddChild_ClearAll(switchpopuproot);
                    // Hands UpdateCard to each item as its callback, so choosing a card redraws
                    // this view.
                    cardItem.InitUI(slotIndex, i, true, UpdateCard, atk, def, speed, hp);
                    cardItems.Add(cardItem);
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
    /// Closes the switch list, then recomputes the power label and all three player cards from
    /// DataManager. The enemy side is left unchanged.
    /// </summary>
    private void UpdateCard(int selectedCardIndex)
    {
        switchpopup.SetActive(false);

        mypower.text = "战斗力:" + DataManager.Get().FightPower;

        for (int i = 0; i < mycard.Length; i++)
        {
            mycard[i].sprite = DataManager.Get().DinosaurDatas[DataManager.Get().DinosaurCardSlot[i]].Card;

            int atk = DataManager.Get().GetDinosaurAttack(DataManager.Get().DinosaurCardSlot[i]);
            int def = DataManager.Get().GetDinosaurDefence(DataManager.Get().DinosaurCardSlot[i]);
            int speed = DataManager.Get().GetDinosaurSpeed(DataManager.Get().DinosaurCardSlot[i]);
            int hp = DataManager.Get().GetDinosaurHp(DataManager.Get().DinosaurCardSlot[i]);

            string atkstring = atk.ToString();
            mycardatk[i].text = "";
            for (int j = 0; j < atkstring.Length; j++)
            {
                mycardatk[i].text += string.Format("<sprite={0}>", atkstring.Substring(j, 1));
            }

            string defstring = def.ToString();
            mycarddef[i].text = "";
            for (int j = 0; j < defstring.Length; j++)
            {
                mycarddef[i].text += string.Format("<sprite={0}>", defstring.Substring(j, 1));
            }

            string speedstring = speed.ToString();
            mycardspeed[i].text = "";
            for (int j = 0; j < speedstring.Length; j++)
            {
                mycardspeed[i].text += string.Format("<sprite={0}>", speedstring.Substring(j, 1));
            }

            string hpstring = hp.ToString();
            mycardhp[i].text = "";
            for (int j = 0; j < hpstring.Length; j++)
            {
                mycardhp[i].text += string.Format("<sprite={0}>", int.Parse(hpstring.Substring(j, 1)) + 10);
            }
            
            // Uses the same 10-or-more rule for the fury marker as OnInit.
            mycardfurymode[i].SetActive(DataManager.Get().DinosaurCardCount[DataManager.Get().DinosaurCardSlot[i]] >= 10);
            mycardcount[i].text = "x" + DataManager.Get().DinosaurCardCount[DataManager.Get().DinosaurCardSlot[i]];
        }
    }

    #region Guide
    /// <summary>
    /// Handles guide steps by GuideIndex. Steps 16 and 22 perform the best-slot assignment
    /// directly, with no reward video. Steps 17 and 23 start the game. Any other index does
    /// nothing.
    /// </summary>
    public void OnGuideNotifycation()
    {
        switch (DataManager.Get().GuideIndex)
        {
            case 16:
            case 22:
                DataManager.Get().GetBestSlot();
                UpdateCard(0);
                UINotify.Get().SendNotification(UIEvent.UpdateCard);
                FxManager.Get().SpawnFx(UIManager.Get().UIData.Fx_Tips, TipsType.TipsType_BestSlot);
                break;
            case 17:
            case 23:
                StartCoroutine(StartGame());
                break;
        }
    }

    #endregion
}
