/*
 * Defines the picture types. TGraphic is the abstract base: it reports size and emptiness, raises
 * OnChange when its content changes, and defines the clipboard load/save pair. TBitmap keeps a GDI
 * handle to a System.Drawing bitmap, created white on first use, and a logical width and height.
 * It draws through a TBitmapCanvas, whose memory DC must hold the current bitmap; SetImage keeps
 * the two in step whenever the handle changes. TMetafile and TIcon keep only a size. TPicture owns
 * one graphic, copies any graphic assigned to it through its class object's CreateInstance and
 * Assign, and passes the graphic's OnChange on as its own.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Types;
using SD = System.Drawing;

namespace Elrevia.Vcl.Graphics
{
    /// <summary>A picture of some kind (bitmap, metafile, icon): its size and its clipboard form.</summary>
    public abstract class TGraphic : MarshalByRefObject, IDisposable, IPersistentComponent
    {
        /// <summary>
        /// Raised by Changed with the graphic itself as sender. TPicture sets it to its own
        /// Changed, so edits to a held graphic reach the picture's listeners.
        /// </summary>
        public TNotifyEvent OnChange;
        protected internal bool Disposed_;

        /// <summary>
        /// Class object for TGraphic. The subclasses' holders set FClassParent to Instance, which
        /// links their class objects under this one.
        /// </summary>
        [ComVisible(false), CLSCompliant(false)]
        public class GraphicClass : DelphiClass
        {
            public static GraphicClass Instance;
            public GraphicClass() { FInstanceTypeHandle = typeof(TGraphic).TypeHandle; }
            static GraphicClass()
            {
                Instance = new GraphicClass();
                // Runs TGraphic's static constructor, so the Unit initialization it starts happens
                // before the class object is used.
                RuntimeHelpers.RunClassConstructor(typeof(TGraphic).TypeHandle);
            }
        }

        static TGraphic() { RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle); }

        public abstract bool Empty { get; }
        public abstract int Width { get; set; }
        public abstract int Height { get; set; }
        [Elrevia.Vcl.Windows.HPALETTE] public virtual uint Palette { get { return 0; } set { } }

        public abstract void LoadFromClipboardFormat(ushort AFormat, int AData, uint APalette);
        public abstract void SaveToClipboardFormat(ref ushort AFormat, ref int AData, ref uint APalette);

        /// <summary>
        /// The Sender argument is ignored. OnChange always receives this graphic, and nothing is
        /// raised when no handler is set.
        /// </summary>
        protected internal virtual void Changed(object Sender) { if (OnChange != null) OnChange(this); }

        public static string ClassName(GraphicClass Self) { return TObjectHelper.ClassName(Self); }
        public static bool InheritsFrom(GraphicClass Self, DelphiClass AClass) { return TObjectHelper.InheritsFrom(Self, AClass); }

        public virtual void Assign(MarshalByRefObject Source) { TPersistentHelper.Assign(this, Source); }
        protected internal virtual void AssignTo(MarshalByRefObject Dest) { TPersistentHelper.AssignTo(this, Dest); }
        void IPersistentComponent.AssignTo(MarshalByRefObject Dest) { AssignTo(Dest); }
        void IPersistentComponent.DefineProperties(TFiler Filer) { }
        MarshalByRefObject IPersistentComponent.GetOwner() { return null; }
        public virtual string GetNamePath() { return TPersistentHelper.GetNamePath(this); }
        public virtual IDesignerNotify GetRootDesigner() { return null; }

        public virtual void Dispose() { Disposed_ = true; }
        public void Free() { TObjectHelper.Free(this); }

        /// <summary>
        /// Returns the exception rather than throwing it, so callers write "throw UnknownFormat()".
        /// </summary>
        internal static Exception UnknownFormat()
        {
            return new Exception(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SUnknownClipboardFormat"));
        }
    }

    /// <summary>The canvas of a bitmap: a memory DC with the bitmap selected.</summary>
    public class TBitmapCanvas : TCanvas
    {
        internal TBitmap FBitmap;

        public TBitmapCanvas(TBitmap ABitmap) { FBitmap = ABitmap; }

        /// <summary>
        /// Reading FBitmap.Handle creates the white bitmap if there is none yet. The bitmap is
        /// selected before the DC is stored, and assigning Handle goes through SetHandle while
        /// FHandle is still 0, so no deselection happens here.
        /// </summary>
        protected internal override void CreateHandle()
        {
            uint DC = Elrevia.Vcl.Windows.Unit.CreateCompatibleDC(0);
            Elrevia.Vcl.Windows.Unit.SelectObject(DC, FBitmap.Handle);
            Handle = DC;
        }

        /// <summary>
        /// SetHandle(0) runs DeselectHandles while the DC still exists, and only then is the DC
        /// deleted. A canvas that never had a DC returns at once.
        /// </summary>
        internal void FreeContext()
        {
            uint DC = FHandle;
            if (DC == 0) return;
            SetHandle(0);
            Elrevia.Vcl.Windows.Unit.DeleteDC(DC);
        }
    }

    /// <summary>
    /// A bitmap: a GDI bitmap of the stand-in (a System.Drawing bitmap), made white at its size
    /// when first used. A new size keeps the picture at the top left.
    /// </summary>
    public class TBitmap : TGraphic
    {
        /// <summary>
        /// FHandle 0 means no GDI bitmap exists yet. FWidth and FHeight are the logical size, which
        /// may be 0 even though a real bitmap is always at least 1x1.
        /// </summary>
        internal uint FHandle;
        internal int FWidth, FHeight;
        internal TBitmapCanvas FCanvas;

        [ComVisible(false), CLSCompliant(false)]
        public class BitmapClassHolder : TGraphic.GraphicClass
        {
            public static BitmapClassHolder BitmapClass;
            public BitmapClassHolder() { FInstanceTypeHandle = typeof(TBitmap).TypeHandle; FClassParent = TGraphic.GraphicClass.Instance; }
            static BitmapClassHolder()
            {
                BitmapClass = new BitmapClassHolder();
                RuntimeHelpers.RunClassConstructor(typeof(TBitmap).TypeHandle);
            }
            public override object CreateInstance() { return new TBitmap(); }
        }

        static TBitmap() { RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle); }

        public TBitmap() { }

        [Elrevia.Vcl.Windows.HPALETTE] public override uint Palette { get { return 0; } set { } }

        public override bool Empty { get { return FWidth == 0 || FHeight == 0; } }

        /// <summary>
        /// Null when the handle does not refer to a System.Drawing bitmap. Reading it creates the
        /// bitmap if none exists yet.
        /// </summary>
        internal SD.Bitmap Image { get { return Elrevia.Vcl.Windows.Unit.GdiObject(Handle) as SD.Bitmap; } }

        /// <summary>The GDI bitmap; setting one makes the bitmap take it over.</summary>
        public uint Handle
        {
            get
            {
                // The size is clamped to at least 1 because a System.Drawing bitmap cannot have a
                // zero dimension. Example: a logical size of 0x10 creates a 1x10 bitmap, while
                // Width stays 0 and Empty stays true.
                if (FHandle == 0)
                {
                    SD.Bitmap B = new SD.Bitmap(global::System.Math.Max(FWidth, 1), global::System.Math.Max(FHeight, 1));
                    using (SD.Graphics G = SD.Graphics.FromImage(B)) G.Clear(SD.Color.White);
                    FHandle = Elrevia.Vcl.Windows.Unit.AddGdiObject(B);
                }
                return FHandle;
            }
            // The bitmap takes ownership of the handle: SetImage deletes the previous one, and
            // Changed is raised afterwards.
            set { SetImage(value); Changed(this); }
        }

        /// <summary>Takes the GDI bitmap H as the picture, selecting it into the canvas's DC in place of the old one.</summary>
        internal void SetImage(uint H)
        {
            // The old handle is kept until the new one has replaced it in the canvas DC, then
            // deleted.
            uint Old = FHandle;
            SD.Bitmap B = Elrevia.Vcl.Windows.Unit.GdiObject(H) as SD.Bitmap;
            FHandle = H;
            // The size comes from the new bitmap. A zero handle, or one that is not a bitmap,
            // gives 0x0.
            FWidth = H == 0 || B == null ? 0 : B.Width;
            FHeight = H == 0 || B == null ? 0 : B.Height;
            // Goes through the Handle getter. When H is 0, that getter creates a fresh white
            // bitmap at least 1x1, so a live canvas DC still has a bitmap selected.
            if (FCanvas != null && FCanvas.FHandle != 0) Elrevia.Vcl.Windows.Unit.SelectObject(FCanvas.FHandle, Handle);
            // Assigning the handle already held does not delete it.
            if (Old != 0 && Old != H) Elrevia.Vcl.Windows.Unit.DeleteObject(Old);
        }

        internal void SetSize(int AWidth, int AHeight)
        {
            // An unchanged size returns without raising Changed.
            if (AWidth == FWidth && AHeight == FHeight) return;
            // With no bitmap yet, only the logical size is recorded. The Handle getter uses it
            // later, when it creates the bitmap.
            if (FHandle == 0) { FWidth = AWidth; FHeight = AHeight; Changed(this); return; }
            // The old image is read before SetImage deletes its handle, because its pixels are
            // still needed.
            SD.Bitmap Old = Image;
            SD.Bitmap B = new SD.Bitmap(global::System.Math.Max(AWidth, 1), global::System.Math.Max(AHeight, 1));
            using (SD.Graphics G = SD.Graphics.FromImage(B))
            {
                G.Clear(SD.Color.White);
                // The old pixels stay at the origin. Going from 10x10 to 20x15 keeps them in the
                // top-left 10x10 with the rest white; shrinking crops the right and bottom.
                if (Old != null) G.DrawImageUnscaled(Old, 0, 0);
            }
            // SetImage sets the size from B, which is at least 1x1. The next two lines restore the
            // requested size, so a request of 0 still reads as 0.
            SetImage(Elrevia.Vcl.Windows.Unit.AddGdiObject(B));
            FWidth = AWidth;
            FHeight = AHeight;
            Changed(this);
        }

        public override int Width { get { return FWidth; } set { SetSize(value, FHeight); } }
        public override int Height { get { return FHeight; } set { SetSize(FWidth, value); } }

        /// <summary>
        /// Created on first access and kept. Its DC is made only when a drawing call asks for the
        /// handle.
        /// </summary>
        public TCanvas Canvas
        {
            get
            {
                if (FCanvas == null) FCanvas = new TBitmapCanvas(this);
                return FCanvas;
            }
        }

        /// <summary>
        /// new SD.Bitmap(Source) copies the pixels, so the caller keeps its own image. A null
        /// source gives a 1x1 bitmap with logical size 0x0, which reads as Empty.
        /// </summary>
        internal void CopyFrom(SD.Image Source)
        {
            SD.Bitmap B = Source == null ? new SD.Bitmap(1, 1) : new SD.Bitmap(Source);
            SetImage(Elrevia.Vcl.Windows.Unit.AddGdiObject(B));
            if (Source == null) { FWidth = 0; FHeight = 0; }
            Changed(this);
        }

        /// <summary>
        /// The bitmap resource ResName of the assembly's resources BaseName. Missing art gives a
        /// blank 16x16 placeholder.
        /// </summary>
        public void LoadFromResourceName(string ResName, string BaseName, Assembly AAssembly, CultureInfo Culture)
        {
            SD.Image Found = null;
            // Only a missing manifest is caught; other exceptions propagate. A resource that is
            // not an image becomes null through "as".
            try { Found = new ResourceManager(BaseName, AAssembly).GetObject(ResName, Culture) as SD.Image; }
            catch (MissingManifestResourceException) { }
            if (Found == null)
            {
                // A missing or non-image resource becomes a white 16x16 bitmap, so the load always
                // ends with a picture.
                SD.Bitmap Blank = new SD.Bitmap(16, 16);
                using (SD.Graphics G = SD.Graphics.FromImage(Blank)) G.Clear(SD.Color.White);
                Found = Blank;
            }
            CopyFrom(Found);
        }

        /// <summary>CF_BITMAP: the data is a GDI bitmap handle.</summary>
        public override void LoadFromClipboardFormat(ushort AFormat, int AData, uint APalette)
        {
            // Only format 2 is read, with AData taken as a GDI handle. Any other format, or a
            // handle that is not an image, throws. CopyFrom copies the pixels, so the caller's
            // handle is left alone.
            SD.Image Source = AFormat == 2 ? Elrevia.Vcl.Windows.Unit.GdiObject((uint)AData) as SD.Image : null;
            if (Source == null) throw UnknownFormat();
            CopyFrom(Source);
        }

        /// <summary>Gives a copy of the bitmap as CF_BITMAP (the clipboard owns the copy).</summary>
        public override void SaveToClipboardFormat(ref ushort AFormat, ref int AData, ref uint APalette)
        {
            AFormat = 2;
            // The copy is registered as a new GDI object, separate from this bitmap's own handle.
            // Reading Image first creates the bitmap if none exists yet.
            AData = (int)Elrevia.Vcl.Windows.Unit.AddGdiObject(new SD.Bitmap(Image));
            APalette = 0;
        }

        public override void Assign(MarshalByRefObject Source)
        {
            // Sources that are not bitmaps go to TPersistentHelper.Assign.
            TBitmap B = Source as TBitmap;
            if (B == null) { base.Assign(Source); return; }
            // A source with no GDI bitmap gives only its logical size. This bitmap drops its
            // image, and the Handle getter later creates a white one at that size. Otherwise the
            // pixels are copied.
            if (B.FHandle == 0) { SetImage(0); FWidth = B.FWidth; FHeight = B.FHeight; Changed(this); }
            else CopyFrom(B.Image);
        }

        public override void Dispose()
        {
            if (Disposed_) return;
            // The canvas DC is deleted and the canvas cleared first. SetImage(0) then finds no
            // canvas, creates no replacement bitmap, and just deletes the handle.
            if (FCanvas != null) { FCanvas.FreeContext(); FCanvas.Free(); FCanvas = null; }
            SetImage(0);
            base.Dispose();
        }
    }

    /// <summary>
    /// A metafile. The stand-in's GDI has no metafiles, so a metafile keeps only its size and no
    /// clipboard format can be read into it.
    /// </summary>
    public class TMetafile : TGraphic
    {
        /// <summary>
        /// Only a size is stored. Empty is always true, and both clipboard methods throw.
        /// </summary>
        internal int FWidth, FHeight;

        [ComVisible(false), CLSCompliant(false)]
        public class MetafileClassHolder : TGraphic.GraphicClass
        {
            public static MetafileClassHolder MetafileClass;
            public MetafileClassHolder() { FInstanceTypeHandle = typeof(TMetafile).TypeHandle; FClassParent = TGraphic.GraphicClass.Instance; }
            static MetafileClassHolder()
            {
                MetafileClass = new MetafileClassHolder();
                RuntimeHelpers.RunClassConstructor(typeof(TMetafile).TypeHandle);
            }
            public override object CreateInstance() { return new TMetafile(); }
        }

        public override bool Empty { get { return true; } }
        /// <summary>
        /// Unlike TIcon's size setters, these raise Changed.
        /// </summary>
        public override int Width { get { return FWidth; } set { FWidth = value; Changed(this); } }
        public override int Height { get { return FHeight; } set { FHeight = value; Changed(this); } }
        public override void LoadFromClipboardFormat(ushort AFormat, int AData, uint APalette) { throw UnknownFormat(); }
        public override void SaveToClipboardFormat(ref ushort AFormat, ref int AData, ref uint APalette) { throw UnknownFormat(); }
    }

    /// <summary>An icon: its size only (the stand-in has no icon resources); icons have no clipboard format.</summary>
    public class TIcon : TGraphic
    {
        /// <summary>
        /// A new icon reports 32x32, and its size setters raise no change event.
        /// </summary>
        internal int FWidth = 32, FHeight = 32;

        [ComVisible(false), CLSCompliant(false)]
        public class IconClassHolder : TGraphic.GraphicClass
        {
            public static IconClassHolder IconClass;
            public IconClassHolder() { FInstanceTypeHandle = typeof(TIcon).TypeHandle; FClassParent = TGraphic.GraphicClass.Instance; }
            static IconClassHolder()
            {
                IconClass = new IconClassHolder();
                RuntimeHelpers.RunClassConstructor(typeof(TIcon).TypeHandle);
            }
            public override object CreateInstance() { return new TIcon(); }
        }

        public override bool Empty { get { return true; } }
        public override int Width { get { return FWidth; } set { FWidth = value; } }
        public override int Height { get { return FHeight; } set { FHeight = value; } }
        public override void LoadFromClipboardFormat(ushort AFormat, int AData, uint APalette) { throw UnknownFormat(); }
        public override void SaveToClipboardFormat(ref ushort AFormat, ref int AData, ref uint APalette) { throw UnknownFormat(); }
    }

    /// <summary>Holds one graphic of any kind.</summary>
    public class TPicture : MarshalByRefObject, IDisposable, IPersistentComponent
    {
        /// <summary>
        /// Owned by the picture: it is freed when replaced and when the picture is disposed.
        /// </summary>
        internal TGraphic FGraphic;
        public TNotifyEvent OnChange;
        protected internal bool Disposed_;

        /// <summary>
        /// Class object for TPicture. Its static bbs instance is what LoadFromClipboardFormat
        /// passes to SupportsClipboardFormat.
        /// </summary>
        [ComVisible(false), CLSCompliant(false)]
        public class to : DelphiClass
        {
            public static to bbs;
            public to() { FInstanceTypeHandle = typeof(TPicture).TypeHandle; }
            static to()
            {
                bbs = new to();
                RuntimeHelpers.RunClassConstructor(typeof(TPicture).TypeHandle);
            }
            public override object CreateInstance() { return new TPicture(); }
        }

        static TPicture() { RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle); }

        public TGraphic Graphic
        {
            get { return FGraphic; }
            set
            {
                // Assigning the held graphic does nothing. Any other graphic is copied: a new
                // instance of its own class is made through its class object and filled with
                // Assign, so the caller keeps the original.
                if (value == FGraphic) return;
                TGraphic New = null;
                if (value != null)
                {
                    New = (TGraphic)TObjectHelper.ClassType(value).CreateInstance();
                    New.Assign(value);
                }
                SetGraphic(New);
            }
        }

        /// <summary>
        /// Takes New without copying it and frees the previous graphic first. It hooks New's
        /// OnChange and raises Changed even when New is null.
        /// </summary>
        internal void SetGraphic(TGraphic New)
        {
            if (FGraphic != null) FGraphic.Free();
            FGraphic = New;
            if (New != null) New.OnChange = Changed;
            Changed(this);
        }

        /// <summary>The graphic as a bitmap; a picture holding none (or another kind) gets an empty bitmap.</summary>
        public TBitmap Bitmap
        {
            get
            {
                // Any held graphic that is not a bitmap, such as a TIcon, is freed and replaced by
                // an empty bitmap.
                if (!(FGraphic is TBitmap)) SetGraphic(new TBitmap());
                return (TBitmap)FGraphic;
            }
            // Goes through Graphic, so the picture stores a copy of the given bitmap.
            set { Graphic = value; }
        }

        /// <summary>
        /// Both size properties read 0 when the picture holds no graphic.
        /// </summary>
        public int Width { get { return FGraphic == null ? 0 : FGraphic.Width; } }
        public int Height { get { return FGraphic == null ? 0 : FGraphic.Height; } }

        protected internal virtual void Changed(object Sender) { if (OnChange != null) OnChange(this); }

        /// <summary>Only bitmaps (CF_BITMAP) can be had from the stand-in's clipboard.</summary>
        public static bool SupportsClipboardFormat(to Self, ushort AFormat) { return AFormat == 2; }

        /// <summary>
        /// The format is checked before anything changes. If loading throws, the temporary bitmap
        /// is freed and the current graphic stays in place.
        /// </summary>
        public void LoadFromClipboardFormat(ushort AFormat, int AData, uint APalette)
        {
            if (!SupportsClipboardFormat(to.bbs, AFormat)) throw TGraphic.UnknownFormat();
            TBitmap B = new TBitmap();
            try { B.LoadFromClipboardFormat(AFormat, AData, APalette); }
            catch { B.Free(); throw; }
            SetGraphic(B);
        }

        public void SaveToClipboardFormat(ref ushort AFormat, ref int AData, ref uint APalette)
        {
            // With no graphic, the ref arguments are left unchanged.
            if (FGraphic != null) FGraphic.SaveToClipboardFormat(ref AFormat, ref AData, ref APalette);
        }

        public virtual void Assign(MarshalByRefObject Source)
        {
            // A null source clears the picture. A picture or graphic source is copied through
            // Graphic, and anything else goes to TPersistentHelper.Assign.
            if (Source == null) SetGraphic(null);
            else if (Source is TPicture) Graphic = ((TPicture)Source).Graphic;
            else if (Source is TGraphic) Graphic = (TGraphic)Source;
            else TPersistentHelper.Assign(this, Source);
        }

        protected internal virtual void AssignTo(MarshalByRefObject Dest)
        {
            // A graphic target receives this picture's graphic through its own Assign. Any other
            // target, or an empty picture, goes to TPersistentHelper.AssignTo.
            if (FGraphic != null && Dest is TGraphic) ((TGraphic)Dest).Assign(FGraphic);
            else TPersistentHelper.AssignTo(this, Dest);
        }
        void IPersistentComponent.AssignTo(MarshalByRefObject Dest) { AssignTo(Dest); }
        void IPersistentComponent.DefineProperties(TFiler Filer) { }
        MarshalByRefObject IPersistentComponent.GetOwner() { return null; }
        public virtual string GetNamePath() { return TPersistentHelper.GetNamePath(this); }
        public virtual IDesignerNotify GetRootDesigner() { return null; }

        public virtual void Dispose()
        {
            // Repeated calls return here, so the graphic is freed only once.
            if (Disposed_) return;
            Disposed_ = true;
            if (FGraphic != null) FGraphic.Free();
            FGraphic = null;
        }

        public void Free() { TObjectHelper.Free(this); }
    }

    /// <summary>One entry of the file formats list: an extension, its description and graphic class.</summary>
    internal class TFileFormat
    {
        public string Extension;
        public string Description;
        public int DescResID;
        public TGraphic.GraphicClass GraphicClass;
        public void Free() { }
    }
}
