/*
 * Keeps the bag's items. Every kept item sits in the all-items dictionary, and the same BagItem
 * object also goes into one category dictionary chosen by its PropConfig.Toggle. AddNewItem and
 * AddKnapsackData insert or replace items by ItemId. ReduceCount and DelItem lower counts and drop
 * an item from every dictionary once its count reaches zero. The all-items entry and its category
 * entry are one shared object, so a count change made through one is seen through the other.
 */
using System.Collections.Generic;
using Google.Protobuf.Collections;
using UnityEngine;
using EvviDor.Shared;
using EvviDor.Shared.Config;
using Fennono;

namespace EvviDor.Model
{
    //背包Model
    public class KnapsackModel : ModelBase<KnapsackModel>
    {
        //全部背包道具
        private readonly Dictionary<int, BagItem> _allBagItemDic = new Dictionary<int, BagItem>();

        //功能道具
        private readonly Dictionary<int, BagItem> _funcItemDic = new Dictionary<int, BagItem>();

        //奖励道具
        private readonly Dictionary<int, BagItem> _rewardItemDic = new Dictionary<int, BagItem>();

        //碎片道具
        private readonly Dictionary<int, BagItem> _fragmentItemDic = new Dictionary<int, BagItem>();

        //卡牌道具
        private readonly Dictionary<int, BagItem> _cardItemDic = new Dictionary<int, BagItem>();

        /// <summary>
        /// 所有背包道具的字典（key为BagItem.ItemID,主键，无业务作用）
        /// </summary>
        public Dictionary<int, BagItem> AllBagItemDic
        {
            get { return _allBagItemDic; }
        }

        /// <summary>
        /// 功能道具的字典
        /// </summary>
        public Dictionary<int, BagItem> FuncBagItemDic
        {
            get { return _funcItemDic; }
        }

        /// <summary>
        /// 奖励道具的字典  key为BagItem.ItemID
        /// </summary>
        public Dictionary<int, BagItem> RewardBagItemDic
        {
            get { return _rewardItemDic; }
        }

        /// <summary>
        /// 碎片道具的字典  key为BagItem.ItemID
        /// </summary>
        public Dictionary<int, BagItem> FragmentBagItemDic
        {
            get { return _fragmentItemDic; }
        }

        /// <summary>
        /// 卡牌道具的字典  key为BagItem.ItemID
        /// </summary>
        public Dictionary<int, BagItem> CardBagItemDic
        {
            get { return _cardItemDic; }
        }

        /// <summary>
        /// 减少指定道具的数量，数量不足时从各字典中移除
        /// </summary>
        public void ReduceCount(int id, int count)
        {
            // A missing id or a null entry is ignored. The count is lowered on the shared object,
            // so the category dictionaries see the change too. Example: with Count 5,
            // ReduceCount(id, 2) leaves 3 everywhere; a later ReduceCount(id, 3) reaches 0 and
            // removes the item from all five dictionaries.
            if (_allBagItemDic.ContainsKey(id) && _allBagItemDic[id] != null)
            {
                _allBagItemDic[id].Count -= count;
                if (_allBagItemDic[id].Count <= 0)
                {
                    _allBagItemDic.Remove(id);
                    OtherDicRemove(_funcItemDic, id);
                    OtherDicRemove(_rewardItemDic, id);
                    OtherDicRemove(_fragmentItemDic, id);
                    OtherDicRemove(_cardItemDic, id);
                }
            }
        }

        /// <summary>
        /// Removes id if present; an absent id leaves the dictionary unchanged.
        /// </summary>
        private void OtherDicRemove(Dictionary<int, BagItem> dic, int id)
        {
            if (dic.ContainsKey(id))
            {
                dic.Remove(id);
            }
        }

