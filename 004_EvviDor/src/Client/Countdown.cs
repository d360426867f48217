/*
 * Counts a time value down toward zero, shows it in a Text found under an optional view object,
 * and raises onTimeup when it runs out. The owner loads a value with SyncTime or SetTime.
 * UpdateCounting subtracts Time.deltaTime on each call, so the owner calls it once per frame.
 * SetTime writes both _timer and _lastTimeValue, so SyncTime compares incoming values with the
 * locally counted time. ShowTimeText rewrites the label only when the whole second changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace EvviDor.Client
{
    public class Countdown : MonoBehaviour
    {
        public enum TimeFormat
        {
            Flat,
            Standard
        }

        [SerializeField]
        TimeFormat _format;

        [SerializeField]
        bool disable;

        [SerializeField]
        GameObject timeView;

        Text _timeText;
        int _currentTime;
        float _timer;
        float _lastTimeValue;

        public event Action onTimeup;

        void Awake()
        {
            if (timeView)
            {
                _timeText = timeView.GetComponentInChildren<Text>();
            }
        }

        public bool SyncTime(float time)
        {
            // The (int) cast truncates, so only a change of whole second causes a resync. With 5.7
            // stored, 5.2 returns false and local counting goes on; 4.9 calls SetTime.
            if ((int)time != (int)_lastTimeValue)
            {
                SetTime(time);
                return true;
            }
            else
            {
                return false;
            }
        }

        public void UpdateCounting()
        {
            // Once the timer is at zero nothing happens until SetTime loads a positive value, so
            // onTimeup is raised once per run.
            if (_timer <= 0)
            {
                return;
            }
            SetTime(Mathf.Max(0, _timer - Time.deltaTime));

            if (_timer <= 0)
            {
                if (onTimeup != null)
                    onTimeup();
                if (disable && timeView)
                {
                    timeView.SetActive(false);
                }
            }
        }

        public void SetTime(float time)
        {
            _timer = time;
            _lastTimeValue = time;

            ShowTimeText();
        }

        private void ShowTimeText()
        {
            if (!timeView)
            {
                return;
            }
            // With disable set, loading any time shows the view again after a timeup or Disable
            // hid it.
            if (disable && !timeView.activeSelf)
            {
                timeView.SetActive(true);
            }

            // FloorToInt shows 3.9 seconds as 3, and frames within the same second return before
            // any formatting.
            int second = Mathf.FloorToInt(_timer);
            if (second == _currentTime)
            {
                return;
            }
            _currentTime = second;

            string timeText = string.Empty;
            switch (_format)
            {
                case TimeFormat.Flat:
                    timeText = second.ToString();
                    break;
                case TimeFormat.Standard:
                    timeText = Util.TimeToText(second);
                    break;
            }
            _timeText.text = timeText;
        }

        public void Disable()
        {
            if (timeView)
            {
                timeView.SetActive(false);
            }
            enabled = false;
        }
    }
}
