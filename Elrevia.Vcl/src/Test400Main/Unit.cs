/*
 * Holds the global main-form reference and an initializer hook that the static constructor calls.
 */
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Buttons;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DBClient;
using Elrevia.Vcl.DBCtrls;
using Elrevia.Vcl.DBGrids;
using Elrevia.Vcl.DBXpress;
using Elrevia.Vcl.Dialogs;
using Elrevia.Vcl.ExtCtrls;
using Elrevia.Vcl.FMTBcd;
using Elrevia.Vcl.Forms;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Grids;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.Provider;
using Elrevia.Vcl.SqlExpr;
using Elrevia.Vcl.StdCtrls;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Variants;
using Elrevia.Vcl.Windows;
using System;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using Microsoft.Win32;
using System.Security;
using System.Security.Cryptography;
using System.Diagnostics.CodeAnalysis;
using static Elrevia.Vcl.DBClient.Unit;
using WinBase = System.Object;

namespace Test400Main
{
    public class Unit
    {
        /// <summary>
        /// Assigned by Test400.Unit.Test400 right after Application.CreateForm, and null before
        /// that.
        /// </summary>
        public static TTest400Form Test400Form;
        /// <summary>
        /// Runs once, before the first access to any static member of Unit, and calls Test400Main,
        /// whose body is empty.
        /// </summary>
        static Unit()
        {
            Unit.Test400Main();
        }
        public static void Test400Main()
        {
        }
    }
}
