/*
 * Turns a list of filtered OpenAPI operation items into OperationModel objects, one per item and
 * in input order. For each item, ConvertOperation sets the name, HTTP method, paths and service
 * name. It then runs the parameters, the body parameter and a return type through converters that
 * share three per-operation sets: type descriptors, union names and alias names. Those sets end up
 * in the model's payload items and options. Type expressions come from Build calls on the
 * definition cast to ITypeRegistry<Definition>, whose callback configures one root. Each converter
 * first tries array or dictionary handling, then the resolved writer's formatter, resolver,
 * payload type or key, and falls back to object. Registered unions, named types and cached nodes
 * are read from the shared context store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using App.Codegen;
using App.OpenApi.Models;
using Builders;

namespace Abstractions;

/// <summary>
/// Converts OpenAPI operations into client operation models.
/// </summary>
internal class OperationConverter
{
    /// <summary>
    /// Shared lookup state read throughout: unionMembersA and unionMembersB (Item1 a name, Item2
    /// its descriptor), typeByName and nodeCache. GetOrAddNode and GetArrayType are also called on
    /// it.
    /// </summary>
    private readonly ContextStore contextStore;
    private readonly SymbolResolver symbolResolver;
    /// <summary>
    /// Target of every Build call in this class, through a cast to ITypeRegistry&lt;Definition&gt;.
    /// It is also handed to the path parser, the context store's array lookup and
    /// settings.BuildTypeReference.
    /// </summary>
    private readonly Definition definition;
    /// <summary>
    /// Used only in ConvertReturnType, as the last resort for array or dictionary schemas that
    /// neither the path parser nor requestBodyParser turned into a type.
    /// </summary>
    private readonly IReferenceTypeBuilder settings;
    private readonly IPathParser pathParser;
    private readonly ICaseConverter caseConverter;
    private readonly IResponseParser responseParser;
    private readonly IRequestBodyParser requestBodyParser;
    private readonly IComponentParser componentParser;
    private readonly ITypeScriptTypeMapper typeMapper;
    /// <summary>
    /// Created by the constructor rather than passed in, so one collector serves all operations
    /// this converter handles.
    /// </summary>
    private readonly DatePathCollector datePathCollector;

    public OperationConverter(
        ContextStore contextStore,
        SymbolResolver symbolResolver,
        Definition definition,
        IReferenceTypeBuilder settings,
        IPathParser pathParser,
        ICaseConverter caseConverter,
        IResponseParser responseParser,
        IRequestBodyParser requestBodyParser,
        IComponentParser componentParser,
        ITypeScriptTypeMapper typeMapper)
    {
        this.contextStore = contextStore;
        this.symbolResolver = symbolResolver;
        this.definition = definition;
        this.settings = settings;
        this.pathParser = pathParser;
        this.caseConverter = caseConverter;
        this.responseParser = responseParser;
        this.requestBodyParser = requestBodyParser;
        this.componentParser = componentParser;
        this.typeMapper = typeMapper;
        datePathCollector = new DatePathCollector();
    }

    /// <summary>
    /// Works eagerly and returns a list, so an exception thrown for one operation aborts the whole
    /// call. An empty input gives an empty result.
    /// </summary>
    public IEnumerable<OperationModel> ConvertOperations(List<App.OpenApi.Filters.OperationItem> operations)
    {
        if (operations == null)
        {
            throw new ArgumentNullException(nameof(operations));
        }
        var fileActions = new List<OperationModel>();
 
        foreach (var operation in operations)
        {
            var fileActionFetch = ConvertOperation(operation);
            fileActions.Add(fileActionFetch);
        }

        return fileActions;
    }

    /// <summary>
    /// Creates the operation model for a single operation.
    /// </summary>
    private OperationModel ConvertOperation(App.OpenApi.Filters.OperationItem operation)
    {
        // These sets belong to one operation. Parameters, body and return type add to them in that
        // order, and the set drops repeated entries by the element type's equality, so an import
        // used twice is listed once.
        var typeImports = new HashSet<TypeDescriptor>();
        var unionTypeImports = new HashSet<string>();
        var aliasTypeImports = new HashSet<string>();

        var operationModel = new OperationModel();
        // Falls back to a name built from verb and path only when OperationId is null; an empty
        // OperationId is kept as it is.
        operationModel.SetName(operation.OperationId ?? GetMethodName(operation));
        // For example HttpMethod.Patch gives "Patch", then "PATCH"; a method outside the switch
        // gives "GET".
        operationModel.SetHttpMethod(GetHttpMethodString(operation.GetMethodKind()).ToUpperInvariant());
        // SetAccept receives the operation path with trailing quote characters removed, or an
        // empty string when the path is null or empty.
        operationModel.SetAccept(TrimTrailingQuotes(operation.Path));
        operationModel.Url = operation.GetDisplayName() ?? string.Empty;
        operationModel.Path = operation.GetGroupName() ?? string.Empty;
        // ToPascalName returning null gives "Default". The options below repeat the same
        // expression, so both places stay in step only if edited together.
        operationModel.SetServiceName(caseConverter.ToPascalName(operation.ServiceTag) ?? "Default");
        // Must run before SetPayloadItems at the end, because the converters add to typeImports as
        // they go.
        operationModel.SetParameters(ConvertParameters(operation.GetParameterList(), typeImports));
        operationModel.Body = ConvertRequestBody(operation, typeImports);
        // The return type is converted from what operation.GetRequestBody() yields.
        // ConvertReturnType treats a null value as a void result.
        operationModel.SetReturnType(ConvertReturnType(operation.GetRequestBody(), typeImports, unionTypeImports, aliasTypeImports));
        // The union and alias lists are copied with ToList after ConvertReturnType has filled the
        // sets. Only the return-type path writes to those two sets.
        operationModel.SetOptions(new Dictionary<string, object>
        {
            ["ServiceName"] = caseConverter.ToPascalName(operation.ServiceTag) ?? "Default",
            ["MethodName"] = operation.OperationId ?? GetMethodName(operation),
            ["UnionTypeImports"] = unionTypeImports.ToList(),
            ["AliasTypeImports"] = aliasTypeImports.ToList()
        });

        // Add date conversion paths for HandleDtoDates
        var returnTypeDatePaths = datePathCollector.CollectDatePaths(operation.GetRequestBody()?.GetSchema()?.GetSchemaType(), null);
        // The DatePaths key is added only when at least one path was found, so consumers see no
        // key at all for an operation without dates.
        if (returnTypeDatePaths.Count > 0)
        {
            operationModel.GetOptions()["DatePaths"] = returnTypeDatePaths;
        }

        // Runs last so that descriptors added by parameters, body and return type are all
        // included.
        operationModel.SetPayloadItems(typeImports.ToList());

        return operationModel;
    }

    /// <summary>
    /// Converts OpenAPI parameters to the model's parameter format.
    /// </summary>
    private List<ParameterModel> ConvertParameters(List<HeaderSpec> parameters, HashSet<TypeDescriptor> typeImports)
    {
        // A null list gives no parameters. The list is not filtered by location, so a body
        // parameter also becomes a ParameterModel with location Body, besides the PropertyModel
        // made by ConvertRequestBody.
        if (parameters == null)
        {
            return new List<ParameterModel>();
        }

        return parameters
            .Select(parameter =>
            {
                // A formatter is recorded as an import as soon as it is seen, even when the writer
                // is then treated as empty and the fallback path is taken.
                var writer = symbolResolver.ResolveReference(parameter.GetSchemaInfo());
                if (writer?.GetFormatter() != null)
                {
                    typeImports.Add(writer.GetFormatter());
                }

                // Because && binds tighter than ||, this reads: no writer, or a writer with no
                // resolver, no payload type and an empty key. Such parameters are typed from the
                // schema through ResolveTypeInfo instead.
                if (writer == null || writer.GetResolver() == null && writer.GetPayloadType() == null && string.IsNullOrEmpty(writer.GetKey()))
                {
                    var (typeName, schemaRef, systemType, customValue) = ResolveTypeInfo(parameter.GetSchemaInfo());
                    if (customValue is TypeDescriptor descriptor)
                    {
                        typeImports.Add(descriptor);
                    }
                    // An all-empty result from ResolveTypeInfo is turned into object, so the Build
                    // callback below configures a root in every case.
                    if (schemaRef == null && systemType == null && string.IsNullOrEmpty(typeName))
                    {
                        systemType = typeof(object);
                    }

                    ((ITypeRegistry<Definition>)definition).Build(root =>
                    {
                        // Precedence is type reference, then system type, then a named type with
                        // its import, then a bare name. Given the defaulting above, the last two
                        // branches run only when typeName is non-empty.
                        if (schemaRef != null)
                        {
                            root.Configure("$type", w => w.AddPlaceholder("$type", schemaRef));
                            return;
                        }
                        if (systemType != null)
                        {
                            root.Configure("$type", w => w.AddPlaceholder("$type", systemType));
                            return;
                        }
                        if (!string.IsNullOrEmpty(typeName))
                        {
                            if (customValue is TypeDescriptor importType)
                            {
                                root.Configure("$type", w => w.AddPlaceholder("$type", typeName, new[] { importType }));
                                return;
                            }
                            // A bare type name is configured as a literal root with no placeholder
                            // and no imports.
                            root.Configure(typeName, w => { });
                        }
                    }, out var fallbackType);

                    // The label prefers the parameter's Pattern and falls back to its name;
                    // SetName always uses the name.
                    var fallbackModel = new ParameterModel { Label = parameter.Pattern ?? parameter.GetName() };
                    fallbackModel.SetName(parameter.GetName());
                    fallbackModel.SetValueType(fallbackType);
                    fallbackModel.SetValidator(ToParameterLocation(parameter.GetLocation()));
                    fallbackModel.SetIsRequired(parameter.GetIsRequired());
                    fallbackModel.SetExample(parameter.GetDescription() ?? string.Empty);
                    fallbackModel.SetIsHidden(parameter.GetSchemaInfo()?.GetIsReadOnly() ?? false);
                    // On this path the flag is true when a type reference was found and no system
                    // type was. The main path below uses IsReferenceType instead.
                    fallbackModel.SetIsDeprecated(systemType == null && schemaRef != null);
                    // GetIsDeprecated returns a plain bool (it is used directly in conditions
                    // elsewhere). The right side of ?? therefore runs only when schema info is
                    // null, and then the comparison is false. So the flag equals GetIsDeprecated,
                    // or false without schema info.
                    fallbackModel.SetIsNullable(parameter.GetSchemaInfo()?.GetIsDeprecated()
                        ?? (parameter.GetSchemaInfo()?.GetSchemaType()?.GetKind() == SchemaKind.Array));
                    return fallbackModel;
                }

                // Main path: the writer carries a resolver, a payload type or a key. The type
                // comes from ConvertParameterType and the deprecated flag from IsReferenceType;
                // the remaining properties match the fallback path.
                var parameterType = ConvertParameterType(parameter, writer, typeImports);
                var isReference = IsReferenceType(writer, parameter.GetSchemaInfo());
                var parameterModel = new ParameterModel { Label = parameter.Pattern ?? parameter.GetName() };
                parameterModel.SetName(parameter.GetName());
                parameterModel.SetValueType(parameterType);
                parameterModel.SetValidator(ToParameterLocation(parameter.GetLocation()));
                parameterModel.SetIsRequired(parameter.GetIsRequired());
                parameterModel.SetExample(parameter.GetDescription() ?? string.Empty);
                parameterModel.SetIsHidden(parameter.GetSchemaInfo()?.GetIsReadOnly() ?? false);
                parameterModel.SetIsDeprecated(isReference);
                parameterModel.SetIsNullable(parameter.GetSchemaInfo()?.GetIsDeprecated()
                    ?? (parameter.GetSchemaInfo()?.GetSchemaType()?.GetKind() == SchemaKind.Array));
                return parameterModel;
            }).ToList();
    }

    /// <summary>
    /// Builds the type of a parameter, handling arrays and dictionaries first.
    /// </summary>
    private ExtensionResult ConvertParameterType(HeaderSpec parameter, IScriptWriter writer, HashSet<TypeDescriptor> typeImports)
    {
        // Special handling runs only for Array or Dictionary kinds, schemas with array type info,
        // or GetIsDeprecated schemas. All other schemas go straight to the writer-based build at
        // the end.
        var schemaInfo = parameter.GetSchemaInfo();
        if (schemaInfo?.GetSchemaType() != null)
        {
            var schemaType = schemaInfo.GetSchemaType();
            if (schemaType.GetKind() == SchemaKind.Array
                || schemaType.GetKind() == SchemaKind.Dictionary
                || schemaType.GetArrayType() != null
                || schemaInfo.GetIsDeprecated())
            {
                // Any exception in this block is swallowed. Processing then falls through to the
                // writer-based build, as it also does when BuildItemArray and ResolveDataTypeName
                // both return null.
                try
                {
                    // A GetIsDeprecated schema that is not of array kind but has an ItemType is
                    // built as an array of the item's resolver, or of its union. It falls through
                    // when the item is neither.
                    if (schemaInfo.GetIsDeprecated() && schemaType.GetKind() != SchemaKind.Array && schemaInfo.ItemType != null)
                    {
                        var arrayResult = BuildItemArray(schemaInfo.ItemType, contextStore.GetOrAddNode(schemaInfo.ItemType), typeImports);
                        if (arrayResult != null)
                        {
                            return arrayResult;
                        }
                    }

                    // The path parser returns a type name and, optionally, a configure callback. A
                    // missing callback is replaced by a no-op, so the name is configured as a bare
                    // root.
                    var typeName = pathParser.ResolveDataTypeName(definition, schemaType, out var typeWriter);
                    if (typeName != null)
                    {
                        ((ITypeRegistry<Definition>)definition).Build(
                            root => root.Configure(typeName, typeWriter ?? (w => { })),
                            out var namedResult);
                        return namedResult;
                    }
                }
                catch
                {
                }
            }
        }

        ((ITypeRegistry<Definition>)definition).Build(root =>
        {
            // The writer is used without a null check. The only caller passes a writer it has
            // already checked and found non-empty.
            var formatter = writer.GetFormatter();
            // Precedence: key with formatter import, then resolver, then payload type, then key
            // alone, then object. A formatter without a key skips the first branch.
            if (formatter != null && !string.IsNullOrEmpty(writer.GetKey()))
            {
                root.Configure("$type", w => w.AddPlaceholder("$type", writer.GetKey(), new[] { formatter }));
                return;
            }
            if (writer.GetResolver() != null)
            {
                root.Configure("$type", w => w.AddPlaceholder("$type", writer.GetResolver()));
                return;
            }
            if (writer.GetPayloadType() != null)
            {
                root.Configure("$type", w => w.AddPlaceholder("$type", writer.GetPayloadType()));
                return;
            }
            if (!string.IsNullOrEmpty(writer.GetKey()))
            {
                // An alias replaces the key when the mapper has one. For example, key "Foo" with
                // no alias stays "Foo", and if IsBuiltInTypeName("Foo") is false it becomes a
                // placeholder with no imports.
                var mappedName = typeMapper.GetTypeAlias(writer.GetKey()) ?? writer.GetKey();
                if (typeMapper.IsBuiltInTypeName(mappedName))
                {
                    root.Configure(mappedName, w => { });
                    return;
                }
                root.Configure("$type", w => w.AddPlaceholder("$type", mappedName, Array.Empty<TypeDescriptor>()));
                return;
            }
            root.Configure("$type", w => w.AddPlaceholder("$type", typeof(object)));
        }, out var result);
        return result;
    }

    /// <summary>
    /// Creates the request body model from the operation's body parameter.
    /// </summary>
    private PropertyModel ConvertRequestBody(App.OpenApi.Filters.OperationItem operation, HashSet<TypeDescriptor> typeImports)
    {
        // Only the first parameter located in Body is used. A null parameter list or no body
        // parameter gives a null body.
        var bodyParameter = operation.GetParameterList()?.FirstOrDefault(p => p.GetLocation() == HttpVerbKind.Body);
        if (bodyParameter == null)
        {
            return null;
        }

        // The parameter's Format doubles as the content type and defaults to application/json. The
        // checks below match substrings, so "image/png" counts as binary content.
        var contentType = bodyParameter.Format ?? "application/json";
        var isBinaryContent = contentType.Contains("octet-stream") || contentType.Contains("image/") || contentType.Contains("audio/") || contentType.Contains("video/");
        var isBinaryFormat = bodyParameter.GetSchema()?.Format == "binary";
        var isJson = contentType.Contains("application/json");
        // && binds tighter than ||. A binary-format schema with the default JSON content type is
        // therefore not a file, while any octet-stream, image, audio or video content type is.
        var isFile = isBinaryContent || isBinaryFormat && !isJson;

        var schemaInfo = bodyParameter.GetSchemaInfo();
        var isDate = schemaInfo?.GetSchemaType()?.GetKind() == SchemaKind.Date;
        var isUnion = schemaInfo?.GetSchemaType()?.GetKind() == SchemaKind.Union;
        // GetIsDeprecated also marks the body as an array, alongside the Array kind.
        var isArray = (schemaInfo?.GetIsDeprecated() ?? false) || schemaInfo?.GetSchemaType()?.GetKind() == SchemaKind.Array;

        var isObjectArray = false;
        if (isArray)
        {
            // The item schema comes from the array type info's options, else from ItemType.
            // isObjectArray stays false when neither is present.
            var itemSchema = schemaInfo?.GetSchemaType()?.GetArrayType()?.GetOptions() ?? schemaInfo?.ItemType;
            if (itemSchema != null)
            {
                isObjectArray = itemSchema.GetKind() == SchemaKind.Object;
            }
        }

        // An enum over string, integer, number or boolean counts as primitive, which also keeps it
        // out of type resolution below.
        var isPrimitive = schemaInfo?.GetSchemaType()?.GetKind() == SchemaKind.Primitive || IsPrimitiveEnum(schemaInfo?.GetSchemaType());
        // Primitives are named by their schema type's SourceName. Other bodies use the schema
        // info's name; either gives an empty string when missing.
        var content = GetBodyTypeName(bodyParameter, isPrimitive);

        ExtensionResult bodyType = null;
        // The body type stays null for files, primitives, bodies without schema info, or when no
        // writer resolves. A null writer adds nothing to the imports.
        if (schemaInfo != null && !isFile && !isPrimitive)
        {
            var writer = symbolResolver.ResolveReference(schemaInfo);
            if (writer != null)
            {
                if (writer.GetFormatter() != null)
                {
                    typeImports.Add(writer.GetFormatter());
                }
                bodyType = ConvertBodyType(bodyParameter, writer, typeImports);
            }
        }

        var propertyModel = new PropertyModel { Content = content };
        propertyModel.SetSchema(bodyType);
        propertyModel.SetIsRequired(bodyParameter.GetIsRequired());
        propertyModel.SetEncoding(bodyParameter.GetDescription() ?? string.Empty);
        propertyModel.ContentType = contentType;
        // HasFlags supplies this flag, and it is false when there is no schema info.
        propertyModel.SetIsCompressed(schemaInfo?.HasFlags() ?? false);
        propertyModel.SetIsEncrypted(isFile);
        // True for files and also for any multipart/form-data content type, even when the body is
        // not a file.
        propertyModel.SetIsBase64(isFile || contentType.Contains("multipart/form-data"));
        propertyModel.SetIsSigned(isDate);
        propertyModel.SetIsChunked(isUnion);
        propertyModel.SetIsStreamed(isPrimitive);
        propertyModel.SetIsMultipart(isArray);
        propertyModel.SetIsValidated(isObjectArray);
        return propertyModel;
    }

    /// <summary>
    /// Builds the type of a request body, handling arrays and dictionaries first.
    /// </summary>
    private ExtensionResult ConvertBodyType(HeaderSpec parameter, IScriptWriter writer, HashSet<TypeDescriptor> typeImports)
    {
        // Same steps as ConvertParameterType, applied to the body parameter, so a change to one
        // does not carry over to the other. The writer is non-null here because the caller checks
        // it.
        var schemaInfo = parameter.GetSchemaInfo();
        if (schemaInfo?.GetSchemaType() != null)
        {
            var schemaType = schemaInfo.GetSchemaType();
            if (schemaType.GetKind() == SchemaKind.Array
                || schemaType.GetKind() == SchemaKind.Dictionary
                || schemaType.GetArrayType() != null
                || schemaInfo.GetIsDeprecated())
            {
                try
                {
                    if (schemaInfo.GetIsDeprecated() && schemaType.GetKind() != SchemaKind.Array && schemaInfo.ItemType != null)
                    {
                        var arrayResult = BuildItemArray(schemaInfo.ItemType, contextStore.GetOrAddNode(schemaInfo.ItemType), typeImports);
                        if (arrayResult != null)
                        {
                            return arrayResult;
                        }
                    }

                    var typeName = pathParser.ResolveDataTypeName(definition, schemaType, out var typeWriter);
                    if (typeName != null)
                    {
                        ((ITypeRegistry<Definition>)definition).Build(
                            root => root.Configure(typeName, typeWriter ?? (w => { })),
                            out var namedResult);
                        return namedResult;
                    }
                }
                catch
                {
                }
            }
        }

        ((ITypeRegistry<Definition>)definition).Build(root =>
        {
            var formatter = writer.GetFormatter();
            if (formatter != null && !string.IsNullOrEmpty(writer.GetKey()))
            {
                root.Configure("$type", w => w.AddPlaceholder("$type", writer.GetKey(), new[] { formatter }));
                return;
            }
            if (writer.GetResolver() != null)
            {
                root.Configure("$type", w => w.AddPlaceholder("$type", writer.GetResolver()));
                return;
            }
            if (writer.GetPayloadType() != null)
            {
                root.Configure("$type", w => w.AddPlaceholder("$type", writer.GetPayloadType()));
                return;
            }
            if (!string.IsNullOrEmpty(writer.GetKey()))
            {
                var mappedName = typeMapper.GetTypeAlias(writer.GetKey()) ?? writer.GetKey();
                if (typeMapper.IsBuiltInTypeName(mappedName))
                {
                    root.Configure(mappedName, w => { });
                    return;
                }
                root.Configure("$type", w => w.AddPlaceholder("$type", mappedName, Array.Empty<TypeDescriptor>()));
                return;
            }
            root.Configure("$type", w => w.AddPlaceholder("$type", typeof(object)));
        }, out var result);
        return result;
    }

    /// <summary>
    /// Creates the return type model for an operation.
    /// </summary>
    private ResponseModel ConvertReturnType(
        ResponseResult openApiReturnType,
        HashSet<TypeDescriptor> typeImports,
        HashSet<string> unionTypeImports,
        HashSet<string> aliasTypeImports)
    {
        // These two flags go onto each model this method builds itself. The void model sets both
        // false, and models from requestBodyParser, componentParser or responseParser are returned
        // as they come.
        var isBinaryResponse = IsBinaryResponse(openApiReturnType);
        var isDateResponse = openApiReturnType?.GetSchema()?.GetSchemaType()?.GetKind() == SchemaKind.Date;

        // Unlike the parameter and body converters, failures in this branch are rethrown as
        // InvalidOperationException. The message carries the schema's name, kind and whether array
        // info exists, so one bad return type stops the whole ConvertOperations call.
        if (openApiReturnType?.GetSchema()?.GetSchemaType() != null)
        {
            var schemaType = openApiReturnType.GetSchema().GetSchemaType();
            if (schemaType.GetKind() == SchemaKind.Array
                || schemaType.GetKind() == SchemaKind.Dictionary
                || schemaType.GetArrayType() != null
                || openApiReturnType.GetSchema().GetIsDeprecated())
            {
                try
                {
                    // An array-flagged schema that is not of Array kind but has an item schema is
                    // built as an array of that item. When BuildItemArray returns null, the
                    // named-type path below is tried.
                    if (openApiReturnType.GetSchema().GetIsDeprecated() && schemaType.GetKind() != SchemaKind.Array && openApiReturnType.GetSchema().ItemType != null)
                    {
                        var itemSchema = openApiReturnType.GetSchema().ItemType;
                        var itemWriter = contextStore.GetOrAddNode(itemSchema);
                        var arrayResult = BuildItemArray(itemSchema, itemWriter, typeImports);
                        if (arrayResult != null)
                        {
                            var arrayModel = new ResponseModel();
                            arrayModel.SetTemplateType(arrayResult);
                            // The interface type is the item node's resolver, which is null when
                            // the array was built from a registered union.
                            arrayModel.SetInterfaceType(itemWriter.GetResolver());
                            // The type name prefers the item schema's SourceName, then the item
                            // node's key, then "void".
                            arrayModel.TypeName = itemSchema.SourceName ?? itemWriter.GetKey() ?? "void";
                            arrayModel.SetIsParams(true);
                            arrayModel.SetIsOptional(openApiReturnType.GetSchema().GetIsReadOnly() || openApiReturnType.GetIsFlagged());
                            arrayModel.SetIsVisible(true);
                            arrayModel.SetNamespaceName(openApiReturnType.GetSchema().GetComment() ?? string.Empty);
                            arrayModel.SetIsNullableRef(isBinaryResponse);
                            arrayModel.SetIsByRef(isDateResponse);
                            return arrayModel;
                        }
                    }

                    var typeName = pathParser.ResolveDataTypeName(definition, schemaType, out var typeWriter);
                    if (typeName != null)
                    {
                        ((ITypeRegistry<Definition>)definition).Build(
                            root => root.Configure(typeName, typeWriter ?? (w => { })),
                            out var namedResult);

                        // The item name is looked up only for array-flagged schemas, from Example,
                        // the item's SourceName, the array options' SourceName, then the array
                        // info's code, in that order.
                        string itemTypeName = null;
                        if (openApiReturnType.GetSchema()?.GetIsDeprecated() ?? false)
                        {
                            itemTypeName = openApiReturnType.GetSchema().Example
                                ?? openApiReturnType.GetSchema().ItemType?.SourceName
                                ?? schemaType.GetArrayType()?.GetOptions()?.SourceName
                                ?? schemaType.GetArrayType()?.GetCode();
                        }

                        // Array-flagged schemas use the item name or "object", and dictionaries
                        // use "Dictionary". Any other schema gets "void", because itemTypeName is
                        // always null there; for example, a plain Array-kind schema is named
                        // "void".
                        string namedTypeName;
                        if (openApiReturnType.GetSchema()?.GetIsDeprecated() ?? false)
                        {
                            namedTypeName = itemTypeName ?? "object";
                        }
                        else if (schemaType.GetKind() == SchemaKind.Dictionary)
                        {
                            namedTypeName = "Dictionary";
                        }
                        else
                        {
                            namedTypeName = itemTypeName ?? "void";
                        }

                        var namedModel = new ResponseModel();
                        namedModel.SetTemplateType(namedResult);
                        namedModel.SetIsOptional((openApiReturnType.GetSchema()?.GetIsReadOnly() ?? false) || openApiReturnType.GetIsFlagged());
                        namedModel.SetIsVisible(true);
                        namedModel.SetNamespaceName(openApiReturnType.GetSchema()?.GetComment() ?? string.Empty);
                        namedModel.SetIsNullableRef(isBinaryResponse);
                        namedModel.SetIsByRef(isDateResponse);
                        namedModel.SetIsParams(openApiReturnType.GetSchema()?.GetIsDeprecated() ?? false);
                        namedModel.TypeName = namedTypeName;
                        return namedModel;
                    }

                    // Tried only when the path parser gave no name. A non-null model from
                    // requestBodyParser is returned unchanged, without the flags set elsewhere in
                    // this method.
                    var parsedModel = requestBodyParser.Map(schemaType, openApiReturnType);
                    if (parsedModel != null)
                    {
                        return parsedModel;
                    }

                    // Last resort for array or dictionary schemas. The type name is chosen by the
                    // same rules as the named path above.
                    var createdType = settings.BuildTypeReference(definition, schemaType);

                    string createdItemTypeName = null;
                    if (openApiReturnType.GetSchema()?.GetIsDeprecated() ?? false)
                    {
                        createdItemTypeName = openApiReturnType.GetSchema().Example
                            ?? openApiReturnType.GetSchema().ItemType?.SourceName
                            ?? schemaType.GetArrayType()?.GetOptions()?.SourceName
                            ?? schemaType.GetArrayType()?.GetCode();
                    }

                    string createdTypeName;
                    if (openApiReturnType.GetSchema()?.GetIsDeprecated() ?? false)
                    {
                        createdTypeName = createdItemTypeName ?? "object";
                    }
                    else if (schemaType.GetKind() == SchemaKind.Dictionary)
                    {
                        createdTypeName = "Dictionary";
                    }
                    else
                    {
                        createdTypeName = createdItemTypeName ?? "void";
                    }

                    var createdModel = new ResponseModel();
                    createdModel.SetTemplateType(createdType);
                    createdModel.SetIsOptional((openApiReturnType.GetSchema()?.GetIsReadOnly() ?? false) || openApiReturnType.GetIsFlagged());
                    createdModel.SetIsVisible(true);
                    createdModel.SetNamespaceName(openApiReturnType.GetSchema()?.GetComment() ?? string.Empty);
                    createdModel.SetIsNullableRef(isBinaryResponse);
                    createdModel.SetIsByRef(isDateResponse);
                    createdModel.SetIsParams(openApiReturnType.GetSchema()?.GetIsDeprecated() ?? false);
                    createdModel.TypeName = createdTypeName;
                    return createdModel;
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException(
                        $"Failed to convert nested array/dictionary return type '{schemaType.SourceName}' to ITemplateType. Kind: {schemaType.GetKind()}, Has ArrayInfo: {schemaType.GetArrayType() != null}",
                        ex);
                }
            }
        }

        // A missing response, or a schema marked by GetIsNullable, gives a void model. This check
        // comes after the array branch, so an array or dictionary schema never reaches it.
        if (openApiReturnType == null || (openApiReturnType.GetSchema()?.GetIsNullable() ?? false))
        {
            ((ITypeRegistry<Definition>)definition).Build(
                root => root.Configure("$voidType", w => w.AddPlaceholder("$voidType", typeof(void))),
                out var voidResult);
            var voidModel = new ResponseModel();
            voidModel.SetTemplateType(voidResult);
            voidModel.SetIsOptional(false);
            voidModel.SetIsVisible(true);
            voidModel.SetIsNullableRef(false);
            voidModel.SetIsByRef(false);
            return voidModel;
        }

        var schema = openApiReturnType.GetSchema();
        // A union schema whose DisplayName is registered in unionMembersA uses the registered name
        // (Item1). Its descriptor (Item2) goes to the type imports and the name to the union
        // imports.
        if (schema?.GetSchemaType()?.GetKind() == SchemaKind.Union
            && !string.IsNullOrEmpty(schema.GetSchemaType().DisplayName)
            && contextStore.unionMembersA.TryGetValue(schema.GetSchemaType().DisplayName, out var unionType))
        {
            typeImports.Add(unionType.Item2);
            unionTypeImports.Add(unionType.Item1);
            ((ITypeRegistry<Definition>)definition).Build(
                root => root.Configure("$type", w => w.AddPlaceholder("$type", unionType.Item1, new[] { unionType.Item2 })),
                out var unionResult);

            // One case is made per composition entry, named by the entry's value. A union without
            // composition entries gets an empty case list.
            var unionCases = new List<UnionCase>();
            if (schema.GetSchemaType().GetComposition()?.GetEntries() != null)
            {
                foreach (var member in schema.GetSchemaType().GetComposition().GetEntries())
                {
                    var unionCase = new UnionCase();
                    unionCase.SetName(member.GetValue());
                    unionCases.Add(unionCase);
                }
            }

            var unionModel = new ResponseModel();
            unionModel.SetTemplateType(unionResult);
            unionModel.TypeName = unionType.Item1;
            unionModel.Parameters = unionCases;
            unionModel.SetIsOptional(schema.GetIsReadOnly() || openApiReturnType.GetIsFlagged());
            unionModel.SetIsVisible(true);
            unionModel.SetNamespaceName(schema.GetComment() ?? string.Empty);
            unionModel.SetIsNullableRef(isBinaryResponse);
            unionModel.SetIsByRef(isDateResponse);
            return unionModel;
        }

        // The component parser gets all three import sets, so it can add to them. The first of it
        // and responseParser to return a model wins.
        var componentModel = componentParser.BuildUnion(openApiReturnType, typeImports, unionTypeImports, aliasTypeImports);
        if (componentModel != null)
        {
            return componentModel;
        }

        var responseModel = responseParser.Convert(openApiReturnType);
        if (responseModel != null)
        {
            return responseModel;
        }

        // The same empty-writer test as for parameters decides between schema-based and
        // writer-based typing.
        var writer = symbolResolver.ResolveReference(schema);
        if (writer?.GetFormatter() != null)
        {
            typeImports.Add(writer.GetFormatter());
        }

        if (writer == null || writer.GetResolver() == null && writer.GetPayloadType() == null && string.IsNullOrEmpty(writer.GetKey()))
        {
            var (typeName, schemaRef, systemType, customValue) = ResolveTypeInfo(schema);
            if (customValue is TypeDescriptor descriptor)
            {
                typeImports.Add(descriptor);
            }
            // Unlike the parameter path, typeName also becomes "object" here, so the model's
            // TypeName reads "object" instead of "void".
            if (schemaRef == null && systemType == null && string.IsNullOrEmpty(typeName))
            {
                systemType = typeof(object);
                typeName = "object";
            }

            ((ITypeRegistry<Definition>)definition).Build(root =>
            {
                if (schemaRef != null)
                {
                    root.Configure("$type", w => w.AddPlaceholder("$type", schemaRef));
                    return;
                }
                if (systemType != null)
                {
                    root.Configure("$type", w => w.AddPlaceholder("$type", systemType));
                    return;
                }
                // No emptiness check is needed before the bare-name branch. If typeName were
                // empty, either a type reference would have returned earlier or systemType would
                // have been set above.
                if (customValue is TypeDescriptor importType)
                {
                    root.Configure("$type", w => w.AddPlaceholder("$type", typeName, new[] { importType }));
                    return;
                }
                root.Configure(typeName, w => { });
            }, out var typeInfoResult);

            var typeInfoModel = new ResponseModel();
            typeInfoModel.SetTemplateType(typeInfoResult);
            // Falls back to "void" when typeName is null. For example, a primitive string schema
            // resolves to typeof(string) with no name, so TypeName is "void".
            typeInfoModel.TypeName = typeName ?? "void";
            typeInfoModel.SetIsOptional(schema.GetIsReadOnly() || openApiReturnType.GetIsFlagged());
            typeInfoModel.SetIsVisible(true);
            typeInfoModel.SetNamespaceName(schema.GetComment() ?? string.Empty);
            typeInfoModel.SetIsNullableRef(isBinaryResponse);
            typeInfoModel.SetIsByRef(isDateResponse);
            typeInfoModel.SetIsParams(schema?.GetIsDeprecated() ?? false);
            return typeInfoModel;
        }

        ((ITypeRegistry<Definition>)definition).Build(root =>
        {
            // Same precedence as the parameter converter, except for the key-only case handled
            // below.
            var formatter = writer.GetFormatter();
            if (formatter != null && !string.IsNullOrEmpty(writer.GetKey()))
            {
                root.Configure("$type", w => w.AddPlaceholder("$type", writer.GetKey(), new[] { formatter }));
                return;
            }
            if (writer.GetResolver() != null)
            {
                root.Configure("$type", w => w.AddPlaceholder("$type", writer.GetResolver()));
                return;
            }
            if (writer.GetPayloadType() != null)
            {
                root.Configure("$type", w => w.AddPlaceholder("$type", writer.GetPayloadType()));
                return;
            }
            if (!string.IsNullOrEmpty(writer.GetKey()))
            {
                var targetName = typeMapper.GetTypeAlias(writer.GetKey()) ?? writer.GetKey();
                // The alias-mapped name is matched against the registered names (Item1) in both
                // union tables. A non-null Item2 signals a match, and that descriptor is imported,
                // preferring unionMembersA.
                var schemaMatch = contextStore.unionMembersA.FirstOrDefault(kvp => kvp.Value.Item1 == targetName);
                var aliasMatch = contextStore.unionMembersB.FirstOrDefault(kvp => kvp.Value.Item1 == targetName);
                var isUnionMember = schemaMatch.Value.Item2 != null || aliasMatch.Value.Item2 != null;
                if (schemaMatch.Value.Item2 != null)
                {
                    typeImports.Add(schemaMatch.Value.Item2);
                }
                else if (aliasMatch.Value.Item2 != null)
                {
                    typeImports.Add(aliasMatch.Value.Item2);
                }

                var isKnownType = typeMapper.IsBuiltInTypeName(targetName);
                // Only union members and built-in names are configured literally. Any other key
                // becomes object here, whereas the parameter and body converters would make a
                // placeholder of it.
                if (isUnionMember || isKnownType)
                {
                    root.Configure(targetName, w => { });
                    return;
                }
                root.Configure("$type", w => w.AddPlaceholder("$type", typeof(object)));
                return;
            }
            root.Configure("$type", w => w.AddPlaceholder("$type", typeof(object)));
        }, out var returnResult);

        // A writer whose payload type is object yields null, which becomes "void" below. Otherwise
        // the key, then DisplayName, then "void" is used.
        var returnTypeName = writer?.GetPayloadType() == typeof(object)
            ? null
            : writer?.GetKey() ?? writer?.DisplayName ?? "void";

        var returnModel = new ResponseModel();
        returnModel.SetTemplateType(returnResult);
        returnModel.SetInterfaceType(writer?.GetResolver());
        returnModel.TypeName = returnTypeName ?? "void";
        returnModel.SetIsOptional(schema.GetIsReadOnly() || openApiReturnType.GetIsFlagged());
        returnModel.SetIsVisible(true);
        returnModel.SetNamespaceName(schema.GetComment() ?? string.Empty);
        returnModel.SetIsNullableRef(isBinaryResponse);
        returnModel.SetIsByRef(isDateResponse);
        returnModel.SetIsParams(schema?.GetIsDeprecated() ?? false);
        return returnModel;
    }

    /// <summary>
    /// Builds the array of an array-flagged schema's item through the item node's resolver. A
    /// union's node has none: its array is written from the union's registered name, and the
    /// union-types file goes to the imports. Null when the item is neither.
    /// </summary>
    private ExtensionResult BuildItemArray(SchemaDefinition itemSchema, IScriptWriter itemWriter, HashSet<TypeDescriptor> typeImports)
    {
        // An item with a resolver is built through the context store's array type for that
        // resolver. Only when there is no resolver is the union table consulted.
        if (itemWriter?.GetResolver() != null)
        {
            var arrayType = contextStore.GetArrayType(definition, itemWriter.GetResolver());
            ((ITypeRegistry<Definition>)definition).Build(
                root => root.Configure("$arrayType", w => w.AddPlaceholder("$arrayType", (Builders.ITypeReference)arrayType)),
                out var arrayResult);
            return arrayResult;
        }

        // A union item must have a non-empty DisplayName registered in unionMembersA; anything
        // else returns null so callers try other paths.
        if (string.IsNullOrEmpty(itemSchema.DisplayName) || !contextStore.unionMembersA.TryGetValue(itemSchema.DisplayName, out var unionType))
        {
            return null;
        }

        // Only the descriptor is imported here. The union name is not added to unionTypeImports,
        // unlike the top-level union return in ConvertReturnType.
        typeImports.Add(unionType.Item2);
        ((ITypeRegistry<Definition>)definition).Build(
            root => root.Configure("Array<$type>", w => w.AddPlaceholder("$type", unionType.Item1, new[] { unionType.Item2 })),
            out var unionArrayResult);
        return unionArrayResult;
    }

    /// <summary>
    /// Resolves the type name, type reference, system type and import descriptor of a schema entry.
    /// </summary>
    private (string TypeName, Builders.ITypeReference SchemaRef, Type SystemType, object CustomValue) ResolveTypeInfo(ResponseEntry schema)
    {
        // Callers read the tuple in order of precedence: SchemaRef, SystemType, CustomValue as an
        // import with TypeName, then TypeName alone. All four null means nothing was found, which
        // callers turn into object.
        if (schema?.GetSchemaType() == null)
        {
            return (null, null, null, null);
        }

        var schemaType = schema.GetSchemaType();
        // A named type that is not a SchemaDefinition is returned directly as the type reference.
        // A named SchemaDefinition replaces the schema for the checks below.
        if (!string.IsNullOrEmpty(schemaType.DisplayName) && contextStore.typeByName.TryGetValue(schemaType.DisplayName, out var namedType))
        {
            if (!((object)namedType is SchemaDefinition namedSchema))
            {
                return (null, namedType, null, null);
            }
            schemaType = namedSchema;
        }

        // Any-kind schemas map to object before the node cache is consulted.
        if (schemaType.GetKind() == SchemaKind.Any)
        {
            return (null, null, typeof(object), null);
        }

        // A cached node with a formatter returns its name, resolver and formatter. A node with
        // only a resolver returns that resolver, and a node with neither falls through.
        if (contextStore.nodeCache.TryGetValue(schemaType, out var node))
        {
            if (node.GetFormatter() != null)
            {
                return (node.DisplayName, node.GetResolver(), null, node.GetFormatter());
            }
            if (node.GetResolver() != null)
            {
                return (null, node.GetResolver(), null, null);
            }
        }

        // Primitives return here even when GetPrimitiveType gives null, for example without a
        // format. That yields an all-null tuple, which callers default to object.
        if (schemaType.GetKind() == SchemaKind.Primitive)
        {
            var primitiveType = GetPrimitiveType(schemaType);
            return (null, null, primitiveType, null);
        }

        // For array-flagged schemas, Example is read as a type keyword, with "number" and
        // "integer" both mapping to int. The item lookup uses the original schema's ItemType, not
        // the named replacement above.
        if (schema.GetIsDeprecated() && !string.IsNullOrEmpty(schema.Example))
        {
            var exampleType = schema.Example switch
            {
                "string" => typeof(string),
                "number" => typeof(int),
                "integer" => typeof(int),
                "boolean" => typeof(bool),
                _ => null
            };
            if (exampleType != null)
            {
                return (null, null, exampleType, null);
            }
            if (schema.ItemType != null && contextStore.nodeCache.TryGetValue(schema.ItemType, out var itemNode))
            {
                return (null, itemNode.GetResolver(), null, itemNode.GetFormatter());
            }
            // An Example that is not a known keyword and has no cached item node is returned as a
            // literal type name.
            return (schema.Example, null, null, null);
        }

        // The comparison ignores case, so a schema named "Object" also maps to object.
        if (schema.GetName()?.ToLowerInvariant() == "object")
        {
            return (null, null, typeof(object), null);
        }

        return (null, null, null, null);
    }

    /// <summary>
    /// Maps a primitive schema to its system type.
    /// </summary>
    private Type GetPrimitiveType(SchemaDefinition schema)
    {
        // A primitive without a format gets no type, even when its SourceName is "string".
        if (schema.GetKind() != SchemaKind.Primitive || schema.GetFormat() == null)
        {
            return null;
        }

        // SourceName is compared without regard to case, but format names must match exactly. For
        // example, "integer" with format "int64" gives long, any other format gives int, and
        // "number" with "float" gives float, otherwise double.
        return schema.SourceName?.ToLowerInvariant() switch
        {
            "string" => typeof(string),
            "number" => schema.GetFormat().GetName() == "float" ? typeof(float) : typeof(double),
            "integer" => schema.GetFormat().GetName() == "int64" ? typeof(long) : typeof(int),
            "boolean" => typeof(bool),
            "object" => typeof(object),
            _ => null
        };
    }

    /// <summary>
    /// Maps where a parameter is sent to the model's parameter location.
    /// </summary>
    private ParameterLocation ToParameterLocation(HttpVerbKind location)
    {
        // A location outside these four is treated as a query parameter.
        return location switch
        {
            HttpVerbKind.Query => ParameterLocation.Query,
            HttpVerbKind.Path => ParameterLocation.Path,
            HttpVerbKind.Header => ParameterLocation.Header,
            HttpVerbKind.Body => ParameterLocation.Body,
            _ => ParameterLocation.Query
        };
    }

    /// <summary>
    /// Checks whether a resolved type refers to a generated model rather than a primitive, enum, date, union or array.
    /// </summary>
    private bool IsReferenceType(IScriptWriter writer, ResponseEntry schemaInfo)
    {
        // Anything with a payload type, a primitive, enum, date or union record, an alias to an
        // enum, or an array-flagged schema counts as not a reference. An alias to anything else
        // continues through the remaining checks.
        if (writer == null)
        {
            return false;
        }
        if (writer.GetPayloadType() != null)
        {
            return false;
        }
        if (writer.Record?.GetKind() == SchemaKind.Primitive)
        {
            return false;
        }
        if (writer.Record?.GetKind() == SchemaKind.Enum)
        {
            return false;
        }
        if (writer.Record?.GetKind() == SchemaKind.Alias)
        {
            if (writer.Record?.GetReference()?.GetMetadata()?.GetKind() == SchemaKind.Enum)
            {
                return false;
            }
        }
        if (writer.Record?.GetKind() == SchemaKind.Date)
        {
            return false;
        }
        if (writer.Record?.GetKind() == SchemaKind.Union)
        {
            return false;
        }
        // A writer whose Record is null passes all record checks, so it is a reference unless the
        // schema is array-flagged.
        if (schemaInfo?.GetIsDeprecated() == true)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Gets the method name to use for a specific operation, built from the HTTP method and the path.
    /// Path parameters are added as "By" followed by the parameter name.
    /// </summary>
    /// <param name="operation">The operation model.</param>
    /// <returns>The method name to use for this operation.</returns>
    private string GetMethodName(App.OpenApi.Filters.OperationItem operation)
    {
        // The verb is lower-cased, so a null or empty path gives just the verb, such as "post".
        var methodName = GetHttpMethodString(operation.GetMethodKind()).ToLowerInvariant();
        if (string.IsNullOrEmpty(operation.Path))
        {
            return methodName;
        }

        // Split the path into segments and filter out empty strings
        var segments = operation.Path.Trim('/').Split('/');
        var resultBuilder = new StringBuilder();

        resultBuilder.Append(methodName);
        // Process each non-empty segment
        foreach (var segment in segments)
        {
            if (!string.IsNullOrEmpty(segment))
            {
                // Check if segment is a parameter (surrounded by curly braces)
                string formattedSegment = segment.StartsWith("{") && segment.EndsWith("}")
                    // Format parameter names as "ByPascalCaseParameterName"
                    ? "By" + caseConverter.CapitalizeWord(segment.Trim(new[] { '{', '}' }))
                    // Format regular segments as PascalCase
                    : caseConverter.CapitalizeWord(segment);

                resultBuilder.Append(formattedSegment);
            }
        }
        return resultBuilder.ToString();
    }

    /// <summary>
    /// Gets the HTTP method name in PascalCase.
    /// </summary>
    /// <param name="method">The HTTP method from the OpenAPI operation.</param>
    /// <returns>The HTTP method name.</returns>
    private static string GetHttpMethodString(HttpMethod method)
    {
        // Callers change the case as needed: ConvertOperation upper-cases the result and
        // GetMethodName lower-cases it.
        return method switch
        {
            HttpMethod.Get => "Get",
            HttpMethod.Post => "Post",
            HttpMethod.Put => "Put",
            HttpMethod.Delete => "Delete",
            HttpMethod.Options => "Options",
            HttpMethod.Head => "Head",
            HttpMethod.Patch => "Patch",
            HttpMethod.Trace => "Trace",
            _ => "Get" // Default to GET if unknown
        };
    }

    /// <summary>
    /// Checks whether the response is a primitive with binary format.
    /// </summary>
    private static bool IsBinaryResponse(ResponseResult response)
    {
        // A missing response, schema or schema type is not binary. Only a primitive schema type
        // whose format is named exactly "binary" counts as binary.
        if (response?.GetSchema()?.GetSchemaType() == null)
        {
            return false;
        }

        var schemaType = response.GetSchema().GetSchemaType();
        if (schemaType.GetKind() == SchemaKind.Primitive)
        {
            if (schemaType.GetFormat()?.GetName() == "binary")
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks whether the schema is an enum over a primitive type.
    /// </summary>
    private static bool IsPrimitiveEnum(SchemaDefinition schema)
    {
        // A null schema fails the kind test and returns false, as does an enum without a
        // primitive.
        if (schema?.GetKind() != SchemaKind.Enum || schema.GetPrimitive() == null)
        {
            return false;
        }

        // The primitive's name is compared without regard to case against the four primitive
        // keywords.
        var typeName = schema.GetPrimitive().GetName()?.ToLowerInvariant();
        return typeName == "string" || typeName == "integer" || typeName == "number" || typeName == "boolean";
    }

    /// <summary>
    /// Removes trailing quote characters from a path.
    /// </summary>
    private static string TrimTrailingQuotes(string path)
    {
        // Null and empty paths become an empty string instead of null.
        if (string.IsNullOrEmpty(path))
        {
            return string.Empty;
        }
        // Removes any run of single and double quotes at the end only, so `/a'"` becomes `/a` and
        // leading quotes stay.
        return path.TrimEnd('"', '\'');
    }

    /// <summary>
    /// Gets the type name of the request body.
    /// </summary>
    private static string GetBodyTypeName(HeaderSpec parameter, bool isPrimitive)
    {
        // For primitives with a schema type, a null SourceName gives an empty string; it does not
        // fall back to the schema name.
        if (isPrimitive)
        {
            if (parameter.GetSchemaInfo()?.GetSchemaType() != null)
            {
                return parameter.GetSchemaInfo().GetSchemaType().SourceName ?? string.Empty;
            }
        }
        // Non-primitive bodies, and primitives without a schema type, use the schema info's name,
        // or an empty string when it is missing.
        return parameter.GetSchemaInfo()?.GetName() ?? string.Empty;
    }
}
