/*
 * Presents one header parameter together with the operation that owns it as an
 * IHeaderFilterContext, so header filters can inspect both. Each property reads the wrapped
 * objects on every access, so values are never cached.
 */
using App.OpenApi.Models;
using EvteNia.OpenApi.Models;

using System;

namespace App.OpenApi.Filters
{
    internal class HeaderFilterAdapter : IHeaderFilterContext
    {
        readonly HeaderSpec _parameterInfo;

        readonly OperationItem _operationInfo;

        public HeaderFilterAdapter(HeaderSpec parameter, OperationItem operation)
        {
            // Rejecting null here lets every property below dereference either field without
            // further checks.
            _parameterInfo = parameter ?? throw new ArgumentNullException(nameof(parameter));
            _operationInfo = operation ?? throw new ArgumentNullException(nameof(operation));
        }

        public string HeaderName => _parameterInfo.GetName();

        public bool IsRequired => _parameterInfo.GetIsRequired();

        /// <summary>
        /// Declared nullable, so filters must allow for an operation without a service tag.
        /// </summary>
        public string? ServiceName => _operationInfo.ServiceTag;

        public string HttpMethod
        {
            get
            {
                // Turns the enum into an uppercase verb, for example Patch gives "PATCH"; any
                // value outside the eight listed yields "UNKNOWN" instead of throwing.
                return _operationInfo.GetMethodKind() switch
                {
                    Models.HttpMethod.Get => "GET",
                    Models.HttpMethod.Post => "POST",
                    Models.HttpMethod.Put => "PUT",
                    Models.HttpMethod.Delete => "DELETE",
                    Models.HttpMethod.Options => "OPTIONS",
                    Models.HttpMethod.Head => "HEAD",
                    Models.HttpMethod.Patch => "PATCH",
                    Models.HttpMethod.Trace => "TRACE",
                    _ => "UNKNOWN",
                };
            }
        }

        public string OperationId => _operationInfo.OperationId;
    }
}
