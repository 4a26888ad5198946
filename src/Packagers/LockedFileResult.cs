/*
 * Answers for a locked file; Retry is zero, the default.
 */
namespace Obrabex.Sdx.DemLibrary.Packagers
{
    public enum LockedFileResult
    {
        Retry = 0,
        Abort,
        Ignore,
    }
}
