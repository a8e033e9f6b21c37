/*
 * Keeps item counts and a goods catalogue, and moves items between them for store purchases,
 * in-game exchanges, restores and rewards. The static constructor loads the goods definitions from
 * a Resources file into goodsDic, collects each distinct destination item, and reads the saved
 * subscription periods from a local file. Counts live in the AY_Data store named by ITEM_RECORDER,
 * with per-item defaults read from appparams. ConsumeItem and ReceiveItem change those counts and
 * report to AY_GTA, and ReceiveItem also dispatches EVENT_RECEIVE_ITEM. Store purchases and
 * restores go through AY_IAPMgr, while ResoreItem and the internal subscription setters grant
 * restored goods and update subscription periods.
 */
using System;
using System.Collections.Generic;

using SimpleJSON;

using RalbeVex.Private;

using UnityEngine;

namespace RalbeVex.Public
{
	public static class AY_ItemMgr
	{
		/// <summary>
		/// Parsed goods file; each top-level key is a goods id whose object holds is_iap plus the
		/// source and destination item fields.
		/// </summary>
		private static JSONNode jsonNodeItem;
		private const string itemFilePath = "Data/goods";
		
		/// <summary>
		/// AY_Data store name under which every item count is saved; GetItemCount, SetItemCount and
		/// SaveItemRecorder all use it.
		/// </summary>
		private const string ITEM_RECORDER = "ay_item_recorder";
		private const string SUBSCRIPTION_ITEM_RECORDER_FILE = "subscription_item_recorder";

		/// <summary>
		/// Shape written and read here: { itemId: { validity_periods: [ { purchase_time,
		/// expired_time }, ... ] } }, with times in UTC seconds.
		/// </summary>
		private static JSONNode subscriptionItemRecorder;

		public const string KEY_VALIDITY_PERIODS = "validity_periods";
		public const string KEY_ITEM_EXPIRED_TIME = "expired_time";
		public const string KEY_PURCHASE_TIME = "purchase_time";

		private const string SOURCE_ITEM = "source_item";
		private const string DEST_ITEM = "dest_item";
		private const string SOURCE_COUNT = "source_count";
		private const string DEST_COUNT = "dest_count";
		
		public const string EVENT_RECEIVE_ITEM = "event_receive_item";
		
		/// <summary>
		/// Source codes passed to ReceiveItem and forwarded to AY_GTA.TrackeventItemGot and the
		/// EVENT_RECEIVE_ITEM payload; values 1 to 6 and 101 and up are separate ranges.
		/// </summary>
		public const int GET_ITEM_SOURCE_PURCHASE 				= 1;
		public const int GET_ITEM_SOURCE_RESTORE 				= 2;
		public const int GET_ITEM_SOURCE_GIVEN					= 3;
		public const int GET_ITEM_SOURCE_EXCHANGE				= 4;
		public const int GET_ITEM_SOURCE_REDEEM				= 5;
		public const int GET_ITEM_REWARD_AD					= 6;

		public const int GET_ITEM_SOURCE_PASS_LEVEL			= 101;
        public const int GET_ITEM_SOURCE_DAILY_PUZZLE		    = 102;
        public const int GET_ITEM_SOURCE_QU_REWARD			= 103;

	    public const int GET_ITEM_SOURCE_COME_BACK			= 104;

