/*
 * Checks a find-and-replace engine that compiles a search text into a plan, either literal or with
 * pattern tokens and optionally anchored to one edge, and then applies that plan to an input with
 * a replacement, a match count and a direction. Each test compiles once and asserts on the
 * rewritten string.
 */
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;
using Xunit;

namespace OrderPrintTool.Tests.Wizard;

public class FindReplaceEngineTests
{
    private readonly FindReplaceEngine _engine = new();

    /// <summary>
    /// In "a_a_a" there are three matches: All replaces every one, First left-to-right replaces the
    /// leading "a", and First right-to-left replaces the trailing one.
    /// </summary>
    [Theory]
    [InlineData(FindReplaceMatchCount.All, FindReplaceDirection.LeftToRight, "b_b_b")]
    [InlineData(FindReplaceMatchCount.First, FindReplaceDirection.LeftToRight, "b_a_a")]
    [InlineData(FindReplaceMatchCount.First, FindReplaceDirection.RightToLeft, "a_a_b")]
    public void LiteralCountAndDirectionPickTheOccurrences(FindReplaceMatchCount count, FindReplaceDirection direction, string expected)
    {
        var plan = _engine.Compile("a", usePatterns: false);

        Assert.Equal(expected, _engine.Apply("a_a_a", plan, "b", count, direction));
    }

    [Fact]
    public void LiteralAnchorReplacesOnlyAtThatEdge()
    {
        var start = _engine.Compile("IMG_", false, FindReplaceAnchor.Start);
        var end = _engine.Compile("IMG_", false, FindReplaceAnchor.End);

        // The Start plan replaces only the leading "IMG_" and leaves the second one alone.
        Assert.Equal("PIMG_1", _engine.Apply("IMG_IMG_1", start, "P", FindReplaceMatchCount.All, FindReplaceDirection.LeftToRight));
        // The input does not end with "IMG_", so the End plan finds nothing and returns the input
        // unchanged.
        Assert.Equal("IMG_IMG_1", _engine.Apply("IMG_IMG_1", end, "P", FindReplaceMatchCount.All, FindReplaceDirection.LeftToRight));
    }

    [Fact]
    public void PatternTokensCaptureGroupsAndIgnoreCase()
    {
        var plan = _engine.Compile("IMG_###", usePatterns: true);

        // The pattern matches lowercase "img_042", so case is ignored, and $1 yields "042", so the
        // ### run is captured as group 1.
        Assert.Equal("P-042.jpg", _engine.Apply("img_042.jpg", plan, "P-$1", FindReplaceMatchCount.All, FindReplaceDirection.LeftToRight));
        // Two digits do not satisfy three # tokens, so nothing matches.
        Assert.Equal("img_42.jpg", _engine.Apply("img_42.jpg", plan, "P-$1", FindReplaceMatchCount.All, FindReplaceDirection.LeftToRight));
    }

    [Fact]
    public void PatternFirstRightToLeftReplacesTheLastMatch()
    {
        var plan = _engine.Compile("#", usePatterns: true);

        // Both "1" and "2" match #, and right-to-left with First picks "2".
        Assert.Equal("a1bX", _engine.Apply("a1b2", plan, "X", FindReplaceMatchCount.First, FindReplaceDirection.RightToLeft));
    }

    [Fact]
    public void DanglingEscapeGivesAnInvalidPlanThatChangesNothing()
    {
        // The trailing backslash escapes nothing, so the plan is marked invalid and Apply returns
        // the input as given.
        var plan = _engine.Compile(@"IMG\", usePatterns: true);

        Assert.True(plan.IsInvalid);
        Assert.Equal(@"IMG\1", _engine.Apply(@"IMG\1", plan, "x", FindReplaceMatchCount.All, FindReplaceDirection.LeftToRight));
    }
}
