/*
 * Holds one named parameter in a TParams collection: its value is kept as a variant in FData,
 * alongside a data type, a parameter direction, a size, a precision, a numeric scale and a bound
 * flag. The typed setters first write FDataType and then assign through Value. Value goes to
 * SetAsVariant, which stores the data on the item that ParamRef resolves to, and guesses a field
 * type from the variant type when none is set. The typed getters read FData and return a fixed
 * default when the parameter is null. GetData, GetDataSize and the two SetData overloads switch on
 * DataType to move the value to and from raw memory, so DataType has to be set before any of them
 * is called.
 */
namespace Elrevia.Vcl.Db {

  /// <summary>
  /// A collection item, so each instance belongs to the collection passed to its constructor; that
  /// collection is expected to be a TParams wherever Collection is cast below.
  /// </summary>
  public class TParam : Elrevia.Vcl.Classes.TCollectionItem {
    /// <summary>
    /// Cache for ParamRef: null until the first call, then the item that this parameter's type,
    /// direction and value are delegated to.
    /// </summary>
    internal Elrevia.Vcl.Db.TParam FParamRef;
    /// <summary>
    /// Only read and written through NativeStr; the constructor starts it as an empty string.
    /// </summary>
    internal string FNativeStr;
    /// <summary>
    /// The parameter's value as a variant; it is Unassigned after construction and after Clear.
    /// </summary>
    internal object FData;
    internal int FPrecision;
    internal int FNumericScale;
    /// <summary>
    /// Set by SetAsVariant and Clear; GetIsNull also treats Null and Unassigned values in FData as
    /// null, whatever this flag says.
    /// </summary>
    internal bool FNull;
    internal string FName;
    internal Elrevia.Vcl.Db.TFieldType FDataType;
    /// <summary>
    /// Becomes true whenever SetAsVariant stores anything other than Unassigned, including Null,
    /// and AssignFieldValue always sets it.
    /// </summary>
    internal bool FBound;
    internal Elrevia.Vcl.Db.TParamType FParamType;
    internal int FSize;
    /// <summary>
    /// Reads and writes go to the ParamRef item, not necessarily to this one, because both
    /// GetAsVariant and SetAsVariant resolve ParamRef.
    /// </summary>
    public object Value {
      [return: Elrevia.Vcl.Variants.Variant()]
      get {
        object result;
        result = GetAsVariant();
        return result;
      }
      [param: System.Runtime.InteropServices.In()]
      [param: Elrevia.Vcl.Variants.Variant()]
      set {
        SetAsVariant(Value: value);
      }
    }

    /// <summary>
    /// Resolves once and caches the result. When the item is in a collection and the bgv check on
    /// Name is nonzero, the target is whatever ParamByName returns for this name, which can be a
    /// different item. Otherwise the target is this item. Once FParamRef is set, a later change of
    /// Name is not picked up.
    /// </summary>
    internal Elrevia.Vcl.Db.TParam ParamRef() {
      Elrevia.Vcl.Db.TParam result;
      if (FParamRef==null) {
        if (Collection!=null&&Elrevia.Delphi.System.Unit.bgv(Name,"")!=0) FParamRef = (Collection as Elrevia.Vcl.Db.TParams).ParamByName(Value: Name);
        else FParamRef = this;
      };
      result = FParamRef;
      return result;
    }

    /// <summary>
    /// Returns null for an item with no collection. The result is used for error reporting and for
    /// the design-time check in SetDataType.
    /// </summary>
    internal Elrevia.Vcl.Db.TDataSet GetDataSet() {
      Elrevia.Vcl.Db.TDataSet result;
      if (Collection==null) result = default;
      else result = (Collection as Elrevia.Vcl.Db.TParams).GetDataSet();
      return result;
    }

    /// <summary>
    /// Backs stored_Value, so the value is persisted only for a bound parameter.
    /// </summary>
    internal bool IsParamStored() {
      bool result;
      result = Bound;
      return result;
    }

    /// <summary>
    /// Delegates to ParamRef, so items that resolve to the same target report the same DataType.
    /// </summary>
    internal Elrevia.Vcl.Db.TFieldType GetDataType() {
      Elrevia.Vcl.Db.TFieldType result;
      result = ParamRef().FDataType;
      return result;
    }

    internal Elrevia.Vcl.Db.TParamType GetParamType() {
      Elrevia.Vcl.Db.TParamType result;
      result = ParamRef().FParamType;
      return result;
    }

    /// <summary>
    /// Writes the direction onto the ParamRef target rather than onto this item's own field.
    /// </summary>
    internal void SetParamType(Elrevia.Vcl.Db.TParamType Value) {
      ParamRef().FParamType = Value;
    }

    /// <summary>
    /// Copies all of the state of another parameter; a null source leaves this item unchanged.
    /// </summary>
    protected internal void AssignParam(Elrevia.Vcl.Db.TParam Param) {
      if (Param!=default) {
        // The type is written straight to the field before the value is assigned. When this item
        // is its own ParamRef, SetAsVariant then sees a nonzero type and skips type inference,
        // unless the source's type was itself 0.
        FDataType = Param.DataType;
        // A null source is copied by clearing the value, not by copying its FData.
        if (Param.IsNull) Clear();
        else Value = Param.FData;
        FBound = Param.Bound;
        Name = Param.Name;
        // The source's direction is taken only when this item's direction is still 0, so a
        // direction that is already set is kept.
        if (ParamType==0) ParamType = Param.ParamType;
        Size = Param.Size;
        Precision = Param.Precision;
        NumericScale = Param.NumericScale;
      };
    }

    /// <summary>
    /// A TField destination receives the raw FData variant; any other destination is passed to the
    /// inherited AssignTo.
    /// </summary>
    protected internal override void AssignTo(System.MarshalByRefObject Dest) {
      if (Dest is Elrevia.Vcl.Db.TField) (Dest as Elrevia.Vcl.Db.TField).Value = (object)FData;
      else base.AssignTo(Dest: Dest);
    }

    /// <summary>
    /// A null parameter gives TBcd.Empty; any other value is converted from FData by TBcd's
    /// implicit conversion. CloneFraction is called on whichever value is returned.
    /// </summary>
    protected internal Elrevia.Vcl.FMTBcd.TBcd GetAsFMTBCD() {
      Elrevia.Vcl.FMTBcd.TBcd result = default;
      result.__Initialize__();
      if (IsNull) {
        result = Elrevia.Vcl.FMTBcd.TBcd.Empty();
        result.CloneFraction();
      }
      else {
        result = Elrevia.Vcl.FMTBcd.TBcd.op_Implicit(this.FData);
        result.CloneFraction();
      };
      return result;
    }

    /// <summary>
    /// Like the other typed getters below, this returns a fixed default on IsNull (0 here) and
    /// otherwise converts this item's FData with VariantHelper.op_Implicit. Any conversion error
    /// from that call reaches the caller.
    /// </summary>
    protected internal Elrevia.Delphi.System.Currency GetAsBCD() {
      Elrevia.Delphi.System.Currency result;
      if (IsNull) {
        result = (Elrevia.Delphi.System.Currency)(0);
      }
      else {
        result = Elrevia.Vcl.Variants.VariantHelper.op_Implicit(this.FData);
      };
      return result;
    }

    /// <summary>
    /// Returns false for a null parameter, so a null and a false value cannot be told apart here.
    /// </summary>
    protected internal bool GetAsBoolean() {
      bool result;
      if (IsNull) {
        result = false;
      }
      else {
        result = Elrevia.Vcl.Variants.VariantHelper.op_Implicit(this.FData);
      };
      return result;
    }

