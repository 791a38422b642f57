/*
 * Turns an operation's object schema into parameter definitions that are emitted through the
 * endpoint's schema writer. Process first checks whether the operation's group entry points at a
 * JSON primitive. It then collects referenced names and implementations, drops properties
 * inherited from parent schemas when implementations exist, and lets the parameter filter merge
 * schemas and required names. If any parameters remain, it registers the context store's response
 * types as filters and a writer callback. That callback gives each parameter a unique escaped name
 * and hands it to the array, dictionary or primitive writer.
 */
using System.Collections.Generic;
using System.Linq;
using Abstractions;
using App.Files;
using App.OpenApi.Filters;
using App.OpenApi.Models;
using Builders;

namespace ApiClientGeneration;

/// <summary>
/// Writes the parameter definitions of an operation.
/// </summary>
internal class OperationParameterWriter : IOperationProcessor
{
    private OperationGrouper grouper;
    private ContextStore contextStore;
    private IIdentifierEscaper identifierEscaper;
    private ArrayParameterWriter arrayWriter;
    private ObjectParameterWriter objectWriter;
    private PrimitiveParameterWriter primitiveWriter;
    private ParameterCollector parameterCollector;
    private ParameterFilter parameterFilter;

    /// <summary>
    /// Creates a new instance of <see cref="OperationParameterWriter"/>.
    /// </summary>
    public OperationParameterWriter(
        OperationGrouper grouper,
        ContextStore contextStore,
        IIdentifierEscaper identifierEscaper,
        ArrayParameterWriter arrayWriter,
        ObjectParameterWriter objectWriter,
        PrimitiveParameterWriter primitiveWriter,
        ParameterCollector parameterCollector,
        ParameterFilter parameterFilter)
    {
        this.grouper = grouper;
        this.contextStore = contextStore;
        this.identifierEscaper = identifierEscaper;
        this.arrayWriter = arrayWriter;
        this.objectWriter = objectWriter;
        this.primitiveWriter = primitiveWriter;
        this.parameterCollector = parameterCollector;
        this.parameterFilter = parameterFilter;
    }

    /// <inheritdoc />
    public void Process(Endpoint endpoint, SchemaDefinition operation)
    {
        // The group is looked up against the context store's reference list; a null group leaves
        // primitiveResponse false.
        OperationGrouper.OperationGroup group = grouper.FindGroup(operation, contextStore.refList);
        bool primitiveResponse = false;
        var collectedNames = new List<string>();

        if (group != null && group.Entries.Any(e => e.SchemaName == operation.SourceName))
        {
            // Only the first entry whose SchemaName equals the operation's source name is used;
            // later entries with the same name are ignored.
            OperationGrouper.GroupEntry match = group.Entries.First(e => e.SchemaName == operation.SourceName);
            if (!string.IsNullOrEmpty(match.ReferenceKey) && SchemaTypeHelpers.IsJsonPrimitiveName(match.ReferenceKey))
            {
                primitiveResponse = true;
            }
        }

        // collectedNames starts empty here and the same list is later passed to MergeSchemas,
        // together with the names taken from this workspace.
        Workspace workspace = parameterCollector.CollectReferences(endpoint, operation, primitiveResponse, collectedNames);
        List<IImplementation> implementations = workspace.GetEntries();
        List<string> names = workspace.GetNames();
        var inheritedNames = new HashSet<string>();

        // Properties of parent schemas are left out when implementations exist
        if (implementations.Any())
        {
            if (operation.GetObjectType()?.Extends != null)
            {
                foreach (string targetName in operation.GetObjectType().Extends)
                {
                    // A parent is found by key in schemaByName first and otherwise by scanning
                    // allSchemas for a matching Name; a parent found in neither place contributes
                    // no inherited names.
                    SchemaDefinition parent = null;
                    if (!contextStore.schemaByName.TryGetValue(targetName, out parent))
                    {
                        parent = contextStore.allSchemas.FirstOrDefault(schema => schema.Name == targetName);
                    }

                    if (parent?.GetObjectType()?.Properties != null)
                    {
                        foreach (string key in parent.GetObjectType().Properties.Keys)
                        {
                            inheritedNames.Add(key);
                        }
                    }
                }
            }
        }

        // A missing object type or property map becomes an empty dictionary, so the copy loop
        // yields nothing and the method returns early below.
        Dictionary<string, PropertyDefinition> allProperties = operation.GetObjectType()?.Properties;
        if (allProperties == null)
        {
            allProperties = new Dictionary<string, PropertyDefinition>();
        }

        var parameters = new Dictionary<string, PropertyDefinition>();
        foreach (var pair in allProperties)
        {
            // Without implementations every property is kept; with them, keys defined on a parent
            // are dropped, e.g. parent has id, operation has id and name, so only name stays.
            if (!implementations.Any() || !inheritedNames.Contains(pair.Key))
            {
                parameters[pair.Key] = pair.Value;
            }
        }

        // A null Required list becomes an empty set, so every property then depends on its own
        // IsRequired flag.
        var requiredNames = new HashSet<string>(operation.GetObjectType()?.Required ?? new List<string>());
        // The filter's result replaces both the parameter map and the required set, so everything
        // below works on the merged values.
        FilterResult result = parameterFilter.MergeSchemas(operation, parameters, requiredNames, primitiveResponse, collectedNames, names);
        parameters = result.Properties;
        requiredNames = result.RequiredNames;

        // When filtering leaves no parameters, nothing at all is configured on the endpoint, not
        // even the response filters.
        if (!parameters.Any())
        {
            return;
        }

        endpoint.Configure((IResponseFilter filters) =>
        {
            // Each non-null type is added in the fixed order primary, secondary, tertiary.
            if (contextStore.PrimaryType != null)
            {
                filters.Add(contextStore.PrimaryType);
            }

            if (contextStore.SecondaryType != null)
            {
                filters.Add(contextStore.SecondaryType);
            }

            if (contextStore.TertiaryType != null)
            {
                filters.Add(contextStore.TertiaryType);
            }
        });

        endpoint.Configure((ISchemaWriter writer) =>
        {
            // The name mapping is built from the final parameter keys, so every key looked up in
            // GenerateComponentNameMapping's result is present.
            Dictionary<string, string> componentNameMapping = GenerateComponentNameMapping(parameters.Keys);
            foreach (var pair in parameters)
            {
                GenerateComponentInterfaceFile(writer, pair.Key, pair.Value, requiredNames, componentNameMapping);
            }
        });
    }

