// Stand-in for Android.Content.Res.ColorStateList: a colour per view state.
namespace Android.Content.Res
{
    /// <summary>Here the one colour every state has.</summary>
    public class ColorStateList : Java.Lang.Object
    {
        private ColorStateList(Android.Graphics.Color color)
        {
            DefaultColor = color.ToArgb();
        }

        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(color);

        public int DefaultColor { get; }
    }
}
