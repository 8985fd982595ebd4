/*
 * Builds a ring of scrolling alert lines from dataAlerts and closes the popup in a way that
 * depends on the scene. InitAlert makes one LineAlert per trimmed string, links each line to the
 * next and the last back to the first, then starts only the first. The other lines start through
 * each line's delayed call to its successor. OnClickSeeMore hides the bar at once and, after 0.5,
 * hands control to the home or math manager.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineAlertController : MonoBehaviour
{
    [SerializeField] private GameObject lineAlertPrefabs;
    [SerializeField] private Transform alertTransform;
    [SerializeField] private List<string> dataAlerts;
    [SerializeField] private List<LineAlert> alerts;
    private void Start()
    {
        InitAlert();
    }

    private void InitAlert()
    {
        for (int i = 0; i < dataAlerts.Count; i++)
        {
            GameObject Item = GameObject.Instantiate(lineAlertPrefabs, alertTransform);
            Item.transform.localScale = Vector3.one;
            Item.transform.localRotation = Quaternion.identity;
            Item.GetComponent<RectTransform>().anchoredPosition = new Vector3(1100,Item.GetComponent<RectTransform>().anchoredPosition.y,1);
            LineAlert objLine = Item.GetComponent<LineAlert>();
            objLine.InitData(dataAlerts[i].Trim());
            // Adds to the serialized list, so any entries already set in the Inspector stay ahead
            // of the new ones.
            alerts.Add(objLine);
        }

        // A single line is its own successor. Its delayed call to itself arrives while its tween
        // is still running, so StartRun leaves it alone. An empty list starts nothing.
        if (alerts.Count == 1)
        {
            alerts[0].SetObjNext(alerts[0]);
            alerts[0].StartRun();
        }else if (alerts.Count > 1)
        {
            for (int i = 0; i < alerts.Count; i++)
            {
                if (i < alerts.Count - 1)
                {
                    alerts[i].SetObjNext(alerts[i + 1]);
                }
                else
                {
                    alerts[i].SetObjNext(alerts[0]);
                }
            }
            alerts[0].StartRun();
        }
    }

    public void OnClose()
    {
        Destroy(this.gameObject);
    }

    public void OnClickSeeMore()
    {
        if (Define.getNameScene().Equals(Define.SCENE_HOME))
        {
            WaitingCycle.WaitingForResponse(HomeManager.instance.canvas2.transform);
            // Scale zero hides the bar at once while the object stays alive for the delayed step.
            transform.localScale = Vector3.zero;
            TaskUtil.Delay(this ,() => {
                WaitingCycle.HideCycle();
                HomeManager.instance.CheckShowPopupBabilalaProLineAlert();
                Destroy(this.gameObject);
            }, 0.5f);
        }else if (Define.getNameScene().StartsWith("Math_"))
        {
            WaitingCycle.WaitingForResponse(MathManager.instance.canvasPopup);
            transform.localScale = Vector3.zero;
            TaskUtil.Delay(this ,() => {
                WaitingCycle.HideCycle();
                MathManager.instance.CheckEventBabilalaProFromLineAlert();
                this.gameObject.SetActive(false);
            }, 0.5f);
        }
    }
}
