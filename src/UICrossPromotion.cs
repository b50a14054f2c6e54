/*
 * Opens the cross-promotion URL stored at index 0, through the native bridge.
 */
using UnityEngine;

public class UICrossPromotion : MonoBehaviour
{
    void OnClick()
    {
        AlleTro.Bridge.openUrl(Database.LoadUrlIconCrossPromotion(0));
    }
}
