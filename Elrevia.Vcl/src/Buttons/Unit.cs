/*
 * Holds lookup tables for bitmap buttons: eleven resource names, eleven modal results and one
 * glyph slot for each button kind, plus a glyph cache reference, a button counter and two
 * two-entry style arrays. The static constructor fills these tables first, then forces the class
 * constructors of the units this code depends on to run in the listed order, and last calls
 * InitGlyphs so every glyph slot starts empty.
 */
namespace Elrevia.Vcl.Buttons
{
    using Elrevia.Delphi;
    using Elrevia.Delphi.System;
    using Elrevia.Vcl;
    using Elrevia.Vcl.Classes;
    using Elrevia.Vcl.Controls;
    using Elrevia.Vcl.Forms;
    using Elrevia.Vcl.Graphics;
    using Elrevia.Vcl.Menus;
    using Elrevia.Vcl.Messages;
    using Elrevia.Vcl.StdCtrls;
    using Elrevia.Vcl.SysUtils;
    using Elrevia.Vcl.Windows;
    using System.Runtime.CompilerServices;

    public class Unit
    {
        internal static string[] BitBtnResNames;

        internal static TModalResult[] BitBtnModalResults;

        internal static TBitmap[] BitBtnGlyphs;

        internal static TGlyphCache GlyphCache;

        internal static int ButtonCount;

        internal static readonly int[] DownStyles;

        internal static readonly int[] FillStyles;

        static Unit()
        {
            // The first name is empty, so that position has no resource to load, while the other
            // ten each name one resource.
            string[]  TempArray95 = new string[] { "", "BBOK", "BBCANCEL", "BBHELP", "BBYES", "BBNO", "BBCLOSE", "BBABORT", "BBRETRY", "BBIGNORE", "BBALL" };
            BitBtnResNames = ((string[]) TempArray95.Clone());
            // Eleven results, one per resource name above; several positions share result 0.
            TModalResult[]  TempArray96 = new TModalResult[] { (TModalResult) 0, (TModalResult) 1, (TModalResult) 2, (TModalResult) 0, (TModalResult) 6, (TModalResult) 7, (TModalResult) 0, (TModalResult) 3, (TModalResult) 4, (TModalResult) 5, (TModalResult) 8 };
            BitBtnModalResults = ((TModalResult[]) TempArray96.Clone());
            // Sized from the last kind's value plus one, so casting any kind from bkCustom through
            // bkAll to int gives a valid slot.
            BitBtnGlyphs = new TBitmap[(int) TBitBtnKind.bkAll + 1];
            GlyphCache = null;
            ButtonCount = 0;
            int[]  TempArray97 = new int[] { 4, 2 };
            DownStyles = ((int[]) TempArray97.Clone());
            int[]  TempArray98 = new int[] { 2048, 0 };
            FillStyles = ((int[]) TempArray98.Clone());
            // RunClassConstructor runs each type's static constructor only if it has not run yet,
            // so these units are set up before InitGlyphs runs.
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.System.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Windows.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Messages.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Classes.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Controls.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Forms.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Graphics.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.StdCtrls.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.ExtCtrls.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.CommCtrl.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.ActnList.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Menus.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.SysUtils.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Types.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Themes.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.ImgList.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Consts.Unit).TypeHandle);
            InitGlyphs();
        }

        /// <summary>
        /// The loop tests the kind before incrementing it, so bkAll's own slot is cleared before it
        /// stops; with bkAll, the slot is set to null, the test finds kind equal to bkAll, and the
        /// loop ends. A pre-tested while loop would skip that last slot.
        /// </summary>
        internal static void InitBitBtnGlyphs()
        {
            TBitBtnKind  kind = TBitBtnKind.bkCustom;
            do
            {
                BitBtnGlyphs[(int) (kind)] = null;
            }
            while ((kind++) != TBitBtnKind.bkAll);
        }

        public static  void InitGlyphs()
        {
            InitBitBtnGlyphs();
        }
    }
}
