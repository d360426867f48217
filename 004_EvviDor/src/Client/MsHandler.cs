/*
 * Wraps a byte-payload callback, optionally tied to a Unity object: IsAlive is true for untied
 * handlers, and for tied ones only while the host object has not been destroyed.
 */
using System;
using Krowten;
using UnityEngine;

namespace EvviDor.Client
{
    public class MsHandler
    {
        public int id;
        public bool life;
        public UnityEngine.Object host;
        public Action<byte[]> handler;

        public MsHandler()
        {
        }

        public MsHandler(Action<byte[]> handler)
        {
            this.handler = handler;
        }

        public MsHandler(UnityEngine.Object host, Action<byte[]> handler):this(handler)
        {
            life = true;
            this.host = host;
        }

        public bool IsAlive()
        {
            return !life || host;
        }


    }
}
