/*
 * Overrides the global time scale for a while. TimeScale sets the new scale at once, starts a
 * timer for the given length and enables this component. While the timer runs, Update raises the
 * scale each frame at the rate computed in TimeScale. When the timer reports it is done, the scale
 * is set to 1 and the component disables itself. TryTimeScale ignores a new request while an
 * override is running.
 */
using UnityEngine;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;


    public class TimeController : Singleton<TimeController>
    {
        private const float DefaultTimeScale = 1f;
        private Interval _scaleTimer = new Interval();
        private float _scaleFadeValue;

    
		void Update()
        {
            if (!_scaleTimer)
            {
                /// _scaleFadeValue表示Time.timeScale每秒钟的变化量, 且_scaleFadeValue的值是由“正常值”和“目标值”之差算出
                /// Time.unscaledDeltaTime将以真实时间(秒)流逝
                if(_scaleFadeValue>0)
                    Time.timeScale += _scaleFadeValue * Time.unscaledDeltaTime;
            }
            else
            {
                // Setting the scale to exactly 1 also removes any error left by the per-frame
                // steps.
                Time.timeScale = DefaultTimeScale;
                enabled = false;
                return;
            }
        }

        public void TryTimeScale(float value, float length, bool fade = false)
        {
            // enabled is true only while an override is running, so this keeps a running override
            // from being cut short.
            if (enabled)
            {
                return;
            }

            TimeScale(value, length, fade);
        }

        /// <summary>
        /// value是要变化的目标值
        /// </summary>
        public void TimeScale(float value, float length, bool fade = false)
        {
            // A value above 1 is logged as an error but still applied.
            if (value > DefaultTimeScale)
            {
                Debug.LogError("TimeScale out of bounds");
            }

            Time.timeScale = value;
            _scaleTimer.Start(length);

            // For example, a value of 0.2 with a length of 2 gives (1 - 0.2) / 2 = 0.4 per second,
            // so the scale reaches 1 after about two seconds of real time.
            _scaleFadeValue = (1f - value) / length;
            if (!enabled)
            {
                enabled = true;
            }
        }
    }
