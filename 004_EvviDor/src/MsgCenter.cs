/*
 * Static event hub keyed by strings. Handlers for one key are combined into a single multicast
 * delegate, and the key is removed once its last handler is gone. Dispatch calls the handlers at
 * once, in the order they were added, and does nothing for a key with no handlers.
 */
using System.Collections.Generic;

/// <summary>
/// 消息中心
/// </summary>
public class MsgCenter
{
    //消息字典
    private static readonly Dictionary<string, DelMessageDelivery> MsgDic = new Dictionary<string, DelMessageDelivery>();

    //消息代理
    public delegate void DelMessageDelivery(object kv);

    public static void AddMsgListener(string msgType, DelMessageDelivery handler)
    {
        if (!MsgDic.ContainsKey(msgType))
            MsgDic.Add(msgType, handler);
        else
            MsgDic[msgType] += handler;
    }

    public static void RemoveMsgListener(string msgType, DelMessageDelivery handler)
    {
        if (MsgDic.ContainsKey(msgType))
        {
            MsgDic[msgType] -= handler;
            // Removing the last handler leaves null, so the key is dropped and the next
            // AddMsgListener takes the Add path again.
            if (MsgDic[msgType] == null)
                MsgDic.Remove(msgType);
        }
    }

    public static void ClearAllMsgListener()
    {
        if (MsgDic != null)
            MsgDic.Clear();
    }

    /// <summary>
    /// A handler that throws stops the handlers after it in the chain.
    /// </summary>
    public static void DispatchMessage(string msgType, object obj)
    {
        DelMessageDelivery msgDelivery;
        if (MsgDic.TryGetValue(msgType, out msgDelivery))
            msgDelivery(obj);
    }
}
