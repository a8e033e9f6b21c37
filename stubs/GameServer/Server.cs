// Stand-in for the game's server: answers the game's requests in-process, from in-memory state (check-in, Facebook-user data and leaderboard, puzzles, redeem codes, analytics), kept from run to run in the JSON file that SERVER_STATE_FILE names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using SimpleJSON;

namespace GameServer
{
    public static class Server
    {
        const string CheckInUrl = "https://backend.example/a/";
        const string FbDataUrl = "https://backend.example/fb2/";
        const string AnalyticsUrl = "https://backend.example/g/";
        const string PuzzleUrl = "https://game-server.example/p/";
        const string RedeemUrl = "https://game-server.example/r/";

        /// <summary>The aids each device (form field d) has checked in with.</summary>
        static readonly Dictionary<string, SortedSet<string>> deviceAids = new Dictionary<string, SortedSet<string>>();
        /// <summary>Facebook-user values by "aid/fbId", then by key: the value and its UTC time in seconds.</summary>
        static readonly Dictionary<string, Dictionary<string, (string Value, long Time)>> fbData = new Dictionary<string, Dictionary<string, (string Value, long Time)>>();
        static readonly Dictionary<string, string> puzzles = new Dictionary<string, string>();
        static int lastPuzzleId;

        /// <summary>Times each puzzle was passed, by its code.</summary>
        public static readonly Dictionary<string, int> PuzzlePasses = new Dictionary<string, int>();
        /// <summary>Analytics events received, in order: { "b": base params, "e": event params }.</summary>
        public static readonly List<JSONNode> Events = new List<JSONNode>();
        /// <summary>Whether the SERVER_STATE_FILE has been read since the start or the last Reset.</summary>
        static bool loaded;

        public static bool Serves(string url) =>
            url == CheckInUrl || url == FbDataUrl || url == AnalyticsUrl || url == PuzzleUrl || url == RedeemUrl;

        public static string Answer(string url, byte[] postData)
        {
            Dictionary<string, string> form = ParseForm(postData);
            if (!loaded)
                Load();
            switch (url)
            {
                case CheckInUrl: return CheckIn(form);
                case FbDataUrl: return form.GetValueOrDefault("a") == "set" ? SetFbData(form) : GetFbData(form);
                case AnalyticsUrl: return KeepEvents(form);
                case PuzzleUrl: return Puzzle(form);
                case RedeemUrl: return Redeem(form);
            }
            return null;
        }

        /// <summary>Forgets everything the server was told; the next request reads the SERVER_STATE_FILE again.</summary>
        public static void Reset()
        {
            deviceAids.Clear();
            fbData.Clear();
            puzzles.Clear();
            lastPuzzleId = 0;
            PuzzlePasses.Clear();
            Events.Clear();
            loaded = false;
        }

        /// <summary>Reads the state kept in the SERVER_STATE_FILE, when the setting names a file that exists.</summary>
        static void Load()
        {
            loaded = true;
            string file = Environment.GetEnvironmentVariable("SERVER_STATE_FILE");
            JSONNode state = string.IsNullOrEmpty(file) || !File.Exists(file) ? null : JSONNode.Parse(File.ReadAllText(file));
            if (state == null)
                return;
            foreach (string device in state["deviceAids"].Keys)
                deviceAids[device] = new SortedSet<string>(state["deviceAids"][device].Childs.Select(aid => aid.Value));
            foreach (string user in state["fbData"].Keys)
                fbData[user] = state["fbData"][user].Keys.ToDictionary(name => name,
                    name => (state["fbData"][user][name]["value"].Value, long.Parse(state["fbData"][user][name]["time"].Value)));
            foreach (string code in state["puzzles"].Keys)
                puzzles[code] = state["puzzles"][code].Value;
            lastPuzzleId = state["lastPuzzleId"].AsInt;
            foreach (string code in state["puzzlePasses"].Keys)
                PuzzlePasses[code] = state["puzzlePasses"][code].AsInt;
            Events.AddRange(state["events"].Childs);
        }

