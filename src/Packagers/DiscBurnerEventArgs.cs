/*
 * Carries the result of a disc burner operation to event handlers: whether it failed and, through
 * the longer constructor, the operation's id and what kind of operation finished.
 */
using System;
using Obrabex.Sdx.DemLibrary.Packagers;

namespace Obrabex.Sdx.DemLibrary.Packagers
{
    class DiscBurnerEventArgs:EventArgs
    {
        public DiscBurnerEventArgs(bool failed)
        {
            Failed = failed;
        }

        public DiscBurnerEventArgs(bool failed, Guid id, DiscOperation operation)
            : this(failed)
        {
            Id = id;
            Operation = operation;
        }

        public bool Failed { get; private set; }

        public Guid Id { get; private set; }

        public DiscOperation Operation { get; private set; }
    }
}
