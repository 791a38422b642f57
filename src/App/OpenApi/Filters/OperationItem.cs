/*
 * Holds the data for one API operation behind the IOperationContext interface. Values are set and
 * read through paired Get and Set methods, and the three string properties start as empty strings.
 * The interface's HttpMethod text is taken from the stored enum through ToMethodString.
 */
using App.OpenApi.Models;
using EvteNia.OpenApi.Models;
using Microsoft.OpenApi.Models;
using System.Collections.Generic;

namespace App.OpenApi.Filters
{
    internal class OperationItem : IOperationContext
    {
        /// <summary>
        /// Holds the default (zero) value of HttpMethod until SetMethodKind is called.
        /// </summary>
        private HttpMethod _method;
        private string _displayName = "";
        private string _groupName = "";
        /// <summary>
        /// Starts as an empty list. GetParameterList returns this same list instance, so a caller
        /// that adds to it changes this item. SetParameterList swaps in the caller's list, which
        /// may be null.
        /// </summary>
        private List<HeaderSpec> _parameters = new List<HeaderSpec>();
        /// <summary>
        /// A request body object exists from construction, so GetRequestBody returns an instance
        /// unless null is set.
        /// </summary>
        private ResponseResult _requestBody = new ResponseResult();
        /// <summary>
        /// Has no initializer, so GetOperation returns null until SetOperation is called.
        /// </summary>
        private OpenApiOperation _operation;

        public string OperationId { get; set; } = "";
        public string Path { get; set; } = "";
        public string ServiceTag { get; set; } = "";

        public HttpMethod GetMethodKind()
        {
            return _method;
        }

        public void SetMethodKind(HttpMethod value)
        {
            _method = value;
        }

        public string GetDisplayName()
        {
            return _displayName;
        }

        public void SetDisplayName(string value)
        {
            _displayName = value;
        }

        public string GetGroupName()
        {
            return _groupName;
        }

        public void SetGroupName(string value)
        {
            _groupName = value;
        }

        public List<HeaderSpec> GetParameterList()
        {
            return _parameters;
        }

        public void SetParameterList(List<HeaderSpec> value)
        {
            _parameters = value;
        }

        public ResponseResult GetRequestBody()
        {
            return _requestBody;
        }

        public void SetRequestBody(ResponseResult value)
        {
            _requestBody = value;
        }

        public OpenApiOperation GetOperation()
        {
            return _operation;
        }

        public void SetOperation(OpenApiOperation value)
        {
            _operation = value;
        }

        /// <summary>
        /// An explicit interface member, so it is reachable only through an IOperationContext
        /// reference. It turns the stored enum into its upper-case verb each time it is read.
        /// </summary>
        string IOperationContext.HttpMethod => ToMethodString(GetMethodKind());

        private static string ToMethodString(HttpMethod method)
        {
            switch (method)
            {
                case HttpMethod.Get:
                    return "GET";
                case HttpMethod.Post:
                    return "POST";
                case HttpMethod.Put:
                    return "PUT";
                case HttpMethod.Delete:
                    return "DELETE";
                case HttpMethod.Options:
                    return "OPTIONS";
                case HttpMethod.Head:
                    return "HEAD";
                case HttpMethod.Patch:
                    return "PATCH";
                case HttpMethod.Trace:
                    return "TRACE";
                // Any value outside the eight listed cases, including undefined enum values,
                // becomes "UNKNOWN" rather than throwing.
                default:
                    return "UNKNOWN";
            }
        }
    }
}
