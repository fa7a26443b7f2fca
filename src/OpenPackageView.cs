/*
 * Runs a staged pack-opening screen. OpenPackage loads the pack art and card ids and briefly locks
 * input. A vertical drag in Update then plays the open animation, and UpdateCard reveals the cards
 * one at a time while adding each to the saved card counts. Clicks go through NextCard to Step3,
 * which reveals the next card or, after the last one, shows a summary list of the cards kept. A
 * popup sells surplus copies of the current card for coins and then also advances. stepIndex and
 * blockInput are the shared state that gates the drag, NextCard and the opening of the popup.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OpenPackageView : BaseView
{
    private GameObject root;
    private Animator animator;
    private Image packagebg;
    private Image packagepiece;

    private Image card;
    private TextMeshProUGUI atk;
    private TextMeshProUGUI def;
    private TextMeshProUGUI speed;
    private TextMeshProUGUI hp;
    private Text num;
    private Text count;

    private Button recyclebtn;
    private Button confirmbtn;

    private GameObject popup;
    private Text cardcount;
    private Text cardprice;
    private Button addbtn;
    private Button reducebtn;
    private Text recyclecount;
    private Button popuprecyclebtn;
    private Button popupadrecyclebtn;
    private Button popupclosebtn;

    private GameObject list;
    private DOTweenAnimation listAnim;
    /// <summary>
    /// Eight fixed slots. Awake fills one per child of the list's cards object, and OpenPackage and
    /// Step3 index them by card position, so a pack needs no more cards than there are filled
    /// slots.
    /// </summary>
    private Image[] cards = new Image[8];
    private TextMeshProUGUI[] atks = new TextMeshProUGUI[8];
    private TextMeshProUGUI[] defs = new TextMeshProUGUI[8];
    private TextMeshProUGUI[] speeds = new TextMeshProUGUI[8];
    private TextMeshProUGUI[] hps = new TextMeshProUGUI[8];
    private Button listconfirmbtn;

    /// <summary>
    /// The pack in reveal order, left unchanged here. tempCardId starts as a copy and loses one
    /// entry per recycle, so the summary shows only the cards kept.
    /// </summary>
    private int[] cardId;
    private List<int> tempCardId = new List<int>();
    private int cardIndex;
    /// <summary>
    /// Copies owned before the current card was added. Because it also caps the recycle count, a
    /// recycle leaves at least the newly added copy.
    /// </summary>
    private int curCardCount;
    private int curRecycleCount;
    /// <summary>
    /// Unit price after OpenPopupPanel, or unit price times curRecycleCount after
    /// ModifyRecycleCount.
    /// </summary>
    private int curCardPrice;
    /// <summary>
    /// 0 waits for the drag, 1 reveals cards one by one, and 2 shows the summary list, where
    /// neither Update branch acts.
    /// </summary>
    private int stepIndex;
    private bool blockInput;
    /// <summary>
    /// Vertical drag distance, in screen pixels, needed to open the pack.
    /// </summary>
    private float minGestureDistance = 150f;
    private Vector3 lastPos;

    void Awake()
    {
        root = GetChild("root");
        animator = root.GetComponent<Animator>();
        packagebg = GetChildComponent<Image>("pack", root);
        packagepiece = GetChildComponent<Image>("piece1/pack", root, false);
        card = GetChildComponent<Image>("card1", root);
        atk = GetChildComponent<TextMeshProUGUI>("atk", card.gameObject);
        def = GetChildComponent<TextMeshProUGUI>("def", card.gameObject);
        speed = GetChildComponent<TextMeshProUGUI>("speed", card.gameObject);
        hp = GetChildComponent<TextMeshProUGUI>("hp", card.gameObject);
        num = GetChildComponent<Text>("num", root);
        count = GetChildComponent<Text>("count", root);

        recyclebtn = GetChildComponent<Button>("btn", root);
        recyclebtn.onClick.AddListener(() =>
        {
            OpenPopupPanel();
        });
        confirmbtn = GetChildComponent<Button>("mask", root);
        confirmbtn.onClick.AddListener(() =>
        {
            NextCard();
        });

        popup = GetChild("popup");
        cardcount = GetChildComponent<Text>("count", popup);
        cardprice = GetChildComponent<Text>("price", popup);
        addbtn = GetChildComponent<Button>("addbtn", popup);
        addbtn.onClick.AddListener(() =>
        {
            ModifyRecycleCount(1);
        });
        reducebtn = GetChildComponent<Button>("reducebtn", popup);
        reducebtn.onClick.AddListener(() =>
        {
            ModifyRecycleCount(-1);
        });
        recyclecount = GetChildComponent<Text>("recyclecount", popup);
        popuprecyclebtn = GetChildComponent<Button>("recyclebtn", popup);
        popuprecyclebtn.onClick.AddListener(() =>
        {
            Recycle(1);
        });
        popupadrecyclebtn = GetChildComponent<Button>("adrecyclebtn", popup);
        popupadrecyclebtn.onClick.AddListener(() =>
        {
            // The ad button pays double, because Recycle(2) is called only from the reward-video
            // callback.
            AdManager.Get().PlayRewardVideo(() =>
            {
                Recycle(2);
            });
        });
        popupclosebtn = GetChildComponent<Button>("closebtn", popup);
        popupclosebtn.onClick.AddListener(() =>
        {
            ClosePopupPanel();
        });

        list = GetChild("list");
        listAnim = list.GetComponent<DOTweenAnimation>();
        Transform cardParent = GetChild("cards", list).transform;
        // Each child of the cards object fills one slot and supplies its four stat labels.
        for (int i = 0; i < cardParent.childCount; i++)
        {
            cards[i] = cardParent.GetChild(i).GetComponent<Image>();
            atks[i] = GetChildComponent<TextMeshProUGUI>("atk", cards[i].gameObject);
            defs[i] = GetChildComponent<TextMeshProUGUI>("def", cards[i].gameObject);
            speeds[i] = GetChildComponent<TextMeshProUGUI>("speed", cards[i].gameObject);
            hps[i] = GetChildComponent<TextMeshProUGUI>("hp", cards[i].gameObject);
        }
        listconfirmbtn = GetChildComponent<Button>("confirmbtn", list);
        listconfirmbtn.onClick.AddListener(() =>
        {
            // Closes the view from the summary list.
            Destroy();
        });
    }

    void Update()
    {
        // While the intro wait, the open animation or a card reveal is running, touches are
        // ignored.
        if (blockInput)
        {
            return;
        }
        if (stepIndex == 0)
        {
            if (Input.GetMouseButtonDown(0))
            {
                lastPos = Input.mousePosition;
            }
            // Only vertical movement from the press point counts. For example, pressing at y=200
            // and holding at y=360 gives 160 > 150. Step2 sets stepIndex and blockInput before its
            // first yield, so this starts it only once.
            if (Input.GetMouseButton(0) && Mathf.Abs((Input.mousePosition - lastPos).y) > minGestureDistance)
            {
                StartCoroutine(Step2());
            }
        }
        else if (stepIndex == 1)
        {
            // In guide step 4, a click anywhere advances, not only on the mask button.
            if (DataManager.Get().GuideIndex == 4)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    NextCard();
                }
            }
        }
    }

    protected override void ViewBind()
    {
        base.ViewBind();
        RegisterAction(typeof(OpenPackageViewAction).Name); 
    }

    public void OpenPackage(int packageIndex, int[] cardId)
    {
        this.cardId = cardId;
        // The copy is rebuilt for each pack so that recycles from a previous pack do not carry
        // over.
        tempCardId.Clear();
        tempCardId.AddRange(cardId);
        cardIndex = 0;
        packagebg.sprite = UIManager.Get().UIData.UI_Package_Bg[packageIndex];
        packagepiece.sprite = UIManager.Get().UIData.UI_Package_Piece[packageIndex];
        // Only the slots this pack uses are shrunk to zero, so Step3 can scale them up in turn.
        for (int i = 0; i < cardId.Length; i++)
        {
            cards[i].transform.localScale = Vector3.zero;
        }
        card.sprite = UIManager.Get().UIData.UI_CardBack;
        root.SetActive(true);
        list.SetActive(false);
        StartCoroutine(Step1());
    }

    IEnumerator Step1()
    {
        stepIndex = 0;
        // A 0.6 s lock so that a touch already under way cannot open the pack at once.
        blockInput = true;
        yield return new WaitForSeconds(0.6f);
        blockInput = false;
    }

    IEnumerator Step2()
    {
        if (DataManager.Get().GuideIndex == 2)
        {
            UINotify.Get().SendNotification(UIEvent.OnGuideNotifycation);
        }
        animator.SetTrigger("open");
        stepIndex = 1;
        blockInput = true;     
        // Waits for the open animation. blockInput stays true until UpdateCard clears it at the
        // end of the first reveal.
        yield return new WaitForSeconds(2f);
        StartCoroutine(UpdateCard());
    }

    void Step3()
    {
        // After the last card, the summary is shown instead of advancing cardIndex.
        if (cardIndex == cardId.Length - 1)
        {
            if (DataManager.Get().GuideIndex == 4)
            {
                UINotify.Get().SendNotification(UIEvent.OnGuideNotifycation);
            }
            stepIndex = 2;
            root.SetActive(false);
            list.SetActive(true);
            listAnim.DORestart(false);
            // Iterates the kept cards, so after a recycle the later cards move up one slot.
            for (int i = 0; i < tempCardId.Count; i++)
            {
                cards[i].sprite = DataManager.Get().DinosaurDatas[tempCardId[i]].Card;

                string atkStr = DataManager.Get().GetOriginalDinosaurAttack(tempCardId[i]).ToString();
                atks[i].text = "";
                for (int j = 0; j < atkStr.Length; j++)
                {
                    // Each decimal digit becomes one TextMeshPro sprite tag. For example, 37
                    // becomes "<sprite=3><sprite=7>".
                    atks[i].text += string.Format("<sprite={0}>", atkStr.Substring(j, 1));
                }
                string defStr = DataManager.Get().GetOriginalDinosaurDefence(tempCardId[i]).ToString();
                defs[i].text = "";
                for (int j = 0; j < defStr.Length; j++)
                {
                    defs[i].text += string.Format("<sprite={0}>", defStr.Substring(j, 1));
                }
                string speedStr = DataManager.Get().GetOriginalDinosaurSpeed(tempCardId[i]).ToString();
                speeds[i].text = "";
                for (int j = 0; j < speedStr.Length; j++)
                {
                    speeds[i].text += string.Format("<sprite={0}>", speedStr.Substring(j, 1));
                }
                string hpStr = DataManager.Get().GetOriginalDinosaurHp(tempCardId[i]).ToString();
                hps[i].text = "";
                for (int j = 0; j < hpStr.Length; j++)
                {
                    // Hp digits use sprite indices 10 to 19 instead of 0 to 9. For example, 25
                    // becomes "<sprite=12><sprite=15>".
                    hps[i].text += string.Format("<sprite={0}>", int.Parse(hpStr.Substring(j, 1)) + 10);
                }

                // The delay is 0.275 + 0.15·i s. Slot 0 grows after 0.275 s and slot 3 after 0.725
                // s, which staggers the pop-in.
                cards[i].transform.DOScale(Vector3.one, 0.15f).SetDelay(0.35f + 0.15f * i - 0.075f);
            }
        }
        else
        {
            cardIndex++;
            // Locked until the next UpdateCard finishes, so double clicks cannot skip a card.
            blockInput = true;
            StartCoroutine(UpdateCard());
        }
    }

    void NextCard()
    {
        // Works only during the reveal stage and only after the current card has finished showing.
        if (stepIndex != 1 || blockInput)
        {
            return;
        }
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        Step3();
    }

    void OpenPopupPanel()
    {
        // Like NextCard, recycling waits until the current card has finished animating.
        if (blockInput)
        {
            return;
        }
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        popup.SetActive(true);
        curRecycleCount = 1;
        cardcount.text = curCardCount + "张";
        // The recycle price table is indexed from zero, so quality 1 reads entry 0.
        curCardPrice = DataManager.Get().DinosaurRecyclePrice[DataManager.Get().DinosaurDatas[cardId[cardIndex]].QualityNumber - 1];
        cardprice.text = curCardPrice.ToString("N0");
        recyclecount.text = curRecycleCount.ToString();
    }

    void ClosePopupPanel()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        popup.SetActive(false);
    }

    void ModifyRecycleCount(int number)
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        // Keeps the count between 1 and curCardCount. For example, with curCardCount 3 the count
        // stays within 1 to 3, and extra presses only play the click.
        if ((number == -1 && curRecycleCount == 1) || (number == 1 && curRecycleCount == curCardCount))
        {
            return;
        }
        curRecycleCount += number;
        curCardPrice = DataManager.Get().DinosaurRecyclePrice[DataManager.Get().DinosaurDatas[cardId[cardIndex]].QualityNumber - 1] * curRecycleCount;
        cardprice.text = curCardPrice.ToString("N0");
        recyclecount.text = curRecycleCount.ToString();
    }

    void Recycle(int times)
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        ClosePopupPanel();
        // curCardPrice already includes the chosen count, and times doubles it for the ad path.
        DataManager.Get().Coin += curCardPrice * times;
        ES3.Save("Coin", DataManager.Get().Coin);
        UINotify.Get().SendNotification(UIEvent.UpdateCoin);
        // Removes the recycled copies from the count that UpdateCard has just raised and saved.
        DataManager.Get().DinosaurCardCount[cardId[cardIndex]]  -= curRecycleCount;
        ES3.Save("DinosaurCardCount", DataManager.Get().DinosaurCardCount);
        // Removes only the first matching id, so a duplicate of this card elsewhere in the pack
        // still appears in the summary.
        tempCardId.Remove(cardId[cardIndex]);
        // Recycling also moves on to the next card, or to the summary after the last one.
        Step3();
    }

    IEnumerator UpdateCard()
    {
        // Cards of quality above 4 get the dinosaur cry and the special trigger. They show the card
        // back first and switch to the face after 0.75 s, with a further 0.25 s hold. Other cards
        // show their face at once and unblock after 0.333 s.
        SoundManager.Get().PlaySound(DataManager.Get().DinosaurDatas[cardId[cardIndex]].QualityNumber > 4 ? Audio_Type_Enum.Audio_Type_DragonCry : Audio_Type_Enum.Audio_Type_None);
        animator.SetTrigger(DataManager.Get().DinosaurDatas[cardId[cardIndex]].QualityNumber > 4 ? "showup_speical" : "showup_normal");
        card.sprite = DataManager.Get().DinosaurDatas[cardId[cardIndex]].QualityNumber > 4 ? UIManager.Get().UIData.UI_CardBack : DataManager.Get().DinosaurDatas[cardId[cardIndex]].Card;
        if (DataManager.Get().DinosaurDatas[cardId[cardIndex]].QualityNumber <= 4)
        {
            UpdateCardProperty();
        }

        // Shows the one-based position of the card in the pack.
        num.text = string.Format("第{0}张", cardIndex + 1);
        // Read before the increment below, so this count excludes the card being revealed.
        curCardCount = DataManager.Get().DinosaurCardCount[cardId[cardIndex]];
        bool isInSlot = DataManager.Get().DinosaurCardSlot.Contains(cardId[cardIndex]);
        // Cards in DinosaurCardSlot cannot be recycled, and the button needs more than one prior
        // copy.
        recyclebtn.gameObject.SetActive(!isInSlot && curCardCount > 1);
        // Every revealed card is added to the saved counts at once, whether or not it is recycled
        // later.
        DataManager.Get().DinosaurCardCount[cardId[cardIndex]]++;
        ES3.Save("DinosaurCardCount", DataManager.Get().DinosaurCardCount);
        // At 10 or more copies, only the count is shown. Below 10, the text also shows how many
        // copies are still needed to reach 10 (for example, 7 gives 3). Both forms add a line for
        // slotted cards.
        count.text = curCardCount >= 10 ? string.Format("当前卡牌数量：{0}张。{1}", curCardCount, isInSlot ? "\n无法回收上阵卡牌。" : "") : string.Format("当前卡牌数量：{0}张，距离狂暴模式还差{1}张。{2}", curCardCount, 10 - curCardCount, isInSlot ? "\n无法回收上阵卡牌。" : "");

        // This is the 0.75 s or 0.333 s delay of the comment above.
        yield return new WaitForSeconds(DataManager.Get().DinosaurDatas[cardId[cardIndex]].QualityNumber > 4 ? 0.75f : 0.333f);
        card.sprite = DataManager.Get().DinosaurDatas[cardId[cardIndex]].Card;
        if (DataManager.Get().DinosaurDatas[cardId[cardIndex]].QualityNumber > 4)
        {
            UpdateCardProperty();
        }
        yield return new WaitForSeconds(DataManager.Get().DinosaurDatas[cardId[cardIndex]].QualityNumber > 4 ? 0.25f : 0f);

        blockInput = false;
    }

    /// <summary>
    /// Writes the four stats of the current card onto the large card, using the same
    /// digit-to-sprite encoding as Step3.
    /// </summary>
    private void UpdateCardProperty()
    {
            string atkStr = DataManager.Get().GetOriginalDinosaurAttack(cardId[cardIndex]).ToString();
            atk.text = "";
            for (int j = 0; j < atkStr.Length; j++)
            {
                atk.text += string.Format("<sprite={0}>", atkStr.Substring(j, 1));
            }
            string defStr = DataManager.Get().GetOriginalDinosaurDefence(cardId[cardIndex]).ToString();
            def.text = "";
            for (int j = 0; j < defStr.Length; j++)
            {
                def.text += string.Format("<sprite={0}>", defStr.Substring(j, 1));
            }
            string speedStr = DataManager.Get().GetOriginalDinosaurSpeed(cardId[cardIndex]).ToString();
            speed.text = "";
            for (int j = 0; j < speedStr.Length; j++)
            {
                speed.text += string.Format("<sprite={0}>", speedStr.Substring(j, 1));
            }
            string hpStr = DataManager.Get().GetOriginalDinosaurHp(cardId[cardIndex]).ToString();
            hp.text = "";
            for (int j = 0; j < hpStr.Length; j++)
            {
                hp.text += string.Format("<sprite={0}>", int.Parse(hpStr.Substring(j, 1)) + 10);
            }
    }

    public void OnGuideNotifycation()
    {
        // Guide step 3 advances by calling Step3 directly, which skips the checks in NextCard.
        // Guide step 4 closes the view only once the summary list is showing.
        switch (DataManager.Get().GuideIndex)
        {
            case 3:
                Step3();
                break;
            case 4:
                if (stepIndex == 2)
                {
                    Destroy();
                }
                break;
        }
    }
}
