/*
 * Screen for three daily packages. Each unlocks once the player's accumulated online time reaches
 * its threshold, and opens after its count of rewarded videos. OnInit resets the remaining counts
 * and gained flags on a new day of year, and Update rewrites each slot's status text every frame
 * so countdowns tick. Each watched video decrements and saves the slot's count, and reaching zero
 * marks the slot gained and opens that package.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 定时礼包: three packages unlocked by online time, each opened after its number of rewarded videos.
/// </summary>
public class TimeLimitedPackageView : BaseView
{
    private Button closebtn;
    private Button[] gainbtn = new Button[3];
    private Image[] pack = new Image[3];
    private Text[] state = new Text[3];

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
            int temp = i;
            GameObject item = items.GetChild(i).gameObject;
            gainbtn[i] = this.GetChildComponent<Button>("gainbtn", item);
            gainbtn[i].onClick.AddListener(() =>
            {
                Gain(temp);
            });
            pack[i] = this.GetChildComponent<Image>("pack", item);
            state[i] = this.GetChildComponent<Text>("state", item);
        }
    }

    private void Update()
    {
        // Runs only while the view's object is active, so a cached hidden view stops updating.
        UpdateState();
    }

    protected override void ViewBind()
    {
        base.ViewBind();
        RegisterAction(typeof(TimeLimitedPackageViewAction).Name);
    }

    protected override void OnInit()
    {
        // A new day resets the three packages.
        if (DataManager.Get().TimeLimitedPackageTime != DateTime.Now.DayOfYear)
        {
            DataManager.Get().TimeLimitedPackageTime = DateTime.Now.DayOfYear;
            ES3.Save("TimeLimitedPackageTime", DataManager.Get().TimeLimitedPackageTime);
            for (int i = 0; i < 3; i++)
            {
                // On a new day, remaining videos restart at each package's total and nothing is
                // gained yet.
                DataManager.Get().TimeLimitedPackageTimes[i] = DataManager.Get().TimeLimitedPackageTotalTimes[i];
                DataManager.Get().TimeLimitedPackageIsGained[i] = false;
            }
            ES3.Save("TimeLimitedPackageTimes", DataManager.Get().TimeLimitedPackageTimes);
            ES3.Save("TimeLimitedPackageIsGained", DataManager.Get().TimeLimitedPackageIsGained);
        }
        for (int i = 0; i < 3; i++)
        {
            pack[i].sprite = UIManager.Get().UIData.UI_Package_Bg[i];
        }
        UpdateState();
    }

    private bool IsUnlocked(int index)
    {
        // Online time is the saved total plus the seconds since this run started. For example, 500
        // saved plus 30.4 running against a 600 threshold is still locked.
        return DataManager.Get().OnlineTotalTime + Time.realtimeSinceStartup >= DataManager.Get().TimeLimitedPackageUnlockTime[index];
    }

    private void UpdateState()
    {
        for (int i = 0; i < 3; i++)
        {
            if (DataManager.Get().TimeLimitedPackageIsGained[i])
            {
                state[i].text = "已领取";
            }
            else if (!IsUnlocked(i))
            {
                // Example: 600 - 500 - 30.4 = 69.6, truncated to 69 and shown as 70 seconds, so
                // the last second reads 1 rather than 0.
                state[i].text = string.Format("{0}秒后解锁", (int)(DataManager.Get().TimeLimitedPackageUnlockTime[i] - DataManager.Get().OnlineTotalTime - Time.realtimeSinceStartup) + 1);
            }
            else
            {
                state[i].text = string.Format("还需观看{0}次视频", DataManager.Get().TimeLimitedPackageTimes[i]);
            }
        }
    }

    private void Gain(int index)
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        // Gained or locked slots ignore taps, and the unlock is not checked again in the video
        // callback.
        if (DataManager.Get().TimeLimitedPackageIsGained[index] || !IsUnlocked(index))
            return;
        AdManager.Get().PlayRewardVideo(() =>
        {
            DataManager.Get().TimeLimitedPackageTimes[index]--;
            ES3.Save("TimeLimitedPackageTimes", DataManager.Get().TimeLimitedPackageTimes);
            if (DataManager.Get().TimeLimitedPackageTimes[index] <= 0)
            {
                DataManager.Get().TimeLimitedPackageIsGained[index] = true;
                ES3.Save("TimeLimitedPackageIsGained", DataManager.Get().TimeLimitedPackageIsGained);
                UIManager.Get().CreateView(UI_Type_Enum.E_OpenPackage);
                // The slot index doubles as the package index, so slot i opens package i with
                // GetCardPackageReward(i).
                UINotify.Get().SendNotification(UIEvent.OpenPackage, index, DataManager.Get().GetCardPackageReward(index));
                UINotify.Get().SendNotification(UIEvent.UpdateCard);
            }
            // Status and red points refresh after every video, including those that leave videos
            // still to watch.
            UpdateState();
            UINotify.Get().SendNotification(UIEvent.UpdateRedPoint);
        });
    }
}
