/*
 * Gives any System.ComponentModel.Component the component behaviour of the library without
 * changing its class: each instance's owner, name, state, owned list and free-notification links
 * live in a weak table, and the static helpers read and write that record. Inserting a component
 * into an owner runs validation, links the two, fills the owner's field of the component's name
 * and notifies the owner's whole tree. Disposing a component runs HandleDisposed, which marks the
 * subtree destroying, tells its free-notification partners, frees what it owns and detaches it
 * from its owner. Overridable steps go through the Svc_ helpers, which call IComponentService when
 * the component implements it and the helper's own default otherwise. TPersistentHelper supplies
 * the persistent defaults for assignment and name paths, and TComponentSite exposes a component's
 * name and design flag through ISite.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.SysUtils;

namespace Elrevia.Vcl.Classes
{
    /// <summary>
    /// A component's name, as a parameter or return attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class TComponentNameAttribute : Attribute { }

    /// <summary>
    /// A shortcut key: the virtual key code in the low byte, the shift flags above it.
    /// </summary>
    [TSubrange]
    public enum TShortCut : ushort { MinValue = 0, MaxValue = 65535 }

    /// <summary>
    /// The site of a component: its name as the component knows it and the design flag.
    /// </summary>
    public class TComponentSite : ISite
    {
        /// <summary>
        /// The component the site reports on; name and design flag are read live through
        /// TComponentHelper, so the site keeps no copy of either.
        /// </summary>
        internal Component FComponent;
        internal IContainer FContainer;

        public TComponentSite(Component AComponent, IContainer AContainer)
        {
            FComponent = AComponent;
            FContainer = AContainer;
        }

        public IComponent Component => FComponent;
        public IContainer Container => FContainer;
        /// <summary>
        /// get_ComponentState gives 0 for a null component, so a site without one reports false
        /// here.
        /// </summary>
        public bool DesignMode => (TComponentHelper.get_ComponentState(FComponent) & TComponentState.csDesigning) != 0;
        public string Name
        {
            get { return TComponentHelper.get_Name(FComponent); }
            // Setting the name goes through SetName, so the identifier and duplicate-name checks
            // run and can throw EComponentError.
            set { TComponentHelper.SetName(FComponent, value); }
        }
        /// <summary>
        /// The site offers no services: every request gets null.
        /// </summary>
        public object GetService(Type ServiceType) => null;
    }

    /// <summary>
    /// The component methods of the library for any System.ComponentModel.Component (component
    /// first): ownership, names, state, free notification, streaming state. The state is kept per
    /// instance here. Where a method calls another overridable one, the component's own version is
    /// reached through IComponentService / IPersistentComponent when it implements them.
    /// </summary>
    public static class TComponentHelper
    {
        /// <summary>
        /// The state the library's component class would keep in fields. Components and
        /// FreeNotifies stay null while empty (Remove and RemoveNotification set them back to
        /// null), so readers test for null before Count. Created stops the Disposed handler being
        /// attached twice; Destroyed stops destruction running twice.
        /// </summary>
        internal class TComponentData
        {
            public Component Owner;
            public string Name = "";
            public object Tag;
            public TComponentState State;
            public TComponentStyle Style = TComponentStyle.csInheritable;
            public List<Component> Components;
            public List<Component> FreeNotifies;
            public int DesignInfo;
            public bool Created;
            public bool Destroyed;
        }

        /// <summary>
        /// Keyed weakly: an entry goes away with its component, and the table itself keeps no
        /// component alive.
        /// </summary>
        static readonly ConditionalWeakTable<Component, TComponentData> Data = new ConditionalWeakTable<Component, TComponentData>();

        static TComponentHelper()
        {
            // Running Unit's static constructor first makes the units it initialises ready before
            // any helper formats a message.
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        /// <summary>
        /// The record is created on first use, so any helper works on a component never passed to
        /// Create; a fresh record has an empty name, no owner, no state flags and the csInheritable
        /// style.
        /// </summary>
        internal static TComponentData GetData(Component Self) => Data.GetValue(Self, C => new TComponentData());

        /// <summary>
        /// Fetches the RTLConsts message text for Key through bft; the callers pass it to Format.
        /// </summary>
        static string Res(string Key) => Elrevia.Delphi.System.Unit.bft(typeof(RTLConsts.Unit), Key);

        //-- creation and destruction --------------------------------------------------------------

        /// <summary>
        /// The constructor's part: the owner (if any) inserts the component, and its disposal runs
        /// the destructor's part (HandleDisposed).
        /// </summary>
        public static void Create(Component Self, Component AOwner)
        {
            // A second Create on the same component skips the hook, so HandleDisposed is attached
            // to Disposed only once.
            TComponentData D = GetData(Self);
            if (!D.Created)
            {
                D.Created = true;
                Self.Disposed += (Sender, Args) => HandleDisposed(Self, Sender, Args);
            }
            // With no owner the component stays unowned and its user must dispose it; with one,
            // the owner's DestroyComponents frees it.
            if (AOwner != null) InsertComponent(AOwner, Self);
        }

        /// <summary>
        /// What freeing a component does after its own cleanup: it is marked destroying, those
        /// that asked for free notification are told, its owned components are freed and its owner
        /// lets it go.
        /// </summary>
        public static void HandleDisposed(Component Self, object Sender, EventArgs Args)
        {
            TComponentData D = GetData(Self);
            // Makes a second Disposed, or a direct call after it, do nothing.
            if (D.Destroyed) return;
            D.Destroyed = true;
            // Order matters: the whole subtree is marked csDestroying before anyone is told,
            // partners hear opRemove next, owned components are freed, and only then does the
            // owner drop this one, running its rename check and its own opRemove broadcast.
            Destroying(Self);
            RemoveFreeNotifications(Self);
            DestroyComponents(Self);
            if (D.Owner != null) RemoveComponent(D.Owner, Self);
        }

        static void RemoveFreeNotifications(Component Self)
        {
            TComponentData D = GetData(Self);
            if (D.FreeNotifies == null) return;
            // Walks backwards because a partner using the default Notification calls
            // RemoveFreeNotification, which removes entries from this very list and may set it to
            // null; the check below stops when that happens.
            for (int I = D.FreeNotifies.Count - 1; I >= 0; I--)
            {
                if (D.FreeNotifies == null || I >= D.FreeNotifies.Count) break;
                Svc_Notification(D.FreeNotifies[I], Self, TOperation.opRemove);
            }
            // Drops whatever remains, such as a partner whose own Notification did not unlink
            // itself.
            D.FreeNotifies = null;
        }

        public static void Destroying(Component Self)
        {
            TComponentData D = GetData(Self);
            // The flag check stops the recursion from marking a subtree twice; the loop iterates a
            // copy of the owned list.
            if ((D.State & TComponentState.csDestroying) == 0)
            {
                D.State |= TComponentState.csDestroying;
                if (D.Components != null)
                    foreach (Component C in D.Components.ToArray()) Destroying(C);
            }
        }

        public static void DestroyComponents(Component Self)
        {
            TComponentData D = GetData(Self);
            // Takes the last owned component each time. Remove clears its Owner before Free, so
            // its own HandleDisposed finds no owner and does not call RemoveComponent back here;
            // the loop reads Components afresh because Remove sets it to null with the last one.
            while (D.Components != null && D.Components.Count > 0)
            {
                Component Instance = D.Components[D.Components.Count - 1];
                Remove(Self, Instance);
                TObjectHelper.Free(Instance);
            }
        }

        //-- ownership -------------------------------------------------------------------------------

        public static Component get_Owner(Component Self) => GetData(Self).Owner;

        /// <summary>
        /// The same owner as get_Owner, typed as the persistent kind of owner.
        /// </summary>
        public static MarshalByRefObject GetOwner(Component Self) => GetData(Self).Owner;

        public static int get_ComponentCount(Component Self) => GetData(Self).Components?.Count ?? 0;

        public static Component get_Components(Component Self, int Index)
        {
            List<Component> L = GetData(Self).Components;
            // A missing list or an index outside 0..Count-1 is reported through TList.Error with
            // the bad index.
            if (L == null || Index < 0 || Index >= L.Count)
                TList.Error(Res(RTLConsts.Unit.SListIndexError), Index);
            return L[Index];
        }

        public static int get_ComponentIndex(Component Self)
        {
            Component Owner = GetData(Self).Owner;
            // Gives -1 both when there is no owner and when the owner's list does not hold the
            // component.
            return Owner == null ? -1 : GetData(Owner).Components?.IndexOf(Self) ?? -1;
        }

        /// <summary>
        /// Insert and Remove only change the link in both records; InsertComponent and
        /// RemoveComponent wrap them with validation, owner fields and notifications.
        /// </summary>
        static void Insert(Component Self, Component AComponent)
        {
            TComponentData D = GetData(Self);
            if (D.Components == null) D.Components = new List<Component>();
            D.Components.Add(AComponent);
            GetData(AComponent).Owner = Self;
        }

        static void Remove(Component Self, Component AComponent)
        {
            TComponentData D = GetData(Self);
            // The child's owner is cleared before the list is checked, so it is detached even when
            // the list is already null.
            GetData(AComponent).Owner = null;
            if (D.Components == null) return;
            D.Components.Remove(AComponent);
            // Keeps the rule that an empty owned list is stored as null.
            if (D.Components.Count == 0) D.Components = null;
        }

        public static void InsertComponent(Component Self, Component AComponent)
        {
            // The child's ValidateContainer by default asks the owner's ValidateInsert, so either
            // side can refuse the insert by throwing before anything is linked.
            if (AComponent is IComponentService S) S.ValidateContainer(Self); else ValidateContainer(AComponent, Self);
            // The owner's ValidateRename sees the child's name as a new one with an empty old
            // name.
            Svc_ValidateRename(Self, AComponent, "", get_Name(AComponent));
            Insert(Self, AComponent);
            // Comes after Insert because SetReference does nothing while the component has no
            // owner.
            SetReference(AComponent, true);
            // A designing owner passes csDesigning on to the new component and everything it owns.
            if ((GetData(Self).State & TComponentState.csDesigning) != 0) SetDesigning(AComponent, true, true);
            Svc_Notification(Self, AComponent, TOperation.opInsert);
        }

        public static void RemoveComponent(Component Self, Component AComponent)
        {
            Svc_ValidateRename(Self, AComponent, get_Name(AComponent), "");
            // The owner's tree hears opRemove while the child is still linked, and SetReference
            // runs before Remove because it needs the owner to find the field to clear.
            Svc_Notification(Self, AComponent, TOperation.opRemove);
            SetReference(AComponent, false);
            Remove(Self, AComponent);
        }

        /// <summary>
        /// The owned component of that name (any letter case); null for none or an empty name.
        /// </summary>
        public static Component FindComponent(Component Self, [In] string AName)
        {
            List<Component> L = GetData(Self).Components;
            if (string.IsNullOrEmpty(AName) || L == null) return null;
            // A linear scan comparing with SameText; the first owned component with a matching
            // name is returned.
            foreach (Component C in L)
                if (SysUtils.Unit.SameText(GetData(C).Name, AName)) return C;
            return null;
        }

        //-- notification ----------------------------------------------------------------------------

        static void Svc_Notification(Component Target, Component AComponent, TOperation Operation)
        {
            // Dispatches to the component's own Notification when it implements IComponentService,
            // else to the default below.
            if (Target is IComponentService S) S.Notification(AComponent, Operation);
            else Notification(Target, AComponent, Operation);
        }

        /// <summary>
        /// A removed component is dropped from the free-notification lists; the owned components
        /// are told too.
        /// </summary>
        public static void Notification(Component Self, Component AComponent, TOperation Operation)
        {
            // On a removal, Self first drops any free-notification link with the removed component
            // in both directions.
            if (Operation == TOperation.opRemove && AComponent != null) RemoveFreeNotification(Self, AComponent);
            List<Component> L = GetData(Self).Components;
            if (L == null) return;
            // An index loop that re-reads the owned list after each call, since a child's
            // notification may change it; it stops when the list has become null.
            for (int I = 0; I < L.Count; I++)
            {
                Svc_Notification(L[I], AComponent, Operation);
                L = GetData(Self).Components;
                if (L == null) break;
            }
        }

        /// <summary>
        /// Asks that AComponent be told (Notification with opRemove) when Self is freed; the
        /// request is kept on both sides. Components of the same owner need none.
        /// </summary>
        public static void FreeNotification(Component Self, Component AComponent)
        {
            TComponentData D = GetData(Self);
            // Components of one non-null owner are skipped: the owner's removal broadcast already
            // reaches all of them.
            if (AComponent != null && (D.Owner == null || get_Owner(AComponent) != D.Owner))
            {
                if (D.FreeNotifies == null) D.FreeNotifies = new List<Component>();
                // The Contains check ends the mutual call: FreeNotification(AComponent, Self) adds
                // Self on the other side and calls back here, where AComponent is already present.
                if (!D.FreeNotifies.Contains(AComponent))
                {
                    D.FreeNotifies.Add(AComponent);
                    FreeNotification(AComponent, Self);
                }
            }
            // The flag is set even when no link was added (null partner or shared owner).
            D.State |= TComponentState.csFreeNotification;
        }

        static void RemoveNotification(Component Self, Component AComponent)
        {
            TComponentData D = GetData(Self);
            if (D.FreeNotifies == null) return;
            D.FreeNotifies.Remove(AComponent);
            // csFreeNotification is cleared only when the last link goes.
            if (D.FreeNotifies.Count == 0)
            {
                D.FreeNotifies = null;
                D.State &= ~TComponentState.csFreeNotification;
            }
        }

        public static void RemoveFreeNotification(Component Self, Component AComponent)
        {
            RemoveNotification(Self, AComponent);
            RemoveNotification(AComponent, Self);
        }

        /// <summary>
        /// An interface that a component implements: free notification of that component is asked
        /// for (opInsert) or dropped (opRemove).
        /// </summary>
        public static bool ReferenceInterface(Component Self, [In] object I, TOperation Operation)
        {
            // Only a component can be tracked; any other object gives false and nothing changes.
            if (!(I is Component C)) return false;
            if (Operation == TOperation.opInsert) FreeNotification(Self, C); else RemoveFreeNotification(Self, C);
            return true;
        }

        public static bool IsImplementorOf(Component Self, [In] object I) => I != null && ReferenceEquals(I, Self);

        //-- names ---------------------------------------------------------------------------------

        [return: TComponentName]
        public static string get_Name(Component Self) => GetData(Self).Name;

        [return: TComponentName]
        public static string GetName(Component Self) => GetData(Self).Name;

        /// <summary>
        /// The name is not stored as a property (the stream has it in the component's header).
        /// </summary>
        public static bool stored_Name(Component Self) => false;

        /// <summary>
        /// A component's name path is its bare name, with no owner prefix, unlike
        /// TPersistentHelper.DefaultNamePath.
        /// </summary>
        public static string GetNamePath(Component Self) => GetData(Self).Name;

        /// <summary>
        /// Checks the name (a valid identifier, unique in the owner) and renames; the owner's field
        /// of the old name is cleared and that of the new one set.
        /// </summary>
        public static void SetName(Component Self, [In][TComponentName] string NewName)
        {
            TComponentData D = GetData(Self);
            // Null counts as empty, and the equality test is case-sensitive, so a change of letter
            // case alone still goes through; ValidateRename compares with SameText and does not
            // report it as a duplicate.
            if (NewName == null) NewName = "";
            if (D.Name == NewName) return;
            if (NewName != "" && !Unit.IsValidIdent(NewName))
                throw new EComponentError(SysUtils.Unit.Format(Res(RTLConsts.Unit.SInvalidName), new object[] { NewName }));
            // Without an owner the component checks its own rename with no component given, which
            // the default ValidateRename accepts.
            if (D.Owner != null) Svc_ValidateRename(D.Owner, Self, D.Name, NewName);
            else Svc_ValidateRename(Self, null, D.Name, NewName);
            // Clears the owner's field of the old name, renames, then sets the field of the new
            // name.
            SetReference(Self, false);
            ChangeName(Self, NewName);
            SetReference(Self, true);
        }

        public static void ChangeName(Component Self, [In][TComponentName] string NewName)
        {
            // Stores the name without any check and without touching the owner's fields.
            GetData(Self).Name = NewName ?? "";
        }

        /// <summary>
        /// Renames through the component's own SetName.
        /// </summary>
        public static void ChangeComponentName(Component Instance, [In] string NewName)
        {
            if (Instance is IComponentService S) S.SetName(NewName); else SetName(Instance, NewName);
        }

        static void Svc_ValidateRename(Component Target, Component AComponent, string CurName, string NewName)
        {
            if (Target is IComponentService S) S.ValidateRename(AComponent, CurName, NewName);
            else ValidateRename(Target, AComponent, CurName, NewName);
        }

        public static void ValidateRename(Component Self, Component AComponent, [In] string CurName, [In] string NewName)
        {
            // Throws only when a component is given, the name really changes ignoring case, the
            // component belongs to Self and another owned one already bears the new name. Example:
            // with Button1 and Edit1 owned, renaming Edit1 to "button1" finds Button1 and throws;
            // renaming to "" never throws because FindComponent ignores empty names.
            if (AComponent != null && !SysUtils.Unit.SameText(CurName, NewName) && get_Owner(AComponent) == Self
                && FindComponent(Self, NewName) != null)
                throw new EComponentError(SysUtils.Unit.Format(Res(RTLConsts.Unit.SDuplicateName), new object[] { NewName }));
        }

        public static void ValidateContainer(Component Self, Component AComponent)
        {
            if (AComponent is IComponentService S) S.ValidateInsert(Self); else ValidateInsert(AComponent, Self);
        }

        /// <summary>
        /// By default an owner accepts any child.
        /// </summary>
        public static void ValidateInsert(Component Self, Component AComponent) { }

        /// <summary>
        /// Sets (or clears) the owner's field that bears the component's name, when its type
        /// can hold the component.
        /// </summary>
        static void SetReference(Component Self, bool Enable)
        {
            // Nothing to set without an owner or a name.
            TComponentData D = GetData(Self);
            if (D.Owner == null || D.Name == "") return;
            // Walks from the owner's runtime type up to, but not including, Component;
            // DeclaredOnly looks at each level's own fields and IgnoreCase matches names in any
            // letter case. Example: an owner class with a field Button1 of a button type gets its
            // field set for a child named "button1"; readonly fields and fields of other types are
            // passed over.
            for (Type T = D.Owner.GetType(); T != null && T != typeof(Component); T = T.BaseType)
            {
                FieldInfo F = T.GetField(D.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly | BindingFlags.IgnoreCase);
                if (F != null && F.FieldType.IsInstanceOfType(Self) && !F.IsInitOnly)
                {
                    F.SetValue(D.Owner, Enable ? Self : null);
                    return;
                }
            }
        }

        //-- state -------------------------------------------------------------------------------------

        public static TComponentState get_ComponentState(Component AComponent) => AComponent == null ? 0 : GetData(AComponent).State;

        public static TComponentStyle get_ComponentStyle(Component Self) => GetData(Self).Style;

        internal static void SetState(Component Self, TComponentState Include, TComponentState Exclude)
        {
            TComponentData D = GetData(Self);
            // Include is applied before Exclude, so a flag in both ends up cleared.
            D.State = (D.State | Include) & ~Exclude;
        }

        static void SetStateAll(Component Self, TComponentState Flag, bool Value, bool Children)
        {
            SetState(Self, Value ? Flag : 0, Value ? 0 : Flag);
            List<Component> L = GetData(Self).Components;
            // With Children set the flag goes down the whole owned tree, not just one level.
            if (Children && L != null) foreach (Component C in L) SetStateAll(C, Flag, Value, true);
        }

        /// <summary>
        /// Clears only csLoading; no other flag or component changes.
        /// </summary>
        public static void Loaded(Component Self) => SetState(Self, 0, TComponentState.csLoading);

        public static void Updating(Component Self) => SetState(Self, TComponentState.csUpdating, 0);

        public static void Updated(Component Self) => SetState(Self, 0, TComponentState.csUpdating);

        public static void SetAncestor(Component Self, bool Value) => SetStateAll(Self, TComponentState.csAncestor, Value, true);

        /// <summary>
        /// With SetChildren false only this component changes.
        /// </summary>
        public static void SetDesigning(Component Self, bool Value, [DefaultParameterValue(true)] bool SetChildren) => SetStateAll(Self, TComponentState.csDesigning, Value, SetChildren);

        public static void SetInline(Component Self, bool Value) => SetState(Self, Value ? TComponentState.csInline : 0, Value ? 0 : TComponentState.csInline);

        public static void SetDesignInstance(Component Self, bool Value) => SetState(Self, Value ? TComponentState.csDesignInstance : 0, Value ? 0 : TComponentState.csDesignInstance);

        public static void SetSubComponent(Component Self, bool IsSubComponent)
        {
            TComponentData D = GetData(Self);
            if (IsSubComponent) D.Style |= TComponentStyle.csSubComponent; else D.Style &= ~TComponentStyle.csSubComponent;
        }

        public static object GetTag(Component Self) => GetData(Self).Tag;

        public static void SetTag(Component Self, object Value) => GetData(Self).Tag = Value;

        public static int get_DesignInfo(Component Self) => GetData(Self).DesignInfo;

        public static void set_DesignInfo(Component Self, int Value) => GetData(Self).DesignInfo = Value;

        //-- children and parents ---------------------------------------------------------------------

        public static void GetChildren(Component Self, TGetChildProc Proc, Component Root) { }

        /// <summary>
        /// The defaults: no child owner, no parent, and the component is its own child parent.
        /// </summary>
        public static Component GetChildOwner(Component Self) => null;

        public static Component GetChildParent(Component Self) => Self;

        public static Component GetParentComponent(Component Self) => null;

        public static bool HasParent(Component Self) => false;

        public static void SetParentComponent(Component Self, Component Value) { }

        public static void SetChildOrder(Component Self, Component Child, int Order) { }

        public static void SetComponentParent(Component Instance, Component Parent)
        {
            if (Instance is IComponentService S) S.SetParentComponent(Parent); else SetParentComponent(Instance, Parent);
        }

        /// <summary>
        /// Gives null when the site is absent or not a TComponentSite.
        /// </summary>
        public static TComponentSite GetSiteObject(Component Self) => Self.Site as TComponentSite;

        //-- streaming -------------------------------------------------------------------------------

        public static void ReadState(Component Self, TReader Reader) => Reader.ReadData(Self);

        public static void WriteState(Component Self, TWriter Writer) => Writer.WriteData(Self);

        /// <summary>
        /// The design position (Left and Top, the two halves of DesignInfo) streams as two
        /// properties, written when it differs from the ancestor's.
        /// </summary>
        public static void DefineProperties(Component Self, TFiler Filer)
        {
            // DesignInfo packs Left in the low 16 bits and Top in the high 16. Example: Left 10,
            // Top 20 gives 20 << 16 | 10 = 1310730. Each half is compared as a signed 16-bit value
            // with the ancestor's, or with 0 when there is no ancestor component, so a zero
            // position with no ancestor is not written.
            int Info = Filer.Ancestor is Component A ? get_DesignInfo(A) : 0;
            int Mine = get_DesignInfo(Self);
            // The reader masks to 16 bits so a negative Left does not spill into Top: -5 is kept
            // as 0xFFFB and written back as (short)0xFFFB = -5; the high half is kept.
            Filer.DefineProperty("Left", R => set_DesignInfo(Self, (get_DesignInfo(Self) & unchecked((int)0xFFFF0000)) | (R.ReadInteger() & 0xFFFF)),
                W => W.WriteInteger((short)(get_DesignInfo(Self) & 0xFFFF)), (short)(Mine & 0xFFFF) != (short)(Info & 0xFFFF));
            // The reader keeps the low half and shifts the new Top into the high half; the
            // writer's arithmetic shift gives back the signed value.
            Filer.DefineProperty("Top", R => set_DesignInfo(Self, (get_DesignInfo(Self) & 0xFFFF) | (R.ReadInteger() << 16)),
                W => W.WriteInteger((short)(get_DesignInfo(Self) >> 16)), (short)(Mine >> 16) != (short)(Info >> 16));
        }

        //-- actions ---------------------------------------------------------------------------------

        public static bool ExecuteAction(Component Self, TBasicAction Action)
        {
            // The action decides whether it serves this component; false lets the caller try other
            // targets.
            if (!Action.HandlesTarget(Self)) return false;
            Action.ExecuteTarget(Self);
            return true;
        }

        public static bool UpdateAction(Component Self, TBasicAction Action)
        {
            if (!Action.HandlesTarget(Self)) return false;
            Action.UpdateTarget(Self);
            return true;
        }

        //-- the rest --------------------------------------------------------------------------------

        public static void PaletteCreated(Component Self) { }

        /// <summary>
        /// Registration of a class as a COM server: nothing to do on this platform.
        /// </summary>
        public static void UpdateRegistry(DelphiClass Self, bool Register, [In] string ClassID, [In] string ProgID) { }
    }

    /// <summary>
    /// TPersistent's methods for any object (object first).
    /// </summary>
    public static class TPersistentHelper
    {
        static TPersistentHelper()
        {
            // Runs Unit's static constructor first, as TComponentHelper does, so the message
            // routines are ready.
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public static void Create(MarshalByRefObject Self) { }

        /// <summary>
        /// Hands the copy to the source's AssignTo; a null source cannot be assigned.
        /// </summary>
        public static void Assign(MarshalByRefObject Self, MarshalByRefObject Source)
        {
            // An IPersistentComponent source copies itself through its own AssignTo; any other
            // non-null source reaches the default AssignTo, which throws; a null source throws
            // with "nil" as its name.
            if (Source is IPersistentComponent P) P.AssignTo(Self);
            else if (Source != null) AssignTo(Source, Self);
            else AssignError(Self, null);
        }

        /// <summary>
        /// The last resort: nothing knows how to copy Self into Dest.
        /// </summary>
        public static void AssignTo(MarshalByRefObject Self, MarshalByRefObject Dest)
        {
            // The arguments turn round here: Self is the source of the failed copy and Dest its
            // target.
            AssignError(Dest, Self);
        }

        static void AssignError(object Dest, object Source)
        {
            // The message gets the source's class name first and the destination's second, "nil"
            // standing for null.
            string SourceName = Source != null ? Source.GetType().Name : "nil";
            throw new EConvertError(SysUtils.Unit.Format(Elrevia.Delphi.System.Unit.bft(typeof(RTLConsts.Unit), RTLConsts.Unit.SAssignError),
                new object[] { SourceName, Dest?.GetType().Name ?? "nil" }));
        }

        public static void DefineProperties(MarshalByRefObject Self, TFiler Filer) { }

        public static MarshalByRefObject GetOwner(MarshalByRefObject Self) => null;

        internal static MarshalByRefObject OwnerOf(object Self)
        {
            // An IPersistentComponent answers for itself; a plain component gives its owner from
            // the table; anything else has none.
            if (Self is IPersistentComponent P) return P.GetOwner();
            if (Self is Component C) return TComponentHelper.get_Owner(C);
            return null;
        }

        /// <summary>
        /// A component's name; else the class name, after the owner's name path and a dot when
        /// there is one.
        /// </summary>
        public static string GetNamePath(MarshalByRefObject Self) => DefaultNamePath(Self);

        /// <summary>
        /// The object's own GetNamePath (a component's name when it has none of its own).
        /// </summary>
        internal static string NamePathOf(object Self)
        {
            // Routes to the object's own GetNamePath when it has one; a null object gives an empty
            // path.
            if (Self is IPersistentComponent P) return P.GetNamePath();
            if (Self is Component C) return TComponentHelper.GetNamePath(C);
            return Self == null ? "" : DefaultNamePath(Self);
        }

        internal static string DefaultNamePath(object Self)
        {
            // The class name, prefixed by the owner's path and a dot when the owner's path is not
            // empty. Example: an object of class TItem whose GetOwner is a component named Form1
            // gives "Form1.TItem".
            string Result = Self.GetType().Name;
            MarshalByRefObject Owner = OwnerOf(Self);
            if (Owner != null)
            {
                string S = NamePathOf(Owner);
                if (!string.IsNullOrEmpty(S)) Result = S + "." + Result;
            }
            return Result;
        }

        public static IDesignerNotify GetRootDesigner(MarshalByRefObject Self)
        {
            MarshalByRefObject Owner = OwnerOf(Self);
            // Only an owner that implements IPersistentComponent can supply a designer; a plain
            // component owner gives null.
            return Owner is IPersistentComponent P ? P.GetRootDesigner() : null;
        }

        internal static void CallDefineProperties(object Instance, TFiler Filer)
        {
            // An IPersistentComponent defines its own properties, a plain component gets the
            // design-position pair, and any other object defines none.
            if (Instance is IPersistentComponent P) P.DefineProperties(Filer);
            else if (Instance is Component C) TComponentHelper.DefineProperties(C, Filer);
        }
    }
}
