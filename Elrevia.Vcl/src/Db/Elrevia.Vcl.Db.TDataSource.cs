/*
 * Connects data-aware links to one dataset and relays that dataset's notifications to them. It
 * also defines a field whose value is a nested dataset, and a typed collection of check
 * constraints. TDataSource keeps a list of TDataLink objects. A dataset calls DataEvent, which
 * either recomputes the source's own state from Enabled and the dataset's State, or forwards the
 * event to the links (non-visual before visual) and then raises OnDataChange or OnUpdateData.
 * TDataSetField creates its nested dataset lazily from the owning dataset and switches its field
 * list between that dataset's Fields and its own. The remaining component, persistence and
 * class-info members forward, directly or through an explicit interface member, to
 * TComponentHelper, TPersistentHelper or TObjectHelper.
 */
using System;
using System.Collections.Generic;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Contnrs;
using Elrevia.Vcl.Variants;
using Elrevia.Vcl.Db;


namespace Elrevia.Vcl.Db
{
	/// <summary>
	/// Sits between one dataset and any number of data links. FState follows the dataset's State
	/// only while Enabled is true and a dataset is attached; otherwise it is dsInactive. Links and
	/// handlers are notified from changes to that value.
	/// </summary>
	public  class TDataSource: System.ComponentModel.Component, System.IDisposable, Elrevia.Vcl.Classes.IComponentService, Elrevia.Vcl.Classes.IPersistentComponent
	{
		/// <summary>
		/// SetDataSet never writes this field itself. It only calls RemoveDataSource on the current
		/// dataset and AddDataSource on the new one.
		/// </summary>
		internal TDataSet FDataSet;
		/// <summary>
		/// Created by the constructor. Dispose detaches every link through RemoveDataLink before
		/// the list itself is freed.
		/// </summary>
		internal TObjectList FDataLinks;
		/// <summary>
		/// Set to true by the constructor. Changing it through SetEnabled always reruns
		/// UpdateState.
		/// </summary>
		internal bool FEnabled;
		/// <summary>
		/// Set to true by the constructor. Edit is the only reader here.
		/// </summary>
		internal bool FAutoEdit;
		/// <summary>
		/// Changed only by SetState, which ignores assignments of the value already held.
		/// </summary>
		internal TDataSetState FState;
		internal TNotifyEvent FOnStateChange;
		internal TDataChangeEvent FOnDataChange;
		internal TNotifyEvent FOnUpdateData;
		/// <summary>
		/// Set at the end of Dispose so that a second Dispose call does nothing.
		/// </summary>
		protected internal bool Disposed_;

		/// <summary>
		/// The link's FDataSource is assigned before UpdateBufferCount and UpdateState run, so both
		/// already see this source. The buffer count is refreshed only when a dataset is attached.
		/// </summary>
		internal void AddDataLink(TDataLink DataLink)
		{
			DataLinks.Add(DataLink);
			DataLink.FDataSource = this;
			if ((object) DataSet != null)
				DataSet.UpdateBufferCount();
			DataLink.UpdateState();
		}

		/// <summary>
		/// Entry point for dataset notifications. deUpdateState recomputes this source's state, and
		/// SetState tells the links if it changed. Every other event is discarded while the state
		/// is dsInactive.
		/// </summary>
		internal void DataEvent(TDataEvent Event, object Info)
		{
			if (Event == TDataEvent.deUpdateState)
				UpdateState();
			else
				if (FState != TDataSetState.dsInactive)
				{
					// Links hear the event before any handler on this source runs. Events with no
					// case below, for example ones other than the seven listed, reach only the
					// links.
					NotifyDataLinks(Event, Info);

					switch (Event)
					{
						// Info must be a TField or null here, because a direct cast throws
						// InvalidCastException for any other type.
						case TDataEvent.deFieldChange:						
							{
								if ((object) FOnDataChange != null)
									FOnDataChange((object) this, (TField) Info);
								break;
							}

						// These four events report a change with no specific field, so
						// OnDataChange receives null as its field argument.
						case TDataEvent.deRecordChange:
						case TDataEvent.deDataSetChange: 
						case TDataEvent.deDataSetScroll: 
						case TDataEvent.deLayoutChange:
							{

								if ((object) FOnDataChange != null)
									FOnDataChange((object) this, null);
								break;
							}

						// deUpdateRecord raises OnUpdateData only, not OnDataChange.
						case TDataEvent.deUpdateRecord:
							{

								if ((object) FOnUpdateData != null)
									FOnUpdateData((object) this);
								break;

							}
					}
				}
		}

		/// <summary>
		/// Two passes over the same list: links whose VisualControl is false are notified first,
		/// then those whose VisualControl is true. With a visual link V and a non-visual link N, N
		/// always hears an event before V does.
		/// </summary>
		internal void NotifyDataLinks(TDataEvent Event, object Info)
		{
			NotifyLinkTypes(Event, Info, false);
			NotifyLinkTypes(Event, Info, true);
		}

		internal void NotifyLinkTypes(TDataEvent Event, object Info, bool LinkType)
		{
			int X;


			// Walks from the last index down to 0. A link that removes itself from FDataLinks
			// during its own DataEvent therefore does not cause a later link to be skipped.
			for (X = FDataLinks.Count - 1; X >= 0; X--)
			{
				TDataLink DataLink = FDataLinks[X] as TDataLink;
				{

					if (LinkType == DataLink.VisualControl)
						DataLink.DataEvent(Event, Info);
				}
			}
		}

