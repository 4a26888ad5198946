// Stand-in for the maker's project library (Obrabex.Sdx.Project): reads the source files of a
// container, and asks its handler what to do with a file that cannot be opened.
using System;
using System.IO;
using Obrabex.Sdx.Container;

namespace Obrabex.Sdx.Project
{
    public enum CancelEventResult
    {
        Abort,
        /// <summary>Skip this file.</summary>
        Cancel,
        Retry,
        SkipAll,
    }

    public class ContainerCreateCancelEventArgs : EventArgs
    {
        public ContainerCreateCancelEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
        public CancelEventResult Result { get; set; }
    }

    public class NodeEventArgs : EventArgs
    {
        public INode Node { get; set; }
    }

    public class FileSystemInfoProvider
    {
        private bool _skipAll;

        public event EventHandler<ContainerCreateCancelEventArgs> OpenError;
        public event EventHandler<NodeEventArgs> NodeRemoved;

        /// <summary>
        /// Opens the source of a file. When it cannot be opened, OpenError lets the handler retry,
        /// skip the file or all such files (null is returned and NodeRemoved raised), or abort.
        /// </summary>
        public Stream OpenRead(IFileNode node)
        {
            while (true)
            {
                try
                {
                    return File.OpenRead(SourceFileInfo.Load(node.Extra).SourceLocation);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    var args = new ContainerCreateCancelEventArgs(ex) { Result = _skipAll ? CancelEventResult.SkipAll : CancelEventResult.Abort };
                    if (!_skipAll && OpenError != null)
                    {
                        OpenError(this, args);
                    }
                    switch (args.Result)
                    {
                        case CancelEventResult.Retry:
                            continue;
                        case CancelEventResult.Abort:
                            throw new OperationCanceledException(ex.Message, ex);
                    }
                    _skipAll |= args.Result == CancelEventResult.SkipAll;
                    if (NodeRemoved != null)
                    {
                        NodeRemoved(this, new NodeEventArgs { Node = node });
                    }
                    return null;
                }
            }
        }
    }
}
