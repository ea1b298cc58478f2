/*
 * Binds a value as a string, trimming it unless it is null, empty or whitespace, which are
 * returned unchanged.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb
{
    public class TrimStringModelBinder : IModelBinder
    {
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            // Validation applies only if both the controller and the model metadata enable it.
            bool validateRequest = controllerContext.Controller.ValidateRequest && bindingContext.ModelMetadata.RequestValidationEnabled;
            IUnvalidatedValueProvider unvalidatedValueProvider = bindingContext.ValueProvider as IUnvalidatedValueProvider;
            // An unvalidated provider is told to skip validation when it is off.
            ValueProviderResult valueResult = unvalidatedValueProvider != null ? unvalidatedValueProvider.GetValue(bindingContext.ModelName, !validateRequest) : bindingContext.ValueProvider.GetValue(bindingContext.ModelName);

            string str = valueResult?.AttemptedValue;
            // "  ab " becomes "ab", while "   " is returned as is.
            return string.IsNullOrWhiteSpace(str) ? str : str.Trim();
        }
    }
}
