using System.Runtime.Serialization;

namespace ZooCommon
{
    /// <summary>
    /// A licence as the Zoo service hands it out: the slot it fills and its data.
    /// </summary>
    [DataContract]
    public class ZooLicense : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public ZooLicenseHeader Header { get; set; }

        [DataMember]
        public ZooLicenseData Data { get; set; }

        public ZooLicense()
        {
            Header = new ZooLicenseHeader();
            Data = new ZooLicenseData();
        }
    }
}
