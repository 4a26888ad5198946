/*
 * Lets a handler choose what happens to a locked file; Result starts as Retry unless a handler
 * changes it.
 */
using System;

namespace Obrabex.Sdx.DemLibrary.Packagers
{
    public class LockedFileEventArgs:EventArgs
    {
        public LockedFileEventArgs(string fileName)
        {
            FileName = fileName;
            Result = LockedFileResult.Retry;
        }

        public LockedFileResult Result { get; set; }

        public String FileName { get; internal set; }
    }
    
}
