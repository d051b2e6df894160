/*
 * Declares component-framework contracts and small holder types. One interface covers persistence:
 * assigning, path naming and defining stored properties. Another covers the component lifecycle:
 * naming, parent and child links, streaming state, child order and notifications. It also declares
 * notification delegates and structs that group related values such as reader state, fixup lists,
 * filer and writer references and root-instance data.
 */
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.MidasLib;
using Elrevia.Vcl.Variants;
using Elrevia.Vcl.Windows;
using static Elrevia.Vcl.Classes.Unit;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.Classes
{
    /// <summary>
    /// ComVisible(false) keeps the interface from being exposed to COM, and CLSCompliant(false)
    /// marks it as outside the CLS rules.
    /// </summary>
    [ComVisible(false),CLSCompliant(false)]
    public interface IPersistentComponent 
    {
    IDesignerNotify GetRootDesigner();
    string GetNamePath();
    void Assign(MarshalByRefObject Source);
    MarshalByRefObject GetOwner();
    void DefineProperties(TFiler Filer);
    void AssignTo(MarshalByRefObject Dest);
    };
    /// <summary>
    /// Covers naming (two setters, plus ValidateRename with the current and new names), parent and
    /// child links, streaming through TReader and TWriter, and action dispatch.
    /// </summary>
    [ComVisible(false),CLSCompliant(false)]
    public interface IComponentService 
    {
    void set_Name([In][TComponentName] string NewName);
    bool UpdateAction(TBasicAction Action);
    void SetParentComponent(Component Value);
    bool HasParent();
    Component GetParentComponent();
    bool ExecuteAction(TBasicAction Action);
    void WriteState(TWriter Writer);
    void ValidateInsert(Component AComponent);
    void ValidateContainer(Component AComponent);
    void ValidateRename(
    Component AComponent, 
    [In] string CurName, 
    [In] string NewName);
    void Updated();
    void Updating();
    void SetChildOrder(
    Component Child, 
    int Order);
    void SetName([In][TComponentName] string NewName);
    void ReadState(TReader Reader);
    void PaletteCreated();
    void Notification(
    Component AComponent, 
    TOperation Operation);
    void Loaded();
    Component GetChildParent();
    Component GetChildOwner();
    void GetChildren(
    TGetChildProc Proc, 
    Component Root);
    };
    public delegate void SenderNotify(object Sender);
    public delegate void ExceptionNotify(global::System.Exception E);
    public delegate void DataModuleHandler(TDataModule DataModule);
    public delegate void DataModuleNotify(TDataModule DataModule);
    public enum ComponentFlags : byte { Default = 0 }
    /// <summary>
    /// LayoutKind.Auto lets the runtime order the fields, so none of these structs can be marshaled
    /// to native code or relied on for memory layout.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct GroupClassHolder 
    {
        public Elrevia.Delphi.System.DelphiClass AGroupClass;
    };
    [StructLayout(LayoutKind.Auto)]
    internal struct AncestorHolder 
    {
        public TDataModule Ancestor;
    };
    /// <summary>
    /// Keeps a component and its class and name strings together with filer flags and any
    /// subcomponents; Result is a separate field from Component.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct ReaderContext 
    {
        public global::System.ComponentModel.Component Result;
        public Component Component;
        public TFilerFlags Flags;
        public global::System.ComponentModel.Component[] SubComponents;
        public string CompClass;
        public string CompName;
    };
    [StructLayout(LayoutKind.Auto)]
    internal struct FixupLists 
    {
        public TList FinishedList;
        public TList NotFinishedList;
    };
    [StructLayout(LayoutKind.Auto)]
    internal struct WriterContext 
    {
        public TWriter Writer;
    };
    [StructLayout(LayoutKind.Auto)]
    internal struct FilerContext 
    {
        public TFiler Filer;
    };
    /// <summary>
    /// Pairs a root ancestor class reference with a component instance.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct RootInstanceContext 
    {
        public Elrevia.Delphi.System.DelphiClass RootAncestor;
        public global::System.ComponentModel.Component Instance;
    };
}
