// Stand-in for the maker's burning library (Obrabex.Sdx.Burn) and the vendor's recorder wrapper
// (BinaryMagic): the drives, discs, jobs and progress of the burn service.
using System;
using System.Xml.Serialization;
using Obrabex.Sdx.Project;

namespace BinaryMagic
{
    /// <summary>Encrypts a buffer of whole sectors in place.</summary>
    public unsafe delegate bool EncryptBufferEvent(byte* buffer, uint size);
}

namespace Obrabex.Sdx.Burn
{
    /// <summary>
    /// The states of a drive. The names are shown with each "_" as a space.
    /// </summary>
    public enum DeviceState
    {
        Idle,
        PendingBurn,
        Creating_Image,
        Writing,
        VerifyingWriting,
        Erasing,
    }

    public enum DiscFormatType
    {
        Iso,
        ISO9660_UDF,
    }

    public enum DiscType
    {
        /// <summary>No disc in the drive.</summary>
        None,
        CD_R,
        CD_RW,
        DVD_R,
        DVD_R_DL,
        DVD_PLUS_R,
        DVD_PLUS_R_DL,
        DVD_RW,
        BD_R,
        BD_R_DL,
        BD_RE,
    }

    public enum RecorderAction
    {
        Write,
        Erase,
        CreateImage,
    }

    public class OpticalDevice
    {
        public int Id { get; set; }
        public string DisplayName { get; set; }
    }

    public class DiscInRecorder
    {
        public int DeviceId { get; set; }
        public DiscType DiscType { get; set; }
        public bool Writeable { get; set; }
        public bool Blank { get; set; }
        public bool Eraseable { get; set; }
        public long Size { get; set; }
    }

    /// <summary>
    /// A drive of the settings file. The disc in it is a folder: empty while the disc is blank.
    /// </summary>
    public class Recorder
    {
        [XmlAttribute] public int Id;
        [XmlAttribute] public string DisplayName;
        [XmlAttribute] public string Folder;
        [XmlAttribute] public DiscType DiscType;
        /// <summary>The disc's capacity in bytes.</summary>
        [XmlAttribute] public long Size;
    }

    public class BurnStatus
    {
        public DeviceState DeviceState { get; set; }
        /// <summary>The counters are in 2048-byte blocks.</summary>
        public long BlocksWritten { get; set; }
        public long ImageSize { get; set; }
        public long VerifyProgress { get; set; }
        public long VerifyDataSize { get; set; }
    }

    public interface IBurnProgress
    {
        void StatusUpdate(BurnStatus status);
        /// <summary>Returns 0 to retry, 1 to abort, 2 to leave the file out.</summary>
        int OnLockedFile(Guid operation, string file);
        void WriteComplete(Guid operation, bool failed);
        void EraseComplete(Guid operation, bool failed);
        void VerifyComplete(Guid operation, bool failed);
    }

    public class RecorderControlJob
    {
        public RecorderAction Action;
        public bool BurnProof;
        public DiscFormatType DiscFormat;
        /// <summary>The image file that CreateImage writes.</summary>
        public string File;
        public SDXProject Project;
        public int Device;
        /// <summary>Closes the disc for writing.</summary>
        public bool Finalize;
        public bool EjectOnCompletion;
        public bool Verify;
        public bool Quick;
    }
}
