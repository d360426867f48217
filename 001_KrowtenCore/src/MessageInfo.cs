/*
 * Pending-request record for Messager: start time, optional timeout in seconds (0 or less means
 * none) and the reply handler.
 */
using System;
using UnityEngine;

namespace Krowten.Core
{
    public class MessageInfo
    {
        public float startTime;
        public float timeout;
        public Action<ResponseData> handler;


        public bool IsTimeout()
        {
            if (timeout <= 0) return false;

            return Time.time - startTime > timeout;
        }
    }
}
