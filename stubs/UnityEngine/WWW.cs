// Stand-in for UnityEngine.WWW: a request completes at once; the game's server stand-in answers its own hosts, any other host fails with a network error.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        Texture2D m_Texture;

        public bool isDone => true;
        public override bool keepWaiting => !isDone;
        public string error { get; }
        public byte[] bytes { get; }
        public string text => Encoding.UTF8.GetString(bytes);
        public Dictionary<string, string> responseHeaders { get; }
        public AssetBundle assetBundle => null;

        /// <summary>The response as an image (8x8 when it is not one, as in Unity).</summary>
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D(2, 2);
                    if (!m_Texture.LoadImage(bytes)) m_Texture = new Texture2D(8, 8);
                }
                return m_Texture;
            }
        }

        public WWW(string url) : this(url, (byte[])null) { }
        public WWW(string url, WWWForm form) : this(url, form.data) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData) { }

        public WWW(string url, byte[] postData)
        {
            if (GameServer.Server.Serves(url))
            {
                bytes = Encoding.UTF8.GetBytes(GameServer.Server.Answer(url, postData) ?? "");
                responseHeaders = new Dictionary<string, string> { { "STATUS", "HTTP/1.1 200 OK" } };
            }
            else
            {
                error = "network error";
                bytes = new byte[0];
                responseHeaders = new Dictionary<string, string>();
            }
        }

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        public void Dispose() { }
    }
}
