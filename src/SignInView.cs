/*
 * Seven-day sign-in screen driven by DataManager's SignInRewardTimes and SignInRewardTime.
 * SignInRewardTimes counts the days claimed so far and is also the next day's index;
 * SignInRewardTime is the day of year of the last claim. Tapping the current day claims its coins
 * once, and the ad button claims them doubled after a rewarded video. Each claim saves coin, day
 * and count through ES3, then refreshes the view and notifies coin and red-point listeners.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 每日签到: seven days, today's day (index SignInRewardTimes) can be claimed once a day.
/// </summary>
public class SignInView : BaseView
{
    private Button closebtn;
    private Button adgainbtn;
    private Button[] daybtn = new Button[7];
    private Text[] dayreward = new Text[7];
    private Image[] daystate = new Image[7];

    /// <summary>
    /// 签到金币奖励
    /// </summary>
    private readonly int[] signInReward = { 100, 200, 300, 400, 500, 600, 1000 };

    private void Awake()
    {
        closebtn = this.GetChildComponent<Button>("root/closebtn", false);
        closebtn.onClick.AddListener(() =>
        {
            Destroy(true);
            UINotify.Get().SendNotification(UIEvent.UpdateRedPoint);
        });
        Transform days = GetChild("root/days", false).transform;
        for (int i = 0; i < days.childCount; i++)
        {
            // The per-iteration copy keeps each listener bound to its own day index.
            int temp = i;
            daybtn[i] = days.GetChild(i).GetComponent<Button>();
            daybtn[i].onClick.AddListener(() =>
            {
                SelectDay(temp);
            });
            dayreward[i] = this.GetChildComponent<Text>("reward", daybtn[i].gameObject);
            daystate[i] = this.GetChildComponent<Image>("state", daybtn[i].gameObject);
        }
        adgainbtn = this.GetChildComponent<Button>("root/adgainbtn", false);
        adgainbtn.onClick.AddListener(() =>
        {
            SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
            // Claimability is checked before the video starts, and the callback then claims at
            // double value.
            if (!CanSignIn())
            {
                FxManager.Get().SpawnFx(UIManager.Get().UIData.Fx_Tips, TipsType.TipsType_TodayIsNotSignInDay);
                return;
            }
            AdManager.Get().PlayRewardVideo(() =>
            {
                Gain(2);
            });
        });
    }

    protected override void ViewBind()
    {
        base.ViewBind();
        RegisterAction(typeof(SignInViewAction).Name);
    }

    protected override void OnInit()
    {
        UpdateUI();
    }

    private bool CanSignIn()
    {
        // Returns false once all seven days are claimed, or when the last claim's day of year
        // equals today's.
        return DataManager.Get().SignInRewardTimes < signInReward.Length && DataManager.Get().SignInRewardTime != DateTime.Now.DayOfYear;
    }

    private void UpdateUI()
    {
        for (int i = 0; i < daybtn.Length; i++)
        {
            dayreward[i].text = "x" + signInReward[i];
            // Example: with 2 claims and the last one made yesterday, days 0 and 1 show the gained
            // sprite, day 2 shows the claim sprite, and days 3 to 6 are hidden.
            daystate[i].gameObject.SetActive(i < DataManager.Get().SignInRewardTimes || i == DataManager.Get().SignInRewardTimes && CanSignIn());
            daystate[i].sprite = i < DataManager.Get().SignInRewardTimes ? UIManager.Get().UIData.UI_SignIn_Text_Gained : UIManager.Get().UIData.UI_SignIn_Text_Gain;
        }
    }

    private void SelectDay(int index)
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        // Only the day at SignInRewardTimes can be claimed, and only when CanSignIn allows it.
        if (index != DataManager.Get().SignInRewardTimes || !CanSignIn())
        {
            FxManager.Get().SpawnFx(UIManager.Get().UIData.Fx_Tips, TipsType.TipsType_TodayIsNotSignInDay);
            return;
        }
        Gain(1);
    }

    private void Gain(int multiple)
    {
        // The reward is read before the counter is incremented. For example, with 6 claims an ad
        // claim adds 1000 x 2 = 2000 coins.
        DataManager.Get().Coin += signInReward[DataManager.Get().SignInRewardTimes] * multiple;
        ES3.Save("Coin", DataManager.Get().Coin);
        DataManager.Get().SignInRewardTime = DateTime.Now.DayOfYear;
        ES3.Save("SignInRewardTime", DataManager.Get().SignInRewardTime);
        DataManager.Get().SignInRewardTimes++;
        ES3.Save("SignInRewardTimes", DataManager.Get().SignInRewardTimes);
        UpdateUI();
        UINotify.Get().SendNotification(UIEvent.UpdateCoin);
        UINotify.Get().SendNotification(UIEvent.UpdateRedPoint);
        FxManager.Get().SpawnFx(UIManager.Get().UIData.Fx_Reward);
    }
}
