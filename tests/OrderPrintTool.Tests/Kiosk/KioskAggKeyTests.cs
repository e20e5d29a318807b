/*
 * Checks that KioskAggKey.Normalize turns a typed code, with its dashes, spaces and lower case,
 * into a canonical key, and that IsCanonical rejects a seven-character code.
 */
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Kiosk;
using Xunit;

namespace OrderPrintTool.Tests.Kiosk;

public class KioskAggKeyTests
{
    [Fact]
    public void TypedCodeNormalizesToCanonicalKey()
    {
        var key = KioskAggKey.Normalize("ac4-nm2rv");
        Assert.Equal("AC4NM2RV", key);
        Assert.True(KioskAggKey.IsCanonical(key));
        Assert.Equal("0811", KioskAggKey.Normalize("o b i l"));
        Assert.False(KioskAggKey.IsCanonical("AC4NM2R"));
    }
}
