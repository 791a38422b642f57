/*
 * Emits a TypeScript module named "http-utils" holding the fetch helpers that generated API calls
 * build on: URL and query-string builders, header and request builders, response executors and a
 * shared ApiCallConfig shape. Depending on the OutputFlags checks it also emits transformDates and
 * the apiCall, apiCallVoid and apiCallBlob entry points. CreateHttpUtils registers the file with
 * the api-config descriptor added first, then Generate appends each template in order. Every
 * apiCall variant chains buildUrl plus buildQueryString, then buildHeaders and buildRequest, then
 * an executor, and all of these helpers are emitted unconditionally before them.
 */
using System;
using App.Bootstrap;
using App.OpenApi.Filters;
using Builders;

namespace App.Codegen;

internal class HttpUtilsGenerator : IHttpUtilsGenerator
{
    /// <summary>
    /// All four arguments are required; a null for any of them throws ArgumentNullException before
    /// any file is registered.
    /// </summary>
    public TypeDescriptor? CreateHttpUtils(TypeDefinition definition, ApiSettings options, TypeDescriptor apiConfigFile, OutputFlags requirements)
    {
        if (definition == null)
        {
            throw new ArgumentNullException(nameof(definition));
        }

        if (options == null)
        {
            throw new ArgumentNullException(nameof(options));
        }

        if (apiConfigFile == null)
        {
            throw new ArgumentNullException(nameof(apiConfigFile));
        }

        if (requirements == null)
        {
            throw new ArgumentNullException(nameof(requirements));
        }

        TypeDescriptor? result = null;

        definition.AddCustomFile("http-utils", (item) => item.Configure((file) =>
        {
            // The api-config descriptor is added before the templates because the first emitted
            // line reads apiConfig.baseUrl, which nothing in this file declares.
            file.Add(apiConfigFile);
            Generate(file, options, requirements);
        }), out result);

        return result;
    }

