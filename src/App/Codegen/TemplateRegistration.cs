/*
 * Adapts a type-naming service and up to three optional type descriptors to the ITemplateAware
 * contract: Configure passes the operation and writer to the namer, both applicability checks
 * accept every operation, and ConfigureOptional feeds the supplied descriptors into a sink.
 */
#nullable enable
using System;

namespace App.Codegen
{
  internal class TemplateRegistration: App.Bootstrap.ITemplateAware
  {
    readonly App.Bootstrap.ITypeNamer _templateReferenceService;
    readonly App.Files.IOperationRegistry _dictionaryArrayRegistrationService;
    readonly Builders.TypeDescriptor? _firstDescriptor;
    readonly Builders.TypeDescriptor? _secondDescriptor;
    readonly Builders.TypeDescriptor? _thirdDescriptor;
    /// <summary>
    /// Both services are required and throw ArgumentNullException when null; each descriptor
    /// defaults to null, which keeps it out of ConfigureOptional.
    /// </summary>
    public TemplateRegistration(App.Bootstrap.ITypeNamer templateReferenceService,App.Files.IOperationRegistry dictionaryArrayRegistrationService,Builders.TypeDescriptor? firstDescriptor = default,Builders.TypeDescriptor? secondDescriptor = default,Builders.TypeDescriptor? thirdDescriptor = default)
    {
      _templateReferenceService = templateReferenceService ?? throw new ArgumentNullException(nameof(templateReferenceService));
      _dictionaryArrayRegistrationService = dictionaryArrayRegistrationService ?? throw new ArgumentNullException(nameof(dictionaryArrayRegistrationService));
      _firstDescriptor = firstDescriptor;
      _secondDescriptor = secondDescriptor;
      _thirdDescriptor = thirdDescriptor;
    }
    public void Configure(Abstractions.OperationModel operation,Builders.IValueWriter writer)
    {
      _templateReferenceService.NameOperationTypes(operation,writer);
    }
    /// <summary>
    /// Returns true for any operation without inspecting it, including a null one.
    /// </summary>
    public bool CanConfigure(Abstractions.OperationModel operation)
    {
      return true;
    }
    public bool IsApplicable(Abstractions.OperationModel operation)
    {
      return true;
    }
    /// <summary>
    /// Adds descriptors in first, second, third order and skips null ones, so with none supplied
    /// the sink receives nothing; the operation argument is not consulted.
    /// </summary>
    public void ConfigureOptional<T>(Abstractions.OperationModel operation,Builders.IFilterSink<T> sink)
    {
      if (_firstDescriptor != null)
      {
        sink.Add(_firstDescriptor);
      }
      if (_secondDescriptor != null)
      {
        sink.Add(_secondDescriptor);
      }
      if (_thirdDescriptor != null)
      {
        sink.Add(_thirdDescriptor);
      }
    }
  }
}
