/*
 * Adapts a list box to the TStrings interface. Each operation either sends a message to the
 * ListBox window handle or, for the lbVirtual and lbVirtualOwnerDraw styles, calls the list box's
 * data callbacks. Virtual lists therefore support reading and searching, while Add, Insert,
 * Exchange, Move and PutObject do nothing for them. Per-item objects are kept as list-box item
 * data, which Put and Move save and restore around deleting and reinserting strings. ListBox has
 * to be assigned before use.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Elrevia.Vcl.Classes;
namespace Elrevia.Vcl.StdCtrls
{

	internal class TListBoxStrings : TStrings
	{
		internal TCustomListBox ListBox;
		protected internal override void Put(int Index, [In] string S)
		{
			int I;
			object ItemData;
			// Replacing a string means deleting and reinserting it, so the current ItemIndex and
			// the item's data are captured first. The data is cleared before the delete and
			// reattached to the new string at the same Index, and the selection is restored last.
			I = ListBox.ItemIndex;
			ItemData = ListBox.InternalGetItemData(Index);
			ListBox.InternalSetItemData(Index, null);
			Delete(Index);
			InsertObject(Index, S, null);
			ListBox.InternalSetItemData(Index, ItemData);
			ListBox.ItemIndex = I;
		}

		protected internal override string Get(int Index)
		{
			string Result = default(string);
			TListBoxStyle V1 = default(TListBoxStyle);
			int Len;
			V1 = ListBox.Style;
			if (((V1 == Elrevia.Vcl.StdCtrls.TListBoxStyle.lbVirtual) || (V1 == Elrevia.Vcl.StdCtrls.TListBoxStyle.lbVirtualOwnerDraw)))
				Result = ListBox.DoGetData(Index);
			else
			{
				// A result of -1 is treated as a bad index and raises the list index error. A
				// result of 0 means an empty string, so the text fetch is skipped; any other value
				// is the length passed to that fetch.
				Len = Elrevia.Vcl.Windows.Unit.SendMessage(ListBox.Handle, 394, Index, 0);
				if (Len == -1)
					Error(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.RTLConsts.Unit), "Elrevia.Vcl.RTLConsts:SListIndexError"), Index);
				if (Len != 0)
					Elrevia.Vcl.Messages.Unit.SendGetTextMessage(ListBox.Handle, 393, Index, ref Result, Len, false);
				else
					Result = "";
			}
			return Result;
		}

		protected internal override int GetCount()
		{
			return Elrevia.Vcl.Windows.Unit.SendMessage(ListBox.Handle, 395, 0, 0);
		}

		protected internal override object GetObject(int Index)
		{
			object Result = default(object);
			TListBoxStyle V1 = default(TListBoxStyle);
			V1 = ListBox.Style;
			if (((V1 == Elrevia.Vcl.StdCtrls.TListBoxStyle.lbVirtual) || (V1 == Elrevia.Vcl.StdCtrls.TListBoxStyle.lbVirtualOwnerDraw)))
				Result = ListBox.DoGetDataObject(Index);
			else
			{
				Result = null;
				// Count queries the window. An index in range but past the end of FObjects gives
				// null instead of an error.
				if ((((Index < 0) || (Index >= Count))))
					Error(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.RTLConsts.Unit), "Elrevia.Vcl.RTLConsts:SListIndexError"), Index);
				else
					if (ListBox.FObjects.Count > Index)
					Result = ListBox.FObjects[Index];
			}
			return Result;
		}

		protected internal override void PutObject(int Index, object AObject)
		{
			TListBoxStyle V1 = default(TListBoxStyle);
			// An Index of -1 is ignored, so assigning an object to a failed or virtual Add result
			// (-1) does nothing.
			if (Index != (-1))
			{
				V1 = ListBox.Style;
				if (((V1 != Elrevia.Vcl.StdCtrls.TListBoxStyle.lbVirtual) && (V1 != Elrevia.Vcl.StdCtrls.TListBoxStyle.lbVirtualOwnerDraw)))
					ListBox.SetItemData(Index, AObject);
			}
		}

		protected internal override void SetUpdateState(bool Updating)
		{
			// Sends 0 while updating and 1 otherwise. Leaving the update state also calls Refresh.
			Elrevia.Vcl.Windows.Unit.SendMessage(ListBox.Handle, 11, (Updating ? 0 : 1), 0);
			if (!Updating)
				ListBox.Refresh();
		}

		public override int Add([In] string S)
		{
			int Result = default(int);
			TListBoxStyle V1 = default(TListBoxStyle);
			// Stays -1 for virtual styles, so callers get no usable index.
			Result = -1;
			V1 = ListBox.Style;
			if (((V1 != Elrevia.Vcl.StdCtrls.TListBoxStyle.lbVirtual) && (V1 != Elrevia.Vcl.StdCtrls.TListBoxStyle.lbVirtualOwnerDraw)))
			{
				// A null string is sent as an empty string.
				if (S != null)
					Result = Elrevia.Vcl.Messages.Unit.SendTextMessage(ListBox.Handle, 384, 0, S);
				else
					Result = Elrevia.Vcl.Messages.Unit.SendTextMessage(ListBox.Handle, 384, 0, "");
				// A negative result from the window means the string was not added and is raised
				// as EOutOfResources.
				if (Result < 0)
					throw new EOutOfResources(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SInsertLineError"));
			}
			return Result;
		}

		public override void Clear()
		{
			ListBox.ResetContent();
		}

		public override void Delete(int Index)
		{
			ListBox.DeleteString(Index);
		}

		public override void Exchange(int Index1, int Index2)
		{
			object AObject = default(object);
			string Temp = default(string);
			TListBoxStyle V1 = default(TListBoxStyle);
			V1 = ListBox.Style;
			if (((V1 != Elrevia.Vcl.StdCtrls.TListBoxStyle.lbVirtual) && (V1 != Elrevia.Vcl.StdCtrls.TListBoxStyle.lbVirtualOwnerDraw)))
			{
				// The finally block makes EndUpdate run even if a step of the swap throws.
				BeginUpdate();
				try
				{
					// Strings and item data are swapped through Temp and AObject.
					Temp = get_Strings(Index1);
					AObject = ListBox.InternalGetItemData(Index1);
					set_Strings(Index1, get_Strings(Index2));
					ListBox.InternalSetItemData(Index1, ListBox.InternalGetItemData(Index2));
					set_Strings(Index2, Temp);
					ListBox.InternalSetItemData(Index2, AObject);
					// The selection follows the moved item; e.g. with ItemIndex 3, Exchange(3,7)
					// leaves ItemIndex at 7, and an unrelated selection is left as it is.
					if (ListBox.ItemIndex == Index1)
						ListBox.ItemIndex = Index2;
					else
						if (ListBox.ItemIndex == Index2)
						ListBox.ItemIndex = Index1;
				}
				finally
				{
					EndUpdate();
				}
			}
		}

		public override int IndexOf([In] string S)
		{
			int Result = default(int);
			TListBoxStyle V1 = default(TListBoxStyle);
			V1 = ListBox.Style;
			if (((V1 == Elrevia.Vcl.StdCtrls.TListBoxStyle.lbVirtual) || (V1 == Elrevia.Vcl.StdCtrls.TListBoxStyle.lbVirtualOwnerDraw)))
				Result = ListBox.DoFindData(S);
			else
				Result = Elrevia.Vcl.Messages.Unit.SendTextMessage(ListBox.Handle, 418, -1, S);
			return Result;
		}

		public override void Insert(int Index, [In] string S)
		{
			int Result = default(int);
			TListBoxStyle V1 = default(TListBoxStyle);
			V1 = ListBox.Style;
			if (((V1 != Elrevia.Vcl.StdCtrls.TListBoxStyle.lbVirtual) && (V1 != Elrevia.Vcl.StdCtrls.TListBoxStyle.lbVirtualOwnerDraw)))
			{
				if (S != null)
					Result = Elrevia.Vcl.Messages.Unit.SendTextMessage(ListBox.Handle, 385, Index, S);
				else
					Result = Elrevia.Vcl.Messages.Unit.SendTextMessage(ListBox.Handle, 385, Index, "");
				if (Result < 0)
					throw new EOutOfResources(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SInsertLineError"));
			}
		}

		public override void Move(int CurIndex, int NewIndex)
		{
			object AObject = default(object);
			string Temp = default(string);
			TListBoxStyle V1 = default(TListBoxStyle);
			V1 = ListBox.Style;
			if (((V1 != Elrevia.Vcl.StdCtrls.TListBoxStyle.lbVirtual) && (V1 != Elrevia.Vcl.StdCtrls.TListBoxStyle.lbVirtualOwnerDraw)))
			{
				BeginUpdate();
				// FMoving stays true for the whole move and is cleared in finally even if a step
				// throws.
				ListBox.FMoving = true;
				try
				{
					// Equal indexes change nothing, although the update bracketing still runs.
					if (CurIndex != NewIndex)
					{
						Temp = Get(CurIndex);
						AObject = ListBox.InternalGetItemData(CurIndex);
						// The data is cleared before the delete and then reattached at NewIndex,
						// so the object moves with its string.
						ListBox.InternalSetItemData(CurIndex, null);
						Delete(CurIndex);
						// NewIndex counts positions after the removal; e.g. Move(1,4) on five
						// items removes item 1, then inserts at position 4 of the four left,
						// making it last.
						Insert(NewIndex, Temp);
						ListBox.InternalSetItemData(NewIndex, AObject);
					}
				}
				finally
				{
					ListBox.FMoving = false;
					EndUpdate();
				}
			}
		}

		static TListBoxStrings()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}

		public TListBoxStrings()
		{
		}

		[System.CLSCompliant(false), System.Runtime.InteropServices.ComVisible(false)]
		new protected internal class ListBoxStringsFactory : TStrings.jt
		{
			public static TListBoxStrings.ListBoxStringsFactory SharedFactory;
			public ListBoxStringsFactory() : base()
			{
				FInstanceTypeHandle = typeof(TListBoxStrings).TypeHandle;
				FClassParent = TStrings.jt.asd;
			}

			static ListBoxStringsFactory()
			{
				// Creates the one shared instance before any other use of the factory.
				SharedFactory = new TListBoxStrings.ListBoxStringsFactory();
				RuntimeHelpers.RunClassConstructor(typeof(TListBoxStrings).TypeHandle);
			}

			public override object CreateInstance(
			)
			{ return new TListBoxStrings(); }
		}
	}
}
