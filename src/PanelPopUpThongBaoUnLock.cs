using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The notice popup: a message and a close button. The loading screens show it when the
/// connection is lost.
/// </summary>
public class PanelPopUpThongBaoUnLock : MonoBehaviour
{
    public Text textPopUp1;

    public void ShowPopupDisconnectNetwork()
    {
        gameObject.SetActive(true);
        Debug.Log("notice: the connection is lost");
        textPopUp1.text = Lean.Localization.LeanLocalization.GetTranslationText("message/disconnectNetwork") ?? "";
    }

    public void OnClickClose()
    {
        Destroy(gameObject);
    }
}
