using System.Linq;
using System.Data;
using DataAccess;
using DORROVIA.OBDEREL.BusinessLogicLayer;
using DORROVIA.OBDEREL.BusinessLogicLayer.admin.mastersControl;
using Xunit;

public class RolesTests
{
    [Fact]
    public void RolesListing()
    {
        new DBAccess().RunSQL("INSERT INTO UserRoles (Id, Name, Description, Status) VALUES (5001, 'Packer', 'Packs orders', 1)");
        var roles = new bllRolesListing();
        var result = new Common.AppResultSet();
        DataSet all = roles.getAllRoles(ref result);
        Assert.True(result.success);
        Assert.Contains(all.Tables[0].Rows.Cast<DataRow>(), r => r["Name"].ToString() == "Packer" && r["Status"].ToString() == "Active");
    }
}
