/*
 * Shows the leaderboard when Game Center is authenticated. Otherwise it saves a flag to show it
 * and requests Game Center initialisation.
 */
using UnityEngine;

public class UILeaderboard : MonoBehaviour
{
    void OnClick()
    {
        if (AppEventHandler.IsPlayerGameCenterAuthenticated())
        {
            AlleTro.Bridge.showLeaderboard(AppEventHandlerData.Instance.LeaderboardId);
        }
        else
        {
            Database.SaveShowingLeaderboard(true);
            EventManager.OnInitGameCenter();
        }
    }
}
