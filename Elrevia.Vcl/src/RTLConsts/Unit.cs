/*
 * Defines resource-key constants for runtime library messages and runs this unit's static setup.
 * Each constant is marked with TResourceKeyString and holds a key rather than message text: the
 * namespace, a colon, and the constant's own name. The static constructor first forces the Delphi
 * System unit's class constructor and then calls InitializeRtlConsts.
 */
namespace Elrevia.Vcl.RTLConsts {
    public class Unit {
        /// <summary>
        /// These are const fields, so C# copies each key string into every compiled caller; if a
        /// value changes, callers keep the old key until they are rebuilt.
        /// </summary>
        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SAncestorNotFound = "Elrevia.Vcl.RTLConsts:SAncestorNotFound";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SAssignError = "Elrevia.Vcl.RTLConsts:SAssignError";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SBitsIndexError = "Elrevia.Vcl.RTLConsts:SBitsIndexError";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SCheckSynchronizeError = "Elrevia.Vcl.RTLConsts:SCheckSynchronizeError";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SClassNotFound = "Elrevia.Vcl.RTLConsts:SClassNotFound";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SDuplicateClass = "Elrevia.Vcl.RTLConsts:SDuplicateClass";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SDuplicateItem = "Elrevia.Vcl.RTLConsts:SDuplicateItem";

        /// <summary>
        /// Each key repeats its constant's name after the colon, so SDuplicateName holds
        /// "Elrevia.Vcl.RTLConsts:SDuplicateName". Renaming a constant does not change its key
        /// unless the string is edited as well.
        /// </summary>
        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SDuplicateName = "Elrevia.Vcl.RTLConsts:SDuplicateName";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SDuplicateString = "Elrevia.Vcl.RTLConsts:SDuplicateString";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SInvalidImage = "Elrevia.Vcl.RTLConsts:SInvalidImage";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SInvalidName = "Elrevia.Vcl.RTLConsts:SInvalidName";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SInvalidProperty = "Elrevia.Vcl.RTLConsts:SInvalidProperty";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SInvalidPropertyPath = "Elrevia.Vcl.RTLConsts:SInvalidPropertyPath";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SInvalidPropertyType = "Elrevia.Vcl.RTLConsts:SInvalidPropertyType";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SInvalidPropertyValue = "Elrevia.Vcl.RTLConsts:SInvalidPropertyValue";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SInvalidMethodPropertyDelegate = "Elrevia.Vcl.RTLConsts:SInvalidMethodPropertyDelegate";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SInvalidMethodPropertyAccessor = "Elrevia.Vcl.RTLConsts:SInvalidMethodPropertyAccessor";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SInvalidRegType = "Elrevia.Vcl.RTLConsts:SInvalidRegType";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SListCapacityError = "Elrevia.Vcl.RTLConsts:SListCapacityError";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SListCountError = "Elrevia.Vcl.RTLConsts:SListCountError";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SListIndexError = "Elrevia.Vcl.RTLConsts:SListIndexError";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SPropertyException = "Elrevia.Vcl.RTLConsts:SPropertyException";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SReadError = "Elrevia.Vcl.RTLConsts:SReadError";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SReadOnlyProperty = "Elrevia.Vcl.RTLConsts:SReadOnlyProperty";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SRegCreateFailed = "Elrevia.Vcl.RTLConsts:SRegCreateFailed";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SRegGetDataFailed = "Elrevia.Vcl.RTLConsts:SRegGetDataFailed";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SRegSetDataFailed = "Elrevia.Vcl.RTLConsts:SRegSetDataFailed";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SResNotFound = "Elrevia.Vcl.RTLConsts:SResNotFound";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SSortedListError = "Elrevia.Vcl.RTLConsts:SSortedListError";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SUnknownGroup = "Elrevia.Vcl.RTLConsts:SUnknownGroup";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SUnknownProperty = "Elrevia.Vcl.RTLConsts:SUnknownProperty";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SWriteError = "Elrevia.Vcl.RTLConsts:SWriteError";

        /// <summary>
        /// The h-prefixed names follow the same key pattern as the S-prefixed ones, with the prefix
        /// kept in both places, so hNoTopics holds "Elrevia.Vcl.RTLConsts:hNoTopics".
        /// </summary>
        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string hNoTopics = "Elrevia.Vcl.RTLConsts:hNoTopics";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string hNoContext = "Elrevia.Vcl.RTLConsts:hNoContext";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string hNoContextFound = "Elrevia.Vcl.RTLConsts:hNoContextFound";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string hNothingFound = "Elrevia.Vcl.RTLConsts:hNothingFound";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string hNoTableOfContents = "Elrevia.Vcl.RTLConsts:hNoTableOfContents";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SUnknownEnumName = "Elrevia.Vcl.RTLConsts:SUnknownEnumName";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SUnknownEnumValue = "Elrevia.Vcl.RTLConsts:SUnknownEnumValue";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SInvalidTypeInfoType = "Elrevia.Vcl.RTLConsts:SInvalidTypeInfoType";

        [global::Elrevia.Delphi.System.TResourceKeyString()]
        public const string SNoConstructorFound = "Elrevia.Vcl.RTLConsts:SNoConstructorFound";

        /// <summary>
        /// The System unit's class constructor runs before InitializeRtlConsts, so its setup is
        /// already complete by then; RunClassConstructor has no further effect if that constructor
        /// has already run.
        /// </summary>
        static Unit() {
            global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Elrevia.Delphi.System.Unit).TypeHandle);
            InitializeRtlConsts();
        }
        /// <summary>
        /// InitializeRtlConsts is public, so callers can invoke it directly as well as through the
        /// static constructor. A direct call also triggers the class constructor first, and that
        /// constructor calls this method again; with an empty body, both calls have no further
        /// effect.
        /// </summary>
        public static void InitializeRtlConsts() {
        }
    }
}
