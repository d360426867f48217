/*
 * Shows debug log text on screen, plus a throttled frame-time, fps and round-trip readout. Log
 * appends a line and scrolls to the bottom, and the ILogHandler methods route formatted messages
 * and exceptions through it.
 */
using System.Diagnostics;
using Krowten;
using UnityEngine;
using UnityEngine.UI;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;

namespace EvviDor.Client
{
    public class Console : Singleton<Console>, ILogHandler
    {
        public Text debugContext;
        public bool showFps;
        public Text fpsContext;
        public Scrollbar scrollbar;

        private float _deltaTimer;
        public Interval updateRate = new Interval(1);

        private void Start()
        {
            debugContext.text = string.Empty;
        }

        internal void LogInternal(string content)
        {
            debugContext.text = debugContext.text + "\n" + content;
            scrollbar.value = 1.0F;
        }

        /// <summary>
        /// Calls to Log are removed wherever DEBUG is undefined, including the calls in LogFormat
        /// and LogException.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Log(string content)
        {
            Instance.LogInternal(content);
        }

        private void Update()
        {
            if (showFps == false)
            {
                // With showFps off, the component disables itself, so Update stops until something
                // re-enables it.
                enabled = false;
                return;
            }

            // This is a moving average: each frame moves the estimate 10% toward the new frame
            // time. For example, an average of 0.016 and a 0.026 frame give 0.017.
            _deltaTimer += (Time.unscaledDeltaTime - _deltaTimer) * 0.1f;
            //fps/rtt显示做了限制，否则需要经常刷新界面
            if (updateRate)
            {
                var ms = _deltaTimer * 1000.0f;
                var fps = 1.0f / _deltaTimer;
                var rtt = ClientSimple.GetRtt();
                fpsContext.text = string.Format("{0}ms | {1}fps | {2}rtt", ms.ToString("F1"), fps.ToString("F1"), rtt.ToString("F1"));
                updateRate.Start();
            }
        }

        #region ILogHandler

        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public void LogException(System.Exception exception, Object context)
        {
            Log(exception.ToString());
        }

        #endregion ILogHandler
    }
}
