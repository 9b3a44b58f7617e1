namespace PeldaRen.Entities.Shared
{
    /// <summary>
    /// Width and height of a picture in pixels.
    /// </summary>
    public class Proportion
    {
        public Proportion(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; set; }
        public int Height { get; set; }
    }
}
