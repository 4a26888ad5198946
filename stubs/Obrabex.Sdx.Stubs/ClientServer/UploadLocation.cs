// Stand-in for the maker's client-server data library (Obrabex.Sdx.ClientServer.CommonData): the
// servers that packages are uploaded to.
using System;
using System.Xml.Serialization;

namespace Obrabex.Sdx.ClientServer.CommonData.Common
{
    public class UploadServer
    {
        [XmlAttribute] public string Name;
        [XmlAttribute] public string UriString;

        [XmlIgnore]
        public Uri Uri
        {
            get { return new Uri(UriString); }
            set { UriString = value.ToString(); }
        }
    }

    public class UploadLocation
    {
        public UploadServer Server = new UploadServer();
        public bool CanChooseUploadDirectory;
    }

    /// <summary>
    /// A mechanism's tag that sets the server it uploads to.
    /// </summary>
    public class LocalUploadLocation
    {
        public UploadLocation UploadLocation;
    }
}