		/// <summary>
		/// Mirrors AddDataLink in reverse order. FDataSource is cleared before the link leaves the
		/// list, so the link's UpdateState sees no source. The dataset's buffer count is recomputed
		/// afterwards, without the removed link.
		/// </summary>
		internal void RemoveDataLink(TDataLink DataLink)
		{
			DataLink.FDataSource = null;
			DataLinks.Remove(DataLink);
			DataLink.UpdateState();
			if ((object) DataSet != null)
				DataSet.UpdateBufferCount();
		}

		/// <summary>
		/// The circular check comes before any detaching. Assigning a dataset whose chain of
		/// sources leads back here therefore reaches DatabaseError while the current dataset is
		/// still attached. Passing null only detaches. Assigning the dataset already held detaches
		/// it and attaches it again.
		/// </summary>
		internal void SetDataSet(TDataSet ADataSet)
		{
			if (IsLinkedTo(ADataSet))
				Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SCircularDataLink"), this);
			if ((object) FDataSet != null)
				FDataSet.RemoveDataSource(this);
			if ((object) ADataSet != null)
				ADataSet.AddDataSource(this);
		}

		/// <summary>
		/// UpdateState runs even when the value is unchanged; SetState then discards the assignment
		/// if the state is the same.
		/// </summary>
		internal void SetEnabled(bool Value)
		{
			FEnabled = Value;
			UpdateState();
		}

		/// <summary>
		/// Does nothing unless the state really changes. Links are told through deUpdateState
		/// directly, bypassing the dsInactive filter in DataEvent. Example: dsInactive to dsBrowse
		/// notifies the links, then OnStateChange, then OnDataChange with a null field. dsBrowse to
		/// dsEdit notifies the links and OnStateChange only.
		/// </summary>
		internal void SetState(TDataSetState Value)
		{
			if (FState != Value)
			{
				TDataSetState OldState = FState;
				FState = Value;
				NotifyDataLinks(TDataEvent.deUpdateState, null);
				// While the component is being destroyed, links are still notified, but neither
				// handler on this source is raised.
				if ((Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(this) & TComponentState.csDestroying) == 0)
				{
					if ((object) FOnStateChange != null)
						FOnStateChange((object) this);
					if (OldState == TDataSetState.dsInactive)
						if ((object) FOnDataChange != null)
							FOnDataChange((object) this, null);
				}

			}
		}

		/// <summary>
		/// Three outcomes. If Enabled is true and a dataset is attached, the dataset's State is
		/// copied. If Enabled is true but no dataset is attached, the state becomes dsInactive. If
		/// Enabled is false, the state is dsInactive whatever the dataset's state is.
		/// </summary>
		internal void UpdateState()
		{
			if (Enabled)
				if ((object) DataSet != null)
					SetState(DataSet.State);
				else
					SetState(TDataSetState.dsInactive);
			else
				SetState(TDataSetState.dsInactive);
		}

		protected internal TObjectList DataLinks
		{
			get
			{
				return FDataLinks;
			}
		}

		/// <summary>
		/// The component helper is initialised before any field is set. The link list starts empty,
		/// and Enabled and AutoEdit both start true.
		/// </summary>
		public TDataSource(System.ComponentModel.Component AOwner)
		{
			Elrevia.Vcl.Classes.TComponentHelper.Create(this, AOwner);
			FDataLinks = new TObjectList(false);
			FEnabled = true;
			FAutoEdit = true;
		}

		/// <summary>
		/// OnStateChange is cleared first, so it cannot be raised by the teardown that follows. The
		/// dataset is then detached, and each link is removed individually before the list and the
		/// base component are disposed.
		/// </summary>
		public virtual void Dispose()
		{
			if (!Disposed_) {
				FOnStateChange = null;
				SetDataSet(null);
				if (FDataLinks != null) {
					// Takes the last link each time; each RemoveDataLink shrinks the list by one
					// until it is empty.
					while (FDataLinks.Count > 0)
						RemoveDataLink((TDataLink) FDataLinks.Last());
					// FreeAndNil takes an object by reference, so the list passes through an
					// object local and is cast back afterwards, leaving FDataLinks null.
					object FStackVar_0 = (object) FDataLinks;
					Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref FStackVar_0);
					FDataLinks = FStackVar_0 as TObjectList;
				}
				base.Dispose();
				Disposed_ = true;
			}
		}

		/// <summary>
		/// Puts the dataset into edit mode only when AutoEdit is true and the state is dsBrowse; in
		/// any other case nothing happens. State can be dsBrowse only after UpdateState copied it
		/// from an attached dataset.
		/// </summary>
		public void Edit()
		{
			if (AutoEdit)
				if (State == TDataSetState.dsBrowse)
					DataSet.Edit();
		}

		/// <summary>
		/// Walks up the chain of sources starting from the given dataset. At each dataset, it
		/// returns true if that dataset's DataSetField belongs to a dataset whose source is this
		/// one, or if the dataset's own source is this one. Otherwise it moves on to that source's
		/// dataset. Example: B's source is S1, S1.DataSet is C, and C's source is this, so the
		/// result is true. A null dataset, or one with no source, ends the walk with false.
		/// </summary>
		public bool IsLinkedTo(TDataSet DataSet)
		{
			TDataSource DataSource;


			if ((object) DataSet != null)
				do
				{
					if ((object) DataSet.DataSetField != null)
						if (Object.Equals(DataSet.DataSetField.DataSet.GetDataSource(), (TDataSource) this))
							return true;
					DataSource = DataSet.GetDataSource();
					if ((object) DataSource == null)
						break;
					if (Object.Equals(DataSource, (TDataSource) this))
						return true;
					DataSet = DataSource.DataSet;
				}
				while ((object) DataSet != null);
			return false;
		}

		/// <summary>
		/// Read-only from outside the class; only SetState changes it.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public TDataSetState State
		{
			get
			{
				return FState;
			}
		}

