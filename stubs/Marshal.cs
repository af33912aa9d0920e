// Stand-in for COM's release call: there is no COM here, and the framework's own
// Marshal.FinalReleaseComObject throws for any object that is not a COM object. Declared in the
// global namespace, it is found before the one that System.Runtime.InteropServices brings in.

/// <summary>
/// Releases the suite's stand-in objects, which hold nothing to free.
/// </summary>
public static class Marshal
{
    /// <summary>
    /// Returns 0, the reference count that a full release leaves.
    /// </summary>
    public static int FinalReleaseComObject(object comObject)
    {
        return 0;
    }
}
