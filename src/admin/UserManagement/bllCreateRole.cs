/*
 * Reads and saves user roles through stored procedures. getAllRoles lists the UserRoles table, and
 * saveRole sends a structRole's fields to InsUpdUserRole. Both report failure only through the
 * caller's AppResultSet, which holds success false after a caught exception.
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
/// Summary description for bllCreateRole
/// </summary>
namespace DORROVIA.OBDEREL.BusinessLogicLayer.admin.UserManagement
{
    public class bllCreateRole
    {
        #region Methods

        public DataTable getAllRoles(ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            SqlParameter[] arr = new SqlParameter[1];
            // CommonSelection receives the table name as a parameter value, so this call selects
            // from UserRoles.
            arr[0] = new SqlParameter("@TblName", "UserRoles");
            DBAccess db = new DBAccess();
            DataTable dt = new DataTable();
            try
            {
                dt = db.RunSPReturnDataTable("CommonSelection", arr);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            // On failure this returns the empty DataTable created above, not null.
            return dt;
        }
        #endregion

        #region Structure

        public struct structRole
        {
            public int Id;
            public int CallType;
            public string Name;
            public string Description;
            public int UserID;

        }
        #endregion

        public void saveRole(structRole structRole, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            try
            {

                
                DBAccess db = new DBAccess();
                SqlParameter[] para ={
                new SqlParameter("@Id",SqlDbType.BigInt,1000),
                new SqlParameter("@Call_Type",SqlDbType.Int), 
                new SqlParameter("@Name",SqlDbType.VarChar,100),
                new SqlParameter("@Description",SqlDbType.VarChar,100),
                new SqlParameter("@User_Id",SqlDbType.BigInt,1000)
                };

                // Values are assigned by array position, so this order must match the para array
                // above: Id, CallType, Name, Description, UserID.
                para[0].Value = structRole.Id;
                para[1].Value = structRole.CallType;
                para[2].Value = structRole.Name;
                para[3].Value = structRole.Description;
                para[4].Value = structRole.UserID;
                // Nothing is returned, so a caller learns the outcome only from
                // appResultSet.success.
                db.RunSP("InsUpdUserRole", para);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
        }
        

    }
}