		/// <summary>
		/// Consulted only by Edit; setting it triggers no notification.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute((short)(-1))]
		[System.ComponentModel.Browsable(true)]
		public bool AutoEdit
		{
			get
			{
				return FAutoEdit;
			}

			set
			{
				FAutoEdit = value;
			}
		}

		/// <summary>
		/// Assignment goes through SetDataSet and its circular-link check.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		public TDataSet DataSet
		{
			get
			{
				return FDataSet;
			}

			set
			{
				SetDataSet(value);
			}
		}

		/// <summary>
		/// Assignment recomputes the state immediately, so disabling the source notifies links as
		/// if the dataset had closed.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute((short)(-1))]
		[System.ComponentModel.Browsable(true)]
		public bool Enabled
		{
			get
			{
				return FEnabled;
			}

			set
			{
				SetEnabled(value);
			}
		}

		/// <summary>
		/// MethodImplOptions.Synchronized on an instance member locks on the instance. Reads and
		/// writes of the handler are therefore serialised with the event accessors below.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public TNotifyEvent get_OnStateChange()
		{
			return FOnStateChange;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void set_OnStateChange(TNotifyEvent Value)
		{
			FOnStateChange = Value;
		}

		/// <summary>
		/// Holds a single handler. Add replaces any stored handler instead of combining with it.
		/// Remove clears the handler only when given the same delegate reference that is stored;
		/// any other delegate leaves it in place.
		/// </summary>
		public event TNotifyEvent OnStateChange
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				set_OnStateChange(value);
			}

			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				if ((object) get_OnStateChange() == (object) value)
					set_OnStateChange(null);
			}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public TDataChangeEvent get_OnDataChange()
		{
			return FOnDataChange;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void set_OnDataChange(TDataChangeEvent Value)
		{
			FOnDataChange = Value;
		}

		/// <summary>
		/// Follows the same single-handler rules as OnStateChange. DataEvent and SetState raise it
		/// with a TField or null.
		/// </summary>
		public event TDataChangeEvent OnDataChange
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				set_OnDataChange(value);
			}

			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				if ((object) get_OnDataChange() == (object) value)
					set_OnDataChange(null);
			}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public TNotifyEvent get_OnUpdateData()
		{
			return FOnUpdateData;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void set_OnUpdateData(TNotifyEvent Value)
		{
			FOnUpdateData = Value;
		}

		/// <summary>
		/// Follows the same single-handler rules as OnStateChange, and is raised only for
		/// deUpdateRecord.
		/// </summary>
		public event TNotifyEvent OnUpdateData
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				set_OnUpdateData(value);
			}

			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				if ((object) get_OnUpdateData() == (object) value)
					set_OnUpdateData(null);
			}
		}

		/// <summary>
		/// From here to Dispatch, members pass this to a helper class. The explicit
		/// IComponentService and IPersistentComponent members call the protected virtual versions,
		/// so overrides in subclasses still apply when the class is called through the interfaces.
		/// </summary>
		[return: Elrevia.Vcl.Classes.TComponentName()]
		protected internal String GetName()
		{
			return Elrevia.Vcl.Classes.TComponentHelper.GetName(this);
		}

		[System.Runtime.CompilerServices.SpecialName]
		[return: Elrevia.Vcl.Classes.TComponentName()]
		public String get_Name()
		{
			return GetName();
		}

		protected internal virtual void SetName([System.Runtime.InteropServices.InAttribute()] [Elrevia.Vcl.Classes.TComponentName()] String NewName)
		{
			Elrevia.Vcl.Classes.TComponentHelper.SetName(this, NewName);
		}

		/// <summary>
		/// Routes the interface call through the virtual SetName, so a subclass override is
		/// honoured.
		/// </summary>
		void Elrevia.Vcl.Classes.IComponentService.SetName(String NewName)
		{
			this.SetName(NewName);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void set_Name([System.Runtime.InteropServices.InAttribute()] [Elrevia.Vcl.Classes.TComponentName()] String NewName)
		{
			SetName(NewName);
		}

		public Boolean stored_Name()
		{
			return Elrevia.Vcl.Classes.TComponentHelper.stored_Name(this);
		}

		[return: Elrevia.Vcl.Variants.Variant()]
		protected internal Object GetTag()
		{
			return Elrevia.Vcl.Classes.TComponentHelper.GetTag(this);
		}

		[Elrevia.Vcl.Variants.Variant()]
		[System.ComponentModel.Browsable(true)]
		public Object Tag
		{
			[return: Elrevia.Vcl.Variants.Variant()]
			get
			{
				return GetTag();
			}

			[param: Elrevia.Vcl.Variants.Variant()]
			set
			{
				SetTag(value);
			}
		}

		protected internal void SetTag([Elrevia.Vcl.Variants.Variant()] Object Value)
		{
			Elrevia.Vcl.Classes.TComponentHelper.SetTag(this, Value);
		}

		protected internal void ChangeName([System.Runtime.InteropServices.InAttribute()] [Elrevia.Vcl.Classes.TComponentName()] String NewName)
		{
			Elrevia.Vcl.Classes.TComponentHelper.ChangeName(this, NewName);
		}

		/// <summary>
		/// Called through IPersistentComponent as well, via the explicit member below.
		/// </summary>
		protected internal virtual void DefineProperties(Elrevia.Vcl.Classes.TFiler Filer)
		{
			Elrevia.Vcl.Classes.TComponentHelper.DefineProperties(this, Filer);
		}

		void Elrevia.Vcl.Classes.IPersistentComponent.DefineProperties(Elrevia.Vcl.Classes.TFiler Filer)
		{
			this.DefineProperties(Filer);
		}

		protected internal virtual void GetChildren(Elrevia.Vcl.Classes.TGetChildProc Proc, System.ComponentModel.Component Root)
		{
			Elrevia.Vcl.Classes.TComponentHelper.GetChildren(this, Proc, Root);
		}

		void Elrevia.Vcl.Classes.IComponentService.GetChildren(Elrevia.Vcl.Classes.TGetChildProc Proc, System.ComponentModel.Component Root)
		{
			this.GetChildren(Proc, Root);
		}

		protected internal virtual System.ComponentModel.Component GetChildOwner()
		{
			return Elrevia.Vcl.Classes.TComponentHelper.GetChildOwner(this);
		}

		System.ComponentModel.Component Elrevia.Vcl.Classes.IComponentService.GetChildOwner()
		{
			return this.GetChildOwner();
		}

		protected internal virtual System.ComponentModel.Component GetChildParent()
		{
			return Elrevia.Vcl.Classes.TComponentHelper.GetChildParent(this);
		}

		System.ComponentModel.Component Elrevia.Vcl.Classes.IComponentService.GetChildParent()
		{
			return this.GetChildParent();
		}

		protected internal virtual System.MarshalByRefObject GetOwner()
		{
			return Elrevia.Vcl.Classes.TComponentHelper.GetOwner(this);
		}

		System.MarshalByRefObject Elrevia.Vcl.Classes.IPersistentComponent.GetOwner()
		{
			return this.GetOwner();
		}

		protected internal Elrevia.Vcl.Classes.TComponentSite GetSiteObject()
		{
			return Elrevia.Vcl.Classes.TComponentHelper.GetSiteObject(this);
		}

		protected internal void HandleDisposed(Object Sender, System.EventArgs Args)
		{
			Elrevia.Vcl.Classes.TComponentHelper.HandleDisposed(this, Sender, Args);
		}

		protected internal virtual void Loaded()
		{
			Elrevia.Vcl.Classes.TComponentHelper.Loaded(this);
		}

		void Elrevia.Vcl.Classes.IComponentService.Loaded()
		{
			this.Loaded();
		}

		protected internal virtual void Notification(System.ComponentModel.Component AComponent, Elrevia.Vcl.Classes.TOperation Operation)
		{
			Elrevia.Vcl.Classes.TComponentHelper.Notification(this, AComponent, Operation);
		}

		void Elrevia.Vcl.Classes.IComponentService.Notification(System.ComponentModel.Component AComponent, Elrevia.Vcl.Classes.TOperation Operation)
		{
			this.Notification(AComponent, Operation);
		}

		protected internal virtual void PaletteCreated()
		{
			Elrevia.Vcl.Classes.TComponentHelper.PaletteCreated(this);
		}

		void Elrevia.Vcl.Classes.IComponentService.PaletteCreated()
		{
			this.PaletteCreated();
		}

		protected internal virtual void ReadState(Elrevia.Vcl.Classes.TReader Reader)
		{
			Elrevia.Vcl.Classes.TComponentHelper.ReadState(this, Reader);
		}

		void Elrevia.Vcl.Classes.IComponentService.ReadState(Elrevia.Vcl.Classes.TReader Reader)
		{
			this.ReadState(Reader);
		}

		protected internal void SetAncestor(bool Value)
		{
			Elrevia.Vcl.Classes.TComponentHelper.SetAncestor(this, Value);
		}

		protected internal void SetDesigning(bool Value, [System.Runtime.InteropServices.DefaultParameterValue(true)] bool SetChildren)
		{
			Elrevia.Vcl.Classes.TComponentHelper.SetDesigning(this, Value, SetChildren);
		}

		protected internal void SetInline(bool Value)
		{
			Elrevia.Vcl.Classes.TComponentHelper.SetInline(this, Value);
		}

		protected internal void SetDesignInstance(bool Value)
		{
			Elrevia.Vcl.Classes.TComponentHelper.SetDesignInstance(this, Value);
		}

		protected internal virtual void SetChildOrder(System.ComponentModel.Component Child, int Order)
		{
			Elrevia.Vcl.Classes.TComponentHelper.SetChildOrder(this, Child, Order);
		}

		void Elrevia.Vcl.Classes.IComponentService.SetChildOrder(System.ComponentModel.Component Child, int Order)
		{
			this.SetChildOrder(Child, Order);
		}

		protected internal virtual void Updating()
		{
			Elrevia.Vcl.Classes.TComponentHelper.Updating(this);
		}

		void Elrevia.Vcl.Classes.IComponentService.Updating()
		{
			this.Updating();
		}

		protected internal virtual void Updated()
		{
			Elrevia.Vcl.Classes.TComponentHelper.Updated(this);
		}

		void Elrevia.Vcl.Classes.IComponentService.Updated()
		{
			this.Updated();
		}

		protected internal virtual void ValidateRename(System.ComponentModel.Component AComponent, [System.Runtime.InteropServices.InAttribute()] System.String CurName, [System.Runtime.InteropServices.InAttribute()] System.String NewName)
		{
			Elrevia.Vcl.Classes.TComponentHelper.ValidateRename(this, AComponent, CurName, NewName);
		}

		void Elrevia.Vcl.Classes.IComponentService.ValidateRename(System.ComponentModel.Component AComponent, System.String CurName, System.String NewName)
		{
			this.ValidateRename(AComponent, CurName, NewName);
		}

		protected internal virtual void ValidateContainer(System.ComponentModel.Component AComponent)
		{
			Elrevia.Vcl.Classes.TComponentHelper.ValidateContainer(this, AComponent);
		}

		void Elrevia.Vcl.Classes.IComponentService.ValidateContainer(System.ComponentModel.Component AComponent)
		{
			this.ValidateContainer(AComponent);
		}

		protected internal virtual void ValidateInsert(System.ComponentModel.Component AComponent)
		{
			Elrevia.Vcl.Classes.TComponentHelper.ValidateInsert(this, AComponent);
		}

		void Elrevia.Vcl.Classes.IComponentService.ValidateInsert(System.ComponentModel.Component AComponent)
		{
			this.ValidateInsert(AComponent);
		}

		protected internal virtual void WriteState(Elrevia.Vcl.Classes.TWriter Writer)
		{
			Elrevia.Vcl.Classes.TComponentHelper.WriteState(this, Writer);
		}

		void Elrevia.Vcl.Classes.IComponentService.WriteState(Elrevia.Vcl.Classes.TWriter Writer)
		{
			this.WriteState(Writer);
		}

		public void DestroyComponents()
		{
			Elrevia.Vcl.Classes.TComponentHelper.DestroyComponents(this);
		}

		public void Destroying()
		{
			Elrevia.Vcl.Classes.TComponentHelper.Destroying(this);
		}

		public virtual bool ExecuteAction(Elrevia.Vcl.Classes.TBasicAction Action)
		{
			return Elrevia.Vcl.Classes.TComponentHelper.ExecuteAction(this, Action);
		}

		public System.ComponentModel.Component FindComponent([System.Runtime.InteropServices.InAttribute()] System.String AName)
		{
			return Elrevia.Vcl.Classes.TComponentHelper.FindComponent(this, AName);
		}

		public void FreeNotification(System.ComponentModel.Component AComponent)
		{
			Elrevia.Vcl.Classes.TComponentHelper.FreeNotification(this, AComponent);
		}

		public void RemoveFreeNotification(System.ComponentModel.Component AComponent)
		{
			Elrevia.Vcl.Classes.TComponentHelper.RemoveFreeNotification(this, AComponent);
		}

		public virtual System.ComponentModel.Component GetParentComponent()
		{
			return Elrevia.Vcl.Classes.TComponentHelper.GetParentComponent(this);
		}

		public virtual String GetNamePath()
		{
			return Elrevia.Vcl.Classes.TComponentHelper.GetNamePath(this);
		}

		public virtual bool HasParent()
		{
			return Elrevia.Vcl.Classes.TComponentHelper.HasParent(this);
		}

		public void InsertComponent(System.ComponentModel.Component AComponent)
		{
			Elrevia.Vcl.Classes.TComponentHelper.InsertComponent(this, AComponent);
		}

		public void RemoveComponent(System.ComponentModel.Component AComponent)
		{
			Elrevia.Vcl.Classes.TComponentHelper.RemoveComponent(this, AComponent);
		}

		public virtual void SetParentComponent(System.ComponentModel.Component Value)
		{
			Elrevia.Vcl.Classes.TComponentHelper.SetParentComponent(this, Value);
		}

		public void SetSubComponent(bool IsSubComponent)
		{
			Elrevia.Vcl.Classes.TComponentHelper.SetSubComponent(this, IsSubComponent);
		}

		public virtual bool UpdateAction(Elrevia.Vcl.Classes.TBasicAction Action)
		{
			return Elrevia.Vcl.Classes.TComponentHelper.UpdateAction(this, Action);
		}

		public bool IsImplementorOf([System.Runtime.InteropServices.InAttribute()] Object I)
		{
			return Elrevia.Vcl.Classes.TComponentHelper.IsImplementorOf(this, I);
		}

		public bool ReferenceInterface([System.Runtime.InteropServices.InAttribute()] Object I, Elrevia.Vcl.Classes.TOperation Operation)
		{
			return Elrevia.Vcl.Classes.TComponentHelper.ReferenceInterface(this, I, Operation);
		}

		/// <summary>
		/// Static, so it acts on the given Instance rather than on this.
		/// </summary>
		public static void ChangeComponentName(System.ComponentModel.Component Instance, [System.Runtime.InteropServices.InAttribute()] System.String NewName)
		{
			Elrevia.Vcl.Classes.TComponentHelper.ChangeComponentName(Instance, NewName);
		}

		public static void SetComponentParent(System.ComponentModel.Component Instance, System.ComponentModel.Component Parent)
		{
			Elrevia.Vcl.Classes.TComponentHelper.SetComponentParent(Instance, Parent);
		}

		protected internal virtual void AssignTo(System.MarshalByRefObject Dest)
		{
			Elrevia.Vcl.Classes.TPersistentHelper.AssignTo(this, Dest);
		}

		void Elrevia.Vcl.Classes.IPersistentComponent.AssignTo(System.MarshalByRefObject Dest)
		{
			this.AssignTo(Dest);
		}

		public virtual void Assign(System.MarshalByRefObject Source)
		{
			Elrevia.Vcl.Classes.TPersistentHelper.Assign(this, Source);
		}

		public virtual Elrevia.Vcl.Classes.IDesignerNotify GetRootDesigner()
		{
			return Elrevia.Vcl.Classes.TPersistentHelper.GetRootDesigner(this);
		}

		public void Free()
		{
			Elrevia.Delphi.System.TObjectHelper.Free(this);
		}

		public Elrevia.Delphi.System.DelphiClass ClassType()
		{
			return Elrevia.Delphi.System.TObjectHelper.ClassType(this);
		}

		/// <summary>
		/// The static class-info members take a DataSourceMetaClass as Self rather than an
		/// instance.
		/// </summary>
		public static String ClassName(Elrevia.Vcl.Db.TDataSource.DataSourceMetaClass Self)
		{
			return Elrevia.Delphi.System.TObjectHelper.ClassName(Self);
		}

		public static bool ClassNameIs(Elrevia.Vcl.Db.TDataSource.DataSourceMetaClass Self, [System.Runtime.InteropServices.InAttribute()] System.String Name)
		{
			return Elrevia.Delphi.System.TObjectHelper.ClassNameIs(Self, Name);
		}

		public static Elrevia.Delphi.System.DelphiClass ClassParent(Elrevia.Vcl.Db.TDataSource.DataSourceMetaClass Self)
		{
			return Elrevia.Delphi.System.TObjectHelper.ClassParent(Self);
		}

		public static System.Type ClassInfo(Elrevia.Vcl.Db.TDataSource.DataSourceMetaClass Self)
		{
			return Elrevia.Delphi.System.TObjectHelper.ClassInfo(Self);
		}

		public static bool InheritsFrom(Elrevia.Vcl.Db.TDataSource.DataSourceMetaClass Self, Elrevia.Delphi.System.DelphiClass AClass)
		{
			return Elrevia.Delphi.System.TObjectHelper.InheritsFrom(Self, AClass);
		}

		public static System.Reflection.MemberInfo MethodAddress(Elrevia.Vcl.Db.TDataSource.DataSourceMetaClass Self, [System.Runtime.InteropServices.InAttribute()] System.String AName)
		{
			return Elrevia.Delphi.System.TObjectHelper.MethodAddress(Self, AName);
		}

		public static String MethodName(Elrevia.Vcl.Db.TDataSource.DataSourceMetaClass Self, System.Reflection.MemberInfo ACode)
		{
			return Elrevia.Delphi.System.TObjectHelper.MethodName(Self, ACode);
		}

		public Object FieldAddress([System.Runtime.InteropServices.InAttribute()] System.String AName)
		{
			return Elrevia.Delphi.System.TObjectHelper.FieldAddress(this, AName);
		}

		public void Dispatch(ref Object Message)
		{
			Elrevia.Delphi.System.TObjectHelper.Dispatch(this, ref Message);
		}

		/// <summary>
		/// Forces the Unit type's static constructor to run before TDataSource is first used.
		/// </summary>
		static TDataSource()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
		/// <summary>
		/// Class-reference object for TDataSource, exposed through the shared Prototype.
		/// CreateInstance builds a new source with the given owner.
		/// </summary>
		[System.CLSCompliantAttribute(false)]
		[System.Runtime.InteropServices.ComVisibleAttribute(false)]
		public class DataSourceMetaClass: Elrevia.Delphi.System.DelphiClass
		{
			public static Elrevia.Vcl.Db.TDataSource.DataSourceMetaClass Prototype;
			public DataSourceMetaClass(): base()
			{
				FInstanceTypeHandle = typeof(TDataSource).TypeHandle;
			}

			/// <summary>
			/// Creates the prototype first, then forces TDataSource's static constructor, which in
			/// turn runs Unit's.
			/// </summary>
			static DataSourceMetaClass()
			{
				Prototype = new TDataSource.DataSourceMetaClass();
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TDataSource).TypeHandle);
			}

			public virtual Object CreateInstance(System.ComponentModel.Component AOwner)
			{
				return new TDataSource(AOwner);
			}

			/// <summary>
			/// Passes the metaclass itself, not a TDataSource instance, to the helper.
			/// </summary>
			protected internal virtual void UpdateRegistry(bool Register, [System.Runtime.InteropServices.InAttribute()] System.String ClassID, [System.Runtime.InteropServices.InAttribute()] System.String ProgID)
			{
				Elrevia.Vcl.Classes.TComponentHelper.UpdateRegistry(this, Register, ClassID, ProgID);
			}
		}
	}

}

