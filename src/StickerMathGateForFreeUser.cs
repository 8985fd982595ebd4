/*
 * Checks a four-character birth year typed into the gate and sets the free-user verification step
 * according to whether the resulting age falls in the configured range. It then loads the
 * free-user math scene after a short wait.
 */
using System;
using AdjustMKTPopup;
using UnityEngine;
using UnityEngine.UI;

public class StickerMathGateForFreeUser: FreeUserMathGate
{
    protected override void CheckYear()
    {
        InputField tmp_input = ipfYear;
        if (tmp_input.text.Length == 4)
        {
            int value = 0;
            int thisYear = DateTime.Now.Year;
            // A year that fails to parse leaves value at 0, so age becomes the current year
            // number.
            int.TryParse(tmp_input.text, out value);
            int age = thisYear - value;
            string rangeAge = DataManager.Instance.babilalaConfigAPI.rangeVerifyAgeFreeUserMathNew;
            if (!String.IsNullOrEmpty(rangeAge))
            {
                // The range text is read as min-max: for "3-10", an age of 6 gives step 6 and an
                // age of 11 gives step 5. The parsed bounds are stored in
                // RemindLessonsForFreeUser's static fields, so they persist for later checks.
                string[] ageBounds = rangeAge.Split('-');
                int min = 0, max = 0;
                if (int.TryParse(ageBounds[0], out min))
                {
                    RemindLessonsForFreeUser.minAge = min;
                }
                if (int.TryParse(ageBounds[1], out max))
                {
                    RemindLessonsForFreeUser.maxAge = max;
                }
            }
            if (age >= RemindLessonsForFreeUser.minAge && age <= RemindLessonsForFreeUser.maxAge)//trong khoang tuoi hop le
            {
                RemindLessonsForFreeUser.verifyStep = 6;//hop le
            }
            else
            {
                RemindLessonsForFreeUser.verifyStep = 5;//khong hop le
            }

            ShowTextYearConfirm();
            WaitingCycle.WaitingForResponse(PanelStickerMath.instance.GetCanvasPopupTransform());
            TaskUtil.Delay(this, () => {
                WaitingCycle.HideCycle();
                Define.loadScene(Define.SCENE_MATH_MHBL_FREE_USER);
            }, 0.15f);
        }
    }
}
