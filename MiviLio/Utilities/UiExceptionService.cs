/*
 * Forwards each reported exception to a replaceable handler delegate, and while no handler is set,
 * reported exceptions are ignored.
 */
using System;

namespace MiviLio.Utilities
{
    public class UiExceptionService : Services.IExceptionService
    {
        public UiExceptionService()
        {
        }

        public UiExceptionService(Action<Exception> handleMethod) : this()
        {
            HandleMethod = handleMethod;
        }

        public Action<Exception> HandleMethod { get; set; }

        public void HandleException(Exception ex)
        {
            HandleMethod?.Invoke(ex);
        }
    }
}
