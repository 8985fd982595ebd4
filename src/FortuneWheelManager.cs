/*
 * Spins a wheel to a weighted-random sector and reports the reward. TurnWheelButtonClick clears
 * every sector's fade, blocks the button's raycasts and calls TurnWheel. TurnWheel picks a sector
 * and an absolute target angle, then sets _isStarted. Update then eases Circle's z rotation from
 * _startAngle toward that target over 4 seconds. When time runs out, Update fires the sector's
 * RewardCallback and the callback set through RegisterCallBack, unblocks the button and fades
 * every other sector. A separate repeating timer started in Start blinks the lights list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FortuneWheelManager : MonoBehaviour
{
    [Header("Game Objects for some elements")]
    public Button FreeTurnButton;
    public GameObject Circle;

    /// <summary>
    /// Set by TurnWheel and cleared in Update when the spin ends; Update does nothing while it is
    /// false.
    /// </summary>
    private bool _isStarted;
    [Header("Params for each sector")]
    public FortuneWheelSector[] Sectors;
    private float _finalAngle;
    private float _startAngle;
    private float _currentLerpRotationTime;
    private FortuneWheelSector _finalSector;

    [SerializeField] private List<GameObject> lights;

    // Start is called before the first frame update
    void Start()
    {
        StartLights();
    }

    private Action<Sprite> spinCompleteCallback;
    public void RegisterCallBack(Action<Sprite> _spinCompleteCallback)
    {
        this.spinCompleteCallback = _spinCompleteCallback;
    }
    private void StartLights()
    {
        // The first toggle comes after 0.35 s and then every 0.35 s, so the lights blink with a
        // 0.7 s period.
        InvokeRepeating(nameof(InitLight), 0.35f, 0.35f);
    }

    private bool isOnOffLight;
    private void InitLight()
    {
        // The first call flips the flag to true and switches every light off; the next call
        // switches them all back on.
        isOnOffLight = !isOnOffLight;
        if (isOnOffLight)
        {
            for (int i = 0; i < lights.Count; i++)
            {
                lights[i].gameObject.SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < lights.Count; i++)
            {
                lights[i].gameObject.SetActive(true);
            }
        }
    }

    private void TurnWheelForFree()
    {
        TurnWheel(true);
    }
    
    private void TurnWheel(bool isFree)
    {
        _currentLerpRotationTime = 0f;
        
        // Fill the necessary angles (for example if you want to have 12 sectors you need to fill the angles with 30 degrees step)
        int[] sectorsAngles = new int[Sectors.Length];
        // This is integer division: with 3 sectors the angles are 120, 240 and 360; with 7 sectors
        // the step is 51 and the last angle is 357.
        for (int i = 1; i <= Sectors.Length; ++i)
            sectorsAngles[i-1] = (360 / Sectors.Length) * i;

        // Count the probability of getting each reward. If the wheel has 3 sectors with 40, 30, 30 probability the chanse to get reward is Sectors[0] - 40%, Sectors[1] - 30% and Sectors[2] - 30%
        int sumProbability = Sectors.Sum(sector => sector.Probability);
        
        // The int overload of Random.Range excludes its upper bound, so the roll is a whole number
        // from 1 to sumProbability.
        double roll = UnityEngine.Random.Range(1, sumProbability + 1);
        
        int cumulativeProbability = 0;
        int finalAngle = sectorsAngles[0];
        _finalSector = Sectors[0];
        // Walks the running total: with weights 40, 30, 30 and a roll of 55, the totals are 40 and
        // then 70, so sector 1 wins at 240 degrees. If no total reaches the roll, the Sectors[0]
        // defaults set above stay.
        for (int i = 0; i < Sectors.Length; ++i)
        {
            cumulativeProbability += Sectors[i].Probability;

            if (roll <= cumulativeProbability)
            {
                finalAngle = sectorsAngles[i];
                _finalSector = Sectors[i];
                break;
            }
        }
        
        int fullTurns = 5;
        
        // This is an absolute target of five full turns plus the sector angle, e.g. 1800 + 240 =
        // 2040.
        _finalAngle = fullTurns * 360 + finalAngle;
        
        _isStarted = true;
    }
    
    public void TurnWheelButtonClick()
    {
        ResetWheel();
        // With raycasts off, the button's image stops taking taps until Update turns them back on
        // at the end of the spin.
        FreeTurnButton.GetComponent<Image>().raycastTarget = false;
        TurnWheelForFree();
    }

    private void ResetWheel()
    {
        for (int i = 0; i < Sectors.Length; i++)
        {
            Sectors[i].BackgroundFade.SetActive(false);
        }
    }
    
    // Update is called once per frame
    void Update()
    {
        if (!_isStarted)
            return;
        
        float maxLerpRotationTime = 4f;

        // increment timer once per frame
        _currentLerpRotationTime += Time.deltaTime;
        // In practice the spin ends once the timer passes 4 seconds.
        if (_currentLerpRotationTime > maxLerpRotationTime || Circle.transform.eulerAngles.z == _finalAngle)
        {
            _currentLerpRotationTime = maxLerpRotationTime;
            _isStarted = false;
            // The next spin starts from the resting angle: 2040 % 360 = 240.
            _startAngle = _finalAngle % 360;

            _finalSector.RewardCallback.Invoke();
            spinCompleteCallback?.Invoke(_finalSector.ImageReward);
            FreeTurnButton.GetComponent<Image>().raycastTarget = true;

            // Only the winning sector is left without its fade; ResetWheel clears all fades before
            // the next spin.
            for (int i = 0; i < Sectors.Length; i++)
            {
                if (Sectors[i] == _finalSector)
                {
                    Sectors[i].BackgroundFade.SetActive(false);
                }
                else
                {
                    Sectors[i].BackgroundFade.SetActive(true);
                }
            }
            return;
        }

        float t = _currentLerpRotationTime / maxLerpRotationTime;
        // Smootherstep curve 6t^5 - 15t^4 + 10t^3: the wheel starts and stops with zero speed, and
        // t = 0.5 maps to 0.5.
        t = t * t * t * (t * (6f * t - 15f) + 10f);
        
        float angle = Mathf.Lerp(_startAngle, _finalAngle, t);
        Circle.transform.eulerAngles = new Vector3(0, 0, angle);
    }

    public void RewardSpin(string value)
    {
    }
}
