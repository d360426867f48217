/*
 * Holds one string message key, VerifyCodeSuccess, for panel messaging.
 */
using EvviDor.Client;

public struct CommonPanelMsgType
{
    public const string VerifyCodeSuccess = "VerifyCodeSuccess";
}
