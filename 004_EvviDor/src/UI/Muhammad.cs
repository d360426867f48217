/*
 * Owns the shared overlay used for prompts: message boxes, a blocking mask, a list of short
 * notices and a tooltip. The mask (Frontier) is held either by a counter, for open message boxes
 * and untimed loadings, or by a timer, for timed loadings. Notices are pooled rows tied to an
 * integer id, so a loading can remove its own notice. The entry points activate the GameObject,
 * and Update deactivates it again once no mask hold, live notice or tooltip remains.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Test = EvviDor.Client.Test;

using Object = UnityEngine.Object;
using Interval = EvviDor.Shared.Type.Interval;

namespace EvviDor.UI
{
    /// <summary>
    /// 提示信息控制类
    /// </summary>
    public class Muhammad : Shared.Tool.Singleton<Muhammad>
    {
        /// <summary>
        /// A full-screen mask with two independent holds: a counter raised by Start() and lowered
        /// by Stop(), and a timer set by Start(float) and checked by Counting.
        /// </summary>
        [Serializable]
        public class Frontier
        {
            public Image mask;

            [NonSerialized]
            public bool activated;

            [NonSerialized]
            public int count;

            [NonSerialized]
            public Interval life = new Interval();

            public void Start()
            {
                ++count;
                Enabled(true);
            }

            public void Start(float time)
            {
                life.Start(time);
                Enabled(true);
            }

            private void Enabled(bool value)
            {
                if (value != activated)
                {
                    activated = value;
                    mask.gameObject.SetActive(value);
                }
            }

            public void Stop()
            {
                // Each Start must be paired with a Stop. The mask hides when the count drops to
                // zero; a Stop with no counted holder (a timed Start adds none) leaves it at zero.
                if (--count <= 0)
                {
                    count = 0;
                    Enabled(false);
                }
            }

            public bool Counting()
            {
                // A timed hold is in effect while the life length is positive. Once life tests
                // true, the same check Update uses to drop timed notices, the timer is reset and
                // the mask hides if no counted hold remains; the return value still reports the
                // timed hold for this frame.
                var result = life.length > 0f;
                if (result && life)
                {
                    life.Reset();
                    if (count <= 0)
                    {
                        Enabled(false);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Links a notice row to the id that created it and to its display timer. Update drops it
        /// only when the life length is positive; otherwise it stays until StopNotice is called
        /// with the same id.
        /// </summary>
        public class Noticer
        {
            public int user;

            public Interval life;

            public RectTransform host;

            public Noticer(int id, RectTransform entry, float time)
            {
                user = id;
                host = entry;
                life = new Interval();
                life.Start(time);
            }
        }

        /// <summary>
        /// 提示信息面板
        /// </summary>
        [SerializeField]
        private RectTransform _notice;

        /// <summary>
        /// 提示信息列表
        /// </summary>
        [SerializeField]
        private RectTransform _noticeGrid;

        /// <summary>
        /// 提示框
        /// </summary>
        [SerializeField]
        private MessageBox _messageBox;

        [SerializeField]
        private Frontier _frontier;

        [SerializeField]
        private Tooltip _tooltip;

        [SerializeField]
        private Words _languageWords;

        // 存储提示信息
        private List<Noticer> _notices;

        private Shared.Tool.ComponentPool<RectTransform> _noticePool;

        /// <summary>
        /// 信息提示数量
        /// </summary>
        [SerializeField]
        private Int32 _maxNotice = 10;

        private void Enabled(bool value)
        {
            if (gameObject.activeSelf != value)
            {
                gameObject.SetActive(value);
            }
        }

        protected override void OnAwake()
        {
            _tooltip.Init();
            // Starts hidden; the public entry points re-activate it on demand.
            gameObject.SetActive(false);
            Language.words = _languageWords;
            // Both the list and the pool are sized to _maxNotice, which StartNotice keeps as the
            // upper bound of shown notices.
            _notices = new List<Noticer>(_maxNotice);
            _noticePool = new Shared.Tool.ComponentPool<RectTransform>(_notice, _maxNotice);
        }

        private MessageBox SpawnMessageBox()
        {
            // The serialized box is reused while it is hidden; if it is already showing, a clone
            // is made under this transform and marked as not pooled, so several boxes can be open
            // at once.
            if (_messageBox.gameObject.activeSelf)
            {
                var messageBox = Instantiate(_messageBox, transform, false);
                messageBox.pool = false;
                return messageBox;
            }

            return _messageBox;
        }

        public MessageBox MessageBox(string msg, Action ok, Action no)
        {
            // Each box adds one counted mask hold, which OnCloseMessageBox releases.
            StartFrontier();
            var messageBox = SpawnMessageBox();
            messageBox.ActionOkay(ok);
            messageBox.ActionCancel(no);
            messageBox.message.text = msg;
            messageBox.gameObject.SetActive(true);
            return messageBox;
        }

        public MessageBox MessageBoxLite(string msg, Action ok = null)
        {
            StartFrontier();
            var messageBox = SpawnMessageBox();
            messageBox.cancel.gameObject.SetActive(false);
            messageBox.ActionOkay(ok);
            messageBox.message.text = msg;
            messageBox.gameObject.SetActive(true);
            return messageBox;
        }

        public void MessageBox(string msg, Action ok)
        {
            MessageBox(msg, ok, null);
        }

        public void MessageBox(string msg)
        {
            MessageBox(msg, null, null);
        }

        public void OnCloseMessageBox()
        {
            StopFrontier();
        }

        #region ShowingLoadingProgress

        /// <summary>
        /// 显示提示信息
        /// </summary>
        /// <param name="msg"></param>
        public static void Notice(string msg)
        {
            instance.StartNotice(msg);
        }

        public void StartNotice(int id, string content, float time = 0f)
        {
            Enabled(true);
            // At capacity the oldest notice is recycled first: with _maxNotice at 10, the eleventh
            // call removes _notices[0] before spawning.
            if (_notices.Count >= _maxNotice)
            {
                var notice = _notices[0];
                _notices.RemoveAt(0);
                _noticePool.Recycle(notice.host);
            }
            var go = _noticePool.Spawn();
            // The pooled row is re-parented into the grid keeping its local transform values.
            go.SetParent(_noticeGrid, false);
            go.Find("content").GetComponent<Text>().text = content;
            go.gameObject.SetActive(true);
            _notices.Add(new Noticer(id, go, time));
        }

        public void StartNotice(string content)
        {
            // Plain notices use id 0 and a three-second life.
            StartNotice(0, content, 3f);
        }

        public void StopNotice(int id)
        {
            // Removes every notice with this id; RemoveAt(ind--) steps back so the loop's
            // increment lands on the element that moved into the freed slot.
            for (int ind = 0; ind < _notices.Count; ind++)
            {
                var notice = _notices[ind];
                if (notice.user == id)
                {
                    _noticePool.Recycle(notice.host);
                    _notices.RemoveAt(ind--);
                    if (ind < 0)
                    {
                        continue;
                    }
                }
            }
        }

        public void StartFrontier()
        {
            Enabled(true);

			_frontier.Start();
        }

		public void StartFrontier(float time)
		{
		    // A timed hold is only replaced by one at least as long: with 10 seconds set, a
		    // request for 5 is ignored and one for 15 restarts the timer.
		    if (_frontier.life.length <= time)
		    {
		        Enabled(true);
		        _frontier.Start(time);
		    }
		}

		public void StopFrontier()
		{
            if (_frontier.activated)
            {
                _frontier.Stop();
            }
		}

        public void StartLoading(int id, float timeout = 0f, string msg = null)
        {
            // A positive timeout uses the timed hold and adds no count; otherwise a counted hold
            // is taken that needs a matching FinishLoading.
            if (timeout > 0f)
            {
                StartFrontier(timeout);
            }
            else
            {
                StartFrontier();
            }

            if (msg == null)
            {
                msg = Language.words.loading;
            }

            // The notice shares the loading id, so FinishLoading removes the notices started under
            // that id.
            StartNotice(id, msg, timeout);
        }

        public void StartLoading(Object obj, float timeout = 0f)
        {
            if (Test.offline)
	        {
	            return;
	        }
            
            // Keyed by the object's instance id, so FinishLoading must be passed the same object.
            StartLoading(obj.GetInstanceID(), timeout);
        }

        public static void Loading(string key, float timeout = 0f, string msg = null)
        {
            if (Test.offline)
	        {
	            return;
	        }
	        // Keyed by the string's hash code, so Loaded must receive the same key string.
	        instance.StartLoading(key.GetHashCode(), timeout, msg);
        }

	    public void FinishLoading(int id)
        {
            StopNotice(id);
            // Releases one mask hold. When the loading was started with a timeout, no count was
            // added; the count never drops below zero.
            StopFrontier();
        }

	    public void FinishLoading(Object obj)
	    {
	        FinishLoading(obj.GetInstanceID());
	    }

	    public static void Loaded(string key)
	    {
	        instance.FinishLoading(key.GetHashCode());
	    }

#endregion

        #region ShowingTooltip

        public void ShowTooltip(Vector2 pos, string content)
        {
            Enabled(true);
            // Update keeps the overlay active for as long as the tooltip reports that it is
            // updating.
            _tooltip.Show(pos, content, 10f);
        }

        public void HideTooltip()
        {
            _tooltip.Hide();
        }

        #endregion

        
        /// <summary>
        /// 处理提示信息
        /// </summary>
        void Update()
        {
            var active = false;

            if (_frontier.activated)
            {
                active = _frontier.Counting();
                // The mask keeps the overlay alive while its timer runs or any counted hold
                // remains.
                active |= _frontier.count > 0;
            }

            for (int ind = 0; ind < _notices.Count; ind++)
            {
                var notice = _notices[ind];
                // Expired timed notices go back to the pool; any remaining notice keeps the
                // overlay active, while one expiring this frame does not.
                if (notice.life.length > 0f && notice.life)
                {
                    _noticePool.Recycle(notice.host);
                    _notices.RemoveAt(ind--);
                    if (ind < 0)
                    {
                        continue;
                    }
                }
                else
                {
                    active = true;
                }
            }

            if (_tooltip.Updating())
            {
                active = true;
            }

            if (!active)
            {
                // Deactivating also stops Update itself, so nothing is polled until an entry point
                // calls Enabled(true) again.
                gameObject.SetActive(false);
            }
        }
    }
}
