/*
 * Declares image-list types: drawing style, image type, resource load options, an overlay index
 * range, resource type, and an internal struct that holds a filer.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;

namespace Elrevia.Vcl.ImgList
{
    public enum ImageListFlags : byte
    {
        Standard = 0
    }
    [StructLayout(LayoutKind.Auto)]
    struct ImageListFilerHolder
    {
        public TFiler Filer;
    }
    public enum TDrawingStyle : byte {
        dsFocus = 0,
        dsSelected = 1,
        dsNormal = 2,
        dsTransparent = 3
    }
    public enum TImageType : byte {
        itImage = 0,
        itMask = 1
    }
    public enum TLoadResource : byte {
        lrDefaultColor = 0,
        lrDefaultSize = 1,
        lrFromFile = 2,
        lrMap3DColors = 3,
        lrTransparent = 4,
        lrMonoChrome = 5
    }
    /// <summary>
    /// Each bit is 1 &lt;&lt; the matching TLoadResource ordinal, e.g. lrTransparent 4 becomes 16.
    /// </summary>
    [Serializable, Flags]
    public enum TLoadResources : byte
    {
        lrDefaultColor = 1,
        lrDefaultSize = 2,
        lrFromFile = 4,
        lrMap3DColors = 8,
        lrTransparent = 16,
        lrMonoChrome = 32
    }
    /// <summary>
    /// Marked as a subrange whose bounds 0 and 3 allow four overlay values.
    /// </summary>
    [TSubrange]
    public enum TOverlay : byte
    {
        MinValue = 0,
        MaxValue = 3
    }
    public enum TResType : byte {
        rtBitmap = 0,
        rtCursor = 1,
        rtIcon = 2
    }
}
