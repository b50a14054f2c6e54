/*
 * Clicking calls RateIfNetworkAvailable on UniRate's shared instance.
 */
using UnityEngine;

public class UIRateUs : MonoBehaviour
{
    void OnClick()
    {
        UniRate.Instance.RateIfNetworkAvailable();
    }
}
