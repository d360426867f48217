/*
 * Routes incoming server messages by type to handler objects, queuing each call on
 * ThreadDispatcher. A message first goes to a handler registered directly for its type. Otherwise
 * a fixed table maps its type to a handler key, and the handler registered under that key receives
 * it. Handlers are created as named GameObjects under the controller, and RegisterHandler fills
 * the table of keyed handlers. OnInit must therefore run before any registration or response.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Fennono;
using EvviDor.Shared.Tool;

namespace EvviDor.Client
{
    public class HandlerManager : BaseManager
    {
        private Dictionary<ushort, HandlerBase> _handlerDic;
        private Dictionary<ushort, ushort> _handlerKeyDic;

        /// <summary>
        /// Set by the constructor, so it refers to the most recently built manager.
        /// </summary>
        public static HandlerManager instance;

        public HandlerManager(GameController controller) : base(controller)
        {
            instance = this;
        }

        public override void OnInit()
        {
            _handlerDic = new Dictionary<ushort, HandlerBase>();
            _handlerKeyDic = new Dictionary<ushort, ushort>();
            MapMsgTypeToHandlerKey();
        }

        public override void OnDestroy()
        {
            _handlerDic.Clear();
            _handlerKeyDic.Clear();
        }

        public void StartHandler()
        {
            CreateHandler<PmCmdHandler>();
            CreateHandler<PrewarHandler>();
            CreateHandler<SettlementHandler>();
            CreateHandler<RegisterHandler>();
        }

        /// <summary>
        /// The GameObject is named after the type's full name, which ActiveHandler matches on;
        /// creating a handler does not register it under a key.
        /// </summary>
        public void CreateHandler<T>() where T : HandlerBase
        {
            T newHandler = new GameObject(typeof(T).ToString()).AddComponent<T>();
            newHandler.controller = controller;
            // Kept under the controller, so it lives through scene loads as OnScenesLoaded expects.
            newHandler.transform.SetParent(controller.transform, false);
        }

        /// <summary>
        /// An ObjectOnLoadType not listed leaves the handler as it is.
        /// </summary>
        public void OnScenesLoaded(HandlerBase handler)
        {
            switch (handler.CurHandlerType.ObjectOnLoadType)
            {
                case ObjectOnLoadType.Destroy:
                    GameObject.Destroy(handler.gameObject);
                    break;
                case ObjectOnLoadType.Deactive:
                    handler.gameObject.SetActive(false);
                    break;
                case ObjectOnLoadType.Active:
                    //do nothing
                    break;
            }
        }

        /// <summary>
        /// Only handlers already registered by key are searched. A matching active handler is left
        /// alone and an inactive one is activated. A new one is created only when none matched and
        /// noneThenCreate is set, so an inactive match is never duplicated.
        /// </summary>
        public void ActiveHandler<T>(bool noneThenCreate = false) where T : HandlerBase
        {
            bool finded = false;
            foreach (var kv in _handlerDic)
            {
                if (string.Equals(typeof(T).ToString(), kv.Value.gameObject.name))
                {
                    if (kv.Value.gameObject.activeInHierarchy)
                    {
                        return;
                    }
                    kv.Value.gameObject.SetActive(true);
                    finded = true;
                    break;
                }
            }
            if (!finded && noneThenCreate)
            {
                CreateHandler<T>();
            }
        }

        /// <summary>
        /// Uses Add, so registering a second handler under the same key throws.
        /// </summary>
        public void RegisterHandler(HandlerName handlerKey, HandlerBase handler)
        {
            _handlerDic.Add((ushort)handlerKey, handler);
        }

        private Dictionary<int, MsHandler> _masterHandlers = new Dictionary<int, MsHandler>();
        /// <summary>
        /// A later registration for the same message replaces the earlier one after a warning.
        /// </summary>
        public void RegisterHandler(EMsgType msg, MsHandler handler)
        {
            if (_masterHandlers.ContainsKey((int)msg))
            {
                Debug.LogWarning("replace MsHandler:"+msg);
            }
            _masterHandlers[(int) msg] = handler;
        }

        public void UnRegisterHandler(HandlerName handlerKey)
        {
            _handlerDic.Remove((ushort)handlerKey);
        }

        private bool MasterDirectResponse(EMsgType opCode, byte[] data)
        {
            MsHandler msh;
            if (_masterHandlers.TryGetValue((int)opCode, out msh))
            {
                ThreadDispatcher.Add(delegate { msh.handler(data); });
                return true;
            }
            return false;
        }

        /// <summary>
        /// Example: MsgGameReady has no direct handler, maps to the Prewar key, and is dispatched
        /// to whatever handler registered under Prewar. A type missing from either table is only
        /// logged.
        /// </summary>
        public void HandlerResponse(EMsgType opCode, byte[] data)
        {
            if (MasterDirectResponse(opCode, data))
            {
                Debug.Log("Master Filter:" + opCode);
                return;
            }
            ushort handlerKey;
            HandlerBase handler;
            if (_handlerKeyDic.TryGetValue((ushort)opCode, out handlerKey) &&
                _handlerDic.TryGetValue(handlerKey, out handler))
            {
                ThreadDispatcher.Add(delegate { handler.OnOperationResponse(opCode, data); });
            }
            else
            {
                Debug.Log("未知的操作:" + opCode);
            }
        }

        /// <summary>
        /// Each message type appears once, as Add throws on a duplicate type; several types share
        /// the Prewar key.
        /// </summary>
        private void MapMsgTypeToHandlerKey()
        {
            HandlerKeyDicAdd(EMsgType.MsgPmCmd, HandlerName.PmCmd);
            HandlerKeyDicAdd(EMsgType.MsgRegPlayer, HandlerName.Register);
            HandlerKeyDicAdd(EMsgType.MsgInviteFriendList, HandlerName.Prewar);
            HandlerKeyDicAdd(EMsgType.MsgInviteFriend, HandlerName.Prewar);
            HandlerKeyDicAdd(EMsgType.MsgBeFriendInviteBrd, HandlerName.Prewar);
            HandlerKeyDicAdd(EMsgType.MsgAgreeInvite, HandlerName.Prewar);
            HandlerKeyDicAdd(EMsgType.MsgAgreeInviteBrd, HandlerName.Prewar);
            HandlerKeyDicAdd(EMsgType.MsgGameReady, HandlerName.Prewar);
            HandlerKeyDicAdd(EMsgType.MsgGameReadyBrd, HandlerName.Prewar);
            HandlerKeyDicAdd(EMsgType.MsgCancelGameReady, HandlerName.Prewar);
            HandlerKeyDicAdd(EMsgType.MsgCancelGameReadyBrd, HandlerName.Prewar);
            HandlerKeyDicAdd(EMsgType.MsgKickTeamPlayer, HandlerName.Prewar);
            HandlerKeyDicAdd(EMsgType.MsgKickTeamPlayerBrd, HandlerName.Prewar);
        }

        private void HandlerKeyDicAdd(EMsgType msgType, HandlerName handler)
        {
            _handlerKeyDic.Add((ushort)msgType, (ushort)handler);
        }
    }
}
