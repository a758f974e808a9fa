/*
 * Defines the data contracts that describe a license, its identity header, its current checkout
 * state and the user holding it, serialized with the data contract serializer. Each of the four
 * classes follows the same pattern: Initialize restores defaults, IsValid checks the required
 * fields, and Create(src) copies from a source only when that source is valid. The copy
 * constructors run Initialize and then Create, so an invalid or null source yields default values.
 * ZooLicenseStatus holds a ZooLicenseUser and copies it through the user's own Create. Expiry
 * checks compare stored dates against DateTime.UtcNow.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel.Description;
using System.Drawing;

namespace ZooCommon
{
    /// <summary>
    /// Describes one license: its key, serial number, title, seat count, optional expiry, owner,
    /// capabilities and input mask.
    /// </summary>
    [DataContract]
    public class ZooLicenseData : IExtensibleDataObject
    {
        /// <summary>
        /// Implementing IExtensibleDataObject lets the serializer keep members it does not
        /// recognize, so a round trip keeps data from a newer contract.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public string ProductLicense { get; set; }

        [DataMember]
        public string SerialNumber { get; set; }

        [DataMember]
        public string LicenseTitle { get; set; }

        [DataMember]
        public int LicenseCount { get; set; }

        [DataMember]
        public DateTime? DateToExpire { get; set; }

        [DataMember]
        public string RegisteredOwner { get; set; }

        [DataMember]
        public string RegisteredOrganization { get; set; }

        [DataMember]
        public DateTime? DateAdded { get; set; }

        [DataMember]
        public LicenseCapabilities Capabilities { get; set; }

        [DataMember]
        public string TextMask { get; set; }

        private Icon m_product_icon;
        /// <summary>
        /// Not a DataMember, so the icon is not carried by the data contract serializer. The setter
        /// disposes the icon it held and stores a clone of the new one, so this object owns its
        /// copy and the caller keeps ownership of the value it passed.
        /// </summary>
        public Icon ProductIcon
        {
            get
            {
                return m_product_icon;
            }
            set
            {
                if (null != m_product_icon )
                    m_product_icon.Dispose();
                m_product_icon = null;
                if (null != value)
                    m_product_icon = (Icon)value.Clone();
            }
        }

        public ZooLicenseData()
        {
            Initialize();
        }

        /// <summary>
        /// A null or invalid source leaves the defaults from Initialize in place.
        /// </summary>
        public ZooLicenseData(ZooLicenseData src)
        {
            Initialize();
            Create(src);
        }

        /// <summary>
        /// Returns false and changes nothing when src is null or fails IsValid. Assigning
        /// ProductIcon goes through the cloning setter, so the two objects never share an icon
        /// instance.
        /// </summary>
        public bool Create(ZooLicenseData src)
        {
            if (null != src && src.IsValid())
            {
                ProductLicense = src.ProductLicense;
                SerialNumber = src.SerialNumber;
                LicenseTitle = src.LicenseTitle;
                LicenseCount = src.LicenseCount;
                DateToExpire = src.DateToExpire;
                RegisteredOwner = src.RegisteredOwner;
                RegisteredOrganization = src.RegisteredOrganization;
                DateAdded = src.DateAdded;
                ProductIcon = src.ProductIcon;
                Capabilities = src.Capabilities;
                TextMask = src.TextMask;
                return true;
            }
            return false;
        }

        public void Initialize()
        {
            ProductLicense = string.Empty;
            SerialNumber = string.Empty;
            LicenseTitle = string.Empty;
            // A count of 1 is the smallest value IsValid accepts; the other required strings start
            // empty, so a fresh instance is not valid.
            LicenseCount = 1;
            DateToExpire = null;
            RegisteredOwner = string.Empty;
            RegisteredOrganization = string.Empty;
            DateAdded = null;
            ProductIcon = null;
            Capabilities = LicenseCapabilities.NoCapabilities;
            TextMask = null;
        }

        /// <summary>
        /// A license is valid when it has a product license, serial number and title, a count of at
        /// least 1, and a DateAdded. Owner, organization, expiry and mask are optional. Any
        /// exception while checking gives false.
        /// </summary>
        public bool IsValid()
        {
            bool rc = false;
            try
            {
                rc = !string.IsNullOrEmpty(ProductLicense);
                if (rc)
                    rc = !string.IsNullOrEmpty(SerialNumber);
                if (rc)
                    rc = !string.IsNullOrEmpty(LicenseTitle);
                if (rc)
                    rc = 1 <= LicenseCount;
                if (rc)
                    rc = DateAdded.HasValue;
            }
            catch
            {
                rc = false;
            }
            return rc;
        }

        public bool LicenseExpires()
        {
            return DateToExpire.HasValue;
        }

        /// <summary>
        /// Returns false for an invalid license or one without an expiry date, so "not expired"
        /// covers both a license that never expires and one that cannot be checked.
        /// </summary>
        public bool IsLicenseExpired()
        {
            if (IsValid())
            {
                if (DateToExpire.HasValue)
                {
                    return (0 > DateTime.Compare(DateToExpire.Value, DateTime.UtcNow));
                }
            }
            return false;
        }

        /// <summary>
        /// Writes to remainingDays only when it returns true. TimeSpan.Days truncates toward zero,
        /// so 2.9 days left gives 2, and an expiry 12 hours in the past gives 0 rather than -1.
        /// </summary>
        public bool DaysToLicenseExpire(ref int remainingDays)
        {
            if (IsValid())
            {
                if (DateToExpire.HasValue)
                {
                    TimeSpan t = DateToExpire.Value - DateTime.UtcNow;
                    remainingDays = t.Days;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches on serial number and title ignoring case, plus the license count;
        /// ProductLicense, dates and owner are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool rc = (null != obj);
            if (rc)
            {
                ZooLicenseData other = obj as ZooLicenseData;
                rc = (null != other);
                if (rc)
                    rc = SerialNumber.Equals(other.SerialNumber, StringComparison.OrdinalIgnoreCase);
                if (rc)
                    rc = LicenseTitle.Equals(other.LicenseTitle, StringComparison.OrdinalIgnoreCase);
                if (rc)
                    rc = (LicenseCount == other.LicenseCount);
            }
            return rc;
        }

        /// <summary>
        /// Throws if ProductLicense is null. Initialize sets it to empty, so a fresh instance is
        /// safe to hash.
        /// </summary>
        public override int GetHashCode()
        {
            return ProductLicense.GetHashCode() ^ LicenseCount.GetHashCode();
        }
        public override string ToString()
        {
            return LicenseTitle;
        }
    }

    /// <summary>
    /// Identifies one license instance by plugin, license and product GUIDs, a build type and an
    /// instance number, and derives the server and client file names from these.
    /// </summary>
    [DataContract]
    public class ZooLicenseHeader : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public Guid PluginId { get; set; }

        [DataMember]
        public Guid LicenseId { get; set; }

        [DataMember]
        public Guid ProductId { get; set; }

        [DataMember]
        public LicenseBuildType BuildType { get; set; }

        [DataMember]
        public int LicenseInstance { get; set; }

        /// <summary>
        /// Not a DataMember, so the title travels only in memory and is not sent through the
        /// serializer.
        /// </summary>
        public string ProductTitle { get; set; }

        public ZooLicenseHeader()
        {
            Initialize();
        }

        public ZooLicenseHeader(ZooLicenseHeader src)
        {
            Initialize();
            Create(src);
        }

        public bool Create(ZooLicenseHeader src)
        {
            if (null != src && src.IsValid())
            {
                PluginId = src.PluginId;
                LicenseId = src.LicenseId;
                ProductId = src.ProductId;
                BuildType = src.BuildType;
                LicenseInstance = src.LicenseInstance;
                ProductTitle = src.ProductTitle;
                return true;
            }
            return false;
        }

        public void Initialize()
        {
            PluginId = Guid.Empty;
            LicenseId = Guid.Empty;
            ProductId = Guid.Empty;
            BuildType = LicenseBuildType.Release;
            LicenseInstance = 0;
            ProductTitle = string.Empty;
        }

        /// <summary>
        /// All three GUIDs must be non-empty, BuildType must be a defined enum value (a cast
        /// integer that is not defined fails), and LicenseInstance may be 0 but not negative.
        /// </summary>
        public bool IsValid()
        {
            bool rc;
            try
            {
                rc = !PluginId.Equals(Guid.Empty);
                if ( rc )
                    rc = !LicenseId.Equals(Guid.Empty);
                if ( rc )
                    rc = !ProductId.Equals(Guid.Empty);
                if ( rc )
                    rc = Enum.IsDefined(typeof(LicenseBuildType), BuildType);
                if ( rc )
                    rc = (0 <= LicenseInstance);
            }
            catch
            {
                rc = false;
            }
            return rc;
        }

        /// <summary>
        /// Compares every serialized identity field exactly, including the build type and instance
        /// number.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool rc = (null != obj);
            if (rc)
            {
                ZooLicenseHeader other = obj as ZooLicenseHeader;
                rc = (null != other);
                if (rc)
                    rc = PluginId.Equals(other.PluginId);
                if (rc)
                    rc = LicenseId.Equals(other.LicenseId);
                if (rc)
                    rc = ProductId.Equals(other.ProductId);
                if (rc)
                    rc = BuildType.Equals(other.BuildType);
                if (rc)
                    rc = (LicenseInstance == other.LicenseInstance);
            }
            return rc;
        }

        public override int GetHashCode()
        {
            return LicenseId.GetHashCode() ^ LicenseInstance.GetHashCode();
        }

        public override string ToString()
        {
            return ServerFileName();
        }

        /// <summary>
        /// The license GUID in its default hyphenated form, a dash, then the instance in invariant
        /// digits; instance 3 gives "&lt;license guid&gt;-3". The invariant culture keeps the
        /// number's format the same under any locale.
        /// </summary>
        public string ServerFileName()
        {
            return LicenseId.ToString() + @"-" + LicenseInstance.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Depends on ProductId only, so every instance of a product maps to the same client file
        /// name.
        /// </summary>
        public string ClientFileName()
        {
            return ProductId.ToString();
        }

        public bool IsRelease()
        {
            if (LicenseBuildType.Release == BuildType)
                return true;
            return false;
        }

        public bool IsEvaluation()
        {
            if (LicenseBuildType.Evaluation == BuildType)
                return true;
            return false;
        }

        public bool IsBeta()
        {
            if (LicenseBuildType.Beta == BuildType)
                return true;
            return false;
        }

        public int BuildTypeValue
        {
            // Exposes the numeric enum value, for example to bind or sort on.
            get { return (int)BuildType; }
        }

        public string BuildTypeString
        {
            get {
                string rc;
                switch (BuildType)
                {
                    case LicenseBuildType.Release:
                        rc = "Release";
                        break;
                    case LicenseBuildType.Evaluation:
                        rc = "Evaluation";
                        break;
                    case LicenseBuildType.Beta:
                        rc = "Beta";
                        break;
                    default:
                        rc = "Undefined"; // this is not a valid state!
                        break;
                }
                return rc;
            }
        }
    }

    /// <summary>
    /// Records a license's current state: who holds it, the session counts, and when it was
    /// assigned, last updated and when a checkout ends.
    /// </summary>
    [DataContract]
    public class ZooLicenseStatus : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public LicenseStateType StateType { get; set; }

        [DataMember]
        public ZooLicenseUser User { get; set; }

        /// <summary>
        /// Replaced by a new dictionary in Create and only cleared in Initialize, so the instance
        /// created in the constructor is not always the one in use.
        /// </summary>
        [DataMember]
        public Dictionary<int,int> Sessions { get; set; }

        [DataMember]
        public DateTime? DateAssigned { get; set; }

        [DataMember]
        public DateTime? DateUpdated { get; set; }

        [DataMember]
        public DateTime? DateToExpireCheckOut { get; set; }

        public ZooLicenseStatus()
        {
            // User and Sessions must exist before Initialize runs, because Initialize calls
            // User.Initialize and Sessions.Clear on them.
            User = new ZooLicenseUser();
            Sessions = new Dictionary<int, int>();
            Initialize();
        }

        public ZooLicenseStatus(ZooLicenseStatus src)
        {
            User = new ZooLicenseUser();
            Sessions = new Dictionary<int, int>();
            Initialize();
            Create(src);
        }

        public bool Create(ZooLicenseStatus src)
        {
            if (null != src && src.IsValid())
            {
                StateType = src.StateType;
                // User.Create ignores an invalid source user, for example the empty user of an
                // Available license, and in that case this User keeps its current values.
                User.Create(src.User);
                // Copies the entries into a new dictionary, so later changes to src.Sessions do
                // not show up here.
                Sessions = new Dictionary<int, int>(src.Sessions);
                DateAssigned = src.DateAssigned;
                DateUpdated = src.DateUpdated;
                DateToExpireCheckOut = src.DateToExpireCheckOut;
                return true;
            }
            return false;
        }

        public void Initialize()
        {
            StateType = LicenseStateType.Available;
            User.Initialize();
            Sessions.Clear();
            DateAssigned = null;
            DateUpdated = null;
            DateToExpireCheckOut = null;
        }

        /// <summary>
        /// An Available license only needs a defined state. Any other state also needs a valid user
        /// and both DateAssigned and DateUpdated. A null User throws, which the catch turns into
        /// false.
        /// </summary>
        public bool IsValid()
        {
            bool rc = false;
            try
            {
                rc = Enum.IsDefined(typeof(LicenseStateType), StateType);
                if (rc && LicenseStateType.Available != StateType)
                {
                    rc = User.IsValid();
                    if (rc)
                        rc = DateAssigned.HasValue;
                    if (rc)
                        rc = DateUpdated.HasValue;
                }
            }
            catch
            {
                rc = false;
            }
            return rc;
        }

        /// <summary>
        /// Unlike the two methods below, this does not call IsValid; it only checks the state and
        /// whether a checkout end date is set.
        /// </summary>
        public bool CheckOutExpires()
        {
            if ( LicenseStateType.CheckedOut == StateType)
                return DateToExpireCheckOut.HasValue;
            return false;
        }

        public bool IsCheckOutExpired()
        {
            if ( IsValid() && LicenseStateType.CheckedOut == StateType)
            {
                if (DateToExpireCheckOut.HasValue)
                {
                    return (0 > DateTime.Compare(DateToExpireCheckOut.Value, DateTime.UtcNow));
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same truncating day count as DaysToLicenseExpire, and leaves remainingDays
        /// untouched unless the license is valid, checked out and has an end date.
        /// </summary>
        public bool DaysToCheckOutExpire(ref int remainingDays)
        {
            if ( IsValid() && LicenseStateType.CheckedOut == StateType )
            {
                if (DateToExpireCheckOut.HasValue)
                {
                    TimeSpan t = DateToExpireCheckOut.Value - DateTime.UtcNow;
                    remainingDays = t.Days;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Any state other than CheckedOut or LoanedOut, including Available, is shown as
        /// "Available"; LoanedOut is shown as "In Use".
        /// </summary>
        public string LicenseStateString
        {
            get
            {
                string s = string.Empty;
                switch (StateType)
                {
                    case LicenseStateType.CheckedOut:
                        s = "Checked Out";
                        break;
                    case LicenseStateType.LoanedOut:
                        s = "In Use";
                        break;
                    default:
                        s = "Available";
                        break;
                }
                return s;
            }
        }
    }

    /// <summary>
    /// Identifies who holds a license by user name, host name and process id.
    /// </summary>
    [DataContract]
    public class ZooLicenseUser : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string HostName { get; set; }

        [DataMember]
        public int ProcessId { get; set; }

        public ZooLicenseUser()
        {
            Initialize();
        }

        public ZooLicenseUser(ZooLicenseUser src)
        {
            Initialize();
            Create(src);
        }

        public bool Create(ZooLicenseUser src)
        {
            if (null != src && src.IsValid())
            {
                UserName = src.UserName;
                HostName = src.HostName;
                ProcessId = src.ProcessId;
                return true;
            }
            return false;
        }

        public void Initialize()
        {
            UserName = string.Empty;
            HostName = string.Empty;
            ProcessId = 0;
        }

        /// <summary>
        /// A user is valid when both names are non-empty and ProcessId is not 0; a negative id
        /// passes.
        /// </summary>
        public bool IsValid()
        {
            bool rc;
            try
            {
                rc = !string.IsNullOrEmpty(UserName);
                if (rc)
                    rc = !string.IsNullOrEmpty(HostName);
                if (rc)
                    rc = 0 != ProcessId;
            }
            catch
            {
                rc = false;
            }
            return rc;
        }

        /// <summary>
        /// Compares the two names ignoring case and does not compare ProcessId.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool rc = (null != obj);
            if ( rc )
            {
                ZooLicenseUser other = obj as ZooLicenseUser;
                rc = (null != other);
                if (rc)
                    rc = UserName.Equals(other.UserName, StringComparison.OrdinalIgnoreCase);
                if (rc)
                    rc = HostName.Equals(other.HostName, StringComparison.OrdinalIgnoreCase);
            }
            return rc;
        }

        /// <summary>
        /// Hashes the string from ToString, which includes ProcessId and keeps the names' original
        /// casing.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override string ToString()
        {
            // For user "u" on host "h" with process 42 this gives "u.h.42"; the invariant culture
            // keeps the id's digits the same under any locale.
            return UserName + "." + HostName + "." + ProcessId.ToString(CultureInfo.InvariantCulture);
        }
    }
}
