/*
 * Data for one prize to claim: where it comes from, its id and its items, which GetPrizePanel
 * queues and displays.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EvviDor.UI
{
    public class Prize
    {
        private List<PrizeItem> _prizeItemList;
        public PrizeFrom PrizeFrom { get; set; }
        public int PrizeId { get; set; }
        /// <summary>
        /// Created on first read, so PrizeItemList never returns null.
        /// </summary>
        public List<PrizeItem> PrizeItemList => _prizeItemList ?? (_prizeItemList = new List<PrizeItem>());
    }

    public class PrizeItem
    {
        public int ItemId { get; set; }
        public Sprite Icon { get; set; }
        public string Name { get; set; }
        public int Count { get; set; }
    }
}
