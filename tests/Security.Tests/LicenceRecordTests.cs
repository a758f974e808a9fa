/*
 * Checks the licence record types: a ZooLicense round trip through DataContractSerializer, what
 * each record's IsValid demands, and how expiry is counted in whole days. It also checks which
 * members equality looks at, the names the records derive, and that copying refuses an invalid
 * source and keeps no link to it. Factory methods build valid records, and each test changes one
 * member at a time.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using Xunit;

using ZooCommon;

namespace Security.Tests
{
  /// <summary>
  /// The licence records that the Zoo service sends and the client keeps.
  /// </summary>
  public class LicenceRecordTests
  {
    static readonly DateTime Now = DateTime.UtcNow;

    /// <summary>
    /// A valid licence data record. Its expiry defaults to null, which the expiry tests expect to
    /// count as undated: never expired, with no day count to report.
    /// </summary>
    static ZooLicenseData Data(DateTime? expires = null) => new ZooLicenseData
    {
      ProductLicense = "LIC-1", SerialNumber = "SN-1", LicenseTitle = "Commercial", LicenseCount = 1, DateAdded = Now, DateToExpire = expires
    };

    static ZooLicenseHeader Header() => new ZooLicenseHeader
    {
      PluginId = Guid.NewGuid(), LicenseId = Guid.NewGuid(), ProductId = Guid.NewGuid(), BuildType = LicenseBuildType.Evaluation, LicenseInstance = 3
    };

    static ZooLicenseUser User() => new ZooLicenseUser { UserName = "ann", HostName = "ws1", ProcessId = 42 };

    static ZooLicenseStatus CheckedOut(DateTime? expires) => new ZooLicenseStatus
    {
      StateType = LicenseStateType.CheckedOut, User = User(), DateAssigned = Now, DateUpdated = Now, DateToExpireCheckOut = expires
    };

    [Fact]
    public void LicenceComesThroughTheDataContractAsTheZooServiceSendsIt()
    {
      ZooLicense licence = new ZooLicense { Header = Header(), Data = Data(Now.AddDays(30)) };
      licence.Header.ProductTitle = "Security";
      DataContractSerializer serializer = new DataContractSerializer(typeof(ZooLicense));
      MemoryStream stream = new MemoryStream();
      serializer.WriteObject(stream, licence);
      stream.Position = 0;

      ZooLicense received = (ZooLicense)serializer.ReadObject(stream);

      // The header sent had ProductTitle set and the one received has none, so this passes only
      // because header equality leaves ProductTitle out.
      Assert.Equal(licence.Header, received.Header);
      Assert.Equal(licence.Data, received.Data);
      Assert.Equal("LIC-1", received.Data.ProductLicense);
      Assert.Equal(licence.Data.DateToExpire, received.Data.DateToExpire);
      Assert.True(received.Data.IsValid());
      Assert.True(string.IsNullOrEmpty(received.Header.ProductTitle));
    }

    [Fact]
    public void ValidityNeedsEveryRequiredMember()
    {
      Assert.True(Data().IsValid());
      // Each action spoils one required member of an otherwise valid record: an empty or null
      // text, a zero count or a missing DateAdded each make it invalid.
      foreach (Action<ZooLicenseData> spoil in new Action<ZooLicenseData>[] {
        d => d.ProductLicense = "", d => d.SerialNumber = null, d => d.LicenseTitle = "", d => d.LicenseCount = 0, d => d.DateAdded = null })
      {
        ZooLicenseData data = Data();
        spoil(data);
        Assert.False(data.IsValid());
      }

      Assert.True(Header().IsValid());
      foreach (Action<ZooLicenseHeader> spoil in new Action<ZooLicenseHeader>[] {
        h => h.PluginId = Guid.Empty, h => h.LicenseId = Guid.Empty, h => h.ProductId = Guid.Empty, h => h.BuildType = (LicenseBuildType)150, h => h.LicenseInstance = -1 })
      {
        ZooLicenseHeader header = Header();
        spoil(header);
        Assert.False(header.IsValid());
      }
      Assert.True(new ZooLicenseHeader(Header()) { LicenseInstance = 0 }.IsValid());

      // A fresh status counts as valid. A checked-out one needs its user, both dates and a
      // non-zero process id, but not an expiry date. A loaned-out status with none of these is
      // invalid.
      Assert.True(new ZooLicenseStatus().IsValid());
      Assert.True(CheckedOut(null).IsValid());
      Assert.False(new ZooLicenseStatus { StateType = LicenseStateType.LoanedOut }.IsValid());
      Assert.False(new ZooLicenseStatus(CheckedOut(null)) { DateUpdated = null }.IsValid());
      Assert.False(new ZooLicenseStatus(CheckedOut(null)) { DateAssigned = null }.IsValid());
      Assert.False(new ZooLicenseStatus(CheckedOut(null)) { User = new ZooLicenseUser(User()) { ProcessId = 0 } }.IsValid());
    }

    [Fact]
    public void LicenceExpiresOnlyWhenValidAndDated()
    {
      int days = 99;
      Assert.True(Data(Now.AddHours(-1)).IsLicenseExpired());
      // Three and a half days past gives -3, and 10.5 days ahead below gives 10: the count drops
      // the fraction toward zero and is negative once expired.
      Assert.True(Data(Now.AddDays(-3.5)).DaysToLicenseExpire(ref days));
      Assert.Equal(-3, days);

      Assert.False(Data(Now.AddDays(10.5)).IsLicenseExpired());
      Assert.True(Data(Now.AddDays(10.5)).DaysToLicenseExpire(ref days));
      Assert.Equal(10, days);

      days = 99;
      Assert.False(Data().IsLicenseExpired());
      Assert.False(Data().DaysToLicenseExpire(ref days));
      // An expiry date on an invalid record is ignored: it is not expired and days is left
      // untouched at 99.
      ZooLicenseData invalid = Data(Now.AddDays(-3));
      invalid.LicenseCount = 0;
      Assert.False(invalid.IsLicenseExpired());
      Assert.False(invalid.DaysToLicenseExpire(ref days));
      Assert.Equal(99, days);
    }

    [Fact]
    public void CheckOutExpiresOnlyWhenCheckedOutAndDated()
    {
      int days = 99;
      // A check-out expires only when checked out with a DateToExpireCheckOut, and 5.5 days ahead
      // gives 5 days left.
      Assert.True(CheckedOut(Now.AddDays(-1)).CheckOutExpires());
      Assert.True(CheckedOut(Now.AddDays(-1)).IsCheckOutExpired());
      Assert.True(CheckedOut(Now.AddDays(5.5)).DaysToCheckOutExpire(ref days));
      Assert.Equal(5, days);
      Assert.False(CheckedOut(Now.AddDays(5.5)).IsCheckOutExpired());

      days = 99;
      Assert.False(CheckedOut(null).CheckOutExpires());
      Assert.False(CheckedOut(null).DaysToCheckOutExpire(ref days));
      // The same past date on a loaned-out status neither expires nor is expired.
      ZooLicenseStatus loanedOut = CheckedOut(Now.AddDays(-1));
      loanedOut.StateType = LicenseStateType.LoanedOut;
      Assert.False(loanedOut.CheckOutExpires());
      Assert.False(loanedOut.IsCheckOutExpired());
      // A checked-out status missing DateAssigned is invalid, so it reports no expiry and leaves
      // days at 99.
      ZooLicenseStatus invalid = CheckedOut(Now.AddDays(-1));
      invalid.DateAssigned = null;
      Assert.False(invalid.IsCheckOutExpired());
      Assert.False(invalid.DaysToCheckOutExpire(ref days));
      Assert.Equal(99, days);
    }

    [Fact]
    public void EqualityComparesOnlyWhatIdentifiesTheRecord()
    {
      ZooLicenseData other = Data();
      other.SerialNumber = "sn-1";
      other.LicenseTitle = "COMMERCIAL";
      other.ProductLicense = "LIC-2";
      // Equality ignores the letter case of the serial number and title and ignores ProductLicense
      // entirely, but the licence count matters.
      Assert.True(Data().Equals(other));
      other.LicenseCount = 2;
      Assert.False(Data().Equals(other));
      // An object of another type, here a string matching the serial number, is not equal.
      Assert.False(Data().Equals("SN-1"));

      ZooLicenseHeader header = Header();
      Assert.True(header.Equals(new ZooLicenseHeader(header)));
      Assert.False(header.Equals(new ZooLicenseHeader(header) { LicenseInstance = 4 }));
      Assert.False(header.Equals(new ZooLicenseHeader(header) { BuildType = LicenseBuildType.Beta }));

      // Users compare by name and host without regard to case, and the process id is left out.
      Assert.True(User().Equals(new ZooLicenseUser { UserName = "ANN", HostName = "WS1", ProcessId = 7 }));
      Assert.False(User().Equals(new ZooLicenseUser { UserName = "ann", HostName = "ws2", ProcessId = 42 }));
    }

    [Fact]
    public void NamesOfFilesBuildTypesAndStates()
    {
      ZooLicenseHeader header = Header();
      // The server file name is the licence id, a dash and the instance (3 here). The client file
      // name is the product id alone.
      Assert.Equal(header.LicenseId + "-3", header.ServerFileName());
      Assert.Equal(header.ProductId.ToString(), header.ClientFileName());

      Assert.Equal("Evaluation", header.BuildTypeString);
      header.BuildType = LicenseBuildType.Release;
      Assert.Equal("Release", header.BuildTypeString);
      header.BuildType = LicenseBuildType.Beta;
      Assert.Equal("Beta", header.BuildTypeString);
      header.BuildType = LicenseBuildType.Unspecified;
      Assert.Equal("Undefined", header.BuildTypeString);

      Assert.Equal("Checked Out", CheckedOut(null).LicenseStateString);
      Assert.Equal("In Use", new ZooLicenseStatus { StateType = LicenseStateType.LoanedOut }.LicenseStateString);
      Assert.Equal("Available", new ZooLicenseStatus().LicenseStateString);
    }

    [Fact]
    public void CopiesComeOnlyFromAValidSourceAndKeepTheirOwnSessions()
    {
      ZooLicenseData invalid = Data();
      invalid.DateAdded = null;
      ZooLicenseData target = Data();
      // Create from an invalid source returns false and leaves the target as it was.
      Assert.False(target.Create(invalid));
      Assert.Equal("SN-1", target.SerialNumber);
      // The copy constructor given an invalid source yields a record with empty text instead of
      // the source's values.
      Assert.Equal(string.Empty, new ZooLicenseData(invalid).SerialNumber);
      Assert.False(new ZooLicenseHeader().Create(new ZooLicenseHeader()));
      Assert.False(new ZooLicenseUser().Create(new ZooLicenseUser { UserName = "ann", HostName = "ws1" }));

      ZooLicenseStatus source = CheckedOut(Now.AddDays(1));
      source.Sessions[1] = 100;
      // The copy holds its own sessions and its own user, so later changes to the source's
      // sessions and user name do not reach it.
      ZooLicenseStatus copy = new ZooLicenseStatus(source);
      source.Sessions[2] = 200;
      source.User.UserName = "bob";
      Assert.Single(copy.Sessions);
      Assert.Equal("ann", copy.User.UserName);
      Assert.Equal(source.DateToExpireCheckOut, copy.DateToExpireCheckOut);
    }
  }
}
