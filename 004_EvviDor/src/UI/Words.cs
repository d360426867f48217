/*
 * Holds the UI text strings as a ScriptableObject asset created from the EvviDor/i18n menu, with a
 * default value in each field.
 */
using UnityEngine;

namespace EvviDor.UI
{
    [CreateAssetMenu(menuName = "EvviDor/i18n")]
    public class Words : ScriptableObject
    {
        public string loading = "Loading";

        public string confirm = "确定";

        public string serverListError = "获取服务器列表错误";

    }
}
