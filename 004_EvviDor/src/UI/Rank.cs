/*
 * Holds a rank entry ordered by place, and an on-screen caution arrow paired with the world object
 * it tracks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using EvviDor.Client;

namespace EvviDor.UI
{
    public class RankInfo : IComparable<RankInfo>
    {
        public int uid;
        /// <summary>
        /// The byte and ushort types cap rank at 255 and score at 65535.
        /// </summary>
        public byte rank;
        /// <summary>
        /// 分数/击杀数
        /// </summary>
        public ushort score;

        public void Clear()
        {
            uid = 0;
            rank = 0;
            score = 0;
        }

        public int CompareTo(RankInfo other)
        {
            // Orders by rank alone, ascending; uid and score do not affect the order.
            if (rank > other.rank)
            {
                return 1;
            }
            if (rank < other.rank)
            {
                return -1;
            }
            return 0;
        }
    }

    public class Caution
    {
        public Transform target;
        /// <summary>
        /// 危险标志
        /// </summary>
        public RectTransform arrow;
        public Transform center;

        public void Destroy()
        {
            // Destroys only the arrow object; the target is left untouched.
            UnityEngine.Object.Destroy(arrow.gameObject);
        }
    }
}
