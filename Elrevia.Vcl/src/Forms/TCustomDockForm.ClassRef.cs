/*
 * Class reference for TCustomDockForm. One shared Instance, whose parent is TCustomForm's
 * reference, makes new dock forms for an owner through CreateInstance.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.Forms
{
    public partial class TCustomDockForm
    {
        [CLSCompliant(false), ComVisible(false)]
        public class CustomDockFormClassRef : TCustomForm.kc
        {
            public static CustomDockFormClassRef Instance;
            public CustomDockFormClassRef() { FInstanceTypeHandle = typeof(TCustomDockForm).TypeHandle; FClassParent = TCustomForm.kc.asy; }
            static CustomDockFormClassRef()
            {
                Instance = new CustomDockFormClassRef();
                // Running TCustomDockForm's static constructor here initialises that class as soon
                // as its reference is first used.
                RuntimeHelpers.RunClassConstructor(typeof(TCustomDockForm).TypeHandle);
            }
            public override object CreateInstance(Component AOwner) => new TCustomDockForm(AOwner);
        }
    }
}