namespace Elrevia.Vcl.Db
{
	/// <summary>
	/// A field whose value is a nested dataset. FNestedDataSet is created on first demand, and
	/// FFields points either at the nested dataset's Fields or at FOwnedFields. FOwnedDataSet is
	/// freed on Dispose.
	/// </summary>
	public  class TDataSetField: TObjectField
	{
		internal TDataSet FOwnedDataSet;
		internal TDataSet FNestedDataSet;
		internal bool FIncludeObjectField;

		/// <summary>
		/// Creates the nested dataset through the owning dataset's CreateNestedDataSet only if none
		/// exists yet and the owning dataset is not in csReading. While the owning dataset is
		/// reading, the result stays null and a later call tries again.
		/// </summary>
		internal TDataSet GetNestedDataSet()
		{
			if ((object) FNestedDataSet == null)
				if ((Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(DataSet) & Elrevia.Vcl.Classes.TComponentState.csReading) == 0)
					FNestedDataSet = DataSet.CreateNestedDataSet(this);
			return FNestedDataSet;
		}

		/// <summary>
		/// The old nested dataset is closed, unlinked from this field and removed from the owner's
		/// NestedDataSets. A non-null Value is then registered with the owner and becomes the
		/// source of FFields; this path dereferences DataSet, so it needs an owning dataset. Null
		/// restores FOwnedFields.
		/// </summary>
		internal void AssignNestedDataSet(TDataSet Value)
		{
			if ((object) FNestedDataSet != null)
			{
				FNestedDataSet.Close();
				FNestedDataSet.FDataSetField = null;
				if ((object) DataSet != null)
					DataSet.NestedDataSets.Remove(FNestedDataSet);
			}
			if ((object) Value != null)
			{
				DataSet.NestedDataSets.Add(Value);
				FFields = Value.Fields;
			}
			else
				FFields = FOwnedFields;
			FNestedDataSet = Value;
		}