		public const int GET_ITEM_SOURCE_COINS_FIRST_WEEK	= 105;
		public const int GET_ITEM_SOURCE_COINS_MULTI_STAR	= 106;
		public const int GET_ITEM_SOURCE_COINS_SINGLE_STAR	= 107;
		public const int GET_ITEM_SOURCE_COINS_SPECIAL_EACH	= 108;
		public const int GET_ITEM_SOURCE_COINS_LUCKY1		= 109;
		public const int GET_ITEM_SOURCE_COINS_LUCKY2		= 110;
		public const int GET_ITEM_SOURCE_COINS_EXTRA_WORDS	= 111;
		public const int GET_ITEM_SOURCE_FB_SYNC				= 112;
		public const int GET_ITEM_SOURCE_FB_LIKE				= 113;
		public const int GET_ITEM_SOURCE_FB_SHARE			= 114;
		public const int GET_ITEM_SOURCE_NOTIFICATION		= 115;
		public const int GET_ITEM_SOURCE_TUTORIAL_CMPL		= 116;
        public const int GET_ITEM_SOURCE_INIT_FIXED          = 117;
		public const int GET_ITEM_SOURCE_REWARD_AD_PL		= 118;
		public const int GET_ITEM_SOURCE_GOLD_LETTER			= 119;
		
		public const int GET_ITEM_SOURCE_REMOVE_AD			= 120;
		public const int GET_ITEM_SOURCE_FINISH_GAME			= 121;
		public const int GET_ITEM_SOURCE_PASS_SUBLEVEL		= 122;
		public const int GET_ITEM_SOURCE_FREE_HINT			= 123;

		public const int GET_ITEM_SOURCE_DAILY_TASK			= 124;

		/// <summary>
		/// Values mirror AY_IAPMgr purchase result codes, so a BuyItem callback int can be cast to
		/// BuyResult.
		/// </summary>
		public enum BuyResult { Success = AY_IAPMgr.PURCHASE_RESULT_SUCCESSED, Cancel = AY_IAPMgr.PURCHASE_RESULT_CANCELED, Occupying = AY_IAPMgr.PURCHASE_RESULT_BUSYING, ProductNotFound = AY_IAPMgr.PURCHASE_RESULT_BILLING_UNAVAILABLE }
		public enum ItemSource { Buy = GET_ITEM_SOURCE_PURCHASE, Gm = GET_ITEM_SOURCE_REDEEM }

		/// <summary>
		/// Distinct destination items in file order; an item that appears only as a source is not
		/// listed, so InitItemCount and InitGTAWithItemInfo skip it.
		/// </summary>
		private static List<string> allItemIds = new List<string>();
		private static Dictionary<string, AY_ItemMgr.Goods> goodsDic;
		
		static AY_ItemMgr()
		{
			// Runs on first use of the class. int.Parse on is_iap throws if a goods entry lacks an
			// integer is_iap, which makes type initialisation fail.
			jsonNodeItem = JSONNode.Parse(AY_File.ReadFromResources(itemFilePath));

			goodsDic = new Dictionary<string, AY_ItemMgr.Goods> ();
			foreach (var key in jsonNodeItem.Keys) 
			{
				AY_ItemMgr.Goods goods = new AY_ItemMgr.Goods ();
				goods.goodsId = key;
				goods.isIAP = int.Parse (jsonNodeItem [key] ["is_iap"].Value);
				goods.sourceItem = jsonNodeItem [key][SOURCE_ITEM].Value;
				goods.destItem = jsonNodeItem [key][DEST_ITEM].Value;
				int parsedCount;
				// Unparsable or missing counts leave the field at 0 rather than throwing.
				if (int.TryParse(jsonNodeItem [key][SOURCE_COUNT].Value, out parsedCount))
				{
					goods.sourceCount = parsedCount;
				}
				if (int.TryParse(jsonNodeItem [key][DEST_COUNT].Value, out parsedCount))
				{
					goods.destCount = parsedCount;
				}
				if (!allItemIds.Contains(goods.destItem))
				{
					allItemIds.Add(goods.destItem);
				}
				goodsDic.Add (key, goods);
			}

			// subscription
			string subScriptionString = AY_File.ReadFromFile(SUBSCRIPTION_ITEM_RECORDER_FILE);
			subscriptionItemRecorder = AY_Utils.GetJsonMap(subScriptionString);
		}
		
