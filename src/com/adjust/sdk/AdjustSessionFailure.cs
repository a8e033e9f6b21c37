/*
 * Models a failed session report parsed from a JSON reply: identifier, message, timestamp, whether
 * another attempt follows, and an optional nested response dictionary. Fields are filled either
 * all at once from a JSON string or, after the parameterless constructor, by assigning them and
 * calling BuildJsonResponseFromString. GetJsonResponse turns the stored dictionary back into
 * compact text through AdjustUtils.
 */
using System;
using System.Collections.Generic;

using SimpleJSON;

namespace com.adjust.sdk
{
    public class AdjustSessionFailure
    {
        public AdjustSessionFailure() {}
        public string Adid { get; set; }
        public string Message { get; set; }
        public string Timestamp { get; set; }
        public bool WillRetry { get; set; }
        public Dictionary<string, object> JsonResponse { get; set; }
        
        public AdjustSessionFailure(string jsonString)
        {
            JSONNode jsonNode = JSON.Parse(jsonString);
            if (jsonNode == null) {
                return;
            }

            this.Adid      = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyAdid);
            this.Message   = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyMessage);
            this.Timestamp = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyTimestamp);
            // Convert.ToBoolean accepts only true or false, in any letter case, and returns false
            // for a null string. It throws FormatException on any other text, so the retry flag
            // must arrive as one of those words.
            this.WillRetry = Convert.ToBoolean(AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyWillRetry));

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
