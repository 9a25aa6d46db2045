// Stand-in for the Rotativa.AspNetCore package, which is not served here: only the options that
// ReportsController sets.
namespace Rotativa.AspNetCore.Options
{
    public enum Size
    {
        A4
    }

    public enum Orientation
    {
        Portrait,
        Landscape
    }

    /// <summary>
    /// Page margins in millimetres.
    /// </summary>
    public class Margins
    {
        public Margins(int top, int right, int bottom, int left)
        {
            Top = top;
            Right = right;
            Bottom = bottom;
            Left = left;
        }

        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }
        public int Left { get; set; }
    }
}
