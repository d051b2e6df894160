namespace Elrevia.Vcl.Provider
{
    public partial class EDSWriter
    {
        /// <summary>The constructor ExceptionHelper.CreateFmt builds the exception with.</summary>
        public EDSWriter(string ErrMsg) : base(ErrMsg) { }

        public partial class ProviderErrorKind
        {
            /// <summary>The class reference the packet writer raises its errors with.</summary>
            public static ProviderErrorKind Default => Instance;
        }
    }
}
