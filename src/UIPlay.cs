/*
 * Play button that tracks the focused player from FocusPlayer events, resetting to 0 on each
 * enable. A click starts play when that player, or everything, is unlocked; otherwise it starts
 * buying that player's product.
 */
using UnityEngine;

public class UIPlay : MonoBehaviour
{
    private int focusPlayer;

    void OnEnable()
    {
        EventManager.FocusPlayer += focusPlayerHandler;
        focusPlayer = 0;
    }

    void OnDisable()
    {
        EventManager.FocusPlayer -= focusPlayerHandler;
    }

    void focusPlayerHandler(object sender, FocusPlayerEventArgs e)
    {
        focusPlayer = e.FocusedPlayer;
    }

    void OnClick()
    {
        if (Database.LoadUnlockPlayer(focusPlayer) || Database.LoadUnlockAll())
        {
            UIManager.Instance.ClosePanelSelect();

            EventManager.OnClickToPlay();
        }
        else
        {
            Database.Buying = true;
            AlleTro.Bridge.buyProduct(AppEventHandlerData.Instance.playerProducts[focusPlayer].productId);
        }
    }
}
