using System;
using ReferralSocial;
using UnityEngine;

/// <summary>
/// The share suggestion shown with a screenshot (Referral.TakeScreenshot): share it now, or later.
/// Either way the share ends; the registered callback hears whether the child chose later.
/// </summary>
public class ReferralSuggestController : MonoBehaviour
{
    private Action<bool> laterCallback;

    public void RegisterLaterCallback(Action<bool> isLater)
    {
        laterCallback = isLater;
    }

    public void OnClickShare() => Close(false);

    public void OnClickLater() => Close(true);

    private void Close(bool isLater)
    {
        Referral.isStartingShare = false;
        gameObject.SetActive(false);
        laterCallback?.Invoke(isLater);
    }
}
