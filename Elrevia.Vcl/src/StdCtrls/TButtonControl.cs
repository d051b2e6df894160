using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Messages;

namespace Elrevia.Vcl.StdCtrls
{
    /// <summary>
    /// Base of the push buttons and check boxes: Checked goes through GetChecked/SetChecked, and
    /// ClicksDisabled lets a descendant change its state without firing Click.
    /// </summary>
    public class TButtonControl : TWinControl
    {
        internal bool FClicksDisabled;

        static TButtonControl()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public TButtonControl(Component AOwner) : base(AOwner) { }

        protected internal bool ClicksDisabled { get { return FClicksDisabled; } set { FClicksDisabled = value; } }

        protected internal virtual bool GetChecked() => false;
        protected internal virtual void SetChecked(bool Value) { }

        internal bool FWordWrap;

        /// <summary>Several lines of caption (BS_MULTILINE): the window is made again.</summary>
        protected internal bool WordWrap
        {
            get { return FWordWrap; }
            set { if (FWordWrap != value) { FWordWrap = value; RecreateWnd(); } }
        }

        protected internal override void CreateParams(ref TCreateParams Params)
        {
            base.CreateParams(ref Params);
            if (FWordWrap) Params.Style |= 0x2000;
        }

        protected internal bool stored_Checked() => true;

        /// <summary>Public so that a form's code reads and sets it on any button control.</summary>
        public bool Checked { get { return GetChecked(); } set { SetChecked(value); } }

        [CLSCompliant(false), ComVisible(false)]
        public class te : TWinControl.jw
        {
            public static te bbi;

            public te() { FInstanceTypeHandle = typeof(TButtonControl).TypeHandle; FClassParent = TWinControl.jw.asg; }

            static te()
            {
                bbi = new te();
                RuntimeHelpers.RunClassConstructor(typeof(TButtonControl).TypeHandle);
            }

            public override object CreateInstance(Component AOwner) => new TButtonControl(AOwner);
        }
    }
}
