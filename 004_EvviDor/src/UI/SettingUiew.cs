/*
 * Settings view that loads and saves background-music volume, global volume, control smoothness
 * and a lock type in PlayerPrefs. OnEnter fills the controls from saved values, defaulting to 1,
 * and the slider and toggle handlers write each change back at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EvviDor.UI
{
    /// <summary>
    /// 系统设置界面
    /// </summary>
    public class SettingUiew : BaseUiew<SettingUiew>
    {
        #region 字段

        public Slider bgmSlider;

        public Slider volumeSlider;

        public Slider controlSlider;

        public Toggle lock1;
        public Toggle lock2;

        private AudioSource _bgm;

        #endregion

        #region 方法

        public override void OnEnter()
        {
            bgmSlider.value = PlayerPrefs.GetFloat("BgmVolume", 1f);
            volumeSlider.value = PlayerPrefs.GetFloat("GlobalVolume", 1f);
            controlSlider.value = PlayerPrefs.GetFloat("ControlSmooth", 1f);
            var type = PlayerPrefs.GetInt("LockType", 1);
            // Only types 1 and 2 select a toggle; any other saved value leaves both toggles as
            // they were.
            if (type == 1)
            {
                lock1.isOn = true;
            }

            if (type == 2)
            {
                lock2.isOn = true;
            }
            // The music source is taken from the main camera on each entry; OnSlideBgmVolume skips
            // the volume change if none is found but still saves the value.
            _bgm = Camera.main.GetComponent<AudioSource>();
        }

        /// <summary>
        /// 滑动摇杆平滑度
        /// </summary>
        public void OnSlideControl(float value)
        {
            controlSlider.value = value;
            PlayerPrefs.SetFloat("ControlSmooth", value);
        }

        /// <summary>
        /// 滑动背景音量控制
        /// </summary>
        public void OnSlideBgmVolume(float value)
        {
            if (_bgm)
            {
                _bgm.volume = value;
            }
            PlayerPrefs.SetFloat("BgmVolume", value);
        }

        /// <summary>
        /// 滑动全局声音控制
        /// </summary>
        public void OnSlideGlobalVolume(float value)
        {
            AudioListener.volume = value;
            PlayerPrefs.SetFloat("GlobalVolume", value);
        }

        public void OnLock1Change(bool value)
        {
            // Only the toggle being switched on saves, so moving between the two toggles stores
            // the newly selected type.
            if (value)
            {
                PlayerPrefs.SetInt("LockType", 1);
            }
        }

        public void OnLock2Change(bool value)
        {
            if (value)
            {
                PlayerPrefs.SetInt("LockType", 2);
            }
        }

        #endregion
    }
}
