/*
 * Runs the battle tutorial. After delay it pops in the move, attack and target tips, shows the
 * doodle tip 50 seconds later and marks the tutorial done 10 seconds after that. The item tip pops
 * in the first time the item joystick reports a pick.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using EvviDor.Client;

namespace EvviDor.UI
{
    public class BattleTutorial : TutorialController
    {
        public float delay;
        public Button moveTip;
        public Button attackTip;
        public Button targetTip;
        public Button itemTip;
        public Button doodleTip;

        private void Awake()
        {
            BaseUiew<PadUiew>.current.itemJoystick1.onPickItem += OnOnPickItem;
        }

        private void OnOnPickItem(int i)
        {
            // Unsubscribes before reacting, so only the first pick shows the tip.
            BaseUiew<PadUiew>.current.itemJoystick1.onPickItem -= OnOnPickItem;
            StartCoroutine(SpawnScale(itemTip.transform, 10));
        }

        private IEnumerator Start()
        {
            yield return new WaitForSeconds(delay);
            StartCoroutine(SpawnScale(moveTip.transform, 10));
            StartCoroutine(SpawnScale(attackTip.transform, 10));
            StartCoroutine(SpawnScale(targetTip.transform, 10));
            
            yield return new WaitForSeconds(50);
            StartCoroutine(SpawnScale(doodleTip.transform, 10));
            yield return new WaitForSeconds(10);
            Complete();
        }
    }
}
