using System.Collections.Generic;
using Builders;

namespace Abstractions
{
    /// <summary>
    /// Request model for one operation. Fields behind the get/set methods start as empty strings or
    /// empty collections. Body, Url, Path, Payload and StatusMessages are auto-properties and stay
    /// null until assigned.
    /// </summary>
    internal class OperationModel
    {
        private string baseUrl = string.Empty;
        private string httpMethod = string.Empty;
        private string accept = string.Empty;
        private string userAgent = string.Empty;
        private List<ParameterModel> headers = new List<ParameterModel>();
        private ResponseModel credentials = new ResponseModel();
        private Dictionary<string, object> options = new Dictionary<string, object>();
        private bool isStreaming;
        private List<TypeDescriptor> payloadItems = new List<TypeDescriptor>();

        public string GetBaseUrl()
        {
            return baseUrl;
        }
        public void SetBaseUrl(string newValue)
        {
            baseUrl = newValue;
        }
        public string GetHttpMethod()
        {
            return httpMethod;
        }
        public void SetHttpMethod(string newValue)
        {
            httpMethod = newValue;
        }
        public string GetAccept()
        {
            return accept;
        }
        public void SetAccept(string newValue)
        {
            accept = newValue;
        }
        public string GetUserAgent()
        {
            return userAgent;
        }
        public void SetUserAgent(string newValue)
        {
            userAgent = newValue;
        }
        public List<ParameterModel> GetHeaders()
        {
            return headers;
        }
        public void SetHeaders(List<ParameterModel> newValue)
        {
            headers = newValue;
        }
        /// <summary>
        /// Credentials are held as a ResponseModel, and start as a new instance rather than null.
        /// </summary>
        public ResponseModel GetCredentials()
        {
            return credentials;
        }
        public void SetCredentials(ResponseModel newValue)
        {
            credentials = newValue;
        }
        public PropertyModel Body { get; set; }
        public Dictionary<string, object> GetOptions()
        {
            return options;
        }
        public void SetOptions(Dictionary<string, object> newValue)
        {
            options = newValue;
        }
        public bool GetIsStreaming()
        {
            return isStreaming;
        }
        public void SetIsStreaming(bool newValue)
        {
            isStreaming = newValue;
        }
        public string Url { get; set; }
        public string Path { get; set; }
        public TypeDescriptor Payload { get; set; }
        public List<TypeDescriptor> GetPayloadItems()
        {
            return payloadItems;
        }
        /// <summary>
        /// This overload replaces the list returned by GetPayloadItems, not the headers; the
        /// ParameterModel overload sets the headers.
        /// </summary>
        public void SetHeaders(List<TypeDescriptor> newValue)
        {
            payloadItems = newValue;
        }
        public Dictionary<int, string> StatusMessages { get; set; }
    }
}