		public static void Init()
		{
			// One-time migration guarded by a sys flag: the hint count from the older apprecorder
			// store is copied once, then the flag is set so later calls skip it.
			if (AY_Data.GetInt("sys", "transfer_item_data_finished", 0) == 0)
			{
				TransferItemData("apprecorder", "hint");
				AY_Data.SetInt("sys", "transfer_item_data_finished", 1);
			}
			
			InitGTAWithItemInfo();
		}

		#region subscription
		public static bool GetSubScriptionItemValidity(string itemId)
		{
			int utcSecond = AY_Utils.GetUtcDtSec();
			return GetSubScriptionItemValidity(itemId, utcSecond);
		}

		/// <summary>
		/// True when any stored period has started and not yet ended at utcSeconds; an expired_time
		/// of 0 means no end. Example: purchase 1000, expired 2000 gives true at 1500 and false at
		/// 2500; with expired 0 it is true from 1000 on. A missing key compares equal to null in
		/// SimpleJSON, so unknown items return false.
		/// </summary>
		public static bool GetSubScriptionItemValidity(string itemId, int utcSeconds)
		{
			if (subscriptionItemRecorder != null
				&& subscriptionItemRecorder[itemId][KEY_VALIDITY_PERIODS] != null)
			{
				foreach (JSONNode itemNode in subscriptionItemRecorder[itemId][KEY_VALIDITY_PERIODS].Childs)
				{
					if (itemNode[KEY_PURCHASE_TIME] != null 
						&& itemNode[KEY_ITEM_EXPIRED_TIME] != null
						&& itemNode[KEY_PURCHASE_TIME].AsInt <= utcSeconds)
					{
						if (utcSeconds <= itemNode[KEY_ITEM_EXPIRED_TIME].AsInt || itemNode[KEY_ITEM_EXPIRED_TIME].AsInt == 0)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		public static bool GetSubScriptionItemExpiredValidity(string itemId)
		{
			// Uses the start of the current UTC day rather than the current second, so a period
			// ending earlier today still counts.
			int utcSecond = AY_Utils.GetTodayFirstUtcSec();
			return GetSubScriptionItemExpiredValidity(itemId, utcSecond);
		}

		/// <summary>
		/// Unlike GetSubScriptionItemValidity, purchase_time is ignored: a period not yet started
		/// also counts. Example: expired 5000 with utcSeconds 4000 gives true, as does any
		/// expired_time of 0.
		/// </summary>
		public static bool GetSubScriptionItemExpiredValidity(string itemId, int utcSeconds)
		{
			if (subscriptionItemRecorder != null
				&& subscriptionItemRecorder[itemId][KEY_VALIDITY_PERIODS] != null)
			{
				foreach (JSONNode itemNode in subscriptionItemRecorder[itemId][KEY_VALIDITY_PERIODS].Childs)
				{
					if (itemNode[KEY_ITEM_EXPIRED_TIME] != null)
					{
						if (utcSeconds <= itemNode[KEY_ITEM_EXPIRED_TIME].AsInt || itemNode[KEY_ITEM_EXPIRED_TIME].AsInt == 0)
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Returns the raw recorder JSON, a newline, then a copy with non-zero times rewritten as
		/// "u" format dates. The copy is reparsed from the string so the stored recorder keeps its
		/// integer times.
		/// </summary>
		public static string GetSubScriptionItemValidityString()
		{
			string itemState = string.Empty;
			if (subscriptionItemRecorder != null)
			{
				itemState += subscriptionItemRecorder.ToString();

				JSONNode tempItemJson = JSONNode.Parse(subscriptionItemRecorder.ToString());
				foreach (string itemId in tempItemJson.Keys)
				{
					foreach (JSONNode itemNode in tempItemJson[itemId][KEY_VALIDITY_PERIODS].Childs)
					{
						if (itemNode[KEY_PURCHASE_TIME] != null 
							&& itemNode[KEY_ITEM_EXPIRED_TIME] != null)
						{
							if(itemNode[KEY_PURCHASE_TIME].AsInt != 0)
							{
								itemNode[KEY_PURCHASE_TIME] = AY_Utils.GetReadableTime(itemNode[KEY_PURCHASE_TIME].AsInt).ToString ("u");
							}
							if (itemNode[KEY_ITEM_EXPIRED_TIME].AsInt != 0)
							{
								itemNode[KEY_ITEM_EXPIRED_TIME] = AY_Utils.GetReadableTime(itemNode[KEY_ITEM_EXPIRED_TIME].AsInt).ToString ("u");
							}
						}
					}
				}

				itemState += "\n" + tempItemJson.ToString();
			}
			return itemState;
		}

		public static void RestoreSubScriptionItems(Action<int> callback)
		{
			AY_IAPMgr.RestoreSubScriptionItems(callback);
		}

		/// <summary>
		/// Replaces the whole period list for itemId; SimpleJSON creates the item node if it is
		/// missing. Passing saveNow false lets a caller batch several updates before one save.
		/// </summary>
		internal static void SetSubScriptionItemValidity(string itemId, JSONNode validityTime, bool saveNow = true)
		{
			subscriptionItemRecorder[itemId][KEY_VALIDITY_PERIODS] = validityTime;
			if (saveNow)
			{
				SaveSubScriptionItemRecorder();
			}
		}

		/// <summary>
		/// Appends one period, creating an empty array first when the item has none, and always
		/// saves to the file.
		/// </summary>
		internal static void AddSubScriptionItemValidity(string itemId, JSONNode vailidityPeriod)
		{
			if (subscriptionItemRecorder[itemId][KEY_VALIDITY_PERIODS] == null)
			{
				subscriptionItemRecorder[itemId][KEY_VALIDITY_PERIODS] = JSONNode.Parse("[]");
			}
			subscriptionItemRecorder[itemId][KEY_VALIDITY_PERIODS].Add(vailidityPeriod);
			SaveSubScriptionItemRecorder();
		}

		/// <summary>
		/// Replaces the entire recorder, dropping every item not present in subScriptionItems.
		/// </summary>
		internal static void SetAllSubscriptionItem(JSONNode subScriptionItems)
		{
			subscriptionItemRecorder = subScriptionItems;
			SaveSubScriptionItemRecorder();
		}

		internal static void DeleteAllSubScriptionItem()
		{
			subscriptionItemRecorder = JSONNode.Parse("{}");
			SaveSubScriptionItemRecorder();
		}
		#endregion subscription

		public static void InitGTAWithItemInfo ()
		{
			// Assigning through itemInfo["items"][itemId] makes SimpleJSON create the "items"
			// object on first write, giving { items: { id: count, ... } }.
			JSONNode itemInfo = JSONNode.Parse("{}");
			foreach(string itemId in allItemIds)
			{
				itemInfo["items"][itemId].AsInt = GetItemCount(itemId);
			}
			AY_GTA.Init(itemInfo);
		}
		
		/// <summary>
		/// -1 marks an absent value in both stores. A count is copied only when the old store has a
		/// non-negative value and the new store has none. Example: old 5 and new absent gives 5;
		/// new already 3 is left at 3. A stored -1 in either store reads as absent.
		/// </summary>
		public static void TransferItemData(string oldItemRecorder, params string[] itemIds)
		{
			int defaultValue = -1;
			foreach(string itemId in itemIds)
			{
				int oldCount = AY_Data.GetInt(oldItemRecorder, itemId, defaultValue);
				int itemCount = AY_Data.GetInt(ITEM_RECORDER, itemId, defaultValue);
				if (oldCount != defaultValue && oldCount >= 0 && itemCount == defaultValue)
				{
					SetItemCount(itemId, oldCount);
				}
			}
		}

		/// <summary>
		/// Writes each known item's current count, including defaults from appparams, without
		/// saving per item, then saves the store once so defaults become stored values.
		/// </summary>
		public static void InitItemCount()
		{
			foreach(string itemId in allItemIds)
			{
				SetItemCount(itemId, GetItemCount(itemId), false);
			}
			SaveItemRecorder();
		}
		
		public static int GetItemCount(string itemId)
		{
			// The fallback comes from appparams under "iap_vd_<itemId>"; a value saved under
			// ITEM_RECORDER wins. Example: appparams iap_vd_hint = 3 and nothing saved gives 3.
			int defaultCount = AY_Data.GetInt("appparams", GetItemDefaultKey(itemId), 0);
			
			int count = AY_Data.GetInt(ITEM_RECORDER, itemId, defaultCount);
			
			return count;
		}
		
		/// <summary>
		/// Returns the destination count of the goods, not any item's current count.
		/// </summary>
		public static int GetGoodCountByID(string goodsId, int def = 0)
		{
			if (goodsDic.ContainsKey (goodsId)) 
			{
				return goodsDic [goodsId].destCount;
			}

			return def;
		}
		
		public static string GetDestItemByID(string goodsId)
		{
			if (goodsDic.ContainsKey (goodsId)) 
			{
				return goodsDic [goodsId].destItem;
			}
			return null;
		}
		
		public static void SetItemCount(string itemId, int count, bool saveNow = true)
		{
			// saveNow true by default, so each single change is written at once; callers updating
			// many items pass false and save afterwards.
			AY_Data.SetInt(ITEM_RECORDER, itemId, count, saveNow);
		}
		
		private static void SaveItemRecorder()
		{
			AY_Data.Save(ITEM_RECORDER);
		}
		
		/// <summary>
		/// One catalogue entry: spending sourceCount of sourceItem yields destCount of destItem,
		/// unless isIAP is 1, in which case the store is used instead.
		/// </summary>
		private class Goods
		{
			public string goodsId;
			public int isIAP;
			public string sourceItem;
			public string destItem;
			public int sourceCount;
			public int destCount;
		}
		
		public static void BuyItem(string goodsId, Action<int> callback, string developerPayload = "")
		{
			AY_DebugForAY.Log("iap", "AY_ItemMgr BuyItem: goodsId " + goodsId);

			// Unknown goods report code 1 and change nothing.
			if (!goodsDic.ContainsKey(goodsId))
			{
				if (callback != null)
				{
					callback(1);
				}
				return;
			}

			Goods goods = goodsDic[goodsId];
			// Only is_iap exactly 1 goes to the store; the result code from AY_IAPMgr is forwarded
			// unchanged.
			if (goods.isIAP == 1)
			{
				AY_IAPMgr.Purchase(goods.goodsId, (ret) => 
	            {
					if (callback != null)
					{
						callback(ret);
					}
	            }, developerPayload);
			}
			else
			{
				// In-game exchange. Example: source coins 100 and destination hint 1 with 250
				// coins leaves 150 coins and one more hint, then reports 0; with 80 coins it
				// reports 11 and nothing changes.
				int sourceCount = GetItemCount(goods.sourceItem);
				if (sourceCount < goods.sourceCount)
				{
					if (callback != null)
					{
						callback(11);
					}
				}
				else
				{
					// Consume runs before Receive and uses the count checked just above, so the
					// exchange cannot leave the source item negative.
					ConsumeItem(goods.sourceItem, goods.sourceCount, null);
					ReceiveItem(goods.destItem, goods.destCount, null, GET_ITEM_SOURCE_EXCHANGE);
					if (callback != null)
					{
						callback(0);
					}
				}
			}
		}
		
		public static void ConsumeItem(string itemId, int count, Action<bool> callback = null, string levelStatus = "", string itemUseTag = "")
		{
			// Zero or negative counts return without calling callback.
			if(count <= 0)
			{
				return;
			}
			
			int lastCount = GetItemCount(itemId);
			
			// When the stock is short, nothing is saved or tracked and the callback receives
			// false.
			if (lastCount < count)
			{
				if (callback != null)
				{
					callback(false);
				}
			}
			else
			{
				
				SetItemCount(itemId, lastCount - count);
				AY_GTA.TrackeventItemUse (itemId, count, levelStatus, itemUseTag);
				
				if (callback != null)
				{
					callback(true);
				}
			}
		}
		
		/// <summary>
		/// Counts of zero or less return at once without calling callback or dispatching the event.
		/// </summary>
		public static void ReceiveItem(string itemId, int count, Action<bool> callback = null, int source = GET_ITEM_SOURCE_GIVEN, JSONNode attachMsg = null)
		{
			AY_DebugForAY.Log("iap", string.Format("AY_ItemMgr ReceiveItem itemId:{0} count{1}", itemId, count));

			if (count <= 0)
			{
				return;
			}

			// The new total is saved immediately, before tracking and the event, so listeners read
			// the updated count.
			SetItemCount(itemId, GetItemCount(itemId) + count);
			AY_GTA.TrackeventItemGot(itemId, count, source);
			JSONNode node = JSONNode.Parse ("{}");
			node ["item_id"] = itemId;
			node ["item_count"].AsInt = count;
			node ["item_source"].AsInt = source;
			// Extra fields are copied as strings after the standard fields, so a key such as
			// item_count in attachMsg replaces the integer set above.
			if (attachMsg != null)
			{
				foreach(string key in attachMsg.Keys)
				{
					node[key] = attachMsg[key].Value;
				}
			}
			AY_EventDispatcher.Instance.Dispatch (EVENT_RECEIVE_ITEM, node);
			
			if (callback != null)
			{
				callback(true);
			}
		}
		
		/// <summary>
		/// Returns false for unknown goods or store goods of an unrecognised type; otherwise grants
		/// the destination item with the restore source and returns true.
		/// </summary>
		internal static bool ResoreItem(string goodsId)
		{
			AY_DebugForAY.Log("iap", "AY_ItemMgr ResoreItem: goodsId " + goodsId);
			
			if (!goodsDic.ContainsKey(goodsId))
			{
				return false;
			}
			
			Goods goods = goodsDic[goodsId];
			if (goods.isIAP > 0)
			{
				string iapType = AY_IAPMgr.GetIapType(goodsId);
				// Entitled goods are granted only while the player holds none, so repeated
				// restores do not stack.
				if (iapType == "entitled")
				{
					if (GetItemCount(goods.destItem) <= 0)
					{
						ReceiveItem(goods.destItem, goods.destCount, null, GET_ITEM_SOURCE_RESTORE);
					}
					return true;
				}
				else if (iapType == "consumable")
				{
					// Consumables are granted on every call; iap_key is attached to the
					// EVENT_RECEIVE_ITEM payload so listeners can tell which product was restored.
					JSONNode restoreInfo = JSONNode.Parse("{}");
					restoreInfo["iap_key"] = goodsId;
					ReceiveItem(goods.destItem, goods.destCount, null, GET_ITEM_SOURCE_RESTORE, restoreInfo);
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				ReceiveItem(goods.destItem, goods.destCount, null, GET_ITEM_SOURCE_RESTORE);
				return true;
			}
		}
		
		public static void Restore(Action<int> callback)
		{
			AY_IAPMgr.Restore(callback);
		}
		
		private static string GetItemDefaultKey(string itemId)
		{
			return string.Format("iap_vd_{0}", itemId);
		}

		/// <summary>
		/// Logs the full readable state, then overwrites the recorder file with the current JSON.
		/// </summary>
		private static void SaveSubScriptionItemRecorder()
		{
			Debug.Log("SaveSubScriptionItemRecorder:\n" + GetSubScriptionItemValidityString());
			AY_File.WriteToFile(SUBSCRIPTION_ITEM_RECORDER_FILE, subscriptionItemRecorder.ToString());
		}
	}
}
