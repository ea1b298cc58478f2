using System;
using System.Collections.Generic;

namespace SSTArchitectureBase.ExtensionMethods
{
    public static class ExceptionExtensions
    {
        /// <summary>The messages of the exception and of all its inner exceptions, one a line.</summary>
        public static string GetAllMessages(this Exception exception)
        {
            var messages = new List<string>();
            for (var current = exception; current != null; current = current.InnerException)
                messages.Add(current.Message);
            return string.Join(Environment.NewLine, messages);
        }
    }
}
