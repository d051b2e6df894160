/*
 * Holds the named parameters of a database command as a collection, giving lookup, value access
 * and copying by parameter name. Parameter names are compared without regard to case. A name
 * holding semicolons addresses several parameters at once, and their values travel as an array.
 * ParseSQL scans SQL text, replaces each colon-prefixed name with a question mark and, on request,
 * rebuilds the collection from the names it finds. ReadBinaryData restores the collection from a
 * versioned binary stream and is registered as the streaming reader of the Data property.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Text;
using Elrevia.Vcl;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Contnrs;
using Elrevia.Vcl.Variants;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.SysUtils;
using Elrevia.Delphi;
using Elrevia.Delphi.System;



namespace Elrevia.Vcl
{
  namespace Db
  {
    public partial class TParams : Elrevia.Vcl.Classes.TCollection
    {
      /// <summary>
      /// Owner handed back by GetOwner; GetDataSet returns it only when it is a TDataSet.
      /// </summary>
      internal System.MarshalByRefObject FOwner = null;
      
      /// <summary>
      /// With a semicolon in the name, each listed parameter's Value is copied into a new variant
      /// array in list order, so ";"-joined names "a;b" give a two-element array indexed 0 and 1.
      /// Without one, ParamByName is used, so an unknown name raises a database error.
      /// </summary>
      internal System.Object GetParamValue(System.String ParamName)
      {
        System.Object result = default(System.Object);
        System.Int32 I = default(System.Int32);
        Elrevia.Vcl.Contnrs.TObjectList List = default(Elrevia.Vcl.Contnrs.TObjectList);
        if (Elrevia.Delphi.System.Unit.@Pos(@";", ParamName) != 0)
        {
          // Passing false makes the list not own its items, so freeing it in the finally block
          // leaves the params in this collection.
          List = new Elrevia.Vcl.Contnrs.TObjectList(false);
          try
          {
            GetParamList(List, ParamName);
            result = Elrevia.Vcl.Variants.Unit.@VarArrayCreate(new System.Int32[]{0, List.Count - 1}, 12);
            for (I = 0; I <= (System.Int32)List.Count - 1; I++)
            Elrevia.Vcl.Variants.VariantHelper.set_Items(result, new System.Int32[]{I}, (System.Object)((Elrevia.Vcl.Db.TParam)List[I]).Value);
          }
          finally
          {
            List.Free();
          }
        }
        else
        result = ParamByName(ParamName).@Value;
        return result;
      }
      
      /// <summary>
      /// Clears the collection first, so the stream replaces any existing params. Only versions 0
      /// to 2 are accepted. Version 2 uses four-byte counts and lengths. Older versions use a
      /// two-byte param count, a one-byte name length and a two-byte data length.
      /// </summary>
      internal void ReadBinaryData(Elrevia.Vcl.Classes.TStream Stream)
      {
        Elrevia.Vcl.Db.TParam Param = default(Elrevia.Vcl.Db.TParam);
        System.Byte[] Temp = default(System.Byte[]);
        System.Int32 I = default(System.Int32);
        System.Int32 N = default(System.Int32);
        System.Int32 Count = default(System.Int32);
        System.UInt16 Version = default(System.UInt16);
        Clear();
        Stream.@ReadBuffer(ref Version, 2);
        if (Version > 2)
        Elrevia.Vcl.Db.Unit.@DatabaseError(Elrevia.Delphi.System.Unit.@bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SInvalidVersion"), null);
        Count = 0;
        if (Version == 2)
        Stream.@ReadBuffer(ref Count, 4);
        else
        Stream.@ReadBuffer(ref Count, 2);
        for (N = 1; N <= (System.Int32)Count; N++)
        {
          Param = (Elrevia.Vcl.Db.TParam)Add();
          {
            // Reset to zero because a one- or two-byte read fills only the low bytes of I.
            I = 0;
            if (Version == 2)
            Stream.@ReadBuffer(ref I, 4);
            else
            Stream.@ReadBuffer(ref I, 1);
          }
          System.Array.Resize(ref Temp, System.Math.Max(I, 0));
          Stream.@ReadBuffer(Temp, I);
          Param.@Name = Elrevia.Delphi.System.Unit.@StringOf(Temp);
          System.Array.Resize(ref Temp, 1);
          Stream.@ReadBuffer(Temp, 1);
          Param.@FParamType = (Elrevia.Vcl.Db.TParamType)(Temp[0]);
          System.Array.Resize(ref Temp, 1);
          Stream.@ReadBuffer(Temp, 1);
          Param.@FDataType = (Elrevia.Vcl.Db.TFieldType)(Temp[0]);
          // No value bytes follow for an ftUnknown param, so the length and data reads are
          // skipped.
          if (Param.@DataType != Elrevia.Vcl.Db.TFieldType.ftUnknown)
          {
            {
              I = 0;
              if (Version == 2)
              Stream.@ReadBuffer(ref I, 4);
              else
              Stream.@ReadBuffer(ref I, 2);
            }
            System.Array.Resize(ref Temp, System.Math.Max(I, 0));
            Stream.@ReadBuffer(Temp, I);
            {
              Elrevia.Vcl.Db.TFieldType ParamDataType = Param.@DataType;
              // Blob-like types, meaning ftBlob, ftGraphic to ftTypedBinary and ftOraBlob to
              // ftOraClob, get the raw bytes with their length. Every other type decodes them
              // through SetData.
              if (ParamDataType == Elrevia.Vcl.Db.TFieldType.ftBlob || ParamDataType >= Elrevia.Vcl.Db.TFieldType.ftGraphic && ParamDataType <= Elrevia.Vcl.Db.TFieldType.ftTypedBinary || ParamDataType >= Elrevia.Vcl.Db.TFieldType.ftOraBlob && ParamDataType <= Elrevia.Vcl.Db.TFieldType.ftOraClob) {
                Param.@SetBlobData(Temp, I);
              }
              else {
                Param.@SetData(Temp);
              }
            }
          }
          // Temp is given four bytes here to hold the null flag. Only the first byte of the
          // flag is tested; any nonzero value makes the param Null.
          Temp = new System.Byte[4];
          Stream.@ReadBuffer(Temp, 4);
          if (Temp[0] != 0)
          Param.@FData = Elrevia.Vcl.Variants.Unit.@Null();
          // The last byte per param is the bound flag, and any nonzero value sets it.
          Stream.@ReadBuffer(Temp, 1);
          Param.@FBound = Temp[0] != 0;
        }
      }
      
      internal void SetParamValue(System.String ParamName, System.Object Value)
      {
        System.Int32 I = default(System.Int32);
        Elrevia.Vcl.Contnrs.TObjectList List = default(Elrevia.Vcl.Contnrs.TObjectList);
        if (Elrevia.Delphi.System.Unit.@Pos(@";", ParamName) != 0)
        {
          List = new Elrevia.Vcl.Contnrs.TObjectList(false);
          try
          {
            GetParamList(List, ParamName);
            for (I = 0; I <= (System.Int32)List.Count - 1; I++)
            (List[I] as Elrevia.Vcl.Db.TParam).@Value = Elrevia.Vcl.Variants.VariantHelper.get_Items(Value, new System.Int32[]{I});
          }
          finally
          {
            List.Free();
          }
        }
        else
        ParamByName(ParamName).@Value = Value;
      }
      
      /// <summary>
      /// Returns what ParamRef gives for the stored item rather than the item itself, and the
      /// indexer's getter goes through here.
      /// </summary>
      internal Elrevia.Vcl.Db.TParam GetItem(System.Int32 Index)
      {
        Elrevia.Vcl.Db.TParam result = default(Elrevia.Vcl.Db.TParam);
        result = base[Index] as Elrevia.Vcl.Db.TParam;
        result = result.ParamRef();
        return result;
      }
      
      internal void SetItem(System.Int32 Index, Elrevia.Vcl.Db.TParam Value)
      {
        base.SetItem(Index, Value as Elrevia.Vcl.Classes.TCollectionItem);
      }
      
      protected internal override void AssignTo(System.MarshalByRefObject Dest)
      {
        // When the destination is another TParams, the copy is done by that collection's Assign
        // with this one as the source.
        if (Dest as Elrevia.Vcl.Db.TParams != null)
        (Dest as Elrevia.Vcl.Db.TParams).Assign(this);
        else
        base.AssignTo(Dest);
      }
      
      protected internal override void DefineProperties(Elrevia.Vcl.Classes.TFiler Filer)
      {
        base.DefineProperties(Filer);
        // Only a reader is supplied, so Data is loaded from a stream but nothing is written under
        // that name.
        Filer.@DefineBinaryProperty(@"Data", ReadBinaryData, null, false);
      }
      
      protected internal Elrevia.Vcl.Db.TDataSet GetDataSet()
      {
        if (FOwner as Elrevia.Vcl.Db.TDataSet != null)
        return FOwner as Elrevia.Vcl.Db.TDataSet;
        else
        return null;
      }
      
      protected internal override System.MarshalByRefObject GetOwner()
      {
        return FOwner;
      }
      
      protected internal override void Update(Elrevia.Vcl.Classes.TCollectionItem Item)
      {
        System.Int32 I = default(System.Int32);
        // Every item's FParamRef is set to null before the base notification runs, so GetItem's
        // ParamRef call starts again from a cleared link.
        for (I = 0; I <= (System.Int32)Count - 1; I++)
        this[I].FParamRef = default(Elrevia.Vcl.Db.TParam);
        base.Update(Item);
      }
      
      public TParams() : base(Elrevia.Vcl.Db.TParam.TParamFactory.Instance)
      {
      }
      
      static TParams()
      {
        // Runs the Db unit's class constructor before this type is used.
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Db.Unit).TypeHandle);
      }
      
      /// <summary>
      /// Copies by name, not by position. Params in Value with no match here are skipped, and
      /// params here with no match keep their values.
      /// </summary>
      public void @AssignValues(Elrevia.Vcl.Db.TParams Value)
      {
        System.Int32 I = 0;
        Elrevia.Vcl.Db.TParam Param = default(Elrevia.Vcl.Db.TParam);
        for (I = 0; I <= (System.Int32)Value.Count - 1; I++)
        {
          Param = FindParam(Value[I].@Name);
          if (Param != null)
          Param.@Assign(Value[I]);
        }
      }
      
      /// <summary>
      /// Membership is changed only by setting the param's Collection, which moves it into or out
      /// of this collection.
      /// </summary>
      public void @AddParam(Elrevia.Vcl.Db.TParam Value)
      {
        Value.@Collection = this;
      }
      
      public void @RemoveParam(Elrevia.Vcl.Db.TParam Value)
      {
        Value.@Collection = null;
      }
      
      public Elrevia.Vcl.Db.TParam @CreateParam(Elrevia.Vcl.Db.TFieldType FldType, System.String ParamName, Elrevia.Vcl.Db.TParamType ParamType)
      {
        Elrevia.Vcl.Db.TParam result = default(Elrevia.Vcl.Db.TParam);
        // The new item is added first and then given its type, name and data type, so it already
        // belongs to the collection when those setters run.
        result = (Elrevia.Vcl.Db.TParam)(Add());
        result.@ParamType = ParamType;
        result.@Name = ParamName;
        result.@DataType = FldType;
        return result;
      }
      
      /// <summary>
      /// Pos is one-based and is advanced by ExtractFieldName on each call. Each name goes through
      /// ParamByName, so one unknown name raises an error.
      /// </summary>
      public void @GetParamList(Elrevia.Vcl.Contnrs.TObjectList List, System.String ParamNames)
      {
        System.Int32 Pos = 1;
        System.Int32 ParamNamesLen = Convert.ToInt32((ParamNames == null) ? 0 : ParamNames.Length);
        while (Pos <= ParamNamesLen)
        List.Add(ParamByName(Elrevia.Vcl.Db.Unit.@ExtractFieldName(ParamNames, ref Pos)));
      }
      
      public System.Boolean @IsEqual(Elrevia.Vcl.Db.TParams Value)
      {
        System.Boolean result = default(System.Boolean);
        System.Int32 I = default(System.Int32);
        // Equality needs the same count and item-by-item equality at the same index, so the same
        // params in another order compare unequal.
        result = Count == Value.Count;
        if (result)
        for (I = 0; I <= (System.Int32)Count - 1; I++)
        {
          result = this[I].IsEqual(Value[I]);
          if (! result)
          break;
        }
        return result;
      }
      
      /// <summary>
      /// StartPos is one-based, so SB[StartPos - 1] is the character after the colon. If that
      /// character is a literal mark, copying starts after it; otherwise it starts at it. A
      /// trailing literal mark is then cut off by keeping only the first Length - 1 characters.
      /// </summary>
      private static System.String GetLiteralStr(System.Text.StringBuilder SB, System.Int32 StartPos, System.Int32 EndPos)
      {
        System.String result = default(System.String);
        System.Int32 i = default(System.Int32);
        if (Elrevia.Vcl.Db.Unit.@IsLiteral(SB[StartPos - 1]))
        result = SB.ToString(StartPos, EndPos - StartPos - 1);
        else
        result = SB.ToString(StartPos - 1, EndPos - StartPos);
        if (Elrevia.Vcl.Db.Unit.@IsLiteral(result[result.Length - 1]))
        {
          i = result.Length - 1;
          if (((System.Object)result == null))
          result = System.String.Empty;
          if (i > result.Length)
          result = result.PadRight(i);
          else
          result = result.Substring(0, i);
        }
        return result;
      }
      
      /// <summary>
      /// Works on a copy of SQL with one-based j over a zero-based StringBuilder, which explains
      /// the recurring -1 offsets. Len is kept in step with the edits so the loop bounds follow the
      /// shrinking text. A double colon is collapsed to one colon and is not treated as a
      /// parameter.
      /// </summary>
      public System.String @ParseSQL(System.String SQL, System.Boolean DoCreate)
      {
        System.String result = default(System.String);
        System.Int32 x = 0;
        System.Int32 j = default(System.Int32);
        System.Char cLast = default(System.Char);
        System.Boolean InQuote = false;
        System.Boolean Literal = false;
        System.String aName = default(System.String);
        System.Text.StringBuilder TempSQL = new System.Text.StringBuilder(SQL);
        System.Int32 Len = default(System.Int32);
        
        if (DoCreate)
        Clear();
        Len = Convert.ToInt32((SQL == null)? 0 : SQL.Length);
        if (Len != 0)
        {
          j = 1;
          do
          {
            cLast = TempSQL[j - 1];
            // A parameter starts at a single colon that is outside a literal and is not the last
            // character.
            if (cLast == ':' && !Literal && j <= Len - 1 && TempSQL[j] != ':')
            {
              x = j;
              // Scans to the first name delimiter outside a literal or to the end of the text. A
              // literal mark right after the colon marks a quoted name.
              while (cLast != '\0' && (j < Len && (Literal || !Elrevia.Vcl.Db.Unit.@NameDelimiter(cLast))))
              {
                ++j;
                cLast = TempSQL[j - 1];
                if (Elrevia.Vcl.Db.Unit.@IsLiteral(cLast))
                {
                  Literal = ! Literal;
                  if (j == x + 1)
                  InQuote = true;
                }
              }
              
              // At the end of the text with no closing delimiter, j is moved one past it so the
              // last character still counts as part of the name.
              if (j == Len && !Elrevia.Vcl.Db.Unit.@NameDelimiter(cLast))
              ++j;
              if (InQuote)
              {
                aName = GetLiteralStr(TempSQL, x + 1, j);
                InQuote = false;
              }
              else
              aName = TempSQL.ToString(x, j - x - 1);
              if (DoCreate)
              ((Elrevia.Vcl.Db.TParam)Add()).@Name = aName;
              // Removes the colon and the name, which is j-x characters, and puts a single '?' in
              // their place. Len therefore drops by the name length, so "x=:id" becomes "x=?" with
              // Len 3.
              TempSQL.Remove(x - 1, j - x);
              TempSQL.Insert(x - 1, '?');
              Len -= j - x - 1;
              // Together with the j++ below, scanning resumes two places after the '?', so the
              // delimiter that ended the name is not examined.
              j = x + 1;
            }
            else if (cLast == ':' && !Literal && j <= Len - 1 && TempSQL[j] == ':')
            {
              // Removes the first of the two colons. The j++ below then steps past the remaining
              // one, so it is not read as the start of a parameter.
              TempSQL.Remove(j - 1, 1);
              Len--;
            }
            else if (Elrevia.Vcl.Db.Unit.@IsLiteral(cLast))
            Literal = ! Literal;
            j++;
          }
          while (cLast != '\0' && j <= Len);
          result = TempSQL.ToString();
        }
        else
        result = SQL;
        return result;
      }
      
      /// <summary>
      /// Like FindParam but raises a database error for an unknown name, passing the owning dataset
      /// when there is one.
      /// </summary>
      public Elrevia.Vcl.Db.TParam @ParamByName(System.String Value)
      {
        Elrevia.Vcl.Db.TParam result = default(Elrevia.Vcl.Db.TParam);
        result = FindParam(Value);
        if (result == null)
        Elrevia.Vcl.Db.Unit.@DatabaseErrorFmt(Elrevia.Delphi.System.Unit.@bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SParameterNotFound"), new System.Object[]{Value}, GetDataSet());
        return result;
      }
      
      public Elrevia.Vcl.Db.TParam @FindParam(System.String Value)
      {
        Elrevia.Vcl.Db.TParam result = default(Elrevia.Vcl.Db.TParam);
        System.Int32 I = default(System.Int32);
        Elrevia.Vcl.Db.TParam Param = default(Elrevia.Vcl.Db.TParam);
        // Linear, case-insensitive search. With duplicate names the lowest index wins, and the
        // result is the stored item itself, not its ParamRef.
        for (I = 0; I <= (System.Int32)Count - 1; I++)
        {
          Param = base[I] as Elrevia.Vcl.Db.TParam;
          if (Elrevia.Vcl.SysUtils.Unit.@SameText(Param.@Name, Value))
          {
            result = Param;
            return result;
          }
        }
        result = null;
        return result;
      }
      
      [System.Runtime.CompilerServices.IndexerName("Items")]
      [System.ComponentModel.BrowsableAttribute(false)]
      public Elrevia.Vcl.Db.TParam this[System.Int32 Index]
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
      
      /// <summary>
      /// Accepts a single name or a semicolon-separated list, as described for GetParamValue.
      /// </summary>
      public System.Object get_ParamValues(System.String ParamName)
      {
        return GetParamValue(ParamName);
      }
      
      public void set_ParamValues(System.String ParamName, System.Object Value)
      {
        SetParamValue(ParamName, Value);
      }
      
      [System.CLSCompliantAttribute(false)]
      [System.Runtime.InteropServices.ComVisibleAttribute(false)]
      public class ParamsClass : Elrevia.Vcl.Classes.TCollection.CollectionMetaClass
      {
        /// <summary>
        /// Shared instance of this metaclass.
        /// </summary>
        public static Elrevia.Vcl.Db.TParams.ParamsClass @Instance = new Elrevia.Vcl.Db.TParams.ParamsClass();
        
        public ParamsClass() : base()
        {
          FInstanceTypeHandle = typeof(Elrevia.Vcl.Db.TParams).TypeHandle;
          // Records TParams as the type to create and sets the metaclass parent.
          FClassParent = Elrevia.Vcl.Classes.TCollection.CollectionMetaClass.aqg;
        }
        
        static ParamsClass()
        {
          System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Db.TParams).TypeHandle);
        }
        
        /// <summary>
        /// Each overload passes its argument, if any, straight to the TParams constructor that
        /// takes it.
        /// </summary>
        public override System.Object CreateInstance(System.MarshalByRefObject Owner)
        {
          return new Elrevia.Vcl.Db.TParams(Owner);
        }
        
        public override System.Object CreateInstance()
        {
          return new Elrevia.Vcl.Db.TParams();
        }
        
        public override System.Object CreateInstance(Elrevia.Vcl.Classes.TCollectionItem.CollectionItemMetaClass ItemClass)
        {
          return new Elrevia.Vcl.Db.TParams(ItemClass);
        }
      }
    }
    
  }
}
