/*
 * Fills a DropDownList with categories from the sp_MasterPopulated procedure called with call type
 * 1. It binds CategoryName as the text and Id as the value, then puts a "Category" entry first.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DataAccess;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace DORROVIA.OBDEREL.BusinessLogicLayer
{
    public class MasterPopulate 
    {
        DataTable dt;
        DBAccess objData;
        public void populateCategory(DropDownList ddlCategory)
        {

            objData = new DBAccess();

            try
            {
                dt = objData.RunSPReturnDataTable("sp_MasterPopulated"
                                                    , new SqlParameter("@CallType", 1));

                ddlCategory.DataTextField = "CategoryName";
                ddlCategory.DataValueField = "Id";
                ddlCategory.DataSource = dt;
                ddlCategory.DataBind();
                // The prompt is inserted after DataBind so the binding does not drop it. At index
                // 0 it is the first item shown, and its value "0" tells callers that no real Id
                // was chosen.
                ddlCategory.Items.Insert(0, new ListItem("Category", "0"));
                dt.Dispose();
                dt = null;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
