/*
 * Wraps the Windows clipboard for reading and writing text, raw handles, graphics, pictures and
 * streamed components. Every operation brackets its work in Open and Close. These are
 * reference-counted, so nested calls share one real OpenClipboard session and only the outermost
 * Close releases it. Writers call Adding first, which empties the clipboard once per session. As a
 * result, several formats written in one session sit side by side instead of replacing each other.
 * Byte buffers are copied into movable global memory and handed to the system with
 * SetClipboardData, while readers lock the handle from GetClipboardData and copy out of it.
 */
namespace Elrevia.Vcl.Clipbrd;

public class TClipboard : System.MarshalByRefObject, System.IDisposable, Elrevia.Vcl.Classes.IPersistentComponent
{
    private const System.UInt16 CF_TEXT = 1;
    private const System.UInt16 CF_BITMAP = 2;
    private const System.UInt16 CF_METAFILEPICT = 3;
    private const System.UInt16 CF_PALETTE = 9;
    private const System.UInt16 CF_UNICODETEXT = 13;
    private const System.UInt32 GMEM_MOVEABLE = 0x0002;
    private const System.UInt32 GMEM_DDESHARE = 0x2000;

    /// <summary>
    /// Nesting depth of Open calls; 0 means the clipboard is not held by this instance.
    /// </summary>
    internal int FOpenRefCount;
    /// <summary>
    /// Window passed to OpenClipboard for the current session, reset to 0 by the outermost Close.
    /// </summary>
    internal uint FClipboardWindow;
    /// <summary>
    /// True only when Open created the window itself, so Close knows it must deallocate it.
    /// </summary>
    internal bool FAllocated;
    /// <summary>
    /// Set once the clipboard has been emptied in the current session; Open resets it to false.
    /// </summary>
    internal bool FEmptied;
    protected internal bool Disposed_;
    
    #region Delphi IL method bodies
    
    /// <summary>
    /// Empties the clipboard before the first write of a session so later writes in the same
    /// session add formats rather than discard earlier ones.
    /// </summary>
    internal void Adding()
    {
        // Clear nests inside the open session: with the count at 1, Clear opens (count 2),
        // empties, then closes back to 1, so the clipboard stays open for the write that follows.
        if (FOpenRefCount != 0 && !FEmptied) {
            Clear();
            FEmptied = true;
        }
    }

    /// <summary>
    /// The graphic picks its own format and returns a data handle plus an optional palette handle,
    /// and both are stored in one session.
    /// </summary>
    internal void AssignGraphic(Elrevia.Vcl.Graphics.TGraphic Source)
    {
        Open();
        try {
            Adding();
            System.Int32 AData = 0;
            System.UInt32 APalette = 0;
            System.UInt16 AFormat = 0;
            Source.SaveToClipboardFormat(ref AFormat, ref AData, ref APalette);
            Elrevia.Vcl.Windows.Unit.SetClipboardData(AFormat, AData);
            // A palette is stored only when the graphic produced one (non-zero handle).
            if (APalette != 0)
                Elrevia.Vcl.Windows.Unit.SetClipboardData(CF_PALETTE, (int)APalette);
        }
        finally {
            Close();
        }
    }
    
    /// <summary>
    /// Same sequence as AssignGraphic, with a TPicture as the source.
    /// </summary>
    internal void AssignPicture(Elrevia.Vcl.Graphics.TPicture Source)
    {
        Open();
        try {
            Adding();
            System.Int32 AData = 0;
            System.UInt32 APalette = 0;
            System.UInt16 AFormat = 0;
            Source.SaveToClipboardFormat(ref AFormat, ref AData, ref APalette);
            Elrevia.Vcl.Windows.Unit.SetClipboardData(AFormat, AData);
            if (APalette != 0)
                Elrevia.Vcl.Windows.Unit.SetClipboardData(CF_PALETTE, (int)APalette);
        }
        finally {
            Close();
        }
    }
    