    private void Generate(IEmitArgs file, ApiSettings options, OutputFlags requirements)
    {
        // baseUrl is read once into a module constant and re-exported; buildUrl below closes over
        // it, so every URL uses the value resolved when api-config loaded.
        file.Add("const baseUrl = apiConfig.baseUrl;");
        file.Add("export { baseUrl };");

        // buildUrl function
        String s = """
            /**
             * Builds the full URL for an API endpoint
             * @param path The endpoint path
             * @returns The complete URL
             */
            export function buildUrl(path: $stringType): $stringType {
              const cleanPath = path.startsWith('/') ? path : `/${path}`;
              return `${baseUrl}${cleanPath}`;
            }
            """;

        // Each template writes type names as $ tokens, and the callback registers each token with
        // a C# type, here string for $stringType. In the emitted buildUrl a path without a leading
        // slash gets one, so "users" and "/users" both become baseUrl + "/users".
        file.Add(s, (document) => document.AddPlaceholder("$stringType", typeof(string)));

        // buildQueryString function
        s = """
            /**
             * Builds a query string from parameters
             * @param params Object containing query parameters
             * @returns Query string (including ? if params exist)
             */
            export function buildQueryString(params?: Record<$stringType, $unknownType>): $stringType {
              if (!params) return '';

              const searchParams = new URLSearchParams();
              Object.entries(params).forEach(([key, value]) => {
                if (value !== undefined) {
                  if (value instanceof Date) {
                    searchParams.append(key, value.toISOString());
                  } else if (Array.isArray(value)) {
                    value.forEach(v => searchParams.append(key, String(v)));
                  } else {
                    searchParams.append(key, String(value));
                  }
                }
              });

              return searchParams.toString() ? `?${searchParams.toString()}` : '';
            }
            """;

        // In buildQueryString, undefined values are skipped, Dates are sent as ISO strings and
        // arrays repeat the key. For example, { page: 2, tag: ['a', 'b'], q: undefined } yields
        // "?page=2&tag=a&tag=b". A missing params object, or one with nothing to append, yields an
        // empty string with no "?".
        file.Add(s, (document) =>
        {
            document.AddPlaceholder("$stringType", typeof(string));
            document.AddPlaceholder("$unknownType", typeof(object));
        });

        // buildHeaders function
        s = """
            /**
             * Builds request headers
             * @param additionalHeaders Optional additional headers to include
             * @param hasBody Whether the request has a body
             * @returns Headers object for fetch
             */
            export function buildHeaders(additionalHeaders?: Record<$stringType, $stringType>, hasBody = false): HeadersInit {
              const headers: HeadersInit = { ...additionalHeaders };

              // Only add Content-Type for requests with bodies
              if (hasBody && !headers['Content-Type']) {
                headers['Content-Type'] = 'application/json';
              }

              return headers;
            }
            """;

        // buildHeaders copies the caller's headers and sets Content-Type to application/json only
        // when hasBody is true and no key spelled exactly "Content-Type" was supplied.
        file.Add(s, (document) =>
        {
            document.AddPlaceholder("$stringType", typeof(string));
            document.AddPlaceholder("$booleanType", typeof(bool));
        });

        // buildRequest function
        s = """
            /**
             * Builds a complete fetch request configuration
             * @param method HTTP method
             * @param headers Optional headers (will be merged with defaults)
             * @param body Optional request body
             * @returns RequestInit object for fetch
             */
            export function buildRequest(
              method: $stringType,
              headers?: HeadersInit,
              body?: $unknownType
            ): RequestInit {
              const hasBody = body !== undefined;
              const request: RequestInit = {
                method,
                headers: headers ?? buildHeaders(undefined, hasBody),
              };

              if (hasBody) {
                request.body = typeof body === 'string' ? body : JSON.stringify(body);
              }

              return request;
            }
            """;

        // buildRequest calls buildHeaders only when no headers are passed; explicit headers are
        // used as given, without the default Content-Type. A string body is sent unchanged and any
        // other defined body is JSON-serialised, so a null body is still sent as "null", while
        // undefined sends no body.
        file.Add(s, (document) =>
        {
            document.AddPlaceholder("$stringType", typeof(string));
            document.AddPlaceholder("$unknownType", typeof(object));
        });

        // executeRequest function
        s = """
            /**
             * Executes a fetch request and handles the response
             * @param url The URL to fetch
             * @param options Fetch options
             * @returns Promise with the parsed JSON response
             */
            export async function executeRequest<T>(
              url: $stringType,
              options: RequestInit
            ): Promise<T> {
              const response = await fetch(url, options);

              if (!response.ok) {
                // Try to get error details from response body
                let errorMessage = `HTTP ${response.status}: ${response.statusText}`;
                try {
                  const contentType = response.headers.get('content-type');
                  if (contentType?.includes('application/json')) {
                    const errorBody = await response.json();
                    errorMessage = errorBody.message ?? errorBody.error ?? errorMessage;
                  } else if (contentType?.includes('text/')) {
                    const errorText = await response.text();
                    if (errorText) errorMessage = errorText;
                  }
                } catch {
                  // Ignore errors reading response body
                }
                throw new Error(errorMessage);
              }

              // Handle empty responses (204, etc.)
              if (response.status === 204 || response.headers.get('content-length') === '0') {
                return undefined as unknown as T;
              }

              // Check content type and parse accordingly
              const contentType = response.headers.get('content-type');
              if (contentType?.includes('application/json')) {
                return response.json();
              }
              if (contentType?.includes('text/')) {
                return response.text() as unknown as T;
              }
              // Default to JSON for backward compatibility
              return response.json();
            }
            """;

        // On a non-OK status, executeRequest throws an Error whose message is the JSON body's
        // message or error field, else non-empty response text, else "HTTP <status>:
        // <statusText>"; a failure while reading the body keeps that default. A 204 or a
        // content-length of "0" resolves to undefined, text/ content types resolve to the text,
        // and anything else is parsed as JSON.
        file.Add(s, (document) => document.AddPlaceholder("$stringType", typeof(string)));

        // executeVoidRequest function
        s = """
            /**
             * Executes a fetch request that returns void
             * @param url The URL to fetch
             * @param options Fetch options
             * @returns Promise<void>
             */
            export async function executeVoidRequest(
              url: $stringType,
              options: RequestInit
            ): Promise<void> {
              const response = await fetch(url, options);

              if (!response.ok) {
                // Try to get error details from response body
                let errorMessage = `HTTP ${response.status}: ${response.statusText}`;
                try {
                  const contentType = response.headers.get('content-type');
                  if (contentType?.includes('application/json')) {
                    const errorBody = await response.json();
                    errorMessage = errorBody.message ?? errorBody.error ?? errorMessage;
                  } else if (contentType?.includes('text/')) {
                    const errorText = await response.text();
                    if (errorText) errorMessage = errorText;
                  }
                } catch {
                  // Ignore errors reading response body
                }
                throw new Error(errorMessage);
              }
            }
            """;

        // executeVoidRequest repeats executeRequest's error handling but never reads a successful
        // body, so a success response of any content type resolves to undefined.
        file.Add(s, (document) => document.AddPlaceholder("$stringType", typeof(string)));

        // API call options interface
        s = """
            /**
             * Configuration for API calls
             */
            export interface ApiCallConfig {
              method: $stringType;
              path: $stringType;
              params?: Record<$stringType, $unknownType>;
              headers?: Record<$stringType, $stringType>;
              body?: $unknownType;
              responseType?: 'json' | 'text' | 'blob';
            }
            """;

        // ApiCallConfig is the single argument of every apiCall variant below: its params feed
        // buildQueryString, its headers feed buildHeaders and its body feeds buildRequest.
        file.Add(s, (document) =>
        {
            document.AddPlaceholder("$stringType", typeof(string));
            document.AddPlaceholder("$unknownType", typeof(object));
        });

        // transformDates function (only if dates are used)
        if (requirements.IncludeTests())
        {
            // transformDates copies each object it walks, so the caller's data is not mutated
            // along the paths it follows. A dotted path descends through plain objects. A segment
            // ending in "[]" maps each array element with the rest of the path, so
            // "items[].shippedAt" converts shippedAt on every element of items. Only string values
            // that parse to a valid Date are replaced; unparsable strings and missing keys are
            // left as they are.
            s = """
                /**
                 * Transforms date strings in response data to Date objects.
                 * @param data The response data to transform
                 * @param datePaths Array of paths to date fields (e.g., ['createdAt', 'items[].shippedAt'])
                 * @returns The data with date strings converted to Date objects
                 */
                export function transformDates<T>(data: T, datePaths: $stringType[]): T {
                  if (!data || !datePaths.length) return data;

                  const transform = (obj: unknown, paths: $stringType[]): unknown => {
                    if (obj === null || obj === undefined) return obj;
                    if (Array.isArray(obj)) {
                      return obj.map(item => transform(item, paths));
                    }
                    if (typeof obj !== 'object') return obj;

                    const result = { ...obj } as Record<$stringType, unknown>;

                    for (const path of paths) {
                      const parts = path.split('.');
                      let current: Record<$stringType, unknown> = result;

                      for (let i = 0; i < parts.length - 1; i++) {
                        const part = parts[i];
                        if (part.endsWith('[]')) {
                          const key = part.slice(0, -2);
                          const arr = current[key];
                          if (Array.isArray(arr)) {
                            const remainingPath = parts.slice(i + 1).join('.');
                            current[key] = arr.map(item =>
                              transform(item, [remainingPath]) as Record<$stringType, unknown>
                            );
                          }
                          break;
                        } else {
                          const next = current[part];
                          if (next && typeof next === 'object' && !Array.isArray(next)) {
                            current[part] = { ...next };
                            current = current[part] as Record<$stringType, unknown>;
                          } else {
                            break;
                          }
                        }
                      }

                      const lastPart = parts[parts.length - 1];
                      if (!lastPart.endsWith('[]') && current[lastPart] !== undefined) {
                        const val = current[lastPart];
                        if (typeof val === 'string') {
                          const date = new Date(val);
                          if (!isNaN(date.getTime())) {
                            current[lastPart] = date;
                          }
                        }
                      }
                    }

                    return result;
                  };

                  return transform(data, datePaths) as T;
                }
                """;

            // Only $stringType appears in this template, so it is the only token registered.
            file.Add(s, (document) => document.AddPlaceholder("$stringType", typeof(string)));
        }

        // apiCall function
        if (requirements.IncludeModels())
        {
            // The datePaths form of apiCall calls transformDates, so it is emitted under the same
            // IncludeTests check that emits transformDates; when the check is false, the form
            // without datePaths is used instead, and the two forms never appear together.
            if (requirements.IncludeTests())
            {
                s = """
                    /**
                     * Makes an API call with the given configuration
                     * Handles URL building, query parameters, headers, and request execution
                     * @param config The API call configuration
                     * @param datePaths Optional array of paths to date fields for automatic conversion
                     * @returns Promise with the response data
                     */
                    export async function apiCall<T>(config: ApiCallConfig, datePaths?: $stringType[]): Promise<T> {
                      const url = buildUrl(config.path) + buildQueryString(config.params);
                      const hasBody = config.body !== undefined;
                      const request = buildRequest(config.method, buildHeaders(config.headers, hasBody), config.body);
                      const result = await executeRequest<T>(url, request);
                      return datePaths?.length ? transformDates(result, datePaths) : result;
                    }
                    """;

                file.Add(s, (document) => document.AddPlaceholder("$stringType", typeof(string)));
            }
            else
            {
                s = """
                    /**
                     * Makes an API call with the given configuration
                     * Handles URL building, query parameters, headers, and request execution
                     * @param config The API call configuration
                     * @returns Promise with the response data
                     */
                    export async function apiCall<T>(config: ApiCallConfig): Promise<T> {
                      const url = buildUrl(config.path) + buildQueryString(config.params);
                      const hasBody = config.body !== undefined;
                      const request = buildRequest(config.method, buildHeaders(config.headers, hasBody), config.body);
                      return executeRequest<T>(url, request);
                    }
                    """;

                // This variant has no $ tokens, so it is added without a placeholder callback; it
                // returns executeRequest's promise directly.
                file.Add(s);
            }
        }

        // apiCallVoid function (for void returns)
        if (requirements.IncludeClients())
        {
            // apiCallVoid builds the request the same way as apiCall but resolves to undefined
            // through executeVoidRequest, for endpoints whose response body is not read.
            s = """
                /**
                 * Makes an API call that returns void
                 * @param config The API call configuration
                 * @returns Promise<void>
                 */
                export async function apiCallVoid(config: ApiCallConfig): Promise<void> {
                  const url = buildUrl(config.path) + buildQueryString(config.params);
                  const hasBody = config.body !== undefined;
                  const request = buildRequest(config.method, buildHeaders(config.headers, hasBody), config.body);
                  return executeVoidRequest(url, request);
                }
                """;

            file.Add(s);
        }

        // apiCallBlob function (for binary file downloads)
        if (requirements.IncludeServices())
        {
            // apiCallBlob calls fetch itself rather than executeRequest so that it can return
            // response.blob() for binary content; its error branch builds the message by the same
            // rules as executeRequest.
            s = """
                /**
                 * Makes an API call that returns a Blob (binary data)
                 * Use this for file downloads, binary responses, etc.
                 * @param config The API call configuration
                 * @returns Promise with the response as a Blob
                 */
                export async function apiCallBlob(config: ApiCallConfig): Promise<Blob> {
                  const url = buildUrl(config.path) + buildQueryString(config.params);
                  const hasBody = config.body !== undefined;
                  const request = buildRequest(config.method, buildHeaders(config.headers, hasBody), config.body);

                  const response = await fetch(url, request);

                  if (!response.ok) {
                    // Try to get error details from response body
                    let errorMessage = `HTTP ${response.status}: ${response.statusText}`;
                    try {
                      const contentType = response.headers.get('content-type');
                      if (contentType?.includes('application/json')) {
                        const errorBody = await response.json();
                        errorMessage = errorBody.message ?? errorBody.error ?? errorMessage;
                      } else if (contentType?.includes('text/')) {
                        const errorText = await response.text();
                        if (errorText) errorMessage = errorText;
                      }
                    } catch {
                      // Ignore errors reading response body
                    }
                    throw new Error(errorMessage);
                  }

                  return response.blob();
                }
                """;

            file.Add(s);
        }
    }
}