    /// <summary>
    /// Escapes each name and counts how often each escaped form has been produced; the first keeps
    /// the escaped form and later ones get an underscore and their count, e.g. three names escaping
    /// to X map to X, X_2 and X_3.
    /// </summary>
    private Dictionary<string, string> GenerateComponentNameMapping(IEnumerable<string> componentNames)
    {
        var mapping = new Dictionary<string, string>();
        var usedNames = new Dictionary<string, int>();

        foreach (var componentName in componentNames)
        {
            var camelCaseName = identifierEscaper.EscapeIdentifier(componentName);

            if (usedNames.ContainsKey(camelCaseName))
            {
                usedNames[camelCaseName]++;
                mapping[componentName] = $"{camelCaseName}_{usedNames[camelCaseName]}";
            }
            else
            {
                usedNames[camelCaseName] = 1;
                mapping[componentName] = camelCaseName;
            }
        }

        return mapping;
    }

    /// <summary>
    /// Writes the definition of a single parameter.
    /// </summary>
    /// <param name="writer">The schema writer.</param>
    /// <param name="componentName">The parameter name.</param>
    /// <param name="property">The parameter property.</param>
    /// <param name="skipFieldRecursiveSet">The names of the required parameters.</param>
    /// <param name="componentNameMapping">The unique names of the parameters.</param>
    private void GenerateComponentInterfaceFile(
        ISchemaWriter writer,
        string componentName,
        PropertyDefinition property,
        HashSet<string> skipFieldRecursiveSet,
        Dictionary<string, string> componentNameMapping)
    {
        // Use mapped component name
        var mappedComponentName = componentNameMapping[componentName];

        // Determine if optional suffix is needed
        bool optionalSuffix = !(skipFieldRecursiveSet.Contains(componentName) || property.IsRequired);
        // optionalSuffix is true only when the name is neither in the required set nor flagged
        // IsRequired. Arrays are checked before dictionaries, and any other property goes to the
        // primitive writer. Each writer receives both the unique escaped name and the raw key.
        var cname = mappedComponentName;

        // Write corresponding definitions based on different property types
        if (property.IsArray)
        {
            arrayWriter.WriteProperty(writer, cname, componentName, property, optionalSuffix);
            return;
        }

        if (property.IsDictionary)
        {
            objectWriter.AppendProperty(writer, cname, componentName, property, optionalSuffix);
            return;
        }

        primitiveWriter.WriteProperty(writer, cname, componentName, property, optionalSuffix);
    }
}
