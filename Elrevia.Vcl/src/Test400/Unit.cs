/*
 * Starts the test program: it initializes the shared Application and creates the main form through
 * its class factory. It stores the form in Test400Main.Unit.Test400Form and then runs the message
 * loop.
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
using WinBase = System.Object;

namespace Test400
{
    public class Unit
    {
        /// <summary>
        /// STAThread puts the thread in a single-threaded COM apartment, and it takes effect only
        /// when this method is the process entry point.
        /// </summary>
        [STAThreadAttribute]
        public static void Test400()
        {
            Elrevia.Vcl.Forms.Unit.Application.Initialize();
            Elrevia.Vcl.Forms.TApplication Application = Elrevia.Vcl.Forms.Unit.Application;
            // CreateForm fills a ref object, so the static field goes through an object local and
            // is read back with as; a result of another type leaves the field null.
            object Form = Test400Main.Unit.Test400Form;
            Application.CreateForm(Test400Main.TTest400Form.FormClassFactory.Instance, ref Form);
            Test400Main.Unit.Test400Form = Form as Test400Main.TTest400Form;
            Elrevia.Vcl.Forms.Unit.Application.Run();
        }
    }
}