    /// <summary>
    /// Hands the bitmap and palette handles to Dest; GetClipboardData gives 0 for an absent format,
    /// so a missing palette arrives as 0.
    /// </summary>
    internal void AssignToBitmap(Elrevia.Vcl.Graphics.TBitmap Dest)
    {
        Open();
        try {
            System.Int32 data = Elrevia.Vcl.Windows.Unit.GetClipboardData(CF_BITMAP);
            System.UInt32 palette = (uint)Elrevia.Vcl.Windows.Unit.GetClipboardData(CF_PALETTE);
            Dest.LoadFromClipboardFormat(CF_BITMAP, data, palette);
        }
        finally {
            Close();
        }
    }
    
    /// <summary>
    /// Same as AssignToBitmap but for metafile picture data.
    /// </summary>
    internal void AssignToMetafile(Elrevia.Vcl.Graphics.TMetafile Dest)
    {
        Open();
        try {
            System.Int32 data = Elrevia.Vcl.Windows.Unit.GetClipboardData(CF_METAFILEPICT);
            System.UInt32 palette = (uint)Elrevia.Vcl.Windows.Unit.GetClipboardData(CF_PALETTE);
            Dest.LoadFromClipboardFormat(CF_METAFILEPICT, data, palette);
        }
        finally {
            Close();
        }
    }
    
