// Stand-in for the Android platform's IVisualElementRenderer, as the presenter and the screen use it.
using System;

namespace Xamarin.Forms.Platform.Android
{
    internal interface IRenderer : IDisposable
    {
        void SetElement(VisualElement element);

        /// <summary>Touches the native view: the first view of its tree that takes a click.</summary>
        bool Click();

        /// <summary>What the screen shows of the native view's state; null for nothing.</summary>
        string State { get; }
    }
}
