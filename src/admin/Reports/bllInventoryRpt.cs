/*
 * Fetches the inventory report by running the InventoryReport stored procedure with no parameters,
 * and reports any failure through the caller's AppResultSet.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data.SqlClient;
using DataAccess;

/// <summary>
/// Summary description for bllInventoryRpt
/// </summary>
namespace DORROVIA.OBDEREL.BusinessLogicLayer.admin.Reports
{
    public class bllInventoryRpt
    {
        #region Methods

        public DataSet getAllProducts(ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            DBAccess db = new DBAccess();
            DataSet ds = new DataSet();
            try
            {
                ds = db.RunSPReturnDataSet("InventoryReport", new SqlParameter[0]);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            // If the procedure call throws, the DataSet created above comes back empty rather than
            // null.
            return ds;
        }
        #endregion
    }
}
