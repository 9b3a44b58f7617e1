/*
 * Single entry point that receives caught exceptions so they can be handled.
 */
using System;

namespace MiviLio.Services
{
    public interface IExceptionService
    {
        void HandleException(Exception ex);
    }
}
