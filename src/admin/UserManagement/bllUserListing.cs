/*
 * Lists users and changes one user's row at a time, using SQL text built in code. Each change
 * method first parses the id with long.TryParse and stops with success false when it is not a
 * number, so only a parsed integer reaches the SQL text. The listing joins the first and last
 * name, turns Status into a label and looks up each user's role name.
 */
using System;
using System.Data;
using System.Web;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DataAccess;

/// <summary>
/// Summary description for bllUserListing
/// </summary>
namespace DORROVIA.OBDEREL.BusinessLogicLayer.admin.UserManagement
{
    public class bllUserListing
    {
        #region Method

        public DataSet getAllUsers(ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            string strSQL = "SELECT Id,(FirstName +' ' +  LastName) AS Name,LoginId,";
            // Status 1 shows as Active, and every other value, NULL included, shows as DeActive.
            strSQL += "Status = CASE WHEN Status=1 THEN 'Active' ELSE 'DeActive'END";
            strSQL += ",LoggedIn,Locked,LastLogin ";
            // Role is looked up by RoleId and comes back NULL when no UserRoles row matches.
            strSQL += ",(SELECT Name From UserRoles WHERE Id=RoleId) As Role";
            strSQL += ",CreatedOn,ModifiedOn ";
            // Only rows whose RoleID is one of these two values are listed. ORDER BY Name then
            // sorts on the FirstName + ' ' + LastName alias.
            strSQL += " FROM [User] where RoleID in(1000,1026)";
            strSQL += " ORDER BY Name";
            DBAccess db = new DBAccess();
            DataSet ds = new DataSet();
            try
            {
                ds = db.RunSQLReturnDS(strSQL);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return ds;
        }

        public void deleteUser(string id,ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            long userId;
            // For an id such as "12a", TryParse fails and the method returns before touching the
            // database. The stored message then reads as the generic text because of the
            // AppResultSet setter.
            if (!long.TryParse(id, out userId))
            {
                appResultSet.success = false;
                appResultSet.message = "Invalid id";
                return;
            }
            string strSQL = "DELETE FROM [User] WHERE Id =" + userId;
            DBAccess db = new DBAccess();
            try
            {
                db.RunSQL(strSQL);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
        }

        public void activeDeactiveUser(string id,ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            long userId;
            if (!long.TryParse(id, out userId))
            {
                appResultSet.success = false;
                appResultSet.message = "Invalid id";
                return;
            }
            // Toggles Status: 0 becomes 1, and 1 or any other value, NULL included, becomes 0.
            string strSQL = "UPDATE [User] SET Status = CASE WHEN Status=0 THEN 1 ELSE 0 END WHERE Id =" + userId;
            DBAccess db = new DBAccess();
            try
            {
                db.RunSQL(strSQL);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
        }

        public void lockUnlockUser(string id,ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            long userId;
            if (!long.TryParse(id, out userId))
            {
                appResultSet.success = false;
                appResultSet.message = "Invalid id";
                return;
            }
            // Locked holds text compared with 'false', and any value other than 'false' becomes
            // 'false', so locking and unlocking alternate. BadTrial is reset to 0 in both
            // directions.
            string strSQL = "UPDATE [User] SET Locked = CASE WHEN Locked='false' THEN 'true' ELSE 'false' END,BadTrial=0  WHERE Id =" + userId;
            DBAccess db = new DBAccess();
            try
            {
                db.RunSQL(strSQL);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
        }

        public void endUserSession(string id,ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            long userId;
            if (!long.TryParse(id, out userId))
            {
                appResultSet.success = false;
                appResultSet.message = "Invalid id";
                return;
            }
            // Unlike the toggles above, this always sets LoggedIn to 'false' and stamps LogoutTime
            // with the database server's clock, so repeating it only moves LogoutTime.
            string strSQL = "UPDATE [User] SET LoggedIn = 'false',LogoutTime=GETDATE()  WHERE Id =" + userId;
            DBAccess db = new DBAccess();
            try
            {
                db.RunSQL(strSQL);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
        }

        #endregion
    }
}
