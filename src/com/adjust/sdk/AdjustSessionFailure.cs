/*
 * Holds the details of a failed session report: adid, message, timestamp, whether a retry follows,
 * and the server's JSON response as a dictionary. It can be filled from a string map, where the
 * JSON response is itself a JSON string to parse, or from one JSON string, where it is a nested
 * object. Either constructor leaves every field at its default when the map is null or the string
 * does not parse to a node. AdjustUtils does the key lookups and turns the response object into
 * dictionaries, and GetJsonResponse turns it back into compact text.
 */
using System;
using System.Collections.Generic;

namespace com.adjust.sdk {
    public class AdjustSessionFailure {
        public AdjustSessionFailure() {}

        public AdjustSessionFailure(Dictionary<string,string> sessionFailureDataMap) {
            if (null == sessionFailureDataMap) {
                return;
            }

            // Adid.
            this.Adid = AdjustUtils.TryGetValue(sessionFailureDataMap, AdjustUtils.KeyAdid);

            // Message.
            this.Message = AdjustUtils.TryGetValue(sessionFailureDataMap, AdjustUtils.KeyMessage);

            // Timestamp.
            this.Timestamp = AdjustUtils.TryGetValue(sessionFailureDataMap, AdjustUtils.KeyTimestamp);

            // Will retry.
            bool willRetry;
            // WillRetry changes only when the text parses as a boolean, so a missing or malformed
            // value leaves it false.
            if (Boolean.TryParse(AdjustUtils.TryGetValue(sessionFailureDataMap, AdjustUtils.KeyWillRetry), out willRetry)) {
                this.WillRetry = willRetry;
            }

            // JSON response.
            string jsonResponseString = AdjustUtils.TryGetValue(sessionFailureDataMap, AdjustUtils.KeyJsonResponse);
            // The response arrives in the map as JSON text and is parsed here; only a JSON object
            // yields a dictionary, otherwise JsonResponse stays null.
            var jsonResponseNode = JSON.Parse(jsonResponseString);
            if (null != jsonResponseNode && null != jsonResponseNode.AsObject) {
                this.JsonResponse = new Dictionary<string, object>();
                AdjustUtils.WriteJsonResponseDictionary(jsonResponseNode.AsObject, this.JsonResponse);
            }
        }

        /// <summary>
        /// WillRetry here uses Convert.ToBoolean, which gives false for null text but throws
        /// FormatException for text other than true or false, unlike the TryParse of the map
        /// constructor.
        /// </summary>
        public AdjustSessionFailure(string jsonString) {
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

            // Will retry.
            this.WillRetry = Convert.ToBoolean(AdjustUtils.GetJsonString(jsonObject, AdjustUtils.KeyWillRetry));

            // JSON response.
            var jsonResponseNode = jsonObject[AdjustUtils.KeyJsonResponse];
            // Here the response is a nested node rather than a string; a missing or non-object
            // node leaves JsonResponse null.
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

        public bool WillRetry {
            get; set;
        }

        public Dictionary<string, object> JsonResponse {
            get; set;
        }

        /// <summary>
        /// Replaces JsonResponse with a new dictionary built from the text; text that does not
        /// parse leaves the current value unchanged.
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
        /// Turns JsonResponse back into compact JSON text through AdjustUtils.
        /// </summary>
        public string GetJsonResponse() {
            return AdjustUtils.GetJsonResponseCompact(this.JsonResponse);
        }
    }
}
