/*
 * Applies a provider's delta packet to a data source and builds a packet of the rows that failed.
 * ApplyUpdates and RowRequest load a packet into the shared FUpdateTree between BeginUpdate and
 * EndUpdate, and clear the tree afterwards even when an exception is raised. InternalUpdateRecord
 * resolves the tree's current delta row. It fires the provider's before and after events and
 * dispatches to the abstract DoUpdate, DoDelete or DoInsert. On an exception it asks
 * HandleUpdateError whether to skip, abort or retry. FErrorCount, FMaxErrors and FPrevResponse
 * carry state between those calls, and ApplyUpdates resets them before any updates run.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Variants=Elrevia.Vcl.Variants;
using SysUtils=Elrevia.Vcl.SysUtils;
using Db=Elrevia.Vcl.Db;
using DBClient=Elrevia.Vcl.DBClient;
using DSIntf=Elrevia.Vcl.DSIntf;
using MidConst=Elrevia.Vcl.MidConst;
using Classes=Elrevia.Vcl.Classes;
using Elrevia.Vcl.Provider;

namespace Elrevia.Vcl.Provider
{
   public abstract class TCustomResolver: System.ComponentModel.Component, IDisposable, Classes.IComponentService, Classes.IPersistentComponent
   {
      /// <summary>
      /// Running the Provider unit's class constructor first makes its unit-level initialization
      /// happen before any resolver is used.
      /// </summary>
      static TCustomResolver( ) { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Provider.Unit).TypeHandle); }
      /// <summary>
      /// Class reference for TCustomResolver: Shared holds the instance built by the static
      /// constructor, and building it also triggers TCustomResolver's own static initialization.
      /// </summary>
      [CLSCompliant(false)] [ComVisible(false)]
      public class ResolverClass : DelphiClass
      {
         public static ResolverClass Shared;
         static ResolverClass() { Shared = new ResolverClass( ); System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TCustomResolver).TypeHandle); }
         /// <summary>
         /// Records TCustomResolver's type handle as the instance type this class reference
         /// describes.
         /// </summary>
         public ResolverClass( ):base() { FInstanceTypeHandle = typeof(TCustomResolver).TypeHandle; }

         /// <summary>
         /// Builds a resolver through reflection, passing AProvider to the constructor that takes a
         /// provider; a subclass of this class reference can override it to create another resolver
         /// type.
         /// </summary>
         public virtual object CreateResolver([In] TBaseProvider AProvider)
         {
            return Activator.CreateInstance(typeof(TCustomResolver), AProvider);
         }

         protected internal virtual void UpdateRegistry([In] bool Register, [In] string ClassID, [In] string ProgID) => TComponentHelper.UpdateRegistry(this, Register, ClassID, ProgID);
      };

      /// <summary>
      /// Owning provider; the code reads its Options and event handlers through the Provider
      /// property.
      /// </summary>
      internal TBaseProvider FProvider;
      /// <summary>
      /// Response chosen by the last HandleUpdateError call; InternalUpdateRecord checks it when it
      /// retries a row and sets it back to rrSkip once the row is finished.
      /// </summary>
      internal TResolverResponse FPrevResponse;
      /// <summary>
      /// Error count and limit for the current ApplyUpdates call; both are passed by reference to
      /// HandleUpdateError, which raises the count and may lower the limit to force a stop.
      /// </summary>
      internal int FErrorCount;
      internal int FMaxErrors;
      /// <summary>
      /// Holds the loaded delta and the error dataset; it is created once in the constructor,
      /// reused by every ApplyUpdates and RowRequest call, cleared after each one and freed in
      /// Dispose.
      /// </summary>
      internal TUpdateTree FUpdateTree;
      /// <summary>
      /// Makes the body of Dispose run only once, so a second call does not free the tree again.
      /// </summary>
      protected internal bool Disposed_;
      /// <summary>
      /// Registers the component through the helper, with the provider given as the owner argument,
      /// then builds the root update tree with no parent.
      /// </summary>
      public TCustomResolver([In] TBaseProvider AProvider)
      {
         TComponentHelper.Create(this, AProvider);
         FProvider = AProvider;
         FUpdateTree = new TUpdateTree(null, this);
      }

      protected internal TBaseProvider Provider
      {
         get
         {
            return FProvider;
         }

      }

      /// <summary>
      /// HandleUpdateError calls this before the provider's error event, so a subclass can fill the
      /// tree's conflict data for the handler to inspect.
      /// </summary>
      protected internal abstract void InitializeConflictBuffer([In][Out] TUpdateTree Tree);
      /// <summary>
      /// Decides how a failed row continues and returns true only for rrMerge or rrApply, which
      /// tells InternalUpdateRecord to retry the row. The default is rrSkip while ErrorCount is
      /// below MaxErrors and rrAbort otherwise, and the OnUpdateError handler may change it.
      /// Example with MaxErrors 2: after two skipped errors ErrorCount is 2, so the default is
      /// rrAbort; the count becomes 3 and MaxErrors is set to 2, so 3 &lt;= 2 is false.
      /// </summary>
      protected internal bool HandleUpdateError([In] TUpdateTree Tree, [In] Db.EUpdateError E, [In][Out] ref int MaxErrors, [In][Out] ref int ErrorCount)
      {
         Db.TUpdateKind UpdateKind = Tree.Delta.UpdateKind();
         TResolverResponse Response;
         if (ErrorCount < MaxErrors)
            Response = TResolverResponse.rrSkip;
         else
            Response = TResolverResponse.rrAbort;
         // Any exception from InitializeConflictBuffer is caught here and not rethrown, so the
         // error event still fires.
         try {
            InitializeConflictBuffer(Tree);
         } catch (Exception Ex) {
            object Wrapped = Ex is RuntimeWrappedException ? ((RuntimeWrappedException)Ex).WrappedException : Ex;
            Elrevia.Delphi.System.Unit.bfr = Wrapped;
            Elrevia.Delphi.System.Unit.bfr = null;
         }
         if ((this.Provider.get_OnUpdateError() != null))
            this.Provider.get_OnUpdateError()(this.Provider, Tree.Delta, E, UpdateKind, ref Response);
         // Only skip and abort count as errors; rrMerge, rrApply and any other response leave both
         // counters unchanged.
         if (Response == TResolverResponse.rrSkip || Response == TResolverResponse.rrAbort)
         {
            ErrorCount++;
            // Going past the limit turns the response into an abort, even when the handler chose
            // rrSkip.
            if (ErrorCount > MaxErrors)
               Response = TResolverResponse.rrAbort;
            // Setting MaxErrors one below ErrorCount makes the ErrorCount <= MaxErrors test in
            // InternalUpdateRecord fail. Example: a handler that aborts the first error with a
            // limit of 5 gives a count of 1 and a limit of 0, so InternalUpdateRecord returns
            // false.
            if (Response == TResolverResponse.rrAbort)
               MaxErrors = ErrorCount - 1;
            if (Response == TResolverResponse.rrSkip || Response == TResolverResponse.rrAbort)
               LogUpdateError(Tree, E, Response);
         }
         // Stored so that a retry of the same row can check whether the chosen response fits its
         // update kind.
         FPrevResponse = Response;
         return Response == TResolverResponse.rrMerge || Response == TResolverResponse.rrApply;
      }

      /// <summary>
      /// Adds the delta row's new values to the error dataset as an rrApply record;
      /// InternalUpdateRecord calls it when poPropogateChanges is set and new values were modified.
      /// </summary>
      protected internal void LogUpdateRecord([In] TUpdateTree Tree)
      {
         Tree.InitErrorPacket(null, TResolverResponse.rrApply);
         int I;
         object v;
         // Stop becomes FieldCount, so with no fields the body never runs. Blob, ftBytes and
         // ftVarBytes fields are left out, and so are clear values, so only assigned values of the
         // other fields are copied by field name.
         int Stop = Tree.Delta.FieldCount - 1;
         I = 0;
         if (I <= Stop)
         {
            Stop++;
            do
            {
               if (!(Elrevia.Delphi.System.Unit.bgf(Tree.Delta.Fields[I]) as Db.TField.TFieldClass).IsBlob())
               {
                  Db.TFieldType DataType = Tree.Delta.Fields[I].DataType;
                  if (DataType != Db.TFieldType.ftBytes && DataType != Db.TFieldType.ftVarBytes)
                  {
                     v = Tree.Delta.Fields[I].NewValue;
                     if (!Variants.Unit.VarIsClear(v))
                        Tree.ErrorDS.FieldByName(Tree.Delta.Fields[I].FieldName).Value = v;
                  }
               }
               I++;
            }
            while (!(I == Stop));
         }
         ((DBClient.TCustomClientDataSet)(Tree.ErrorDS)).Post();
      }

      /// <summary>
      /// Writes a skipped or aborted row to the error dataset after InitErrorPacket is given the
      /// exception and the response. Field values are copied only when the delta carries current
      /// values, but the record is posted in both cases, so a row without current values still gets
      /// an entry.
      /// </summary>
      protected internal void LogUpdateError([In] TUpdateTree Tree, [In] Db.EUpdateError E, [In] TResolverResponse Response)
      {
         Tree.InitErrorPacket(E, Response);
         if (Tree.Delta.HasCurValues())
         {
            int I;
            object v;
            int Stop = Tree.Delta.FieldCount - 1;
            I = 0;
            if (I <= Stop)
            {
               Stop++;
               do
               {
                  // Uses the same field filter as LogUpdateRecord, but reads CurValue instead of
                  // NewValue.
                  if (!(Elrevia.Delphi.System.Unit.bgf(Tree.Delta.Fields[I]) as Db.TField.TFieldClass).IsBlob())
                  {
                     Db.TFieldType DataType = Tree.Delta.Fields[I].DataType;
                     if (DataType != Db.TFieldType.ftBytes && DataType != Db.TFieldType.ftVarBytes)
                     {
                        v = Tree.Delta.Fields[I].CurValue;
                        if (!Variants.Unit.VarIsClear(v))
                           Tree.ErrorDS.FieldByName(Tree.Delta.Fields[I].FieldName).Value = v;
                     }
                  }
                  I++;
               }
               while (!(I == Stop));
            }
         }
         ((DBClient.TCustomClientDataSet)(Tree.ErrorDS)).Post();
      }

      /// <summary>
      /// Marks delta fields as key fields from the source's key list. ExtractFieldName takes one
      /// name at a time and moves the position P, which starts at 1, past that name. Each name is
      /// matched case-insensitively against a field's Origin, not its FieldName, and only the first
      /// matching field gets pfInKey. A null or empty list does nothing.
      /// </summary>
      protected internal void InitKeyFields([In] TUpdateTree Tree, [In] TPacketDataSet ADelta)
      {
         int I, J;
         string S;
         int P;
         string KeyFields = ((Db.IProviderSupport)Tree.Source).PSGetKeyFields();
         P = 1;
         while (P <= (KeyFields?.Length ?? 0))
         {
            S = Db.Unit.ExtractFieldName(KeyFields, ref P);
            J = ADelta.FieldCount - 1;
            I = 0;
            if (I <= J)
            {
               J++;
               do
               {
                  if (SysUtils.Unit.CompareText(S, ADelta.Fields[I].Origin) == 0)
                  {
                     ADelta.Fields[I].ProviderFlags = ADelta.Fields[I].ProviderFlags | Db.TProviderFlags.pfInKey;
                     break;
                  }
                  I++;
               }
               while (!(I == J));
            }
         }
      }

      /// <summary>
      /// Hook that runs before a tree is resolved; it does nothing in this class.
      /// </summary>
      protected internal virtual void InternalBeforeResolve([In] TUpdateTree Tree)
      {
      }

      /// <summary>
      /// Resolves the tree's current delta row and returns false once the error count is above the
      /// limit, including after an abort has lowered the limit. The loop repeats only when
      /// HandleUpdateError answers rrMerge or rrApply, and the retry then reads current values
      /// through UseCurValues.
      /// </summary>
      protected internal bool InternalUpdateRecord([In] TUpdateTree Tree)
      {
         Db.TUpdateKind UpdateKind;
         Db.EUpdateError UpdateException = null;
         Db.EUpdateError NextException = null;
         // Each row starts from the plain delta values; only a retry switches to current values.
         Tree.Delta.UseCurValues = false;
         while(true)
         {
            try {
               UpdateKind = Tree.Delta.UpdateKind();
               // A retried insert may not use merge or apply, and merge may not be used while the
               // row still has merge conflicts; raising here sends the row back through the error
               // handling. On a first attempt FPrevResponse is rrSkip, so this check passes.
               if (((UpdateKind == Db.TUpdateKind.ukInsert) && (FPrevResponse == TResolverResponse.rrMerge || FPrevResponse == TResolverResponse.rrApply)) || ((FPrevResponse == TResolverResponse.rrMerge) && Tree.Delta.HasMergeConflicts()))
                  Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(MidConst.Unit), "Elrevia.Vcl.MidConst:SInvalidResponse"), null);
               bool Applied = false;
               int MyRecNo;
               // The row position is saved so that, if BeforeUpdateRecord moves the cursor, it is
               // put back before the row is written and before AfterUpdateRecord runs.
               MyRecNo = Tree.Delta.RecNo;
               try {
                  if ((this.Provider.get_BeforeUpdateRecord() != null))
                     this.Provider.get_BeforeUpdateRecord()(this.Provider, Tree.Source, Tree.Delta, UpdateKind, ref Applied);
               } finally {
                  if (Tree.Delta.RecNo != MyRecNo)
                     Tree.Delta.RecNo = MyRecNo;
               }
               // When a BeforeUpdateRecord handler sets Applied, the option checks and Do methods
               // are skipped for this row, but AfterUpdateRecord still runs.
               if (!Applied)
               {
                  switch (UpdateKind)
                  {
                     case Db.TUpdateKind.ukModify:
                        // A disabled operation raises an exception, which goes through the same
                        // error handling as a failed write.
                        if ((this.Provider.Options & TProviderOptions.poDisableEdits) != 0) throw new Exception(Elrevia.Delphi.System.Unit.bft(typeof(MidConst.Unit), "Elrevia.Vcl.MidConst:SNoEditsAllowed"));
                        DoUpdate(Tree);
                        break;

                     case Db.TUpdateKind.ukDelete:
                        if ((this.Provider.Options & TProviderOptions.poDisableDeletes) != 0) throw new Exception(Elrevia.Delphi.System.Unit.bft(typeof(MidConst.Unit), "Elrevia.Vcl.MidConst:SNoDeletesAllowed"));
                        DoDelete(Tree);
                        break;

                     case Db.TUpdateKind.ukInsert:
                        if ((this.Provider.Options & TProviderOptions.poDisableInserts) != 0) throw new Exception(Elrevia.Delphi.System.Unit.bft(typeof(MidConst.Unit), "Elrevia.Vcl.MidConst:SNoInsertsAllowed"));
                        DoInsert(Tree);
                        break;
                  }
               }
               if ((this.Provider.get_AfterUpdateRecord() != null))
                  this.Provider.get_AfterUpdateRecord()(this.Provider, Tree.Source, Tree.Delta, UpdateKind);
               // With poPropogateChanges set, a row whose new values changed during the update is
               // logged to the error dataset as an rrApply record.
               if (((this.Provider.Options & TProviderOptions.poPropogateChanges) != 0) && Tree.Delta.NewValuesModified)
                  LogUpdateRecord(Tree);
               Elrevia.Delphi.System.Unit.bfr = null;
               break;
            } catch (Exception E) {
               // Keeps at most two exceptions: the older one is freed, the previous one moves to
               // UpdateException, and the source builds NextException from E and that previous
               // exception, so the error for a retried row can refer to its earlier failure.
               Elrevia.Delphi.System.Unit.bfr = E;
               {
                  TObjectHelper.Free(UpdateException);
                  UpdateException = NextException;
                  NextException = ((Db.IProviderSupport)Tree.Source).PSGetUpdateException(E, UpdateException);
                  // A true result retries the same row with current values; false ends the attempt
                  // for this row.
                  if (HandleUpdateError(Tree, NextException, ref FMaxErrors, ref FErrorCount))
                  {
                     Tree.Delta.UseCurValues = true;
                     Elrevia.Delphi.System.Unit.bfr = null;
                     continue;
                  }
               }
               Elrevia.Delphi.System.Unit.bfr = null;
               break;
            }
         }
         // Both kept exceptions are freed after the loop, and FPrevResponse is reset so the next
         // row starts without a retry response.
         TObjectHelper.Free(UpdateException);
         TObjectHelper.Free(NextException);
         FPrevResponse = TResolverResponse.rrSkip;
         return FErrorCount <= FMaxErrors;
      }

      /// <summary>
      /// Subclasses write the row to the data source; any exception they raise enters the error
      /// handling in InternalUpdateRecord.
      /// </summary>
      protected internal abstract void DoUpdate([In] TUpdateTree Tree);
      protected internal abstract void DoDelete([In] TUpdateTree Tree);
      protected internal abstract void DoInsert([In] TUpdateTree Tree);
      /// <summary>
      /// Called around the body of ApplyUpdates and RowRequest and empty in this class; EndUpdate
      /// runs even when that body throws.
      /// </summary>
      protected internal virtual void BeginUpdate( )
      {
      }

      protected internal virtual void EndUpdate( )
      {
      }

      /// <summary>
      /// Hooks for tree data that do nothing in this class.
      /// </summary>
      protected internal virtual void InitTreeData([In] TUpdateTree Tree)
      {
      }

      protected internal virtual void FreeTreeData([In] TUpdateTree Tree)
      {
      }

      /// <summary>
      /// Loads Row as the delta, asks the tree to refresh it with Options, and returns the delta's
      /// data. That data is read before the inner finally block clears the tree, and EndUpdate is
      /// called even when an exception is raised.
      /// </summary>
      [return: Variants.OleVariant]
      protected internal virtual object RowRequest([Variants.OleVariant] object Row, [In] DBClient.TFetchOptions Options)
      {
         BeginUpdate( );
         try {
            FUpdateTree.InitDelta(Row);
            try {
               FUpdateTree.RefreshData(Options);
               return FUpdateTree.Delta.Data;
            } finally {
               FUpdateTree.Clear( );
            }
         } finally {
            EndUpdate( );
         }
      }

      /// <summary>
      /// Applies a delta packet and returns the error packet, or Null when the tree has no errors,
      /// with ErrorCount set to the number of counted errors. OnUpdateData runs on the delta before
      /// the counters are reset. A MaxErrors of -1 means no limit: it becomes Int32.MaxValue, so
      /// the default response in HandleUpdateError stays rrSkip.
      /// </summary>
      [return: Variants.OleVariant]
      protected internal virtual object ApplyUpdates([In][Variants.OleVariant] object Delta, [In] int MaxErrors, [Out] out int ErrorCount)
      {
         object result = default(object);
         BeginUpdate( );
         try {
            FUpdateTree.InitDelta(Delta);
            try {
               this.Provider.DoOnUpdateData(FUpdateTree.Delta);
               FPrevResponse = TResolverResponse.rrSkip;
               if (MaxErrors == -1) {
                  MaxErrors = Int32.MaxValue;
               }
               FMaxErrors = MaxErrors;
               FErrorCount = 0;
               FUpdateTree.DoUpdates( );
               ErrorCount = FErrorCount;
               if (FUpdateTree.HasErrors)
               {
                  // Four bytes hold the integer that GetProp reads, and the finally block frees
                  // the buffer. When the call succeeds and the XML stream mode is nonzero, the
                  // error dataset is streamed and converted to a variant packet; otherwise its
                  // Data is returned as it is.
                  IntPtr StrmPtr = Marshal.AllocHGlobal(4);
                  try {
                     int Status = FUpdateTree.ErrorDS.DSBase.GetProp(DSIntf.DSProp.dspropXML_STREAMMODE, StrmPtr);
                     if ((Status == 0) && (Marshal.ReadInt32(StrmPtr) != 0))
                     {
                        IntPtr Tmp;
                        FUpdateTree.ErrorDS.Check(FUpdateTree.ErrorDS.DSBase.StreamDS(out Tmp));
                        DSIntf.Unit.DataPacketToVariant(Tmp, ref result);
                     }
                     else
                        result = FUpdateTree.ErrorDS.Data;
                  } finally {
                     Marshal.FreeHGlobal(StrmPtr);
                  }
               }
               else
                  result = Variants.OleVariantHelper.op_Implicit(Variants.Unit.Null());
            } finally {
               FUpdateTree.Clear( );
            }
         } finally {
            EndUpdate( );
         }
         return result;
      }

      /// <summary>
      /// Frees the update tree through a local of type object, because FreeAndNil takes an object
      /// by reference, and then stores the nulled result back in the field.
      /// </summary>
      public virtual void Dispose( )
      {
         if (!Disposed_)
         {
            Object TempUpdateTree = FUpdateTree as Object;
            SysUtils.Unit.FreeAndNil(ref TempUpdateTree);
            FUpdateTree = TempUpdateTree as TUpdateTree;
            base.Dispose( );
            Disposed_ = true;
         }
      }

      /// <summary>
      /// The Name and Tag members forward to TComponentHelper with this instance.
      /// </summary>
      [return: Classes.TComponentName]
      protected internal string GetName( ) => TComponentHelper.GetName(this);
      [SpecialName] [return: Classes.TComponentName] public string get_Name( ) => GetName();
      protected internal virtual void SetName([In][Classes.TComponentName] string NewName) => TComponentHelper.SetName(this, NewName);
      /// <summary>
      /// Each explicit interface member calls the protected virtual version, so a subclass override
      /// is also reached through IComponentService and IPersistentComponent.
      /// </summary>
      void Classes.IComponentService.SetName(string NewName)
      {
         SetName(NewName);
      }

      [SpecialName] public void set_Name([In][Classes.TComponentName] string NewName) => SetName(NewName);
      public bool stored_Name( ) => TComponentHelper.stored_Name(this);
      [return: Variants.Variant] protected internal object GetTag( ) => TComponentHelper.GetTag(this);
      [Browsable(true)]
      [Variants.Variant] public object Tag { [return: Variants.Variant] get { return GetTag(); } [param: Variants.Variant] set { SetTag(value); } }

      protected internal void SetTag([In][Variants.Variant] object Value) => TComponentHelper.SetTag(this, Value);
      protected internal void ChangeName([In][Classes.TComponentName] string NewName) => TComponentHelper.ChangeName(this, NewName);
      protected internal virtual void DefineProperties([In] Classes.TFiler Filer) => TComponentHelper.DefineProperties(this, Filer);
      void Classes.IPersistentComponent.DefineProperties(Classes.TFiler Filer)
      {
         DefineProperties(Filer);
      }

      protected internal virtual void GetChildren([In] Classes.TGetChildProc Proc, [In] System.ComponentModel.Component Root) => TComponentHelper.GetChildren(this, Proc, Root);
      void Classes.IComponentService.GetChildren(Classes.TGetChildProc Proc, System.ComponentModel.Component Root)
      {
         GetChildren(Proc, Root);
      }

      protected internal virtual System.ComponentModel.Component GetChildOwner( ) => TComponentHelper.GetChildOwner(this);
      System.ComponentModel.Component Classes.IComponentService.GetChildOwner( )
      {
         return GetChildOwner();
      }

      protected internal virtual System.ComponentModel.Component GetChildParent( ) => TComponentHelper.GetChildParent(this);
      System.ComponentModel.Component Classes.IComponentService.GetChildParent( )
      {
         return GetChildParent();
      }

      protected internal virtual System.MarshalByRefObject GetOwner( ) => TComponentHelper.GetOwner(this);
      System.MarshalByRefObject Classes.IPersistentComponent.GetOwner( )
      {
         return GetOwner();
      }

      protected internal Classes.TComponentSite GetSiteObject( ) => TComponentHelper.GetSiteObject(this);
      protected internal void HandleDisposed([In] object Sender, [In] EventArgs Args) => TComponentHelper.HandleDisposed(this, Sender, Args);
      protected internal virtual void Loaded( ) => TComponentHelper.Loaded(this);
      void Classes.IComponentService.Loaded( )
      {
         Loaded();
      }

      protected internal virtual void Notification([In] System.ComponentModel.Component AComponent, [In] Classes.TOperation Operation) => TComponentHelper.Notification(this, AComponent, Operation);
      void Classes.IComponentService.Notification(System.ComponentModel.Component AComponent, Classes.TOperation Operation)
      {
         Notification(AComponent, Operation);
      }

      protected internal virtual void PaletteCreated( ) => TComponentHelper.PaletteCreated(this);
      void Classes.IComponentService.PaletteCreated( )
      {
         PaletteCreated();
      }

      protected internal virtual void ReadState([In] Classes.TReader Reader) => TComponentHelper.ReadState(this, Reader);
      void Classes.IComponentService.ReadState(Classes.TReader Reader)
      {
         ReadState(Reader);
      }

      /// <summary>
      /// The state setters forward to the helper; SetDesigning defaults SetChildren to true.
      /// </summary>
      protected internal void SetAncestor([In] bool Value) => TComponentHelper.SetAncestor(this, Value);
      protected internal void SetDesigning([In] bool Value, [In][DefaultParameterValue(true)] bool SetChildren) => TComponentHelper.SetDesigning(this, Value, SetChildren);
      protected internal void SetInline([In] bool Value) => TComponentHelper.SetInline(this, Value);
      protected internal void SetDesignInstance([In] bool Value) => TComponentHelper.SetDesignInstance(this, Value);
      protected internal virtual void SetChildOrder([In] System.ComponentModel.Component Child, [In] int Order) => TComponentHelper.SetChildOrder(this, Child, Order);
      void Classes.IComponentService.SetChildOrder(System.ComponentModel.Component Child, int Order)
      {
         SetChildOrder(Child, Order);
      }

      protected internal virtual void Updating( ) => TComponentHelper.Updating(this);
      void Classes.IComponentService.Updating( )
      {
         Updating();
      }
      protected internal virtual void Updated( ) => TComponentHelper.Updated(this);
      void Classes.IComponentService.Updated( )
      {
         Updated();
      }

      protected internal virtual void ValidateRename([In] System.ComponentModel.Component AComponent, [In] string CurName, [In] string NewName) => TComponentHelper.ValidateRename(this, AComponent, CurName, NewName);
      void Classes.IComponentService.ValidateRename(System.ComponentModel.Component AComponent, string CurName, string NewName)
      {
         ValidateRename(AComponent, CurName, NewName);
      }

      protected internal virtual void ValidateContainer([In] System.ComponentModel.Component AComponent) => TComponentHelper.ValidateContainer(this, AComponent);
      void Classes.IComponentService.ValidateContainer(System.ComponentModel.Component AComponent)
      {
         ValidateContainer(AComponent);
      }

      protected internal virtual void ValidateInsert([In] System.ComponentModel.Component AComponent) => TComponentHelper.ValidateInsert(this, AComponent);
      void Classes.IComponentService.ValidateInsert(System.ComponentModel.Component AComponent)
      {
         ValidateInsert(AComponent);
      }

      protected internal virtual void WriteState([In] Classes.TWriter Writer) => TComponentHelper.WriteState(this, Writer);
      void Classes.IComponentService.WriteState(Classes.TWriter Writer)
      {
         WriteState(Writer);
      }

      /// <summary>
      /// The public component operations forward to TComponentHelper with this instance; the two
      /// static ones take the target component as a parameter.
      /// </summary>
      public void DestroyComponents( ) => TComponentHelper.DestroyComponents(this);
      public void Destroying( ) => TComponentHelper.Destroying(this);
      public virtual bool ExecuteAction([In] Classes.TBasicAction Action) => TComponentHelper.ExecuteAction(this, Action);
      public System.ComponentModel.Component FindComponent([In] string AName) => TComponentHelper.FindComponent(this, AName);
      public void FreeNotification([In] System.ComponentModel.Component AComponent) => TComponentHelper.FreeNotification(this, AComponent);
      public void RemoveFreeNotification([In] System.ComponentModel.Component AComponent) => TComponentHelper.RemoveFreeNotification(this, AComponent);
      public virtual System.ComponentModel.Component GetParentComponent( ) => TComponentHelper.GetParentComponent(this);
      public virtual string GetNamePath( ) => TComponentHelper.GetNamePath(this);
      public virtual bool HasParent( ) => TComponentHelper.HasParent(this);
      public void InsertComponent([In] System.ComponentModel.Component AComponent) => TComponentHelper.InsertComponent(this, AComponent);
      public void RemoveComponent([In] System.ComponentModel.Component AComponent) => TComponentHelper.RemoveComponent(this, AComponent);
      public virtual void SetParentComponent([In] System.ComponentModel.Component Value) => TComponentHelper.SetParentComponent(this, Value);
      public void SetSubComponent([In] bool IsSubComponent) => TComponentHelper.SetSubComponent(this, IsSubComponent);
      public virtual bool UpdateAction([In] Classes.TBasicAction Action) => TComponentHelper.UpdateAction(this, Action);
      public bool IsImplementorOf([In] object I) => TComponentHelper.IsImplementorOf(this, I);
      public bool ReferenceInterface([In] object I, [In] Classes.TOperation Operation) => TComponentHelper.ReferenceInterface(this, I, Operation);
      public static void ChangeComponentName([In] System.ComponentModel.Component Instance, [In] string NewName) => TComponentHelper.ChangeComponentName(Instance, NewName);
      public static void SetComponentParent([In] System.ComponentModel.Component Instance, [In] System.ComponentModel.Component Parent) => TComponentHelper.SetComponentParent(Instance, Parent);
      /// <summary>
      /// Assign, AssignTo and GetRootDesigner forward to TPersistentHelper.
      /// </summary>
      protected internal virtual void AssignTo([In] System.MarshalByRefObject Dest) => TPersistentHelper.AssignTo(this, Dest);
      void Classes.IPersistentComponent.AssignTo(System.MarshalByRefObject Dest)
      {
         AssignTo(Dest);
      }

      public virtual void Assign([In] System.MarshalByRefObject Source) => TPersistentHelper.Assign(this, Source);
      public virtual Classes.IDesignerNotify GetRootDesigner( ) => TPersistentHelper.GetRootDesigner(this);
      /// <summary>
      /// The object-level services forward to TObjectHelper; the static ones take the class
      /// reference as Self instead of an instance.
      /// </summary>
      public void Free( ) => TObjectHelper.Free(this);
      public DelphiClass ClassType( ) => TObjectHelper.ClassType(this);
      public static string ClassName([In] ResolverClass Self) => TObjectHelper.ClassName(Self);
      public static bool ClassNameIs([In] ResolverClass Self, [In] string Name) => TObjectHelper.ClassNameIs(Self, Name);
      public static DelphiClass ClassParent([In] ResolverClass Self) => TObjectHelper.ClassParent(Self);
      public static Type ClassInfo([In] ResolverClass Self) => TObjectHelper.ClassInfo(Self);
      public static bool InheritsFrom([In] ResolverClass Self, [In] DelphiClass AClass) => TObjectHelper.InheritsFrom(Self, AClass);
      public static System.Reflection.MemberInfo MethodAddress([In] ResolverClass Self, [In] string AName) => TObjectHelper.MethodAddress(Self, AName);
      public static string MethodName([In] ResolverClass Self, [In] System.Reflection.MemberInfo ACode) => TObjectHelper.MethodName(Self, ACode);
      public object FieldAddress([In] string AName) => TObjectHelper.FieldAddress(this, AName);
      public void Dispatch([In][Out] ref object Message) => TObjectHelper.Dispatch(this, ref Message);
   }

}