		/// <summary>
		/// If a nested dataset exists, CheckInactive runs on it before the flag changes. If none
		/// exists yet, the flag changes with no check.
		/// </summary>
		internal void SetIncludeObjectField(bool Value)
		{
			if ((object) FNestedDataSet != null)
				FNestedDataSet.CheckInactive();
			FIncludeObjectField = Value;
		}

		/// <summary>
		/// After the inherited binding runs, binding opens the nested dataset if it is inactive and
		/// unbinding closes it. When no nested dataset exists, nothing further happens.
		/// </summary>
		protected internal override void Bind(bool Binding)
		{
			base.Bind(Binding);
			if ((object) FNestedDataSet != null)
				if (Binding)
				{
					if (FNestedDataSet.State == TDataSetState.dsInactive)
						FNestedDataSet.Open();
				}
				else
					FNestedDataSet.Close();
		}

		/// <summary>
		/// Reading NestedDataSet can create the nested dataset lazily. The field is modifiable only
		/// if the inherited check passes and that dataset exists and is Active.
		/// </summary>
		protected internal override bool GetCanModify()
		{
			return base.GetCanModify() && (object) NestedDataSet != null && FNestedDataSet.Active;
		}

		/// <summary>
		/// Triggers lazy creation of the nested dataset before the inherited getter runs.
		/// </summary>
		protected internal override TFields GetFields()
		{
			if ((object) FNestedDataSet == null)
				GetNestedDataSet();
			return base.GetFields();
		}

