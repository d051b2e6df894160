/*
 * Paints a control through a canvas that is bound to a device context only while a paint message
 * is handled. The constructor creates a control canvas tied to this control. WMPaint attaches the
 * message's DC, calls the overridable Paint, then detaches the DC and unlocks, even if Paint
 * throws. Dispose releases mouse capture held by this control and frees the canvas. A nested
 * factory builds instances from an owner.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using Elrevia.Vcl;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.Types;

namespace Elrevia.Vcl.Controls
{
    //---------------------------------------------------------------------------
    public partial class TGraphicControl : TControl
    {
        #region TGraphicControl Members
        internal Graphics.TCanvas FCanvas;

        protected internal Graphics.TCanvas Canvas { get { return FCanvas; } }

        /// <summary>
        /// A zero DC skips painting entirely. The inner finally clears the handle before the outer
        /// one unlocks, so the canvas is never left unlocked while still holding the message's DC.
        /// </summary>
        internal virtual void WMPaint(ref TWMPaint Message) {
            if (Message.DC != 0) {
                Canvas.Lock();
                try {
                    Canvas.Handle = Message.DC;
                    try {
                        this.Paint();
                    } finally {
                        Canvas.Handle = 0;
                    }
                } finally {
                    Canvas.Unlock();
                }
            }
        }

        /// <summary>
        /// Subclasses override this to draw on Canvas, whose handle is valid only during WMPaint.
        /// </summary>
        protected internal virtual void Paint() {
            /* virtual method */
        }
        #endregion

        public TGraphicControl(System.ComponentModel.Component AOwner) : base(AOwner)
        {
            FCanvas = new TControlCanvas();
            ((TControlCanvas)(object)FCanvas).Control = this;
        }

        static TGraphicControl()
        {
            // Runs Unit's static constructor first, so Unit state such as CaptureControl is ready
            // before any instance exists.
            global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public override void Dispose() {
            // The Disposed_ flag makes repeated Dispose calls do nothing.
            if (!Disposed_) {
                if (object.Equals(Unit.CaptureControl, this))
                    Unit.SetCaptureControl(null);
                FCanvas.Free();
                base.Dispose();
                Disposed_ = true;
            }
        }

        #region TGraphicControl MetaTType
        [global::System.CLSCompliant(false), global::System.Runtime.InteropServices.ComVisible(false)]
        new public class ControlFactory : TControl.ControlClassInfo
        {
            public static ControlFactory Instance;

            public ControlFactory()
            {
                this.FInstanceTypeHandle = typeof(TGraphicControl).TypeHandle;
                this.FClassParent = TControl.ControlClassInfo.ash;
            }

            static ControlFactory()
            {
                Instance = new ControlFactory();
                // Instance is assigned before TGraphicControl's static constructor is forced to
                // run.
                global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TGraphicControl).TypeHandle);
            }

            public override object CreateInstance(Component AOwner)
            {
                return new TGraphicControl(AOwner);
            }
        }
        #endregion
    }
    //---------------------------------------------------------------------------
}
