using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Elrevia.Delphi.System
{
    /// <summary>
    /// A class reference. Classes keep a nested subclass of this with one static instance that
    /// names the class in FInstanceTypeHandle and its parent's reference in FClassParent; for a
    /// plain CLR type one is built on demand. Of(type) always hands back the same reference.
    /// </summary>
    public class DelphiClass
    {
        public RuntimeTypeHandle FInstanceTypeHandle;
        public DelphiClass FClassParent;

        static readonly Dictionary<global::System.Type, DelphiClass> Registry = new Dictionary<global::System.Type, DelphiClass>();

        public global::System.Type InstanceType => global::System.Type.GetTypeFromHandle(FInstanceTypeHandle);

        public static DelphiClass Of(global::System.Type AType)
        {
            if (AType == null) return null;
            lock (Registry)
                if (Registry.TryGetValue(AType, out DelphiClass Found)) return Found;
            DelphiClass Result = FindDeclared(AType) ?? new DelphiClass { FInstanceTypeHandle = AType.TypeHandle };
            lock (Registry)
            {
                if (Registry.TryGetValue(AType, out DelphiClass Found)) return Found;
                Registry[AType] = Result;
            }
            return Result;
        }

        /// <summary>
        /// The static instance of a metaclass nested in the type that stands for exactly that type.
        /// </summary>
        static DelphiClass FindDeclared(global::System.Type AType)
        {
            foreach (global::System.Type Nested in AType.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!typeof(DelphiClass).IsAssignableFrom(Nested) || Nested.ContainsGenericParameters) continue;
                RuntimeHelpers.RunClassConstructor(Nested.TypeHandle);
                foreach (FieldInfo F in Nested.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (typeof(DelphiClass).IsAssignableFrom(F.FieldType) && F.GetValue(null) is DelphiClass C
                        && C.GetType() == Nested && C.FInstanceTypeHandle.Value != IntPtr.Zero && C.InstanceType == AType)
                        return C;
            }
            return null;
        }

        /// <summary>
        /// Makes an instance; metaclasses override this with their own constructor call.
        /// </summary>
        public virtual object CreateInstance()
        {
            return Activator.CreateInstance(InstanceType, true);
        }

        public override string ToString() => InstanceType.Name;
    }

    /// <summary>
    /// Base of the class helpers; FInstance is the object the helper works on.
    /// </summary>
    public class TClassHelperBase
    {
        public object FInstance;
    }

    /// <summary>
    /// A method pointer: the code and the object it is bound to.
    /// </summary>
    public struct TMethod
    {
        public MemberInfo Code;
        public object Data;
    }

    /// <summary>
    /// TObject's methods for any object, reached through its class reference.
    /// </summary>
    public static class TObjectHelper
    {
        /// <summary>
        /// Calls the object's Dispose when it has one; null is ignored.
        /// </summary>
        public static void Free(object Self)
        {
            if (Self is IDisposable D) D.Dispose();
        }

        public static DelphiClass ClassType(object Self) => Self == null ? null : DelphiClass.Of(Self.GetType());

        public static string ClassName(DelphiClass Self) => Self?.InstanceType.Name;

        public static bool ClassNameIs(DelphiClass Self, string Name) => Self != null && string.Equals(Self.InstanceType.Name, Name, StringComparison.OrdinalIgnoreCase);

        public static DelphiClass ClassParent(DelphiClass Self)
        {
            if (Self == null) return null;
            if (Self.FClassParent == null)
            {
                global::System.Type Base = Self.InstanceType.BaseType;
                if (Base != null) Self.FClassParent = DelphiClass.Of(Base);
            }
            return Self.FClassParent;
        }

        public static global::System.Type ClassInfo(DelphiClass Self) => Self?.InstanceType;

        public static bool InheritsFrom(DelphiClass Self, DelphiClass AClass) => Self != null && AClass != null && AClass.InstanceType.IsAssignableFrom(Self.InstanceType);

        const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase;

        public static MemberInfo MethodAddress(DelphiClass Self, string AName)
        {
            if (Self == null || string.IsNullOrEmpty(AName)) return null;
            for (global::System.Type T = Self.InstanceType; T != null; T = T.BaseType)
                foreach (MethodInfo M in T.GetMethods(AllInstance | BindingFlags.DeclaredOnly))
                    if (string.Equals(M.Name, AName, StringComparison.OrdinalIgnoreCase)) return M;
            return null;
        }

        public static string MethodName(DelphiClass Self, MemberInfo ACode) => ACode?.Name ?? "";

        /// <summary>
        /// The value of the named field (case-insensitive) of the object, or null.
        /// </summary>
        public static object FieldAddress(object Self, string AName)
        {
            if (Self == null || string.IsNullOrEmpty(AName)) return null;
            for (global::System.Type T = Self.GetType(); T != null; T = T.BaseType)
            {
                FieldInfo F = T.GetField(AName, AllInstance | BindingFlags.DeclaredOnly);
                if (F != null) return F.GetValue(Self);
            }
            return null;
        }

        //-- message dispatch --------------------------------------------------------------------

        static Dictionary<string, long> MessageNumbers;
        static readonly Dictionary<global::System.Type, Dictionary<long, MethodInfo>> Handlers = new Dictionary<global::System.Type, Dictionary<long, MethodInfo>>();

        /// <summary>
        /// Message numbers by name without underscores (WM_LBUTTONDOWN as WMLBUTTONDOWN), from the
        /// integer constants of the loaded Elrevia assemblies.
        /// </summary>
        static Dictionary<string, long> GetMessageNumbers()
        {
            Dictionary<string, long> Result = new Dictionary<string, long>();
            foreach (Assembly Asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!Asm.GetName().Name.StartsWith("Elrevia", StringComparison.Ordinal)) continue;
                global::System.Type[] Types;
                try { Types = Asm.GetTypes(); } catch (ReflectionTypeLoadException E) { Types = E.Types; }
                foreach (global::System.Type T in Types)
                {
                    if (T == null || (T.Name != "Unit" && T.Name != "Const")) continue;
                    foreach (FieldInfo F in T.GetFields(BindingFlags.Static | BindingFlags.Public))
                    {
                        if (!F.IsLiteral || F.Name.IndexOf('_') <= 0 || F.Name.ToUpperInvariant() != F.Name) continue;
                        object V = F.GetRawConstantValue();
                        if (!(V is int || V is uint || V is short || V is ushort)) continue;
                        string Key = F.Name.Replace("_", "");
                        if (!Result.ContainsKey(Key)) Result[Key] = Convert.ToInt64(V);
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// The class's message handlers by message number: methods of one by-reference parameter
        /// whose name is a message constant without its underscores (WMLButtonDown for
        /// WM_LBUTTONDOWN). The most derived declaration wins.
        /// </summary>
        static Dictionary<long, MethodInfo> GetHandlers(global::System.Type AType)
        {
            lock (Handlers)
            {
                if (Handlers.TryGetValue(AType, out Dictionary<long, MethodInfo> Result)) return Result;
                if (MessageNumbers == null) MessageNumbers = GetMessageNumbers();
                Result = new Dictionary<long, MethodInfo>();
                for (global::System.Type T = AType; T != null; T = T.BaseType)
                    foreach (MethodInfo M in T.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        ParameterInfo[] P = M.GetParameters();
                        if (P.Length != 1 || !P[0].ParameterType.IsByRef) continue;
                        if (MessageNumbers.TryGetValue(M.Name.ToUpperInvariant(), out long Msg) && !Result.ContainsKey(Msg))
                            Result[Msg] = M;
                    }
                Handlers[AType] = Result;
                return Result;
            }
        }

        static long GetMsg(object Message)
        {
            if (Message == null) return -1;
            global::System.Type T = Message.GetType();
            FieldInfo F = T.GetField("Msg", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            object V = F != null ? F.GetValue(Message) : T.GetProperty("Msg", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(Message);
            return V == null ? -1 : Convert.ToInt64(V);
        }

        /// <summary>
        /// Calls the object's handler for the message's number, converting the message to the
        /// handler's parameter type (through a constructor taking the message) when they differ;
        /// with no handler, the object's DefaultHandler gets it.
        /// </summary>
        public static void Dispatch(object Self, ref object Message)
        {
            if (Self == null) return;
            long Msg = GetMsg(Message);
            if (Msg >= 0 && GetHandlers(Self.GetType()).TryGetValue(Msg, out MethodInfo Handler))
            {
                global::System.Type PType = Handler.GetParameters()[0].ParameterType.GetElementType();
                object Arg = Message;
                if (Arg != null && !PType.IsInstanceOfType(Arg))
                {
                    ConstructorInfo C = PType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { Arg.GetType() }, null);
                    if (C == null)
                        foreach (ConstructorInfo Ctor in PType.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        {
                            ParameterInfo[] CP = Ctor.GetParameters();
                            if (CP.Length == 1 && CP[0].ParameterType.IsInstanceOfType(Arg)) { C = Ctor; break; }
                        }
                    if (C != null) Arg = C.Invoke(new[] { Arg });
                }
                object[] Args = { Arg };
                try { Handler.Invoke(Self, Args); }
                catch (TargetInvocationException E) when (E.InnerException != null)
                {
                    global::System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(E.InnerException).Throw();
                }
                // The handler's own message object comes back when it is of the caller's type.
                if (Message == null || (Args[0] != null && Message.GetType().IsInstanceOfType(Args[0]))) Message = Args[0];
                return;
            }
            MethodInfo Default = Self.GetType().GetMethod("DefaultHandler", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(object).MakeByRefType() }, null);
            if (Default != null)
            {
                object[] Args = { Message };
                try { Default.Invoke(Self, Args); }
                catch (TargetInvocationException E) when (E.InnerException != null)
                {
                    global::System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(E.InnerException).Throw();
                }
                Message = Args[0];
            }
        }
    }
}
