/*
 * Serializable panel entry holding a name string and a path. UIType is a set of display settings
 * that a view fills in for itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace EvviDor.UI
{
    [Serializable]
    public class UIPanelInfo : ISerializationCallbackReceiver
    {
        [NonSerialized]
        public UIPanelName PanelName;

        public string PanelNameString;

        public string Path;

        /// <summary>
        /// Nothing needs writing back before serialization, since PanelNameString is the stored
        /// form.
        /// </summary>
        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            // PanelName is not serialized and is rebuilt from the string; the string must match a
            // UIPanelName member exactly, or Enum.Parse throws.
            PanelName = (UIPanelName)Enum.Parse(typeof(UIPanelName), PanelNameString);
        }
    }

    /// <summary>
    /// 界面类型
    /// </summary>
    public class UIType
    {
        /// <summary>
        /// 是否清除当前已经打开的其他UI界面
        /// </summary>
        public bool IsClearOther;
        /// <summary>
        /// 界面类型
        /// </summary>
        public UIPanelType UiPanelType = UIPanelType.Normal;
        /// <summary>
        /// 界面名称(名称即枚举中定义的名称)
        /// </summary>
        public UIPanelName UiPanelName;
        /// <summary>
        /// 界面的显示类型
        /// </summary>
        public UIPanelShowMode UiPanelShowMode;
        /// <summary>
        /// 遮罩类型
        /// </summary>
        public UIPanelLucencyType UiPanelLucencyType;
        /// <summary>
        /// 加载类型
        /// </summary>
        public ObjectOnLoadType ObjectOnLoadType;
        /// <summary>
        /// 是否可复用
        /// </summary>
        public bool pool;
    }
}
