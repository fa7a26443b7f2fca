/*
 * Draws one node of the map path, set up by InitUI with its index and compared against
 * DataManager.MapIndex. Nodes below MapIndex are passed, the node equal to it is current and the
 * only clickable one, and nodes above it are locked. The current node runs looping rotate and
 * bounce tweens. A node whose map data names a reward card shows that card, with its base stats
 * drawn as TextMesh Pro sprite digits. Select starts a map battle against the current map's enemy,
 * and UpdateUI refreshes only the MapIndex-dependent state after progress changes.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MapItemView : BaseView
{
    private Image line;
    private GameObject select;
    private Transform selectfx;
    private Transform selectmark;
    private Button selectbtn;
    private Image bg;
    private GameObject pass;
    private GameObject lockobj;
    private Text num;
    private Text mapname;

    private GameObject reward;
    private Image cardicon;
    private TextMeshProUGUI cardatk;
    private TextMeshProUGUI carddef;
    private TextMeshProUGUI cardspeed;
    private TextMeshProUGUI cardhp;
    private Text cardquality;
    private Text cardname;

    /// <summary>
    /// Set by InitUI and read by UpdateUI to repeat the state comparison.
    /// </summary>
    private int index;

    private void Awake()
    {
        line = this.GetChildComponent<Image>("line", true);

        select = GetChild("select", true);
        selectfx = GetChild("fx", select, true).transform;
        selectmark = GetChild("mark", select, true).transform;
        selectbtn = this.GetChildComponent<Button>("selectbtn", true);
        selectbtn.onClick.AddListener(() =>
        {
            Select();
        });
        bg = selectbtn.GetComponent<Image>();

        pass = GetChild("pass", true);
        lockobj = GetChild("lock", true);
        num = this.GetChildComponent<Text>("num", true);
        mapname = this.GetChildComponent<Text>("name", true);

        reward = GetChild("reward", true);
        cardicon = this.GetChildComponent<Image>("card", reward, true);
        cardatk = this.GetChildComponent<TextMeshProUGUI>("atk", reward, true);
        carddef = this.GetChildComponent<TextMeshProUGUI>("def", reward, true);
        cardspeed = this.GetChildComponent<TextMeshProUGUI>("speed", reward, true);
        cardhp = this.GetChildComponent<TextMeshProUGUI>("hp", reward, true);
        cardquality = this.GetChildComponent<Text>("quality", reward, true);
        cardname = this.GetChildComponent<Text>("name", reward, true);
    }

    public void InitUI(int index)
    {
        this.index = index;
        // Nodes zigzag, with even indices at x -200 and odd ones at 200, rising 500 per index from
        // y -37250, so index 3 lands at (200, -35750).
        transform.localPosition = new Vector3(200 * (index % 2 == 0 ? -1 : 1), -37250f) + Vector3.up * 500f * index;
        // Index 149 gets no connecting line.
        line.gameObject.SetActive(index != 149);
        // The line uses >= while the background uses >, so the current node keeps a normal
        // background but a greyed line.
        line.material = index >= DataManager.Get().MapIndex ? UIManager.Get().UIData.Mat_UI_DisableState : null;
        // The line tilts -130 degrees on even nodes and -50 on odd ones, following the zigzag.
        line.transform.localEulerAngles = index % 2 == 0 ? Vector3.forward * -130f : Vector3.forward * -50;

        select.SetActive(index == DataManager.Get().MapIndex);
        if (index == DataManager.Get().MapIndex)
        {
            // Only the current node gets the looping tweens: the effect turns once every 30
            // seconds, and the mark moves back and forth to local y 320 every half second.
            selectfx.DORotate(Vector3.forward * -360, 30, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
            selectmark.DOLocalMoveY(320, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
            
        }
        // Only the current node's button works, which Select relies on.
        selectbtn.interactable = index == DataManager.Get().MapIndex;
        bg.material = index > DataManager.Get().MapIndex ? UIManager.Get().UIData.Mat_UI_DisableState : null;
        pass.SetActive(index < DataManager.Get().MapIndex);
        lockobj.SetActive(index > DataManager.Get().MapIndex);
        num.text = (index + 1).ToString();
        num.color = index < DataManager.Get().MapIndex ? UIConstants.Color_Map_Pass : index == DataManager.Get().MapIndex ? UIConstants.Color_Map_Current : UIConstants.Color_Map_Lock;
        mapname.text = DataManager.Get().MapDatas[index].Name;
        // RewardCardId 0 means there is no reward card, and other ids are 1-based, hence the -1
        // when indexing DinosaurDatas.
        if (DataManager.Get().MapDatas[index].RewardCardId != 0)
        {
            reward.SetActive(true);
            // The reward card sits on the node's outer side, at x -265 for even indices and 265
            // for odd ones.
            reward.transform.localPosition = new Vector3(265 * (index % 2 == 0 ? -1 : 1), 150);
            cardicon.sprite = DataManager.Get().DinosaurDatas[DataManager.Get().MapDatas[index].RewardCardId - 1].Card;
            int attack = DataManager.Get().GetOriginalDinosaurAttack(DataManager.Get().MapDatas[index].RewardCardId - 1);
            int defence = DataManager.Get().GetOriginalDinosaurDefence(DataManager.Get().MapDatas[index].RewardCardId - 1);
            int speed = DataManager.Get().GetOriginalDinosaurSpeed(DataManager.Get().MapDatas[index].RewardCardId - 1);
            int hp = DataManager.Get().GetOriginalDinosaurHp(DataManager.Get().MapDatas[index].RewardCardId - 1);

            string atkStr = attack.ToString();
            cardatk.text = "";
            // Each decimal digit becomes one sprite tag, so attack 25 becomes
            // "<sprite=2><sprite=5>".
            for (int i = 0; i < atkStr.Length; i++)
            {
                cardatk.text += string.Format("<sprite={0}>", atkStr.Substring(i, 1));
            }
            string defStr = defence.ToString();
            carddef.text = "";
            for (int i = 0; i < defStr.Length; i++)
            {
                carddef.text += string.Format("<sprite={0}>", defStr.Substring(i, 1));
            }
            string speedStr = speed.ToString();
            cardspeed.text = "";
            for (int i = 0; i < speedStr.Length; i++)
            {
                cardspeed.text += string.Format("<sprite={0}>", speedStr.Substring(i, 1));
            }
            string hpStr = hp.ToString();
            cardhp.text = "";
            for (int i = 0; i < hpStr.Length; i++)
            {
                // HP digits use sprite indices 10 to 19, so hp 37 becomes
                // "<sprite=13><sprite=17>".
                cardhp.text += string.Format("<sprite={0}>", int.Parse(hpStr.Substring(i, 1)) + 10);
            }
            cardquality.text = DataManager.Get().DinosaurDatas[DataManager.Get().MapDatas[index].RewardCardId - 1].Quality + "卡";
            cardname.text = DataManager.Get().DinosaurDatas[DataManager.Get().MapDatas[index].RewardCardId - 1].Name;
        }
    }

    /// <summary>
    /// 选中
    /// </summary>
    public void Select()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);

        GameManager.Get().GameMode = GameMode.GameMode_Map;
        GameManager.Get().EnemyReward = DataManager.Get().GetMapReward();
        // Reads the enemy from MapIndex rather than this node's index, and these match because
        // only the current node's button can be clicked.
        GameManager.Get().EnemyCardId = DataManager.Get().MapDatas[DataManager.Get().MapIndex].CardId;
        GameManager.Get().EnemyCardCount = DataManager.Get().MapDatas[DataManager.Get().MapIndex].CardCount;
        GameManager.Get().EnemyPower= DataManager.Get().GetEnemyPower();
        UIManager.Get().CreateView(UI_Type_Enum.E_Prepare);
        UINotify.Get().SendNotification(UIEvent.CloseView);
    }

    /// <summary>
    /// Leaves the position, name, number text and reward card as InitUI set them.
    /// </summary>
    public void UpdateUI()
    {
        // The same rule as InitUI's >= check, written the other way round.
        line.material = index < DataManager.Get().MapIndex ? null : UIManager.Get().UIData.Mat_UI_DisableState;
        select.SetActive(index == DataManager.Get().MapIndex);
        if (index == DataManager.Get().MapIndex)
        {
            selectfx.DORotate(Vector3.forward * -360, 30, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
            selectmark.DOLocalMoveY(320, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
        }     
        selectbtn.interactable = index == DataManager.Get().MapIndex;
        bg.material = index > DataManager.Get().MapIndex ? UIManager.Get().UIData.Mat_UI_DisableState : null;
        pass.SetActive(index < DataManager.Get().MapIndex);
        lockobj.SetActive(index > DataManager.Get().MapIndex);
        num.color = index < DataManager.Get().MapIndex ? UIConstants.Color_Map_Pass : index == DataManager.Get().MapIndex ? UIConstants.Color_Map_Current : UIConstants.Color_Map_Lock;
    }
}
