/*
 * Holds an operation's parameters, tags and label, with both lists starting empty.
 */
using System.Collections.Generic;

namespace App.OpenApi.Models
{
    internal class OperationDetails
    {
        public List<ParameterModel> Parameters { get; set; } = new();

        public List<string> Tags { get; set; } = new();

        public string Label { get; set; } = string.Empty;

        /// <summary>
        /// Counted from the current list on each read, so it follows later additions or removals.
        /// </summary>
        public bool HasParameters => Parameters.Count > 0;

        public bool HasNoParameters => Parameters.Count == 0;
    }
}
