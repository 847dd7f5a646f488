/*
 * Contract for extracting the archive at a file path into a base directory.
 */
namespace CyneRix.ClientApp.Helper
{
    public interface IUncompressor
    {
        void Uncompress(string filepath, string baseDirectory);
    }
}