		/// <summary>
		/// Fixes the data type as ftDataSet at construction.
		/// </summary>
		public TDataSetField(System.ComponentModel.Component AOwner): base(AOwner)
		{
			SetDataType(TFieldType.ftDataSet);
		}

		/// <summary>
		/// AssignNestedDataSet(null) closes and detaches the nested dataset and restores
		/// FOwnedFields. The owned dataset is freed afterwards, and FOwnedDataSet is left null.
		/// </summary>
		public override void Dispose()
		{
			if (!Disposed_) {
				AssignNestedDataSet(null);
				object FStackVar_0 = (object) FOwnedDataSet;
				Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref FStackVar_0);
				FOwnedDataSet = FStackVar_0 as TDataSet;
				base.Dispose();
				Disposed_ = true;
			}
		}

		/// <summary>
		/// Reading this property can create the nested dataset; the getter returns null while the
		/// owning dataset is still reading.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public TDataSet NestedDataSet
		{
			get
			{
				return GetNestedDataSet();
			}
		}

		[System.ComponentModel.DefaultValueAttribute((short)0)]
		[System.ComponentModel.Browsable(true)]
		public bool IncludeObjectField
		{
			get
			{
				return FIncludeObjectField;
			}

			set
			{
				SetIncludeObjectField(value);
			}
		}

