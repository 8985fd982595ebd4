using UnityEngine;
using UnityEngine.UI;

namespace AdjustMKTPopup
{
    /// <summary>
    /// The free user's math age gate: the parent types a birth year; each change of the field asks
    /// the gate (CheckYear), which shows the year typed (ShowTextYearConfirm) once it decides.
    /// </summary>
    public abstract class FreeUserMathGate : MonoBehaviour
    {
        [SerializeField] protected InputField ipfYear;
        [SerializeField] protected Text txtYearConfirm;

        protected virtual void Start()
        {
            ipfYear.onValueChanged.AddListener(_ => CheckYear());
        }

        protected abstract void CheckYear();

        protected void ShowTextYearConfirm()
        {
            txtYearConfirm.text = ipfYear.text;
        }
    }
}
