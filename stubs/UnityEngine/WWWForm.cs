// Stand-in for UnityEngine.WWWForm: collects fields and gives them as an application/x-www-form-urlencoded body.
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// A null value is stored as empty here, where Unity's encoding of it throws.
        /// </summary>
        public void AddField(string fieldName, string value) => m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in m_Fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(WebUtility.UrlEncode(f.Key)).Append('=').Append(WebUtility.UrlEncode(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}
