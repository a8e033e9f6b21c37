/*
 * Keeps the hint item and its listeners in step. The count itself lives in AY_ItemMgr under the
 * "hint" id, and this class only routes changes: IncreaseHint and DecreaseHint update the store
 * and raise onHintIncrease or onHintDecrease, BuyHint reports store outcomes through onBuyResult,
 * and OnReceiveItem, which Init registers, shows a message for bought or GM-granted hints. A
 * failed or cancelled purchase keeps its goods id so that TryBuyAgain can repeat it.
 */
using RalbeVex.Public;
using SYVORIX.UIFrame;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;

public class HintMgr
{

	public class HintIncreaseEvent : UnityEvent<int>
	{
		
	}

	public class HintDecreaseEvent : UnityEvent<int>
	{
		
	}

	/// <summary>
	/// BuyHint passes 2 not only for a user cancel but also when the store reports the item
	/// occupied or the product not found.
	/// </summary>
	public class BuyResultEvent : UnityEvent<int, int, string>
	{
		/// <summary>
		/// 购买结果事件回调
		/// </summary>
		/// <param name="ret">返回值完成:0,  失败:1,  取消:2</param>
		/// <param name="count">道具数量</param>
		/// <param name="goodsId">商品id</param>
	}

	/// <summary>
	/// 当获取提示道具时，将会触发此事件
	/// </summary>
	public static HintIncreaseEvent onHintIncrease = new HintIncreaseEvent ();

	/// <summary>
	/// 当使用提示道具时，将会触发此事件
	/// </summary>
	public static HintDecreaseEvent onHintDecrease = new HintDecreaseEvent ();

	/// <summary>
	/// 当获取物品，将会触发此事件
	/// </summary>
	public static BuyResultEvent onBuyResult = new BuyResultEvent ();


	/// <summary>
	/// 当前剩余道具的数量
	/// </summary>
	/// <value>The hint count.</value>
	public static int hintCount {
		get {
			// The value is not cached; each read asks the item manager, so it reflects ReceiveItem
			// and ConsumeItem at once.
			return AY_ItemMgr.GetItemCount ("hint");
		}
	}

	/// <summary>
	/// 缓存购买失败的道具产品id
	/// </summary>
	private static string buyFailedGoodsId;

	private static AY_EventHandler hq;

	public static void Init ()
	{
		AY_EventDispatcher.Instance.AddListener ("event_receive_item", OnReceiveItem);
	}

	private static string GetHintMsg (int count)
	{
		string msg = null;
		        
		// Zero and negative counts also use the singular text.
		if (count <= 1) {
			msg = string.Format (AY_Localization.GetText ("PlusHintsPop_Single"), count);
		} else {
			msg = string.Format (AY_Localization.GetText ("PlusHintsPop_Plural"), count);
		}

		return msg;
	}

	static void OnReceiveItem (AY_Event evt)
	{

		// The payload must carry item_id, item_source and item_count; hints from any other source
		// show nothing here.
		JSONNode data = evt.data as JSONNode;

		if (data ["item_id"].Value == "hint") {

			int source = data ["item_source"].AsInt;

			if (source == (int)AY_ItemMgr.ItemSource.Buy
			    || source == (int)AY_ItemMgr.ItemSource.Gm) {
				AY_ViewManager.ShowMessage ("Hint", GetHintMsg (data ["item_count"].AsInt));
				// Only GM grants raise onHintIncrease here; bought hints get that event from
				// BuyHint's callback instead.
				if (source == (int)AY_ItemMgr.ItemSource.Gm) {
					onHintIncrease.Invoke (data ["item_count"].AsInt);
				}
			}
		}
	}