    /// <summary>
    /// Loads the first available format, in clipboard order, that TPicture can handle.
    /// </summary>
    internal void AssignToPicture(Elrevia.Vcl.Graphics.TPicture Dest)
    {
        Open();
        try {
            System.UInt16 format = (ushort)Elrevia.Vcl.Windows.Unit.EnumClipboardFormats(0);
            // EnumClipboardFormats(0) starts the enumeration and a result of 0 ends it, so an
            // empty clipboard goes straight to the exception.
            if (format != 0)
                do
                {
                    if (Elrevia.Vcl.Graphics.TPicture.SupportsClipboardFormat(Elrevia.Vcl.Graphics.TPicture.to.bbs, format))
                    {
                        System.Int32 data = Elrevia.Vcl.Windows.Unit.GetClipboardData(format);
                        System.UInt32 palette = (uint)Elrevia.Vcl.Windows.Unit.GetClipboardData(CF_PALETTE);
                        Dest.LoadFromClipboardFormat(format, data, palette);
                        Elrevia.Delphi.System.Unit.bfr = null;
                        // Returning inside the try still runs the finally block, so Close balances
                        // Open.
                        return;
                    }
                    format = (ushort)Elrevia.Vcl.Windows.Unit.EnumClipboardFormats(format);
                } while (format != 0);
            // Reached only when no available format is one TPicture supports.
            throw new System.Exception(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SInvalidClipFmt"));
        }
        finally {
            Close();
        }
    }

    /// <summary>
    /// Prefers UTF-16 text and falls back to single-byte text; returns an empty string when neither
    /// format is present.
    /// </summary>
    internal string GetAsText()
    {
        Open();
        System.Int32 data = 0;
        try {
            data = Elrevia.Vcl.Windows.Unit.GetClipboardData(CF_UNICODETEXT);
            // The string is built from the locked memory before the finally block unlocks it.
            if (data != 0)
                return System.Runtime.InteropServices.Marshal.PtrToStringUni(Elrevia.Vcl.Windows.Unit.GlobalLock(data));
            else {
                data = Elrevia.Vcl.Windows.Unit.GetClipboardData(CF_TEXT);
                if (data != 0)
                    return System.Runtime.InteropServices.Marshal.PtrToStringAnsi(Elrevia.Vcl.Windows.Unit.GlobalLock(data));
                else
                    return "";
            }
        }
        finally {
            // Only the handle fetched last can be locked, and it is unlocked whether the read
            // succeeded or threw.
            if (data != 0)
                Elrevia.Vcl.Windows.Unit.GlobalUnlock(data);
            Close();
        }
    }

    /// <summary>
    /// Returns the clipboard owner window. When none is held, it calls Open to get one and no Close
    /// follows, so the clipboard stays open with the count raised until the caller closes it.
    /// </summary>
    [return: Elrevia.Vcl.Windows.HWND]
    internal System.UInt32 GetClipboardWindow() { if (FClipboardWindow == 0)
            Open();
        return FClipboardWindow; }
    
    /// <summary>
    /// Counts formats without opening the clipboard.
    /// </summary>
    internal System.Int32 GetFormatCount() { return Elrevia.Vcl.Windows.Unit.CountClipboardFormats(); }
    
    /// <summary>
    /// Index 0 gives the first format, and each further step passes the previous format back to
    /// EnumClipboardFormats. Index 2 therefore makes three calls in total, and zero or negative
    /// Index returns the first format.
    /// </summary>
    internal System.UInt16 GetFormats(System.Int32 Index)
    {
        System.UInt16 Result;
        Open();
        try {
            Result = (ushort)Elrevia.Vcl.Windows.Unit.EnumClipboardFormats(0);
            if (Index > 0)
                do
                {
                    Index = Index - 1;
                    Result = (ushort)Elrevia.Vcl.Windows.Unit.EnumClipboardFormats(Result);
                } while (Index > 0);
        }
        finally {
            Close();
        }
        return Result;
    }

    /// <summary>
    /// Writes the value twice, as single-byte and as UTF-16 text, each with a terminating null
    /// character appended. PutBuffer neither opens nor empties, so Open and Adding happen here,
    /// once for both writes.
    /// </summary>
    internal void SetAsText([System.Runtime.InteropServices.In] string Value)
    {
        Open();
        try {
            Adding();
            byte[] s = Elrevia.Delphi.System.Unit.BytesOf(Value + "\0");
            PutBuffer(CF_TEXT, s, s is null ? 0 : s.Length);
            s = Elrevia.Delphi.System.Unit.WideBytesOf(Value + "\0");
            PutBuffer(CF_UNICODETEXT, s, s is null ? 0 : s.Length);
        }
        finally {
            Close();
        }
    }
    /// <summary>
    /// Fills Dest from the clipboard by picking the reader that matches Dest's type; any other type
    /// goes to the shared persistent handler.
    /// </summary>
    protected internal virtual void AssignTo(System.MarshalByRefObject Dest) { if (Dest is Elrevia.Vcl.Graphics.TPicture)
            AssignToPicture(Dest as Elrevia.Vcl.Graphics.TPicture);
        else
            if (Dest is Elrevia.Vcl.Graphics.TBitmap)
            AssignToBitmap(Dest as Elrevia.Vcl.Graphics.TBitmap);
        else
            if (Dest is Elrevia.Vcl.Graphics.TMetafile)
            AssignToMetafile(Dest as Elrevia.Vcl.Graphics.TMetafile);
        else
            Elrevia.Vcl.Classes.TPersistentHelper.AssignTo(this, Dest); }
    /// <summary>
    /// The interface call is routed through the virtual method so overrides take effect.
    /// </summary>
    void Elrevia.Vcl.Classes.IPersistentComponent.AssignTo(System.MarshalByRefObject Dest)
        { AssignTo(Dest); }
    /// <summary>
    /// Copies Size bytes of Buffer into newly allocated movable, shareable global memory and stores
    /// it under Format. Adding runs after the copy, so the clipboard is emptied only once the new
    /// data is ready.
    /// </summary>
    protected internal void SetBuffer(System.UInt16 Format, byte[] Buffer, System.Int32 Size)
    {
        Open();
        try {
            System.Int32 AData = Elrevia.Vcl.Windows.Unit.GlobalAlloc(GMEM_MOVEABLE | GMEM_DDESHARE, (uint)Size);
            try {
                System.IntPtr APointer = Elrevia.Vcl.Windows.Unit.GlobalLock(AData);
                try {
                    System.Runtime.InteropServices.Marshal.Copy(Buffer, 0, APointer, Size);
                    Adding();
                    Elrevia.Vcl.Windows.Unit.SetClipboardData(Format, AData);
                }
                finally {
                    // Unlocks on success and failure alike; the memory is locked only during the
                    // copy.
                    Elrevia.Vcl.Windows.Unit.GlobalUnlock(AData);
                }
            }
            catch (System.Exception system_Exception1) {
                // The memory is freed only on failure, because after a successful SetClipboardData
                // the system owns the handle.
                object AnObject_ = system_Exception1 is System.Runtime.CompilerServices.RuntimeWrappedException wrapped ? wrapped.WrappedException : system_Exception1;
                Elrevia.Delphi.System.Unit.bfr = AnObject_;
                Elrevia.Vcl.Windows.Unit.GlobalFree(AData);
                throw;
            }
        }
        finally {
            Close();
        }
    }
    
    /// <summary>
    /// Every message goes to default processing for the clipboard window.
    /// </summary>
    protected internal virtual void WndProc(ref Elrevia.Vcl.Messages.TMessage Message)
    {
        Message.Result = Elrevia.Vcl.Windows.Unit.DefWindowProc(FClipboardWindow, (uint)Message.Msg, Message.WParam, Message.LParam);
    }
    /// <summary>
    /// Entry point given to AllocateHWnd in Open. Exceptions from WndProc are passed to
    /// ApplicationHandleException when it is assigned, otherwise rethrown.
    /// </summary>
    protected internal void MainWndProc(ref Elrevia.Vcl.Messages.TMessage Message)
    {
        try {
            WndProc(ref Message);
        }
        catch (System.Exception system_Exception2) {
            object AnObject_ = system_Exception2 is System.Runtime.CompilerServices.RuntimeWrappedException wrapped ? wrapped.WrappedException : system_Exception2;
            Elrevia.Delphi.System.Unit.bfr = AnObject_;
            if ((object) Elrevia.Vcl.Classes.Unit.ApplicationHandleException != null)
                Elrevia.Vcl.Classes.Unit.ApplicationHandleException.Invoke(this);
            else
                throw;
            Elrevia.Delphi.System.Unit.bfr = null;
        }
    }

    #endregion
    #region Delphi published properties
    /// <summary>
    /// Reading this may open the clipboard; see GetClipboardWindow.
    /// </summary>
    protected internal uint Handle { [return: Elrevia.Vcl.Windows.HWND]get { return GetClipboardWindow(); } }
    protected internal int OpenRefCount => FOpenRefCount;

    #endregion
    /// <summary>
    /// Clears Unit.FClipboard only when it refers to this instance, and Disposed_ makes repeated
    /// calls do nothing. The clipboard is not closed here.
    /// </summary>
    public virtual void Dispose()
    {
        if (!Disposed_)
        {
            if (object.Equals( Unit.FClipboard, this))
                Unit.FClipboard = null;
            Disposed_ = true;
        }
    }
    #region Delphi methods
    /// <summary>
    /// Stores a picture or graphic on the clipboard; any other source goes to the shared persistent
    /// handler.
    /// </summary>
    public virtual void Assign(System.MarshalByRefObject Source) { if (Source is Elrevia.Vcl.Graphics.TPicture)
            AssignPicture(Source as Elrevia.Vcl.Graphics.TPicture);
        else
            if (Source is Elrevia.Vcl.Graphics.TGraphic)
            AssignGraphic(Source as Elrevia.Vcl.Graphics.TGraphic);
        else
            Elrevia.Vcl.Classes.TPersistentHelper.Assign(this, Source); }
    /// <summary>
    /// Open and Close make this valid both inside and outside an existing session, and inside one
    /// the clipboard stays open afterwards.
    /// </summary>
    public virtual void Clear()
    {
        Open();
        try {
            Elrevia.Vcl.Windows.Unit.EmptyClipboard();
        }
        finally {
            Close();
        }
    }
    /// <summary>
    /// A Close with no matching Open does nothing, so the count never drops below zero.
    /// </summary>
    public virtual void Close()
    {
        if (FOpenRefCount != 0)
        {
            FOpenRefCount = FOpenRefCount - 1;
            // Only the outermost Close releases the clipboard, and the helper window only when
            // Open allocated it; the application window is left alone because FAllocated is false
            // for it.
            if (FOpenRefCount == 0)
            {
                Elrevia.Vcl.Windows.Unit.CloseClipboard();
                if ( FAllocated)
                    Elrevia.Vcl.WinUtils.Unit.DeallocateHWnd(FClipboardWindow);
                FClipboardWindow = 0;
            }
        }
    }
    /// <summary>
    /// Rebuilds a component from CF_COMPONENT data. The whole locked block (GlobalSize bytes) is
    /// copied into a memory stream, read back as a root component with Parent assigned, and
    /// inserted into Owner when one is given. Returns null when the format is absent or the handle
    /// cannot be locked.
    /// </summary>
    public System.ComponentModel.Component GetComponent(System.ComponentModel.Component Owner, System.ComponentModel.Component Parent)
    {
        byte[] form = default;
        
        System.ComponentModel.Component Result = null;
        Open();
        try {
            System.Int32 data = Elrevia.Vcl.Windows.Unit.GetClipboardData(Elrevia.Vcl.Clipbrd.Unit.CF_COMPONENT);
            if (data == 0)
            {
                Elrevia.Delphi.System.Unit.bfr = null;
                return Result;
            }
            System.IntPtr ptr = Elrevia.Vcl.Windows.Unit.GlobalLock(data);
            if ( System.IntPtr.Equals( ptr, System.IntPtr.Zero) )
            {
                Elrevia.Delphi.System.Unit.bfr = null;
                return Result;
            }
            try {
                Elrevia.Vcl.Classes.TMemoryStream stream = new ();
                try {
                    // Math.Max keeps the array length non-negative.
                    form = new byte[System.Math.Max(0, (int) Elrevia.Vcl.Windows.Unit.GlobalSize(data))];
                    System.Runtime.InteropServices.Marshal.Copy(ptr, form, 0, form is null ? 0 : form.Length);
                    stream.WriteBuffer(form, form is null ? 0 : form.Length);
                    stream.Position = 0;
                    Elrevia.Vcl.Classes.TReader reader = new (stream, 256);
                    try {
                        reader.Parent = Parent;
                        Result = reader.ReadRootComponent(null);
                        // If inserting into Owner fails, the new component is freed before
                        // rethrowing so no unowned instance is left behind.
                        try {
                            if (! object.Equals( null, Owner))
                                Elrevia.Vcl.Classes.TComponentHelper.InsertComponent(Owner, Result);
                        }
                        catch (System.Exception ex)
                        {
                            object myObj = ex is System.Runtime.CompilerServices.RuntimeWrappedException wrapped ? wrapped.WrappedException : ex;
                            Elrevia.Delphi.System.Unit.bfr = myObj;
                            Elrevia.Delphi.System.TObjectHelper.Free(Result);
                            throw;
                        }
                    }
                    finally {
                        // Reader, stream and lock are released in reverse order of acquisition.
                        reader.Free();
                    }
                }
                finally {
                    stream.Free();
                }
            }
            finally {
                Elrevia.Vcl.Windows.Unit.GlobalUnlock(data);
            }
        }
        finally {
            Close();
        }
        return Result;
    }
    /// <summary>
    /// Returns the raw handle stored under Format, or 0 when absent; the clipboard is already
    /// closed when the caller receives it.
    /// </summary>
    public int GetAsHandle(System.UInt16 Format)
    {
        Open();
        try {
            return Elrevia.Vcl.Windows.Unit.GetClipboardData(Format);
        }
        finally {
            Close();
        }
    }
    /// <summary>
    /// True when Format is directly available, or when Format is CF_PICTURE and any available
    /// format is one TPicture can load.
    /// </summary>
    public bool HasFormat(System.UInt16 Format) { return (!System.Convert.ToBoolean( Elrevia.Vcl.Windows.Unit.IsClipboardFormatAvailable(Format)) && !(Format == Elrevia.Vcl.Clipbrd.Unit.CF_PICTURE && HasPictureFormat(this))) ? false : true; }
    

    /// <summary>
    /// Only the first Open of a session does real work. It uses the application window as owner, or
    /// allocates a hidden window routed to MainWndProc when that handle is 0, then opens the
    /// clipboard. Nested calls only increment the count.
    /// </summary>
    public virtual void Open()
    {
        if (FOpenRefCount == 0)
        {
            FAllocated = false;
            FClipboardWindow = Elrevia.Vcl.Forms.Unit.Application.Handle;
            if (FClipboardWindow == 0)
            {
                FClipboardWindow = Elrevia.Vcl.WinUtils.Unit.AllocateHWnd( MainWndProc);
                FAllocated = true;
            }
            if (!System.Convert.ToBoolean( Elrevia.Vcl.Windows.Unit.OpenClipboard(FClipboardWindow)))
                throw new System.Exception(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SCannotOpenClipboard"));
            FEmptied = false;
        }
        FOpenRefCount = FOpenRefCount + 1;
    }
    /// <summary>
    /// Streams Component into memory and stores the bytes under CF_COMPONENT through SetBuffer,
    /// which does the opening and emptying.
    /// </summary>
    public void SetComponent(System.ComponentModel.Component Component)
    {
        Elrevia.Vcl.Classes.TMemoryStream stream = new ();
        try {
            stream.WriteComponent(Component);
            SetBuffer(Elrevia.Vcl.Clipbrd.Unit.CF_COMPONENT, stream.Memory, (int)stream.Size);
        }
        finally {
            stream.Free();
        }
    }

    /// <summary>
    /// Stores Value unchanged under Format, after Adding empties the clipboard if this is the
    /// session's first write.
    /// </summary>
    public void SetAsHandle(System.UInt16 Format, int Value)
    {
        Open();
        try {
            Adding();
            Elrevia.Vcl.Windows.Unit.SetClipboardData(Format, Value);
        }
        finally {
            Close();
        }
    }

    public void SetTextBuf(string Buffer) { SetAsText(Buffer); }

    #endregion
    #region Delphi properties
    
    [System.ComponentModel.BrowsableAttribute(false)]
    public string AsText {
        get => GetAsText();
        [param: System.Runtime.InteropServices.InAttribute()]
        set { SetAsText(value); }
    }
    
    [System.ComponentModel.BrowsableAttribute(false)]
    public int FormatCount { get => GetFormatCount(); }

    /// <summary>
    /// Each access restarts the enumeration from the first format, so reading every index makes a
    /// number of calls that grows quadratically with the format count.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Formats")]
    [System.ComponentModel.BrowsableAttribute(false)]
    public System.UInt16 this[System.Int32 Index] { get => GetFormats(Index); }

    #endregion
    protected internal virtual void DefineProperties(Elrevia.Vcl.Classes.TFiler Filer) { Elrevia.Vcl.Classes.TPersistentHelper.DefineProperties(this, Filer); }
    void Elrevia.Vcl.Classes.IPersistentComponent.DefineProperties(Elrevia.Vcl.Classes.TFiler Filer)
        { DefineProperties(Filer); }
    protected internal virtual System.MarshalByRefObject GetOwner() { return Elrevia.Vcl.Classes.TPersistentHelper.GetOwner(this); }
    System.MarshalByRefObject Elrevia.Vcl.Classes.IPersistentComponent.GetOwner()
        { return GetOwner(); }

    public TClipboard() { Elrevia.Vcl.Classes.TPersistentHelper.Create(this); }
    
    public virtual string GetNamePath()
        { return Elrevia.Vcl.Classes.TPersistentHelper.GetNamePath(this); }
    public virtual Elrevia.Vcl.Classes.IDesignerNotify GetRootDesigner()
        { return Elrevia.Vcl.Classes.TPersistentHelper.GetRootDesigner(this); }
    public void Free()
        { global::Elrevia.Delphi.System.TObjectHelper.Free(this);}
    public global::Elrevia.Delphi.System.DelphiClass ClassType()
        { return global::Elrevia.Delphi.System.TObjectHelper.ClassType(this); }
    public static string ClassName(ClipboardClassFactory Self)
        { return Elrevia.Delphi.System.TObjectHelper.ClassName(Self); }
    public static bool ClassNameIs(ClipboardClassFactory Self, [System.Runtime.InteropServices.In] string Name)
        { return global::Elrevia.Delphi.System.TObjectHelper.ClassNameIs(Self, Name);  }
    public static global::Elrevia.Delphi.System.DelphiClass ClassParent(ClipboardClassFactory Self)
        { return global::Elrevia.Delphi.System.TObjectHelper.ClassParent(Self); }
    public static System.Type ClassInfo(ClipboardClassFactory Self)
        { return global::Elrevia.Delphi.System.TObjectHelper.ClassInfo(Self); }
    public static bool InheritsFrom(ClipboardClassFactory Self, Elrevia.Delphi.System.DelphiClass AClass)
        { return global::Elrevia.Delphi.System.TObjectHelper.InheritsFrom(Self, AClass); }
    public static  System.Reflection.MemberInfo MethodAddress(ClipboardClassFactory Self, [System.Runtime.InteropServices.In] string AName)
        { return Elrevia.Delphi.System.TObjectHelper.MethodAddress(Self, AName); }
    public static string MethodName(ClipboardClassFactory Self, System.Reflection.MemberInfo ACode)
        { return Elrevia.Delphi.System.TObjectHelper.MethodName(Self, ACode); }
    public object FieldAddress([System.Runtime.InteropServices.In] string AName)
        { return Elrevia.Delphi.System.TObjectHelper.FieldAddress(this, AName); }
    public void Dispatch(ref object Message)
        { Elrevia.Delphi.System.TObjectHelper.Dispatch(this, ref Message); }
    #region Elrevia.VCL static constructors
    /// <summary>
    /// Forces Unit's static constructor to run first, since members such as HasFormat and
    /// GetComponent read Unit.CF_PICTURE and Unit.CF_COMPONENT.
    /// </summary>
    static TClipboard()
    {
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor( typeof(Unit).TypeHandle );
    }

    #endregion
    #region Delphi static methods
    /// <summary>
    /// Same allocation, copy and ownership rule as SetBuffer, but it neither opens nor empties the
    /// clipboard. The caller must already hold an open session and have called Adding.
    /// </summary>
    private static void PutBuffer(System.UInt16 Format, byte[] Buffer, System.Int32 Size)
    {
        System.Int32 Data = Elrevia.Vcl.Windows.Unit.GlobalAlloc(GMEM_MOVEABLE | GMEM_DDESHARE, (uint)Size);
        try {
            System.IntPtr Ptr = Elrevia.Vcl.Windows.Unit.GlobalLock(Data);
            try {
                System.Runtime.InteropServices.Marshal.Copy(Buffer, 0, Ptr, Size);
                Elrevia.Vcl.Windows.Unit.SetClipboardData(Format, Data);
            }
            finally {
                Elrevia.Vcl.Windows.Unit.GlobalUnlock(Data);
            }
        }
        catch (System.Exception system_Exception3) {
            object AnObject_ = system_Exception3 is System.Runtime.CompilerServices.RuntimeWrappedException wrapped ? wrapped.WrappedException : system_Exception3;
            Elrevia.Delphi.System.Unit.bfr = AnObject_;
            Elrevia.Vcl.Windows.Unit.GlobalFree(Data);
            throw;
        }
    }

    /// <summary>
    /// Walks available formats in order and stops at the first one TPicture supports; false for an
    /// empty clipboard.
    /// </summary>
    private static bool HasPictureFormat([System.Runtime.InteropServices.In] TClipboard Self)
    {
        bool Result;
        Self.Open();
        try {
            Result = false;
            System.UInt16 f = (ushort)Elrevia.Vcl.Windows.Unit.EnumClipboardFormats(0);
            if (f != 0)
                do
                {
                    if (Elrevia.Vcl.Graphics.TPicture.SupportsClipboardFormat(Elrevia.Vcl.Graphics.TPicture.to.bbs, f))
                    {
                        Result = true;
                        break;
                    }
                    f = (ushort)Elrevia.Vcl.Windows.Unit.EnumClipboardFormats(f);
                } while (f != 0);
        }
        finally {
            Self.Close();
        }
        return Result;
    }
    #endregion
    #region Elrevia.VCL class type
    
    /// <summary>
    /// Class reference that creates TClipboard instances. Its static constructor sets Shared and
    /// then ensures TClipboard's static constructor has run.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    [System.CLSCompliantAttribute(false)]
    public class ClipboardClassFactory : Elrevia.Delphi.System.DelphiClass
    {
        public static ClipboardClassFactory Shared;
        public ClipboardClassFactory() => FInstanceTypeHandle = typeof(TClipboard).TypeHandle;
        
        static ClipboardClassFactory()
        {
            Shared = new ClipboardClassFactory();
            global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor( typeof(TClipboard).TypeHandle );
        }

        public virtual object CreateInstance() => new TClipboard();
    }
    #endregion
}
