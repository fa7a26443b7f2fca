/*
 * Runs the card pack shop. Each pack button opens a confirmation popup if the coins cover the
 * price. Confirming charges the price, saves the coin total and opens the pack-opening view with
 * that pack's reward. OpenPopupPanel stores packageIndex, which Buy reads, so Buy must follow an
 * OpenPopupPanel call. A guide hook drives the same steps by guide index.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CardPackageView : BaseView
{
    private Button closebtn;
    /// <summary>
    /// Sized for four packs, one entry per child of root/items.
    /// </summary>
    private Button[] itembtn = new Button[4];
    private Image[] itemimage = new Image[4];
    private GameObject popup;
    private Text title;
    private Image icon;
    private Button popupconfirmbtn;
    private Button popupclosebtn;

    private int packageIndex;

    private void Awake()
    {
        closebtn = this.GetChildComponent<Button>("root/closebtn", false);
        closebtn.onClick.AddListener(() =>
        {
            Destroy();
            UINotify.Get().SendNotification(UIEvent.UpdateRedPoint);
        });
        Transform items = GetChild("root/items", false).transform;
        for (int i = 0; i < items.childCount; i++)
        {
            // A copy of the loop counter, so each listener keeps its own pack index rather than
            // the counter's final value.
            int temp = i;
            itembtn[i] = items.GetChild(i).GetComponent<Button>();
            itembtn[i].onClick.AddListener(() =>
            {
                OpenPopupPanel(temp);
            });
            itemimage[i] = this.GetChildComponent<Image>("pack", itembtn[i].gameObject);
        }
        popup = GetChild("popup");
        title = this.GetChildComponent<Text>("text", popup);
        icon = this.GetChildComponent<Image>("icon", popup);
        popupconfirmbtn = this.GetChildComponent<Button>("confirmbtn", popup);
        popupconfirmbtn.onClick.AddListener(() =>
        {
            Buy();
        });
        popupclosebtn = this.GetChildComponent<Button>("closebtn", popup);
        popupclosebtn.onClick.AddListener(() =>
        {
            ClosePopupPanel();
        });
    }

    protected override void ViewBind()
    {
        base.ViewBind();
        RegisterAction(nameof(CardPackageViewAction));
    }

    protected override void OnInit()
    {
        base.OnInit();
    }

    private void OpenPopupPanel(int index)
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        // Affordability is checked only here. Too few coins shows a tip and leaves the popup
        // closed.
        if (DataManager.Get().Coin < DataManager.Get().CardPackagePrice[index])
        {
            FxManager.Get().SpawnFx(UIManager.Get().UIData.Fx_Tips, TipsType.TipsType_DiamondIsNotEnough);
            return;
        }
        popup.SetActive(true);
        packageIndex = index;
        title.text = string.Format("您确定花费{0}钻石购买{1}吗?", DataManager.Get().CardPackagePrice[packageIndex], DataManager.Get().CardPackageName[packageIndex]);
        icon.sprite = itemimage[packageIndex].sprite;
    }

    private void ClosePopupPanel()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        popup.SetActive(false);
    }

    private void Buy()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        ClosePopupPanel();
        // Charges the price of the pack chosen in OpenPopupPanel.
        DataManager.Get().Coin -= DataManager.Get().CardPackagePrice[packageIndex];
        ES3.Save("Coin", DataManager.Get().Coin);
        UINotify.Get().SendNotification(UIEvent.UpdateCoin);
        FxManager.Get().SpawnFx(UIManager.Get().UIData.Fx_Tips, TipsType.TipsType_PurchaseSuccess);
        // The open-package view is created before the OpenPackage notification carrying the pack
        // index and its reward is sent.
        UIManager.Get().CreateView(UI_Type_Enum.E_OpenPackage);
        UINotify.Get().SendNotification(UIEvent.OpenPackage, packageIndex, DataManager.Get().GetCardPackageReward(packageIndex));
        UINotify.Get().SendNotification(UIEvent.UpdateCard);
    }

    /// <summary>
    /// Guide step 0 opens the first pack's popup, and step 1 buys using the packageIndex that step
    /// 0 set. Step 5 closes the view; other steps do nothing here.
    /// </summary>
    public void OnGuideNotifycation()
    {
        switch (DataManager.Get().GuideIndex)
        {
            case 0:
                OpenPopupPanel(0);
                break;
            case 1:
                Buy();
                break;
            case 5:
                Destroy();
                break;
        }
    }
}
