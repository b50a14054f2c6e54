/*
 * Save-me button. It only calls AdsManager.ShowIncentiviced.
 */
using UnityEngine;

public class UISaveMe : MonoBehaviour
{
    void OnClick()
    {
        AdsManager.ShowIncentiviced();
    }
}
