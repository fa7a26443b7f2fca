/*
 * Gift screen whose button plays a rewarded video and, on reward, opens package 1 through the
 * open-package view. The reward also stamps TimeLimitedGiftTime, clears the TimeLimitedGift flag,
 * tells listeners to update buttons and caches this view.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 限时礼包: a rewarded video opens a card package, then the menu button hides for an hour.
/// </summary>
public class TimeLimitedGiftView : BaseView
{
    private Button closebtn;
    private Button gainbtn;
    private Image pack;

    private int packageIndex = 1;

    private void Awake()
    {
        closebtn = this.GetChildComponent<Button>("root/closebtn", false);
        closebtn.onClick.AddListener(() =>
        {
            Destroy(true);
            UINotify.Get().SendNotification(UIEvent.UpdateRedPoint);
        });
        gainbtn = this.GetChildComponent<Button>("root/gainbtn", false);
        gainbtn.onClick.AddListener(() =>
        {
            Gain();
        });
        pack = this.GetChildComponent<Image>("root/pack", false);
    }

    protected override void OnInit()
    {
        // packageIndex is fixed at 1, so the second package background is always shown.
        pack.sprite = UIManager.Get().UIData.UI_Package_Bg[packageIndex];
    }

    private void Gain()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        AdManager.Get().PlayRewardVideo(() =>
        {
            // The package view is created before the OpenPackage notification, which carries the
            // package index and the card ids drawn by GetCardPackageReward.
            UIManager.Get().CreateView(UI_Type_Enum.E_OpenPackage);
            UINotify.Get().SendNotification(UIEvent.OpenPackage, packageIndex, DataManager.Get().GetCardPackageReward(packageIndex));
            UINotify.Get().SendNotification(UIEvent.UpdateCard);
            DataManager.Get().TimeLimitedGiftTime = DateTime.Now;
            ES3.Save("TimeLimitedGiftTime", DataManager.Get().TimeLimitedGiftTime);
            DataManager.Get().TimeLimitedGift = false;
            UINotify.Get().SendNotification(UIEvent.UpdateButton);
            Destroy(true);
        });
    }
}
