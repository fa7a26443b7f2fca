/*
 * Drives the main menu screen: it caches its child widgets once, refreshes coin, card, button and
 * red-point state from DataManager when the view is initialised, and routes each button to a click
 * sound plus a UIManager view. The middle of the screen is a two-object card stack that cycles
 * through the player's owned dinosaur cards. UpdateCard fills both objects, and the pointer
 * handlers let the player swipe the top one away, after which it is refilled and reused
 * underneath. UpdateCard and OnPointerUp share handCardIndex, nextHandCardIndex and handleIndex,
 * so UpdateCard resets them whenever it rebuilds the card list. GuideIndex decides when the guide
 * view is opened or closed, and from 24 upward UpdateRedPoint may open panels automatically.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class MenuView : BaseView
{
    /// <summary>
    /// Each of the following arrays holds one entry per physical card object (index 0 is "card1",
    /// index 1 is "card2"), so the same index always refers to widgets on the same object.
    /// </summary>
    private NovaButton[] handleCard = new NovaButton[2];
    private Image[] handleCardIcon = new Image[2];
    private RectTransform[] handleCardRect = new RectTransform[2];
    private TextMeshProUGUI[] handleCardAtk = new TextMeshProUGUI[2];
    private TextMeshProUGUI[] handleCardDef = new TextMeshProUGUI[2];
    private TextMeshProUGUI[] handleCardSpeed = new TextMeshProUGUI[2];
    private TextMeshProUGUI[] handleCardHp = new TextMeshProUGUI[2];
    private Image[] slot = new Image[2];
    private GameObject[] furymode = new GameObject[2];

    /// <summary>
    /// Picks which of the two objects is on top and receives drags; OnPointerUp flips it on every
    /// successful swipe.
    /// </summary>
    private int handleIndex = 0; //0 or 1
    /// <summary>
    /// Pointer-down position in the local space of rect, used as the origin for measuring
    /// horizontal drag distance.
    /// </summary>
    private Vector2 hanldePos;
    /// <summary>
    /// Minimum horizontal drag, in rect local units, for a release to count as a swipe; shorter
    /// drags snap the card back.
    /// </summary>
    private float handleOffset = 100f;

    /// <summary>
    /// Positions in the handCard list (not dinosaur ids) of the card shown on top and of the one
    /// waiting underneath; nextHandCardIndex stays one ahead of handCardIndex, wrapping to 0.
    /// </summary>
    private int handCardIndex;
    private int nextHandCardIndex;
    /// <summary>
    /// Parallel lists: handCard holds dinosaur indices with a positive owned count, and
    /// handCardCount holds that count at the same position.
    /// </summary>
    private List<int> handCard = new List<int>();
    private List<int> handCardCount = new List<int>();

    private Image head;
    private Text coin;

    private RectTransform rect;
    private GameObject cardoverlap;
    private GameObject handldcard;

    private GameObject cardvalue;
    private Text cardcount;

    private Button lotterybtn;
    private GameObject lotterybtnredpoint;
    private Button signbtn;
    private GameObject signbtnredpoint;
    private Button dailyrewardbtn;
    private Button limitcardpackagebtn;
    private GameObject limitcardpackagebtnredpoint;
    private Button timelimitedbtn;
    private Button moregamesbtn;
    private Button privacybtn;
    private Button mapbtn;
    private Button cardpackagebtn;
    private GameObject cardpackagebtnredpoint;
    private Button battlebtn;
    private Button cardinventorybtn;
    private Button storebtn;

    private GameObject finger;

    /// <summary>
    /// Seconds without a held mouse button before the hint finger on the map button reappears.
    /// </summary>
    private float idleTime = 30f;
    private float idleTimer;

    /// <summary>
    /// forceOpen arms the automatic opening of panels in UpdateRedPoint; the navigation handlers
    /// re-arm it, and it is cleared once at least one panel has been opened.
    /// </summary>
    private List<int> forceOpenPanel = new List<int>();
    private bool forceOpen = true;

    /// <summary>
    /// Resolves every child widget by hierarchy path once; the later Update/UI methods assume all
    /// of these lookups succeeded.
    /// </summary>
    void Awake()
    {
        head = this.GetChildComponent<Image>("top/namebase/namebar/head");
        coin = this.GetChildComponent<Text>("top/goldbar/gold");

        rect = this.GetComponent<RectTransform>();

        cardoverlap = GetChild("mid/cards");
        handldcard = GetChild("mid/handle");

        handleCard[0] = this.GetChildComponent<NovaButton>("card1", handldcard, true);
        // Both card objects forward to the same three handlers, which act on handleIndex rather
        // than on the object that raised the event.
        handleCard[0].onPointDown = () => { OnPointerDown(); };
        handleCard[0].onPointPressed = () => { OnPointerPressed(); };
        handleCard[0].onPointUp = () => { OnPointerUp(); };
        handleCardIcon[0] = handleCard[0].GetComponent<Image>();
        handleCardRect[0] = handleCard[0].GetComponent<RectTransform>();
        handleCardAtk[0] = this.GetChildComponent<TextMeshProUGUI>("atk", handleCard[0].gameObject, true);
        handleCardDef[0] = this.GetChildComponent<TextMeshProUGUI>("def", handleCard[0].gameObject, true);
        handleCardSpeed[0] = this.GetChildComponent<TextMeshProUGUI>("speed", handleCard[0].gameObject, true);
        handleCardHp[0] = this.GetChildComponent<TextMeshProUGUI>("hp", handleCard[0].gameObject, true);
        slot[0] = this.GetChildComponent<Image>("slot", handleCard[0].gameObject, true);
        furymode[0] = GetChild("furymode", handleCard[0].gameObject, true);

        handleCard[1] = this.GetChildComponent<NovaButton>("card2", handldcard, true);
        handleCard[1].onPointDown = () => { OnPointerDown(); };
        handleCard[1].onPointPressed = () => { OnPointerPressed(); };
        handleCard[1].onPointUp = () => { OnPointerUp(); };
        handleCardIcon[1] = handleCard[1].GetComponent<Image>();
        handleCardRect[1] = handleCard[1].GetComponent<RectTransform>();
        handleCardAtk[1] = this.GetChildComponent<TextMeshProUGUI>("atk", handleCard[1].gameObject, true);
        handleCardDef[1] = this.GetChildComponent<TextMeshProUGUI>("def", handleCard[1].gameObject, true);
        handleCardSpeed[1] = this.GetChildComponent<TextMeshProUGUI>("speed", handleCard[1].gameObject, true);
        handleCardHp[1] = this.GetChildComponent<TextMeshProUGUI>("hp", handleCard[1].gameObject, true);
        slot[1] = this.GetChildComponent<Image>("slot", handleCard[1].gameObject, true);
        furymode[1] = GetChild("furymode", handleCard[1].gameObject, true);

        cardvalue = GetChild("mid/value");
        cardcount = this.GetChildComponent<Text>("count", cardvalue, true);

        lotterybtn = this.GetChildComponent<Button>("mid/lotterybtn");
        lotterybtn.onClick.AddListener(() =>
        {
            OpenLotteryPanel();
        });
        lotterybtnredpoint = GetChild("redpoint", lotterybtn.gameObject, true);
        signbtn = this.GetChildComponent<Button>("mid/signbtn");
        signbtn.onClick.AddListener(() =>
        {
            OpenSignInPanel();
        });
        signbtnredpoint = GetChild("redpoint", signbtn.gameObject, true);
        dailyrewardbtn = this.GetChildComponent<Button>("mid/dailyrewardbtn");
        dailyrewardbtn.onClick.AddListener(() =>
        {
            OpenDailyRewardPanel();
        });
        limitcardpackagebtn = this.GetChildComponent<Button>("mid/limitcardpackagebtn");
        limitcardpackagebtn.onClick.AddListener(() =>
        {
            OpenTimeLimitedPackagePanel();
        });
        limitcardpackagebtnredpoint = GetChild("redpoint", limitcardpackagebtn.gameObject, true);
        timelimitedbtn = this.GetChildComponent<Button>("mid/timelimitedbtn");
        timelimitedbtn.onClick.AddListener(() =>
        {
            OpenTimeLimitedGiftPanel();
        });
        moregamesbtn = this.GetChildComponent<Button>("mid/moregamesbtn");
        moregamesbtn.onClick.AddListener(() =>
        {
            MoreGames();
        });
        privacybtn = this.GetChildComponent<Button>("mid/privacybtn");
        privacybtn.onClick.AddListener(() =>
        {
            Privacy();
        });
        mapbtn = this.GetChildComponent<Button>("bottom/mapbtn");
        mapbtn.onClick.AddListener(() =>
        {
            OpenMapPanel();
        });
        finger = GetChild("finger", mapbtn.gameObject, true);
        cardpackagebtn = this.GetChildComponent<Button>("bottom/cardpackagebtn");
        cardpackagebtn.onClick.AddListener(() =>
        {
            OpenCardPackagePanel();
        });
        cardpackagebtnredpoint = GetChild("redpoint", cardpackagebtn.gameObject, true);
        battlebtn = this.GetChildComponent<Button>("bottom/battlebtn");
        battlebtn.onClick.AddListener(() =>
        {
            OpenBattlePanel();
        });
        cardinventorybtn = this.GetChildComponent<Button>("bottom/cardinventorybtn");
        cardinventorybtn.onClick.AddListener(() =>
        {
            OpenCardInventoryPanel();
        });
        storebtn = this.GetChildComponent<Button>("bottom/storebtn");
        storebtn.onClick.AddListener(() =>
        {
            OpenStorePanel();
        });
    }

    private void Update()
    {
        // Any held primary button counts as activity: it restarts the idle clock and hides the
        // hint finger.
        if(Input.GetMouseButton(0))
        {
            idleTimer = Time.time;
            finger.SetActive(false);
        }
        // The activeSelf check makes the finger turn on once per idle period instead of calling
        // SetActive every frame.
        if (Time.time - idleTimer >= idleTime && !finger.activeSelf)
        {
            finger.SetActive(true);
        }
    }

    protected override void ViewBind()
    {
        base.ViewBind();
        // typeof(...).Name gives the bare class name without namespace, so the action is
        // registered under the name "MenuViewAction".
        RegisterAction(typeof(MenuViewAction).Name);
    }
    protected override void OnInit()
    {
        // DataManager.Get().Head is used directly as an index into UI_Head, so it must lie within
        // that array's bounds.
        head.sprite = UIManager.Get().UIData.UI_Head[DataManager.Get().Head];

        // The "more games" button is shown only when the ad channel is ChannelType_Oppo and hidden
        // on every other channel.
        moregamesbtn.gameObject.SetActive(AdManager.Get().CurrentChannel == ChannelType.ChannelType_Oppo);
        privacybtn.gameObject.SetActive(true);

        UpdateCoin();
        UpdateCard();
        UpdateButton();
        UpdateRedPoint();

        // Guide step 0 opens the card package panel before the guide view; steps 6 and 14 open the
        // guide unconditionally, and step 20 only when GameManager is not already guiding.
        if (DataManager.Get().GuideIndex == 0)
        {
            OpenCardPackagePanel();
            UIManager.Get().CreateView(UI_Type_Enum.E_Guide);
        }
        else if(DataManager.Get().GuideIndex == 6 || DataManager.Get().GuideIndex ==14)
        {
            UIManager.Get().CreateView(UI_Type_Enum.E_Guide);
        }
        else if(DataManager.Get().GuideIndex == 20 && !GameManager.Get().IsGuiding)
        {
            UIManager.Get().CreateView(UI_Type_Enum.E_Guide);
        }

            // Starts the idle clock from initialisation, so the finger appears idleTime seconds
            // after the menu opens if nothing is pressed.
            idleTimer = Time.time;
    }

    public void UpdateCoin()
    {
        // "N0" formats with group separators and no decimals in the current culture, e.g. 1234567
        // becomes "1,234,567" under an English culture.
        coin.text = DataManager.Get().Coin.ToString("N0");
    }
    public void UpdateCard()
    {
        // Both lists are rebuilt from scratch so they always mirror the current DinosaurCardCount
        // array.
        handCard.Clear();
        handCardCount.Clear();
        // Scans from the highest dinosaur index down, so the stack lists higher-indexed dinosaurs
        // first; e.g. counts [2,0,5] yield handCard [2,0] and handCardCount [5,2].
        for (int i = DataManager.Get().DinosaurCardCount.Length - 1; i >= 0; i--)
        {
            if (DataManager.Get().DinosaurCardCount[i] <= 0) continue;
            handCard.Add(i);
            handCardCount.Add(DataManager.Get().DinosaurCardCount[i]);
            // Caps the stack at 16 distinct cards; any further owned cards at lower indices are
            // not listed.
            if (handCard.Count >= 16)
                break;
        }

        // The stack, its handle and the count label are shown only with three or more distinct
        // cards; with two or fewer they are hidden and the block below is skipped.
        cardoverlap.SetActive(handCard.Count > 2);
        handldcard.SetActive(handCard.Count > 2);
        cardvalue.SetActive(handCard.Count > 2);

        if (handCard.Count > 2)
        {
            // At this point handCardIndex 0 and nextHandCardIndex 1 also serve as object indices,
            // so list entry 0 fills object 0 (top) and entry 1 fills object 1 (underneath).
            handCardIndex = 0;
            nextHandCardIndex = 1;
            // The stack starts over: object 0 is the top card again and object 1 goes underneath.
            handleIndex = 0;
            handleCardRect[1].SetAsFirstSibling();

            handleCardIcon[handCardIndex].sprite = DataManager.Get().DinosaurDatas[handCard[handCardIndex]].Card;
            int attack = DataManager.Get().GetDinosaurAttack(handCard[handCardIndex]);
            int def = DataManager.Get().GetDinosaurDefence(handCard[handCardIndex]);
            int speed = DataManager.Get().GetDinosaurSpeed(handCard[handCardIndex]);
            int hp = DataManager.Get().GetDinosaurHp(handCard[handCardIndex]);
            string atk = attack.ToString();
            // Each stat is drawn as one TextMeshPro sprite tag per decimal digit, e.g. attack 25
            // becomes "<sprite=2><sprite=5>"; the text is cleared first because the loop appends.
            handleCardAtk[handCardIndex].text = "";
            for (int i = 0; i < atk.Length; i++)
            {
                handleCardAtk[handCardIndex].text += string.Format("<sprite={0}>", atk.Substring(i, 1));
            }
            string dfs = def.ToString();
            handleCardDef[handCardIndex].text = "";
            for (int i = 0; i < dfs.Length; i++)
            {
                handleCardDef[handCardIndex].text += string.Format("<sprite={0}>", dfs.Substring(i, 1));
            }
            string spd = speed.ToString();
            handleCardSpeed[handCardIndex].text = "";
            for (int i = 0; i < spd.Length; i++)
            {
                handleCardSpeed[handCardIndex].text += string.Format("<sprite={0}>", spd.Substring(i, 1));
            }
            string hps = hp.ToString();
            handleCardHp[handCardIndex].text = "";
            for (int i = 0; i < hps.Length; i++)
            {
                // HP digits are shifted by 10 into a separate sprite range, e.g. hp 37 becomes
                // "<sprite=13><sprite=17>"; int.Parse works here because each character of a
                // non-negative int's ToString is a digit.
                handleCardHp[handCardIndex].text += string.Format("<sprite={0}>", (int.Parse(hps.Substring(i, 1)) + 10));
            }

            handleCardIcon[nextHandCardIndex].sprite = DataManager.Get().DinosaurDatas[handCard[nextHandCardIndex]].Card;
            attack = DataManager.Get().GetDinosaurAttack(handCard[nextHandCardIndex]);
            def = DataManager.Get().GetDinosaurDefence(handCard[nextHandCardIndex]);
            speed = DataManager.Get().GetDinosaurSpeed(handCard[nextHandCardIndex]);
            hp = DataManager.Get().GetDinosaurHp(handCard[nextHandCardIndex]);
            atk = attack.ToString();
            handleCardAtk[nextHandCardIndex].text = "";
            for (int i = 0; i < atk.Length; i++)
            {
                handleCardAtk[nextHandCardIndex].text += string.Format("<sprite={0}>", atk.Substring(i, 1));
            }
            dfs = def.ToString();
            handleCardDef[nextHandCardIndex].text = "";
            for (int i = 0; i < dfs.Length; i++)
            {
                handleCardDef[nextHandCardIndex].text += string.Format("<sprite={0}>", dfs.Substring(i, 1));
            }
            spd = speed.ToString();
            handleCardSpeed[nextHandCardIndex].text = "";
            for (int i = 0; i < spd.Length; i++)
            {
                handleCardSpeed[nextHandCardIndex].text += string.Format("<sprite={0}>", spd.Substring(i, 1));
            }
            hps = hp.ToString();
            handleCardHp[nextHandCardIndex].text = "";
            for (int i = 0; i < hps.Length; i++)
            {
                handleCardHp[nextHandCardIndex].text += string.Format("<sprite={0}>", (int.Parse(hps.Substring(i, 1)) + 10));
            }

            // The count label always describes the top card, e.g. "x12" when 12 copies are owned.
            cardcount.text = "x" + handCardCount[handCardIndex];
            // A card present in DinosaurCardSlot shows the slot badge matching its position there;
            // IndexOf returns -1 when absent, which hides the badge and clears its sprite.
            int index = DataManager.Get().DinosaurCardSlot.IndexOf(handCard[handCardIndex]);
            slot[0].gameObject.SetActive(index != -1);
            slot[0].sprite = index == -1 ? null : UIManager.Get().UIData.UI_Card_Slot[index];
            slot[0].SetNativeSize();
            // The furymode marker shows once at least 10 copies of that card are owned.
            furymode[0].SetActive(handCardCount[handCardIndex] >= 10);

            index = DataManager.Get().DinosaurCardSlot.IndexOf(handCard[nextHandCardIndex]);
            slot[1].gameObject.SetActive(index != -1);
            slot[1].sprite = index == -1 ? null : UIManager.Get().UIData.UI_Card_Slot[index];
            slot[1].SetNativeSize();
            furymode[1].SetActive(handCardCount[nextHandCardIndex] >= 10);
        }

        // Raises refresh flags on DataManager for the prepare and card-inventory views, on every
        // call and whether or not the stack is shown.
        DataManager.Get().RefreshPrepareViewSwitchPopup = true;
        DataManager.Get().RefreshCardInventoryViewSwitchPopup = true;
    }
    public void UpdateButton()
    {
        // The daily reward button hides only when DailyRewardTime equals today's day of year and
        // DailyRewardTimes is at least 5; either a different day or fewer than 5 keeps it visible.
        dailyrewardbtn.gameObject.SetActive(DataManager.Get().DailyRewardTime != DateTime.Now.DayOfYear || DataManager.Get().DailyRewardTimes < 5);
        // The time-limited gift button appears once at least one hour has passed since
        // TimeLimitedGiftTime; it is re-evaluated only when this method is called.
        timelimitedbtn.gameObject.SetActive(DateTime.Now.Subtract(DataManager.Get().TimeLimitedGiftTime).TotalHours >= 1);
    }
    public void UpdateRedPoint()
    {
        lotterybtnredpoint.SetActive(DataManager.Get().LotteryTimes > 0);
        // The sign-in dot compares only the day of year, so it lights whenever the stored reward
        // day differs from today's.
        signbtnredpoint.SetActive(DataManager.Get().SignInRewardTime != DateTime.Now.DayOfYear);
        // Lights when any of the three time-limited packages is unclaimed and the accumulated
        // online time plus seconds since this app start has reached that package's unlock time; &&
        // binds tighter than ||, so each line is one package's test.
        limitcardpackagebtnredpoint.SetActive(!DataManager.Get().TimeLimitedPackageIsGained[0] && DataManager.Get().OnlineTotalTime + Time.realtimeSinceStartup >= DataManager.Get().TimeLimitedPackageUnlockTime[0] ||
            !DataManager.Get().TimeLimitedPackageIsGained[1] && DataManager.Get().OnlineTotalTime + Time.realtimeSinceStartup >= DataManager.Get().TimeLimitedPackageUnlockTime[1] ||
            !DataManager.Get().TimeLimitedPackageIsGained[2] && DataManager.Get().OnlineTotalTime + Time.realtimeSinceStartup >= DataManager.Get().TimeLimitedPackageUnlockTime[2]);
        // The card package dot lights at 100 coins or more.
        cardpackagebtnredpoint.SetActive(DataManager.Get().Coin >= 100);
        // Guide step 20 shows the guide; the automatic opening below runs only from step 24 onward
        // and only while forceOpen is set.
        if(DataManager.Get().GuideIndex == 20)
        {
            UINotify.Get().SendNotification(UIEvent.ShowGuide);
        }
        else if(DataManager.Get().GuideIndex >= 24 && forceOpen)
        {
            // Panels are gathered in a fixed order (sign-in, time-limited package, lottery) from
            // the red dots set just above, so this must run after those SetActive calls.
            forceOpenPanel.Clear();
            if (signbtnredpoint.activeSelf)
            {
                forceOpenPanel.Add(0);
            }
            if (limitcardpackagebtnredpoint.activeSelf)
            {
                forceOpenPanel.Add(1);
            }
            if (lotterybtnredpoint.activeSelf)
            {
                forceOpenPanel.Add(2);
            }
            for(int i = 0; i < forceOpenPanel.Count; i++)
            {
                switch (forceOpenPanel[i])
                {
                    case 0:
                        UIManager.Get().CreateView(UI_Type_Enum.E_SignIn);
                        break;
                    case 1:
                        UIManager.Get().CreateView(UI_Type_Enum.E_TimeLimitedPackage);
                        break;
                    case 2:
                        UIManager.Get().CreateView(UI_Type_Enum.E_Lottery);
                        break;
                    default:
                        break;
                }
                // Cleared inside the loop, so forceOpen stays set when no dot is lit and the check
                // repeats on the next call.
                forceOpen = false;
            }
        }
    }

    private void OnPointerDown()
    {
        // Stores the press point in the menu's local space through the UI camera, so drag
        // distances are measured in the same units as handleOffset.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, Input.mousePosition, UIManager.Get().UICamera, out hanldePos);
    }
    private void OnPointerPressed()
    {
        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, Input.mousePosition, UIManager.Get().UICamera, out pos);
        // Only the horizontal offset from the press point is applied and y is forced to 0, so the
        // top card slides sideways without moving vertically.
        handleCardRect[handleIndex].anchoredPosition = Vector2.right * (pos.x - hanldePos.x);
    }
    private void OnPointerUp()
    {
        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, Input.mousePosition, UIManager.Get().UICamera, out pos);
        // Example: a press at x=-40 released at x=80 gives a distance of 120, which meets the 100
        // threshold and swipes right (sign +1).
        if (Mathf.Abs(pos.x - hanldePos.x) >= handleOffset)
        {
            float sign = Mathf.Sign(pos.x - hanldePos.x);
            // Disabling the flying card keeps it from being grabbed again until its tween
            // completes.
            handleCard[handleIndex].interactable = false;
            // Moving it to first sibling draws it behind the other card, which becomes the new
            // top.
            handleCardRect[handleIndex].SetAsFirstSibling();
            handleCardRect[handleIndex].localEulerAngles = Vector3.up * 10f * sign;
            // Two chained tweens: fly out to ±1050 over 0.125s, then after a 0.125s delay slide
            // back to x=2 under the other card; these move localPosition, not anchoredPosition.
            handleCardRect[handleIndex].DOLocalMoveX(1050 * sign, 0.125f);
            // The callback must capture the swiped object's index because handleIndex is flipped
            // below before the tween finishes.
            int temp = handleIndex;
            handleCardRect[handleIndex].DOLocalMoveX(2, 0.125f).SetDelay(0.125f).OnComplete(() =>
            {
                handleCardRect[temp].localEulerAngles = Vector3.zero;
                handleCard[temp].interactable = true;

                // Both indices advance together and wrap at the list end; e.g. with 5 cards, 4 and
                // 0 become 0 and 1.
                handCardIndex++;
                if (handCardIndex == handCard.Count)
                {
                    handCardIndex = 0;
                }
                nextHandCardIndex++;
                if (nextHandCardIndex == handCard.Count)
                {
                    nextHandCardIndex = 0;
                }
                // The swiped object now lies underneath, so it is refilled with the card after the
                // new top rather than the top card itself.
                handleCardIcon[temp].sprite = DataManager.Get().DinosaurDatas[handCard[nextHandCardIndex]].Card;
                int attack = DataManager.Get().GetDinosaurAttack(handCard[nextHandCardIndex]);
                int def = DataManager.Get().GetDinosaurDefence(handCard[nextHandCardIndex]);
                int speed = DataManager.Get().GetDinosaurSpeed(handCard[nextHandCardIndex]);
                int hp = DataManager.Get().GetDinosaurHp(handCard[nextHandCardIndex]);
                string atk = attack.ToString();
                handleCardAtk[temp].text = "";
                for (int i = 0; i < atk.Length; i++)
                {
                    handleCardAtk[temp].text += string.Format("<sprite={0}>", atk.Substring(i, 1));
                }
                string dfs = def.ToString();
                handleCardDef[temp].text = "";
                for (int i = 0; i < dfs.Length; i++)
                {
                    handleCardDef[temp].text += string.Format("<sprite={0}>", dfs.Substring(i, 1));
                }
                string spd = speed.ToString();
                handleCardSpeed[temp].text = "";
                for (int i = 0; i < spd.Length; i++)
                {
                    handleCardSpeed[temp].text += string.Format("<sprite={0}>", spd.Substring(i, 1));
                }
                string hps = hp.ToString();
                handleCardHp[temp].text = "";
                for (int i = 0; i < hps.Length; i++)
                {
                    handleCardHp[temp].text += string.Format("<sprite={0}>", (int.Parse(hps.Substring(i, 1)) + 10));
                }

                int index = DataManager.Get().DinosaurCardSlot.IndexOf(handCard[nextHandCardIndex]);
                slot[temp].gameObject.SetActive(index != -1);
                slot[temp].sprite = index == -1 ? null : UIManager.Get().UIData.UI_Card_Slot[index];
                slot[temp].SetNativeSize();
                furymode[temp].SetActive(handCardCount[nextHandCardIndex] >= 10);
                // The count label moves on to the new top card only when the return tween
                // completes.
                cardcount.text = "x" + handCardCount[handCardIndex];
            });
            // Flips the top object straight away so drags during the animation act on the card now
            // in front, which is tweened back to x=0.
            handleIndex = handleIndex == 0 ? 1 : 0;
            handleCardRect[handleIndex].DOLocalMoveX(0, 0.15f);
        }
        else
        {
            // A drag shorter than handleOffset snaps the card back to its resting anchored
            // position.
            handleCardRect[handleIndex].anchoredPosition = Vector2.zero;
        }
    }

    private void OpenLotteryPanel()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        UIManager.Get().CreateView(UI_Type_Enum.E_Lottery);
        // At guide step 20 each of these navigation handlers also sends CloseGuide after creating
        // its view.
        if(DataManager.Get().GuideIndex == 20)
        {
            UINotify.Get().SendNotification(UIEvent.CloseGuide);
        }
    }

    private void OpenSignInPanel()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        UIManager.Get().CreateView(UI_Type_Enum.E_SignIn);
        if (DataManager.Get().GuideIndex == 20)
        {
            UINotify.Get().SendNotification(UIEvent.CloseGuide);
        }
    }

    private void OpenDailyRewardPanel()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        UIManager.Get().CreateView(UI_Type_Enum.E_DailyReward);
        if (DataManager.Get().GuideIndex == 20)
        {
            UINotify.Get().SendNotification(UIEvent.CloseGuide);
        }
    }

    private void OpenTimeLimitedPackagePanel()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        UIManager.Get().CreateView(UI_Type_Enum.E_TimeLimitedPackage);
        if (DataManager.Get().GuideIndex == 20)
        {
            UINotify.Get().SendNotification(UIEvent.CloseGuide);
        }
    }

    private void OpenTimeLimitedGiftPanel()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        UIManager.Get().CreateView(UI_Type_Enum.E_TimeLimitedGift);
        if (DataManager.Get().GuideIndex == 20)
        {
            UINotify.Get().SendNotification(UIEvent.CloseGuide);
        }
    }

    private void OpenMapPanel()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        // Navigating away re-arms forceOpen, so the next UpdateRedPoint call at guide step 24 or
        // later may open the reward panels again.
        forceOpen = true;
        UIManager.Get().CreateView(UI_Type_Enum.E_Map);
        if (DataManager.Get().GuideIndex == 20)
        {
            UINotify.Get().SendNotification(UIEvent.CloseGuide);
        }
    }

    private void OpenCardPackagePanel()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        forceOpen = true;
        UIManager.Get().CreateView(UI_Type_Enum.E_CardPackage);
        if (DataManager.Get().GuideIndex == 20)
        {
            UINotify.Get().SendNotification(UIEvent.CloseGuide);
        }
    }

    private void OpenBattlePanel()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        forceOpen = true;
        // The battle handler re-arms forceOpen but, unlike the other navigation handlers, sends no
        // CloseGuide.
        UIManager.Get().CreateView(UI_Type_Enum.E_Battle);
    }

    private void OpenCardInventoryPanel()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        forceOpen = true;
        UIManager.Get().CreateView(UI_Type_Enum.E_CardInventory); 
        if (DataManager.Get().GuideIndex == 20)
        {
            UINotify.Get().SendNotification(UIEvent.CloseGuide);
        }
    }

    private void OpenStorePanel()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        forceOpen = true;
        UIManager.Get().CreateView(UI_Type_Enum.E_Store);
        if (DataManager.Get().GuideIndex == 20)
        {
            UINotify.Get().SendNotification(UIEvent.CloseGuide);
        }
    }

    private void MoreGames()
    {
        AdManager.Get().MoreGames();
    }

    private void Privacy()
    {
        // Loads the privacy panel prefab from Resources by name and instantiates a new copy on
        // every click.
        UnityEngine.Object.Instantiate(Resources.Load("prefab_ui_privacypanel"));
    }
}
