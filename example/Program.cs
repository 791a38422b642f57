using System;
using EvteNia.TypeScript.OpenApi.React;

// Generates the React client for the OpenAPI file and folder given as the two arguments.
if (args.Length != 2)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- <openapi file> <destination folder>");
    return 1;
}

OpenApiReactGeneration.Setup(args[0], args[1], options => options
        .WithReactOptions(react => react.WithTanStackQuery()))
    .Execute();
Console.WriteLine($"Wrote the client for {args[0]} to {args[1]}");
return 0;
