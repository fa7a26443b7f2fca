/*
 * Offers up to five rewarded-video coin grants per day and lights a progress marker for each one
 * taken. OnInit resets the saved daily counter when the stored day-of-year differs from today.
 * Gain plays an ad whose completion callback pays out, saves and closes the view.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DailyRewardView : BaseView
{
    private Button closebtn;
    private Button gainbtn;
    private Transform progress;

    private void Awake()
    {
        closebtn = this.GetChildComponent<Button>("root/closebtn", false);
        closebtn.onClick.AddListener(() =>
        {
            Destroy();
            UINotify.Get().SendNotification(UIEvent.UpdateRedPoint);
        });
        gainbtn = this.GetChildComponent<Button>("root/gainbtn", false);
        gainbtn.onClick.AddListener(() =>
        {
            Gain();
        });
        progress = GetChild("root/progress", false).transform;
    }

    protected override void OnInit()
    {
        // Only the day-of-year number is compared, so a change of that number starts a fresh
        // count.
        if (DataManager.Get().DailyRewardTime != DateTime.Now.DayOfYear)
        {
            DataManager.Get().DailyRewardTime = DateTime.Now.DayOfYear;
            ES3.Save("DailyRewardTime", DataManager.Get().DailyRewardTime);
            DataManager.Get().DailyRewardTimes = 0;
            ES3.Save("DailyRewardTimes", DataManager.Get().DailyRewardTimes);
        }
        for (int i = 0; i < progress.childCount; i++)
        {
            // Marker i is lit for each reward already taken; for example, 2 taken lights markers 0
            // and 1.
            progress.GetChild(i).gameObject.SetActive(i < DataManager.Get().DailyRewardTimes);
        }
    }

    private void Gain()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        if (DataManager.Get().DailyRewardTimes >= 5)
        {
            return;
        }
        AdManager.Get().PlayRewardVideo(() =>
        {
            DataManager.Get().DailyRewardTimes++;
            ES3.Save("DailyRewardTimes", DataManager.Get().DailyRewardTimes);
            // Each view pays 300 coins, and the fifth adds 3000 more, 3300 in total for that view.
            DataManager.Get().Coin += 300;
            if (DataManager.Get().DailyRewardTimes == 5)
            {
                DataManager.Get().Coin += 3000;
            }
            ES3.Save("Coin", DataManager.Get().Coin);
            // The counter was just incremented, so subtracting one lights the marker for this
            // view.
            progress.GetChild(DataManager.Get().DailyRewardTimes - 1).gameObject.SetActive(true);
            UINotify.Get().SendNotification(UIEvent.UpdateCoin);
            FxManager.Get().SpawnFx(UIManager.Get().UIData.Fx_Reward);
            UINotify.Get().SendNotification(UIEvent.UpdateButton);
            Destroy();
        });
    }
}
