/*
 * Holds friend data in three collections: contacts keyed by int, in-game friends keyed by int, and
 * a list of strangers. Each getter hands back the model's own readonly instance, so callers fill
 * and clear these collections in place instead of replacing them.
 */
using System.Collections.Generic;
using UnityEngine;
using EvviDor.Shared;
using EvviDor.Shared.Config;
using Fennono;

namespace EvviDor.Model
{
	/// <summary>
	/// 好友model
	/// </summary>
	public class FriendModel : ModelBase<FriendModel>
	{
		//通讯录中存储的好友，手机通讯录中的非好友，以及既是好友也存在通讯录的数据，也就是上次登录时选中的通讯录list
		// 好友通讯录  手机通讯录
		readonly Dictionary<int, GameContact> _addrListList = new Dictionary<int, GameContact>();

		//所有游戏内，好友（这个里面包含了通讯录中选中的好友以及游戏中看到的人邀请来的好友）
		readonly Dictionary<int, FriendInfo> _gameFriList = new Dictionary<int, FriendInfo>();

		//跳转路人数据
		readonly List<GameContact> _strangerList = new List<GameContact>();

		//通讯录数据
		public Dictionary<int, GameContact> AddrListList
		{
			get { return _addrListList; }
		}

		//跳转游戏内好友数据
		public Dictionary<int, FriendInfo> GameFriList
		{
			get { return _gameFriList; }
		}

		//跳转路人数据
		public List<GameContact> StrangerList
		{
			get { return _strangerList; }
		}

	}
}
