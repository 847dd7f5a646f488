namespace CyneRix.ClientApp.Models
{
    /// <summary>
    /// This record represents the result from an unpacking operation.
    /// </summary>
    /// <param name="Executable">Points to the root entry executable inside the unpacking folder. Might be null if the unpacking operation identified multiple executables.</param>
    /// <param name="RootFolder">Points to the root folder inside the unpacking folder. Might be null.</param>
    public record UnpackResult(string Executable, string RootFolder);
}
