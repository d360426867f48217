/*
 * Starts the TalkingData analytics session on Start and ends it on destroy. Login sets a
 * registered account, after which IsValid returns true.
 */
using UnityEngine;
using Fennono;

namespace EvviDor.Client
{
    public class TalkingData : MonoBehaviour
    {
        public static TDGAAccount account;
        public static bool IsValid()
        {
            return account != null;
        }
        // Use this for initialization
        void Start()
        {
            TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", "TalkingData");
        }

        void OnDestroy()
        {
            TalkingDataGA.OnEnd();
        }

        /// <summary>
        /// Each call replaces the stored account.
        /// </summary>
        public static void Login(string id)
        {
            account = TDGAAccount.SetAccount(id);
            account.SetAccountType(AccountType.REGISTERED);
        }
    }
}
