/*
 * Describes one operation as mutable state reached through Get and Set pairs and a few
 * auto-properties, with no logic of its own. The backing fields start as empty strings or new
 * empty collections, so their getters return non-null values until a setter stores null. Body,
 * Url, Path, Payload and StatusMessages are auto-properties with no initializer and start null.
 * Getters return the stored objects themselves, so changes made through a returned list or
 * dictionary persist on the model.
 */
using System.Collections.Generic;
using Builders;

namespace Abstractions
{
    internal class OperationModel
    {
        private string name = string.Empty;
        private string httpMethod = string.Empty;
        private string accept = string.Empty;
        private string serviceName = string.Empty;
        private List<ParameterModel> parameters = new List<ParameterModel>();
        private ResponseModel returnType = new ResponseModel();
        /// <summary>
        /// Values are typed as object, so readers must cast each entry to whatever type its key is
        /// used for. Entries added through GetOptions stay on this model.
        /// </summary>
        private Dictionary<string, object> options = new Dictionary<string, object>();
        private bool isStreaming;
        private List<TypeDescriptor> payloadItems = new List<TypeDescriptor>();

        public string GetName()
        {
            return name;
        }
        public void SetName(string newValue)
        {
            name = newValue;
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
        public string GetServiceName()
        {
            return serviceName;
        }
        public void SetServiceName(string newValue)
        {
            serviceName = newValue;
        }
        public List<ParameterModel> GetParameters()
        {
            return parameters;
        }
        public void SetParameters(List<ParameterModel> newValue)
        {
            parameters = newValue;
        }
        /// <summary>
        /// The return type is held as a ResponseModel, and starts as a new instance rather than null.
        /// </summary>
        public ResponseModel GetReturnType()
        {
            return returnType;
        }
        public void SetReturnType(ResponseModel newValue)
        {
            returnType = newValue;
        }
        /// <summary>
        /// Unlike the backing fields above, Body has no initializer and is null on a new instance
        /// until assigned.
        /// </summary>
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
        /// <summary>
        /// A single descriptor held apart from the payloadItems list. Nothing in this class keeps
        /// the two in step, so setting one leaves the other unchanged.
        /// </summary>
        public TypeDescriptor Payload { get; set; }
        public List<TypeDescriptor> GetPayloadItems()
        {
            return payloadItems;
        }
        public void SetPayloadItems(List<TypeDescriptor> newValue)
        {
            payloadItems = newValue;
        }
        /// <summary>
        /// No dictionary is created here. Callers must assign one before adding status entries, or
        /// the add throws NullReferenceException.
        /// </summary>
        public Dictionary<int, string> StatusMessages { get; set; }
    }
}
