/*
 * The SDK's key/value store, by category. A category registered with AddResourceCategory is
 * read-only project data: the JSON text asset at its Resources path (the SDK registers appcfg
 * from Data/appcfg itself). Every other category is persistent: one JSON file in internal storage
 * (ay_data/<category>.json), loaded on first use and written by Save or by a set with saveNow.
 * appparams is persistent over project data: a key missing from its file is read from the text
 * asset Data/appparams, when there is one. An unknown category reads as an empty object and a
 * missing value as the default ("" for strings). Values are read under any type: a string "5"
 * reads as the int 5, "true" or "1" as the bool true.
 */
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;

namespace RalbeVex.Public
{
    public class AY_Data
    {
        /// <summary>
        /// Although appparams also has a resource path, GetDataType checks this name first, so it
        /// never counts as project data.
        /// </summary>
        private const string APPPARAMS = "appparams";
        private const string DATA_FOLDER = "ay_data";

        // Category -> Resources path of its text asset.
        private static Dictionary<string, string> resourcePaths = new Dictionary<string, string>()
        {
            { "appcfg", "Data/appcfg" },
            { APPPARAMS, "Data/appparams" }
        };

        /// <summary>
        /// Parsed assets, filled on the first read and kept for the life of the process.
        /// </summary>
        private static Dictionary<string, JSONNode> projectNodes = new Dictionary<string, JSONNode>();
        /// <summary>
        /// Parsed files, filled on the first read and then edited in place by the setters; until
        /// Save runs, changes live only here.
        /// </summary>
        private static Dictionary<string, JSONNode> persistentNodes = new Dictionary<string, JSONNode>();

        public static void AddResourceCategory(string category, string resourcePath)
        {
            resourcePaths[category] = resourcePath;
            // Dropping the cached node makes the next read parse the new path; otherwise a
            // category already read would keep its old data.
            projectNodes.Remove(category);
        }

        public static string GetString(string category, string key, string defaultValue = "")
        {
            JSONNode node = GetValueNode(category, key);
            if (node == null)
                return defaultValue ?? string.Empty;
            return node.Value;
        }

        public static int GetInt(string category, string key, int defaultValue = 0)
        {
            JSONNode node = GetValueNode(category, key);
            if (node == null)
                return defaultValue;

            string text = node.Value;
            int intValue;
            // Tried in this order: "42" gives 42; "3.9" fails the int parse and the cast gives 3
            // ("-3.9" gives -3); "true" gives 1; any other text returns the default.
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
                return intValue;
            double doubleValue;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
                return (int)doubleValue;
            bool boolValue;
            if (bool.TryParse(text, out boolValue))
                return boolValue ? 1 : 0;
            return defaultValue;
        }

        public static bool GetBool(string category, string key, bool defaultValue)
        {
            JSONNode node = GetValueNode(category, key);
            if (node == null)
                return defaultValue;

            string text = node.Value;
            bool boolValue;
            // bool.TryParse ignores case; other text goes to the number test, so "1" and "0.5"
            // read as true and "0" as false.
            if (bool.TryParse(text, out boolValue))
                return boolValue;
            double doubleValue;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
                return doubleValue != 0;
            return defaultValue;
        }

        public static float GetFloat(string category, string key, float defaultValue)
        {
            JSONNode node = GetValueNode(category, key);
            if (node == null)
                return defaultValue;

            string text = node.Value;
            float floatValue;
            // The invariant culture matches SetFloat, so "1.5" reads back the same on devices
            // whose culture uses a decimal comma.
            if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
                return floatValue;
            bool boolValue;
            if (bool.TryParse(text, out boolValue))
                return boolValue ? 1f : 0f;
            return defaultValue;
        }

        public static void SetString(string category, string key, string value, bool saveNow = true)
        {
            // For a project category this changes only the cached node, because Save skips project
            // data.
            GetWritableNode(category)[key] = value;
            if (saveNow)
                Save(category);
        }

        public static void SetInt(string category, string key, int value, bool saveNow = true)
        {
            GetWritableNode(category)[key] = new JSONData(value);
            if (saveNow)
                Save(category);
        }

        public static void SetBool(string category, string key, bool value, bool saveNow = true)
        {
            // Stored as text, which GetBool parses directly and GetInt and GetFloat turn into 1 or
            // 0.
            GetWritableNode(category)[key] = value ? "true" : "false";
            if (saveNow)
                Save(category);
        }

        public static void SetFloat(string category, string key, float value, bool saveNow = true)
        {
            GetWritableNode(category)[key] = value.ToString(CultureInfo.InvariantCulture);
            if (saveNow)
                Save(category);
        }

