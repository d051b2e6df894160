/*
 * Turns a tree of filter-expression nodes for a dataset into one flat byte buffer: a 10-byte
 * header, then a node area, then a data area holding literals and names. Callers build the tree
 * with NewNode or NewCompareNode and then call GetFilterData, which walks it recursively through
 * PutExprNode. Each node is inserted at the end of the node area, which shifts the data area
 * right, while literals are appended at the end of the buffer. Nodes point to other nodes by
 * offsets from the start of the node area, and to literals by offsets from the start of the data
 * area, so the shifting never breaks an offset already written.
 */
namespace Elrevia.Vcl.DBCommon
{
	using Elrevia.Delphi.System;
	using Elrevia.Vcl;
	using Elrevia.Vcl.Classes;
	using Elrevia.Vcl.Db;
	using Elrevia.Vcl.FMTBcd;
	using Elrevia.Vcl.SqlTimSt;
	using Elrevia.Vcl.SysUtils;
	using Elrevia.Vcl.Variants;
	using System;
	using System.ComponentModel;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Owns every TExprNode created through NewNode; they stay on the FNodes chain until Dispose
	/// frees them.
	/// </summary>
	public class TFilterExpr : object, IDisposable
	{
		#region Fields

		internal TDataSet FDataSet = null;

		/// <summary>
		/// Maps a TFieldType ordinal to the type code stored in constant nodes; only the first 38
		/// entries are copied in, so ordinals must stay below 38.
		/// </summary>
		internal byte[] FFieldMap = null;

		internal TFilterOptions FOptions;

		internal TParserOptions FParserOptions;

		/// <summary>
		/// Head of a singly linked chain through FNext of every node made by NewNode, newest first;
		/// Dispose walks this chain.
		/// </summary>
		internal TExprNode FNodes = null;

		/// <summary>
		/// Grows as nodes and data are inserted; byte 0 to 9 hold the header once GetFilterData
		/// finishes.
		/// </summary>
		internal byte[] FExprBuffer = null;

		/// <summary>
		/// Current length of FExprBuffer in use; GetFilterData starts it at 10 to reserve the
		/// header.
		/// </summary>
		internal int FExprBufSize = 0;

		/// <summary>
		/// Bytes used by the node area, which starts at buffer offset 10; a new node's offset is
		/// the value before PutNode adds its size.
		/// </summary>
		internal int FExprNodeSize = 0;

		/// <summary>
		/// Bytes used by the data area; PutData returns the value before adding, giving the
		/// literal's offset within that area.
		/// </summary>
		internal int FExprDataSize = 0;

		/// <summary>
		/// Used in place of any requested name when poFieldNameGiven is set.
		/// </summary>
		internal string FFieldName = "";

		/// <summary>
		/// When poFieldDepend is set, GetFieldByName sets bit FieldNo - 1 here for every field it
		/// resolves.
		/// </summary>
		internal TBits FDependentFields = null;

		protected internal bool Disposed_ = false;

		#endregion

		#region Constructors

		/// <summary>
		/// Forces the static constructor of Unit to run first, so members used below such as
		/// ReverseOperator and BoolFalse are set up before any instance works.
		/// </summary>
		static TFilterExpr()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}

		/// <summary>
		/// FieldMap must hold at least 38 bytes; they are copied, so later changes to the caller's
		/// array do not reach this instance.
		/// </summary>
		public TFilterExpr(TDataSet DataSet, TFilterOptions Options, TParserOptions ParseOptions, string FieldName, TBits DepFields, byte[] FieldMap)
		{
			this.FFieldMap = new byte[38];
			System.Array.Copy(FieldMap, this.FFieldMap, 38);
			this.FDataSet = DataSet;
			this.FOptions = Options;
			this.FFieldName = FieldName;
			this.FParserOptions = ParseOptions;
			this.FDependentFields = DepFields;
		}

		#endregion

		#region Properties

