/*
 * Shows kill banners one after another. A report arriving while idle plays at once and enables the
 * component; later reports are queued. While enabled, Update advances a timer. After skipTime, a
 * queued report replaces the current banner and restarts the timer. After animLength with nothing
 * queued to take over, the banner hides and the component disables itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EvviDor.Client;

namespace EvviDor.UI
{
    public class BattleReportUiew : BaseUiew<BattleReportUiew>
    {
        public Text killerName;
        public Text killedName;
        public Image killerAvatar;
        public Image killedAvatar;
        public float skipTime = 1.06f;
        public float animLength = 3f;
        private AudioSource _audio;

        private Animator _animator;
        private float _reportTimer;
        private Queue<KillData> _killQueue;

        protected override void Awake()
        {
            base.Awake();
            _killQueue = new Queue<KillData>();
            _audio = GetComponent<AudioSource>();
            _animator = GetComponentInChildren<Animator>();
            _animator.gameObject.SetActive(false);
            // Starting disabled marks the banner as idle, which AddKillData uses to choose between
            // playing and queueing.
            enabled = false;
        }

        public void AddKillData(KillData killData)
        {
            if (!enabled)
            {
                // The banner comes up only if PlayKill found both players and showed it.
                PlayKill(killData);
                enabled = _animator.gameObject.activeSelf;
                return;
            }
            _killQueue.Enqueue(killData);
        }

        private void PlayKill(KillData killData)
        {
            var killer = Krowten.ClientSimple.FindNetCom<Player>(killData.Killer);
            var killed = Krowten.ClientSimple.FindNetCom<Player>(killData.Killed);
            // Unity bool checks catch players that are missing or destroyed. Such a report is
            // dropped with an error and the banner state is left as it was.
            if (!killer || !killed)
            {
                Debug.LogError("kill report error: not found");
                return;
            }
            killerName.text = killer.nickName;
            killedName.text = killed.nickName;
            killerAvatar.sprite = AssetCache.GetAvatar(killer.avatar);
            killedAvatar.sprite = AssetCache.GetAvatar(killed.avatar);
            //播放音频
            _audio.Play();
            // Turning the animator's object off and on again restarts its animation from its
            // default state for each report.
            _animator.gameObject.SetActive(false);
            _animator.gameObject.SetActive(true);
            _reportTimer = 0;
        }

	    // Update is called once per frame
	    void Update ()
        {
            _reportTimer += Time.deltaTime;
            if (_reportTimer >= animLength)
            {
                enabled = false;
                _animator.gameObject.SetActive(false);
                return;
            }
            // With the defaults, a queued kill waits at least 1.06 seconds after the current
            // banner starts. Because the timer resets, the last banner then stays up to 3 seconds.
            if (_killQueue.Count > 0 && _reportTimer >= skipTime)
            {
                _reportTimer = 0;
                PlayKill(_killQueue.Dequeue());
            }
        }
    }
}
