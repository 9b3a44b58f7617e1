/*
 * Lets a view receive a floating action button's click with the usual event-handler arguments.
 */
using System;

namespace MiviLio.Views
{
    public interface IFloatingActionButtonController
    {
        void Click(object sender, EventArgs eventArgs);
    }
}
