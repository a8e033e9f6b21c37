/*
 * Turns a JSON reply for a successfully tracked event into an object with string fields and an
 * optional nested response dictionary. The string constructor fills everything in one pass. The
 * parameterless constructor plus BuildJsonResponseFromString lets the response be set later.
 * GetJsonResponse passes the stored dictionary back to AdjustUtils for compact text.
 */
using System.Collections.Generic;

using SimpleJSON;

namespace com.adjust.sdk
{
    public class AdjustEventSuccess
    {
        public AdjustEventSuccess() {}
        public string Adid { get; set; }
        public string Message { get; set; }
        public string Timestamp { get; set; }
        public string EventToken { get; set; }
        public Dictionary<string, object> JsonResponse { get; set; }
        
        /// <summary>
        /// If parsing yields null, or the reply has no object under the response key, construction
        /// returns early and leaves JsonResponse null; any strings already read are kept.
        /// </summary>
        public AdjustEventSuccess(string jsonString)
        {
            JSONNode jsonNode = JSON.Parse(jsonString);
            if (jsonNode == null) {
                return;
            }

            this.Adid       = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyAdid);
            this.Message    = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyMessage);
            this.Timestamp  = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyTimestamp);
            this.EventToken = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyEventToken);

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
        /// Each call replaces JsonResponse with a new dictionary, so earlier contents are dropped
        /// rather than merged.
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
