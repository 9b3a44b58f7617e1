// Stand-in for Xamarin.Forms.Platform.Android.ElementChangedEventArgs<T>: the element a renderer
// had and the one it has now.
using System;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; private set; }

        public TElement NewElement { get; private set; }
    }
}
