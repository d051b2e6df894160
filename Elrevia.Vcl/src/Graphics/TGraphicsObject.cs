using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Windows;

namespace Elrevia.Vcl.Graphics
{
    /// <summary>
    /// A font, pen or brush: its properties, and the GDI object made from them when Handle is
    /// first asked for (made anew after a change). OnChange tells the owner of every change.
    /// </summary>
    public class TGraphicsObject : MarshalByRefObject, IDisposable, IPersistentComponent
    {
        internal uint FHandle;
        internal bool FOwnsHandle;
        public TNotifyEvent OnChange;
        protected internal bool Disposed_;

        static TGraphicsObject() { RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle); }

        protected internal virtual uint CreateHandle() { return 0; }

        /// <summary>False when the handles CreateHandle gives are shared with other objects (fonts).</summary>
        protected internal virtual bool OwnsCreatedHandle { get { return true; } }

        /// <summary>The GDI object; setting one makes the object use it (the object does not delete it).</summary>
        public uint Handle
        {
            get
            {
                if (FHandle == 0) { FHandle = CreateHandle(); FOwnsHandle = OwnsCreatedHandle; }
                return FHandle;
            }
            set
            {
                ReleaseHandle();
                FHandle = value;
                FOwnsHandle = false;
                Changed();
            }
        }

        internal void ReleaseHandle()
        {
            if (FHandle != 0 && FOwnsHandle) Elrevia.Vcl.Windows.Unit.DeleteObject(FHandle);
            FHandle = 0;
        }

        /// <summary>A property changed: the GDI object is made anew and the owner is told.</summary>
        protected internal void Changed()
        {
            if (OnChange != null) OnChange(this);
        }

        protected internal void PropertyChanged()
        {
            ReleaseHandle();
            Changed();
        }

        public virtual void Assign(MarshalByRefObject Source) { TPersistentHelper.Assign(this, Source); }

        public virtual void Dispose()
        {
            if (Disposed_) return;
            ReleaseHandle();
            Disposed_ = true;
        }

        public void Free() { TObjectHelper.Free(this); }

