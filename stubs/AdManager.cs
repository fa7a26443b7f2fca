// Stand-in for the channel ad SDK service (AdManager): no ads are shown; every call prints what it would
// show, and a reward video always counts as watched to the end.
using System;
using UnityEngine;

public class AdManager : SingletonMonoBehaviour<AdManager>
{
    /// <summary>
    /// 当前渠道：环境变量 AD_CHANNEL（如 "Oppo" 或 "ChannelType_Oppo"），未设置时为 ChannelType_Nothing
    /// </summary>
    public ChannelType CurrentChannel = ReadChannel();

    static ChannelType ReadChannel()
    {
        string value = Environment.GetEnvironmentVariable("AD_CHANNEL");
        if (string.IsNullOrEmpty(value))
        {
            return ChannelType.ChannelType_Nothing;
        }
        ChannelType channel;
        if (Enum.TryParse("ChannelType_" + value, true, out channel) || Enum.TryParse(value, true, out channel))
        {
            return channel;
        }
        Debug.LogWarning("AD_CHANNEL names no channel: " + value);
        return ChannelType.ChannelType_Nothing;
    }

    /// <summary>
    /// 激励视频：直接看完并发放奖励
    /// </summary>
    public void PlayRewardVideo(Action onReward)
    {
        Console.WriteLine("[ad] reward video watched");
        if (onReward != null)
        {
            onReward();
        }
    }

    public void PlayNative()
    {
        Console.WriteLine("[ad] native ad shown");
    }

    public void MoreGames()
    {
        Console.WriteLine("[ad] more games shown");
    }
}