        public static void DeleteKey(string category, string key, bool saveNow = true)
        {
            // For appparams this removes only the file value, so later reads fall back to the
            // value in the asset.
            GetWritableNode(category).Remove(key);
            if (saveNow)
                Save(category);
        }

        /// <summary>
        /// The whole category. For appparams this is a copy: the project values with the
        /// persistent values over them.
        /// </summary>
        public static JSONNode GetJsonNode(string category)
        {
            // Project and Persistent categories return the live cached node, so editing it changes
            // the store; only appparams falls through to a new object.
            switch (GetDataType(category))
            {
                case DataType.Project:
                    return GetProjectNode(category);
                case DataType.Persistent:
                    return GetPersistentNode(category);
            }

            // Example: asset {a:1,b:2} and file {b:5} merge into {a:1,b:5}. Adding or removing
            // keys on this object does not reach either store.
            JSONNode merged = new JSONClass();
            JSONNode projectNode = GetProjectNode(category);
            foreach (string key in projectNode.Keys)
            {
                merged[key] = projectNode[key];
            }
            JSONNode persistentNode = GetPersistentNode(category);
            foreach (string key in persistentNode.Keys)
            {
                merged[key] = persistentNode[key];
            }
            return merged;
        }

        public static JSONNode GetJsonNode(string category, string key)
        {
            return GetValueNode(category, key);
        }

        /// <summary>
        /// Replaces the whole category (for appparams, its persistent values).
        /// </summary>
        public static void SetJsonNode(string category, JSONNode node, bool saveNow = true)
        {
            // A null node becomes an empty object, so the category later reads as empty instead of
            // failing.
            if (node == null)
                node = new JSONClass();

            // appparams takes the else branch: only its file part is replaced, and the asset still
            // supplies any key the new node lacks.
            if (GetDataType(category) == DataType.Project)
            {
                projectNodes[category] = node;
            }
            else
            {
                persistentNodes[category] = node;
            }
            if (saveNow)
                Save(category);
        }

        /// <summary>
        /// Writes a persistent category to its file. Project data is never written.
        /// </summary>
        public static void Save(string category)
        {
            if (GetDataType(category) == DataType.Project)
                return;

            JSONNode node;
            // A category that was never read or set has no cached node, so nothing is written and
            // an existing file stays as it is.
            if (persistentNodes.TryGetValue(category, out node))
            {
                AY_File.WriteToFile(GetFileName(category), node.ToString());
            }
        }

        private static DataType GetDataType(string category)
        {
            if (category == APPPARAMS)
                return DataType.PersistentOrProject;
            if (resourcePaths.ContainsKey(category))
                return DataType.Project;
            return DataType.Persistent;
        }

        private static JSONNode GetValueNode(string category, string key)
        {
            DataType dataType = GetDataType(category);
            if (dataType != DataType.Project)
            {
                JSONNode node = GetPersistentNode(category)[key];
                // For appparams a null here means the file lacks the key, so the lookup goes on to
                // the asset; for a plain persistent category null is the final answer.
                if (node != null || dataType == DataType.Persistent)
                    return node;
            }
            return GetProjectNode(category)[key];
        }

        private static JSONNode GetWritableNode(string category)
        {
            if (GetDataType(category) == DataType.Project)
                return GetProjectNode(category);
            return GetPersistentNode(category);
        }

        private static JSONNode GetProjectNode(string category)
        {
            JSONNode node;
            if (!projectNodes.TryGetValue(category, out node))
            {
                // This indexer would throw for a category without a path, but only Project
                // categories and appparams reach it, and both have one.
                node = ParseOrEmpty(AY_File.ReadFromResources(resourcePaths[category]));
                projectNodes[category] = node;
            }
            return node;
        }

        private static JSONNode GetPersistentNode(string category)
        {
            JSONNode node;
            if (!persistentNodes.TryGetValue(category, out node))
            {
                // A missing file reads as "", so a new category starts as an empty object and its
                // file is created on the first Save.
                node = ParseOrEmpty(AY_File.ReadFromFile(GetFileName(category)));
                persistentNodes[category] = node;
            }
            return node;
        }

        private static JSONNode ParseOrEmpty(string text)
        {
            // Empty text and a null parse result both become an empty object, so callers never
            // index into null.
            JSONNode node = string.IsNullOrEmpty(text) ? null : JSONNode.Parse(text, true);
            if (node == null)
                node = new JSONClass();
            return node;
        }

        private static string GetFileName(string category)
        {
            // Example: "sys" maps to ay_data/sys.json under internal storage; WriteToFile creates
            // the ay_data folder when it is missing.
            return DATA_FOLDER + "/" + category + ".json";
        }
    }
}
