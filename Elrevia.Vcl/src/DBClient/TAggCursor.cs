/*
 * Holds a cursor wrapper and an integer aggregate handle, and passes its Delphi-style object
 * members (freeing, class and parent lookup, method and field lookup, message dispatch) on to
 * TObjectHelper. The nested TAggCursorClass metaclass creates its Metaclass instance in its static
 * constructor and then forces TAggCursor's static constructor, which in turn forces Unit's.
 * CreateInstance builds an instance with the parameterless constructor.
 */
namespace Elrevia.Vcl.DBClient;

using global::System.Reflection;
using global::System.Runtime.CompilerServices;
using global::System.Runtime.InteropServices;
using Elrevia.Delphi.System;

public class TAggCursor
{
    internal TCursorWrapper FDSCursor;

    internal int FHAggregate;

    public void Free() => TObjectHelper.Free(this);

    public DelphiClass ClassType() => TObjectHelper.ClassType(this);

    public static string ClassName(TAggCursorClass Self) => TObjectHelper.ClassName(Self);

    public static bool ClassNameIs(TAggCursorClass Self, [In] string Name) => TObjectHelper.ClassNameIs(Self, Name);

    public static DelphiClass ClassParent(TAggCursorClass Self) => TObjectHelper.ClassParent(Self);

    public static global::System.Type ClassInfo(TAggCursorClass Self) => TObjectHelper.ClassInfo(Self);

    public static bool InheritsFrom(TAggCursorClass Self, DelphiClass AClass) => TObjectHelper.InheritsFrom(Self, AClass);

    public static MemberInfo MethodAddress(TAggCursorClass Self, [In] string AName) =>
        TObjectHelper.MethodAddress(Self, AName);

    public static string MethodName(TAggCursorClass Self, MemberInfo ACode) => TObjectHelper.MethodName(Self, ACode);

    public object FieldAddress([In] string AName) => TObjectHelper.FieldAddress(this, AName);

    public void Dispatch(ref object Message) => TObjectHelper.Dispatch(this, ref Message);

    /// <summary>
    /// Forces Unit's type initializer to run before TAggCursor's static members are first used.
    /// </summary>
    static TAggCursor() => RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);

    [global::System.CLSCompliant(false)]
    [ComVisible(false)]
    public class TAggCursorClass : DelphiClass
    {
        public static TAggCursorClass Metaclass;

        /// <summary>
        /// Each metaclass instance records TAggCursor's type handle as the type it describes.
        /// </summary>
        public TAggCursorClass() => FInstanceTypeHandle = typeof(TAggCursor).TypeHandle;

        static TAggCursorClass()
        {
            // Metaclass is assigned before TAggCursor's type initializer is forced, so it is
            // already set when that initializer runs.
            Metaclass = new TAggCursorClass();
            RuntimeHelpers.RunClassConstructor(typeof(TAggCursor).TypeHandle);
        }

        public virtual object CreateInstance() => new TAggCursor();
    }
}