		static TDataSetField()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
		/// <summary>
		/// Class-reference object for TDataSetField. Its parent is
		/// ObjectFieldFactory.DefaultInstance, and CreateComponent constructs a new field with the
		/// given owner.
		/// </summary>
		[System.CLSCompliantAttribute(false)]
		[System.Runtime.InteropServices.ComVisibleAttribute(false)]
		public class DataSetFieldMetaClass: Elrevia.Vcl.Db.TObjectField.ObjectFieldFactory
		{
			public static Elrevia.Vcl.Db.TDataSetField.DataSetFieldMetaClass Prototype;
			public DataSetFieldMetaClass(): base()
			{
				FInstanceTypeHandle = typeof(TDataSetField).TypeHandle;
				FClassParent = Elrevia.Vcl.Db.TObjectField.ObjectFieldFactory.DefaultInstance;
			}

			static DataSetFieldMetaClass()
			{
				Prototype = new TDataSetField.DataSetFieldMetaClass();
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TDataSetField).TypeHandle);
			}

			public override Object CreateComponent(System.ComponentModel.Component AOwner)
			{
				return new TDataSetField(AOwner);
			}
		}
	}

}

namespace Elrevia.Vcl.Db
{
	/// <summary>
	/// Collection whose items are TCheckConstraint objects. The owner passed to the constructor is
	/// reported back by GetOwner.
	/// </summary>
	public  class TCheckConstraints: Elrevia.Vcl.Classes.TCollection
	{
		internal MarshalByRefObject FOwner;

		/// <summary>
		/// Because of the as cast, an item that is not a TCheckConstraint comes back as null.
		/// </summary>
		internal TCheckConstraint GetItem(int Index)
		{
			return base.GetItem(Index) as TCheckConstraint;
		}

		internal void SetItem(int Index, TCheckConstraint Value)
		{
			base.SetItem(Index, Value);
		}

		protected internal override System.MarshalByRefObject GetOwner()
		{
			return FOwner;
		}

		/// <summary>
		/// Passes the TCheckConstraint class prototype to the collection as its item class.
		/// </summary>
		public TCheckConstraints(System.MarshalByRefObject Owner): base(Elrevia.Vcl.Db.TCheckConstraint.CheckConstraintMetaClass.Prototype)
		{
			FOwner = Owner;
		}

		/// <summary>
		/// Returns the new item as a TCheckConstraint, or null if the base Add produced some other
		/// type.
		/// </summary>
		public TCheckConstraint Add()
		{
			return base.Add() as TCheckConstraint;
		}

		/// <summary>
		/// IndexerName makes the indexer appear under the name Items instead of the default Item.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerNameAttribute("Items")]
		[System.ComponentModel.Browsable(false)]
		public TCheckConstraint this[int Index]
		{
			get
			{
				return GetItem(Index);
			}

			set
			{
				SetItem(Index, value);
			}
		}

		static TCheckConstraints()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
		/// <summary>
		/// Class-reference object for TCheckConstraints. Its parent is CollectionMetaClass.aqg, and
		/// CreateInstance builds a collection for the given owner.
		/// </summary>
		[System.CLSCompliantAttribute(false)]
		[System.Runtime.InteropServices.ComVisibleAttribute(false)]
		public class CheckConstraintsMetaClass: Elrevia.Vcl.Classes.TCollection.CollectionMetaClass
		{
			public static Elrevia.Vcl.Db.TCheckConstraints.CheckConstraintsMetaClass Prototype;
			public CheckConstraintsMetaClass(): base()
			{
				FInstanceTypeHandle = typeof(TCheckConstraints).TypeHandle;
				FClassParent = Elrevia.Vcl.Classes.TCollection.CollectionMetaClass.aqg;
			}

