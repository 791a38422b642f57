/*
 * Describes a body or property value: a schema, content text and content type, encoding and
 * boundary strings, a raw value and a set of independent flags for how the content is handled.
 * Every member is stored and returned without checks or conversion. ContentType starts as
 * application/json and isRequired starts true. The other flags start false, Content starts empty,
 * and the remaining strings and the raw value start null.
 */
using Builders;

namespace Abstractions
{
    internal class PropertyModel
    {
        private ExtensionResult schema;
        /// <summary>
        /// The only flag field that starts true. Each of the nine flags that follow starts false,
        /// and none of them affects another.
        /// </summary>
        private bool isRequired = true;
        private string encoding;
        private bool isBase64;
        private bool isCompressed;
        private bool isEncrypted;
        private bool isSigned;
        private bool isChunked;
        private bool isStreamed;
        /// <summary>
        /// Setting this flag neither sets boundary nor changes ContentType, and nothing here ties
        /// them together, so callers must set each of them.
        /// </summary>
        private bool isMultipart;
        private bool isValidated;
        private bool isLogged;
        /// <summary>
        /// Null until SetBoundary is called, so readers of GetBoundary must handle a missing value.
        /// </summary>
        private string boundary;
        /// <summary>
        /// Typed as object, so any value or null is stored, and callers must cast it when reading.
        /// </summary>
        private object rawValue;

        public ExtensionResult GetSchema()
        {
            return schema;
        }
        public void SetSchema(ExtensionResult newValue)
        {
            schema = newValue;
        }
        /// <summary>
        /// Starts as an empty string rather than null, so its length can be read without a check
        /// even before content is assigned.
        /// </summary>
        public string Content { get; set; } = string.Empty;
        public bool GetIsRequired()
        {
            return isRequired;
        }
        public void SetIsRequired(bool newValue)
        {
            isRequired = newValue;
        }
        /// <summary>
        /// Starts as application/json, and neither SetEncoding, SetIsBase64 nor any other member
        /// changes it. Callers must overwrite it for any other kind of content.
        /// </summary>
        public string ContentType { get; set; } = "application/json";
        public string GetEncoding()
        {
            return encoding;
        }
        public void SetEncoding(string newValue)
        {
            encoding = newValue;
        }
        public bool GetIsBase64()
        {
            return isBase64;
        }
        public void SetIsBase64(bool newValue)
        {
            isBase64 = newValue;
        }
        public bool GetIsCompressed()
        {
            return isCompressed;
        }
        public void SetIsCompressed(bool newValue)
        {
            isCompressed = newValue;
        }
        public bool GetIsEncrypted()
        {
            return isEncrypted;
        }
        public void SetIsEncrypted(bool newValue)
        {
            isEncrypted = newValue;
        }
        public bool GetIsSigned()
        {
            return isSigned;
        }
        public void SetIsSigned(bool newValue)
        {
            isSigned = newValue;
        }
        public bool GetIsChunked()
        {
            return isChunked;
        }
        public void SetIsChunked(bool newValue)
        {
            isChunked = newValue;
        }
        public bool GetIsStreamed()
        {
            return isStreamed;
        }
        public void SetIsStreamed(bool newValue)
        {
            isStreamed = newValue;
        }
        public bool GetIsMultipart()
        {
            return isMultipart;
        }
        public void SetIsMultipart(bool newValue)
        {
            isMultipart = newValue;
        }
        public bool GetIsValidated()
        {
            return isValidated;
        }
        public void SetIsValidated(bool newValue)
        {
            isValidated = newValue;
        }
        public bool GetIsLogged()
        {
            return isLogged;
        }
        public void SetIsLogged(bool newValue)
        {
            isLogged = newValue;
        }
        public string GetBoundary()
        {
            return boundary;
        }
        public void SetBoundary(string newValue)
        {
            boundary = newValue;
        }
        public object GetRawValue()
        {
            return rawValue;
        }
        public void SetRawValue(object newValue)
        {
            rawValue = newValue;
        }
    }
}
