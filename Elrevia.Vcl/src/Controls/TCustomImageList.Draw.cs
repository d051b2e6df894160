using Elrevia.Vcl.Graphics;

namespace Elrevia.Vcl.Controls
{
    public partial class TCustomImageList
    {
        /// <summary>Draws image Index at X, Y (the list keeps no images yet, so there is nothing to draw).</summary>
        public void Draw(TCanvas Canvas, int X, int Y, int Index, bool Enabled) { }
    }
}
