/*
 * Checks the shared duplicate-record lookups on the category table. A category is saved, and then
 * `Common.IsExistRecord` and the product class's `IsExistRecordForSingleColumn` are queried with
 * and without an extra SQL condition. Each lookup must also leave no open server connections
 * behind. A query against a table that does not exist must report failure through the result set.
 */
using DORROVIA.OBDEREL.BusinessLogicLayer;
using DORROVIA.OBDEREL.BusinessLogicLayer.admin.catalogue;
using Xunit;

public class CommonTests
{
    [Fact]
    public void DuplicateCheck()
    {
        var result = Db.Result();
        // The C# literal stores the name as Rings\Bands with one backslash, so the lookups below
        // must match a value that contains a backslash.
        new bllCreateCategory().saveCategory(new bllCreateCategory.structCategory { Name = "Rings\\Bands" }, ref result, out int id);
        var common = new Common();
        Assert.True(common.IsExistRecord("Category", "Name", "Rings\\Bands", ref result, "1=1"));
        // The extra condition Id<>id leaves out the only row with this name, so the lookup is
        // expected to find nothing.
        Assert.False(common.IsExistRecord("Category", "Name", "Rings\\Bands", ref result, "Id<>" + id));
        // The test expects true even with an empty value when the condition selects the saved row.
        Assert.True(common.IsExistRecord("Category", "Name", "", ref result, "Id=" + id));

        var product = new bllCreateProduct();
        Assert.True(product.IsExistRecordForSingleColumn("Category", "Name", "Rings\\Bands", ref result));
        // The apostrophe in the value must not break the query: the lookup returns false, and the
        // success check below shows that no error was recorded.
        Assert.False(product.IsExistRecordForSingleColumn("Category", "Name", "O'Brien", ref result));
        Assert.False(product.IsExistRecordForSingleColumn("Category", "Name", "Rings\\Bands", ref result, "Id<>" + id));
        Assert.True(result.success);
        // Each lookup runs three times, and the test fails if more established connections to the
        // database port remain afterwards.
        Db.ClosesItsConnections(() => common.IsExistRecord("Category", "Name", "Rings\\Bands", ref result, "1=1"));
        Db.ClosesItsConnections(() => product.IsExistRecordForSingleColumn("Category", "Name", "Rings\\Bands", ref result));
        Db.ClosesItsConnections(() => product.IsExistRecordForSingleColumn("Category", "Name", "Rings\\Bands", ref result, "1=1"));
    }

    [Fact]
    public void SqlOnAMissingTableSetsSuccessFalse()
    {
        var result = Db.Result();
        Assert.False(new Common().IsExistRecord("NoSuchTable", "Name", "x", ref result, "1=1"));
        Assert.False(result.success);
        // The failed query yields false rather than an exception, and the result set carries the
        // generic problem message.
        Assert.Equal(Db.Problem, result.message);
    }
}
