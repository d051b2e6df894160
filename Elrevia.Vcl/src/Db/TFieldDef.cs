/*
 * Describes dataset fields and turns those descriptions into live field components. It also holds
 * object fields that group child fields, a designer helper that closes and reopens a dataset
 * around structural edits, and a key/value lookup list. TFieldDef stores type, size, precision,
 * attribute bits and an optional nested TFieldDefs. Its CreateField asks the owning dataset for a
 * field class, builds and configures one component, then recurses into the child definitions,
 * attaching each new child to the parent via ParentField. TObjectField keeps its children in
 * FOwnedFields, exposes them through FFields, and reads and writes them as variant arrays indexed
 * by child position. When the dataset has a designer, TObjectField.SetFieldKind brackets its
 * change with TDataSetDesigner.BeginDesign and EndDesign.
 */
namespace Elrevia.Vcl.Db {
    using System;
    using System.ComponentModel;
    using Elrevia.Delphi;
    using Elrevia.Delphi.System;
    using Elrevia.Vcl;
    using Elrevia.Vcl.Classes;
    using Elrevia.Vcl.SysUtils;
    using Elrevia.Vcl.TypInfo;
    using Elrevia.Vcl.Variants;
    using Elrevia.Vcl.Contnrs;
    
    public partial class TFieldDef : Elrevia.Vcl.Db.TNamedItem {
        /// <summary>
        /// Created on first read of ChildDefs. Null means no children. HasChildDefs checks both
        /// null and an empty collection, so it can test for children without allocating.
        /// </summary>
        internal TFieldDefs FChildDefs;
        
        /// <summary>
        /// Set back to 0 whenever DataType changes. A value of 0 makes CreateFieldComponent skip
        /// pushing Precision to the new field.
        /// </summary>
        internal int FPrecision;
        
        /// <summary>
        /// A value of 0 or less means "not set", and GetFieldNo then falls back to the item's
        /// position plus one.
        /// </summary>
        internal int FFieldNo;
        
        /// <summary>
        /// Seeded from the TypeSizes table by SetDataType. GetSize replaces a 0 here with the child
        /// definition count when children exist.
        /// </summary>
        internal int FSize;
        
        internal bool FInternalCalcField;
        
        internal TFieldType FDataType;
        
        internal TFieldAttributes FAttributes;
        
