/*
 * Holds one string key, DirectLogin, for the register panel's messages.
 */
namespace EvviDor.UI
{
    public struct RegisterPanelMsgType
    {
        public const string DirectLogin = "DirectLogin";
    }
}
