/*
 * Fills a parameter model's display fields from its name and label. The description takes the
 * parameter's name, or its label when the name is empty, while hint and placeholder both take the
 * naming service's result for the label. The static helper builds a namer only when one of those
 * three fields is empty, and then all three are rewritten.
 */
using System;
using App.Bootstrap;
using Abstractions;
using Annotations;

namespace App.Codegen
{
    internal class ParameterNamer : IParameterNamer
    {
        private readonly INamingService _namingService;
        
        public ParameterNamer(INamingService namingService)
        {
            _namingService = namingService ?? throw new ArgumentNullException(nameof(namingService));
        }
        
        public void ApplyNaming(ParameterModel parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }
            
            string originalName = (string.IsNullOrEmpty(parameter.GetName())) ? (parameter.Label ?? string.Empty) : parameter.GetName();
            parameter.Description = originalName ?? string.Empty;
            // The service is given the label even when a name is set, so hint and placeholder
            // follow the label while the description follows the name.
            string codeName = _namingService.GetName(parameter.Label ?? string.Empty);
            parameter.Hint = codeName;
            parameter.Placeholder = codeName;
            if (string.IsNullOrEmpty(parameter.GetName()))
            {
                parameter.SetName(originalName);
            }
        }
        
        public static void ApplyNamingDefaults(ParameterModel parameter, INamingService namingService)
        {
            // A null parameter is ignored here, whereas ApplyNaming throws; because this check
            // comes first, a null service passes unnoticed when the parameter is null.
            if (parameter == null) return;
            
            if (namingService == null)
            {
                throw new ArgumentNullException(nameof(namingService), 
                    "IParameterNamingService is required. Inject it via DI or pass explicitly.");
            }
            
            if (string.IsNullOrEmpty(parameter.Hint) || string.IsNullOrEmpty(parameter.Placeholder) || string.IsNullOrEmpty(parameter.Description))
            {
                ParameterNamer namer = new ParameterNamer(namingService);
                namer.ApplyNaming(parameter);
            }
        }
    }
}