		[BrowsableAttribute(false)]
		public TDataSet DataSet
		{
			set
			{
				this.FDataSet = value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Copies every byte of Data into FExprBuffer at Pos and advances Pos by its length; the
		/// buffer must already be large enough, and a null Data writes nothing.
		/// </summary>
		internal void WriteBufBytes(ref int Pos, byte[] Data)
		{
			int Count = 0;
			int I = 0;
			for (I = Count; I <= ((Data != null ? Data.Length : 0) - 1); I++)
				this.FExprBuffer[Pos + I] = Data[I];
			Pos = Pos + (Data != null ? Data.Length : 0);
		}

		/// <summary>
		/// Expression buffers may refer only to data or internal-calc fields; any other field kind
		/// raises SExprBadField with the field's name.
		/// </summary>
		internal TField FieldFromNode(TExprNode Node)
		{
			TField Result = this.GetFieldByName(Elrevia.Vcl.Variants.Unit.VarToStr(Node.FData));
			if ((Result.FieldKind != Elrevia.Vcl.Db.TFieldKind.fkData) && (Result.FieldKind != Elrevia.Vcl.Db.TFieldKind.fkInternalCalc))
				Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SExprBadField"), new object[] { Result.FieldName }, null);
			return Result;
		}

		/// <summary>
		/// Opens a gap of Size bytes at Pos by growing the buffer and moving every byte from Pos
		/// onward right by Size, then returns Pos. Example: buffer size 30, Pos 22, Size 12 gives
		/// size 42 with old bytes 22..29 now at 34..41.
		/// </summary>
		internal int GetExprData(int Pos, int Size)
		{
			int I = 0;
			int NewSize = this.FExprBufSize + Size;
			byte[] Buffer = this.FExprBuffer;
			System.Array.Resize<byte>(ref Buffer, NewSize < 0 ? 0 : NewSize);
			this.FExprBuffer = Buffer;
			for (I = this.FExprBufSize - 1; I >= Pos; I--)
				this.FExprBuffer[I + Size] = this.FExprBuffer[I];
			this.FExprBufSize = this.FExprBufSize + Size;
			return Pos;
		}

		/// <summary>
		/// Normalizes the value to precision 32 with Decimals fraction digits, taken from the field
		/// size, then stores it as an 18-byte constant.
		/// </summary>
		internal int PutConstBCD(object Value, int Decimals)
		{
			TBcd Bcd = default(TBcd);
			int Result = 0;
			Bcd = TBcd.op_Implicit(Value);
			Bcd.CloneFraction();
			Bcd = Bcd.Normalize(32, (ushort)Decimals);
			Bcd.CloneFraction();
			Result = this.PutConstNode(Elrevia.Vcl.Db.TFieldType.ftBCD, TBcd.ToBytes(Bcd), 18);
			return Result;
		}

		/// <summary>
		/// Stores the value as an 18-byte constant under the ftBCD map entry without normalizing;
		/// Decimals is not used.
		/// </summary>
		internal int PutConstFMTBCD(object Value, int Decimals)
		{
			int Result = this.PutConstNode(Elrevia.Vcl.Db.TFieldType.ftBCD, TBcd.ToBytes(TBcd.op_Implicit(Value)), 18);
			return Result;
		}

		internal int PutConstBool(object Value)
		{
			// The boolean is stored as a two-byte unsigned value.
			return this.PutConstNode(Elrevia.Vcl.Db.TFieldType.ftBoolean, BitConverter.GetBytes(Convert.ToUInt16(Value)), 2);
		}

		/// <summary>
		/// Stores only the day part of the time stamp as a four-byte constant.
		/// </summary>
		internal int PutConstDate(object Value)
		{
			int Result = 0;
			TDateTime D;
			TTimeStamp V;
			// Variant type 8 is a string value, so it is parsed with StrToDate; anything else is
			// converted directly to a date-time.
			if (Elrevia.Vcl.Variants.Unit.VarType(Value) == 8)
				D = Elrevia.Vcl.SysUtils.Unit.StrToDate(Elrevia.Vcl.Variants.Unit.VarToStr(Value));
			else
				D = VariantHelper.op_Implicit(Value);
			V = Elrevia.Vcl.SysUtils.Unit.DateTimeToTimeStamp(D);
			Result = this.PutConstNode(Elrevia.Vcl.Db.TFieldType.ftDate, BitConverter.GetBytes(V.Date), 4);
			return Result;
		}

		/// <summary>
		/// Stores the date-time as milliseconds from TimeStampToMSecs in an eight-byte constant.
		/// </summary>
		internal int PutConstDateTime(object Value)
		{
			long VL = 0;
			int Result = 0;
			TDateTime D = VariantHelper.op_Implicit(Value);
			VL = (long)Elrevia.Vcl.SysUtils.Unit.TimeStampToMSecs(Elrevia.Vcl.SysUtils.Unit.DateTimeToTimeStamp(D));
			Result = this.PutConstNode(Elrevia.Vcl.Db.TFieldType.ftDateTime, BitConverter.GetBytes(VL), 8);
			return Result;
		}

		internal int PutConstSQLTimeStamp(object Value)
		{
			int Result = this.PutConstNode(Elrevia.Vcl.Db.TFieldType.ftTimeStamp, TSQLTimeStamp.ToBytes(TSQLTimeStamp.op_Implicit(Value)), 16);
			return Result;
		}

		/// <summary>
		/// Float and currency constants both go through here as an eight-byte double.
		/// </summary>
		internal int PutConstFloat(object Value)
		{
			double V = VariantHelper.op_Implicit(Value);
			int Result = this.PutConstNode(Elrevia.Vcl.Db.TFieldType.ftFloat, BitConverter.GetBytes(V), 8);
			return Result;
		}

		/// <summary>
		/// Smallint and Word values are range checked and stored in two bytes; every other integer
		/// type is stored in four. Example: Word 70000 raises SExprRangeError, while Smallint -5
		/// passes.
		/// </summary>
		internal int PutConstInt(TFieldType DataType, object Value)
		{
			int Result = 0;
			int VL = 0;
			int Index = 0;
			VL = VariantHelper.op_Implicit(Value);
			Index = 2;
			switch (DataType)
			{
				case Elrevia.Vcl.Db.TFieldType.ftSmallint:
				{
					if ((VL < -32768) || (VL > 32767))
						Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SExprRangeError"), null);
					break;
				}
				case Elrevia.Vcl.Db.TFieldType.ftWord:
				{
					if ((VL < 0) || (VL > System.UInt16.MaxValue))
						Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SExprRangeError"), null);
					break;
				}
				default:
				{
					Index = 4;
					break;
				}
			}
			// PutData copies only the first Index bytes of the four-byte encoding, which on a
			// little-endian host are the low-order ones.
			Result = this.PutConstNode(DataType, BitConverter.GetBytes(VL), Index);
			return Result;
		}

		/// <summary>
		/// A constant node has three operands: the mapped type code, the byte size, and the offset
		/// of the value in the data area.
		/// </summary>
		internal int PutConstNode(TFieldType DataType, byte[] Data, int Size)
		{
			int Result = 0;
			Result = this.PutNode(NODEClass.nodeCONST, TCANOperator.coCONST2, 3);
			this.SetNodeOp(Result, 0, this.FFieldMap[(byte)DataType]);
			this.SetNodeOp(Result, 1, Size);
			this.SetNodeOp(Result, 2, this.PutData(Data, Size));
			return Result;
		}

		/// <summary>
		/// Inputs of 256 or more characters take the bha branch; shorter ones are used unchanged.
		/// </summary>
		internal int PutConstStr(string Value)
		{
			string S = "";
			if ((Value !=  null ? Value.Length : 0) >= 256)
				S = Elrevia.Delphi.System.Unit.bha(Value, 1, 255);
			else
				S = Value;
			// The terminator is added before translation, so the stored size includes it; "abc" is
			// stored with size 4.
			S = S + "\0";
			this.FDataSet.Translate(S, ref S, true);
			return this.PutConstNode(Elrevia.Vcl.Db.TFieldType.ftString, Elrevia.Delphi.System.Unit.BytesOf(S), S !=  null ? S.Length : 0);
		}

		/// <summary>
		/// Like PutConstDate, but parses strings with StrToTime and stores only the time part of
		/// the time stamp.
		/// </summary>
		internal int PutConstTime(object Value)
		{
			int Result = 0;
			TDateTime D;
			TTimeStamp V;
			if (Elrevia.Vcl.Variants.Unit.VarType(Value) == 8)
				D = Elrevia.Vcl.SysUtils.Unit.StrToTime(Elrevia.Vcl.Variants.Unit.VarToStr(Value));
			else
				D = VariantHelper.op_Implicit(Value);
			V = Elrevia.Vcl.SysUtils.Unit.DateTimeToTimeStamp(D);
			Result = this.PutConstNode(Elrevia.Vcl.Db.TFieldType.ftTime, BitConverter.GetBytes(V.Time), 4);
			return Result;
		}

		/// <summary>
		/// Appends Size bytes from Data at the end of the buffer, so no node offsets move; Data
		/// must have at least Size bytes.
		/// </summary>
		internal int PutData(byte[] Data, int Size)
		{
			int Result = 0;
			int I = 0;
			Result = this.GetExprData(this.FExprBufSize, Size);
			for (I = 0; I <= (Size - 1); I++)
				this.FExprBuffer[Result + I] = Data[I];
			Result = this.FExprDataSize;
			this.FExprDataSize = this.FExprDataSize + Size;
			return Result;
		}

		/// <summary>
		/// Writes Node and its subtree and returns the node's offset in the node area. ParentOp is
		/// the operator of the enclosing node, or coNOTDEFINED at the root.
		/// </summary>
		internal int PutExprNode(TExprNode Node, TCANOperator ParentOp)
		{
			int Result = 0;
			int I = 0;
			int PNode = 0;
			int CurNode = 0;
			int ArgNode = 0;
			TField F = null;
			TExprNode LNode = null;
			TExprNode RNode = null;
			TExprNode TempNode = null;
			int LNodeP = 0;
			int RNodeP = 0;
			TCANOperator OpT = TCANOperator.coNOTDEFINED;
			int NoCase = 0;
			int PartialLength = 0;
			int StrLength = 0;
			string S = "";
			TFieldType ConstType;
			switch (Node.FKind)
			{
				case TExprNodeKind.enField:
				{
					F = this.FieldFromNode(Node);
					// A Boolean field standing alone at the root or under an operator in the range
					// coNOT to coOR is written as field <> false, so it becomes a predicate.
					if (((ParentOp == TCANOperator.coNOTDEFINED) || ((ParentOp >= TCANOperator.coNOT) && (ParentOp <= TCANOperator.coOR))) && (F.DataType == Elrevia.Vcl.Db.TFieldType.ftBoolean))
					{
						Result = this.PutNode(NODEClass.nodeBINARY, TCANOperator.coNE, 2);
						this.SetNodeOp(Result, 0, this.PutFieldNode(F, Node));
						this.SetNodeOp(Result, 1, this.PutConstNode(Elrevia.Vcl.Db.TFieldType.ftBoolean, BitConverter.GetBytes(Unit.BoolFalse), 2));
					}
					else
						Result = this.PutFieldNode(F, Node);
					break;
				}
				case TExprNodeKind.enConst:
				{
					Result = this.PutConstant(Node);
					break;
				}
				case TExprNodeKind.enOperator:
				{
					switch (Node.FOperator)
					{
						// IN is a binary node whose right operand is a chain of list-element
						// nodes, each holding one argument and the offset of the next element.
						case TCANOperator.coIN:
						{
							Result = this.PutNode(NODEClass.nodeBINARY, TCANOperator.coIN, 2);
							this.SetNodeOp(Result, 0, this.PutExprNode(Node.FLeft, Node.FOperator));
							CurNode = this.PutNode(NODEClass.nodeLISTELEM, TCANOperator.coLISTELEM2, 2);
							this.SetNodeOp(Result, 1, CurNode);
							PNode = CurNode;
							// A next offset of 0 ends the chain; no element can be at offset 0
							// because the IN node was placed before it.
							for (I = 0; I <= (Node.FArgs.Count - 1); I++)
							{
								ArgNode = this.PutExprNode(Node.FArgs[I] as TExprNode, Node.FOperator);
								if (I == 0)
								{
									this.SetNodeOp(PNode, 0, ArgNode);
									this.SetNodeOp(PNode, 1, 0);
								}
								else
								{
									CurNode = this.PutNode(NODEClass.nodeLISTELEM, TCANOperator.coLISTELEM2, 2);
									this.SetNodeOp(CurNode, 0, ArgNode);
									this.SetNodeOp(CurNode, 1, 0);
									this.SetNodeOp(PNode, 1, CurNode);
									PNode = CurNode;
								}
							}
							break;
						}
						case TCANOperator.coISBLANK:
						case TCANOperator.coNOTBLANK:
						case TCANOperator.coNOT:
						{
							Result = this.PutNode(NODEClass.nodeUNARY, Node.FOperator, 1);
							this.SetNodeOp(Result, 0, this.PutExprNode(Node.FLeft, Node.FOperator));
							break;
						}
						case TCANOperator.coEQ:
						case TCANOperator.coNE:
						case TCANOperator.coGT:
						case TCANOperator.coLT:
						case TCANOperator.coGE:
						case TCANOperator.coLE:
						case TCANOperator.coAND:
						case TCANOperator.coOR:
						case TCANOperator.coADD:
						case TCANOperator.coSUB:
						case TCANOperator.coMUL:
						case TCANOperator.coDIV:
						case TCANOperator.coLIKE:
						case TCANOperator.coASSIGN:
						{
							OpT = Node.FOperator;
							LNode = Node.FLeft;
							RNode = Node.FRight;
							// For a comparison with the field on the right and no field on the
							// left, the operands are swapped and the operator replaced by its
							// ReverseOperator entry, so the field comes first.
							if ((OpT >= TCANOperator.coEQ) && (OpT <= TCANOperator.coLE) && (RNode.FKind == TExprNodeKind.enField) && (LNode.FKind != TExprNodeKind.enField))
							{
								TempNode = LNode;
								LNode = RNode;
								RNode = TempNode;
								OpT = Unit.ReverseOperator[(int)OpT - (int)TCANOperator.coEQ];
							}
							Result = 0;
							// These tests use the node's own operator, so the special forms apply
							// only to equality, inequality and LIKE against a constant.
							if ((LNode.FKind == TExprNodeKind.enField) && (RNode.FKind == TExprNodeKind.enConst) && ((Node.FOperator == TCANOperator.coEQ) || (Node.FOperator == TCANOperator.coNE) || (Node.FOperator == TCANOperator.coLIKE)))
							{
								// Comparing with null becomes a blank test: EQ gives ISBLANK and
								// NE gives NOTBLANK.
								if (Elrevia.Vcl.Variants.Unit.VarIsNull(RNode.FData))
								{
									switch (Node.FOperator)
									{
										case TCANOperator.coEQ:
											OpT = TCANOperator.coISBLANK;
											break;
										case TCANOperator.coNE:
											OpT = TCANOperator.coNOTBLANK;
											break;
										default:
											// LIKE against null has no blank form and raises
											// SExprBadNullTest.
											Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SExprBadNullTest"), null);
											break;
									}
									Result = this.PutNode(NODEClass.nodeUNARY, OpT, 1);
									this.SetNodeOp(Result, 0, this.PutExprNode(LNode, Node.FOperator));
								}
								else
								{
									ConstType = RNode.FDataType;
									// String-typed constants may need a compare node carrying case
									// and partial-length flags; an empty string never does.
									if ((ConstType == Elrevia.Vcl.Db.TFieldType.ftString) || (ConstType == Elrevia.Vcl.Db.TFieldType.ftFixedChar) || (ConstType == Elrevia.Vcl.Db.TFieldType.ftWideString) || (ConstType == Elrevia.Vcl.Db.TFieldType.ftGuid))
									{
										S = Elrevia.Vcl.Variants.Unit.VarToStr(RNode.FData);
										StrLength = S !=  null ? S.Length : 0;
										if (StrLength != 0)
										{
											NoCase = 0;
											PartialLength = 0;
											if ((this.FOptions & Elrevia.Vcl.Db.TFilterOptions.foCaseInsensitive) != 0)
												NoCase = 1;
											// An explicit partial flag uses the whole length;
											// otherwise a trailing '*' is removed unless
											// foNoPartialCompare is set. Example: "Smi*" becomes
											// "Smi" with PartialLength 3, while a lone "*" stays
											// as typed.
											if (Node.FPartial)
												PartialLength = StrLength;
											else if (((this.FOptions & Elrevia.Vcl.Db.TFilterOptions.foNoPartialCompare) == 0) && (StrLength > 1) && (S[StrLength - 1] == '*'))
											{
												Elrevia.Delphi.System.Unit.bhb(ref S, StrLength, 1);
												PartialLength = StrLength - 1;
											}
											// Only when a case-insensitive or partial match is
											// needed is the four-operand compare node written;
											// otherwise the plain node below is used.
											if ((NoCase != 0) || (PartialLength != 0))
											{
												Result = this.PutNode(NODEClass.nodeCOMPARE, OpT, 4);
												this.SetNodeOp(Result, 0, NoCase);
												this.SetNodeOp(Result, 1, PartialLength);
												this.SetNodeOp(Result, 2, this.PutExprNode(LNode, Node.FOperator));
												this.SetNodeOp(Result, 3, this.PutConstStr(S));
											}
										}
									}
								}
							}
							if (Result == 0)
							{
								// OpT can be ISBLANK or NOTBLANK here only through the null
								// rewrite above.
								if ((OpT == TCANOperator.coISBLANK) || (OpT == TCANOperator.coNOTBLANK))
								{
									Result = this.PutNode(NODEClass.nodeUNARY, OpT, 1);
									LNodeP = this.PutExprNode(LNode, Node.FOperator);
									this.SetNodeOp(Result, 0, LNodeP);
								}
								else
								{
									Result = this.PutNode(NODEClass.nodeBINARY, OpT, 2);
									LNodeP = this.PutExprNode(LNode, Node.FOperator);
									RNodeP = this.PutExprNode(RNode, Node.FOperator);
									this.SetNodeOp(Result, 0, LNodeP);
									this.SetNodeOp(Result, 1, RNodeP);
								}
							}
							break;
						}
					}
					break;
				}
				case TExprNodeKind.enFunc:
				{
					// A function node holds the offset of its null-terminated name in the data
					// area and the offset of its argument chain.
					Result = this.PutNode(NODEClass.nodeFUNC, TCANOperator.coFUNC2, 2);
					S = Elrevia.Vcl.Variants.Unit.VarToStr(Node.FData);
					this.SetNodeOp(Result, 0, this.PutData(Elrevia.Delphi.System.Unit.BytesOf(S + "\0"), (S !=  null ? S.Length : 0) + 1));
					// With no argument list the second operand is 0; otherwise the chain is built
					// as for IN.
					if (Node.FArgs !=  null)
					{
						CurNode = this.PutNode(NODEClass.nodeLISTELEM, TCANOperator.coLISTELEM2, 2);
						this.SetNodeOp(Result, 1, CurNode);
						PNode = CurNode;
						for (I = 0; I <= (Node.FArgs.Count - 1); I++)
						{
							ArgNode = this.PutExprNode(Node.FArgs[I] as TExprNode, Node.FOperator);
							if (I == 0)
							{
								this.SetNodeOp(PNode, 0, ArgNode);
								this.SetNodeOp(PNode, 1, 0);
							}
							else
							{
								CurNode = this.PutNode(NODEClass.nodeLISTELEM, TCANOperator.coLISTELEM2, 2);
								this.SetNodeOp(CurNode, 0, ArgNode);
								this.SetNodeOp(CurNode, 1, 0);
								this.SetNodeOp(PNode, 1, CurNode);
								PNode = CurNode;
							}
						}
					}
					else
						this.SetNodeOp(Result, 1, 0);
					break;
				}
			}
			return Result;
		}

		/// <summary>
		/// The name written is the configured field name when poFieldNameGiven is set, otherwise
		/// the text from the node, translated by the dataset and null-terminated.
		/// </summary>
		internal int PutFieldNode(TField Field, TExprNode Node)
		{
			int Result = 0;
			string StrName = "";
			if ((this.FParserOptions & TParserOptions.poFieldNameGiven) != 0)
				this.FDataSet.Translate(Field.FieldName, ref StrName, true);
			else
				this.FDataSet.Translate(Elrevia.Vcl.Variants.Unit.VarToStr(Node.FData), ref StrName, true);
			StrName = StrName + "\0";
			Result = this.PutNode(NODEClass.nodeFIELD, TCANOperator.coFIELD2, 2);
			// Operand 0 is the field number and operand 1 the data offset of its name.
			this.SetNodeOp(Result, 0, Field.FieldNo);
			this.SetNodeOp(Result, 1, this.PutData(Elrevia.Delphi.System.Unit.BytesOf(StrName), StrName !=  null ? StrName.Length : 0));
			return Result;
		}

		/// <summary>
		/// Inserts a node at the end of the node area and returns its offset there. The layout is a
		/// four-byte node type, a four-byte operator, then two bytes per operand, filled later by
		/// SetNodeOp.
		/// </summary>
		internal int PutNode(NODEClass NodeType, TCANOperator OpType, int OpCount)
		{
			int Result = 0;
			int Size = 0;
			int I = 0;
			// Example: three operands give 4 + 6 + 4 = 14 bytes.
			Size = 4 + (OpCount << 1) + 4;
			// Inserting at 10 + FExprNodeSize shifts the data area right, which leaves data
			// offsets valid because they are relative to that area.
			I = this.GetExprData(10 + this.FExprNodeSize, Size);
			this.WriteBufBytes(ref I, BitConverter.GetBytes((int)(byte)NodeType));
			this.WriteBufBytes(ref I, BitConverter.GetBytes((int)(byte)OpType));
			Result = this.FExprNodeSize;
			this.FExprNodeSize = this.FExprNodeSize + Size;
			return Result;
		}

		/// <summary>
		/// Writes Data as an unsigned 16-bit value into operand slot Index of the node at offset
		/// Node, eight bytes past the node's start. Values above 65535 keep only their low 16 bits.
		/// </summary>
		internal void SetNodeOp(int Node, int Index, int Data)
		{
			int I = 0;
			I = 10 + Node + 4 + 4 + (Index << 1);
			this.WriteBufBytes(ref I, BitConverter.GetBytes((ushort)Data));
		}

		/// <summary>
		/// Picks the encoding from the node's data type; for BCD types the node's data size serves
		/// as the number of decimals. Unlisted types raise SExprBadConst.
		/// </summary>
		internal int PutConstant(TExprNode Node)
		{
			int Result = 0;
			switch (Node.FDataType)
			{
				case Elrevia.Vcl.Db.TFieldType.ftSmallint:
				case Elrevia.Vcl.Db.TFieldType.ftInteger:
				case Elrevia.Vcl.Db.TFieldType.ftWord:
				case Elrevia.Vcl.Db.TFieldType.ftAutoInc:
					Result = this.PutConstInt(Node.FDataType, Node.FData);
					break;
				case Elrevia.Vcl.Db.TFieldType.ftFloat:
				case Elrevia.Vcl.Db.TFieldType.ftCurrency:
					Result = this.PutConstFloat(Node.FData);
					break;
				case Elrevia.Vcl.Db.TFieldType.ftString:
				case Elrevia.Vcl.Db.TFieldType.ftFixedChar:
				case Elrevia.Vcl.Db.TFieldType.ftWideString:
				case Elrevia.Vcl.Db.TFieldType.ftGuid:
					Result = this.PutConstStr(Elrevia.Vcl.Variants.Unit.VarToStr(Node.FData));
					break;
				case Elrevia.Vcl.Db.TFieldType.ftDate:
					Result = this.PutConstDate(Node.FData);
					break;
				case Elrevia.Vcl.Db.TFieldType.ftTime:
					Result = this.PutConstTime(Node.FData);
					break;
				case Elrevia.Vcl.Db.TFieldType.ftDateTime:
					Result = this.PutConstDateTime(Node.FData);
					break;
				case Elrevia.Vcl.Db.TFieldType.ftTimeStamp:
					Result = this.PutConstSQLTimeStamp(Node.FData);
					break;
				case Elrevia.Vcl.Db.TFieldType.ftBoolean:
					Result = this.PutConstBool(Node.FData);
					break;
				case Elrevia.Vcl.Db.TFieldType.ftBCD:
					Result = this.PutConstBCD(Node.FData, Node.FDataSize);
					break;
				case Elrevia.Vcl.Db.TFieldType.ftFMTBcd:
					Result = this.PutConstFMTBCD(Node.FData, Node.FDataSize);
					break;
				default:
					Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SExprBadConst"), new object[] { Node.FData }, null);
					break;
			}
			return Result;
		}

		/// <summary>
		/// Resolves a field name using the parser options, then applies the aggregate and
		/// dependency rules.
		/// </summary>
		internal TField GetFieldByName(string Name)
		{
			TFieldInfo Info = default(TFieldInfo);
			TField Result = null;
			// With poFieldNameGiven the Name argument is ignored and FFieldName is looked up.
			if ((this.FParserOptions & TParserOptions.poFieldNameGiven) != 0)
				Result = this.FDataSet.FieldByName(this.FFieldName);
			else if ((this.FParserOptions & TParserOptions.poUseOrigNames) != 0)
			{
				int I = 0;
				for (I = 0; I <= (this.FDataSet.FieldCount - 1); I++)
				{
					TField F = this.FDataSet.Fields[I];
					// Matches case-sensitively against the original name parsed from each field's
					// Origin; a match returns at once, so the checks below are not applied to it.
					if (Unit.GetFieldInfo(F.Origin, ref Info) && (Elrevia.Vcl.SysUtils.Unit.AnsiCompareStr(Name, Info.OriginalFieldName) == 0))
						return F;
				}
			}
			if (Result == null)
				Result = this.FDataSet.FieldByName(Name);
			// Aggregates may not refer to calculated fields; this raises SExprNoAggOnCalcs.
			if ((Result != null) && (Result.FieldKind == Elrevia.Vcl.Db.TFieldKind.fkCalculated) && ((this.FParserOptions & TParserOptions.poAggregate) != 0))
			{
				Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SExprNoAggOnCalcs"), new object[] { Result.FieldName }, null);
			}
			// FieldNo is one-based, hence the minus one when marking the bit.
			if (((this.FParserOptions & TParserOptions.poFieldDepend) != 0) && (Result != null) && (this.FDependentFields != null))
			{
				this.FDependentFields[Result.FieldNo - 1] = true;
			}
			return Result;
		}

		/// <summary>
		/// Releases the buffer and every node on the FNodes chain; function nodes' argument lists
		/// are freed as well. A second call does nothing.
		/// </summary>
		public virtual void Dispose()
		{
			if (!this.Disposed_)
			{
				TExprNode Node = null;
				this.FExprBuffer = new byte[0];
				while (this.FNodes != null)
				{
					Node = this.FNodes;
					this.FNodes = Node.FNext;
					if ((Node.FKind == TExprNodeKind.enFunc) && (Node.FArgs != null))
						Node.FArgs.Free();
					Node.Free();
				}
				this.Disposed_ = true;
			}
		}

		/// <summary>
		/// Builds Field Operator Value with the constant typed and sized like the field, so
		/// PutConstant picks the field's encoding and, for BCD, its scale.
		/// </summary>
		public TExprNode NewCompareNode(TField Field, TCANOperator Operator, object Value)
		{
			TExprNode ConstNode = this.NewNode(TExprNodeKind.enConst, TCANOperator.coNOTDEFINED, Value, null, null);
			ConstNode.FDataType = Field.DataType;
			ConstNode.FDataSize = Field.Size;
			TExprNode Result = this.NewNode(TExprNodeKind.enOperator, Operator, Elrevia.Vcl.Variants.Unit.Unassigned(), this.NewNode(TExprNodeKind.enField, TCANOperator.coNOTDEFINED, VariantHelper.op_Implicit(Field.FieldName), null, null), ConstNode);
			return Result;
		}

		/// <summary>
		/// Every node is pushed onto FNodes so Dispose can free it whether or not it ends up in the
		/// tree.
		/// </summary>
		public TExprNode NewNode(TExprNodeKind Kind, TCANOperator Operator, object Data, TExprNode Left, TExprNode Right)
		{
			TExprNode Result = new TExprNode();
			Result.FNext = this.FNodes;
			Result.FKind = Kind;
			Result.FPartial = false;
			Result.FOperator = Operator;
			Result.FData = Data;
			Result.FLeft = Left;
			Result.FRight = Right;
			this.FNodes = Result;
			// Field nodes resolve their field at creation, taking its type and size, and raise
			// SFieldNotFound when none is found.
			if (Kind == TExprNodeKind.enField)
			{
				TField Field = this.GetFieldByName(Elrevia.Vcl.Variants.Unit.VarToStr(Data));
				if (Field == null)
					Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SFieldNotFound"), new object[] { Data }, null);
				Result.FDataType = Field.DataType;
				Result.FDataSize = Field.Size;
			}
			return Result;
		}

		/// <summary>
		/// Returns the same array the instance holds, not a copy. Example: Age = 5 with an Integer
		/// field gives a 12-byte binary node, a 12-byte field node and a 14-byte constant node, 38
		/// bytes in all, plus "Age\0" and four bytes of data, so total size 56 and data offset 48.
		/// </summary>
		public byte[] GetFilterData(TExprNode Root)
		{
			int Pos = 0;
			// Bytes 0 to 9 are reserved for the header, written after the tree because it needs
			// the final sizes.
			this.FExprBufSize = 10;
			byte[] Buffer = this.FExprBuffer;
			System.Array.Resize<byte>(ref Buffer, this.FExprBufSize);
			this.FExprBuffer = Buffer;
			this.PutExprNode(Root, TCANOperator.coNOTDEFINED);
			Pos = 0;
			// The header is five 16-bit values: 2, the total size, 65535, the node area offset 10,
			// and the data area offset.
			this.WriteBufBytes(ref Pos, BitConverter.GetBytes((ushort)2));
			this.WriteBufBytes(ref Pos, BitConverter.GetBytes((ushort)this.FExprBufSize));
			this.WriteBufBytes(ref Pos, BitConverter.GetBytes((ushort)65535));
			this.WriteBufBytes(ref Pos, BitConverter.GetBytes((ushort)10));
			this.WriteBufBytes(ref Pos, BitConverter.GetBytes((ushort)(this.FExprNodeSize + 10)));
			return this.FExprBuffer;
		}

		public void Free()
		{
			TObjectHelper.Free(this);
		}

		public DelphiClass ClassType()
		{
			return TObjectHelper.ClassType(this);
		}

		public static string ClassName(FilterExprMetaclass Self)
		{
			return TObjectHelper.ClassName(Self);
		}

		public static bool ClassNameIs(FilterExprMetaclass Self, string Name)
		{
			return TObjectHelper.ClassNameIs(Self, Name);
		}

		public static DelphiClass ClassParent(FilterExprMetaclass Self)
		{
			return TObjectHelper.ClassParent(Self);
		}

		public static System.Type ClassInfo(FilterExprMetaclass Self)
		{
			return TObjectHelper.ClassInfo(Self);
		}

		public static bool InheritsFrom(FilterExprMetaclass Self, DelphiClass AClass)
		{
			return TObjectHelper.InheritsFrom(Self, AClass);
		}

		public static System.Reflection.MemberInfo MethodAddress(FilterExprMetaclass Self, string AName)
		{
			return TObjectHelper.MethodAddress(Self, AName);
		}

		public static string MethodName(FilterExprMetaclass Self, System.Reflection.MemberInfo ACode)
		{
			return TObjectHelper.MethodName(Self, ACode);
		}

		public object FieldAddress(string AName)
		{
			return TObjectHelper.FieldAddress(this, AName);
		}

		public void Dispatch(ref object Message)
		{
			TObjectHelper.Dispatch(this, ref Message);
		}

		#endregion

		/// <summary>
		/// Class-reference object for TFilterExpr; the static Instance is created once and makes
		/// sure TFilterExpr's static setup has run.
		/// </summary>
		[CLSCompliant(false)]
		[ComVisible(false)]
		public class FilterExprMetaclass : DelphiClass
		{
			public static FilterExprMetaclass Instance;

			static FilterExprMetaclass()
			{
				Instance = new FilterExprMetaclass();
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TFilterExpr).TypeHandle);
			}

			public FilterExprMetaclass()
			{
				FInstanceTypeHandle = typeof(TFilterExpr).TypeHandle;
			}

			/// <summary>
			/// Forwards to the constructor with the same arguments, so the same FieldMap length
			/// rule applies.
			/// </summary>
			public virtual object CreateInstance(TDataSet DataSet, TFilterOptions Options, TParserOptions ParseOptions, string FieldName, TBits DepFields, byte[] FieldMap)
			{
				return new TFilterExpr(DataSet, Options, ParseOptions, FieldName, DepFields, FieldMap);
			}
		}
	}
}
