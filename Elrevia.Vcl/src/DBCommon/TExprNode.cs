/*
 * Describes one node of an expression structure through public fields, with no behaviour of its
 * own beyond the object-model helpers that forward to TObjectHelper. FLeft and FRight give each
 * node two child links, forming a tree. FNext chains nodes in a separate list. FArgs holds a
 * further list of operands. Kind, operator, scope, data type and size describe the node, while
 * FData carries its value as an untyped object. The nested metaclass builds blank nodes, and the
 * static constructors chain so that the Unit setup runs first.
 */
namespace Elrevia.Vcl.DBCommon {
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;
    using Elrevia.Delphi;
    using Elrevia.Delphi.System;
    using Elrevia.Vcl;
    using Elrevia.Vcl.SysUtils;
    using Elrevia.Vcl.Classes;
    using Elrevia.Vcl.Db;

    /// <summary>
    /// TExprNode.
    /// </summary>
    public class TExprNode {

        [CLSCompliant(false)]
        [ComVisible(false)]
        public class ExprNodeMetaclass : DelphiClass {

            public ExprNodeMetaclass() {
                // Points the metaclass at TExprNode so the static helpers that take it report this
                // class.
                FInstanceTypeHandle = typeof(TExprNode).TypeHandle;
            }
            public static ExprNodeMetaclass ExprNodeMetaclassInstance;

            static ExprNodeMetaclass() {
                ExprNodeMetaclassInstance = new ExprNodeMetaclass();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(
                    typeof(TExprNode).TypeHandle
                );
            }
            public virtual object CreateInstance() {
                // Every reference field of the returned node starts null, and FPartial starts
                // false and FDataSize zero, so callers fill in whatever the node's kind needs.
                return new TExprNode();
            }
        }

        /// <summary>
        /// A second link apart from FLeft and FRight, so a node can sit in a chain and in a tree at
        /// the same time.
        /// </summary>
        public TExprNode FNext;
        public TExprNodeKind FKind;
        public bool FPartial;
        public TCANOperator FOperator;
        /// <summary>
        /// Typed as object, so code reading it must cast according to FKind or FDataType.
        /// </summary>
        public object FData;
        public TExprNode FLeft;
        public TExprNode FRight;
        public TFieldType FDataType;
        public int FDataSize;
        /// <summary>
        /// Starts null on a new node, so code that walks it must check for null or create the list
        /// first.
        /// </summary>
        public TList FArgs;
        public TExprScopeKind FScopeKind;

        static TExprNode() {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        #region Methods

        public void Free() {
            TObjectHelper.Free(this);
        }

        public DelphiClass ClassType() {
            return TObjectHelper.ClassType(this);
        }

        public static string ClassName(TExprNode.ExprNodeMetaclass Self) {
            return TObjectHelper.ClassName(Self);
        }

        public static bool ClassNameIs(TExprNode.ExprNodeMetaclass Self, [In] string Name) {
            return TObjectHelper.ClassNameIs(Self, Name);
        }

        public static DelphiClass ClassParent(TExprNode.ExprNodeMetaclass Self) {
            return TObjectHelper.ClassParent(Self);
        }

        public static Type ClassInfo(TExprNode.ExprNodeMetaclass Self) {
            return TObjectHelper.ClassInfo(Self);
        }

        public static bool InheritsFrom(TExprNode.ExprNodeMetaclass Self, DelphiClass AClass) {
            return TObjectHelper.InheritsFrom(Self, AClass);
        }

        public static System.Reflection.MemberInfo MethodAddress(TExprNode.ExprNodeMetaclass Self, [In] string AName) {
            return TObjectHelper.MethodAddress(Self, AName);
        }

        public static string MethodName(TExprNode.ExprNodeMetaclass Self, System.Reflection.MemberInfo ACode) {
            return TObjectHelper.MethodName(Self, ACode);
        }

        public object FieldAddress([In] string AName) {
            return TObjectHelper.FieldAddress(this, AName);
        }

        public void Dispatch(ref object Message) {
            TObjectHelper.Dispatch(this, ref Message);
        }

        #endregion
    }
}
