/*
 * Builds an OperationModel and turns the operations found in the context's routes into generated
 * TypeScript. The model is registered in the service registry both as OperationModel and as
 * ModelMetadata. RegisterServices creates the emitter and the descriptor list. BuildGroups then
 * groups the descriptors by class prefix and hands them, with the service provider, resource
 * namespaces and emitter, to a CodeAssembler.
 */
using System.Collections.Generic;
using System.Linq;

namespace OperationGrouping
{
	internal class OperationGroupBuilder : OperationBuilderBase<OperationModel>
	{
		public OperationGroupBuilder()
		{
			Builders = new List<OperationDescriptor>();
		}

		protected override OperationModel CreateModel()
		{
			return new OperationModel();
		}

		protected override void ConfigureRegistry(ServiceRegistry registry, OperationModel model)
		{
			registry.Register<MappingDefinition, MappingTarget>();
			registry.RegisterInstance<OperationModel>(model);
			registry.RegisterInstance<ModelMetadata>(model);
			registry.Register<TypeConverterKey, ConverterFactory>();
		}

		protected override void RegisterServices(BuildContext context)
		{
			modelSource = new ModelSource();
			GetRegistry().Resolve<ModelResolver>();
			emitter = new TypeScriptEmitter(modelSource);
			// Anything resolving EmitOutput from the registry gets this same emitter instance.
			GetRegistry().RegisterInstance<EmitOutput>(emitter);
			FindOperations(context.GetRoutes());
		}

		private void FindOperations(List<RouteEntry> routes)
		{
			var extractor = GetRegistry().Resolve<OperationExtractor>();
			Builders = extractor.Extract(routes).ToList();
		}

		protected override void BuildGroups(BuildContext context)
		{
			// With no descriptors, no writers are built and the assembler never runs.
			if (Builders == null || !Builders.Any())
			{
				return;
			}
			var classWriter = new ClassWriter();
			var enumWriter = new EnumWriter();
			var interfaceWriter = new InterfaceWriter();
			// The interface writer is shared with the function generator.
			var classGenerator = new ClassGenerator(classWriter, enumWriter, interfaceWriter);
			var moduleWriter = new ModuleWriter();
			var functionWriter = new FunctionWriter();
			var functionGenerator = new FunctionGenerator(moduleWriter, functionWriter, interfaceWriter);
			var importGenerator = new ImportGenerator();
			var constWriter = new ConstWriter();
			var constGenerator = new ConstGenerator(constWriter);
			var pathGenerator = new PathGenerator();
			var unionGenerator = new UnionGenerator();
			var assembler = new CodeAssembler(classGenerator, functionGenerator, importGenerator, enumWriter, constWriter, constGenerator, classWriter, pathGenerator, unionGenerator);
			// A null prefix falls into "Default", so prefixes "Users", null, "Users" give Users
			// with two items and Default with one.
			var groups = Builders.GroupBy(e => e.GetClassPrefix() ?? "Default");
			assembler.Assemble(GetServiceProvider(), groups.ToDictionary((c) => c.Key, (d) => d.ToList()), GetResourceNamespaces(), emitter);
		}

		public List<OperationDescriptor> GetOperations()
		{
			// Returns the live list, not a copy.
			return Builders;
		}

		public EmitOutput GetEmitOutput()
		{
			return emitter;
		}

		private List<OperationDescriptor> Builders;

		private ModelSource modelSource;

		private TypeScriptEmitter emitter;
	}
}
