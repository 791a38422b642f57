/*
 * Emits a TypeScript module named "api-config" that reads an API base URL from an environment
 * variable when the module loads, and exports it as apiConfig together with its type ApiConfig.
 * CreateApiConfig checks its inputs and registers the custom file. Generate, which the file
 * builder calls through the Configure callback, then appends the text blocks in order; getBaseUrl
 * must be added before the apiConfig object that calls it.
 */
using System;
using App.Bootstrap;
using App.OpenApi.Filters;
using Builders;

namespace App.Codegen;

internal class ApiConfigGenerator : IApiConfigGenerator
{
    public TypeDescriptor? CreateApiConfig(TypeDefinition definition, ApiSettings options)
    {
        if (definition == null)
        {
            throw new ArgumentNullException(nameof(definition));
        }

        if (options == null)
        {
            throw new ArgumentNullException(nameof(options));
        }

        TypeDescriptor? result = null;

        // The descriptor produced through the out parameter is what this method returns, so
        // another generator can take it, for example as HttpUtilsGenerator's apiConfigFile
        // argument.
        definition.AddCustomFile("api-config", (item) => item.Configure((file) => Generate(file, options)), out result);

        return result;
    }

    private void Generate(IEmitArgs file, ApiSettings options)
    {
        file.Add("/**\n * API Configuration\n * The base URL must be provided via environment variable.\n * This ensures explicit configuration and supports multiple APIs in monorepos.\n */");

        // With no configured name the default "REACT_APP_API_BASE_URL" is used, which matches
        // neither prefix below and so gets the process.env fallback template.
        var envVarName = options.EnvironmentVariableName ?? "REACT_APP_API_BASE_URL";

        // Framework-specific base URL retrieval
        string baseUrlExpression;
        // The prefix decides how the emitted code reads the variable: "VITE_API_URL" gives
        // import.meta.env.VITE_API_URL, "NEXT_PUBLIC_API_URL" gives
        // process.env.NEXT_PUBLIC_API_URL, and any other name gives a guarded process?.env read
        // with a local declaration of process; every branch throws when the value is missing or
        // empty.
        if (envVarName.StartsWith("VITE_"))
        {
            // Vite
            baseUrlExpression = $$"""
            const getBaseUrl = (): string => {
              const baseUrl = import.meta.env.{{envVarName}};

              if (!baseUrl) {
                throw new Error(
                  'Environment variable "{{envVarName}}" is not defined. ' +
                  'Please set it in your .env file (e.g., {{envVarName}}=http://localhost:3000/api)'
                );
              }

              return baseUrl;
            };
            """;
        }
        else if (envVarName.StartsWith("NEXT_PUBLIC_"))
        {
            // Next.js
            baseUrlExpression = $$"""
            const getBaseUrl = (): string => {
              const baseUrl = process.env.{{envVarName}};

              if (!baseUrl) {
                throw new Error(
                  'Environment variable "{{envVarName}}" is not defined. ' +
                  'Please set it in your .env file (e.g., {{envVarName}}=http://localhost:3000/api)'
                );
              }

              return baseUrl;
            };
            """;
        }
        else
        {
            // Create React App (default fallback)
            baseUrlExpression = $$"""
            // Declare process.env types if not available
            declare const process: {
              env: {
                {{envVarName}}?: string;
              };
            } | undefined;

            const getBaseUrl = (): string => {
              if (!process?.env.{{envVarName}}) {
                throw new Error(
                  'Environment variable "{{envVarName}}" is not defined. ' +
                  'Please set it in your .env file (e.g., {{envVarName}}=http://localhost:3000/api)'
                );
              }

              return process.env.{{envVarName}};
            };
            """;
        }

        file.Add(baseUrlExpression);

        // getBaseUrl runs once, when the emitted module is first evaluated, so a missing variable
        // throws on import rather than at the first request.
        file.Add("export const apiConfig = {\n  baseUrl: getBaseUrl()\n};");
        file.Add("export type ApiConfig = typeof apiConfig;");
    }
}
