/*
 * Pairs a code item with a handler taken from the configuration at construction. The model is
 * fixed once set, while the handler can be replaced later through SetHandler.
 */
using App.Extensions;
using App.OpenApi.Filters;
using App.OpenApi.Models;
using Builders;
namespace App.PropertyTracking
{
    internal class ViewModelBinder : TypeDescriptor
    {
        private readonly CodeItem model;
        private ExtractedItem handler;

        public ViewModelBinder(CodeItem model, ConfigurationBuilder configuration)
        {
            this.model = model;
            // Goes through SetHandler so the constructor and later updates store the handler the
            // same way.
            SetHandler((ExtractedItem)configuration);
        }

        public CodeItem GetModel()
        {
            return model;
        }

        public ExtractedItem GetHandler()
        {
            return handler;
        }

        public void SetHandler(ExtractedItem value)
        {
            handler = value;
        }
    }
}