        protected internal virtual void AssignTo(MarshalByRefObject Dest) { TPersistentHelper.AssignTo(this, Dest); }
        void IPersistentComponent.AssignTo(MarshalByRefObject Dest) { AssignTo(Dest); }
        void IPersistentComponent.DefineProperties(TFiler Filer) { }
        MarshalByRefObject IPersistentComponent.GetOwner() { return null; }
        public virtual string GetNamePath() { return TPersistentHelper.GetNamePath(this); }
        public virtual IDesignerNotify GetRootDesigner() { return null; }
    }

    public class TFont : TGraphicsObject
    {
        internal TColor FColor = TColor.clWindowText;
        internal string FName = "MS Sans Serif";
        internal int FHeight = -11;
        internal TFontStyles FStyle;
        public int PixelsPerInch = 96;
        static readonly global::System.Collections.Generic.Dictionary<string, uint> Handles = new global::System.Collections.Generic.Dictionary<string, uint>();

        /// <summary>Fonts of the same name, height and style share one handle (as the VCL's font manager has it).</summary>
        protected internal override bool OwnsCreatedHandle { get { return false; } }

        /// <summary>A LOGFONT of the properties: the height in pixels (negative: the character height).</summary>
        protected internal override uint CreateHandle()
        {
            string Key = FName + "|" + FHeight + "|" + (int)FStyle;
            uint Result;
            lock (Handles)
            {
                if (!Handles.TryGetValue(Key, out Result)) Handles[Key] = Result = NewHandle();
            }
            return Result;
        }

        uint NewHandle()
        {
            tagLOGFONT F = new tagLOGFONT();
            F.lfHeight = FHeight;
            F.lfWeight = (FStyle & TFontStyles.fsBold) != 0 ? 700 : 400;
            F.lfItalic = (byte)((FStyle & TFontStyles.fsItalic) != 0 ? 1 : 0);
            F.lfUnderline = (byte)((FStyle & TFontStyles.fsUnderline) != 0 ? 1 : 0);
            F.lfStrikeOut = (byte)((FStyle & TFontStyles.fsStrikeOut) != 0 ? 1 : 0);
            F.lfCharSet = 1;
            F.lfFaceName = FName;
            return Elrevia.Vcl.Windows.Unit.CreateFontIndirect(ref F);
        }

        /// <summary>The colour is not part of the GDI font: changing it keeps the handle.</summary>
        public TColor Color { get { return FColor; } set { if (FColor != value) { FColor = value; Changed(); } } }
        public string Name { get { return FName; } set { if (value != FName && !string.IsNullOrEmpty(value)) { FName = value; PropertyChanged(); } } }
        public int Height { get { return FHeight; } set { if (value != FHeight) { FHeight = value; PropertyChanged(); } } }
        public TFontStyles Style { get { return FStyle; } set { if (value != FStyle) { FStyle = value; PropertyChanged(); } } }

        /// <summary>The size in points: -Height * 72 / PixelsPerInch.</summary>
        public int Size
        {
            get { return -(int)global::System.Math.Round(FHeight * 72.0 / PixelsPerInch); }
            set { Height = -(int)global::System.Math.Round(value * PixelsPerInch / 72.0); }
        }

        public override void Assign(MarshalByRefObject Source)
        {
            TFont F = Source as TFont;
            if (F == null) { base.Assign(Source); return; }
            ReleaseHandle();
            FColor = F.FColor; FName = F.FName; FHeight = F.FHeight; FStyle = F.FStyle;
            Changed();
        }
    }

    public class TPen : TGraphicsObject
    {
        internal TColor FColor = TColor.clBlack;
        internal int FWidth = 1;
        internal TPenStyle FStyle = TPenStyle.psSolid;
        internal TPenMode FMode = TPenMode.pmCopy;

        protected internal override uint CreateHandle()
        {
            return Elrevia.Vcl.Windows.Unit.CreatePen((int)FStyle, FWidth, (uint)Unit.ColorToRGB(FColor));
        }

        public TColor Color { get { return FColor; } set { if (value != FColor) { FColor = value; PropertyChanged(); } } }
        public int Width { get { return FWidth; } set { if (value != FWidth) { FWidth = value; PropertyChanged(); } } }
        public TPenStyle Style { get { return FStyle; } set { if (value != FStyle) { FStyle = value; PropertyChanged(); } } }
        public TPenMode Mode { get { return FMode; } set { if (value != FMode) { FMode = value; Changed(); } } }

        public override void Assign(MarshalByRefObject Source)
        {
            TPen P = Source as TPen;
            if (P == null) { base.Assign(Source); return; }
            ReleaseHandle();
            FColor = P.FColor; FWidth = P.FWidth; FStyle = P.FStyle; FMode = P.FMode;
            Changed();
        }
    }

    public class TBrush : TGraphicsObject
    {
        internal TColor FColor = TColor.clWhite;
        internal TBrushStyle FStyle = TBrushStyle.bsSolid;
        internal TBitmap FBitmap;

        /// <summary>A pattern brush of the bitmap, else a solid, hollow or hatched one.</summary>
        protected internal override uint CreateHandle()
        {
            if (FBitmap != null) return Elrevia.Vcl.Windows.Unit.CreatePatternBrush(FBitmap.Handle);
            tagLOGBRUSH B = new tagLOGBRUSH();
            B.lbColor = (uint)Unit.ColorToRGB(FColor);
            B.lbStyle = FStyle == TBrushStyle.bsSolid ? 0u : FStyle == TBrushStyle.bsClear ? 1u : 2u;
            B.lbHatch = FStyle >= TBrushStyle.bsHorizontal ? (int)FStyle - 2 : 0;
            return Elrevia.Vcl.Windows.Unit.CreateBrushIndirect(ref B);
        }

        /// <summary>Setting a colour makes a clear brush solid, as it does in the VCL.</summary>
        public TColor Color
        {
            get { return FColor; }
            set
            {
                if (value == FColor && FStyle != TBrushStyle.bsClear) return;
                FColor = value;
                if (FStyle == TBrushStyle.bsClear) FStyle = TBrushStyle.bsSolid;
                PropertyChanged();
            }
        }

        public TBrushStyle Style { get { return FStyle; } set { if (value != FStyle) { FStyle = value; PropertyChanged(); } } }

        /// <summary>The pattern bitmap; the brush does not own it.</summary>
        public TBitmap Bitmap { get { return FBitmap; } set { FBitmap = value; PropertyChanged(); } }

        public override void Assign(MarshalByRefObject Source)
        {
            TBrush B = Source as TBrush;
            if (B == null) { base.Assign(Source); return; }
            ReleaseHandle();
            FColor = B.FColor; FStyle = B.FStyle; FBitmap = B.FBitmap;
            Changed();
        }
    }
}