        /// <summary>Writes the state to the SERVER_STATE_FILE, when the setting names one.</summary>
        static void Save()
        {
            string file = Environment.GetEnvironmentVariable("SERVER_STATE_FILE");
            if (string.IsNullOrEmpty(file))
                return;
            JSONNode state = new JSONClass();
            foreach (var device in deviceAids)
                foreach (string aid in device.Value)
                    state["deviceAids"][device.Key].Add(aid);
            foreach (var user in fbData)
                foreach (var entry in user.Value)
                {
                    state["fbData"][user.Key][entry.Key]["value"] = entry.Value.Value;
                    state["fbData"][user.Key][entry.Key]["time"] = entry.Value.Time.ToString();
                }
            foreach (var puzzle in puzzles)
                state["puzzles"][puzzle.Key] = puzzle.Value;
            state["lastPuzzleId"].AsInt = lastPuzzleId;
            foreach (var passes in PuzzlePasses)
                state["puzzlePasses"][passes.Key].AsInt = passes.Value;
            foreach (JSONNode e in Events)
                state["events"].Add(e);
            File.WriteAllText(file, state.ToString());
        }

        static Dictionary<string, string> ParseForm(byte[] postData)
        {
            var form = new Dictionary<string, string>();
            if (postData == null)
                return form;
            foreach (string pair in Encoding.UTF8.GetString(postData).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string name = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                form[name] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }

        static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        /// <summary>Session check-in: the device's aids, and the "params" (stored in appparams) and "update" (the update prompt)
        /// of the CHECKIN_FILE, a JSON object { "params": { "support_code_btn": "1", ... }, "update": { "ver": 2, "msg": "...", ... } }.</summary>
        static string CheckIn(Dictionary<string, string> form)
        {
            string device = form.GetValueOrDefault("d", "");
            if (!deviceAids.TryGetValue(device, out SortedSet<string> aids))
                deviceAids[device] = aids = new SortedSet<string>();
            if (!string.IsNullOrEmpty(form.GetValueOrDefault("a")) && aids.Add(form["a"]))
                Save();
            JSONNode reply = new JSONClass();
            reply["aids"] = string.Join(",", aids);
            string file = Environment.GetEnvironmentVariable("CHECKIN_FILE");
            JSONNode answer = string.IsNullOrEmpty(file) || !File.Exists(file) ? null : JSONNode.Parse(File.ReadAllText(file));
            foreach (string part in new[] { "params", "update" })
                if (answer != null && answer[part] != null)
                    reply[part] = answer[part];
            return reply.ToString();
        }

        /// <summary>Sets n=v[, t], n1=v1[, t1], ...; t "large" keeps the larger number.</summary>
        static string SetFbData(Dictionary<string, string> form)
        {
            string userKey = form.GetValueOrDefault("aid", "") + "/" + form.GetValueOrDefault("fbu", "");
            if (!fbData.TryGetValue(userKey, out var values))
                fbData[userKey] = values = new Dictionary<string, (string Value, long Time)>();
            for (int i = 0; ; i++)
            {
                string suffix = i == 0 ? "" : i.ToString();
                if (!form.TryGetValue("n" + suffix, out string name))
                    break;
                string value = form.GetValueOrDefault("v" + suffix, "");
                if (form.GetValueOrDefault("t" + suffix) == "large" && values.TryGetValue(name, out var old)
                    && long.TryParse(old.Value, out long oldNumber) && long.TryParse(value, out long newNumber) && newNumber <= oldNumber)
                    continue;
                values[name] = (value, Now());
            }
            Save();
            JSONNode reply = new JSONClass();
            reply["result"].AsInt = 1;
            return reply.ToString();
        }

        /// <summary>Gets the keys n (comma list, or "*" for all) of the users fbu (comma list), with "key_dt" times when d=1.
        /// Users with none of the keys are left out.</summary>
        static string GetFbData(Dictionary<string, string> form)
        {
            string aid = form.GetValueOrDefault("aid", "");
            string names = form.GetValueOrDefault("n", "");
            bool withTimes = form.GetValueOrDefault("d") == "1";
            JSONNode response = new JSONClass();
            foreach (string fbId in form.GetValueOrDefault("fbu", "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                if (!fbData.TryGetValue(aid + "/" + fbId, out var values))
                    continue;
                JSONNode user = new JSONClass();
                foreach (string name in names == "*" ? values.Keys : (IEnumerable<string>)names.Split(','))
                {
                    if (!values.TryGetValue(name, out var entry))
                        continue;
                    user[name] = entry.Value;
                    if (withTimes)
                        user[name + "_dt"] = entry.Time.ToString();
                }
                if (user.Count > 0)
                    response[fbId] = user;
            }
            JSONNode reply = new JSONClass();
            reply["response"] = response;
            return reply.ToString();
        }

        static string KeepEvents(Dictionary<string, string> form)
        {
            JSONNode events = JSONNode.Parse(form.GetValueOrDefault("events", ""));
            if (events != null)
            {
                Events.AddRange(events.Childs);
                Save();
            }
            JSONNode reply = new JSONClass();
            reply["result"].AsInt = 1;
            return reply.ToString();
        }

        /// <summary>The code of a puzzle id: base 32 in the game's alphabet, as GameUtils.Base10To32.</summary>
        static string PuzzleCode(int id)
        {
            string code = "";
            for (; id > 0; id /= 32)
                code = "6B4ALXQ8CJYSNPTEUD73GMK9F5RWHZIV"[id % 32] + code;
            return code;
        }

        /// <summary>createpuzzle, fetchpuzzle or passpuzzle: a JSON text with "puzzle" or "puzzle_id", the puzzle's code.</summary>
        static string Puzzle(Dictionary<string, string> form)
        {
            JSONNode reply = new JSONClass();
            if (form.TryGetValue("createpuzzle", out string create))
            {
                string code = PuzzleCode(++lastPuzzleId);
                puzzles[code] = JSONNode.Parse(create)["puzzle"].Value;
                reply["puzzle_id"] = code;
                Save();
            }
            else if (form.TryGetValue("fetchpuzzle", out string fetch))
            {
                if (puzzles.TryGetValue(JSONNode.Parse(fetch)["puzzle_id"].Value, out string puzzle))
                {
                    reply["result"].AsInt = 1;
                    reply["puzzle"] = puzzle;
                }
                else
                    reply["result"].AsInt = 0;
            }
            else if (form.TryGetValue("passpuzzle", out string pass))
            {
                string code = JSONNode.Parse(pass)["puzzle_id"].Value;
                if (puzzles.ContainsKey(code))
                {
                    PuzzlePasses[code] = PuzzlePasses.GetValueOrDefault(code) + 1;
                    Save();
                    reply["result"].AsInt = 1;
                }
                else
                    reply["result"].AsInt = 0;
            }
            return reply.ToString();
        }

        /// <summary>fetchredeem: the code's entry of the REDEEM_CODES_FILE, a JSON object
        /// { "CODE": { "complete_msg": "...", "actions": [ { "action": "get_item", "item_name": "hint", "value": 5 }, ... ] } }.</summary>
        static string Redeem(Dictionary<string, string> form)
        {
            string code = JSONNode.Parse(form.GetValueOrDefault("fetchredeem", "{}"))["redeem_id"].Value;
            string file = Environment.GetEnvironmentVariable("REDEEM_CODES_FILE");
            JSONNode codes = string.IsNullOrEmpty(file) || !File.Exists(file) ? null : JSONNode.Parse(File.ReadAllText(file));
            JSONNode entry = codes == null ? null : codes[code];
            JSONNode reply = new JSONClass();
            if (entry == null)
            {
                reply["result"].AsInt = 0;
                reply["error_msg"] = "This redeem code is not valid.";
                return reply.ToString();
            }
            reply["result"].AsInt = 1;
            reply["redeem_data"]["complete_msg"] = entry["complete_msg"].Value;
            reply["redeem_data"]["actions"] = entry["actions"] == null ? "[]" : entry["actions"].ToString();
            return reply.ToString();
        }
    }
}
