/*
 * Keeps mails in four dictionaries keyed by MailId, one per channel: friend, system, message and
 * gift. Each dictionary is created on first access through its property. SetMailDic fills one
 * channel from a received list, and the read, award and delete calls look a mail up by id across
 * the channels. ClearAll empties the dictionaries but keeps the same instances.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf.Collections;
using UnityEngine;
using EvviDor.Shared;
using EvviDor.Shared.Config;
using EvviDor.Shared.Tool;
using Fennono;

namespace EvviDor.Model
{
	/// <summary>
	/// 邮件model
	/// </summary>
	public class MailListModel : ModelBase<MailListModel>
	{
		//好友、系统、消息、奖励
		private Dictionary<int, Mail> _friMailDic;
		private Dictionary<int, Mail> _sysMailDic;
		private Dictionary<int, Mail> _msgMailDic;
		private Dictionary<int, Mail> _giftMailDic;

		/// <summary>
		/// The private fields stay null until their property is read, so code that touches a field
		/// directly must read the property first.
		/// </summary>
		public Dictionary<int, Mail> FriMailDic
		{
			get { return _friMailDic ?? (_friMailDic = new Dictionary<int, Mail>()); }
		}

		public Dictionary<int, Mail> SysMailDic
		{
			get { return _sysMailDic ?? (_sysMailDic = new Dictionary<int, Mail>()); }
		}

		public Dictionary<int, Mail> MsgMailDic
		{
			get { return _msgMailDic ?? (_msgMailDic = new Dictionary<int, Mail>()); }
		}

		public Dictionary<int, Mail> GiftMailDic
		{
			get { return _giftMailDic ?? (_giftMailDic = new Dictionary<int, Mail>()); }
		}

		/// <summary>
		/// 设置每个种类的mail字典
		/// </summary>
		/// <param name="mailList"></param>
		/// <param name="channel"></param>
		public void SetMailDic(RepeatedField<Mail> mailList, Mail.Types.Channel channel)
		{
			// Channel None, or any value not listed, leaves this null and ends in the warning
			// below.
			Dictionary<int, Mail> curMailDic = null;
			switch (channel)
			{
				case Mail.Types.Channel.Friend:
					curMailDic = FriMailDic;
					break;
				case Mail.Types.Channel.Msg:
					curMailDic = MsgMailDic;
					break;
				case Mail.Types.Channel.Gift:
					curMailDic = GiftMailDic;
					break;
				case Mail.Types.Channel.System:
					curMailDic = SysMailDic;
					break;
				case Mail.Types.Channel.None:
					break;
			}

			if (curMailDic == null || mailList == null)
			{
				Debug.LogWarning("curMailDic is null or mailList is null");
				return;
			}
			// Adds new mails and overwrites ones with the same MailId; mails missing from mailList
			// are kept.
			foreach (var mail in mailList)
			{
				if (curMailDic.ContainsKey(mail.MailId))
				{
					curMailDic[mail.MailId] = mail;
				}
				else
				{
					curMailDic.Add(mail.MailId, mail);
				}
			}
		}

		public void ShowDicCount()
		{
			Debug.Log("FriMailDic:" + FriMailDic.Count);
			Debug.Log("SysMailDic:" + SysMailDic.Count);
			Debug.Log("MsgMailDic:" + MsgMailDic.Count);
			Debug.Log("GiftMailDic:" + GiftMailDic.Count);
		}

		public void SetMailReaded(int mailId)
		{
			// The ContainsKey call goes through the property, which creates the dictionary, so the
			// field read after && is never null. Channels are searched in the order friend, gift,
			// message, system. Only the first dictionary holding a non-null mail with this id is
			// marked, and a null entry makes the search go on.
			if (FriMailDic.ContainsKey(mailId) && _friMailDic[mailId] != null)
			{
				_friMailDic[mailId].Readed = true;
			}
			else if (GiftMailDic.ContainsKey(mailId) && _giftMailDic[mailId] != null)
			{
				_giftMailDic[mailId].Readed = true;
			}
			else if (MsgMailDic.ContainsKey(mailId) && _msgMailDic[mailId] != null)
			{
				_msgMailDic[mailId].Readed = true;
			}
			else if (SysMailDic.ContainsKey(mailId) && _sysMailDic[mailId] != null)
			{
				_sysMailDic[mailId].Readed = true;
			}
		}

		public void SetMailAwarded(int mailId)
		{
			// Uses the same search as SetMailReaded; claiming the award also marks the mail read.
			if (FriMailDic.ContainsKey(mailId) && _friMailDic[mailId] != null)
			{
				_friMailDic[mailId].Awarded = true;
				_friMailDic[mailId].Readed = true;
			}
			else if (GiftMailDic.ContainsKey(mailId) && _giftMailDic[mailId] != null)
			{
				_giftMailDic[mailId].Awarded = true;
				_giftMailDic[mailId].Readed = true;
			}
			else if (MsgMailDic.ContainsKey(mailId) && _msgMailDic[mailId] != null)
			{
				_msgMailDic[mailId].Awarded = true;
				_msgMailDic[mailId].Readed = true;
			}
			else if (SysMailDic.ContainsKey(mailId) && _sysMailDic[mailId] != null)
			{
				_sysMailDic[mailId].Awarded = true;
				_sysMailDic[mailId].Readed = true;
			}
		}

		public void DeleteMail(int mailId)
		{
			// Removes the id from the first channel that has it, whether the entry is null or not;
			// an unknown id does nothing.
			if (FriMailDic.ContainsKey(mailId))
			{
				_friMailDic.Remove(mailId);
			}
			else if (GiftMailDic.ContainsKey(mailId))
			{
				_giftMailDic.Remove(mailId);
			}
			else if (MsgMailDic.ContainsKey(mailId))
			{
				_msgMailDic.Remove(mailId);
			}
			else if (SysMailDic.ContainsKey(mailId))
			{
				_sysMailDic.Remove(mailId);
			}
		}

		public void ClearAll()
		{
			FriMailDic.Clear();
			MsgMailDic.Clear();
			SysMailDic.Clear();
			GiftMailDic.Clear();
		}
	}
}
