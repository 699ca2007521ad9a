/*
 * Lists, reads, deletes and toggles rows of the UserRoles table through SQL text run by DBAccess.
 * The methods that take a string id parse it to a long first and report "Invalid Id" without
 * querying when that fails. Every database failure sets the ref AppResultSet to false with the
 * exception message.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DataAccess;
using static DORROVIA.OBDEREL.BusinessLogicLayer.Common;

namespace DORROVIA.OBDEREL.BusinessLogicLayer.admin.mastersControl
{

    public class bllRolesListing 
    {

        # region "Methods"

        public DataSet getAllRoles(ref AppResultSet appResultSet)
        {
            appResultSet.success = true;

            string strSQL = "SELECT Id,Name,Description,";
            // Status 1 shows as 'Active' and any other value, 0 or NULL included, as 'DeActive'.
            // Roles are sorted by name.
            strSQL += "Status = CASE WHEN Status=1 THEN 'Active' ELSE 'DeActive'END";
            strSQL += ",CreatedOn,ModifiedOn ";
            strSQL += " FROM UserRoles";
            strSQL += " ORDER BY Name";
            DataAccess.DBAccess objData = new DBAccess();
            DataSet returnDs = new DataSet();

            try
            {
                returnDs = objData.RunSQLReturnDS(strSQL);

            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return returnDs;
        }

        public DataSet getRolesDetails(int Id, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;

            string strSQL = "SELECT Id,Name,Description,Status,CreatedOn,ModifiedOn ";
            strSQL += " FROM UserRoles";
            // Returns the raw Status value, unlike the listing, and an empty table when the id has
            // no row.
            strSQL += " WHERE Id=" + Id;
          
            DataAccess.DBAccess objData = new DBAccess();
            DataSet returnDs = new DataSet();


            try
            {
                returnDs = objData.RunSQLReturnDS(strSQL);

            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return returnDs;
        }

        public void deleteRoles(string id, ref AppResultSet appResultSet)
        {

            appResultSet.success = true;

            long lngId;
            // TryParse rejects blanks and text such as "abc", so only a whole number reaches the
            // DELETE.
            if (!long.TryParse(id, out lngId))
            {
                appResultSet.success = false;
                appResultSet.message = "Invalid Id";
                return;
            }

            string strDel = "DELETE FROM UserRoles WHERE Id =" + lngId;
            DataAccess.DBAccess objData = new DBAccess();


            try
            {
                objData.RunSQL(strDel);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
        }

        public void activeDeactiveRoles(string id, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;

            long lngId;
            if (!long.TryParse(id, out lngId))
            {
                appResultSet.success = false;
                appResultSet.message = "Invalid Id";
                return;
            }

            // Flips the flag in one statement: 0 becomes 1, and any other value, NULL included,
            // becomes 0. So two calls on an active role with Status 1 leave it at 1 again.
            string strSQL = "UPDATE UserRoles SET Status = CASE WHEN Status=0 THEN 1 ELSE 0 END WHERE Id =" + lngId;
            DataAccess.DBAccess objData = new DBAccess();


            try
            {
                objData.RunSQL(strSQL);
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
