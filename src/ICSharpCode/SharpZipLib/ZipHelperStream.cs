/*
 * Declares an unzip-completion callback delegate and a five-member status enum.
 */
namespace ICSharpCode.SharpZipLib
{
	// 释放zip回调
	public delegate			void UnZipCompletedHandler	( string name, SharpZipResult result );

	public enum ZipStatus
	{
	  ZS_OK,
	  ZS_PROGRESS,
	  ZS_ERROR,
	  ZS_CANCEL,
	  ZS_INVALID
	}
}
