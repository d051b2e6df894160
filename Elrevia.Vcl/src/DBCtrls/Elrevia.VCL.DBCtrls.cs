/*
 * Base for data-aware lookup controls that join two datasets through two links. FDataLink follows
 * the edited dataset: UpdateDataFields resolves the data field and the master field holding the
 * key, enters lookup mode for lookup fields and copies the master value into KeyValue. FListLink
 * follows the list dataset: UpdateListFields resolves the key field and list fields from it. A row
 * picked by code or incremental search goes through SelectKeyValue back into the master field. In
 * lookup mode the list dataset comes from the field's lookup definition through FLookupSource.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Elrevia.Vcl;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Contnrs;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DBConsts;
using Elrevia.Vcl.Forms;
using Elrevia.Vcl.Menus;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.Variants;
using Elrevia.Vcl.VDBConsts;
using Elrevia.Vcl.Windows;

namespace Elrevia.Vcl.DBCtrls
{
	public class TDBLookupControl : Elrevia.Vcl.Controls.TCustomControl, IDataControl
	{
		/// <summary>
		/// Each link gets a back-pointer so its callbacks reach this control. FKeyValue starts as
		/// Null, so the first non-null key counts as a change.
		/// </summary>
		public TDBLookupControl(System.ComponentModel.Component AOwner) : base(AOwner)
		{
			{
				if (Elrevia.Vcl.Controls.Unit.NewStyleControls)
				{
					ControlStyle = (Elrevia.Vcl.Controls.TControlStyle.csOpaque | Elrevia.Vcl.Controls.TControlStyle.csNeedsBorderPaint);
				}
				else
				{
					ControlStyle = (Elrevia.Vcl.Controls.TControlStyle.csFramed | Elrevia.Vcl.Controls.TControlStyle.csOpaque | Elrevia.Vcl.Controls.TControlStyle.csNeedsBorderPaint);
				};
				ParentColor = false;
				TabStop = true;
				FLookupSource = new Elrevia.Vcl.Db.TDataSource(this);
				FDataLink = new Elrevia.Vcl.DBCtrls.TDataSourceLink();
				FDataLink.FDBLookupControl = this;
				FListLink = new Elrevia.Vcl.DBCtrls.TListSourceLink();
				FListLink.FDBLookupControl = this;
				FListFields = new Elrevia.Vcl.Contnrs.TObjectList(false);
				FKeyValue = Elrevia.Vcl.Variants.Unit.Null();
			}
		}
		
		/// <summary>
		/// Disposed_ turns repeated calls into no-ops. Each link's back-pointer is cleared before
		/// the link is freed, so a callback fired while it is being freed returns without touching
		/// this control.
		/// </summary>
		public override void Dispose()
		{
			if (!Disposed_)
			{
				base.Dispose();
				object obj = FListFields as object;
				Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref obj);
				FListFields = obj as Elrevia.Vcl.Contnrs.TObjectList;
				if (FListLink != null)
				{
					FListLink.FDBLookupControl = null;
				};
				object obj2 = FListLink as object;
				Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref obj2);
				FListLink = obj2 as Elrevia.Vcl.DBCtrls.TListSourceLink;
				if (FDataLink != null)
				{
					FDataLink.FDBLookupControl = null;
				};
				object obj3 = FDataLink as object;
				Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref obj3);
				FDataLink = obj3 as Elrevia.Vcl.DBCtrls.TDataSourceLink;
				Disposed_ = true;
			}
		}
		
		/// <summary>
		/// The base handler is asked first. The data link is consulted only when the base declines
		/// and the link still exists.
		/// </summary>
		public override bool ExecuteAction(Elrevia.Vcl.Classes.TBasicAction Action)
		{
			return (base.ExecuteAction(Action) || ((FDataLink != null) && FDataLink.ExecuteAction(Action)));
		}
		
		public override bool UpdateAction(Elrevia.Vcl.Classes.TBasicAction Action)
		{
			return (base.UpdateAction(Action) || ((FDataLink != null) && FDataLink.UpdateAction(Action)));
		}
		
		/// <summary>
		/// Raises when the list dataset is linked to this control's own data source, which would
		/// make the list follow the record being edited. Nothing is checked while the list link is
		/// inactive.
		/// </summary>
		internal void CheckNotCircular()
		{
			if ((FListLink.Active && FListLink.DataSet.IsLinkedTo(DataSource)))
			{
				Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SCircularDataLink"), null);
			};
		}
		
		/// <summary>
		/// Guards the KeyField and ListSource setters, because in lookup mode those values come
		/// from the data field's lookup definition. It also raises when the data link's source is
		/// fixed.
		/// </summary>
		internal void CheckNotLookup()
		{
			if (FLookupMode)
			{
				Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.VDBConsts.Unit), "Elrevia.Vcl.VDBConsts:SPropDefByLookup"), null);
			};
			if (FDataLink.DataSourceFixed)
			{
				Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.VDBConsts.Unit), "Elrevia.Vcl.VDBConsts:SDataSourceFixed"), null);
			};
		}
		
		/// <summary>
		/// A null Field means the whole record changed; otherwise only a change in the master field
		/// matters. The key then mirrors the master value, or Null when there is no master field.
		/// </summary>
		internal void DataLinkRecordChanged(Elrevia.Vcl.Db.TField Field)
		{
			if (((Field == null) || object.Equals(Field, FMasterField)))
			{
				if (FMasterField != null)
				{
					SetKeyValue(FMasterField.Value);
				}
				else
				{
					SetKeyValue(Elrevia.Vcl.Variants.Unit.Null());
				};
			};
		}
		
		internal Elrevia.Vcl.Db.TDataSource GetDataSource()
		{
			return FDataLink.DataSource;
		}
		
		/// <summary>
		/// In lookup mode FKeyFieldName holds the lookup key fields set internally, so callers see
		/// an empty name instead. GetListSource hides the internal source the same way.
		/// </summary>
		internal string GetKeyFieldName()
		{
			if (FLookupMode)
			{
				return "";
			};
			return FKeyFieldName;
		}
		
		internal Elrevia.Vcl.Db.TDataSource GetListSource()
		{
			if (FLookupMode)
			{
				return null;
			};
			return FListLink.DataSource;
		}
		
		internal bool GetReadOnly()
		{
			return FDataLink.ReadOnly;
		}
		
		internal void SetDataFieldName([In] string Value)
		{
			// The fields are re-resolved only when bgv gives a nonzero result for the old and new
			// names.
			if ((Elrevia.Delphi.System.Unit.bgv(FDataFieldName, Value) != 0))
			{
				FDataFieldName = Value;
				UpdateDataFields();
			};
		}
		
		internal void SetDataSource(Elrevia.Vcl.Db.TDataSource Value)
		{
			// The assignment is skipped only for a fixed source while the component is loading.
			// Free notification is requested either way, so Notification can drop the reference
			// when that source is destroyed.
			if ((!FDataLink.DataSourceFixed || ((Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(this) & Elrevia.Vcl.Classes.TComponentState.csLoading) == 0)))
			{
				FDataLink.DataSource = Value;
			};
			if (Value != null)
			{
				Value.FreeNotification(this);
			};
		}
		
		internal void SetKeyFieldName([In] string Value)
		{
			CheckNotLookup();
			if ((Elrevia.Delphi.System.Unit.bgv(FKeyFieldName, Value) != 0))
			{
				FKeyFieldName = Value;
				UpdateListFields();
			};
		}
		
		internal void SetKeyValue([In] [Variant] object Value)
		{
			// Example: with FKeyValue Null, setting Null again does nothing, while setting 5
			// stores it and calls KeyValueChanged.
			if (!Unit.VarEquals(FKeyValue, Value))
			{
				FKeyValue = Value;
				KeyValueChanged();
			};
		}
		
		internal void SetListFieldName([In] string Value)
		{
			if ((Elrevia.Delphi.System.Unit.bgv(FListFieldName, Value) != 0))
			{
				FListFieldName = Value;
				UpdateListFields();
			};
		}
		
		internal void SetListSource(Elrevia.Vcl.Db.TDataSource Value)
		{
			CheckNotLookup();
			FListLink.DataSource = Value;
			if (Value != null)
			{
				Value.FreeNotification(this);
			};
		}
		
		internal void SetLookupMode(bool Value)
		{
			if ((FLookupMode != Value))
			{
				// The flag and key name are set before the list link gets FLookupSource, so any
				// UpdateListFields reached through link callbacks already sees lookup mode. The
				// caller must pass true only when FDataField is set, as UpdateDataFields does.
				if (Value)
				{
					FMasterField = Elrevia.Vcl.Db.Unit.GetFieldProperty(FDataField.DataSet, this, FDataField.KeyFields);
					FLookupSource.DataSet = FDataField.LookupDataSet;
					FKeyFieldName = FDataField.LookupKeyFields;
					FLookupMode = true;
					FListLink.DataSource = FLookupSource;
				}
				else
				{
					// When leaving lookup mode, the list link is detached first. The state is then
					// cleared and the data field becomes its own master again.
					FListLink.DataSource = null;
					FLookupMode = false;
					FKeyFieldName = "";
					FLookupSource.DataSet = null;
					FMasterField = FDataField;
				};
			};
		}
		
		internal void SetReadOnly(bool Value)
		{
			FDataLink.ReadOnly = Value;
		}
		
		public virtual void WMGetDlgCode(ref Elrevia.Vcl.Messages.TWMNoParams Message)
		{
			// DLGC_WANTARROWS | DLGC_WANTCHARS
			Message.Result = 129;
		}
		
		public virtual void WMKeyDown(ref Elrevia.Vcl.Messages.TWMKey Message)
		{
			// A NullValueKey of 0 turns this off. When the key and shift state match the shortcut
			// and the value can change, the record enters edit and the field is cleared. Zeroing
			// CharCode keeps the base handler from acting on the key.
			if ((((ushort)FNullValueKey != 0) && CanModify() && (FNullValueKey == Elrevia.Vcl.Menus.Unit.ShortCut(Message.CharCode, Elrevia.Vcl.Forms.Unit.KeyDataToShiftState(Message.KeyData)))))
			{
				FDataLink.Edit();
				Field.Clear();
				Message.CharCode = 0;
			};
			base.WMKeyDown(ref Message);
		}
		
		public virtual void WMKillFocus(ref Elrevia.Vcl.Messages.TWMKillFocus Message)
		{
			FHasFocus = false;
			base.WMKillFocus(ref Message);
			this.Invalidate();
		}
		
		public virtual void WMSetFocus(ref Elrevia.Vcl.Messages.TWMSetFocus Message)
		{
			// Each new focus starts a fresh incremental search.
			SearchText = "";
			FHasFocus = true;
			base.WMSetFocus(ref Message);
			this.Invalidate();
		}
		
		public virtual void CMEnabledChanged(ref Elrevia.Vcl.Messages.TMessage Message)
		{
			base.CMEnabledChanged(ref Message);
			this.Invalidate();
		}
		
		internal Elrevia.Vcl.DBCtrls.TDataSourceLink FDataLink;
		
		internal Elrevia.Vcl.DBCtrls.TListSourceLink FListLink;
		
		protected internal Elrevia.Vcl.Db.TDataLink GetDataLink()
		{
			return FDataLink;
		}
		
		Elrevia.Vcl.Db.TDataLink IDataControl.GetDataLink()
		{
			return this.GetDataLink();
		}
		
		internal string FDataFieldName;
		
		internal string FKeyFieldName;
		
		internal string FListFieldName;
		
		internal int FListFieldIndex;
		
		internal Elrevia.Vcl.Db.TField FDataField;
		
		internal Elrevia.Vcl.Db.TField FMasterField;
		
		internal Elrevia.Vcl.Db.TField FKeyField;
		
		internal Elrevia.Vcl.Db.TField FListField;
		
		internal Elrevia.Vcl.Contnrs.TObjectList FListFields;
		
		internal object FKeyValue;
		
		/// <summary>
		/// True only when the list is active, the control is not read-only, and either no data
		/// source is attached or the master field can be modified. Example: with a data source set
		/// but no master field, the result is false.
		/// </summary>
		protected internal virtual bool CanModify()
		{
			bool result = false;
			if ((FListActive && (!ReadOnly && ((FDataLink.DataSource == null) || ((FMasterField != null) && FMasterField.CanModify)))))
			{
				result = true;
			};
			return result;
		}
		
		/// <summary>
		/// Adjusts an empty rectangle by the control's own styles, with no menu, so the result is
		/// the top frame plus the bottom frame. With a one-pixel border R becomes (-1,-1,1,1),
		/// which gives 2.
		/// </summary>
		protected internal virtual int GetBorderSize()
		{
			int result = default(int);
			Elrevia.Vcl.Controls.TCreateParams Params = default(Elrevia.Vcl.Controls.TCreateParams);
			Elrevia.Vcl.Types.TRect R = default(Elrevia.Vcl.Types.TRect);
			CreateParams(ref Params);
			Elrevia.Vcl.Windows.Unit.SetRect(out R, 0, 0, 0, 0);
			Elrevia.Vcl.Windows.Unit.AdjustWindowRectEx(ref R, Params.Style, (Elrevia.Delphi.System.LongBool)0, Params.ExStyle);
			result = (R.Bottom - R.Top);
			return result;
		}
		
		/// <summary>
		/// Uses a screen device context and selects the control's font into it. The previous font
		/// is restored before the context is released. The result is tmHeight from the text
		/// metrics.
		/// </summary>
		protected internal virtual int GetTextHeight()
		{
			int result = default(int);
			uint DC;
			uint SaveFont;
			Elrevia.Vcl.Windows.tagTEXTMETRIC I;
			DC = Elrevia.Vcl.Windows.Unit.GetDC(0u);
			SaveFont = Elrevia.Vcl.Windows.Unit.SelectObject(DC, Font.Handle);
			Elrevia.Vcl.Windows.Unit.GetTextMetrics(DC, out I);
			Elrevia.Vcl.Windows.Unit.SelectObject(DC, SaveFont);
			Elrevia.Vcl.Windows.Unit.ReleaseDC(0u, DC);
			result = I.tmHeight;
			return result;
		}
		
		/// <summary>
		/// Empty hook that SetKeyValue calls after the key changes.
		/// </summary>
		protected internal virtual void KeyValueChanged()
		{
		}
		
		/// <summary>
		/// Empty hook reached from the list link's DataSetChanged.
		/// </summary>
		protected internal virtual void ListLinkDataChanged()
		{
		}
		
		/// <summary>
		/// Succeeds only for a non-null key, an active list dataset and an exact Locate on the key
		/// field. FKeyValue is reset to the value read before Locate, which undoes any change made
		/// while the cursor moved. Any exception is swallowed and the method returns false.
		/// </summary>
		protected internal virtual bool LocateKey()
		{
			bool result = false;
			try
			{
				object SaveValue;
				SaveValue = FKeyValue;
				if ((!Elrevia.Vcl.Variants.Unit.VarIsNull(FKeyValue) && FListLink.DataSet.Active && FListLink.DataSet.Locate(FKeyFieldName, FKeyValue, (Elrevia.Vcl.Db.TLocateOptions)0)))
				{
					result = true;
					FKeyValue = SaveValue;
				};
			}
			catch (System.Exception ex)
			{
				object E = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
				Elrevia.Delphi.System.Unit.bfr = E;
				Elrevia.Delphi.System.Unit.bfr = null;
			};
			return result;
		}
		
		protected internal override void Notification(System.ComponentModel.Component AComponent, Elrevia.Vcl.Classes.TOperation Operation)
		{
			base.Notification(AComponent, Operation);
			// In lookup mode ListSource reads null, so the second branch cannot fire and
			// CheckNotLookup is never reached from here. The null checks on the links cover calls
			// that arrive after Dispose.
			if ((Operation == Elrevia.Vcl.Classes.TOperation.opRemove))
			{
				if (((FDataLink != null) && object.Equals(AComponent, DataSource)))
				{
					DataSource = null;
				};
				if (((FListLink != null) && object.Equals(AComponent, ListSource)))
				{
					ListSource = null;
				};
			};
		}
		
		/// <summary>
		/// Incremental search, only over string or wide-string list fields of kind data or
		/// internal-calc. Backspace or Escape clears the text. Characters from space to U+00FF
		/// extend it when the value can change. A gap of more than 2000 ms since the last keystroke
		/// restarts the text, using a tick count shared in Unit, and the text stops growing at 32
		/// characters. Example: typing a then b quickly searches ab, but waiting three seconds
		/// before c searches c.
		/// </summary>
		protected internal virtual void ProcessSearchKey(char Key)
		{
			int TickCount;
			string SText;
			if ((FListField != null))
			{
				if (((FListField.FieldKind == Elrevia.Vcl.Db.TFieldKind.fkData) || (FListField.FieldKind == Elrevia.Vcl.Db.TFieldKind.fkInternalCalc)))
				{
					if (((FListField.DataType == Elrevia.Vcl.Db.TFieldType.ftString) || (FListField.DataType == Elrevia.Vcl.Db.TFieldType.ftWideString)))
					{
						if (((Key == '\b') || (Key == '\x1B')))
						{
							SearchText = "";
						}
						else if (((Key >= ' ') && (Key <= '\u00FF') && CanModify()))
						{
							TickCount = ((int)Elrevia.Vcl.Windows.Unit.GetTickCount());
							if (((TickCount - Unit.SearchTickCount) > 2000))
							{
								SearchText = "";
							};
							Unit.SearchTickCount = TickCount;
							if ((((SearchText == null) ? 0 : SearchText.Length) < 32))
							{
								SText = SearchText + Key;
								try
								{
									// A case-insensitive partial match moves the list dataset, and
									// that row's key is then selected. If Locate throws, the
									// exception is swallowed but the typed text is still kept.
									if (FListLink.DataSet.Locate(FListField.FieldName, Elrevia.Vcl.Variants.VariantHelper.op_Implicit(SText), (Elrevia.Vcl.Db.TLocateOptions.loCaseInsensitive | Elrevia.Vcl.Db.TLocateOptions.loPartialKey)))
									{
										SelectKeyValue(FKeyField.Value);
										SearchText = SText;
									};
								}
								catch (System.Exception ex)
								{
									object E = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
									Elrevia.Delphi.System.Unit.bfr = E;
									SearchText = SText;
									Elrevia.Delphi.System.Unit.bfr = null;
								};
							};
						};
					};
				};
			};
		}
		
		/// <summary>
		/// With a master field, the record is put into edit and the value is written; if Edit
		/// returns false, nothing is written. Without a master field, the key is set directly.
		/// Repaint and Click run in every case.
		/// </summary>
		protected internal virtual void SelectKeyValue([In] [Variant] object Value)
		{
			if ((FMasterField != null))
			{
				if (FDataLink.Edit())
				{
					FMasterField.Value = Value;
				};
			}
			else
			{
				SetKeyValue(Value);
			};
			this.Repaint();
			Click();
		}
		
		internal bool FLookupMode;
		
		internal bool FListActive;
		
		internal string FSearchText;
		
		/// <summary>
		/// Both fields are cleared first, so an inactive link or an empty name leaves them null. A
		/// lookup field's master is the field named by its KeyFields; any other field is its own
		/// master. Lookup mode and the key value are then resynced.
		/// </summary>
		protected internal virtual void UpdateDataFields()
		{
			FDataField = null;
			FMasterField = null;
			if ((FDataLink.Active && (Elrevia.Delphi.System.Unit.bgv(FDataFieldName, "") != 0)))
			{
				CheckNotCircular();
				FDataField = Elrevia.Vcl.Db.Unit.GetFieldProperty(FDataLink.DataSet, this, FDataFieldName);
				if ((FDataField.FieldKind == Elrevia.Vcl.Db.TFieldKind.fkLookup))
				{
					FMasterField = Elrevia.Vcl.Db.Unit.GetFieldProperty(FDataLink.DataSet, this, FDataField.KeyFields);
				}
				else
				{
					FMasterField = FDataField;
				};
			};
			SetLookupMode(((FDataField != null) && (FDataField.FieldKind == Elrevia.Vcl.Db.TFieldKind.fkLookup)));
			DataLinkRecordChanged(null);
		}
		
		/// <summary>
		/// Resets everything first, so FListActive stays false when the link is inactive, the key
		/// name is empty or a lookup throws. A GetFieldList failure is raised again as a
		/// field-not-found error naming the control and ListField.
		/// </summary>
		protected internal virtual void UpdateListFields()
		{
			Elrevia.Vcl.Db.TField ResultField;
			FListActive = false;
			FKeyField = null;
			FListField = null;
			FListFields.Clear();
			if ((FListLink.Active && (Elrevia.Delphi.System.Unit.bgv(FKeyFieldName, "") != 0)))
			{
				CheckNotCircular();
				Elrevia.Vcl.Db.TDataSet ListDataSet;
				ListDataSet = FListLink.DataSet;
				FKeyField = Elrevia.Vcl.Db.Unit.GetFieldProperty(ListDataSet, this, FKeyFieldName);
				try
				{
					ListDataSet.GetFieldList(FListFields, FListFieldName);
				}
				catch (System.Exception ex)
				{
					object E = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
					Elrevia.Delphi.System.Unit.bfr = E;
					Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SFieldNotFound"), new object[]{get_Name(), FListFieldName}, null);
					Elrevia.Delphi.System.Unit.bfr = null;
				};
				if (FLookupMode)
				{
					// In lookup mode the result field is put at the front of the list if it is
					// missing, and it always becomes FListField; ListFieldIndex is ignored.
					ResultField = Elrevia.Vcl.Db.Unit.GetFieldProperty(ListDataSet, this, FDataField.LookupResultField);
					if ((FListFields.IndexOf(ResultField) < 0))
					{
						FListFields.Insert(0, ResultField);
					};
					FListField = ResultField;
				}
				else
				{
					// If no list fields are named, the key field is used. Example: with two list
					// fields, index 1 picks the second, while index 5 falls back to the first.
					if ((FListFields.Count == 0))
					{
						FListFields.Add(FKeyField);
					};
					if (((FListFieldIndex >= 0) && (FListFieldIndex < FListFields.Count)))
					{
						FListField = FListFields[FListFieldIndex] as Elrevia.Vcl.Db.TField;
					}
					else
					{
						FListField = FListFields[0] as Elrevia.Vcl.Db.TField;
					};
				};
				FListActive = true;
			};
		}
		
		protected internal string DataField
		{
			get
			{
				return FDataFieldName;
			}
			[param: In]
			set
			{
				SetDataFieldName(value);
			}
		}
		
		protected internal Elrevia.Vcl.DBCtrls.TDataSourceLink DataLink
		{
			get
			{
				return FDataLink;
			}
		}
		
		protected internal Elrevia.Vcl.Db.TDataSource DataSource
		{
			get
			{
				return GetDataSource();
			}
			set
			{
				SetDataSource(value);
			}
		}
		
		[Browsable(false)]
		public Elrevia.Vcl.Db.TField Field
		{
			get
			{
				return FDataField;
			}
		}
		
		protected internal bool HasFocus
		{
			get
			{
				return FHasFocus;
			}
		}
		
		protected internal string KeyField
		{
			get
			{
				return GetKeyFieldName();
			}
			[param: In]
			set
			{
				SetKeyFieldName(value);
			}
		}
		
		protected internal object KeyValue
		{
			[return: Variant]
			get
			{
				return FKeyValue;
			}
			[param: In]
			[param: Variant]
			set
			{
				SetKeyValue(value);
			}
		}
		
		protected internal bool ListActive
		{
			get
			{
				return FListActive;
			}
		}
		
		protected internal string ListField
		{
			get
			{
				return FListFieldName;
			}
			[param: In]
			set
			{
				SetListFieldName(value);
			}
		}
		
		protected internal int ListFieldIndex
		{
			get
			{
				return FListFieldIndex;
			}
			// Nothing is re-resolved here; the new index takes effect at the next
			// UpdateListFields.
			set
			{
				FListFieldIndex = value;
			}
		}
		
		protected internal Elrevia.Vcl.Contnrs.TObjectList ListFields
		{
			get
			{
				return FListFields;
			}
		}
		
		protected internal Elrevia.Vcl.DBCtrls.TListSourceLink ListLink
		{
			get
			{
				return FListLink;
			}
		}
		
		protected internal Elrevia.Vcl.Db.TDataSource ListSource
		{
			get
			{
				return GetListSource();
			}
			set
			{
				SetListSource(value);
			}
		}
		
		protected internal Elrevia.Vcl.Classes.TShortCut NullValueKey
		{
			get
			{
				return FNullValueKey;
			}
			set
			{
				FNullValueKey = value;
			}
		}
		
		protected internal bool ParentColor
		{
			get
			{
				return base.ParentColor;
			}
			set
			{
				base.ParentColor = value;
			}
		}
		
		protected internal bool ReadOnly
		{
			get
			{
				return GetReadOnly();
			}
			set
			{
				SetReadOnly(value);
			}
		}
		
		protected internal string SearchText
		{
			get
			{
				return FSearchText;
			}
			set
			{
				FSearchText = value;
			}
		}
		
		/// <summary>
		/// Owned by this control. In lookup mode it carries the data field's lookup dataset into
		/// the list link.
		/// </summary>
		internal Elrevia.Vcl.Db.TDataSource FLookupSource;
		internal bool FHasFocus;
		
		internal Elrevia.Vcl.Classes.TShortCut FNullValueKey;
		
		protected internal bool TabStop
		{
			get
			{
				return base.TabStop;
			}
			set
			{
				base.TabStop = value;
			}
		}
		
		[ComVisible(false)]
		[CLSCompliant(false)]
		public class DBLookupControlFactory : Elrevia.Vcl.Controls.TCustomControl.CustomControlClassFactory
		{
			public static DBLookupControlFactory Instance = new DBLookupControlFactory();
			public DBLookupControlFactory()
			{
				FInstanceTypeHandle = typeof(TDBLookupControl).TypeHandle;
				FClassParent = Elrevia.Vcl.Controls.TCustomControl.CustomControlClassFactory.atx;
			}
			static DBLookupControlFactory()
			{
				RuntimeHelpers.RunClassConstructor(typeof(TDBLookupControl).TypeHandle);
			}
			
			public override object CreateInstance(System.ComponentModel.Component AOwner)
			{
				return new TDBLookupControl(AOwner);
			}
		}
		
		static TDBLookupControl()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
	}
}
