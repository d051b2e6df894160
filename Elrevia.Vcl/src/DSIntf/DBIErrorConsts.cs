namespace Elrevia.Vcl.DSIntf {
/// <summary>
/// Status codes the dataset engine returns (0 is success). The client tests 16393 (blob not
/// fetched) and 16394 (details not fetched) by number.
/// </summary>
public static class DBIErrorConsts {
	public const ushort DBIERR_NONE = 0;
	public const ushort DBIERR_BOF = 8705;
	public const ushort DBIERR_EOF = 8706;
	public const ushort DBIERR_NOCURRREC = 8709;
	public const ushort DBIERR_RECNOTFOUND = 8710;
	public const ushort DBIERR_KEYVIOL = 9729;
	public const ushort DBIERR_INVALIDPARAM = 9986;
	public const ushort DBIERR_NOSUCHINDEX = 9997;
	public const ushort DBIERR_OUTOFRANGE = 9998;
	public const ushort DBIERR_NOTSUPPORTED = 15878;
	public const ushort DBIERR_BLOBNOTFETCHED = 16393;
	public const ushort DBIERR_DETAILSNOTFETCHED = 16394;
}
}
