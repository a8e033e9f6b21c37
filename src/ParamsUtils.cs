/*
 * Names configuration keys and keeps their built-in default values as text. GetDefault converts a
 * default to float or int, or returns the text, and LevelMgr and NotificationMgr pass it as the
 * fallback when AY_Data has no configured value.
 */
using System.Collections.Generic;

public abstract class ParamsUtils
{
	public const string LEVELUP_REWARD = "levelup_reward";
	public const string LEVELUP_REWARD_PER = "levelup_reward_per";
	public const string SA_GIFT_HINT = "sa_gift_hint";
	public const string SHARE_GIFT_HINT = "share_gift_hint";
	public const string DP_REWARD_HINT = "dp_reward_hint";
	public const string NT_GIFT_HINT = "nt_gift_hint";
	public const string QU_ENABLE = "qu_enable";
	public const string QU_REWARD = "qu_reward";
    public const string DP_NT_T = "dp_nt_t";
    public const string DP_BEGIN = "dp_begin";

    public const string PROCESS_FIX_VER = "process_fix_ver";
    public const string NT_REQSHOWN_VER = "nt_reqshown_ver";
    public const string REQ_RATE_PACKS = "req_rate_packs";
    public const string REQ_NT_LEVEL = "req_nt_level";
    public const string LEVEL_SIZE_PROMPT = "level_size_prompt";
    public const string TUTORIAL_LEVELS = "tutorial_levels";
    public const string SOL_COST_HINT = "sol_cost_hint";

	/// <summary>
	/// Values are stored as text, so composite ones such as comma or dash lists must be split by
	/// callers.
	/// </summary>
	private static Dictionary<string, string> defaultVal = new Dictionary<string, string> {
		{LEVELUP_REWARD, "3"},
		{LEVELUP_REWARD_PER, "1-1"},
		{SA_GIFT_HINT, "10"},
		{SHARE_GIFT_HINT, "3"},
		{DP_REWARD_HINT, "1"},
		{NT_GIFT_HINT, "1"},
		{QU_ENABLE, "1"},
		{QU_REWARD, "10"},
        {DP_BEGIN, "2016-02-24"},
        {DP_NT_T, "18:00"},
        {PROCESS_FIX_VER, "90"},
        {NT_REQSHOWN_VER, "90-90"},
        {REQ_RATE_PACKS, "3,6,9,12,18,25,30"},
        {REQ_NT_LEVEL, "5"},
        {LEVEL_SIZE_PROMPT, "2-3"},
        {TUTORIAL_LEVELS, ""},
        {SOL_COST_HINT, "1"}
		};

	public static T GetDefault<T>(string key)
	{
		// An unknown key throws KeyNotFoundException.
		var value = defaultVal[key];
		if (typeof(T) == typeof(float))
		{
			float temp;
			// Text that does not parse gives 0; asking for "1-1" as an int also gives 0.
			float.TryParse(value, out temp);
			return (T)(object)temp;
		}
		else if (typeof(T) == typeof(int))
		{
			int temp;
			int.TryParse(value, out temp);
			return (T)(object)temp;
		}

		// Any other T gets the raw string, so a type other than string, int or float throws
		// InvalidCastException.
		return (T)(object)value;
	}
}