	#region 购买提示道具
	/// <summary>
	/// 购买提示道具
	/// </summary>
	/// <param name="goodsId">表里配置的购买产品的id</param>
	public static void BuyHint (string goodsId)
	{
		// Each branch of the result callback invokes onBuyResult exactly once, and every branch
		// but success caches goodsId for TryBuyAgain.
		AY_ItemMgr.BuyItem (goodsId, (ret) => {
			// 购买成功
			if (ret == (int)AY_ItemMgr.BuyResult.Success) {
				// 提示道具数量增加
				int count = AY_ItemMgr.GetGoodCountByID (goodsId); //此时，提示道具的数量要通过AY_ItemMgr来获得
				// 购买成功，发送事件，由关心的监听者负责处理
				onHintIncrease.Invoke (count);

				// 购买成功后，清除购买失败的产品id
				buyFailedGoodsId = null;

				// The count comes from the goods entry for this id, not the new total; listeners
				// that need the total should read hintCount.
				onBuyResult.Invoke (0, count, goodsId);

				// 支付取消
			} else if (ret == (int)AY_ItemMgr.BuyResult.Cancel
			           || ret == (int)AY_ItemMgr.BuyResult.Occupying
			           || ret == (int)AY_ItemMgr.BuyResult.ProductNotFound) {
				// 缓存支付失败的道具id
				buyFailedGoodsId = goodsId;

				//用户取消  另外两种情况是正被占用/配置的产品未找到

				onBuyResult.Invoke (2, 0, goodsId);
			} else {
				// 缓存支付失败的道具id
				buyFailedGoodsId = goodsId;
				// 支付失败
				onBuyResult.Invoke (1, 0, goodsId);
			}
		});
	}

	/// <summary>
	/// 再次尝试购买上一个购买失败的道具
	/// </summary>
	public static void TryBuyAgain (string buyFailedId = "")
	{
		// An explicit id wins over the cached one; with neither present nothing happens. The
		// cached id is cleared only by a later successful purchase.
		if (!string.IsNullOrEmpty(buyFailedId)) {
			BuyHint(buyFailedId);
		}else if (!string.IsNullOrEmpty (buyFailedGoodsId)) {
			BuyHint (buyFailedGoodsId);
		}
	}
	#endregion

	#region 道具获得和消耗
	/// <summary>
	/// 增加提示道具数
	/// </summary>
	/// <param name="count">增加的道具数量</param>
	/// <param name="source">获得的道具来源[企划、未来服务器支持]</param>
	/// <param name="alertArgs">提示参数,为空时不提示</param>
	/// <param name="alertDelay">提示框的展示延迟</param>
	public static void IncreaseHint (int count, int source, string alertArgs = null, float alertDelay = 0.017f)
	{
		// 数量不大于0，直接返回
		if (count <= 0) {
			// A zero or negative count leaves the store untouched and raises no event.
			return;
		}

		if (count > 0) {
			// 提示道具数量增加
			AY_ItemMgr.ReceiveItem ("hint", count);
		}
		// 发送增加提示道具整体事件
		onHintIncrease.Invoke (count);

		// alertArgs is only tested for being empty; its text is never used in the message.
		if (!string.IsNullOrEmpty (alertArgs)) {
			// The delay is raised to at least 0.017 seconds, so the message always waits on a
			// coroutine; count is captured by the lambda.
			alertDelay = Mathf.Max (0.017f, alertDelay);
			GameUtils.WaitForSecondsDo (alertDelay, () => {
				AY_ViewManager.ShowMessage ("Hint", GetHintMsg (count));
			});
		}
	}

	/// <summary>
	/// 减少提示道具数
	/// </summary>
	/// <param name="count">消耗的道具数量</param>
	public static void DecreaseHint (int count)
	{
		// 数量为负，直接返回
		if (count < 0) {
			return;
		}

		// A zero count skips the store but still raises onHintDecrease with 0; only negative
		// counts return early.
		if (count > 0) {
			AY_ItemMgr.ConsumeItem ("hint", count, null);
		}
		// 发送减少提示道具整体事件
		onHintDecrease.Invoke (count);
	}
	#endregion

}
