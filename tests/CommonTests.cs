using DORROVIA.OBDEREL.BusinessLogicLayer;
using DORROVIA.OBDEREL.BusinessLogicLayer.admin.catalogue;
using Xunit;

public class CommonTests
{
    [Fact]
    public void DuplicateCheck()
    {
        Db.Exec("INSERT INTO Category (Name) VALUES ('Pendants')");
        long id = Db.LastId("Category");
        var result = Db.Result();
        var common = new Common();
        Assert.True(common.IsExistRecord("Category", "Name", "Pendants", ref result, "1=1"));
        Assert.False(common.IsExistRecord("Category", "Name", "Pendants", ref result, "Id<>" + id));
        Assert.True(common.IsExistRecord("Category", "Name", "", ref result, "Id=" + id));

        var product = new bllCreateProduct();
        Assert.True(product.IsExistRecordForSingleColumn("Category", "Name", "Pendants", ref result));
        Assert.False(product.IsExistRecordForSingleColumn("Category", "Name", "O'Brien", ref result));
        Assert.False(product.IsExistRecordForSingleColumn("Category", "Name", "Pendants", ref result, "Id<>" + id));
        Assert.True(result.success);
    }

    [Fact]
    public void SqlOnAMissingTableSetsSuccessFalse()
    {
        var result = Db.Result();
        Assert.False(new Common().IsExistRecord("NoSuchTable", "Name", "x", ref result, "1=1"));
        Assert.False(result.success);
        Assert.Equal(Db.Problem, result.message);
    }
}
