/*
 * Tests how LabelGroupSplitter.Split groups label rows and names their output files from a
 * template, for each LabelGroupMode. Each test gets its own database context from
 * DatabaseTestBase. The LabelGroupResolver reads categories and the product tree through
 * repositories that share that context, so data added in a test is visible to Split.
 */
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Repositories;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;
using OrderPrintTool.Tests.Support;
using Xunit;

namespace OrderPrintTool.Tests.Wizard;

public sealed class LabelGroupSplitterTests : DatabaseTestBase
{
    private readonly RennoViaDbContext _ctx;
    private readonly LabelGroupResolver _resolver;

    public LabelGroupSplitterTests()
    {
        _ctx = Open();
        // Both repositories wrap the same context, so a category saved through one can be found
        // through the other.
        _resolver = new LabelGroupResolver(new ProductTreeRepository(_ctx), new ProductCategoryRepository(_ctx));
    }

    public override void Dispose()
    {
        // The context is disposed before the base class cleans up the database it was opened on.
        _ctx.Dispose();
        base.Dispose();
    }

    /// <summary>
    /// Each row gets a distinct order number, so Rows("Mugs", "Cards") yields "1000" with Mugs and
    /// "1001" with Cards.
    /// </summary>
    private static List<LabelRowDto> Rows(params string[] categories) =>
        categories.Select((c, i) => new LabelRowDto { OrderNo = "100" + i, ProdCat = c }).ToList();

    [Fact]
    public void AllInOneGivesOneFileWithoutCategoryPart()
    {
        var groups = LabelGroupSplitter.Split(Rows("Mugs", "Cards"), LabelGroupMode.AllInOne, "labels{product_cat:_$0}.xlsx", _resolver).ToList();

        var group = Assert.Single(groups);
        Assert.Equal(2, group.Rows.Count);
        // With one group the optional "{product_cat:_$0}" part is dropped, leaving "labels.xlsx".
        Assert.Equal("labels.xlsx", group.DestinationFile);
    }

    [Fact]
    public void ByCategoryGivesOneFilePerCategory()
    {
        // "Mugs" and "mugs" land in one group, so three rows give two files, listed Cards before
        // Mugs.
        var groups = LabelGroupSplitter.Split(Rows("Mugs", "Cards", "mugs"), LabelGroupMode.ByProductCategory, "labels{product_cat:_$0}.xlsx", _resolver).ToList();

        Assert.Equal(new[] { "labels_Cards.xlsx", "labels_Mugs.xlsx" }, groups.Select(g => g.DestinationFile));
        Assert.Equal(2, groups[1].Rows.Count);
    }

    [Fact]
    public void GroupsResolvingToOneFileGetNumberedNames()
    {
        // A template with no category placeholder sends both groups to "labels.xlsx", so the
        // second gets "-2" before the extension.
        var groups = LabelGroupSplitter.Split(Rows("Mugs", "Cards"), LabelGroupMode.ByProductCategory, "labels.xlsx", _resolver).ToList();

        Assert.Equal(new[] { "labels.xlsx", "labels-2.xlsx" }, groups.Select(g => g.DestinationFile));
    }

    [Fact]
    public void ByParentGroupsUnderTheParentCategoryFolder()
    {
        var categories = new ProductCategoryRepository(_ctx);
        var trees = new ProductTreeRepository(_ctx);
        // Saves a category and a tree node for it, and returns the node id so later calls can use
        // it as a parent.
        long AddCategory(string name, long? parentTreeId)
        {
            var cat = categories.New();
            cat.Name = name;
            cat.Code = name.ToLowerInvariant();
            categories.Update(cat);
            var node = trees.New();
            node.ProductCategoryId = cat.Id;
            node.ParentProductTreeId = parentTreeId;
            trees.Update(node);
            return node.Id;
        }
        var gifts = AddCategory("Gifts", null);
        AddCategory("Mugs", gifts);
        AddCategory("Cards", gifts);
        AddCategory("Paper", null);

        // Paper has no parent, so its "$0/" folder part is dropped, while Mugs and Cards both fall
        // under the Gifts folder and keep their input order.
        var groups = LabelGroupSplitter.Split(Rows("Mugs", "Paper", "Cards"), LabelGroupMode.ByProductCategoryParent, "{product_cat_parent:$0/}labels.xlsx", _resolver).ToList();

        Assert.Equal(new[] { "labels.xlsx", Path.Combine("Gifts", "labels.xlsx") }, groups.Select(g => g.DestinationFile));
        Assert.Equal(new[] { "Mugs", "Cards" }, groups[1].Rows.Select(r => r.ProdCat));
    }
}
