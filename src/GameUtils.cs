/*
 * Provides delayed callbacks, calendar-day arithmetic and an integer encoding that uses a private
 * 32-symbol table. The two public Wait methods start coroutines on GameApp.Instance, so that
 * object must exist and stay active until the delay ends; the private iterators do the waiting and
 * then run the optional action. DateDiff and DailySurplusTime read the local clock. Base10To32 and
 * Base32To10 both use the same symbol table, so one reverses the other.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameUtils
{
	/// <summary>
	/// 间隔几帧执行动作
	/// </summary>
	/// <param name="frameCount">帧数</param>
	/// <param name="action">回调</param>
	public static void WaitForFramesDo (int frameCount = 1, Action action = null)
	{
		// The coroutine belongs to GameApp.Instance, so if that behaviour is disabled or destroyed
		// before the frames pass, the action never runs.
		GameApp.Instance.StartCoroutine (ToWaitForFramesDo (frameCount, action));
	}

	/// <summary>
	/// 间隔几秒执行动作
	/// </summary>
	/// <param name="seconds">秒数</param>
	/// <param name="action">回调</param>
	public static void WaitForSecondsDo (float seconds = 1.0f, Action action = null)
	{
		GameApp.Instance.StartCoroutine (ToWaitForSecondsDo (seconds, action));
	}

	/// <summary>
	/// 间隔几秒执行动作
	/// </summary>
	/// <param name="seconds">秒数</param>
	/// <param name="action">回调</param>
	static IEnumerator ToWaitForSecondsDo (float seconds, Action action)
	{
		yield return new WaitForSeconds (seconds);
		if (action != null) {
			action ();
		}
	}

	/// <summary>
	/// （协程）间隔几帧执行动作
	/// </summary>
	/// <param name="frameCount">帧数</param>
	/// <param name="action">回调</param>
	static IEnumerator ToWaitForFramesDo (int frameCount, Action action)
	{
		// The post-decrement yields exactly frameCount times: with 3 it yields on 3, 2 and 1, and
		// the action runs three frames later; with 0 or a negative value it runs inside
		// StartCoroutine without yielding.
		while (frameCount-- > 0) {
			yield return null;
		}
		if (action != null) {
			action ();
		}
	}


	/// <summary>
	/// 与指定日期两天的差距
	/// </summary>
	/// <returns>相差的天数</returns>
	public static int DateDiff (DateTime dateStart, DateTime dateEnd)
	{
		// Passing both dates through their short date text drops the time of day, so the result
		// counts calendar days: 23:00 on one day to 01:00 on the next gives 1, not 0.
		DateTime start = Convert.ToDateTime (dateStart.ToShortDateString ());
		DateTime end = Convert.ToDateTime (dateEnd.ToShortDateString ());
		TimeSpan sp = end.Subtract (start);
		return sp.Days; 
	}

	/// <summary>
	/// 当天还剩余的秒数
	/// </summary>
	public static float DailySurplusTime ()
	{
		DateTime currentTime = DateTime.Now;
		// This is the midnight that starts tomorrow, so at 18:00 the result is 21600 seconds.
		DateTime endTime = currentTime.Date.AddDays (1);
		TimeSpan sp = endTime.Subtract (currentTime);
		return (float)sp.TotalSeconds;
	}

	private const string createPuzzleBase32Code = "6B4ALXQ8CJYSNPTEUD73GMK9F5RWHZIV";

	/// <summary>
	/// 将10进制转换为32进制
	/// </summary>
	/// <param name="n">10进制数</param>
	/// <returns>32进制数</returns>
	public static string Base10To32 (int n)
	{
		// Zero and all negative numbers encode as the table's first symbol.
		if (n <= 0) {
			return createPuzzleBase32Code [0].ToString ();
		}

		string result = string.Empty;
		int digit = 0;
		while (n > 0) {
			// Digits come out least significant first and are prepended; for example 33 gives
			// digit 1 twice, so the result is the table's second symbol repeated.
			digit = n % 32;
			result = createPuzzleBase32Code [digit] + result;
			n /= 32;
		}

		return result;
	}

	/// <summary>
	/// 将32进制转换为10进制
	/// </summary>
	/// <param name="code">32进制数</param>
	/// <returns>10进制数</returns>
	public static int Base32To10 (string code)
	{
		int result = 0;
		int i = code.Length - 1;
		int pow = 1;
		int index = 0;

		while (i >= 0) {
			// A first-symbol digit has index 0 and adds nothing but still advances pow. Any
			// character not in the table makes the whole result -1. The arithmetic is unchecked,
			// so codes of seven or more symbols can wrap past int range.
			index = createPuzzleBase32Code.IndexOf (code [i]);
			if (index > 0) {
				result += index * pow;
			} else if (index < 0) {
				return -1;
			}
			pow *= 32;
			--i;
		}

		return result;
	}
}
