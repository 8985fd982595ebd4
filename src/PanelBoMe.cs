using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The parent gate ("for parents"): a sum only a grown-up answers. A right answer goes on to the
/// flow the gate was opened for (indexChild 1: the flash-sale registration; otherwise, as 14 from
/// the Benefit popup, the registration flow); a wrong one asks again; closing drops the gate.
/// </summary>
public class PanelBoMe : MonoBehaviour
{
    public int indexChild;
    public Text question;
    public InputField answer;

    int expected;

    private void Start()
    {
        int a = Random.Range(11, 20), b = Random.Range(11, 20);
        expected = a + b;
        question.text = a + " + " + b + " = ?";
    }

    public void OnClickConfirm()
    {
        if (answer.text.Trim() != expected.ToString())
        {
            UsingFirebaseAnalytic.instance.TrackingFlashSale_ParentGate_NoneVerify();
            answer.text = "";
            Start();
            return;
        }
        UsingFirebaseAnalytic.instance.TrackingFlashSale_ParentGate_Verify();
        Destroy(gameObject);
        if (indexChild == 1) FlashSale.MoveMHBL();
        else MHBLClass.MoveMHBL();
    }

    public void OnClickClose()
    {
        UsingFirebaseAnalytic.instance.TrackingFlashSale_ParentGate_Close();
        Destroy(gameObject);
    }
}
