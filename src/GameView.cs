/*
 * Runs a best-of-three card battle screen: Awake caches every widget once, and OnInit loads both
 * sides' three card ids, copy counts and stats. A chain of coroutines then takes over: Ready shows
 * the first pairing, Round and Fight repeat for each of the three rounds, and Ending settles the
 * result. The chain shares roundIndex, which Round increments before Fight reads slot roundIndex -
 * 1, so rounds use slots 0, 1 and 2 in order. Fight computes each attack and leaves isReflect,
 * playerTurn, roundDamage and both HP values in fields, which the public OnReflect reads to draw
 * reflected damage. Ending records saved progress, and the ending buttons wired in Awake pay out
 * coins and return to the menu scene.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameView : BaseView
{
    //数据
	private int roundIndex;
    private bool[] roundResult = new bool[3];
    /// <summary>
    /// Damage of the most recent attack in each round; every attack step in Fight overwrites the
    /// entry for the current round, and OnReflect shows it as the reflected amount.
    /// </summary>
    private int[] roundDamage = new int[3];
    /// <summary>
    /// Copied from the saved card slots in OnInit; the first three entries are the player's cards
    /// for rounds one to three.
    /// </summary>
    private int[] myCardId;
	private int[] myCardAtk = new int[3];
	private int[] myCardDef = new int[3];
	private int[] myCardSpeed = new int[3];
	private int[] myCardHp = new int[3];
	/// <summary>
	/// Owned copies of each slot card, read from the saved count table by card id; Fight animates
	/// these copies stacking and turns fury mode on at 10 or more.
	/// </summary>
	private int[] myCardCount;
	/// <summary>
	/// Enemy ids and copy counts come from GameManager as arrays indexed 0 to 2 by round.
	/// </summary>
	private int[] enemyCardId;
	private int[] enemyCardAtk = new int[3];
	private int[] enemyCardDef = new int[3];
	private int[] enemyCardSpeed = new int[3];
	private int[] enemyCardHp = new int[3];
	private int[] enemyCardCount;
	/// <summary>
	/// Same-card bonus percentage shown for each enemy card: the card's quality ratio times its
	/// extra copies times 100, so a ratio of 0.05 with 3 copies shows 10, and a single copy shows
	/// 0.
	/// </summary>
	private float[] roundEnemyRatio = new float[3];
    /// <summary>
    /// Rounds won in this battle; Ending treats two or more as a victory.
    /// </summary>
    private int victoryCount;
    /// <summary>
    /// Diamond reward for a win, and below it the multiplier applied when the reward is claimed
    /// through a rewarded video; Ending sets both.
    /// </summary>
    private int rewardCount;
    private int rewardAdTimes;
    
    //Ready
    private GameObject ready;
	private Image readyenemycard;
	private TextMeshProUGUI readyenemycardatk;
	private TextMeshProUGUI readyenemycarddef;
	private TextMeshProUGUI readyenemycardspeed;
    private TextMeshProUGUI readyenemycardhp;
    private GameObject readyenemycardfurymode;
    private Text readyenemycardcount;
	private Image readymycard;
	private TextMeshProUGUI readymycardatk;
	private TextMeshProUGUI readymycarddef;
	private TextMeshProUGUI readymycardspeed;
    private TextMeshProUGUI readymycardhp;
    private GameObject readymycardfurymode;
    private Text readymycardcount;
    
    //Round
    private GameObject round;
    private Text roundnum;
    private Text roundnumfx;
    
    //Fight
    private GameObject fight;
    private Animator fightAnimator;
    private Text fightroundnum;
	private Image enemycardoverlap;
	private Image enemycard;
	private TextMeshProUGUI enemycardatk;
	private TextMeshProUGUI enemycarddef;
	private TextMeshProUGUI enemycardspeed;
    private TextMeshProUGUI enemycardhp;
    private Image enemycardfurymode;
    private Image enemycardfurymodefx;
    private Text enemycardcount;
    private Text enemycardbuff;
    private DOTweenAnimation enemycardbuffdotween;
    private GameObject enemyshieldroot;
    private Material enemyshield;
    private Text enemyreflectdamage;
    private GameObject enemyreflectexplosion;
    private GameObject enemyexplosion;
	private Image mycardoverlap;
	private Image mycard;
	private TextMeshProUGUI mycardatk;
	private TextMeshProUGUI mycarddef;
	private TextMeshProUGUI mycardspeed;
    private TextMeshProUGUI mycardhp;
	private Image myextracard;
	private TextMeshProUGUI myextracardatk;
	private TextMeshProUGUI myextracarddef;
	private TextMeshProUGUI myextracardspeed;
	private TextMeshProUGUI myextracardhp;
    private Image mycardfurymode;
    private Image mycardfurymodefx;
    private Text mycardcount;
    private Text mycardbuff;
    private DOTweenAnimation mycardbuffdotween;
    private GameObject myshieldroot;
    private Material myshield;
    private Text myreflectdamage;
    private GameObject myreflectexplosion;
    private GameObject myexplosion; 
    private Transform skillname;
    private Image[] skillnameimage;
	private Text damage;
    private Button skipbtn;
    /// <summary>
    /// Attack-step state that Fight leaves for OnReflect: whether the step was turned back onto the
    /// attacker, and whether the player was the attacker.
    /// </summary>
    private bool isReflect;
    private bool playerTurn;
    /// <summary>
    /// Remaining HP of the two cards in the current round, reset from the card stats in Fight and
    /// clamped to 0 when a hit takes them to or below zero.
    /// </summary>
    private int myHp;
    private int enemyHp;

    //Ending
    private GameObject ending;
    private Animator endingAnimator;
	private Text score;
	private Text title;
	private Text reward;
	private Image cardreward;
	private TextMeshProUGUI cardrewardatk;
	private TextMeshProUGUI cardrewarddef;
	private TextMeshProUGUI cardrewardspeed;
	private TextMeshProUGUI cardrewardhp;
    private Button gainbtn;
    private Button confirmbtn;
    private Button closebtn;
    private GameObject extrareward;
    private DOTweenAnimation extrarewarddotween;
	private Image extracardreward;
	private TextMeshProUGUI extracardrewardatk;
	private TextMeshProUGUI extracardrewarddef;
	private TextMeshProUGUI extracardrewardspeed;
	private TextMeshProUGUI extracardrewardhp;
	private Button extrarewardconfirmbtn;

    /// <summary>
    /// Raised only while Ending sends the guide notification. If OnGuideNotifycation is reached
    /// during that send, it does not claim the reward. The flag is lowered again right after the
    /// send.
    /// </summary>
    private bool block;
    
    /// <summary>
    /// Caches every widget of the four panels (ready, round, fight, ending) by path under this
    /// view, so later code only toggles and fills them; the path strings must match the view's
    /// hierarchy.
    /// </summary>
    private void Awake()
    {
        ready = GetChild("ready", true);
        GameObject readyenemy = GetChild("mid/enemycard", ready, false);
        readyenemycard = GetChildComponent<Image>("card", readyenemy, true);
        readyenemycardatk = GetChildComponent<TextMeshProUGUI>("atk", readyenemy, true);
        readyenemycarddef = GetChildComponent<TextMeshProUGUI>("def", readyenemy, true);
        readyenemycardspeed = GetChildComponent<TextMeshProUGUI>("speed", readyenemy, true);
        readyenemycardhp = GetChildComponent<TextMeshProUGUI>("hp", readyenemy, true);
        readyenemycardfurymode = GetChild("furymode", readyenemy, true);
        readyenemycardcount = GetChildComponent<Text>("count", readyenemy, true);
        GameObject readymy = GetChild("mid/mycard", ready, false);
        readymycard = GetChildComponent<Image>("card", readymy, true);
        readymycardatk = GetChildComponent<TextMeshProUGUI>("atk", readymy, true);
        readymycarddef = GetChildComponent<TextMeshProUGUI>("def", readymy, true);
        readymycardspeed = GetChildComponent<TextMeshProUGUI>("speed", readymy, true);
        readymycardhp = GetChildComponent<TextMeshProUGUI>("hp", readymy, true);
        readymycardfurymode = GetChild("furymode", readymy, true);
        readymycardcount = GetChildComponent<Text>("count", readymy, true);

        round = GetChild("round", true);
        roundnum = GetChildComponent<Text>("mid/roundnum", round, false);
        // The glow copy of the round number sits under the number itself and always gets the same
        // text.
        roundnumfx  = GetChildComponent<Text>("roundnumfx", roundnum.gameObject, true);

        fight = GetChild("fight", true);
        fightAnimator = fight.GetComponent<Animator>();
        fightroundnum = GetChildComponent<Text>("mid/roundnum", fight, false);
        GameObject enemy = GetChild("mid/enemycard", fight, false);
        enemycardoverlap = GetChildComponent<Image>("card1/multiple", enemy, false);
        enemycard = GetChildComponent<Image>("card1/card", enemy, false);
        enemycardatk = GetChildComponent<TextMeshProUGUI>("card1/card/atk", enemy, false);
        enemycarddef = GetChildComponent<TextMeshProUGUI>("card1/card/def", enemy, false);
        enemycardspeed = GetChildComponent<TextMeshProUGUI>("card1/card/speed", enemy, false);
        enemycardhp = GetChildComponent<TextMeshProUGUI>("card1/card/hp", enemy, false);
        enemycardfurymode = GetChildComponent<Image>("card1/furymode", enemy, false);
        // Fury mode has a base image and an effect image; Fight always enables or disables the two
        // together.
        enemycardfurymodefx = GetChildComponent<Image>("fx", enemycardfurymode.gameObject, true);
        enemycardcount = GetChildComponent<Text>("card1/count", enemy, false);
        enemycardbuff = GetChildComponent<Text>("buff", enemy, true);
        enemycardbuffdotween = enemycardbuff.GetComponent<DOTweenAnimation>();
        enemyshieldroot = GetChild("card1/shield", enemy, false);
        Image tempenemyshield = enemyshieldroot.GetComponent<Image>();
        // The shield image gets its own material copy, so writing _Dissolve animates only this
        // card's shield and leaves the shared material asset untouched.
        enemyshield = new Material(tempenemyshield.material);
        tempenemyshield.material = enemyshield;
        enemyreflectdamage = GetChildComponent<Text>("mid/reflecttext2", fight, false);
        enemyreflectexplosion = GetChild("shield_explosion", enemyshieldroot, true);
        enemyexplosion = GetChild("card1/explosion", enemy, false);
        GameObject my = GetChild("mid/mycard", fight, false);
        mycardoverlap = GetChildComponent<Image>("card1/multiple", my, false);
        mycard = GetChildComponent<Image>("card1/card", my, false);
        mycardatk = GetChildComponent<TextMeshProUGUI>("card1/card/atk", my, false);
        mycarddef = GetChildComponent<TextMeshProUGUI>("card1/card/def", my, false);
        mycardspeed = GetChildComponent<TextMeshProUGUI>("card1/card/speed", my, false);
        mycardhp = GetChildComponent<TextMeshProUGUI>("card1/card/hp", my, false);
        myextracard = GetChildComponent<Image>("card1/extracard", my, false);
        myextracardatk = GetChildComponent<TextMeshProUGUI>("atk", myextracard.gameObject, true);
        myextracarddef = GetChildComponent<TextMeshProUGUI>("def", myextracard.gameObject, true);
        myextracardspeed = GetChildComponent<TextMeshProUGUI>("speed", myextracard.gameObject, true);
        myextracardhp = GetChildComponent<TextMeshProUGUI>("hp", myextracard.gameObject, true);
        mycardfurymode = GetChildComponent<Image>("card1/furymode", my, false);
        mycardfurymodefx = GetChildComponent<Image>("fx", mycardfurymode.gameObject, true);
        mycardcount = GetChildComponent<Text>("card1/count", my, false);
        mycardbuff = GetChildComponent<Text>("buff", my, true);
        mycardbuffdotween = mycardbuff.GetComponent<DOTweenAnimation>();
        myshieldroot = GetChild("card1/shield", my, false);
        Image tempmyshield = myshieldroot.GetComponent<Image>();
        // The player's shield gets the same per-card material copy.
        myshield = new Material(tempmyshield.material);
        tempmyshield.material = myshield;
        myreflectdamage = GetChildComponent<Text>("mid/reflecttext1", fight, false);
        myreflectexplosion = GetChild("shield_explosion", myshieldroot, true);
        myexplosion = GetChild("card1/explosion", my, false);
        skillname = GetChild("mid/skillname", fight, false).transform;
        // skillnameimage is filled in child order; Fight assigns sprites in that order and shows
        // only as many children as the attacking card has skill-name images.
        skillnameimage = skillname.GetComponentsInChildren<Image>();
        damage = GetChildComponent<Text>("mid/damagetext", fight, false);
        skipbtn = GetChildComponent<Button>("mid/skipbtn", fight, false);
        skipbtn.onClick.AddListener(() => 
        {
            Skip();
        });

        ending = GetChild("ending", true);
        endingAnimator = ending.GetComponent<Animator>();
        score = GetChildComponent<Text>("mid/score/result", ending, false);
        title = GetChildComponent<Text>("mid/base/contentbg/text", ending, false);
        reward = GetChildComponent<Text>("mid/bouns/value", ending, false);
        cardreward = GetChildComponent<Image>("mid/base/cardbouns/icon", ending, false);
        cardrewardatk = GetChildComponent<TextMeshProUGUI>("mid/base/cardbouns/atk", ending, false);
        cardrewarddef = GetChildComponent<TextMeshProUGUI>("mid/base/cardbouns/def", ending, false);
        cardrewardspeed = GetChildComponent<TextMeshProUGUI>("mid/base/cardbouns/speed", ending, false);
        cardrewardhp = GetChildComponent<TextMeshProUGUI>("mid/base/cardbouns/hp", ending, false);
        gainbtn = GetChildComponent<Button>("mid/btns/gainbtn", ending, false);
        // Claims the reward through a rewarded video, which pays rewardAdTimes times the base
        // amount.
        gainbtn.onClick.AddListener(() => 
        {
            GainRewardByAd();
        });
        confirmbtn = GetChildComponent<Button>("mid/btns/confirmbtn", ending, false);
        confirmbtn.onClick.AddListener(() => 
        {
            GainReward();
        });
        closebtn = GetChildComponent<Button>("mid/btns/closebtn", ending, false);
        // Leaves without claiming any coins and returns to the menu view.
        closebtn.onClick.AddListener(() => 
        {
            Destroy(true, true);
            UIManager.Get().CreateView(UI_Type_Enum.E_Menu);
        });
        
        // Popup used only for the extra card reward on every fifth map level; its confirm button
        // closes it and plays the ending's extra animation.
        extrareward = GetChild("popup", ending, true);
        extrarewarddotween = GetChildComponent<DOTweenAnimation>("list", extrareward, true);
        extracardreward = GetChildComponent<Image>("card", extrarewarddotween.gameObject, true);
        extracardrewardatk = GetChildComponent<TextMeshProUGUI>("atk", extrarewarddotween.gameObject, true);
        extracardrewarddef = GetChildComponent<TextMeshProUGUI>("def", extrarewarddotween.gameObject, true);
        extracardrewardspeed = GetChildComponent<TextMeshProUGUI>("speed", extrarewarddotween.gameObject, true);
        extracardrewardhp = GetChildComponent<TextMeshProUGUI>("hp", extrarewarddotween.gameObject, true);
        extrarewardconfirmbtn = GetChildComponent<Button>("confirmbtn", extrarewarddotween.gameObject, true);
        extrarewardconfirmbtn.onClick.AddListener(() => 
        {
            Confirm();
        });
    }

    protected override void ViewBind()
    {
        base.ViewBind();

        // Registers this view's actions with the base view under the name GameViewAction.
        RegisterAction(nameof(GameViewAction));
    }

    protected override void OnInit()
    {
        // ToArray gives this view its own array of the slot list. The lines below assume at least
        // three slots, and that each slot id has an entry in the count table.
        myCardId = DataManager.Get().DinosaurCardSlot.ToArray();
        myCardCount = new int[] { DataManager.Get().DinosaurCardCount[myCardId[0]], DataManager.Get().DinosaurCardCount[myCardId[1]], DataManager.Get().DinosaurCardCount[myCardId[2]] };
        enemyCardId = GameManager.Get().EnemyCardId;
        enemyCardCount = GameManager.Get().EnemyCardCount;
        victoryCount = 0;
        // Enemy stats use the overload that also takes the copy count, while the player's stats
        // are looked up by id alone.
        for (int i = 0; i < 3; i++)
        {
            myCardAtk[i] = DataManager.Get().GetDinosaurAttack(myCardId[i]);
            enemyCardAtk[i] = DataManager.Get().GetDinosaurAttack(enemyCardId[i], enemyCardCount[i]);
            myCardDef[i] = DataManager.Get().GetDinosaurDefence(myCardId[i]);
            enemyCardDef[i] = DataManager.Get().GetDinosaurDefence(enemyCardId[i], enemyCardCount[i]);
            myCardSpeed[i] = DataManager.Get().GetDinosaurSpeed(myCardId[i]);
            enemyCardSpeed[i] = DataManager.Get().GetDinosaurSpeed(enemyCardId[i], enemyCardCount[i]);
            myCardHp[i] = DataManager.Get().GetDinosaurHp(myCardId[i]);
            enemyCardHp[i] = DataManager.Get().GetDinosaurHp(enemyCardId[i], enemyCardCount[i]);
            // QualityNumber is 1-based, hence the minus one when indexing the ratio table; see
            // roundEnemyRatio for a worked value.
            roundEnemyRatio[i] = DataManager.Get().DinosaurCardQualityRatio[(DataManager.Get().DinosaurDatas[enemyCardId[i]].QualityNumber - 1)] * (enemyCardCount[i] - 1) * 100f;
        }

        // Round increments roundIndex before Fight reads it, so starting at 0 makes the first
        // round use slot 0.
        roundIndex = 0;
        StartCoroutine(Ready());
    }

    public override void OnClose()
    {
        base.OnClose();
        
        ending.SetActive(false);
    }

    /// <summary>
    /// Shows the round-one pairing for 1.5 seconds, then starts the first Round. Numbers are drawn
    /// as TextMeshPro sprite tags, one tag per decimal digit.
    /// </summary>
    private IEnumerator Ready()
    {
        //初始显示
        ready.SetActive(true);
        readyenemycard.sprite = DataManager.Get().DinosaurDatas[enemyCardId[0]].Card;
        var atkstr = enemyCardAtk[0].ToString();
        readyenemycardatk.text = "";
        // Attack, defence and speed digits map to sprite indices 0 to 9; for example, 107 becomes
        // <sprite=1><sprite=0><sprite=7>.
        for (int i = 0; i < atkstr.Length; i++)
        {
            readyenemycardatk.text += string.Format("<sprite={0}>", atkstr.Substring(i, 1));
        }
        var defstr = enemyCardDef[0].ToString();
        readyenemycarddef.text = "";
        for (int i = 0; i < defstr.Length; i++)
        {
            readyenemycarddef.text += string.Format("<sprite={0}>", defstr.Substring(i, 1));
        }
        var speedstr = enemyCardSpeed[0].ToString();
        readyenemycardspeed.text = "";
        for (int i = 0; i < speedstr.Length; i++)
        {
            readyenemycardspeed.text += string.Format("<sprite={0}>", speedstr.Substring(i, 1));
        }
        var hpstr = enemyCardHp[0].ToString();
        readyenemycardhp.text = "";
        for (int i = 0; i < hpstr.Length; i++)
        {
            // HP uses a second digit set at indices 10 to 19, so HP 125 becomes sprites 11, 12 and
            // 15.
            readyenemycardhp.text += string.Format("<sprite={0}>", int.Parse(hpstr.Substring(i, 1)) + 10);
        }
        // The fury mode marker appears when 10 or more copies of the card are in play.
        readyenemycardfurymode.SetActive(enemyCardCount[0] >= 10);
        readyenemycardcount.text = "x" + enemyCardCount[0];
        readymycard.sprite = DataManager.Get().DinosaurDatas[myCardId[0]].Card;
        atkstr = myCardAtk[0].ToString();
        readymycardatk.text = "";
        for (int i = 0; i < atkstr.Length; i++)
        {
            readymycardatk.text += string.Format("<sprite={0}>", atkstr.Substring(i, 1));
        }
        defstr = myCardDef[0].ToString();
        readymycarddef.text = "";
        for (int i = 0; i < defstr.Length; i++)
        {
            readymycarddef.text += string.Format("<sprite={0}>", defstr.Substring(i, 1));
        }
        speedstr = myCardSpeed[0].ToString();
        readymycardspeed.text = "";
        for (int i = 0; i < speedstr.Length; i++)
        {
            readymycardspeed.text += string.Format("<sprite={0}>", speedstr.Substring(i, 1));
        }
        hpstr = myCardHp[0].ToString();
        readymycardhp.text = "";
        for (int i = 0; i < hpstr.Length; i++)
        {
            readymycardhp.text += string.Format("<sprite={0}>", int.Parse(hpstr.Substring(i, 1)) + 10);
        }
        readymycardfurymode.SetActive(myCardCount[0] >= 10);
        readymycardcount.text = "x" + myCardCount[0];

        //暂停
        yield return new WaitForSeconds(1.5f);

        //ready消失
        ready.SetActive(false);
        
        //开始
        StartCoroutine(Round());
    }

    /// <summary>
    /// Shows the round banner for 2 seconds, then runs Fight for the new round. The skip button is
    /// offered only once GuideIndex has reached 20.
    /// </summary>
    private IEnumerator Round()
    {   
        //回合显示
        round.SetActive(true);
        // Incremented before use: from here on, roundIndex is 1 to 3, and every per-round array is
        // read at roundIndex - 1.
        roundIndex++;
        roundnum.text = string.Format("第 {0} 回 合", roundIndex);
        roundnumfx.text = string.Format("第 {0} 回 合", roundIndex);

        //暂停
        yield return new WaitForSeconds(2f);

        //回合消失
        round.SetActive(false);

        //跳过
        skipbtn.gameObject.SetActive(DataManager.Get().GuideIndex >= 20);

        //显示
        StartCoroutine(Fight());
    }

    /// <summary>
    /// Plays one round. It resets the fight panel, reveals both cards, animates the player's copies
    /// stacking and dissolves shields that will not hold. It then runs up to four alternating
    /// attacks, decides the round, and moves on to the next Round or to Ending. Every wait uses
    /// scaled time, so Skip speeds up the whole sequence.
    /// </summary>
    private IEnumerator Fight()
    {
        //回合显示
        fight.SetActive(true);

        fightAnimator.speed = 1;
        fightAnimator.SetTrigger("showup");
        // The overlap art starts transparent and becomes visible only after the first stacked copy
        // lands.
        mycardoverlap.color = new Color(1, 1, 1, 0);
        enemycardfurymode.enabled = enemycardfurymodefx.enabled = false;
        mycardfurymode.enabled = mycardfurymodefx.enabled = false;
        mycard.color = enemycard.color = Color.white;
        //回合数
        fightroundnum.text = string.Format("第\n{0}\n回\n合", roundIndex.ToString());
        //敌方卡牌
        enemycardoverlap.enabled = enemyCardCount[roundIndex - 1] > 1;
        // Enemy copy stacking is not animated; its overlap art, count and buff text appear at once
        // from the values prepared in OnInit.
        enemycard.sprite = DataManager.Get().DinosaurDatas[enemyCardId[roundIndex - 1]].Card;
        enemycardcount.text = "x" + enemyCardCount[roundIndex - 1];
        enemycardbuff.text = string.Format("同名卡加成\n<color=#FFF700>攻击 +{0}%</color>\n<color=#00FFFD>防御 +{0}%</color>\n<color=#FF88D2>速度 +{0}%</color>\n<color=#A2FF6C>血量 +{0}%</color>", roundEnemyRatio[roundIndex - 1]);
        // Restarts the enemy buff text animation from the beginning for each round.
        enemycardbuffdotween.DORestart();
        //我方卡牌
        mycard.sprite = DataManager.Get().DinosaurDatas[myCardId[roundIndex - 1]].Card;
        myextracard.sprite = mycard.sprite;
        mycardcount.text = "x1";
        mycardbuff.text = "";
        // Parks the extra card at its start point; the stacking tween below moves it from here to
        // the card centre once per extra copy.
        myextracard.transform.localPosition = new Vector3(-1125, -1000);
        //护盾 反伤
        myshield.SetFloat("_Dissolve", 0f);
        enemyshield.SetFloat("_Dissolve", 0f);
        myreflectdamage.gameObject.SetActive(false);
        enemyreflectdamage.gameObject.SetActive(false);
        myshieldroot.SetActive(false);
        enemyshieldroot.SetActive(false);
        myreflectexplosion.SetActive(false);
        enemyreflectexplosion.SetActive(false);
        //数值
        var atkstr = myCardAtk[roundIndex - 1].ToString();
        // All four player stat texts are cleared in one statement, so the loops below only append.
        mycardatk.text = mycarddef.text = mycardspeed.text = mycardhp.text = "";
        for (int i = 0; i < atkstr.Length; i++)
        {
            mycardatk.text += string.Format("<sprite={0}>", atkstr.Substring(i, 1));
        }
        // The extra card that flies in during stacking shows the same stats as the main card.
        myextracardatk.text = mycardatk.text;
        var defstr = myCardDef[roundIndex - 1].ToString();
        for (int i = 0; i < defstr.Length; i++)
        {
            mycarddef.text += string.Format("<sprite={0}>", defstr.Substring(i, 1));
        }
        myextracarddef.text = mycarddef.text;
        var speedstr = myCardSpeed[roundIndex - 1].ToString();
        for (int i = 0; i < speedstr.Length; i++)
        {
            mycardspeed.text += string.Format("<sprite={0}>", speedstr.Substring(i, 1));
        }
        myextracardspeed.text = mycardspeed.text;
        var hpstr = myCardHp[roundIndex - 1].ToString();
        for (int i = 0; i < hpstr.Length; i++)
        {
            mycardhp.text += string.Format("<sprite={0}>", int.Parse(hpstr.Substring(i, 1)) + 10);
        }
        myextracardhp.text = mycardhp.text;
        // Working HP for this round starts at the card's full HP; attacks subtract from it, and
        // OnReflect redraws from it.
        myHp = myCardHp[roundIndex - 1];
        // Enemy stats stay blank during the 0.75-second pause, then are filled in.
        enemycardatk.text = enemycarddef.text = enemycardspeed.text = enemycardhp.text = "";
        //暂停1
        yield return new WaitForSeconds(0.75f);
        //数值
        atkstr = enemyCardAtk[roundIndex - 1].ToString();
        for (int i = 0; i < atkstr.Length; i++)
        {
            enemycardatk.text += string.Format("<sprite={0}>", atkstr.Substring(i, 1));
        }
        defstr = enemyCardDef[roundIndex - 1].ToString();
        for (int i = 0; i < defstr.Length; i++)
        {
            enemycarddef.text += string.Format("<sprite={0}>", defstr.Substring(i, 1));
        }
        speedstr = enemyCardSpeed[roundIndex - 1].ToString();
        for (int i = 0; i < speedstr.Length; i++)
        {
            enemycardspeed.text += string.Format("<sprite={0}>", speedstr.Substring(i, 1));
        }
        hpstr = enemyCardHp[roundIndex - 1].ToString();
        for (int i = 0; i < hpstr.Length; i++)
        {
            enemycardhp.text += string.Format("<sprite={0}>", int.Parse(hpstr.Substring(i, 1)) + 10);
        }
        enemyHp = enemyCardHp[roundIndex - 1];
        //暂停2
        yield return new WaitForSeconds(0.25f);
        //卡牌动画
        enemycardfurymode.enabled = enemycardfurymodefx.enabled = enemyCardCount[roundIndex - 1] >= 10;
        // myRatio is used only for the buff text; the combat stats were fixed in OnInit and are
        // not changed here.
        float myRatio = 0;
        if (myCardCount[roundIndex - 1] > 1)
        {
            int count = 1;
            // Timing of the copy stacking. Up to 10 copies, each move takes 0.2 seconds, so 4
            // copies loop 3 times and the coroutine waits 0.6 seconds. Above 10 copies, the moves
            // share 1.8 seconds, so 19 copies take 0.1 seconds each, and the coroutine waits a
            // flat 2 seconds.
            float wait = myCardCount[roundIndex - 1] <= 10 ? (myCardCount[roundIndex - 1] - 1) * 0.2f : 2;
            float speed = myCardCount[roundIndex - 1] <= 10 ? 0.2f : 1.8f / (myCardCount[roundIndex - 1] - 1);
            // Each loop restarts the move from the parked position; OnStepComplete then raises the
            // shown count by one and recomputes the buff text and fury state for that count.
            myextracard.transform.DOLocalMove(Vector3.zero, speed).SetLoops(myCardCount[roundIndex - 1] - 1).OnStepComplete(() => 
            {
                count++;
                mycardoverlap.color = Color.white;
                mycardcount.text = "x" + count;
                myRatio = DataManager.Get().DinosaurCardQualityRatio[(DataManager.Get().DinosaurDatas[myCardId[roundIndex - 1]].QualityNumber - 1)] * (count - 1) * 100;
                mycardbuff.text = string.Format("同名卡加成\n<color=#FFF700>攻击 +{0}%</color>\n<color=#00FFFD>防御 +{0}%</color>\n<color=#FF88D2>速度 +{0}%</color>\n<color=#A2FF6C>血量 +{0}%</color>", myRatio);
                mycardfurymode.enabled = count >= 10;
                mycardfurymodefx.enabled = count >= 10;
                SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Overlap);
            });
            yield return new WaitForSeconds(wait);
        }
        // Plays the player's buff text animation; the text is empty when only one copy is owned.
        mycardbuffdotween.DORestart();
        //饰盾展示
        myshieldroot.SetActive(true);
        enemyshieldroot.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        // A shield dissolves when the opposing attack reaches its card's defence, the same test
        // that decides full damage in the first two attacks.
        bool myDissolve = myCardDef[roundIndex - 1] <= enemyCardAtk[roundIndex - 1];
        bool enemyDissolve = enemyCardDef[roundIndex - 1] <= myCardAtk[roundIndex - 1];
        if (myDissolve || enemyDissolve)
        {
            float dissolve = 0;
            // dissolve climbs from 0 by frame time until it reaches 1, which takes about one
            // second of game time.
            while (dissolve < 1)
            {
                yield return new WaitForEndOfFrame();
                dissolve += Time.deltaTime;
                if (myDissolve) myshield.SetFloat("_Dissolve", dissolve);
                if (enemyDissolve) enemyshield.SetFloat("_Dissolve", dissolve);
            }
        }
        // A shield stays up only for a card whose defence is above the opposing attack, which are
        // the cases where that card reflects in the first two attacks.
        myshieldroot.SetActive(!myDissolve);
        enemyshieldroot.SetActive(!enemyDissolve);
        yield return new WaitForSeconds(0.5f);

        //战斗过程计算
        bool firstAttack = myCardSpeed[roundIndex - 1] >= enemyCardSpeed[roundIndex - 1];
        bool playerWin = false;
        bool battleIsOver = false;
        // Up to four attack steps, two per side. In the first two steps, an attack at or above the
        // defender's defence deals the full attack to the defender, while a weaker one deals half
        // its attack, truncated, back to the attacker; for example, attack 30 against defence 40
        // costs the attacker 15. In the last two steps every attack deals full damage. A side
        // reaching 0 HP ends the round at once.
        for (int i = 0; i < 4; i++)
        {
            //隐藏反弹
            myreflectdamage.gameObject.SetActive(false);
            enemyreflectdamage.gameObject.SetActive(false);
            //暂停
            yield return new WaitForSeconds(i == 0 ? 0 : 0.5f);
            //数值计算
            battleIsOver = false;
            bool canreflect = i <= 1;
            isReflect = false;
            playerTurn = false;
            if (canreflect)
            {
                if (firstAttack)
                {
                    if (myCardAtk[roundIndex - 1] >= enemyCardDef[roundIndex - 1])
                    {
                        roundDamage[roundIndex - 1] = myCardAtk[roundIndex - 1];
                        enemyHp -= roundDamage[roundIndex - 1];
                        if (enemyHp <= 0)
                        {
                            enemyHp = 0;
                            battleIsOver = true;
                            playerWin = true;
                        }
                    }
                    else
                    {
                        roundDamage[roundIndex - 1] = (int)(myCardAtk[roundIndex - 1] * 0.5f);
                        myHp -= roundDamage[roundIndex - 1];
                        if (myHp <= 0)
                        {
                            myHp = 0;
                            battleIsOver = true;
                            playerWin = false;
                        }
                        // isReflect tells OnReflect and the damage text that this step hurt the
                        // attacker rather than the defender.
                        isReflect = canreflect;
                    }
                    playerTurn = true;
                }
                else
                {
                    if (enemyCardAtk[roundIndex - 1] >= myCardDef[roundIndex - 1])
                    {
                        roundDamage[roundIndex - 1] = enemyCardAtk[roundIndex - 1];
                        myHp -= roundDamage[roundIndex - 1];
                        if (myHp <= 0)
                        {
                            myHp = 0;
                            battleIsOver = true;
                            playerWin = false;
                        }
                    }
                    else
                    {
                        roundDamage[roundIndex - 1] = (int)(enemyCardAtk[roundIndex - 1] * 0.5f);
                        enemyHp -= roundDamage[roundIndex - 1];
                        if (enemyHp <= 0)
                        {
                            enemyHp = 0;
                            battleIsOver = true;
                            playerWin = true;
                        }
                        isReflect = canreflect;
                    }
                    playerTurn = false;
                }
            }
            else
            {
                if (firstAttack)
                {
                    roundDamage[roundIndex - 1] = myCardAtk[roundIndex - 1];
                    enemyHp -= roundDamage[roundIndex - 1];
                    if (enemyHp <= 0)
                    {
                        enemyHp = 0;
                        battleIsOver = true;
                        playerWin = true;
                    }
                    playerTurn = true;
                }
                else
                {
                    roundDamage[roundIndex - 1] = enemyCardAtk[roundIndex - 1];
                    myHp -= roundDamage[roundIndex - 1];
                    if (myHp <= 0)
                    {
                        myHp = 0;
                        battleIsOver = true;
                        playerWin = false;
                    }
                    playerTurn = false;
                }
                isReflect = false;
            }
            // Switches sides for the next step.
            firstAttack = !firstAttack;
            var tempId = playerTurn ? myCardId[roundIndex - 1] : enemyCardId[roundIndex - 1];
            // Skill types 5 to 8 show one fifth of the damage, so 50 displays as -10; HP has
            // already been reduced by the full amount above.
            var damageDivisor = DataManager.Get().DinosaurDatas[tempId].SkillType >= 5 && DataManager.Get().DinosaurDatas[tempId].SkillType <= 8 ? 5 : 1;
            var damage = roundDamage[roundIndex - 1] / damageDivisor;

            //展示技能名称
            skillname.gameObject.SetActive(true);
            int[] skillimage = playerTurn ? DataManager.Get().DinosaurDatas[myCardId[roundIndex - 1]].SkillImage : DataManager.Get().DinosaurDatas[enemyCardId[roundIndex - 1]].SkillImage;
            for (int j = 0; j < skillname.childCount; j++)
            {
                skillname.GetChild(j).gameObject.SetActive(j < skillimage.Length);
            }
            // Each name image pops in from 20 times its size and from transparent, staggered by
            // 0.125 seconds per image; this needs skillnameimage to hold at least as many entries
            // as the attacker's skill images.
            for (int j = 0; j < skillimage.Length; j++)
            {
                skillnameimage[j].sprite = UIManager.Get().UIData.UI_SkillName[skillimage[j]];
                skillnameimage[j].transform.DOScale(Vector3.one * 20, 0.25f).From().SetDelay(j * 0.125f).SetEase(Ease.OutBack);
                skillnameimage[j].DOFade(0, 0.25f).From().SetDelay(j * 0.125f).SetEase(Ease.OutBack);
            }

            //播放动画
            SoundManager.Get().PlaySound(playerTurn ? myCardId[roundIndex - 1] : enemyCardId[roundIndex - 1]);
            // Waits until the staggered intro has ended: with 4 images, the last one starts at
            // 0.375 and ends at 0.625 seconds, inside the 1.0-second wait.
            yield return new WaitForSeconds(0.5f + skillimage.Length * 0.125f);
            // The animator picks the attack animation from the skill type and the direction from
            // the trigger.
            fightAnimator.SetInteger("type", DataManager.Get().DinosaurDatas[tempId].SkillType);
            fightAnimator.SetTrigger(playerTurn ? "attack" : "defence");
            // this.damage is the text field, and the plain damage is the local display value
            // computed above; reflected steps leave the text empty because OnReflect shows their
            // amount.
            this.damage.text = isReflect ? "" : "-" + damage;
            skillname.gameObject.SetActive(false);
            yield return new WaitForEndOfFrame();

            //爆炸
            myexplosion.SetActive(false);
            enemyexplosion.SetActive(false);
            //暂停
            yield return new WaitForSeconds(4f);
            //数值
            enemycardhp.text = mycardhp.text = ""; 
            // HP is redrawn from the working values after the 4-second animation window, using the
            // HP digit set.
            hpstr = myHp.ToString();
            for (int j = 0; j < hpstr.Length; j++)
            {
                mycardhp.text += string.Format("<sprite={0}>", int.Parse(hpstr.Substring(j, 1)) + 10);
            }
            hpstr = enemyHp.ToString();
            for (int j = 0; j < hpstr.Length; j++)
            {
                enemycardhp.text += string.Format("<sprite={0}>", int.Parse(hpstr.Substring(j, 1)) + 10);
            }
            //胜负判定
            if (battleIsOver)
            {
                // A knockout settles the round immediately and skips the remaining steps.
                if (playerWin)
                {
                    victoryCount++;
                }
                fightAnimator.SetTrigger(playerWin ? "total_attack" : "total_defence");
                break;
            }
        }

        // When all four steps pass without a knockout, the side with more HP left wins, and equal
        // HP counts as a player win.
        if (!battleIsOver)
        {
            if (myHp >= enemyHp)
            {
                victoryCount++;
                playerWin = true;
            }
            fightAnimator.SetTrigger(playerWin ? "total_attack" : "total_defence");
        }
        
        //切换关卡
        yield return new WaitForSeconds(1.5f);
        fight.SetActive(false);
        // Rounds 1 and 2 chain to the next Round; after round 3 the battle goes to Ending.
        if (roundIndex != 3)
        {
            StartCoroutine(Round()); 
        }
        else
        {
            StartCoroutine(Ending());
        }
    }

    //反伤
    public void OnReflect()
    {
        // Reads the step state that Fight left. On a reflected step, it labels the attacker's side
        // with the reflected amount, plays the defender's shield explosion, sets the defender's
        // shield to full dissolve, and restarts the tween with id myreflect or enemyreflect. On
        // every call, it redraws both HP values from the current working values.
        myreflectdamage.gameObject.SetActive(isReflect && playerTurn);
        enemyreflectdamage.gameObject.SetActive(isReflect && !playerTurn);
        myreflectdamage.text = isReflect && playerTurn ? "反伤-" + roundDamage[roundIndex - 1] : "";
        enemyreflectdamage.text = isReflect && !playerTurn ? "反伤-" + roundDamage[roundIndex - 1] : "";
        myreflectexplosion.SetActive(isReflect && !playerTurn);
        enemyreflectexplosion.SetActive(isReflect && playerTurn); 
        if (isReflect) (!playerTurn ? myshield : enemyshield).SetFloat("_Dissolve", 1);
        enemycardhp.text = mycardhp.text = "";
        var hpstr = myHp.ToString();
        for (int j = 0; j < hpstr.Length; j++)
        {
            mycardhp.text += string.Format("<sprite={0}>", int.Parse(hpstr.Substring(j, 1)) + 10);
        }
        hpstr = enemyHp.ToString();
        for (int j = 0; j < hpstr.Length; j++)
        {
            enemycardhp.text += string.Format("<sprite={0}>", int.Parse(hpstr.Substring(j, 1)) + 10);
        }
        if (isReflect)
        {
            DOTween.Restart(playerTurn ? "myreflect" : "enemyreflect");
        }
    }

    //跳过
    private void Skip()
    {
        // Triples game speed, so every WaitForSeconds, delta-time step and scaled tween in the
        // battle runs faster until Ending sets the scale back to 1.
        Time.timeScale = 3f;
    }

    private IEnumerator Ending()
    {
        // Restores normal speed in case Skip was used.
        Time.timeScale = 1;
        ending.SetActive(true);

        // The score reads wins:losses out of three rounds, for example 2:1.
        score.text = string.Format("{0}:{1}", victoryCount, 3 - victoryCount);
        if (victoryCount >= 2)
        {
            //关卡
            if (GameManager.Get().GameMode == GameMode.GameMode_Map )
            {   
                //额外奖励
                if ((DataManager.Get().MapIndex + 1) % 5 == 0)
                {
                    // On every map level where MapIndex + 1 is a multiple of 5, a win shows the
                    // extra card popup and grants one copy of that map's reward card.
                    extrareward.SetActive(true);
                    extrarewarddotween.DORestart();
                    // RewardCardId is stored 1-based in map data, so every lookup subtracts one;
                    // the card is shown at its base stats from the GetOriginal lookups.
                    cardreward.sprite = DataManager.Get().DinosaurDatas[DataManager.Get().MapDatas[DataManager.Get().MapIndex].RewardCardId - 1].Card;
                    int tempAtk = DataManager.Get().GetOriginalDinosaurAttack(DataManager.Get().MapDatas[DataManager.Get().MapIndex].RewardCardId - 1);
                    int tempDef = DataManager.Get().GetOriginalDinosaurDefence(DataManager.Get().MapDatas[DataManager.Get().MapIndex].RewardCardId - 1);
                    int tempSpeed = DataManager.Get().GetOriginalDinosaurSpeed(DataManager.Get().MapDatas[DataManager.Get().MapIndex].RewardCardId - 1);
                    int tempHp = DataManager.Get().GetOriginalDinosaurHp(DataManager.Get().MapDatas[DataManager.Get().MapIndex].RewardCardId - 1);
                    var atkstr = tempAtk.ToString();
                    cardrewardatk.text = "";
                    for (int i = 0; i < atkstr.Length; i++)
                    {
                        cardrewardatk.text += string.Format("<sprite={0}>", atkstr.Substring(i, 1));
                    }
                    var defstr = tempDef.ToString();
                    cardrewarddef.text = "";
                    for (int i = 0; i < defstr.Length; i++)
                    {
                        cardrewarddef.text += string.Format("<sprite={0}>", defstr.Substring(i, 1));
                    }
                    var speedstr = tempSpeed.ToString();
                    cardrewardspeed.text = "";
                    for (int i = 0; i < speedstr.Length; i++)
                    {
                        cardrewardspeed.text += string.Format("<sprite={0}>", speedstr.Substring(i, 1));
                    }
                    var hpstr = tempHp.ToString();
                    cardrewardhp.text = "";
                    for (int i = 0; i < hpstr.Length; i++)
                    {
                        cardrewardhp.text += string.Format("<sprite={0}>", int.Parse(hpstr.Substring(i, 1)) + 10);
                    }
                    // The popup card mirrors the card shown in the ending panel.
                    extracardreward.sprite = cardreward.sprite;
                    extracardrewardatk.text = cardrewardatk.text;
                    extracardrewarddef.text = cardrewarddef.text;
                    extracardrewardspeed.text = cardrewardspeed.text;
                    extracardrewardhp.text = cardrewardhp.text;
                    // The granted copy is added, and the whole count table is saved at once,
                    // before the player presses any button.
                    DataManager.Get().DinosaurCardCount[DataManager.Get().MapDatas[DataManager.Get().MapIndex].RewardCardId - 1]++;
                    ES3.Save("DinosaurCardCount", DataManager.Get().DinosaurCardCount);
                }
                else
                {
                    // Without the extra reward, the victory animation plays straight away; with
                    // it, Confirm later plays the extra animation instead.
                    endingAnimator.SetTrigger("victory");
                    extrareward.SetActive(false);
                }

                // A map win advances progress by one level, capped at 150, so a win at the cap
                // leaves it at 150.
                DataManager.Get().MapIndex++;
                if (DataManager.Get().MapIndex > 150)
                {
                    DataManager.Get().MapIndex = 150;
                }
                ES3.Save("MapIndex", DataManager.Get().MapIndex);
                // These flags tell the map or battle view to refresh when it is next shown.
                DataManager.Get().RefreshMapView = true;
            }
            //挑战赛
            else
            {
                // In challenge mode, a win sets that enemy's entry in the saved state table to
                // false and advances the battle reward progress by one.
                DataManager.Get().BattleEnemyState[GameManager.Get().EnemyIndex] = false;
                ES3.Save("BattleEnemyState", DataManager.Get().BattleEnemyState);
                DataManager.Get().BattleRewardProgress++;
                ES3.Save("BattleRewardProgress", DataManager.Get().BattleRewardProgress);
                DataManager.Get().RefreshBattleView = true;
                endingAnimator.SetTrigger("victory");
                extrareward.SetActive(false);
            }
            //成功提示
            title.text = "哈哈哈！\n       厉害了这战斗力！";
            //奖励
            rewardCount = GameManager.Get().EnemyReward;
            reward.text = "钻石\nx" + rewardCount;
            rewardAdTimes = 5;

            // At guide step 18 the guide is notified, and block wraps the send so that this view's
            // own handler does not claim the reward during it.
            if (DataManager.Get().GuideIndex == 18)
            {
                block = true;
                UINotify.Get().SendNotification(UIEvent.OnGuideNotifycation);
                block = false;
            }

            // Short wait after a win; the defeat branch has no wait.
            yield return new WaitForSeconds(1.75f);
        }
        else
        {
            // Defeat leaves map and challenge progress unchanged.
            endingAnimator.SetTrigger("defeat");
            title.text = "千万别气馁！加油！\n抽卡可以增强战力！";
        }
    }

    /// <summary>
    /// Adds the base reward to the saved coins and plays the reward effect. It then closes this
    /// view, opens the menu plus the map or battle view for the current mode, and loads the menu
    /// scene.
    /// </summary>
    private void GainReward()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        DataManager.Get().Coin += rewardCount;
        ES3.Save("Coin", DataManager.Get().Coin);
        FxManager.Get().SpawnFx(UIManager.Get().UIData.Fx_Reward);
        Destroy(true, true);
        UIManager.Get().CreateView(UI_Type_Enum.E_Menu);
        UIManager.Get().CreateView(GameManager.Get().GameMode == GameMode.GameMode_Map ? UI_Type_Enum.E_Map : UI_Type_Enum.E_Battle);
        LoadingManager.Get().LoadNextScene("scene_menu");
    }

    private void GainRewardByAd()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        // Same payout path as GainReward, but multiplied by rewardAdTimes and run only inside the
        // callback handed to the ad manager, so nothing is paid or closed here directly.
        AdManager.Get().PlayRewardVideo(() => 
        {
            DataManager.Get().Coin += rewardCount * rewardAdTimes;
            ES3.Save("Coin", DataManager.Get().Coin);
            FxManager.Get().SpawnFx(UIManager.Get().UIData.Fx_Reward);
            Destroy(true, true);
            UIManager.Get().CreateView(UI_Type_Enum.E_Menu);
            UIManager.Get().CreateView(GameManager.Get().GameMode == GameMode.GameMode_Map ? UI_Type_Enum.E_Map : UI_Type_Enum.E_Battle);
            LoadingManager.Get().LoadNextScene("scene_menu");
        });
    }

    /// <summary>
    /// Closes the extra card popup and plays the ending's extra animation; Ending has already
    /// granted the card.
    /// </summary>
    private void Confirm()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        endingAnimator.SetTrigger("extra");
        extrareward.SetActive(false);
    }

    public void OnGuideNotifycation()
    {
        // Guide handler: at step 18 it claims the base reward as if confirm had been pressed,
        // unless Ending is in the middle of sending the notification.
        var index = DataManager.Get().GuideIndex;
        if (index == 18 && !block)
        {
            GainReward();
        }    
    }
}
