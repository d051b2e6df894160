/*
 * Supplies a factory that creates TDataSetProvider components for an owner. Its parent is the base
 * provider factory, and its static constructor builds the shared Instance10 and forces
 * TDataSetProvider's static setup to run.
 */
using Elrevia.Vcl;
using System;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.Provider
{
    public partial class TDataSetProvider
    {
        [ComVisible(false), CLSCompliant(false)]
        public class DataSetProviderFactory: TBaseProvider.ProviderFactory
        {
            public static TDataSetProvider.DataSetProviderFactory Instance10;

            public DataSetProviderFactory()
            {
                this.FInstanceTypeHandle = typeof(TDataSetProvider).TypeHandle;
                // Chains this factory below the base provider factory's shared instance.
                this.FClassParent = TBaseProvider.ProviderFactory.Instance;
            }

            static DataSetProviderFactory()
            {
                Instance10 = new TDataSetProvider.DataSetProviderFactory();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TDataSetProvider).TypeHandle);
            }

            public override object CreateInstance(System.ComponentModel.Component AOwner) => new TDataSetProvider(AOwner);
        }
    }
}
