/*
 * A config record for one prop item, with one serialized field per column and a header label for
 * each in the inspector. The Name and Icon overrides from the base class return PropName and
 * IconPath. PropType casts the raw Type integer straight to the PropType enum, so a number with no
 * matching member comes through as an unnamed enum value.
 */
using UnityEngine;

namespace EvviDor.Shared.Config
{
    public class PropConfig : ConfigObject<PropConfig>
    {
        [Header("道具名")]
        public string PropName;

        [Header("标签类型")]
        public int Toggle;

        [Header("类型")]
        public int Type;

        [Header("是否可用")]
        public int CanUse;

        [Header("数量")]
        public int PropCnt;

        [Header("售价")]
        public int PropPrice;

        [Header("是否叠加")]
        public int SupPos;

        [Header("补偿关联")]
        public int OtherPropId;

        [Header("使用限制")]
        public int UseCnt;

        [Header("效果次数")]
        public int ResultCnt;

        [Header("时间")]
        public int Duration;

        [Header("图标")]
        public string IconPath;

        [Header("道具说明")]
        public string PropDes;

        public override string Name
        {
            get
            {
                return PropName;
            }
        }

        public override string Icon
        {
            get
            {
                return IconPath;
            }
        }

        public PropType PropType
        {
            get { return (PropType)this.Type; }
        }
    }
}
