/*
 * Lobby tutorial that writes its done key as soon as it wakes, so later checks skip it, then pops
 * in two markers.
 */
using UnityEngine;

namespace EvviDor.UI
{
    public class LobbyTutorial : TutorialController
    {
        public Transform selectRole;
        public Transform startMatch;

        private void Awake()
        {
            PlayerPrefs.SetString(key, CompleteValue);
        }
        private void Start()
        {
            ScaleIn(selectRole);
            ScaleIn(startMatch);
        }
    }
}
