/*
 * Converts between JSON text and objects with Newtonsoft.Json, and defines the shapes exchanged
 * with a remote service: a login request, response envelopes with their data entries, and session
 * data. DeserializeJSon and SerializeJSon wrap JsonConvert and rethrow JsonException as a plain
 * Exception that names the target type and keeps the original as its inner exception. A response
 * envelope's data member is loosely typed, so GetDataList normalizes it into a list of
 * JSONResponseData, whether the payload was one object or an array.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using log4net;
using System.Security.Policy;
using System.Dynamic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SharedLibrary
{
    public static class JSONFunctions
    {


        public static T DeserializeJSon<T>(string jsonString)
        {
            if (string.IsNullOrWhiteSpace(jsonString))
            {
                return default(T); // Return default if input is null or empty
            }

            try
            {
                // Check if the JSON string is wrapped in quotes (e.g., "\"{...}\"")
                // This can happen if HTTP content was read incorrectly or it's a string literal
                if (jsonString.StartsWith("\"") && jsonString.Contains("\\"))
                {
                    // A leading quote plus a backslash is read as a JSON string holding encoded
                    // JSON, so it is decoded once before the real parse:
                    // "\"{\\\"name\\\":\\\"a\\\"}\"" becomes {"name":"a"}. A quoted string without
                    // backslashes skips this step and is parsed directly as T.
                    jsonString = JsonConvert.DeserializeObject<string>(jsonString); // Unescape the string
                }

                return JsonConvert.DeserializeObject<T>(jsonString);
            }
            catch (JsonException ex)
            {
                // Only JsonException is wrapped here; any other exception from the decode or the
                // parse reaches the caller unchanged.
                throw new Exception($"Failed to deserialize JSON into {typeof(T).Name}: {ex.Message}", ex);
            }
        }

        public static string SerializeJSon<T>(T jsonObject, bool indented = false)
        {
            try
            {
                // The indented flag only selects between Formatting.Indented and Formatting.None;
                // the default gives compact single-line output.
                return JsonConvert.SerializeObject(jsonObject, indented ? Formatting.Indented : Formatting.None);
            }
            catch (JsonException ex)
            {
                throw new Exception($"Failed to serialize object of type {typeof(T).Name}: {ex.Message}", ex);
            }
        }

    }

    public static class DRARAVANResponseHelper
    {
        /// <summary>
        /// Returns an empty list, not null, when the envelope or its data is null or of an
        /// unrecognized shape. The JSONResponseData check comes first for data that was assigned in
        /// code rather than parsed. A parsed payload arrives as a JArray or JObject, and a bare
        /// value such as a string or number falls through to the final branch.
        /// </summary>
        public static List<JSONResponseData> GetDataList(DRARAVANResponse draravanResponse)
        {

            if (draravanResponse?.data == null)
            {
                // Safely handle the null or empty data case
                return new List<JSONResponseData>();
            }
            else if (draravanResponse.data is JSONResponseData singleObject)
            {
                return new List<JSONResponseData> { singleObject };
            }
            else if (draravanResponse.data is JArray jArray)
            {
                // Each array element is mapped to JSONResponseData through the JsonProperty names;
                // fields absent from an element stay null.
                return jArray.ToObject<List<JSONResponseData>>();
            }
            else if (draravanResponse.data is JObject jObject)
            {
                // Handle single object in dynamic form
                return new List<JSONResponseData>
        {
            jObject.ToObject<JSONResponseData>()
        };
            }
            else
            {
                // Handle unknown or unexpected structure
                return new List<JSONResponseData>();
            }

        }
    }

    /// <summary>
    /// Each constructor sets rememberMe to true and fakeId to the same fixed value, and fills only
    /// the credential it receives, so the others serialize as null.
    /// </summary>
    class JSONLogin
    {
        [JsonProperty("username")]
        public string username { get; set; }
        [JsonProperty("password")]
        public string password { get; set; }
        [JsonProperty("rememberMe")]
        public bool rememberMe { get; set; }
        [JsonProperty("fakeId")]
        public string fakeId { get; set; }
        [JsonProperty("otpToken")]
        public string otpToken { get; set; }

        public JSONLogin(string _username, string _password)
        {
            username = _username;
            password = _password;
            rememberMe = true;
            fakeId = "LoginModel-1";
        }

        public JSONLogin(string _username)
        {
            username = _username;
            rememberMe = true;
            fakeId = "LoginModel-1";
        }


        /// <summary>
        /// The three-string signature keeps this overload distinct from the two-string password
        /// constructor, so the second argument goes to otpToken and password stays null.
        /// </summary>
        public JSONLogin(string _username, string _otpToken, string _temp)
        {
            otpToken = _otpToken;
            username = _username;
            rememberMe = true;
            fakeId = "LoginModel-1";
        }

    }

    /// <summary>
    /// data is dynamic so that after parsing it keeps whichever JToken shape the service sent;
    /// GetDataList interprets it.
    /// </summary>
    public class DRARAVANResponse
    {
        [JsonProperty("success")]
        public bool success { get; set; }
        // Was not catching metadata as part of JObject type
        [JsonProperty("data")]
        public dynamic data { get; set; }

    }
    public class JSONResponseData
    {
        [JsonProperty("name")]
        public string name { get; set; }
        [JsonProperty("username")]
        public string username { get; set; }
        [JsonProperty("rev")]
        public string rev { get; set; }
        [JsonProperty("modified")]
        public string modified { get; set; }
        [JsonProperty("datemodified")]
        public string datemodified { get; set; }
        [JsonProperty("purpose")]
        public string purpose { get; set; }

        /// <summary>
        /// The service's "id" field is stored in draravanAtt.
        /// </summary>
        [JsonProperty("id")]
        public string draravanAtt { get; set; }
        [JsonProperty("time")]
        public string time { get; set; }
        [JsonProperty("errorId")]
        public string errorId { get; set; }

        [JsonProperty("message")]
        public string message { get; set; }

        [JsonProperty("description")]
        public string description { get; set; }

        [JsonProperty("stackTrace")]
        public string stackTrace { get; set; }


    }

    /// <summary>
    /// Typed envelope for responses whose data is always an array, so it can be deserialized
    /// without GetDataList.
    /// </summary>
    public class DRARAVANListResponse
    {
        [JsonProperty("success")]
        public bool success { get; set; }
        [JsonProperty("data")]
        public List<JSONResponseData> data { get; set; }

    }

    public class JSONSessionAppData
    {
        [JsonProperty("username")]
        public string username { get; set; }
        [JsonProperty("name")]
        public string name { get; set; }
        [JsonProperty("jSessionID")]
        public string jSessionID { get; set; }
        [JsonProperty("draravanTuid")]
        public string draravanTuid { get; set; }

        /// <summary>
        /// The jsession argument is stored as jSessionID, which serializes under the name
        /// "jSessionID".
        /// </summary>
        public JSONSessionAppData(string _username, string _name, string _jsession, string _draravanTuid)
        {
            username = _username;
            name = _name;
            jSessionID = _jsession;
            draravanTuid = _draravanTuid;
        }

    }

}
