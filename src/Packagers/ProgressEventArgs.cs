using System;
using Obrabex.Sdx.Container;

namespace Obrabex.Sdx.DemLibrary.Packagers
{
    class ProgressEventArgs : EventArgs
    {
        public long BytesDone { get; set; }
        /// <summary>
        /// A handler sets this to request cancellation. DiscBurner and SDXPackager act on it.
        /// </summary>
        public bool Cancel { get; set; }
        public string Filename { get; set; }
        public string State { get; set; }
        public long TotalBytes { get; set; }
        public ContainerOperationState Operation { get; set; }

        public override string ToString()
        {
            return string.Format("Name={0} total={1} done={2}", this.Filename, this.TotalBytes, this.BytesDone);
        }
    }
}
