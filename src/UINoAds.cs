/*
 * Clicking marks a purchase in progress, then requests the no-ads product.
 */
using UnityEngine;

public class UINoAds : MonoBehaviour
{
    void OnClick()
    {
        Database.Buying = true;
        AlleTro.Bridge.buyProduct(AppEventHandlerData.Instance.noAdsProduct.productId);
    }
}