			static CheckConstraintsMetaClass()
			{
				Prototype = new TCheckConstraints.CheckConstraintsMetaClass();
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TCheckConstraints).TypeHandle);
			}

			public override Object CreateInstance(System.MarshalByRefObject Owner)
			{
				return new TCheckConstraints(Owner);
			}
		}
	}

}

namespace Elrevia.Vcl.Db
{
	/// <summary>
	/// One constraint entry. The three string settings notify the collection through Changed(true);
	/// FromDictionary does not.
	/// </summary>
	public  class TCheckConstraint: Elrevia.Vcl.Classes.TCollectionItem
	{
		internal string FImportedConstraint;
		internal string FCustomConstraint;
		internal string FErrorMessage;
		internal bool FFromDictionary;

		/// <summary>
		/// The new value is stored, and Changed(true) called, only when bgv on the current and new
		/// values returns nonzero. The two setters below follow the same rule.
		/// </summary>
		internal void SetImportedConstraint([System.Runtime.InteropServices.InAttribute()] System.String Value)
		{
			if (Elrevia.Delphi.System.Unit.bgv(ImportedConstraint, Value) != 0)
			{
				FImportedConstraint = Value;
				Changed(true);
			}
		}

		internal void SetCustomConstraint([System.Runtime.InteropServices.InAttribute()] System.String Value)
		{
			if (Elrevia.Delphi.System.Unit.bgv(CustomConstraint, Value) != 0)
			{
				FCustomConstraint = Value;
				Changed(true);
			}
		}

		internal void SetErrorMessage([System.Runtime.InteropServices.InAttribute()] System.String Value)
		{
			if (Elrevia.Delphi.System.Unit.bgv(ErrorMessage, Value) != 0)
			{
				FErrorMessage = Value;
				Changed(true);
			}
		}

		/// <summary>
		/// Falls back in order: ImportedConstraint, then CustomConstraint, then the inherited
		/// display name. Each step is taken when the bgv comparison of the current result with an
		/// empty string returns 0.
		/// </summary>
		protected internal override String GetDisplayName()
		{
			String Result;


			Result = ImportedConstraint;
			if (Elrevia.Delphi.System.Unit.bgv(Result, "") == 0)
				Result = CustomConstraint;
			if (Elrevia.Delphi.System.Unit.bgv(Result, "") == 0)
				Result = base.GetDisplayName();
			return Result;
		}

		/// <summary>
		/// Copies the three strings through their setters, so each one that differs calls Changed.
		/// FromDictionary is not copied. Any other kind of source goes to the inherited Assign.
		/// </summary>
		public override void Assign(System.MarshalByRefObject Source)
		{
			if ((object) Source is TCheckConstraint)
			{
				ImportedConstraint = (Source as TCheckConstraint).ImportedConstraint;
				CustomConstraint = (Source as TCheckConstraint).CustomConstraint;
				ErrorMessage = (Source as TCheckConstraint).ErrorMessage;
			}
			else
				base.Assign(Source);
		}

		[System.ComponentModel.Browsable(true)]
		public string CustomConstraint
		{
			get
			{
				return FCustomConstraint;
			}

			[param: System.Runtime.InteropServices.InAttribute()] 
			set
			{
				SetCustomConstraint(value);
			}
		}

		[System.ComponentModel.Browsable(true)]
		public string ErrorMessage
		{
			get
			{
				return FErrorMessage;
			}

			[param: System.Runtime.InteropServices.InAttribute()] 
			set
			{
				SetErrorMessage(value);
			}
		}

		/// <summary>
		/// Plain storage with no change notification; Assign does not copy it.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		public bool FromDictionary
		{
			get
			{
				return FFromDictionary;
			}

			set
			{
				FFromDictionary = value;
			}
		}

		[System.ComponentModel.Browsable(true)]
		public string ImportedConstraint
		{
			get
			{
				return FImportedConstraint;
			}

			[param: System.Runtime.InteropServices.InAttribute()] 
			set
			{
				SetImportedConstraint(value);
			}
		}

		static TCheckConstraint()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}

		public TCheckConstraint(Elrevia.Vcl.Classes.TCollection Collection): base(Collection)
		{
		}
		/// <summary>
		/// Class-reference object for TCheckConstraint. Its parent is CollectionItemMetaClass.aqh,
		/// and CreateInstance builds an item inside the given collection.
		/// </summary>
		[System.CLSCompliantAttribute(false)]
		[System.Runtime.InteropServices.ComVisibleAttribute(false)]
		public class CheckConstraintMetaClass: Elrevia.Vcl.Classes.TCollectionItem.CollectionItemMetaClass
		{
			public static Elrevia.Vcl.Db.TCheckConstraint.CheckConstraintMetaClass Prototype;
			public CheckConstraintMetaClass(): base()
			{
				FInstanceTypeHandle = typeof(TCheckConstraint).TypeHandle;
				FClassParent = Elrevia.Vcl.Classes.TCollectionItem.CollectionItemMetaClass.aqh;
			}

			static CheckConstraintMetaClass()
			{
				Prototype = new TCheckConstraint.CheckConstraintMetaClass();
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TCheckConstraint).TypeHandle);
			}

			public override Object CreateInstance(Elrevia.Vcl.Classes.TCollection Collection)
			{
				return new TCheckConstraint(Collection);
			}
		}
	}

}
