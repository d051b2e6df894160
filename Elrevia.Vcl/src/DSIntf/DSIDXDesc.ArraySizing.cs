namespace Elrevia.Vcl.DSIntf {
	public partial struct DSIDXDesc {
		/// <summary>
		/// Readies a descriptor read from the engine's buffer for decoding: each of the three arrays
		/// gets its 16 entries, keeping the values it holds.
		/// </summary>
		public void aml() {
			if (iKeyFields == null || iKeyFields.Length < 16) global::System.Array.Resize(ref iKeyFields, 16);
			if (bDescending == null || bDescending.Length < 16) global::System.Array.Resize(ref bDescending, 16);
			if (bCaseInsensitive == null || bCaseInsensitive.Length < 16) global::System.Array.Resize(ref bCaseInsensitive, 16);
		}
	}
}