    /// <summary>
    /// Backs AsDate, AsTime and AsDateTime alike, so each of them returns the full stored date-time
    /// value; a null parameter reads as 0.
    /// </summary>
    protected internal Elrevia.Delphi.System.TDateTime GetAsDateTime() {
      Elrevia.Delphi.System.TDateTime result;
      if (IsNull) {
        result = (Elrevia.Delphi.System.TDateTime)(0);
      }
      else {
        result = Elrevia.Vcl.Variants.VariantHelper.op_Implicit(this.FData);
      };
      return result;
    }

    /// <summary>
    /// A null parameter gives TSQLTimeStamp.Empty instead of a zero cast.
    /// </summary>
    protected internal Elrevia.Vcl.SqlTimSt.TSQLTimeStamp GetAsSQLTimeStamp() {
      Elrevia.Vcl.SqlTimSt.TSQLTimeStamp result;
      if (IsNull) {
        result = Elrevia.Vcl.SqlTimSt.TSQLTimeStamp.Empty();
      }
      else {
        result = Elrevia.Vcl.SqlTimSt.TSQLTimeStamp.op_Implicit(this.FData);
      };
      return result;
    }

    protected internal Elrevia.Delphi.System.Currency GetAsCurrency() {
      Elrevia.Delphi.System.Currency result;
      if (IsNull) {
        result = (Elrevia.Delphi.System.Currency)(0);
      }
      else {
        result = Elrevia.Vcl.Variants.VariantHelper.op_Implicit(this.FData);
      };
      return result;
    }

    protected internal double GetAsFloat() {
      double result;
      if (IsNull) {
        result = (double)(0.0);
      }
      else {
        result = Elrevia.Vcl.Variants.VariantHelper.op_Implicit(this.FData);
      };
      return result;
    }

    protected internal int GetAsInteger() {
      int result;
      if (IsNull) {
        result = 0;
      }
      else {
        result = Elrevia.Vcl.Variants.VariantHelper.op_Implicit(this.FData);
      };
      return result;
    }

    /// <summary>
    /// Same conversion as GetAsString, except that it has no Boolean special case.
    /// </summary>
    protected internal string GetAsMemo() {
      string result;
      if (IsNull) {
        result = "";
      }
      else {
        result = Elrevia.Vcl.Variants.VariantHelper.op_Implicit(this.FData);
      };
      return result;
    }

