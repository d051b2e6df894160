/*
 * Declares the callback delegates and the list-state enum for action lists: enumerating and
 * registering action classes by category, building an action from a class reference, and events
 * whose ref parameters let a handler report back to its caller.
 */
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.ComCtrls;
using Elrevia.Vcl.Consts;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.Windows;
using static Elrevia.Delphi.System.Unit;
using System;
using System.ComponentModel;

namespace Elrevia.Vcl.ActnList
{
    public delegate void EnumActionsCallback(
    TEnumActionProc Proc, 
    object Info);
    public delegate TBasicAction ActionFactoryHandler(
    Component AOwner, 
    TBasicAction.fy ActionClass);
    public delegate void CategoryRegistrationHandler(
    string CategoryName, 
    TBasicAction.fy[] AClasses, 
    Elrevia.Delphi.System.DelphiClass Resource);
    public delegate void ActionClassesHandler(TBasicAction.fy[] AClasses);
    public enum TActionListState : byte { asNormal = 0, asSuspended = 1, asSuspendedEnabled = 2 }
    /// <summary>
    /// Handled is passed by ref, so the caller sees any value the handler assigns.
    /// </summary>
    public delegate void TActionEvent(
    TBasicAction Action, 
    ref bool Handled);
    public delegate void TEnumActionProc(string Category, TBasicAction.fy ActionClass, object Info);
    /// <summary>
    /// Both parameters are by ref, so a handler may rewrite the hint text or change CanShow.
    /// </summary>
    public delegate void THintEvent(
    ref string HintStr, 
    ref bool CanShow);
}
