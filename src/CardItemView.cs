/*
 * Shows one dinosaur card in a card list. Awake caches the child widgets and wires the card and
 * reward buttons. InitUI then fills the sprite, stats, owned count, slot badge, lock and reward
 * state from DataManager for one card index. When the item is built for slot switching, it also
 * shows how each stat differs from the compare values passed in. Select writes the card into the
 * chosen slot, saves the slot list and broadcasts UpdateCard. UpdateState filters visibility by
 * quality, and UpdateCount refreshes stats and count in place. All three rely on the card index
 * that InitUI stores, so InitUI must run first.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CardItemView : BaseView
{
    private Image card;
    private GameObject property;
    private Text atkdelta;
    private Text defdelta;
    private Text speeddelta;
    private Text hpdelta;

    private TextMeshProUGUI atk;
    private TextMeshProUGUI def;
    private TextMeshProUGUI speed;
    private TextMeshProUGUI hp;
    private Text count;
    private Button selectbtn;
    private Image slot;
    private GameObject lockobj;
    private GameObject furymode;
    private Button reward;

    private int slotIndex;
    private int cardIndex;
    /// <summary>
    /// Copied from requaireProperty in InitUI. When true, Select performs a slot swap and the stat
    /// deltas are shown.
    /// </summary>
    private bool isSwitchSlot;
    private Action<int> onSelect;
    /// <summary>
    /// Quality number of the shown card, compared against the filter passed to UpdateState.
    /// </summary>
    private int quality;
    /// <summary>
    /// Owned copies, cached by InitUI and UpdateCount. Zero makes Select return early and shows the
    /// lock.
    /// </summary>
    private int cardCount;

    private void Awake()
    {
        card = this.GetChildComponent<Image>("card");
        property = GetChild("property");
        // The delta labels are looked up under property and share the names atk/def/speed/hp with
        // the stat labels below, which are looked up without that parent.
        atkdelta = this.GetChildComponent<Text>("atk", property);
        defdelta = this.GetChildComponent<Text>("def", property);
        speeddelta = this.GetChildComponent<Text>("speed", property);
        hpdelta = this.GetChildComponent<Text>("hp", property);
        atk = this.GetChildComponent<TextMeshProUGUI>("atk");
        def = this.GetChildComponent<TextMeshProUGUI>("def");
        speed = this.GetChildComponent<TextMeshProUGUI>("speed");
        hp = this.GetChildComponent<TextMeshProUGUI>("hp");
        count = this.GetChildComponent<Text>("count");
        // The card image doubles as the select button, so the Button must sit on the same object
        // as the card Image.
        selectbtn = card.GetComponent<Button>();
        selectbtn.onClick.AddListener(() =>
        {
            Select();
        });
        slot = this.GetChildComponent<Image>("slot");
        lockobj = GetChild("lock");
        furymode = GetChild("furymode");
        // The listener is attached once here; InitUI only toggles the reward button's visibility.
        reward = this.GetChildComponent<Button>("reward", false);
        reward.onClick.AddListener(() =>
        {
            UnlockReward();
        });
    }

    /// <summary>
    /// The compare values default to zero, so if they are omitted each delta equals the card's own
    /// stat.
    /// </summary>
    public void InitUI(int slotIndex, int cardIndex, bool requaireProperty, Action<int> onSelect, int compareAtk = 0, int compareDef = 0, int compareSpeed = 0, int compareHp = 0)
    {
        this.slotIndex = slotIndex;
        this.cardIndex = cardIndex;
        this.onSelect = onSelect;
        card.sprite = DataManager.Get().DinosaurDatas[cardIndex].Card;
        quality = DataManager.Get().DinosaurDatas[cardIndex].QualityNumber;
        isSwitchSlot = requaireProperty;
        int atkNumber = DataManager.Get().GetDinosaurAttack(cardIndex);
        int defNumber = DataManager.Get().GetDinosaurDefence(cardIndex);
        int speedNumber = DataManager.Get().GetDinosaurSpeed(cardIndex);
        int hpNumber = DataManager.Get().GetDinosaurHp(cardIndex);
        // In switch mode each stat shows the difference from the compared card. For example,
        // attack 120 against compareAtk 95 prints 25 with an up arrow in the greater colour, 80
        // against 95 prints 15 with a down arrow, and equal values print 0 in white.
        if (requaireProperty)
        {
            property.SetActive(true);
            int atkValue = atkNumber - compareAtk;
            if (atkValue > 0)
            {
                atkdelta.text = string.Format("攻击 {0} {1}", atkValue, "▲");
                atkdelta.color = UIConstants.Color_Power_Greater;
            }
            else if (atkValue == 0)
            {
                atkdelta.text = "攻击 0 ";
                atkdelta.color = Color.white;
            }
            else
            {
                atkdelta.text = string.Format("攻击 {0} {1}", -atkValue, "▼");
                atkdelta.color = UIConstants.Color_Power_Lower;
            }
            int defValue = defNumber - compareDef;
            if (defValue > 0)
            {
                defdelta.text = string.Format("防御 {0} {1}", defValue, "▲");
                defdelta.color = UIConstants.Color_Power_Greater;
            }
            else if (defValue == 0)
            {
                defdelta.text = "防御 0 ";
                defdelta.color = Color.white;
            }
            else
            {
                defdelta.text = string.Format("防御 {0} {1}", -defValue, "▼");
                defdelta.color = UIConstants.Color_Power_Lower;
            }
            int speedValue = speedNumber - compareSpeed;
            if (speedValue > 0)
            {
                speeddelta.text = string.Format("速度 {0} {1}", speedValue, "▲");
                speeddelta.color = UIConstants.Color_Power_Greater;
            }
            else if (speedValue == 0)
            {
                speeddelta.text = "速度 0 ";
                speeddelta.color = Color.white;
            }
            else
            {
                speeddelta.text = string.Format("速度 {0} {1}", -speedValue, "▼");
                speeddelta.color = UIConstants.Color_Power_Lower;
            }
            int hpValue = hpNumber - compareHp;
            if (hpValue > 0)
            {
                hpdelta.text = string.Format("血量 {0} {1}", hpValue, "▲");
                hpdelta.color = UIConstants.Color_Power_Greater;
            }
            else if (hpValue == 0)
            {
                hpdelta.text = "血量 0 ";
                hpdelta.color = Color.white;
            }
            else
            {
                hpdelta.text = string.Format("血量 {0} {1}", -hpValue, "▼");
                hpdelta.color = UIConstants.Color_Power_Lower;
            }
            // The one-off reward button is never offered while picking a slot.
            reward.gameObject.SetActive(false);
        }
        else
        {
            property.SetActive(false);
            // The reward is offered only when the card is owned and its unlock reward has not been
            // claimed yet.
            reward.gameObject.SetActive(DataManager.Get().DinosaurCardCount[cardIndex] > 0 && !DataManager.Get().DinosaurCardUnlockReward[cardIndex]);
        }
        // Each digit becomes a TextMeshPro sprite tag, so attack 305 becomes
        // <sprite=3><sprite=0><sprite=5>.
        string atkStr = atkNumber.ToString();
        atk.text = "";
        for (int i = 0; i < atkStr.Length; i++)
        {
            atk.text += string.Format("<sprite={0}>", atkStr.Substring(i, 1));
        }

        string defStr = defNumber.ToString();
        def.text = "";
        for (int i = 0; i < defStr.Length; i++)
        {
            def.text += string.Format("<sprite={0}>", defStr.Substring(i, 1));
        }

        string speedStr = speedNumber.ToString();
        speed.text = "";
        for (int i = 0; i < speedStr.Length; i++)
        {
            speed.text += string.Format("<sprite={0}>", speedStr.Substring(i, 1));
        }

        string hpStr = hpNumber.ToString();
        hp.text = "";
        for (int i = 0; i < hpStr.Length; i++)
        {
            // HP digits use sprite indices shifted by 10, so HP 42 becomes <sprite=14><sprite=12>.
            hp.text += string.Format("<sprite={0}>", (int.Parse(hpStr.Substring(i, 1)) + 10));
        }

        cardCount = DataManager.Get().DinosaurCardCount[cardIndex];
        count.text = "x" + cardCount;
        count.gameObject.SetActive(cardCount != 0);
        // The card's position in the slot list picks the slot badge sprite. A result of -1 means
        // the card is not slotted, so the badge is hidden and its sprite cleared.
        int index = DataManager.Get().DinosaurCardSlot.IndexOf(cardIndex);
        slot.gameObject.SetActive(index != -1);
        slot.sprite = index == -1 ? null : UIManager.Get().UIData.UI_Card_Slot[index];
        slot.SetNativeSize();
        lockobj.SetActive(cardCount == 0);
        // The fury mode marker appears once ten or more copies are owned.
        furymode.SetActive(DataManager.Get().DinosaurCardCount[cardIndex] >= 10);
    }

    /// <summary>
    /// In switch mode the card goes into slotIndex. If it already sat in another slot, that slot
    /// receives the card previously in slotIndex, so the card is not listed twice. For example,
    /// slots [3,5,7] with slotIndex 0 and card 7 become [7,5,3].
    /// </summary>
    public void Select()
    {
        if (cardCount == 0)
        {
            return;
        }
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        if (isSwitchSlot)
        {
            int fromIndex = DataManager.Get().DinosaurCardSlot.IndexOf(cardIndex);
            if (fromIndex != -1)
            {
                DataManager.Get().DinosaurCardSlot[fromIndex] = DataManager.Get().DinosaurCardSlot[slotIndex];
            }
            DataManager.Get().DinosaurCardSlot[slotIndex] = cardIndex;
            // The slot list is saved with ES3 after each change, then DataManager.UpdateSlot is
            // called.
            ES3.Save("DinosaurCardSlot", DataManager.Get().DinosaurCardSlot);
            DataManager.Get().UpdateSlot();
        }
        // The callback and the UpdateCard notification fire in both modes, after any slot change.
        onSelect?.Invoke(cardIndex);
        UINotify.Get().SendNotification(UIEvent.UpdateCard);
    }

    /// <summary>
    /// A quality of 0 matches every card. Cards already in a slot are hidden whatever the filter,
    /// so filter 2 shows only unslotted cards whose quality number is 2.
    /// </summary>
    public void UpdateState(int quality)
    {
        gameObject.SetActive((quality == 0 || this.quality == quality) && !DataManager.Get().DinosaurCardSlot.Contains(cardIndex));
    }

    /// <summary>
    /// Refreshes the stat digits, count and lock for the stored card index, using the same
    /// formatting as InitUI. The slot badge, fury marker, reward button and deltas are left as
    /// InitUI set them.
    /// </summary>
    public void UpdateCount()
    {
        int atkNumber = DataManager.Get().GetDinosaurAttack(cardIndex);
        int defNumber = DataManager.Get().GetDinosaurDefence(cardIndex);
        int speedNumber = DataManager.Get().GetDinosaurSpeed(cardIndex);
        int hpNumber = DataManager.Get().GetDinosaurHp(cardIndex);
        string atkStr = atkNumber.ToString();
        atk.text = "";
        for (int i = 0; i < atkStr.Length; i++)
        {
            atk.text += string.Format("<sprite={0}>", atkStr.Substring(i, 1));
        }

        string defStr = defNumber.ToString();
        def.text = "";
        for (int i = 0; i < defStr.Length; i++)
        {
            def.text += string.Format("<sprite={0}>", defStr.Substring(i, 1));
        }

        string speedStr = speedNumber.ToString();
        speed.text = "";
        for (int i = 0; i < speedStr.Length; i++)
        {
            speed.text += string.Format("<sprite={0}>", speedStr.Substring(i, 1));
        }

        string hpStr = hpNumber.ToString();
        hp.text = "";
        for (int i = 0; i < hpStr.Length; i++)
        {
            hp.text += string.Format("<sprite={0}>", (int.Parse(hpStr.Substring(i, 1)) + 10));
        }

        cardCount = DataManager.Get().DinosaurCardCount[cardIndex];
        count.text = "x" + cardCount;
        count.gameObject.SetActive(cardCount != 0);
        lockobj.SetActive(cardCount == 0);
    }

    /// <summary>
    /// Pays 10 coins and saves them, plays the reward effect, hides the button and saves the
    /// claimed flag, so a later InitUI will not offer this card's reward again.
    /// </summary>
    private void UnlockReward()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        //领取奖励
        DataManager.Get().Coin += 10;
        ES3.Save("Coin", DataManager.Get().Coin);
        UINotify.Get().SendNotification(UIEvent.UpdateCoin);
        FxManager.Get().SpawnFx(UIManager.Get().UIData.Fx_Reward);
        reward.gameObject.SetActive(false);
        DataManager.Get().DinosaurCardUnlockReward[cardIndex] = true;
        ES3.Save("DinosaurCardUnlockReward", DataManager.Get().DinosaurCardUnlockReward);
    }
}
