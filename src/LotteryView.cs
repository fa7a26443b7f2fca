/*
 * Runs a daily lottery wheel with ten slots lit by the select objects. OnInit restores ten draws
 * and one free draw when the stored day of year changes. Draw picks the result first, then starts
 * the spin directly for the free draw or from the reward-video callback otherwise. OnDrawStarted
 * spends a draw and sets the spin targets, Update moves the highlight fast and then slowing until
 * it lands, and OnDrawFinished grants a card package or coins. isDrawing blocks closing and new
 * draws while the wheel spins.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 抽奖界面
/// </summary>
public class LotteryView : BaseView
{
    private Button closebtn;
    private Button drawbtn;
    private Text times;
    private GameObject adicon;
    /// <summary>
    /// Fixed at ten slots, and spin positions are taken modulo this length.
    /// </summary>
    private GameObject[] select = new GameObject[10];
    private Transform reward;

    private bool isDrawing;

    private int rewardIndex;//奖励索引
    private int lastRewardIndex;//上次奖励索引
    /// <summary>
    /// Position where the constant one-slot-per-frame phase ends: five full laps plus the result
    /// slot.
    /// </summary>
    private int targetRewardIndex;
    /// <summary>
    /// Position where the spin stops, one more lap on, landing on rewardIndex.
    /// </summary>
    private int finalRewardIndex;
    /// <summary>
    /// A position that keeps growing past the slot count, and the lit slot is curRewardIndex % 10.
    /// </summary>
    private float curRewardIndex;//目前奖励索引
    private float rewardIncreaseTimer;
    /// <summary>
    /// Delay before the next slow step, growing by 0.04 s after each step.
    /// </summary>
    private float rewardIncreaseTime;

    /// <summary>
    /// Maps each package slot, via rewardIndex / 2, to a package index: slot 0 gives 2, 2 gives 1,
    /// 4 gives 0 and 6 gives 3.
    /// </summary>
    private int[] packageIndex = new int[] { 2, 1, 0, 3 };

    private void Awake()
    {
        closebtn = this.GetChildComponent<Button>("root/closebtn", false);
        closebtn.onClick.AddListener(() =>
        {
            // Closing is ignored while a spin is running.
            if (isDrawing)
                return;
            Destroy(true, true);
            UINotify.Get().SendNotification(UIEvent.UpdateRedPoint);
        });

        drawbtn = this.GetChildComponent<Button>("root/drawbtn", false);
        drawbtn.onClick.AddListener(() =>
        {
            Draw();
        });

        times = this.GetChildComponent<Text>("root/times", false);
        adicon = GetChild("icon", drawbtn.gameObject, true);

        Transform selectTras = GetChild("root/select", false).transform;
        for (int i = 0; i < selectTras.childCount; i++)
        {
            select[i] = selectTras.GetChild(i).gameObject;
        }

        reward = GetChild("root/reward", false).transform;
    }

    private void Update()
    {
        if (isDrawing)
        {
            // Fast phase moves the highlight one slot per frame until it reaches
            // targetRewardIndex.
            if (curRewardIndex < targetRewardIndex)
            {
                curRewardIndex += 1f;
                for (int i = 0; i < select.Length; i++)
                {
                    select[i].SetActive(curRewardIndex % select.Length == i);
                }
            }
            else if (curRewardIndex < finalRewardIndex)//速度减慢，得到奖励
            {
                // Slow phase over the last lap steps only once the delay has passed, and each step
                // adds 0.04 s, so the delays run 0.01, 0.05 and so on up to 0.37 s. The timer was
                // set when the draw started, so the first slow step fires at once after the fast
                // phase.
                if (Time.time - rewardIncreaseTimer >= rewardIncreaseTime)
                {
                    rewardIncreaseTimer = Time.time;
                    rewardIncreaseTime += 0.04f;
                    curRewardIndex += 1f;
                    for (int i = 0; i < select.Length; i++)
                    {
                        select[i].SetActive(curRewardIndex % select.Length == i);
                    }
                    if (curRewardIndex == finalRewardIndex)
                    {
                        // On landing, the timer restarts with a 0.25 s pause, which the final
                        // branch waits out before calling OnDrawFinished.
                        rewardIncreaseTimer = Time.time;
                        rewardIncreaseTime = 0.25f;
                    }
                }
            }
            else
            {
                if (Time.time - rewardIncreaseTimer >= rewardIncreaseTime)
                {
                    isDrawing = false;
                    OnDrawFinished();
                }
            }
        }
    }

    protected override void ViewBind()
    {
        base.ViewBind();
        RegisterAction(typeof(LotteryViewAction).Name);
    }

    protected override void OnInit()
    {
        // Compares only the day of year, so a stored 42 matches day 42 of any year.
        if (DataManager.Get().LotteryTime != System.DateTime.Now.DayOfYear)
        {
            DataManager.Get().LotteryTime = System.DateTime.Now.DayOfYear;
            ES3.Save("LotteryTime", DataManager.Get().LotteryTime);
            DataManager.Get().LotteryTimes = 10;
            ES3.Save("LotteryTimes", DataManager.Get().LotteryTimes);
            DataManager.Get().FreeLottery = true;
            ES3.Save("FreeLottery", DataManager.Get().FreeLottery);
        }
        times.text = DataManager.Get().LotteryTimes + "/10";
        adicon.SetActive(!DataManager.Get().FreeLottery);
    }

    /// <summary>
    /// 抽奖
    /// </summary>
    private void Draw()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        if (isDrawing)
            return;
        if (DataManager.Get().LotteryTimes <= 0)
            return;
        //随机奖励
        float randomValue = Random.Range(0f, 1f);
        // LotteryRatio is read as cumulative thresholds, and the first slot whose threshold
        // exceeds the roll wins. For example, thresholds 0.1, 0.3 and so on with a roll of 0.25
        // give slot 1. If no threshold exceeds the roll, rewardIndex keeps its previous value.
        for (int i = 0; i < DataManager.Get().LotteryRatio.Length; i++)
        {
            if (randomValue < DataManager.Get().LotteryRatio[i])
            {
                rewardIndex = i;
                break;
            }
        }
        // The result is fixed before any ad plays, and the draw count is only spent in
        // OnDrawStarted.
        if (DataManager.Get().FreeLottery)//首次抽奖免费
        {
            DataManager.Get().FreeLottery = false;
            ES3.Save("FreeLottery", DataManager.Get().FreeLottery);
            OnDrawStarted();
        }
        else
        {
            // The spin and the spent draw happen only when the ad callback runs.
            AdManager.Get().PlayRewardVideo(() => OnDrawStarted());
        }
    }

    /// <summary>
    /// 开始播放抽奖动画
    /// </summary>
    private void OnDrawStarted()
    {
        DataManager.Get().LotteryTimes -= 1;
        ES3.Save("LotteryTimes", DataManager.Get().LotteryTimes);
        times.text = DataManager.Get().LotteryTimes + "/10";
        for (int i = 0; i < reward.childCount; i++)
        {
            reward.GetChild(i).gameObject.SetActive(false);
        }

        isDrawing = true;
        //赛道移动
        targetRewardIndex = 5 * select.Length + rewardIndex;
        finalRewardIndex = 6 * select.Length + rewardIndex;
        // Starts from where the last spin stopped, so the highlight does not jump.
        curRewardIndex = lastRewardIndex;
        rewardIncreaseTimer = Time.time;
        rewardIncreaseTime = 0.01f;
        lastRewardIndex = rewardIndex;
    }

    /// <summary>
    /// 播放抽奖动画结束
    /// </summary>
    private void OnDrawFinished()
    {
        isDrawing = false;       
        //发放奖励
        if (rewardIndex == 0 || rewardIndex == 2 || rewardIndex == 4 || rewardIndex == 6)//卡包奖励
        {
            BaseView view = UIManager.Get().CreateView<BaseView>(UI_Type_Enum.E_OpenPackage);
           
            UINotify.Get().SendNotification(UIEvent.OpenPackage, packageIndex[rewardIndex / 2], DataManager.Get().GetCardPackageReward(packageIndex[rewardIndex / 2]));
            view.OnCloseAction = () =>
            {
            };
            //刷新卡组
            UINotify.Get().SendNotification(UIEvent.UpdateCard);
        }
        else//其他奖励
        {
            int coin = 0;
            // These are the coin slots, and an index outside this list adds 0.
            switch (rewardIndex)
            {
                case 1:
                    coin = 1000;
                    break;
                case 3:
                    coin = 60;
                    break;
                case 5:
                    coin = 100;
                    break;
                case 7:
                    coin = 30;
                    break;
                case 8:
                    coin = 500;
                    break;
                case 9:
                    coin = 200;
                    break;
            }
            DataManager.Get().Coin += coin;
            ES3.Save("Coin", DataManager.Get().Coin);
            UINotify.Get().SendNotification(UIEvent.UpdateCoin);
            FxManager.Get().SpawnFx(UIManager.Get().UIData.Fx_Reward);
        }
        // Shows the ad icon now that the free draw may have been used.
        adicon.SetActive(!DataManager.Get().FreeLottery);
        // Reveals only the reward object that matches the won slot.
        for (int i = 0; i < reward.childCount; i++)
        {
            reward.GetChild(i).gameObject.SetActive(rewardIndex==i);
        }
    }
}
