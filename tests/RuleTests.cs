/*
 * Checks DataManager's scene-free rules (map rewards, battle outcome, card stats) on instances
 * given the dinosaur data asset. It also checks two engine-bound behaviours: the stage effect's
 * rotation over time and UINotify delivery to subscribers. It shares the in-process engine
 * collection, so these tests run one after another with the other in-process tests.
 */
using UnityEngine;

/// <summary>The rules the jobs rest on that need no scene, in-process.</summary>
[Collection("In-process engine")]
public class RuleTests
{
    /// <summary>
    /// Each listed id adds one copy, so repeated ids give several copies.
    /// </summary>
    static DataManager Data(params int[] owned)
    {
        var data = new DataManager();
        data.DinosaurDatas = Resources.Load<DinosaurDataList>("data/data_dinosaur_all").DinosaurDatas.ToArray();
        foreach (int id in owned) data.DinosaurCardCount[id]++;
        return data;
    }

    [Fact]
    public void MapRewardRisesByTierAndDoublesOnEveryFifthStage()
    {
        var data = Data();
        // Sets MapIndex and reads the reward: maps 0, 20 and 50 give 20, 50 and 150, and maps 4,
        // 24 and 54 give double that.
        int Reward(int map) { data.MapIndex = map; return data.GetMapReward(); }
        Assert.Equal(new[] { 20, 40, 50, 100, 150, 300 }, new[] { Reward(0), Reward(4), Reward(20), Reward(24), Reward(50), Reward(54) });
    }

    [Fact]
    public void BattleResultComparesAttackWithItsPercentBonusAndATieGoesToThePlayer()
    {
        var data = Data();
        int damage = 0;
        int atk0 = data.DinosaurDatas[0].Attack;
        // Equal sides: the tie goes to the player, and damage is card 0's attack.
        Assert.True(data.GetBattleResult(0, 0, 0, 0, ref damage));
        Assert.Equal(atk0, damage);
        // With the fourth argument at 10 the player loses, and damage stays the base attack.
        Assert.False(data.GetBattleResult(0, 0, 0, 10, ref damage));
        Assert.Equal(atk0, damage);
        Assert.True(data.GetBattleResult(0, 20, 0, 10, ref damage));
        // These arguments add 10 percent: damage is atk0 plus atk0·10/100, cut to an int.
        Assert.Equal((int)(atk0 + atk0 * 10f / 100), damage);
    }

    [Fact]
    public void StatsOfAnOwnedCardGrowWithCopiesAnUnownedCardShowsItsBaseAndAnEmptySlotIsZero()
    {
        var data = Data(5, 5, 5);
        var card = data.DinosaurDatas[5];
        // Three copies give a bonus of 2 times the quality ratio of the card's quality; the ratio
        // table starts at quality 1.
        float bonus = 2 * data.DinosaurCardQualityRatio[card.QualityNumber - 1];
        Assert.Equal((int)(card.Attack + card.Attack * bonus), data.GetDinosaurAttack(5));
        Assert.Equal((int)(card.Hp + card.Hp * bonus), data.GetDinosaurHp(5));
        // Card 6 is not owned, so it shows its base defence; slot -1 is empty and gives 0, and
        // passing 3 matches the owned count of card 5.
        Assert.Equal(data.DinosaurDatas[6].Defence, data.GetDinosaurDefence(6));
        Assert.Equal(0, data.GetDinosaurSpeed(-1));
        Assert.Equal(data.GetDinosaurAttack(5), data.GetDinosaurAttack(5, 3));
    }

    [Fact]
    public void TheCurrentStagesEffectTurnsAFullCircleEvery30Seconds()
    {
        // The singleton is used because the map item view reads from it.
        var data = DataManager.Get();
        data.DinosaurDatas = Data().DinosaurDatas;
        data.MapDatas = Resources.Load<MapDataList>("data/data_map_all").MapDatas.ToArray();
        data.MapIndex = 0;
        var item = UIManager.Get().CreateView<MapItemView>(UI_Type_Enum.E_MapItem);
        item.InitUI(0);
        // 7.5 s is a quarter of 30 s, so the effect is at -90 degrees, within 1 degree.
        EngineHost.Run(7.5f);
        Assert.Equal(-90f, item.transform.Find("select/fx").localEulerAngles.z, 1f);
        UnityEngine.Object.DestroyImmediate(item.gameObject);
    }

    class Listener : BaseViewAction
    {
        public readonly List<NotificationData> Heard = new List<NotificationData>();
        /// <summary>
        /// Subscribes only to UpdateCoin.
        /// </summary>
        public override List<UIEvent> RegisterNotifications() => new List<UIEvent> { UIEvent.UpdateCoin };
        public override void HandleNotification(NotificationData data) => Heard.Add(data);
    }

    [Fact]
    public void NotificationsReachOnlyTheActionsSubscribedToThem()
    {
        var listener = new Listener { ViewComponent = new GameObject("view").AddComponent<BaseView>() };
        UINotify.Get().AddObserver(listener);
        // UpdateCard must not reach the listener; UpdateCoin must arrive once with its payload of
        // 7.
        UINotify.Get().SendNotification(UIEvent.UpdateCard);
        UINotify.Get().SendNotification(UIEvent.UpdateCoin, 7);
        Assert.Equal(UIEvent.UpdateCoin, Assert.Single(listener.Heard).Name);
        Assert.Equal(7, listener.Heard[0].Data[0]);
        // UINotify is shared, so the listener is removed for later tests.
        UINotify.Get().RemoveObserver(listener);
    }
}
