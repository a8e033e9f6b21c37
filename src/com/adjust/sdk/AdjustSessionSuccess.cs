/*
 * Holds the result of a successfully tracked session: identifier, message and timestamp strings
 * plus an optional nested JSON response. Construction from a string parses everything in one pass.
 * BuildJsonResponseFromString fills only the dictionary, and GetJsonResponse serializes it back
 * through AdjustUtils.
 */
using System.Collections.Generic;

using SimpleJSON;

namespace com.adjust.sdk
{
    public class AdjustSessionSuccess
    {
        public AdjustSessionSuccess() {}
        public string Adid { get; set; }
        public string Message { get; set; }
        public string Timestamp { get; set; }
        public Dictionary<string, object> JsonResponse { get; set; }
        
        public AdjustSessionSuccess(string jsonString)
        {
            JSONNode jsonNode = JSON.Parse(jsonString);
            if (jsonNode == null) {
                return;
            }

            this.Adid      = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyAdid);
            this.Message   = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyMessage);
            this.Timestamp = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyTimestamp);

            // A missing or non-object response stops construction here, so JsonResponse stays null
            // while the three strings above remain set.
            JSONNode jsonResponseNode = jsonNode[AdjustUtils.KeyJsonResponse];
            if (jsonResponseNode == null) {
                return;
            }
            if (jsonResponseNode.AsObject == null) {
                return;
            }

            this.JsonResponse = new Dictionary<string, object>();
            AdjustUtils.WriteJsonResponseDictionary(jsonResponseNode.AsObject, this.JsonResponse);
        }

        /// <summary>
        /// Each call starts from a new empty dictionary, discarding whatever the constructor or an
        /// earlier call stored.
        /// </summary>
        public void BuildJsonResponseFromString(string jsonResponseString)
        {
            JSONNode jsonResponseNode = JSON.Parse(jsonResponseString);
            if (jsonResponseNode == null) {
                return;
            }

            this.JsonResponse = new Dictionary<string, object>();
            AdjustUtils.WriteJsonResponseDictionary(jsonResponseNode.AsObject, this.JsonResponse);
        }

        public string GetJsonResponse()
        {
            return AdjustUtils.GetJsonResponseCompact(this.JsonResponse);
        }
    }
}