        /// <summary>
        /// Builds a single field component from this definition, without child fields. The field
        /// class comes from the owning dataset, so this definition must sit in a TFieldDefs
        /// collection attached to a dataset. Properties are then copied in a fixed order: size,
        /// name, flags, type, precision, then either the parent link or the dataset link.
        /// </summary>
        internal TField CreateFieldComponent(System.ComponentModel.Component Owner, [System.Runtime.InteropServices.DefaultParameterValue(null)] Elrevia.Vcl.Db.TObjectField ParentField, [System.Runtime.InteropServices.DefaultParameterValue("")] string FieldName) {
            TField Result = default(TField);
            TField.TFieldClass FieldClass;
            System.Reflection.MemberInfo PropInfo;
            FieldClass = GetFieldClass();
            // An unknown type is reported through DatabaseErrorFmt, with this definition's name
            // filling the message format.
            if ((FieldClass == null)) {
                Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SUnknownFieldType"), new System.Object[] {
                            this.Name}, null);
            }
            // CreateComponent runs outside the try block, so only failures after the component
            // exists lead to the Free in the handler.
            Result = (Elrevia.Vcl.Db.TField)(FieldClass.CreateComponent(Owner));
            try {
                // Size goes through GetSize. For example, an object definition with three child
                // definitions and FSize 0 gives the field a Size of 3.
                Result.Size = this.Size;
                // The bgv check of FieldName against an empty string decides which name is used:
                // the caller's FieldName argument or this definition's Name.
                if ((Elrevia.Delphi.System.Unit.bgv(FieldName, "") != 0)) {
                    Result.FieldName = FieldName;
                }
                else {
                    Result.FieldName = this.Name;
                }
                // Required and ReadOnly are each taken from a single attribute bit. Other
                // attribute bits are handled further down.
                Result.Required = ((this.Attributes & TFieldAttributes.faRequired) 
                            != 0);
                Result.ReadOnly = ((this.Attributes & TFieldAttributes.faReadonly) 
                            != 0);
                Result.SetFieldType(this.DataType);
                // Precision is set only when it is nonzero and the concrete field class publishes
                // a property named Precision, found through RTTI. Field classes without that
                // property skip it without error.
                if ((this.Precision != 0)) {
                    PropInfo = Elrevia.Vcl.TypInfo.Unit.GetPropInfo(((object)(Result)), "Precision", default(Elrevia.Vcl.TypInfo.TTypeKinds));
                    if ((PropInfo != null)) {
                        Elrevia.Vcl.TypInfo.Unit.SetOrdProp(((object)(Result)), PropInfo, this.Precision);
                    }
                }
                // A nested field is linked only to its parent field. A top-level field gets the
                // dataset of the owning TFieldDefs and a FieldNo copied from GetFieldNo. For
                // example, the third definition with FFieldNo 0 yields 3.
                if ((ParentField != null)) {
                    Result.ParentField = ParentField;
                }
                else {
                    Result.DataSet = ((Elrevia.Vcl.Db.TFieldDefs)(this.Collection)).DataSet;
                    Result.FFieldNo = this.FieldNo;
                }
                // Fixed-width storage applies only when the result is a TStringField. Either the
                // faFixed attribute or the ftFixedChar type is enough to turn it on.
                if (((((this.Attributes & TFieldAttributes.faFixed) 
                            != 0) 
                            || (this.DataType == TFieldType.ftFixedChar)) 
                            && (Result is Elrevia.Vcl.Db.TStringField))) {
                    ((Elrevia.Vcl.Db.TStringField)(Result)).FixedChar = true;
                }
                if (this.InternalCalcField) {
                    Result.FieldKind = TFieldKind.fkInternalCalc;
                }
                // The unnamed flag is applied only to object fields, because SetUnNamed exists
                // only on TObjectField.
                if ((((this.Attributes & TFieldAttributes.faUnNamed) 
                            != 0) 
                            && (Result is Elrevia.Vcl.Db.TObjectField))) {
                    ((Elrevia.Vcl.Db.TObjectField)(Result)).SetUnNamed(true);
                }
            }
            catch (System.Exception Temp1) {
                // Non-Exception throwables arrive wrapped in RuntimeWrappedException. They are
                // unwrapped here so the stored value is the thrown object itself.
                object E = (Temp1 is System.Runtime.CompilerServices.RuntimeWrappedException) ? ((System.Runtime.CompilerServices.RuntimeWrappedException)(Temp1)).WrappedException : Temp1;
                Elrevia.Delphi.System.Unit.bfr = E;
                // Frees the partly configured field before rethrowing, so a failed setup returns
                // no half-built component to the caller.
                Result.Free();
                throw;
            }
            return Result;
        }
        
        /// <summary>
        /// Reading ChildDefs through this getter always yields a collection, creating one owned by
        /// this definition if needed. Use HasChildDefs to test for children without this side
        /// effect.
        /// </summary>
        internal TFieldDefs GetChildDefs() {
            if ((this.FChildDefs == null)) {
                this.FChildDefs = new TFieldDefs(this);
            }
            return this.FChildDefs;
        }
        
        /// <summary>
        /// Maps DataType to a field class through the owning dataset. Returns null when this item
        /// is not held by a TFieldDefs. CreateFieldComponent reports that null as an unknown type.
        /// </summary>
        internal TField.TFieldClass GetFieldClass() {
            if ((((this.Collection is Elrevia.Vcl.Db.TFieldDefs)) == true)) {
                return ((Elrevia.Vcl.Db.TFieldDefs)(this.Collection)).DataSet.GetFieldClass(this.DataType);
            } else {
                return null;
            }
        }
        
        /// <summary>
        /// An explicit positive FFieldNo wins. Otherwise the 1-based position in the collection is
        /// used, so Index 0 gives FieldNo 1.
        /// </summary>
        internal int GetFieldNo() {
            if ((this.FFieldNo > 0)) {
                return this.FFieldNo;
            } else {
                return (this.Index + 1);
            }
        }
        
        /// <summary>
        /// Casts Collection directly, so it assumes this definition belongs to a TFieldDefs
        /// collection.
        /// </summary>
        internal TFieldDef GetParentDef() {
            return ((Elrevia.Vcl.Db.TFieldDefs)(this.Collection)).ParentDef;
        }
        
        internal bool GetRequired() {
            return ((this.Attributes & TFieldAttributes.faRequired) != 0);
        }
        
        /// <summary>
        /// Example: an object definition with FSize 0 and four child definitions reports Size 4. A
        /// nonzero FSize is always returned unchanged.
        /// </summary>
        internal int GetSize() {
            if ((this.HasChildDefs() && (this.FSize == 0))) {
                return this.FChildDefs.Count;
            }
            else {
                return this.FSize;
            }
        }
        
        /// <summary>
        /// Reader for the streamed "Required" property registered in DefineProperties. No writer is
        /// registered, so output carries the flag only inside Attributes.
        /// </summary>
        internal void ReadRequired(Elrevia.Vcl.Classes.TReader Reader) {
            this.SetRequired(Reader.ReadBoolean());
        }
        
        /// <summary>
        /// Every attribute change raises Changed(false). Because Required writes through
        /// Attributes, it raises it too.
        /// </summary>
        internal void SetAttributes(TFieldAttributes Value) {
            this.FAttributes = Value;
            this.Changed(false);
        }
        
        /// <summary>
        /// The passed collection is copied item by item through Assign rather than adopted, so the
        /// caller keeps ownership of Value.
        /// </summary>
        internal void SetChildDefs(TFieldDefs Value) {
            this.ChildDefs.Assign(((System.MarshalByRefObject)(Value)));
        }
        
        /// <summary>
        /// Changing the type discards any earlier Size and Precision and loads the table default
        /// size for the new type. Size and Precision must therefore be set after DataType, as
        /// Assign does, or they are lost.
        /// </summary>
        internal void SetDataType(TFieldType Value) {
            this.FDataType = Value;
            this.FPrecision = 0;
            this.FSize = Elrevia.Vcl.Db.Unit.TypeSizes[((int)(Value))];
            this.Changed(false);
        }
        
        internal void SetPrecision(int Value) {
            this.FPrecision = Value;
            this.Changed(false);
        }
        
        /// <summary>
        /// Sets or clears only the faRequired bit and leaves all other attribute bits as they were.
        /// </summary>
        internal void SetRequired(bool Value) {
            if (Value) {
                this.Attributes = (this.Attributes | TFieldAttributes.faRequired);
            }
            else {
                this.Attributes = (this.Attributes & ~TFieldAttributes.faRequired);
            }
        }
        
        /// <summary>
        /// Ignored while child definitions exist, unless the type is ftArray, because the size of
        /// an object definition comes from its children. After storing the new value, the field
        /// class may check it through CheckTypeSize. A size of 0 is never checked.
        /// </summary>
        internal void SetSize(int Value) {
            if (((this.HasChildDefs() == false) 
                        || (this.DataType == TFieldType.ftArray))) {
                this.FSize = Value;
                this.Changed(false);
                if (((this.FieldClass != null) 
                            && (this.Size != 0))) {
                    this.FieldClass.CheckTypeSize(this.Size);
                }
            }
        }
        
        /// <summary>
        /// Registers the read-only "Required" stream property on top of the inherited ones. Its
        /// writer is null and its stored flag is false.
        /// </summary>
        protected internal override void DefineProperties(Elrevia.Vcl.Classes.TFiler Filer) {
            base.DefineProperties(Filer);
            Filer.DefineProperty("Required", new Elrevia.Vcl.Classes.TReaderProc(this.ReadRequired), null, false);
        }
        
        public override void Dispose() {
            if (!Disposed_) {
                base.Dispose();
                // The child definition collection is released through FreeAndNil, and the field is
                // set to whatever that call leaves behind.
                object Temp= ((object)(this.FChildDefs));
                Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref Temp);
                this.FChildDefs = ((Elrevia.Vcl.Db.TFieldDefs)(Temp));
                
                Disposed_ = true;
            }
        }
        
        /// <summary>
        /// Adds a child through ChildDefs, which first creates the child collection if this
        /// definition had none.
        /// </summary>
        public Elrevia.Vcl.Db.TFieldDef AddChild() {
            return this.ChildDefs.AddFieldDef();
        }
        
        /// <summary>
        /// Copies another TFieldDef, including a deep copy of its child definitions. The copy runs
        /// between BeginUpdate and EndUpdate on the owning collection when there is one. The
        /// finally block ensures EndUpdate runs even if copying throws. Any other source type goes
        /// to the base Assign.
        /// </summary>
        public override void Assign(System.MarshalByRefObject Source) {
            if ((Source is Elrevia.Vcl.Db.TFieldDef)) {
                if ((this.Collection != null)) {
                    this.Collection.BeginUpdate();
                }
                try {
                    Elrevia.Vcl.Db.TFieldDef S = ((Elrevia.Vcl.Db.TFieldDef)(Source));
                    this.Name = S.Name;
                    // DataType is copied before Size and Precision because SetDataType resets
                    // both.
                    this.DataType = S.DataType;
                    this.Size = S.Size;
                    this.Precision = S.Precision;
                    this.Attributes = S.Attributes;
                    this.InternalCalcField = S.InternalCalcField;
                    // Existing children are cleared first. Each source child is then rebuilt
                    // through AddChild and a recursive Assign, so nested levels are copied at
                    // every depth.
                    if (this.HasChildDefs()) {
                        this.ChildDefs.Clear();
                    }
                    if (S.HasChildDefs()) {
                        for (int I = 0; (I <= (S.ChildDefs.Count - 1)); I++) {
                            Elrevia.Vcl.Db.TFieldDef Def = this.AddChild();
                            Def.Assign(((System.MarshalByRefObject)(S.ChildDefs[I])));
                        }
                    }
                }
                finally {
                    if ((this.Collection != null)) {
                        this.Collection.EndUpdate();
                    }
                }
            }
            else {
                base.Assign(Source);
            }
        }
        
        /// <summary>
        /// Creates the field for this definition and, when CreateChildren is true, the whole
        /// subtree below it. Child fields get a null Owner and the new field as ParentField. The
        /// cast to TObjectField assumes the field class chosen for a definition with children is an
        /// object field.
        /// </summary>
        public Elrevia.Vcl.Db.TField CreateField(System.ComponentModel.Component Owner, [System.Runtime.InteropServices.DefaultParameterValue(null)] Elrevia.Vcl.Db.TObjectField ParentField, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.DefaultParameterValue("")] string FieldName, [System.Runtime.InteropServices.DefaultParameterValue(true)] bool CreateChildren) {
            int I;
            int IDX;
            int J;
            TField Result = this.CreateFieldComponent(Owner, ParentField, FieldName);
            if ((CreateChildren && this.HasChildDefs())) {
                // An array definition uses only its first child definition, as the element
                // template, and creates J elements from it. J is 1 when the dataset uses sparse
                // arrays, otherwise Size. For example, an array named Scores with Size 3 creates
                // fields named Scores[0], Scores[1] and Scores[2].
                if ((this.DataType == TFieldType.ftArray)) {
                    if (((Elrevia.Vcl.Db.TFieldDefs)(this.Collection)).DataSet.SparseArrays) {
                        J = 1;
                    }
                    else {
                        J = this.Size;
                    }
                    for (I = 0; (I <= (J - 1)); I++) {
                        this.ChildDefs[0].CreateField(null, ((Elrevia.Vcl.Db.TObjectField)(Result)), Elrevia.Vcl.SysUtils.Unit.Format("%s[%d]", new System.Object[] {
                                            Result.FieldName, I}), true);
                    }
                }
                else {
                    // Non-array object fields get one child field per child definition, in
                    // collection order. An empty FieldName makes each child take its own
                    // definition's Name.
                    for (IDX = 0; (IDX <= (this.ChildDefs.Count - 1)); IDX++) {
                        this.ChildDefs[IDX].CreateField(null, ((Elrevia.Vcl.Db.TObjectField)(Result)), "", true);
                    }
                }
            }
            return Result;
        }
        
        /// <summary>
        /// Unlike reading ChildDefs, this check never allocates a collection.
        /// </summary>
        public bool HasChildDefs() {
            return ((this.FChildDefs != null) 
                        && (this.FChildDefs.Count > 0));
        }
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public Elrevia.Vcl.Db.TField.TFieldClass FieldClass {
            get {
                return this.GetFieldClass();
            }
        }
        
        /// <summary>
        /// Reads apply the Index+1 fallback. Writes store the raw value, so writing 0 brings the
        /// fallback back.
        /// </summary>
        public int FieldNo
        {
            get { return this.GetFieldNo(); }
            set { this.FFieldNo = value; }
        }
        
        public bool stored_FieldNo() {
            return false;
        }
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public bool InternalCalcField {
            get {
                return this.FInternalCalcField;
            }
            set {
                this.FInternalCalcField = value;
            }
        }
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public Elrevia.Vcl.Db.TFieldDef ParentDef {
            get {
                return this.GetParentDef();
            }
        }
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public bool Required {
            get {
                return this.GetRequired();
            }
            set {
                this.SetRequired(value);
            }
        }
        
        [System.ComponentModel.BrowsableAttribute(true)]
        [System.ComponentModel.DefaultValueAttribute((short)0)]
        public Elrevia.Vcl.Db.TFieldAttributes Attributes {
            get {
                return this.FAttributes;
            }
            set {
                this.SetAttributes(value);
            }
        }
        
        public Elrevia.Vcl.Db.TFieldDefs ChildDefs
        {
            get { return this.GetChildDefs(); }
            set { this.SetChildDefs(value); }
        }
        
        public bool stored_ChildDefs() {
            return this.HasChildDefs();
        }
        
        [System.ComponentModel.DefaultValueAttribute((short)0)]
        [System.ComponentModel.BrowsableAttribute(true)]
        public Elrevia.Vcl.Db.TFieldType DataType {
            get {
                return this.FDataType;
            }
            set {
                this.SetDataType(value);
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute(0)]
        [System.ComponentModel.BrowsableAttribute(true)]
        public int Precision {
            get {
                return this.FPrecision;
            }
            set {
                this.SetPrecision(value);
            }
        }
        
        [System.ComponentModel.BrowsableAttribute(true)]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int Size {
            get {
                return this.GetSize();
            }
            set {
                this.SetSize(value);
            }
        }
        
        /// <summary>
        /// Runs the static constructor of the Db Unit type before this class is used, so shared
        /// static data such as the TypeSizes table read by SetDataType is already set up.
        /// </summary>
        static TFieldDef() {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Db.Unit).TypeHandle);
        }
        
        public TFieldDef(Elrevia.Vcl.Classes.TCollection Collection) : 
                base(Collection) {
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        [System.CLSCompliantAttribute(false)]
        public class FieldDefFactory : Elrevia.Vcl.Db.TNamedItem.TNamedItemMetaclass {
            
            public static FieldDefFactory DefaultInstance;
            
            public FieldDefFactory() {
                this.FInstanceTypeHandle = typeof(TFieldDef).TypeHandle;
                this.FClassParent = Elrevia.Vcl.Db.TNamedItem.TNamedItemMetaclass.Instance;
            }
            
            /// <summary>
            /// Creates DefaultInstance first, then forces TFieldDef's static constructor, which in
            /// turn initialises the Db Unit.
            /// </summary>
            static FieldDefFactory() {
                DefaultInstance = new FieldDefFactory();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TFieldDef).TypeHandle);
            }
            
            /// <summary>
            /// Forwards all six arguments unchanged to the TFieldDef constructor that takes owner,
            /// name, type, size, required flag and field number.
            /// </summary>
            public virtual object CreateInstance(Elrevia.Vcl.Db.TFieldDefs Owner, [System.Runtime.InteropServices.In()] string Name, Elrevia.Vcl.Db.TFieldType DataType, int Size, bool Required, int FieldNo) {
                return new Elrevia.Vcl.Db.TFieldDef(Owner, Name, DataType, Size, Required, FieldNo);
            }
            
            public override object CreateInstance(Elrevia.Vcl.Classes.TCollection Collection) {
                return new Elrevia.Vcl.Db.TFieldDef(Collection);
            }
        }
    }
    
    /// <summary>
    /// Field that groups child fields and exposes them as one variant array value. Child fields
    /// live in FOwnedFields, which this object creates and frees. Dataset and parent changes are
    /// pushed down to every child.
    /// </summary>
    public class TObjectField : Elrevia.Vcl.Db.TField {
        /// <summary>
        /// The collection behind Fields, FieldCount, value access and child ordering. SetDataSet
        /// and SetParentField point it back at FOwnedFields.
        /// </summary>
        internal Elrevia.Vcl.Db.TFields FFields;
        
        /// <summary>
        /// Created in the constructor with a null dataset, filled in later by DataSetChanged, and
        /// freed in Dispose.
        /// </summary>
        internal Elrevia.Vcl.Db.TFields FOwnedFields;
        
        internal string FObjectType;
        
        internal int FTotalSize;
        
        internal bool FUnNamed;
        
        /// <summary>
        /// Copies this field's dataset onto the owned collection and onto each child field. Because
        /// SetDataSet and SetParentField both end here, a dataset set on the top object field
        /// reaches nested children. A non-null dataset also gets ObjectView switched on.
        /// </summary>
        internal void DataSetChanged() {
            this.FOwnedFields.FDataSet = this.DataSet;
            for (int I = 0; (I <= (this.FOwnedFields.Count - 1)); I++) {
                this.FOwnedFields[I].DataSet = this.DataSet;
            }
            if (((this.DataSet != null) 
                        && (this.DataSet.ObjectView == false))) {
                this.DataSet.ObjectView = true;
            }
        }
        
        internal void ReadUnNamed(Elrevia.Vcl.Classes.TReader Reader) {
            this.SetUnNamed(Reader.ReadBoolean());
        }
        
        internal void WriteUnNamed(Elrevia.Vcl.Classes.TWriter Writer) {
            Writer.WriteBoolean(this.UnNamed);
        }
        
        /// <summary>
        /// Writes UnNamed only when it differs from the ancestor's value, or, with no ancestor,
        /// only when it is true. For example, a false flag with no ancestor is never written. The
        /// ancestor is cast to TObjectField without a type check.
        /// </summary>
        protected internal override void DefineProperties(Elrevia.Vcl.Classes.TFiler Filer) {
            bool HasUnNamed;
            Elrevia.Vcl.Db.TObjectField Old;
            base.DefineProperties(Filer);
            Old = ((Elrevia.Vcl.Db.TObjectField)(Filer.Ancestor));
            HasUnNamed = false;
            if ((Old != null)) {
                HasUnNamed = (this.UnNamed != Old.UnNamed);
            }
            else {
                HasUnNamed = this.UnNamed;
            }
            Filer.DefineProperty("UnNamed", new Elrevia.Vcl.Classes.TReaderProc(this.ReadUnNamed), new Elrevia.Vcl.Classes.TWriterProc(this.WriteUnNamed), HasUnNamed);
        }
        
        /// <summary>
        /// Has no buffers of its own. It only asks each owned child to free its buffers.
        /// </summary>
        protected internal override void FreeBuffers() {
            for (int I = 0; (I <= (this.FOwnedFields.Count - 1)); I++) {
                this.FOwnedFields[I].FreeBuffers();
            }
        }
        
        /// <summary>
        /// When the field exposes its own children and has at least one, the text is the
        /// parenthesised list from PrintParen over the array value. Otherwise the base conversion
        /// is used.
        /// </summary>
        protected internal override string GetAsString() {
            if ((object.ReferenceEquals(this.FFields, this.FOwnedFields) && (this.FFields.Count > 0))) {
                return Elrevia.Vcl.Db.TObjectField.PrintParen(this.GetAsVariant());
            }
            else {
                return base.GetAsString();
            }
        }
        
        [return: Elrevia.Vcl.Variants.Variant()]
        protected internal override object GetAsVariant() {
            int I;
            object V = default(object);
            if (this.IsNull) {
                V = Elrevia.Vcl.Variants.Unit.Null();
            }
            else {
                V = Elrevia.Vcl.Variants.Unit.VarArrayCreate(new System.Int32[] {
                                0,
                                (this.FieldCount - 1)}, 12);
                for (I = 0; (I <= (this.FieldCount - 1)); I++) {
					int[] indexes = {I};
                    Elrevia.Vcl.Variants.VariantHelper.set_Items(V, indexes, this.GetFieldValue(I));
                }
            }
            return V;
        }
        
        /// <summary>
        /// Starts at 10 and, when there are children, adds every child's default width and halves
        /// the total with integer division. Example: children of width 10 and 20 give (10+10+20)/2
        /// = 20. With no children the width stays 10.
        /// </summary>
        protected internal override int GetDefaultWidth() {
            int I;
            int W = 10;
            if ((this.FOwnedFields.Count > 0)) {
                for (I = 0; (I <= (this.FOwnedFields.Count - 1)); I++) {
                    W = (W + this.FOwnedFields[I].GetDefaultWidth());
                }
                W = (W / 2);
            }
            return W;
        }
        
        /// <summary>
        /// Counts through the virtual GetFields, so a subclass that overrides GetFields also
        /// changes FieldCount.
        /// </summary>
        protected internal int GetFieldCount() {
            return this.Fields.Count;
        }
        
        protected internal virtual Elrevia.Vcl.Db.TFields GetFields() {
            return this.FFields;
        }
        
        [return: Elrevia.Vcl.Variants.Variant()]
        protected internal virtual object GetFieldValue(int Index) {
            return this.FFields[Index].Value;
        }
        
        /// <summary>
        /// True if the base reports constraints, or if any child field does. The loop stops at the
        /// first child that has constraints.
        /// </summary>
        protected internal override bool GetHasConstraints() {
            bool Result = base.GetHasConstraints();
            if ((Result == false)) {
                for (int I = 0; (I <= (this.FFields.Count - 1)); I++) {
                    Result = this.FFields[I].HasConstraints;
                    if ((Result == true)) {
                        break;
                    }
                }
            }
            return Result;
        }
        
        /// <summary>
        /// Reorders only components already in FFields. Any other component is ignored.
        /// </summary>
        protected internal override void SetChildOrder(System.ComponentModel.Component Component, int Order) {
            Elrevia.Vcl.Db.TField FC = ((Elrevia.Vcl.Db.TField)(Component));
            if ((this.FFields.IndexOf(FC) >= 0)) {
                FC.Index = Order;
            }
        }
        
        /// <summary>
        /// FFields is reset to the owned collection before the base call, and DataSetChanged then
        /// passes the new dataset to the children.
        /// </summary>
        protected internal override void SetDataSet(Elrevia.Vcl.Db.TDataSet ADataSet) {
            this.FFields = this.FOwnedFields;
            base.SetDataSet(ADataSet);
            this.DataSetChanged();
        }
        
        /// <summary>
        /// Changes the kind of this field and copies the new value straight into every child's
        /// FFieldKind, bypassing the child setters. With a designer present, the dataset is closed
        /// and reopened around the change by BeginDesign and EndDesign in try/finally. Without one,
        /// CheckInactive runs first. Setting the current kind again does nothing.
        /// </summary>
        protected internal override void SetFieldKind(TFieldKind Value) {
			Elrevia.Vcl.Db.TDataSetDesigner Designer = default(Elrevia.Vcl.Db.TDataSetDesigner);
            int I;
            if ((this.FFieldKind != Value)) {
                if (((this.DataSet != null) 
                            && (this.DataSet.FDesigner != null))) {
                    Designer = this.DataSet.Designer;
                    Designer.BeginDesign();
                    try {
                        this.FFieldKind = Value;
                        for (I = 0; (I <= (this.FFields.Count - 1)); I++) {
                            this.FFields[I].FFieldKind = Value;
                        }
                    }
                    finally {
                        Designer.EndDesign();
                    }
                }
                else {
                    this.CheckInactive();
                    this.FFieldKind = Value;
                    for (I = 0; (I <= (this.FFields.Count - 1)); I++) {
                        this.FFields[I].FFieldKind = Value;
                    }
                }
            }
        }

        protected internal virtual void SetFieldValue(int Index, [System.Runtime.InteropServices.In()] [Elrevia.Vcl.Variants.Variant()] object Value) {
            this.FFields[Index].Value = Value;
        }
        
        /// <summary>
        /// Mirrors SetDataSet: FFields is reset, the parent is set, and the children then receive
        /// the dataset.
        /// </summary>
        protected internal override void SetParentField(Elrevia.Vcl.Db.TObjectField AField) 
		{
            this.FFields = this.FOwnedFields;
            base.SetParentField(AField);
            this.DataSetChanged();
        }
        
        /// <summary>
        /// The only way to change UnNamed. The public property is read-only, and both streaming and
        /// CreateFieldComponent set it through this method.
        /// </summary>
        protected internal void SetUnNamed(bool Value) {
            this.FUnNamed = Value;
        }
        
        /// <summary>
        /// Copies at most Size elements from a variant array into the children by position.
        /// Example: an array with bounds 0..4 and Size 3 sets children 0, 1 and 2, and ignores the
        /// last two elements. Value is assumed to be an array.
        /// </summary>
        protected internal override void SetVarValue([System.Runtime.InteropServices.In()] [Elrevia.Vcl.Variants.Variant()] object Value) {
            int I;
            int L;
            L = (Elrevia.Vcl.Variants.Unit.VarArrayHighBound(Value, 1) + 1);
            if ((L > this.Size)) L = this.Size;
            for (I = 0; (I <= (L - 1)); I++) {
				int[] indexes = {I};
                this.SetFieldValue(I, Elrevia.Vcl.Variants.VariantHelper.get_Items(Value, indexes));
            }
        }
        
        /// <summary>
        /// The owned child collection starts with a null dataset and becomes the initial FFields.
        /// </summary>
        public TObjectField(System.ComponentModel.Component AOwner) : 
                base(AOwner) {
            this.FOwnedFields = new Elrevia.Vcl.Db.TFields(null);
            this.FFields = this.FOwnedFields;
        }
        
        /// <summary>
        /// The base class is disposed first, then the owned child collection is freed.
        /// </summary>
        public override void Dispose() {
            if (!Disposed_) {
                base.Dispose();
                object Temp= ((object)(this.FOwnedFields));
                Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref Temp);
                this.FOwnedFields = ((Elrevia.Vcl.Db.TFields)(Temp));
                
                Disposed_ = true;
            }
        }
        
        /// <summary>
        /// Reports only those owned children whose Owner is Root. Children created with a null
        /// Owner, as CreateField does, are therefore skipped.
        /// </summary>
        protected internal override void GetChildren(Elrevia.Vcl.Classes.TGetChildProc Proc, System.ComponentModel.Component Root) {
            Elrevia.Vcl.Db.TField F;
            for (int I = 0; (I <= (this.FOwnedFields.Count - 1)); I++) {
                F = this.FOwnedFields[I];
                if (System.Object.Equals(Elrevia.Vcl.Classes.TComponentHelper.get_Owner(F), Root)) {
                    Proc(F);
                }
            }
        }
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public int FieldCount {
            get {
                return this.GetFieldCount();
            }
        }
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public Elrevia.Vcl.Db.TFields Fields {
            get {
                return this.GetFields();
            }
        }
        
        /// <summary>
        /// Positional access to child values. It exists under the indexer name FieldValues and goes
        /// through the virtual GetFieldValue and SetFieldValue.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerNameAttribute("FieldValues")]
        [System.ComponentModel.BrowsableAttribute(false)]
        public object this[int Index] {
            [return: Elrevia.Vcl.Variants.Variant()]
            get {
                return this.GetFieldValue(Index);
            }
            [param: Elrevia.Vcl.Variants.Variant()]
            set {
                this.SetFieldValue(Index, value);
            }
        }
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public bool UnNamed {
            get {
                return this.FUnNamed;
            }
        }
        
        [System.ComponentModel.BrowsableAttribute(true)]
        public string ObjectType {
            get {
                return this.FObjectType;
            }
            set {
                this.FObjectType = value;
            }
        }
        
        static TObjectField() {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Db.Unit).TypeHandle);
        }
        
        /// <summary>
        /// Recursively turns a variant, or a nested variant array, into text. Elements are joined
        /// by ListSeparator plus a space, and the separator is added only before the second and
        /// later elements. Example with ListSeparator ",": an array holding 1 and a nested array of
        /// 2 and 3 gives "1, " followed by the nested text, which is built from "2, 3". A non-array
        /// value is converted directly with VarToStr.
        /// </summary>
        private static string PrintParen([System.Runtime.InteropServices.In()] [Elrevia.Vcl.Variants.Variant()] object V) {
            object Item;
            string Text;
            string Separator;
            int High;
            string Result = "";
            if (Elrevia.Vcl.Variants.Unit.VarIsArray(V)) {
                High = Elrevia.Vcl.Variants.Unit.VarArrayHighBound(V, 1);
                Separator = "";
                for (int I = 0; (I <= High); I++) {
                    int[] indexes = {I};
                    Item = Elrevia.Vcl.Variants.VariantHelper.get_Items(V, indexes);
                    if (Elrevia.Vcl.Variants.Unit.VarIsArray(Item)) {
                        Text = Elrevia.Vcl.Db.TObjectField.PrintParen(Item);
                    }
                    else {
                        Text = Elrevia.Vcl.Variants.Unit.VarToStr(Item);
                    }
                    Result = string.Concat(Result, Separator, Text);
                    if ((I == 0)) {
                        Separator = string.Concat(Elrevia.Vcl.SysUtils.Unit.ListSeparator, " ");
                    }
                }
            }
            else {
                Result = Elrevia.Vcl.Variants.Unit.VarToStr(V);
            }
            // The final text is wrapped in parentheses when its bgv check against an empty string
            // is nonzero. Nested arrays pass through this same step, which is how each level gets
            // its own brackets.
            if ((Elrevia.Delphi.System.Unit.bgv(Result, "") != 0)) {
                Result = string.Concat("(", Result, ")");
            }
            return Result;
        }
        
		[System.Runtime.InteropServices.ComVisibleAttribute(false)]
        [System.CLSCompliantAttribute(false)]
        public class ObjectFieldFactory : Elrevia.Vcl.Db.TField.TFieldClass {
            
            public static ObjectFieldFactory DefaultInstance;
            
            public ObjectFieldFactory() {
                this.FInstanceTypeHandle = typeof(TObjectField).TypeHandle;
                this.FClassParent = Elrevia.Vcl.Db.TField.TFieldClass.Instance;
            }
            
            static ObjectFieldFactory() {
                DefaultInstance = new ObjectFieldFactory();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TObjectField).TypeHandle);
            }
            
            protected internal override void CheckTypeSize(int Value) {
            }
            
            public override object CreateComponent(System.ComponentModel.Component AOwner) {
                return new Elrevia.Vcl.Db.TObjectField(AOwner);
            }
        }
    }
    
    /// <summary>
    /// Helper that registers itself as the dataset's designer in FDesigner when constructed and
    /// clears that slot when disposed. A second designer on the same dataset overwrites the first.
    /// </summary>
    public class TDataSetDesigner : System.IDisposable {
        internal Elrevia.Vcl.Db.TDataSet FDataSet;
        
        internal bool FSaveActive;
        
        protected internal bool Disposed_;
        
        public TDataSetDesigner(Elrevia.Vcl.Db.TDataSet DataSet) {
            this.FDataSet = DataSet;
            this.FDataSet.FDesigner = this;
        }
        
		public virtual void Dispose() {
            if (!Disposed_) {
                this.FDataSet.FDesigner = null;
                Disposed_ = true;
            }
        }
        
        /// <summary>
        /// Must be paired with EndDesign. It disables controls and remembers whether the dataset
        /// was active. An active dataset is set to inactive and its cursor closed, so fields can be
        /// changed while it is shut.
        /// </summary>
        public void BeginDesign() {
            this.FDataSet.DisableControls();
            this.FSaveActive = this.FDataSet.Active;
            if (this.FSaveActive) {
                this.FDataSet.SetState(Elrevia.Vcl.Db.TDataSetState.dsInactive);
                this.FDataSet.CloseCursor();
            }
        }
        
        /// <summary>
        /// Empty virtual hook for dataset events. Subclasses may override it.
        /// </summary>
        public virtual void DataEvent(Elrevia.Vcl.Db.TDataEvent Event, System.Object Info) {
        }
        
        /// <summary>
        /// Reopens the cursor and returns to browse state only if BeginDesign found the dataset
        /// active. If reopening fails, controls are re-enabled and the dataset is left inactive
        /// with its cursor closed before the exception is rethrown. On success, controls are
        /// re-enabled to balance BeginDesign.
        /// </summary>
        public void EndDesign() {
            if (this.FSaveActive) {
                try {
                    this.FDataSet.OpenCursor(false);
                    this.FDataSet.SetState(Elrevia.Vcl.Db.TDataSetState.dsBrowse);
                }
                catch (System.Exception Temp1) {
                    object E = (Temp1 is System.Runtime.CompilerServices.RuntimeWrappedException) ? ((System.Runtime.CompilerServices.RuntimeWrappedException)(Temp1)).WrappedException : Temp1;
                    Elrevia.Delphi.System.Unit.bfr = E;
                    this.FDataSet.EnableControls();
                    this.FDataSet.SetState(Elrevia.Vcl.Db.TDataSetState.dsInactive);
                    this.FDataSet.CloseCursor();
                    throw;
                }
            }
            this.FSaveActive = false;
            this.FDataSet.EnableControls();
        }
        
		[System.ComponentModel.BrowsableAttribute(false)]
        public Elrevia.Vcl.Db.TDataSet DataSet {
            get {
                return this.FDataSet;
            }
        }
        
        /// <summary>
        /// This and the following instance helpers forward to TObjectHelper with this object. The
        /// static helpers below take the factory instance as Self instead.
        /// </summary>
        public void Free() {
            Elrevia.Delphi.System.TObjectHelper.Free(this);
        }
        
        public Elrevia.Delphi.System.DelphiClass ClassType() {
            return Elrevia.Delphi.System.TObjectHelper.ClassType(this);
        }
        
        public static string ClassName(TDataSetDesigner.DataSetDesignerFactory Self) {
            return Elrevia.Delphi.System.TObjectHelper.ClassName(Self);
        }
        
        public static bool ClassNameIs(TDataSetDesigner.DataSetDesignerFactory Self, [System.Runtime.InteropServices.In()] string Name) {
            return Elrevia.Delphi.System.TObjectHelper.ClassNameIs(Self, Name);
        }
        
        public static Elrevia.Delphi.System.DelphiClass ClassParent(TDataSetDesigner.DataSetDesignerFactory Self) {
            return Elrevia.Delphi.System.TObjectHelper.ClassParent(Self);
        }
        
        public static System.Type ClassInfo(TDataSetDesigner.DataSetDesignerFactory Self) {
            return Elrevia.Delphi.System.TObjectHelper.ClassInfo(Self);
        }
        
        public static bool InheritsFrom(TDataSetDesigner.DataSetDesignerFactory Self, Elrevia.Delphi.System.DelphiClass AClass) {
            return Elrevia.Delphi.System.TObjectHelper.InheritsFrom(Self, AClass);
        }
        
        public static System.Reflection.MemberInfo MethodAddress(TDataSetDesigner.DataSetDesignerFactory Self, [System.Runtime.InteropServices.In()] string AName) {
            return Elrevia.Delphi.System.TObjectHelper.MethodAddress(Self, AName);
        }
        
        public static string MethodName(TDataSetDesigner.DataSetDesignerFactory Self, System.Reflection.MemberInfo ACode) {
            return Elrevia.Delphi.System.TObjectHelper.MethodName(Self, ACode);
        }
        
        public object FieldAddress([System.Runtime.InteropServices.In()] string AName) {
            return Elrevia.Delphi.System.TObjectHelper.FieldAddress(this, AName);
        }
        
        public void Dispatch(ref object Message) {
            Elrevia.Delphi.System.TObjectHelper.Dispatch(this, ref Message);
        }
        
        static TDataSetDesigner() {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Db.Unit).TypeHandle);
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        [System.CLSCompliantAttribute(false)]
        public class DataSetDesignerFactory : Elrevia.Delphi.System.DelphiClass {
            
            public static DataSetDesignerFactory DefaultInstance;
            
            public DataSetDesignerFactory() {
                this.FInstanceTypeHandle = typeof(TDataSetDesigner).TypeHandle;
            }
            
            static DataSetDesignerFactory() {
                DefaultInstance = new DataSetDesignerFactory();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TDataSetDesigner).TypeHandle);
            }
            
            public virtual object CreateInstance(Elrevia.Vcl.Db.TDataSet DataSet) {
                return new Elrevia.Vcl.Db.TDataSetDesigner(DataSet);
            }
        }
    }
    
    /// <summary>
    /// Object list of key/value entries searched in insertion order. Whether entries are freed with
    /// the list depends on the AOwnsObjects value passed to the base list.
    /// </summary>
    public class TLookupList : Elrevia.Vcl.Contnrs.TObjectList {
        public TLookupList() {
		}
		
        public TLookupList(bool AOwnsObjects) : 
                base(AOwnsObjects) {
        }
        
        /// <summary>
        /// Wraps the pair in a new TLookupListEntry and stores it through the base single-object
        /// Add. Duplicate keys are kept. ValueOfKey returns the first one, so after Add(1, "a") and
        /// Add(1, "b") a lookup of 1 gives "a".
        /// </summary>
        public void Add([System.Runtime.InteropServices.In()] [Elrevia.Vcl.Variants.Variant()] object AKey, [System.Runtime.InteropServices.In()] [Elrevia.Vcl.Variants.Variant()] object AValue) {
            Elrevia.Vcl.Db.TLookupListEntry Entry = new Elrevia.Vcl.Db.TLookupListEntry(AKey, AValue);
            this.Add(Entry);
        }
        
        [return: Elrevia.Vcl.Variants.Variant()]
        public object ValueOfKey([System.Runtime.InteropServices.In()] [Elrevia.Vcl.Variants.Variant()] object AKey) {
            object Result = Elrevia.Vcl.Variants.Unit.Null();
            if ((Elrevia.Vcl.Variants.Unit.VarIsNull(AKey) == false)) {
                for (int I = 0; (I <= (this.Count - 1)); I++) {
                    if ((Elrevia.Vcl.Variants.VariantHelper.op_Equality(((Elrevia.Vcl.Db.TLookupListEntry)(this[I])).Key, AKey) == true)) {
                        Result = ((Elrevia.Vcl.Db.TLookupListEntry)(this[I])).Value;
                        break;
                    }
                }
            }
            return Result;
        }
        
        static TLookupList() {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Db.Unit).TypeHandle);
        }
        
		[System.Runtime.InteropServices.ComVisibleAttribute(false)]
        [System.CLSCompliantAttribute(false)]
        public class LookupListFactory : Elrevia.Vcl.Contnrs.TObjectList.mb {
            
            public static LookupListFactory DefaultInstance;
            
            public LookupListFactory() {
                this.FInstanceTypeHandle = typeof(TLookupList).TypeHandle;
                this.FClassParent = Elrevia.Vcl.Contnrs.TObjectList.mb.aul;
            }
            
            static LookupListFactory() {
                DefaultInstance = new LookupListFactory();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TLookupList).TypeHandle);
            }
            
            public override object CreateInstance() {
                return new Elrevia.Vcl.Db.TLookupList();
            }
            
            public override object CreateInstance(bool AOwnsObjects) {
                return new Elrevia.Vcl.Db.TLookupList(AOwnsObjects);
            }
        }
    }
    
    /// <summary>
    /// Mutable key/value pair. Changing Key after the entry is added changes which lookups find it,
    /// because ValueOfKey reads keys on every call.
    /// </summary>
    public class TLookupListEntry {
        internal object FKey;
        
        internal object FValue;
        
        public TLookupListEntry([System.Runtime.InteropServices.In()] [Elrevia.Vcl.Variants.Variant()] object AKey, [System.Runtime.InteropServices.In()] [Elrevia.Vcl.Variants.Variant()] object AValue) {
            this.FKey = AKey;
            this.FValue = AValue;
        }
        
		[System.ComponentModel.BrowsableAttribute(false)]
        public object Key {
            [return: Elrevia.Vcl.Variants.Variant()]
            get {
                return this.FKey;
            }
            [param: Elrevia.Vcl.Variants.Variant()]
            set {
                this.FKey = value;
            }
        }
        
		[System.ComponentModel.BrowsableAttribute(false)]
        public object Value {
            [return: Elrevia.Vcl.Variants.Variant()]
            get {
                return this.FValue;
            }
            [param: Elrevia.Vcl.Variants.Variant()]
            set {
                this.FValue = value;
            }
        }
        
        /// <summary>
        /// These helpers forward to TObjectHelper in the same way as the matching members of
        /// TDataSetDesigner.
        /// </summary>
        public void Free() {
            Elrevia.Delphi.System.TObjectHelper.Free(this);
        }
        
        public Elrevia.Delphi.System.DelphiClass ClassType() {
            return Elrevia.Delphi.System.TObjectHelper.ClassType(this);
        }
        
        public static string ClassName(TLookupListEntry.LookupListEntryFactory Self) {
            return Elrevia.Delphi.System.TObjectHelper.ClassName(Self);
        }
        
        public static bool ClassNameIs(TLookupListEntry.LookupListEntryFactory Self, [System.Runtime.InteropServices.In()] string Name) {
            return Elrevia.Delphi.System.TObjectHelper.ClassNameIs(Self, Name);
        }
        
        public static Elrevia.Delphi.System.DelphiClass ClassParent(TLookupListEntry.LookupListEntryFactory Self) {
            return Elrevia.Delphi.System.TObjectHelper.ClassParent(Self);
        }
        
        public static System.Type ClassInfo(TLookupListEntry.LookupListEntryFactory Self) {
            return Elrevia.Delphi.System.TObjectHelper.ClassInfo(Self);
        }
        
        public static bool InheritsFrom(TLookupListEntry.LookupListEntryFactory Self, Elrevia.Delphi.System.DelphiClass AClass) {
            return Elrevia.Delphi.System.TObjectHelper.InheritsFrom(Self, AClass);
        }
        
        public static System.Reflection.MemberInfo MethodAddress(TLookupListEntry.LookupListEntryFactory Self, [System.Runtime.InteropServices.In()] string AName) {
            return Elrevia.Delphi.System.TObjectHelper.MethodAddress(Self, AName);
        }
        
        public static string MethodName(TLookupListEntry.LookupListEntryFactory Self, System.Reflection.MemberInfo ACode) {
            return Elrevia.Delphi.System.TObjectHelper.MethodName(Self, ACode);
        }
        
        public object FieldAddress([System.Runtime.InteropServices.In()] string AName) {
            return Elrevia.Delphi.System.TObjectHelper.FieldAddress(this, AName);
        }
        
        public void Dispatch(ref object Message) {
            Elrevia.Delphi.System.TObjectHelper.Dispatch(this, ref Message);
        }
        
        static TLookupListEntry() {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Db.Unit).TypeHandle);
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        [System.CLSCompliantAttribute(false)]
        public class LookupListEntryFactory : Elrevia.Delphi.System.DelphiClass {
            
            public static LookupListEntryFactory DefaultInstance;
            
            public LookupListEntryFactory() {
                this.FInstanceTypeHandle = typeof(TLookupListEntry).TypeHandle;
            }
            
            static LookupListEntryFactory() {
                DefaultInstance = new LookupListEntryFactory();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TLookupListEntry).TypeHandle);
            }
            
            public virtual object CreateInstance([System.Runtime.InteropServices.In()] [Elrevia.Vcl.Variants.Variant()] object AKey, [System.Runtime.InteropServices.In()] [Elrevia.Vcl.Variants.Variant()] object AValue) {
                return new Elrevia.Vcl.Db.TLookupListEntry(AKey, AValue);
            }
        }
    }
}
