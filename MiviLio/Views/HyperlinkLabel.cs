/*
 * A Label subclass that adds no members, so it behaves as a plain Label.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiviLio.Views
{
    public class HyperlinkLabel:Label
    {
    
    }
}