        /// <summary>
        /// 删除指定数量的道具
        /// </summary>
        public void DelItem(int count, int itemId)
        {
            // Lowers the count once, on the all-items entry, and removes that entry if the count
            // reaches 0 or less.
            RemoveItemCountFromDic(_allBagItemDic, count, itemId);
            // The categories hold the same item, its count already lowered: 0 drops it once spent.
            RemoveItemCountFromDic(_funcItemDic, 0, itemId);
            RemoveItemCountFromDic(_rewardItemDic, 0, itemId);
            RemoveItemCountFromDic(_fragmentItemDic, 0, itemId);
            RemoveItemCountFromDic(_cardItemDic, 0, itemId);
        }

        /// <summary>
        /// Adds or replaces by ItemId, so a second item with the same ItemId overwrites the first
        /// instead of adding to its count. The category comes from the config looked up by
        /// ItemTypeId.
        /// </summary>
        public void AddNewItem(BagItem item)
        {
            AddItemToDic(_allBagItemDic, item);
            var curPropConfig = ConfigObject<PropConfig>.Find(item.ItemTypeId);
            // With no config, or a Toggle outside 0 to 4, the item stays only in the all-items
            // dictionary.
            if (curPropConfig != null)
            {
                switch (curPropConfig.Toggle)
                {
                    case 0: //屏蔽
                        // Toggle 0 items are inserted and then taken out again, so they end up in
                        // no dictionary.
                        _allBagItemDic.Remove(item.ItemId);
                        break;
                    case 1: //功能道具
                        AddItemToDic(_funcItemDic, item);
                        break;
                    case 2: //奖励道具
                        AddItemToDic(_rewardItemDic, item);
                        break;
                    case 3: //碎片道具
                        AddItemToDic(_fragmentItemDic, item);
                        break;
                    case 4: //卡牌道具
                        AddItemToDic(_cardItemDic, item);
                        break;
                }
            }
        }

        /// <summary>
        /// Runs the AddNewItem logic for each received item. Nothing is cleared first, so items
        /// from earlier calls stay unless a new item has the same ItemId.
        /// </summary>
        public void AddKnapsackData(RepeatedField<BagItem> itemList)
        {
            //添加背包数据
            foreach (var item in itemList)
            {
                AddItemToDic(_allBagItemDic, item);
                var curPropConfig = ConfigObject<PropConfig>.Find(item.ItemTypeId);
                if (curPropConfig != null)
                {
                    switch (curPropConfig.Toggle)
                    {
                        case 0: //屏蔽
                            _allBagItemDic.Remove(item.ItemId);
                            break;
                        case 1: //功能道具
                            AddItemToDic(_funcItemDic, item);
                            break;
                        case 2: //奖励道具
                            AddItemToDic(_rewardItemDic, item);
                            break;
                        case 3: //碎片道具
                            AddItemToDic(_fragmentItemDic, item);
                            break;
                        case 4: //卡牌道具
                            AddItemToDic(_cardItemDic, item);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Insert-or-overwrite by ItemId; an existing key gets the new object, not a merged count.
        /// </summary>
        private void AddItemToDic(Dictionary<int, BagItem> dic, BagItem item)
        {
            if (dic.ContainsKey(item.ItemId))
            {
                dic[item.ItemId] = item;
            }
            else
            {
                dic.Add(item.ItemId, item);
            }
        }

        /// <summary>
        /// Subtracts count from the entry and removes the entry when the result is 0 or less. A
        /// null entry is removed outright, and a missing key does nothing. With count 0 it only
        /// drops entries already spent, such as a shared item that the all-items pass lowered to 0.
        /// </summary>
        private void RemoveItemCountFromDic(Dictionary<int, BagItem> dic, int count, int itemId)
        {
            if (dic.ContainsKey(itemId))
            {
                if (dic[itemId] != null)
                {
                    dic[itemId].Count -= count;
                    if (dic[itemId].Count <= 0)
                    {
                        dic.Remove(itemId);
                    }
                }
                else
                {
                    dic.Remove(itemId);
                }
            }
        }
    }
}
