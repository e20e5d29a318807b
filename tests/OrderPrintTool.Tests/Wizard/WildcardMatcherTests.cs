/*
 * Checks that "?" stands for exactly one character and "*" for any run, and that a pattern may
 * match anywhere, ignoring case. Regex characters such as "." match only themselves.
 */
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;
using Xunit;

namespace OrderPrintTool.Tests.Wizard;

public class WildcardMatcherTests
{
    [Fact]
    public void PatternMatchesAnywhereIgnoringCaseWithRegexCharactersAsThemselves()
    {
        Assert.True(WildcardMatcher.IsMatch("xxABcDyy", "ab?d"));
        Assert.True(WildcardMatcher.IsMatch("Digitální foto 10x15", "foto*15"));
        // "abd" has no character between "b" and "d" for "?" to take.
        Assert.False(WildcardMatcher.IsMatch("abd", "ab?d"));
        Assert.False(WildcardMatcher.IsMatch("a-b", "a.b"));
        Assert.True(WildcardMatcher.IsMatch("a.b", "a.b"));
        // A blank pattern matches everything, even null.
        Assert.True(WildcardMatcher.IsMatch(null, " "));
        Assert.False(WildcardMatcher.IsMatch(null, "a"));
    }
}
