// Stand-in for SharpZipLib's unzip result type (ICSharpCode.SharpZipLib.SharpZipResult); the game only names it.
namespace ICSharpCode.SharpZipLib
{
    public class SharpZipResult
    {
    }
}
