/*
 * Wraps a getter method and an optional setter method as a PropertyInfo, so reflection-based
 * readers can treat a get_X/set_X pair as one property. Find looks the pair up by name on a type
 * and its bases. The overrides then answer each PropertyInfo question from the two stored methods.
 * The getter supplies the type, the declaring type and the attributes.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace Elrevia.Vcl.Classes
{
    /// <summary>
    /// A published property that a class declares as a public get_X/set_X method pair rather than
    /// as a C# property (the controls publish Caption, Color, Font and their events so). TReader
    /// reads it as it reads a property.
    /// </summary>
    internal sealed class TMethodPairProperty : PropertyInfo
    {
        readonly MethodInfo FGetter, FSetter;
        readonly string FName;

        TMethodPairProperty(string AName, MethodInfo AGetter, MethodInfo ASetter) { FName = AName; FGetter = AGetter; FSetter = ASetter; }

        /// <summary>The pair for the name (any letter case), the most derived declaration first; null when there is none.</summary>
        internal static PropertyInfo Find(Type AType, string Name)
        {
            // The outer loop walks up from AType through its bases but looks only at the methods
            // each type declares itself, so the first getter found is the most derived one. A C#
            // property's own get_ accessor is also a public instance method, so it matches here
            // too.
            for (Type T = AType; T != null; T = T.BaseType)
                foreach (MethodInfo G in T.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (G.GetParameters().Length != 0 || G.ReturnType == typeof(void) || !string.Equals(G.Name, "get_" + Name, StringComparison.OrdinalIgnoreCase)) continue;
                    MethodInfo S = null;
                    // The setter is searched across all of AType's public instance methods,
                    // inherited ones included. It must take exactly one parameter of the getter's
                    // return type. A later candidate replaces S only when it is declared in a
                    // subclass of S's type, so the most derived set_ wins.
                    foreach (MethodInfo M in AType.GetMethods(BindingFlags.Instance | BindingFlags.Public))
                        if (string.Equals(M.Name, "set_" + Name, StringComparison.OrdinalIgnoreCase) && M.GetParameters().Length == 1
                            && M.GetParameters()[0].ParameterType == G.ReturnType && (S == null || M.DeclaringType.IsSubclassOf(S.DeclaringType)))
                            S = M;
                    // The name is the getter's declared name without its four-letter "get_"
                    // prefix, so it keeps the declared letter case rather than the case asked for.
                    return new TMethodPairProperty(G.Name.Substring(4), G, S);
                }
            return null;
        }

        public override string Name => FName;
        public override Type DeclaringType => FGetter.DeclaringType;
        public override Type ReflectedType => FGetter.ReflectedType;
        public override Type PropertyType => FGetter.ReturnType;
        public override PropertyAttributes Attributes => PropertyAttributes.None;
        public override bool CanRead => true;
        public override bool CanWrite => FSetter != null;
        public override MethodInfo[] GetAccessors(bool nonPublic) => FSetter == null ? new[] { FGetter } : new[] { FGetter, FSetter };
        public override MethodInfo GetGetMethod(bool nonPublic) => FGetter;
        public override MethodInfo GetSetMethod(bool nonPublic) => FSetter;
        public override ParameterInfo[] GetIndexParameters() => new ParameterInfo[0];
        /// <summary>
        /// Index arguments are ignored and the getter is called with no arguments; Find only
        /// accepts getters without parameters.
        /// </summary>
        public override object GetValue(object obj, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture) => FGetter.Invoke(obj, invokeAttr, binder, null, culture);
        public override void SetValue(object obj, object value, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture) => FSetter.Invoke(obj, invokeAttr, binder, new[] { value }, culture);
        /// <summary>
        /// Attributes come only from the getter, so attributes placed on the setter are not seen.
        /// </summary>
        public override object[] GetCustomAttributes(bool inherit) => FGetter.GetCustomAttributes(inherit);
        public override object[] GetCustomAttributes(Type attributeType, bool inherit) => FGetter.GetCustomAttributes(attributeType, inherit);
        public override bool IsDefined(Type attributeType, bool inherit) => FGetter.IsDefined(attributeType, inherit);
    }
}
