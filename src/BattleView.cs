/*
 * Runs a battle-selection screen. Awake finds the widgets and wires their clicks, OnInit fills
 * them from DataManager, and UpdateEnemy redraws the enemy slots from DataManager's per-slot
 * arrays. Clicking a slot copies that enemy's data into GameManager, opens the prepare view and
 * destroys this one. The switch button refreshes the slots through a reward-video callback, and
 * the gain button pays coins once reward progress reaches 10, saving the new values with ES3.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleView : BaseView
{

    private Text power;
    private Transform progress;

    private Button gainbtn;

    /// <summary>
    /// The five-entry arrays are filled by index, one per child of "mid", so "mid" must have at
    /// most five children.
    /// </summary>
    private Button[] enemybtn = new Button[5];
    private Image[] enemymark = new Image[5];
    private Image[] enemyhead = new Image[5];
    private Text[] enemyreward = new Text[5];
    private Text[] enemypower = new Text[5];
    private GameObject[] enemydefeat = new GameObject[5];

    private Button switchbtn;
    private Button closebtn;

    private void Awake()
    {
        var top = GetChild("top");
        power = this.GetChildComponent<Text>("power", top);
        progress = GetChild("progress", top).transform;
        gainbtn = this.GetChildComponent<Button>("gainbtn", top);
        gainbtn.onClick.AddListener(() =>
        {
            GainReward();
        });

        var mid = GetChild("mid").transform;
        for (int i = 0; i < mid.childCount; i++)
        {
            // A per-iteration copy is needed because the lambdas would otherwise all share the
            // single loop variable i and see its final value.
            var temp = i;
            enemybtn[i] = mid.GetChild(i).GetComponent<Button>();
            enemybtn[i].onClick.AddListener(() =>
            {
                Challenge(temp);
            });
            enemymark[i] = this.GetChildComponent<Image>("mark", enemybtn[i].gameObject);
            enemyhead[i] = this.GetChildComponent<Image>("headmask/head", enemybtn[i].gameObject, false);
            enemyreward[i] = this.GetChildComponent<Text>("reward", enemybtn[i].gameObject);
            enemypower[i] = this.GetChildComponent<Text>("power", enemybtn[i].gameObject);
            enemydefeat[i] = GetChild("defeat", enemybtn[i].gameObject);
        }

        switchbtn = this.GetChildComponent<Button>("bottom/switchbtn", false);
        switchbtn.onClick.AddListener(() =>
        {
            SwitchEnemy();
        });
        closebtn = this.GetChildComponent<Button>("bottom/closebtn", false);
        closebtn.onClick.AddListener(() =>
        {
            Destroy(true);
            UINotify.Get().SendNotification(UIEvent.UpdateRedPoint);
        });
    }

    protected override void ViewBind()
    {
        base.ViewBind();
        RegisterAction(typeof(BattleViewAction).Name);
    }

    protected override void OnInit()
    {
        power.text = "我的战力:" + DataManager.Get().FightPower;
        // Progress markers are shown by index, so with BattleRewardProgress 3 the first three
        // children are active and the rest are hidden.
        for (int i = 0; i < progress.childCount; i++)
        {
            progress.GetChild(i).gameObject.SetActive(i < DataManager.Get().BattleRewardProgress);
        }
        // On FirstBattle, GetEnemySlot is called before UpdateEnemy reads the slot arrays.
        if (DataManager.Get().FirstBattle)
        {
            DataManager.Get().GetEnemySlot();
        }
        UpdateEnemy();
        // The native ad plays only once GuideIndex is 24 or higher.
        if (DataManager.Get().GuideIndex >= 24)
        {
            AdManager.Get().PlayNative();
        }
    }

    public override void OnClose()
    {
        base.OnClose();
    }

    private void UpdateEnemy()
    {
        // The loop bound comes from BattleEnemyState, so every other slot array must have at least
        // that many entries. A false state marks the slot as defeated: its button is disabled, its
        // head gets the disabled material and its defeat overlay is shown.
        for (int i = 0; i < DataManager.Get().BattleEnemyState.Length; i++)
        {
            enemybtn[i].interactable = DataManager.Get().BattleEnemyState[i];
            enemymark[i].sprite = UIManager.Get().UIData.UI_Battle_Diffculty[DataManager.Get().BattleEnemyDifficulty[i]];
            enemyhead[i].sprite = UIManager.Get().UIData.UI_Head[DataManager.Get().BattleEnemyHead[i]];
            enemyhead[i].material = DataManager.Get().BattleEnemyState[i] ? null : UIManager.Get().UIData.Mat_UI_DisableState;
            enemyreward[i].text = "x" + DataManager.Get().BattleEnemyReward[i].ToString();
            enemypower[i].text = DataManager.Get().BattleEnemyPower[i].ToString();
            enemydefeat[i].SetActive(!DataManager.Get().BattleEnemyState[i]);
        }
    }

    private void GainReward()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        // Below 10, the click only plays the sound. At 10 or above, progress resets to 0, 3000
        // coins are added, both values are saved, and every marker is hidden.
        if (DataManager.Get().BattleRewardProgress >= 10)
        {
            DataManager.Get().BattleRewardProgress = 0;
            ES3.Save("BattleRewardProgress", DataManager.Get().BattleRewardProgress);
            DataManager.Get().Coin += 3000;
            ES3.Save("Coin", DataManager.Get().Coin);
            UINotify.Get().SendNotification(UIEvent.UpdateCoin);
            for (int i = 0; i < progress.childCount; i++)
            {
                progress.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    private void Challenge(int index)
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        // The enemy's slot data is copied into GameManager before the prepare view is created, and
        // this view is destroyed last.
        GameManager.Get().GameMode = GameMode.GameMode_Battle;
        GameManager.Get().EnemyIndex = index;
        GameManager.Get().EnemyReward = DataManager.Get().BattleEnemyReward[index];
        GameManager.Get().EnemyPower = DataManager.Get().BattleEnemyPower[index];
        GameManager.Get().EnemyCardId = DataManager.Get().BattleEnemyCardId[index];
        GameManager.Get().EnemyCardCount = DataManager.Get().BattleEnemyCardCount[index];

        UIManager.Get().CreateView(UI_Type_Enum.E_Prepare);
        Destroy(true);
    }

    private void SwitchEnemy()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        // The slots are refreshed and redrawn only inside the callback given to PlayRewardVideo,
        // not directly on click.
        AdManager.Get().PlayRewardVideo(() =>
        {
            DataManager.Get().GetEnemySlot();
            UpdateEnemy();
        });
    }

    public void OnGuideNotifycation()
    {
        var guideIndex = DataManager.Get().GuideIndex;
        // At guide step 21, the third slot (index 2) is challenged automatically.
        if (guideIndex == 21)
        {
            Challenge(2);
        }
    }

}