    /// <summary>
    /// A null parameter gives an empty string. An ftBoolean parameter is turned into the STextTrue
    /// or STextFalse resource string. For example, if FData holds true, the result is the STextTrue
    /// text rather than a variant-to-string conversion.
    /// </summary>
    protected internal string GetAsString() {
      string result;
      if (IsNull) {
        result = "";
      }
      else {
        if (DataType==Elrevia.Vcl.Db.TFieldType.ftBoolean) {
          // The direct cast requires FData to hold a boxed bool whenever DataType is ftBoolean;
          // any other content throws InvalidCastException.
          if ((bool)FData) {
            result = Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit),"Elrevia.Vcl.DBConsts:STextTrue");
          }
          else {
            result = Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit),"Elrevia.Vcl.DBConsts:STextFalse");
          };
        }
        else {
          result = Elrevia.Vcl.Variants.VariantHelper.op_Implicit(this.FData);
        };
      };
      return result;
    }

    /// <summary>
    /// Unlike the typed getters, this reads FData through ParamRef, so it returns the shared
    /// target's value.
    /// </summary>
    [return: Elrevia.Vcl.Variants.Variant()]
    protected internal object GetAsVariant() {
      object result;
      result = ParamRef().FData;
      return result;
    }

    /// <summary>
    /// The parameter counts as null when any one of three holds: FNull is set, FData is Null, or
    /// FData is Unassigned. After Clear both FNull and Unassigned apply, so the result is true.
    /// </summary>
    protected internal bool GetIsNull() {
      bool result;
      if (!FNull&&!Elrevia.Vcl.Variants.Unit.VarIsNull(FData)&&!Elrevia.Vcl.Variants.Unit.VarIsClear(FData)) result = false;
      else result = true;
      return result;
    }

    /// <summary>
    /// Returns false on the first mismatch among the following: the variant type, the value, Name,
    /// DataType, IsNull, Bound and ParamType. The values are compared only when FData is not clear,
    /// so two Unassigned parameters with matching metadata count as equal without any value
    /// comparison.
    /// </summary>
    protected internal bool IsEqual(Elrevia.Vcl.Db.TParam Value) {
      bool result;
      if (Elrevia.Vcl.Variants.Unit.VarType(FData)!=Elrevia.Vcl.Variants.Unit.VarType(Value.FData)||!Elrevia.Vcl.Variants.Unit.VarIsClear(FData)&&!Elrevia.Vcl.Variants.VariantHelper.op_Equality(FData,Value.FData)||Elrevia.Delphi.System.Unit.bgv(Name,Value.Name)!=0||DataType!=Value.DataType||IsNull!=Value.IsNull||Bound!=Value.Bound||ParamType!=Value.ParamType) result = false;
      else result = true;
      return result;
    }

    /// <summary>
    /// Like the other As-setters, this writes the field type first and then assigns through Value.
    /// When this item is its own ParamRef, SetAsVariant therefore keeps that type and does not
    /// infer one.
    /// </summary>
    protected internal void SetAsBCD([System.Runtime.InteropServices.In()] Elrevia.Delphi.System.Currency Value) {
      FDataType = Elrevia.Vcl.Db.TFieldType.ftBCD;
      this.Value = (object)Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Value);
    }

    /// <summary>
    /// The TBcd is wrapped in a custom FMTBcd variant, which SetAsVariant recognises in its default
    /// case if it ever has to infer the type.
    /// </summary>
    protected internal void SetAsFMTBCD([System.Runtime.InteropServices.In()] Elrevia.Vcl.FMTBcd.TBcd Value) {
      FDataType = Elrevia.Vcl.Db.TFieldType.ftFMTBcd;
      this.Value = (object)Elrevia.Vcl.FMTBcd.Unit.VarFMTBcdCreate(Value: Value);
    }

    /// <summary>
    /// The blob contents are held as a string variant; only FDataType marks them as ftBlob.
    /// </summary>
    protected internal void SetAsBlob([System.Runtime.InteropServices.In()] string Value) {
      FDataType = Elrevia.Vcl.Db.TFieldType.ftBlob;
      this.Value = (object)Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Value);
    }

    protected internal void SetAsBoolean(bool Value) {
      FDataType = Elrevia.Vcl.Db.TFieldType.ftBoolean;
      this.Value = (object)Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Value);
    }

    protected internal void SetAsCurrency([System.Runtime.InteropServices.In()] Elrevia.Delphi.System.Currency Value) {
      FDataType = Elrevia.Vcl.Db.TFieldType.ftCurrency;
      this.Value = (object)Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Value);
    }

    protected internal void SetAsDate([System.Runtime.InteropServices.In()] Elrevia.Delphi.System.TDateTime Value) {
      FDataType = Elrevia.Vcl.Db.TFieldType.ftDate;
      this.Value = (object)Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Value);
    }

    protected internal void SetAsDateTime([System.Runtime.InteropServices.In()] Elrevia.Delphi.System.TDateTime Value) {
      FDataType = Elrevia.Vcl.Db.TFieldType.ftDateTime;
      this.Value = (object)Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Value);
    }

    protected internal void SetAsSQLTimeStamp([System.Runtime.InteropServices.In()] Elrevia.Vcl.SqlTimSt.TSQLTimeStamp Value) {
      FDataType = Elrevia.Vcl.Db.TFieldType.ftTimeStamp;
      this.Value = (object)Elrevia.Vcl.SqlTimSt.Unit.VarSQLTimeStampCreate(Value);
    }

    protected internal void SetAsFloat([System.Runtime.InteropServices.In()] double Value) {
      FDataType = Elrevia.Vcl.Db.TFieldType.ftFloat;
      this.Value = (object)Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Value);
    }

    protected internal void SetAsInteger(int Value) {
      FDataType = Elrevia.Vcl.Db.TFieldType.ftInteger;
      this.Value = (object)Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Value);
    }

    protected internal void SetAsMemo([System.Runtime.InteropServices.In()] string Value) {
      FDataType = Elrevia.Vcl.Db.TFieldType.ftMemo;
      this.Value = (object)Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Value);
    }

    /// <summary>
    /// A parameter already typed ftFixedChar keeps that type; every other type becomes ftString.
    /// </summary>
    protected internal void SetAsString([System.Runtime.InteropServices.In()] string Value) {
      if (FDataType!=Elrevia.Vcl.Db.TFieldType.ftFixedChar) {
        FDataType = Elrevia.Vcl.Db.TFieldType.ftString;
      };
      this.Value = (object)Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Value);
    }

    protected internal void SetAsSmallInt(int Value) {
      FDataType = Elrevia.Vcl.Db.TFieldType.ftSmallint;
      this.Value = (object)Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Value);
    }

    protected internal void SetAsTime([System.Runtime.InteropServices.In()] Elrevia.Delphi.System.TDateTime Value) {
      FDataType = Elrevia.Vcl.Db.TFieldType.ftTime;
      this.Value = (object)Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Value);
    }

    /// <summary>
    /// The central write path used by Value and by every typed setter. Only the ParamRef target
    /// stores anything; any other item forwards the call to that target.
    /// </summary>
    protected internal void SetAsVariant([System.Runtime.InteropServices.In()][Elrevia.Vcl.Variants.Variant()] object Value) {
      if (object.Equals(objA: ParamRef(),objB: this)) {
        // Bound is set for any assigned value, so even an explicit Null marks the parameter as
        // bound.
        FBound = !Elrevia.Vcl.Variants.Unit.VarIsClear(Value);
        {
          Elrevia.Vcl.Db.TParam param = this;
          bool isNull;
          // FNull is true for both Unassigned and Null, which matches the test in GetIsNull.
          if (!Elrevia.Vcl.Variants.Unit.VarIsClear(Value)&&!Elrevia.Vcl.Variants.Unit.VarIsNull(Value)) isNull = false;
          else isNull = true;
          param.FNull = isNull;
        };
        // A type is inferred only while FDataType is still 0, so an explicit DataType or a typed
        // setter always wins over inference.
        if (FDataType==0) {
          // Maps variant type codes to field types in groups. For example, codes 2, 16 and 17 give
          // ftSmallint, and 3 and 18 give ftInteger.
          switch (Elrevia.Vcl.Variants.Unit.VarType(Value)) {
            case 2:
            case 16:
            case 17:
            {
              FDataType = Elrevia.Vcl.Db.TFieldType.ftSmallint;
              break;
            };
            case 3:
            case 18:
            {
              FDataType = Elrevia.Vcl.Db.TFieldType.ftInteger;
              break;
            };
            case 6:
            case 14:
            {
              FDataType = Elrevia.Vcl.Db.TFieldType.ftBCD;
              break;
            };
            case 4:
            case 5:
            case 19:
            {
              FDataType = Elrevia.Vcl.Db.TFieldType.ftFloat;
              break;
            };
            case 7:
            case 23:
            {
              FDataType = Elrevia.Vcl.Db.TFieldType.ftDateTime;
              break;
            };
            case 11:
            {
              FDataType = Elrevia.Vcl.Db.TFieldType.ftBoolean;
              break;
            };
            case 8:
            {
              if (FDataType==Elrevia.Vcl.Db.TFieldType.ftFixedChar) {
              }
              else {
                FDataType = Elrevia.Vcl.Db.TFieldType.ftString;
              };
              break;
            };
            case 20:
            {
              FDataType = Elrevia.Vcl.Db.TFieldType.ftLargeint;
              break;
            };
            // Codes outside the listed ones are compared with the custom SQL timestamp and FMTBcd
            // variant types; anything else becomes ftUnknown.
            default:
            {
              if (Elrevia.Vcl.Variants.Unit.VarType(Value)==Elrevia.Vcl.SqlTimSt.Unit.VarSQLTimeStamp()) FDataType = Elrevia.Vcl.Db.TFieldType.ftTimeStamp;
              else if (Elrevia.Vcl.Variants.Unit.VarType(Value)==Elrevia.Vcl.FMTBcd.Unit.VarFMTBcd()) FDataType = Elrevia.Vcl.Db.TFieldType.ftFMTBcd;
              else FDataType = Elrevia.Vcl.Db.TFieldType.ftUnknown;
              break;
            };
          };
        };
        // The value is stored after the flags and the type, so those describe exactly what was
        // stored.
        FData = (object)Value;
      }
      else {
        // Forwarding makes every item that resolves to the same target write one shared value.
        ParamRef().SetAsVariant(Value: Value);
      };
    }

    /// <summary>
    /// Takes an int; SetData and GetData narrow it to 16 bits when they marshal an ftWord value.
    /// </summary>
    protected internal void SetAsWord(int Value) {
      FDataType = Elrevia.Vcl.Db.TFieldType.ftWord;
      this.Value = (object)Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Value);
    }

    /// <summary>
    /// Changing the type discards the current value in most cases. The value survives only at
    /// design time, when the dataset is in csDesigning, the parameter is not null, and the variant
    /// type mapped from the new field type is not 10. In that case the value is converted with
    /// VarCast.
    /// </summary>
    protected internal void SetDataType(Elrevia.Vcl.Db.TFieldType Value) {
      ParamRef().FDataType = Value;
      if (DataSet!=default&&(Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(AComponent: DataSet)&Elrevia.Vcl.Classes.TComponentState.csDesigning)!=0&&!ParamRef().IsNull) {
        // VarTypeMap is indexed by the field type's ordinal value to get the variant type to
        // convert to.
        ushort vt = Elrevia.Vcl.Db.Unit.VarTypeMap[(byte)Value];
        if (vt!=10) {
          try {
            object TempVarCastSource = default;
            Elrevia.Vcl.Variants.Unit.VarCast(ref TempVarCastSource,ParamRef().FData,vt);
            ParamRef().FData = (object)TempVarCastSource;
          }
          catch (System.Exception exception) {
            {
              // A non-Exception object thrown from other languages is unwrapped, so e is the
              // thrown object itself; it is held in bfr only while Clear runs.
              object e = exception is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)exception).WrappedException : exception;
              Elrevia.Delphi.System.Unit.bfr = e;
              ParamRef().Clear();
              Elrevia.Delphi.System.Unit.bfr = default;
            };
          };
        }
        else {
          ParamRef().Clear();
        };
      }
      else {
        // At run time, or when the value is already null, setting DataType always clears the
        // value, even if the type did not change.
        ParamRef().Clear();
      };
    }

    /// <summary>
    /// Unlike AsString, this does not write a type, so a parameter whose type is still 0 gets its
    /// type inferred from the string variant.
    /// </summary>
    protected internal void SetText([System.Runtime.InteropServices.In()] string Value) {
      this.Value = (object)Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Value);
    }

    /// <summary>
    /// Shows Name when the bgv check on FName against the empty string is nonzero; otherwise it
    /// falls back to the inherited display name.
    /// </summary>
    protected internal override string GetDisplayName() {
      string result;
      if (Elrevia.Delphi.System.Unit.bgv(FName,"")==0) result = base.GetDisplayName();
      else result = FName;
      return result;
    }

    protected internal Elrevia.Vcl.Db.TDataSet DataSet {
      get {
        Elrevia.Vcl.Db.TDataSet result;
        result = GetDataSet();
        return result;
      }
    }
    /// <summary>
    /// DataType and ParamType are assigned through their properties, so ParamRef is first resolved
    /// and cached here, while FName still holds its default value. SetDataType also clears the
    /// value during this step.
    /// </summary>
    public TParam(Elrevia.Vcl.Classes.TCollection Collection):
                                                                    base(Collection: Collection) {
      ParamType = Elrevia.Vcl.Db.TParamType.ptUnknown;
      DataType = Elrevia.Vcl.Db.TFieldType.ftUnknown;
      FSize = 0;
      FPrecision = 0;
      FNumericScale = 0;
      FData = Elrevia.Vcl.Variants.Unit.Unassigned();
      FBound = false;
      FNull = true;
      FNativeStr = "";
    }

    /// <summary>
    /// Creates the item inside AParams through the main constructor, then sets the given direction.
    /// </summary>
    public TParam(Elrevia.Vcl.Db.TParams AParams,Elrevia.Vcl.Db.TParamType AParamType):
                                                                    this(Collection: (Elrevia.Vcl.Classes.TCollection)AParams) {
      ParamType = AParamType;
    }

    /// <summary>
    /// Chooses the copy method by the source's type: a TParam copies everything, a TField copies
    /// its value and name, TStrings become memo text, and an IStreamPersist becomes a graphic blob.
    /// Any other source goes to the inherited Assign.
    /// </summary>
    public override void Assign(System.MarshalByRefObject Source) {
      if (Source is Elrevia.Vcl.Db.TParam) AssignParam(Param: Source as Elrevia.Vcl.Db.TParam);
      else if (Source is Elrevia.Vcl.Db.TField) AssignField(Field: Source as Elrevia.Vcl.Db.TField);
      else if (Source is Elrevia.Vcl.Classes.TStrings) AssignStrings(Self: this,Source: Source as Elrevia.Vcl.Classes.TStrings);
      else if (Source is Elrevia.Vcl.Classes.IStreamPersist) AssignStreamPersist(Self: this,StreamPersist: Source as Elrevia.Vcl.Classes.IStreamPersist);
      else base.Assign(Source: Source);
    }

    /// <summary>
    /// A null field is ignored. Name is set after the value, so the name does not affect where the
    /// value was stored.
    /// </summary>
    public void AssignField(Elrevia.Vcl.Db.TField Field) {
      if (Field!=default) {
        AssignFieldValue(Field: Field,Value: (object)Field.Value);
        Name = Field.FieldName;
      };
    }

    /// <summary>
    /// Chooses the parameter type from the field. A fixed-char string field becomes ftFixedChar. A
    /// memo field larger than 255 becomes ftString; for example, a memo with Size 300 gives
    /// ftString. Other fields keep their own type. Setting DataType clears any old value, so the
    /// new value has to be assigned after it.
    /// </summary>
    public void AssignFieldValue(Elrevia.Vcl.Db.TField Field,[System.Runtime.InteropServices.In()][Elrevia.Vcl.Variants.Variant()] object Value) {
      if (Field!=default) {
        // The cast to TStringField assumes that every ftString field is a TStringField; any other
        // kind yields null and then a NullReferenceException.
        if (Field.DataType==Elrevia.Vcl.Db.TFieldType.ftString&&(Field as Elrevia.Vcl.Db.TStringField).FixedChar) DataType = Elrevia.Vcl.Db.TFieldType.ftFixedChar;
        else if (Field.DataType==Elrevia.Vcl.Db.TFieldType.ftMemo&&Field.Size>255) DataType = Elrevia.Vcl.Db.TFieldType.ftString;
        else DataType = Field.DataType;
        // A Null field value clears the parameter instead of storing Null.
        if (Elrevia.Vcl.Variants.Unit.VarIsNull(Value)) Clear();
        else this.Value = (object)Value;
        Size = Field.DataSize;
        // For BCD fields the field's Size is copied into NumericScale; Size itself takes the
        // field's DataSize.
        if (Field.DataType==Elrevia.Vcl.Db.TFieldType.ftBCD||Field.DataType==Elrevia.Vcl.Db.TFieldType.ftFMTBcd) NumericScale = Field.Size;
        // Bound is set even when the value was null, so a field assignment always marks the
        // parameter as bound.
        FBound = true;
      };
    }

    /// <summary>
    /// Resets only the value; the type, direction and Bound are left as they are.
    /// </summary>
    public void Clear() {
      FNull = true;
      FData = Elrevia.Vcl.Variants.Unit.Unassigned();
    }

    /// <summary>
    /// Writes the value into caller memory in the layout chosen by DataType, so the buffer has to
    /// be at least GetDataSize bytes. The ftUnknown type and any type not listed are reported
    /// through DatabaseErrorFmt with Name and DataSet.
    /// </summary>
    public void GetData(System.IntPtr Buffer) {
      switch (DataType) {
        case Elrevia.Vcl.Db.TFieldType.ftUnknown:
        {
          Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit),"Elrevia.Vcl.DBConsts:SUnknownFieldType"),new System.Object[] {Name},DataSet);
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftString:
        case Elrevia.Vcl.Db.TFieldType.ftMemo:
        case Elrevia.Vcl.Db.TFieldType.ftFixedChar:
        case Elrevia.Vcl.Db.TFieldType.ftADT:
        {
          // A NUL character is appended before the conversion, so the written bytes end in a
          // terminator; this matches the +1 in GetDataSize.
          string text = GetAsString()+"\0";
          byte[] bytes = Elrevia.Delphi.System.Unit.BytesOf(text);
          System.Runtime.InteropServices.Marshal.Copy(source: bytes,startIndex: 0,destination: Buffer,length: (bytes!=null) ? bytes.Length : 0);
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftSmallint:
        {
          System.Runtime.InteropServices.Marshal.WriteInt16(ptr: Buffer,val: (short)(GetAsInteger()));
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftInteger:
        case Elrevia.Vcl.Db.TFieldType.ftAutoInc:
        {
          System.Runtime.InteropServices.Marshal.WriteInt32(ptr: Buffer,val: (int)(GetAsInteger()));
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftWord:
        {
          // The value passes through ushort, so its low 16 bits are written unchanged; for example
          // 65535 is stored as the bit pattern 0xFFFF.
          System.Runtime.InteropServices.Marshal.WriteInt16(ptr: Buffer,val: (short)(ushort)(GetAsInteger()));
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftBoolean:
        {
          // Booleans take two bytes, 1 or 0, which matches the size of 2 in GetDataSize.
          System.Runtime.InteropServices.Marshal.WriteInt16(ptr: Buffer,val: (short)(GetAsBoolean() ? 1 : 0));
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftFloat:
        case Elrevia.Vcl.Db.TFieldType.ftCurrency:
        {
          // Currency values are written as a double taken from GetAsFloat, not in a native
          // currency layout.
          System.Runtime.InteropServices.Marshal.WriteInt64(ptr: Buffer,val: System.BitConverter.DoubleToInt64Bits(value: GetAsFloat()));
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftBCD:
        {
          // Copies a fixed 34 bytes of the TBcd byte form, the same size that GetDataSize reports
          // for BCD types.
          System.Runtime.InteropServices.Marshal.Copy(Elrevia.Vcl.FMTBcd.TBcd.ToBytes(this.AsFMTBCD),0,Buffer,34);
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftDate:
        {
          // Only the date part of the time stamp is written, as a 32-bit integer; the time of day
          // is dropped.
          System.Runtime.InteropServices.Marshal.WriteInt32(ptr: Buffer,val: (int)(Elrevia.Vcl.SysUtils.Unit.DateTimeToTimeStamp(DateTime: this.AsDateTime).Date));
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftTime:
        {
          // Only the time part of the time stamp is written; the date is dropped.
          System.Runtime.InteropServices.Marshal.WriteInt32(ptr: Buffer,val: (int)(Elrevia.Vcl.SysUtils.Unit.DateTimeToTimeStamp(DateTime: this.AsDateTime).Time));
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftDateTime:
        {
          double msecs = (double)Elrevia.Vcl.SysUtils.Unit.TimeStampToMSecs(TimeStamp: Elrevia.Vcl.SysUtils.Unit.DateTimeToTimeStamp(DateTime: this.AsDateTime));
          // A non-finite millisecond count is rejected with OverflowException before anything is
          // written.
          if (double.IsInfinity(d: msecs)||double.IsNaN(d: msecs)) throw new System.OverflowException();
          System.Runtime.InteropServices.Marshal.WriteInt64(ptr: Buffer,val: System.BitConverter.DoubleToInt64Bits(value: msecs));
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftBytes:
        case Elrevia.Vcl.Db.TFieldType.ftVarBytes:
        {
          // Bytes are written only when FData is an array that is also a byte[]; in every other
          // case the buffer is left untouched.
          if (Elrevia.Vcl.Variants.Unit.VarIsArray(FData)) {
            byte[] bytes = FData as byte[];
            System.Runtime.InteropServices.Marshal.Copy(source: bytes,startIndex: 0,destination: Buffer,length: (bytes!=null) ? bytes.Length : 0);
          };
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftBlob:
        case Elrevia.Vcl.Db.TFieldType.ftGraphic:
        case Elrevia.Vcl.Db.TFieldType.ftFmtMemo:
        case Elrevia.Vcl.Db.TFieldType.ftParadoxOle:
        case Elrevia.Vcl.Db.TFieldType.ftDBaseOle:
        case Elrevia.Vcl.Db.TFieldType.ftTypedBinary:
        case Elrevia.Vcl.Db.TFieldType.ftOraBlob:
        case Elrevia.Vcl.Db.TFieldType.ftOraClob:
        {
          string text = GetAsString();
          // The length passed is the string's character count, not the byte count returned by
          // BytesOf.
          System.Runtime.InteropServices.Marshal.Copy(Elrevia.Delphi.System.Unit.BytesOf(text),0,Buffer,(text!=null) ? text.Length : 0);
          break;
        };
        // These types have no marshalled form here, and nothing is written for them.
        case Elrevia.Vcl.Db.TFieldType.ftCursor:
        case Elrevia.Vcl.Db.TFieldType.ftArray:
        case Elrevia.Vcl.Db.TFieldType.ftReference:
        case Elrevia.Vcl.Db.TFieldType.ftDataSet:
        {
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftTimeStamp:
        {
          // The timestamp structure is marshalled in place; fDeleteOld is false, so nothing
          // already in the buffer is freed first.
          System.Runtime.InteropServices.Marshal.StructureToPtr(structure: (object)this.AsSQLTimeStamp,ptr: Buffer,fDeleteOld: (bool)false);
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftFMTBcd:
        {
          System.Runtime.InteropServices.Marshal.Copy(Elrevia.Vcl.FMTBcd.TBcd.ToBytes(this.AsFMTBCD),0,Buffer,34);
          break;
        };
        default:
        {
          Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit),"Elrevia.Vcl.DBConsts:SBadFieldType"),new System.Object[] {Name},DataSet);
          break;
        };
      };
    }

    /// <summary>
    /// Returns the number of bytes GetData writes for the current DataType. The ftUnknown type and
    /// unlisted types are reported through DatabaseErrorFmt, and 0 is returned if that call comes
    /// back.
    /// </summary>
    public int GetDataSize() {
      int result = default;
      switch (DataType) {
        case Elrevia.Vcl.Db.TFieldType.ftUnknown:
        {
          Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit),"Elrevia.Vcl.DBConsts:SUnknownFieldType"),new System.Object[] {Name},DataSet);
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftString:
        case Elrevia.Vcl.Db.TFieldType.ftMemo:
        case Elrevia.Vcl.Db.TFieldType.ftFixedChar:
        case Elrevia.Vcl.Db.TFieldType.ftADT:
        {
          // Counts the bytes of the variant text and adds one for the terminator. For example,
          // text that BytesOf turns into 3 bytes gives a size of 4.
          byte[] bytes = Elrevia.Delphi.System.Unit.BytesOf(Elrevia.Vcl.Variants.Unit.VarToStr(FData));
          result = ((bytes!=null) ? bytes.Length : 0)+1;
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftBoolean:
        {
          result = 2;
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftBCD:
        case Elrevia.Vcl.Db.TFieldType.ftFMTBcd:
        {
          result = 34;
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftTimeStamp:
        {
          result = System.Runtime.InteropServices.Marshal.SizeOf(structure: (object)new Elrevia.Vcl.SqlTimSt.TSQLTimeStamp());
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftFloat:
        case Elrevia.Vcl.Db.TFieldType.ftCurrency:
        case Elrevia.Vcl.Db.TFieldType.ftDateTime:
        {
          result = 8;
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftInteger:
        case Elrevia.Vcl.Db.TFieldType.ftDate:
        case Elrevia.Vcl.Db.TFieldType.ftTime:
        case Elrevia.Vcl.Db.TFieldType.ftAutoInc:
        {
          result = 4;
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftSmallint:
        {
          result = 2;
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftWord:
        {
          result = 2;
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftBytes:
        case Elrevia.Vcl.Db.TFieldType.ftVarBytes:
        {
          if (Elrevia.Vcl.Variants.Unit.VarIsArray(FData)) {
            // Uses the upper bound of the first dimension plus one; for example, a high bound of 9
            // gives 10 bytes.
            result = Elrevia.Vcl.Variants.Unit.VarArrayHighBound(FData,1)+1;
          }
          else result = 0;
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftBlob:
        case Elrevia.Vcl.Db.TFieldType.ftGraphic:
        case Elrevia.Vcl.Db.TFieldType.ftFmtMemo:
        case Elrevia.Vcl.Db.TFieldType.ftParadoxOle:
        case Elrevia.Vcl.Db.TFieldType.ftDBaseOle:
        case Elrevia.Vcl.Db.TFieldType.ftTypedBinary:
        case Elrevia.Vcl.Db.TFieldType.ftOraBlob:
        case Elrevia.Vcl.Db.TFieldType.ftOraClob:
        {
          // Uses the character count of the text, which matches the length that GetData copies for
          // the blob types.
          string text = Elrevia.Vcl.Variants.Unit.VarToStr(FData);
          result = (text!=null) ? text.Length : 0;
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftCursor:
        case Elrevia.Vcl.Db.TFieldType.ftArray:
        case Elrevia.Vcl.Db.TFieldType.ftReference:
        case Elrevia.Vcl.Db.TFieldType.ftDataSet:
        {
          result = 0;
          break;
        };
        default:
        {
          Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit),"Elrevia.Vcl.DBConsts:SBadFieldType"),new System.Object[] {Name},DataSet);
          break;
        };
      };
      return result;
    }

    /// <summary>
    /// Opens the file with mode 0 and frees the stream in finally, so the file is released even if
    /// loading fails.
    /// </summary>
    public void LoadFromFile([System.Runtime.InteropServices.In()] string FileName,Elrevia.Vcl.Db.TBlobType BlobType) {
      Elrevia.Vcl.Classes.TStream Stream = new Elrevia.Vcl.Classes.TFileStream(FileName: FileName,Mode: (ushort)0);
      try {
        LoadFromStream(Stream: Stream,BlobType: BlobType);
      }
      finally {
        Stream.Free();
      };
    }

    /// <summary>
    /// The blob type is cast straight into FDataType. The stream is rewound to position 0 first, so
    /// the whole stream is read no matter where its position was.
    /// </summary>
    public void LoadFromStream(Elrevia.Vcl.Classes.TStream Stream,Elrevia.Vcl.Db.TBlobType BlobType) {
      int Len = default;
      byte[] Buf = default;
      FDataType = (Elrevia.Vcl.Db.TFieldType)BlobType;
      Stream.Position = 0;
      Len = (int)Stream.Size;
      // A negative length is clamped to an empty buffer.
      Buf = new byte[Len<0 ? 0 : Len];
      Stream.ReadBuffer(Buffer: Buf,Count: Len);
      // The bytes pass through bhj, then AnsiEncoding.GetBytes, then StringOf before being stored
      // as a string variant through Value.
      Value = (object)Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Elrevia.Delphi.System.Unit.StringOf(Elrevia.Delphi.System.Unit.AnsiEncoding.GetBytes(Elrevia.Delphi.System.Unit.bhj(Buf))));
    }

    /// <summary>
    /// Decodes Size bytes with Encoding.Default, which depends on the runtime. AsBlob then sets the
    /// type to ftBlob, whatever it was before.
    /// </summary>
    public void SetBlobData(byte[] Buffer,int Size) {
      AsBlob = System.Text.Encoding.Default.GetString(bytes: Buffer,index: 0,count: Size);
    }

    /// <summary>
    /// Reads an ANSI string up to its first NUL byte, so embedded zero bytes cut the blob short.
    /// </summary>
    public void SetBlobData(System.IntPtr Buffer) {
      AsBlob = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(ptr: Buffer);
    }

    /// <summary>
    /// The reverse of GetData: decodes Buffer from offset 0 by DataType. BitConverter uses the
    /// machine's byte order. The typed setters called here write their own type, so ftAutoInc
    /// becomes ftInteger and every blob type becomes ftBlob after the call.
    /// </summary>
    public void SetData(byte[] Buffer) {
      Elrevia.Vcl.SysUtils.TTimeStamp TimeStamp = default;
      switch (DataType) {
        case Elrevia.Vcl.Db.TFieldType.ftUnknown:
        {
          Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit),"Elrevia.Vcl.DBConsts:SUnknownFieldType"),new System.Object[] {Name},DataSet);
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftString:
        case Elrevia.Vcl.Db.TFieldType.ftFixedChar:
        {
          // String types go straight through Value, so ftFixedChar and ftString keep their type.
          Value = (object)Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Elrevia.Delphi.System.Unit.StringOf(Buffer));
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftSmallint:
        {
          AsSmallInt = System.BitConverter.ToInt16(value: Buffer,startIndex: 0);
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftInteger:
        case Elrevia.Vcl.Db.TFieldType.ftAutoInc:
        {
          AsInteger = System.BitConverter.ToInt32(value: Buffer,startIndex: 0);
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftWord:
        {
          AsWord = System.BitConverter.ToUInt16(value: Buffer,startIndex: 0);
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftBoolean:
        {
          AsBoolean = System.BitConverter.ToUInt16(value: Buffer,startIndex: 0)!=0;
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftFloat:
        {
          AsFloat = System.BitConverter.ToDouble(value: Buffer,startIndex: 0);
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftCurrency:
        {
          // The double read from the buffer is cast to Currency, which matches the double layout
          // written by GetData.
          AsCurrency = (Elrevia.Delphi.System.Currency)(System.BitConverter.ToDouble(value: Buffer,startIndex: 0));
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftBCD:
        {
          // The 34-byte TBcd is turned into a Currency through a cast before it is stored, so it
          // is held as a currency variant typed ftBCD.
          AsBCD = (Elrevia.Delphi.System.Currency)(Elrevia.Vcl.FMTBcd.TBcd.FromBytes(Buffer));
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftDate:
        {
          {
            // A date-only value gets a zero time before conversion.
            TimeStamp.Time = 0;
            TimeStamp.Date = System.BitConverter.ToInt32(value: Buffer,startIndex: 0);
          };
          AsDate = Elrevia.Vcl.SysUtils.Unit.TimeStampToDateTime(TimeStamp: TimeStamp);
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftTime:
        {
          {
            TimeStamp.Time = System.BitConverter.ToInt32(value: Buffer,startIndex: 0);
            // A time-only value is paired with the fixed date number 693594 before conversion.
            TimeStamp.Date = 693594;
          };
          AsTime = Elrevia.Vcl.SysUtils.Unit.TimeStampToDateTime(TimeStamp: TimeStamp);
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftDateTime:
        {
          // The double in the buffer goes through bfv before MSecsToTimeStamp turns it back into a
          // date-time.
          AsDateTime = Elrevia.Vcl.SysUtils.Unit.TimeStampToDateTime(TimeStamp: Elrevia.Vcl.SysUtils.Unit.MSecsToTimeStamp(MSecs: Elrevia.Delphi.System.Unit.bfv(System.BitConverter.ToDouble(value: Buffer,startIndex: 0))));
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftBlob:
        case Elrevia.Vcl.Db.TFieldType.ftGraphic:
        case Elrevia.Vcl.Db.TFieldType.ftFmtMemo:
        case Elrevia.Vcl.Db.TFieldType.ftParadoxOle:
        case Elrevia.Vcl.Db.TFieldType.ftDBaseOle:
        case Elrevia.Vcl.Db.TFieldType.ftTypedBinary:
        case Elrevia.Vcl.Db.TFieldType.ftOraBlob:
        case Elrevia.Vcl.Db.TFieldType.ftOraClob:
        {
          // A null Buffer gives Size 0, but the decode still receives the null array.
          SetBlobData(Buffer: Buffer,Size: Buffer!=default ? Buffer.Length : 0);
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftMemo:
        {
          AsMemo = Elrevia.Delphi.System.Unit.StringOf(Value: Buffer);
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftCursor:
        {
          {
            // FData is written directly, bypassing SetAsVariant, so FNull, Bound and the type are
            // left unchanged.
            this.FData = Elrevia.Vcl.Variants.VariantHelper.op_Implicit((sbyte)0);
          };
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftTimeStamp:
        {
          AsSQLTimeStamp = Elrevia.Vcl.SqlTimSt.TSQLTimeStamp.FromBytes(Buffer);
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftFMTBcd:
        {
          AsFMTBCD = Elrevia.Vcl.FMTBcd.TBcd.FromBytes(Buffer);
          break;
        };
        default:
        {
          Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit),"Elrevia.Vcl.DBConsts:SBadFieldType"),new System.Object[] {Name},DataSet);
          break;
        };
      };
    }

    /// <summary>
    /// Same decoding as the byte[] overload, but it reads unmanaged memory. Strings and memos are
    /// read as ANSI up to the first NUL, and the BCD types copy exactly 34 bytes first.
    /// </summary>
    public void SetData(System.IntPtr Buffer) {
      Elrevia.Vcl.SysUtils.TTimeStamp TimeStamp = default;
      byte[] Buff = default;
      switch (DataType) {
        case Elrevia.Vcl.Db.TFieldType.ftUnknown:
        {
          Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit),"Elrevia.Vcl.DBConsts:SUnknownFieldType"),new System.Object[] {Name},DataSet);
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftString:
        case Elrevia.Vcl.Db.TFieldType.ftFixedChar:
        {
          Value = (object)Elrevia.Vcl.Variants.VariantHelper.op_Implicit(System.Runtime.InteropServices.Marshal.PtrToStringAnsi(Buffer));
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftSmallint:
        {
          AsSmallInt = (int)(System.Runtime.InteropServices.Marshal.ReadInt16(ptr: Buffer));
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftInteger:
        case Elrevia.Vcl.Db.TFieldType.ftAutoInc:
        {
          AsInteger = (int)(System.Runtime.InteropServices.Marshal.ReadInt32(ptr: Buffer));
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftWord:
        {
          // Reads 16 bits and widens them through ushort, so the bit pattern 0xFFFF becomes 65535,
          // not -1.
          AsWord = (int)(ushort)(System.Runtime.InteropServices.Marshal.ReadInt16(ptr: Buffer));
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftBoolean:
        {
          AsBoolean = (bool)(System.Runtime.InteropServices.Marshal.ReadInt16(ptr: Buffer)!=0);
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftFloat:
        {
          AsFloat = System.BitConverter.Int64BitsToDouble(value: System.Runtime.InteropServices.Marshal.ReadInt64(ptr: Buffer));
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftCurrency:
        {
          AsCurrency = (Elrevia.Delphi.System.Currency)(System.BitConverter.Int64BitsToDouble(value: System.Runtime.InteropServices.Marshal.ReadInt64(ptr: Buffer)));
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftBCD:
        {
          Buff = new byte[34];
          System.Runtime.InteropServices.Marshal.Copy(source: Buffer,destination: Buff,startIndex: 0,length: Buff.Length);
          AsBCD = (Elrevia.Delphi.System.Currency)(Elrevia.Vcl.FMTBcd.TBcd.FromBytes(Buff));
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftDate:
        {
          {
            TimeStamp.Time = 0;
            TimeStamp.Date = System.Runtime.InteropServices.Marshal.ReadInt32(ptr: Buffer);
          };
          AsDate = Elrevia.Vcl.SysUtils.Unit.TimeStampToDateTime(TimeStamp: TimeStamp);
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftTime:
        {
          {
            TimeStamp.Time = System.Runtime.InteropServices.Marshal.ReadInt32(ptr: Buffer);
            // Uses the same fixed date number as the byte[] overload, so both overloads decode
            // times the same way.
            TimeStamp.Date = 693594;
          };
          AsTime = Elrevia.Vcl.SysUtils.Unit.TimeStampToDateTime(TimeStamp: TimeStamp);
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftDateTime:
        {
          AsDateTime = Elrevia.Vcl.SysUtils.Unit.TimeStampToDateTime(TimeStamp: Elrevia.Vcl.SysUtils.Unit.MSecsToTimeStamp(MSecs: Elrevia.Delphi.System.Unit.bfv(System.BitConverter.Int64BitsToDouble(value: System.Runtime.InteropServices.Marshal.ReadInt64(ptr: Buffer)))));
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftBlob:
        case Elrevia.Vcl.Db.TFieldType.ftGraphic:
        case Elrevia.Vcl.Db.TFieldType.ftFmtMemo:
        case Elrevia.Vcl.Db.TFieldType.ftParadoxOle:
        case Elrevia.Vcl.Db.TFieldType.ftDBaseOle:
        case Elrevia.Vcl.Db.TFieldType.ftTypedBinary:
        case Elrevia.Vcl.Db.TFieldType.ftOraBlob:
        case Elrevia.Vcl.Db.TFieldType.ftOraClob:
        {
          SetBlobData(Buffer: Buffer);
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftMemo:
        {
          AsMemo = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(ptr: Buffer);
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftCursor:
        {
          {
            this.FData = Elrevia.Vcl.Variants.VariantHelper.op_Implicit((sbyte)0);
          };
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftTimeStamp:
        {
          // The structure is read from memory with PtrToStructure, which matches the
          // StructureToPtr layout used by GetData.
          AsSQLTimeStamp = (Elrevia.Vcl.SqlTimSt.TSQLTimeStamp)(System.Runtime.InteropServices.Marshal.PtrToStructure(ptr: Buffer,structureType: typeof(Elrevia.Vcl.SqlTimSt.TSQLTimeStamp)));
          break;
        };
        case Elrevia.Vcl.Db.TFieldType.ftFMTBcd:
        {
          Buff = new byte[34];
          System.Runtime.InteropServices.Marshal.Copy(source: Buffer,destination: Buff,startIndex: 0,length: Buff.Length);
          AsFMTBCD = Elrevia.Vcl.FMTBcd.TBcd.FromBytes(Buff);
          break;
        };
        default:
        {
          Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit),"Elrevia.Vcl.DBConsts:SBadFieldType"),new System.Object[] {Name},DataSet);
          break;
        };
      };
    }

    /// <summary>
    /// The As-properties below are hidden from property browsers; each one delegates to its getter
    /// and setter method above.
    /// </summary>
    [System.ComponentModel.BrowsableAttribute(false)]
    public Elrevia.Delphi.System.Currency AsBCD {
      get {
        Elrevia.Delphi.System.Currency result;
        result = GetAsBCD();
        return result;
      }
      [param: System.Runtime.InteropServices.In()] set {
        SetAsBCD(Value: value);
      }
    }
    [System.ComponentModel.BrowsableAttribute(false)]
    public Elrevia.Vcl.FMTBcd.TBcd AsFMTBCD {
      get {
        Elrevia.Vcl.FMTBcd.TBcd result = default;
        result.__Initialize__();
        result = GetAsFMTBCD();
        // CloneFraction is applied again on the copy that the property returns.
        result.CloneFraction();
        return result;
      }
      [param: System.Runtime.InteropServices.In()] set {
        SetAsFMTBCD(Value: value);
      }
    }
    [System.ComponentModel.BrowsableAttribute(false)]
    public string AsBlob {
      // The blob content is read back as plain text through GetAsString.
      get {
        string result;
        result = GetAsString();
        return result;
      }
      [param: System.Runtime.InteropServices.In()] set {
        SetAsBlob(Value: value);
      }
    }
    [System.ComponentModel.BrowsableAttribute(false)]
    public bool AsBoolean {
      get {
        bool result;
        result = GetAsBoolean();
        return result;
      }
      set {
        SetAsBoolean(Value: value);
      }
    }
    [System.ComponentModel.BrowsableAttribute(false)]
    public Elrevia.Delphi.System.Currency AsCurrency {
      get {
        Elrevia.Delphi.System.Currency result;
        result = GetAsCurrency();
        return result;
      }
      [param: System.Runtime.InteropServices.In()] set {
        SetAsCurrency(Value: value);
      }
    }
    [System.ComponentModel.BrowsableAttribute(false)]
    public Elrevia.Delphi.System.TDateTime AsDate {
      // AsDate, AsDateTime and AsTime share GetAsDateTime, so reading any of them returns the full
      // stored value.
      get {
        Elrevia.Delphi.System.TDateTime result;
        result = GetAsDateTime();
        return result;
      }
      [param: System.Runtime.InteropServices.In()] set {
        SetAsDate(Value: value);
      }
    }
    [System.ComponentModel.BrowsableAttribute(false)]
    public Elrevia.Delphi.System.TDateTime AsDateTime {
      get {
        Elrevia.Delphi.System.TDateTime result;
        result = GetAsDateTime();
        return result;
      }
      [param: System.Runtime.InteropServices.In()] set {
        SetAsDateTime(Value: value);
      }
    }
    [System.ComponentModel.BrowsableAttribute(false)]
    public double AsFloat {
      get {
        double result;
        result = GetAsFloat();
        return result;
      }
      [param: System.Runtime.InteropServices.In()] set {
        SetAsFloat(Value: value);
      }
    }
    [System.ComponentModel.BrowsableAttribute(false)]
    public int AsInteger {
      get {
        int result;
        result = GetAsInteger();
        return result;
      }
      set {
        SetAsInteger(Value: value);
      }
    }
    [System.ComponentModel.BrowsableAttribute(false)]
    public int AsSmallInt {
      // AsSmallInt and AsWord read through GetAsInteger; only their setters write a type of their
      // own.
      get {
        int result;
        result = GetAsInteger();
        return result;
      }
      set {
        SetAsSmallInt(Value: value);
      }
    }
    [System.ComponentModel.BrowsableAttribute(false)]
    public Elrevia.Vcl.SqlTimSt.TSQLTimeStamp AsSQLTimeStamp {
      get {
        Elrevia.Vcl.SqlTimSt.TSQLTimeStamp result;
        result = GetAsSQLTimeStamp();
        return result;
      }
      [param: System.Runtime.InteropServices.In()] set {
        SetAsSQLTimeStamp(Value: value);
      }
    }
    [System.ComponentModel.BrowsableAttribute(false)]
    public string AsMemo {
      get {
        string result;
        result = GetAsMemo();
        return result;
      }
      [param: System.Runtime.InteropServices.In()] set {
        SetAsMemo(Value: value);
      }
    }
    [System.ComponentModel.BrowsableAttribute(false)]
    public string AsString {
      get {
        string result;
        result = GetAsString();
        return result;
      }
      [param: System.Runtime.InteropServices.In()] set {
        SetAsString(Value: value);
      }
    }
    [System.ComponentModel.BrowsableAttribute(false)]
    public Elrevia.Delphi.System.TDateTime AsTime {
      get {
        Elrevia.Delphi.System.TDateTime result;
        result = GetAsDateTime();
        return result;
      }
      [param: System.Runtime.InteropServices.In()] set {
        SetAsTime(Value: value);
      }
    }
    [System.ComponentModel.BrowsableAttribute(false)]
    public int AsWord {
      get {
        int result;
        result = GetAsInteger();
        return result;
      }
      set {
        SetAsWord(Value: value);
      }
    }
    [System.ComponentModel.BrowsableAttribute(false)]
    public bool Bound {
      get {
        bool result;
        result = FBound;
        return result;
      }
      set {
        FBound = value;
      }
    }
    /// <summary>
    /// Read-only; a parameter becomes null again through Clear, or by assigning Null or Unassigned
    /// to Value.
    /// </summary>
    [System.ComponentModel.BrowsableAttribute(false)]
    public bool IsNull {
      get {
        bool result;
        result = GetIsNull();
        return result;
      }
    }
    [System.ComponentModel.BrowsableAttribute(false)]
    public string NativeStr {
      get {
        string result;
        result = FNativeStr;
        return result;
      }
      set {
        FNativeStr = value;
      }
    }
    /// <summary>
    /// Reading returns the same text as AsString, but writing goes through SetText, which does not
    /// write a type.
    /// </summary>
    [System.ComponentModel.BrowsableAttribute(false)]
    public string Text {
      get {
        string result;
        result = GetAsString();
        return result;
      }
      [param: System.Runtime.InteropServices.In()] set {
        SetText(Value: value);
      }
    }
    /// <summary>
    /// Writing this property normally clears the value (see SetDataType), so set the type before
    /// the value.
    /// </summary>
    [System.ComponentModel.BrowsableAttribute(true)]
    public Elrevia.Vcl.Db.TFieldType DataType {
      get {
        Elrevia.Vcl.Db.TFieldType result;
        result = GetDataType();
        return result;
      }
      set {
        SetDataType(Value: value);
      }
    }
    /// <summary>
    /// Plain storage; nothing in this class reads Precision except AssignParam when copying.
    /// </summary>
    [System.ComponentModel.BrowsableAttribute(true)]
    [System.ComponentModel.DefaultValueAttribute((int)(0))]
    public int Precision {
      get {
        int result;
        result = FPrecision;
        return result;
      }
      set {
        FPrecision = value;
      }
    }
    [System.ComponentModel.DefaultValueAttribute((int)(0))]
    [System.ComponentModel.BrowsableAttribute(true)]
    public int NumericScale {
      get {
        int result;
        result = FNumericScale;
        return result;
      }
      set {
        FNumericScale = value;
      }
    }
    /// <summary>
    /// Name is also used when ParamRef is first resolved; renaming later does not change the cached
    /// ParamRef target.
    /// </summary>
    [System.ComponentModel.BrowsableAttribute(true)]
    public string Name {
      get {
        string result;
        result = FName;
        return result;
      }
      set {
        FName = value;
      }
    }
    [System.ComponentModel.BrowsableAttribute(true)]
    public Elrevia.Vcl.Db.TParamType ParamType {
      get {
        Elrevia.Vcl.Db.TParamType result;
        result = GetParamType();
        return result;
      }
      set {
        SetParamType(Value: value);
      }
    }
    /// <summary>
    /// Plain storage. AssignFieldValue fills it from Field.DataSize; GetData and GetDataSize do not
    /// consult it.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute((int)(0))]
    [System.ComponentModel.BrowsableAttribute(true)]
    public int Size {
      get {
        int result;
        result = FSize;
        return result;
      }
      set {
        FSize = value;
      }
    }
    /// <summary>
    /// Tells the streaming system whether to persist Value; it is true only for a bound parameter.
    /// </summary>
    public bool stored_Value() {
      bool result;
      result = IsParamStored();
      return result;
    }
    /// <summary>
    /// Runs the static constructor of Db.Unit, so that unit's static members, such as the
    /// VarTypeMap used by SetDataType, are initialised before TParam code runs.
    /// </summary>
    static TParam() {
      System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type: typeof(Elrevia.Vcl.Db.Unit).TypeHandle);
    }

    /// <summary>
    /// Saves the source into a memory stream and loads that stream as an ftGraphic blob.
    /// LoadFromStream rewinds first, so the stream position left by SaveToStream does not matter.
    /// The stream is freed in finally.
    /// </summary>
    private static void AssignStreamPersist([System.Runtime.InteropServices.In()] Elrevia.Vcl.Db.TParam Self,[System.Runtime.InteropServices.In()] Elrevia.Vcl.Classes.IStreamPersist StreamPersist) {
      Elrevia.Vcl.Classes.TMemoryStream Stream = new Elrevia.Vcl.Classes.TMemoryStream();
      try {
        StreamPersist.SaveToStream(Stream: Stream);
        Self.LoadFromStream(Stream: Stream,BlobType: (Elrevia.Vcl.Db.TBlobType)Elrevia.Vcl.Db.TFieldType.ftGraphic);
      }
      finally {
        Stream.Free();
      };
    }

    /// <summary>
    /// Stores the whole string list as its Text, which AsMemo types as ftMemo.
    /// </summary>
    private static void AssignStrings([System.Runtime.InteropServices.In()] Elrevia.Vcl.Db.TParam Self,Elrevia.Vcl.Classes.TStrings Source) {
      Self.AsMemo = Source.Text;
    }


    /// <summary>
    /// The metaclass object a collection uses to create TParam items; the single shared Instance is
    /// built by the static constructor.
    /// </summary>
    [System.CLSCompliantAttribute((bool)(false))]
    [System.Runtime.InteropServices.ComVisibleAttribute((bool)(false))]
    public class TParamFactory : Elrevia.Vcl.Classes.TCollectionItem.CollectionItemMetaClass {
      public static Elrevia.Vcl.Db.TParam.TParamFactory Instance;
      public TParamFactory():
                                              base() {
        // The instance type handle records TParam as the type this factory makes.
        base.FInstanceTypeHandle = typeof(Elrevia.Vcl.Db.TParam).TypeHandle;
        base.FClassParent = Elrevia.Vcl.Classes.TCollectionItem.CollectionItemMetaClass.aqh;
      }

      /// <summary>
      /// Creates Instance and then forces TParam's static constructor, which in turn initialises
      /// Db.Unit.
      /// </summary>
      static TParamFactory() {
        Elrevia.Vcl.Db.TParam.TParamFactory.Instance = new Elrevia.Vcl.Db.TParam.TParamFactory();
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type: typeof(Elrevia.Vcl.Db.TParam).TypeHandle);
      }

      /// <summary>
      /// Creates a parameter in the given collection with the defaults set by the main constructor.
      /// </summary>
      public override object CreateItem(Elrevia.Vcl.Classes.TCollection Collection) {
        object result;
        result = new Elrevia.Vcl.Db.TParam(Collection: Collection);
        return result;
      }

      /// <summary>
      /// Creates a parameter in AParams with its direction already set.
      /// </summary>
      public virtual object CreateItem(Elrevia.Vcl.Db.TParams AParams,Elrevia.Vcl.Db.TParamType AParamType) {
        object result;
        result = new Elrevia.Vcl.Db.TParam(AParams: AParams,AParamType: AParamType);
        return result;
      }

    }


  }


}
