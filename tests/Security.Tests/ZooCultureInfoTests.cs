/*
 * Checks that ZooCultureInfo keeps a supported LCID's culture and maps an unsupported one to 1033.
 */
using Xunit;

using ZooCommon;

namespace Security.Tests
{
  public class ZooCultureInfoTests
  {
    [Fact]
    public void SupportedCultureIsKeptAndAnyOtherFallsBackToUsEnglish()
    {
      Assert.Equal("de-DE", new ZooCultureInfo(1031).Culture.Name);
      Assert.Equal(1033, new ZooCultureInfo(1049).LCID);
    }
  }
}
