/*
 * Shows the player's level. While enabled, the HUD listens for the player-info sub-event and
 * copies key 1 into PlayerLevel. The listener is added in OnEnable and removed in OnDisable, so a
 * disabled HUD misses level updates.
 */
using ExitGames.Client.Photon;
using Hope.Common.Code;

/// <summary>The HUD: the player's level, from the player-info event (key 1).</summary>
public class 视图_HUD : BaseViewModel<视图_HUD>
{
    private int _playerLevel;
    public int PlayerLevel
    {
        get { return _playerLevel; }
        set { SetProperty(ref _playerLevel, value); }
    }

    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.玩家信息, On玩家信息);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.玩家信息, On玩家信息);
    }

    private void On玩家信息(EventData response)
    {
        // A missing key 1, or a value that is not a boxed int, leaves the last level shown.
        if (GameUtils.TryReadDic(response.Parameters, 1, out int level)) PlayerLevel = level;
    }
}
