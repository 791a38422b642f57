/*
 * Creates constructor template data for a type; the result may be null.
 */
using System;

namespace App.Extensions
{
    internal interface IConstructorTemplateFactory
    {
        ConstructorTemplateData? CreateTemplate(Type type);
    }
}
