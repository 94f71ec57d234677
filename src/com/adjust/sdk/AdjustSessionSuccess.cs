/*
 * Holds the details of a successful session report: adid, message, timestamp and the server's JSON
 * response as a dictionary. It is filled from a string map, where the response is a JSON string
 * parsed here, or from one JSON string, where the response is a nested object. A null map or a
 * string that does not parse leaves every field at its default.
 */
using System.Collections.Generic;

namespace com.adjust.sdk {
    public class AdjustSessionSuccess {
        public AdjustSessionSuccess() {}

        public AdjustSessionSuccess(Dictionary<string,string> sessionSuccessDataMap) {
            if (null == sessionSuccessDataMap) {
                return;
            }

            // Adid.
            this.Adid = AdjustUtils.TryGetValue(sessionSuccessDataMap, AdjustUtils.KeyAdid);

            // Message.
            this.Message = AdjustUtils.TryGetValue(sessionSuccessDataMap, AdjustUtils.KeyMessage);

            // Timestamp.
            this.Timestamp = AdjustUtils.TryGetValue(sessionSuccessDataMap, AdjustUtils.KeyTimestamp);

            // JSON response.
            string jsonResponseString = AdjustUtils.TryGetValue(sessionSuccessDataMap, AdjustUtils.KeyJsonResponse);
            // The response text from the map is parsed separately; only a JSON object produces a
            // dictionary, otherwise JsonResponse stays null.
            var jsonResponseNode = JSON.Parse(jsonResponseString);
            if (null != jsonResponseNode && null != jsonResponseNode.AsObject) {
                this.JsonResponse = new Dictionary<string, object>();
                AdjustUtils.WriteJsonResponseDictionary(jsonResponseNode.AsObject, this.JsonResponse);
            }
        }

        public AdjustSessionSuccess(string jsonString) {
            var jsonObject = JSON.Parse(jsonString);
            if (null == jsonObject) {
                return;
            }

            // Adid.
            this.Adid = AdjustUtils.GetJsonString(jsonObject, AdjustUtils.KeyAdid);

            // Message.
            this.Message = AdjustUtils.GetJsonString(jsonObject, AdjustUtils.KeyMessage);

            // Timestamp.
            this.Timestamp = AdjustUtils.GetJsonString(jsonObject, AdjustUtils.KeyTimestamp);

            // JSON response.
            var jsonResponseNode = jsonObject[AdjustUtils.KeyJsonResponse];
            // The response here is already a nested node; when it is absent or not an object,
            // JsonResponse stays null.
            if (null == jsonResponseNode) {
                return;
            }
            if (null == jsonResponseNode.AsObject) {
                return;
            }

            this.JsonResponse = new Dictionary<string, object>();
            AdjustUtils.WriteJsonResponseDictionary(jsonResponseNode.AsObject, this.JsonResponse);
        }

        public string Adid {
            get; set;
        }

        public string Message {
            get; set;
        }

        public string Timestamp {
            get; set;
        }

        public Dictionary<string, object> JsonResponse {
            get; set;
        }

        /// <summary>
        /// Overwrites JsonResponse with a fresh dictionary from the text; if the text does not
        /// parse, the previous value is kept.
        /// </summary>
        public void BuildJsonResponseFromString(string jsonResponseString) {
            var jsonObject = JSON.Parse(jsonResponseString);
            if (null == jsonObject) {
                return;
            }
            this.JsonResponse = new Dictionary<string, object>();
            AdjustUtils.WriteJsonResponseDictionary(jsonObject.AsObject, this.JsonResponse);
        }

        /// <summary>
        /// Produces compact JSON text from JsonResponse through AdjustUtils.
        /// </summary>
        public string GetJsonResponse() {
            return AdjustUtils.GetJsonResponseCompact(this.JsonResponse);
        }
    }
}
