// Stand-in for the maker's container library (Obrabex.Sdx.Container): the node and stream types
// of a container and the callbacks that drive its write.
using System;
using Obrabex.Common.Crypto;

namespace Obrabex.Sdx.Container
{
    public enum ContainerOperationState
    {
        /// <summary>Nothing under way; burn progress carries this value.</summary>
        None,
        Create,
        StreamOpen,
        ReadingPayload,
        WritingPayload,
        HeaderCompletePayload,
        Commit,
        Rollback,
    }

    public enum ContainerWriteOptions
    {
        None,
    }

    public enum KeyOperation
    {
        Encrypt,
    }

    public interface INode
    {
        int NodeId { get; }
        string Name { get; }
        IFileNode ToFile();
    }

    public interface IFileNode : INode
    {
        /// <summary>The source information of the file, read with SourceFileInfo.Load.</summary>
        string Extra { get; set; }
        long? LengthUncompressed { get; }
        IStreamInfo FindStream(string name);
    }

    public interface IStreamInfo
    {
        /// <summary>0 for the file's main stream.</summary>
        uint Extra { get; set; }
        INode Node { get; }
    }

    public interface IContainer
    {
    }

    public interface IKeyRetrieval
    {
        Secret GetDataKey(IContainer container, KeyOperation operation, EncryptionAlgorithmId encrAlgorithm, IStreamInfo streamInfo);
        Secret GetHeaderKey(IContainer container, KeyOperation operation, EncryptionAlgorithmId encrAlgorithm, TransactionHeader transactionHeader);
    }

    public interface IProgressUpdate
    {
        /// <summary>Returning true cancels the write.</summary>
        bool ShouldCancel(ProgressInfo progressInfo);
    }

    public class ProgressInfo
    {
        public ContainerOperationState State;
        public IStreamInfo StreamInfo;
        public long BytesRead;
    }

    public class SDXParameters
    {
        public Guid MediaId { get; set; }
        public Guid OrganizationId { get; set; }
        public string ServerName { get; set; }
    }

    /// <summary>
    /// The header of one write: what the container says of itself, encrypted with the header key.
    /// </summary>
    public class TransactionHeader
    {
        public SDXParameters Parameters;
        public string MediaLabel;
        public int FileCount;
    }

    /// <summary>
    /// A file of a project or container. Extra holds the path that its data is read from.
    /// </summary>
    public class FileNode : IFileNode, IStreamInfo
    {
        public int NodeId { get; set; }
        public string Name { get; set; }
        public string Extra { get; set; }
        public long? LengthUncompressed { get; set; }
        uint IStreamInfo.Extra { get; set; }

        INode IStreamInfo.Node
        {
            get { return this; }
        }

        public IFileNode ToFile()
        {
            return this;
        }

        public IStreamInfo FindStream(string name)
        {
            return this;
        }

        public FileNode Clone()
        {
            return (FileNode)MemberwiseClone();
        }
    }
}
