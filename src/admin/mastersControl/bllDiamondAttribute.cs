/*
 * Maintains diamond attribute master data. It saves through the InsUpdAttribute stored procedure,
 * reads rows from DiamondAttribute (all rows, by Id, or by Attributeid), looks up a row in
 * Attribute by name, and deletes by Id. Each method builds its own DBAccess and starts by marking
 * the caller's AppResultSet successful. On an exception it sets success to false with the
 * exception message and returns the empty DataSet or DataTable it created at the start.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using static DORROVIA.OBDEREL.BusinessLogicLayer.Common;
using DataAccess;

namespace DORROVIA.OBDEREL.BusinessLogicLayer.admin.mastersControl
{
    public class bllDiamondAttribute
    {
		/// <summary>
		/// Passes all five struct fields to InsUpdAttribute, with each parameter's type inferred
		/// from its value. The caller chooses Call_Type, and nothing is read back, so the id of a
		/// new row is not returned.
		/// </summary>
		public void saveAttribute(StructAttribute stAttribute, ref AppResultSet appResultSet)
		{
			appResultSet.success = true;
			
			// create class instance
			DBAccess dbAccess = new DBAccess();
			try
			{
				// build sql params
				SqlParameter[] sqlParameters = new SqlParameter[5]; 

				sqlParameters[0] = new SqlParameter("@Call_Type", stAttribute.Call_Type);
				sqlParameters[1] = new SqlParameter("@ID", stAttribute.ID);
				sqlParameters[2] = new SqlParameter("@User_ID", stAttribute.UserId);
				sqlParameters[3] = new SqlParameter("@Name", stAttribute.Name);
				sqlParameters[4] = new SqlParameter("@Attribute_ID", stAttribute.AttributeID);
			
				dbAccess.RunSP("InsUpdAttribute", sqlParameters);
			}
			catch (Exception ex)
			{
				appResultSet.success = false;
				appResultSet.message = ex.Message;
			}
		}

        public DataSet getAttribute(ref AppResultSet appResultSet)
        {
            appResultSet.success = true;

            // create dataset
            DataSet dsResult = new DataSet();

            // create class instance
            DBAccess dbAccess = new DBAccess();

            // build sql
            string sSQL = "";

			// Every row of DiamondAttribute, ordered by Name.
			sSQL = "Select Id,[Name],CreatedOn,ModifiedOn ";
			sSQL += " From DiamondAttribute";
			sSQL += " ORDER BY Name";

            try
            {
                dsResult = dbAccess.RunSQLReturnDS(sSQL);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return dsResult;
        }

        public DataSet getAttribute(ref AppResultSet appResultSet, int id)
        {
            appResultSet.success = true;

            // create dataset
            DataSet dsResult = new DataSet();

            // create class instance
            DBAccess dbAccess = new DBAccess();

            // build sql
            string sSQL = "";
			sSQL = "Select Id,[Name],CreatedOn,ModifiedOn";
			sSQL += " From DiamondAttribute";
			// Narrows the same query to the row whose Id matches.
			sSQL += " Where id=" + id;
			sSQL += " ORDER BY Name";

			try 
			{
                dsResult = dbAccess.RunSQLReturnDS(sSQL);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return dsResult;
        }

		public DataTable getAttributeID(ref AppResultSet appResultSet, string name)
		{
			appResultSet.success = true;

			// create datatable
			DataTable dtResult = new DataTable();

			// create class instance
			DBAccess dbAccess = new DBAccess();

			// build sql
			string sSQL = "";
			sSQL = "Select Id,[Name]";
			sSQL += " From Attribute";
			// Reads from Attribute rather than DiamondAttribute and returns a DataTable instead of
			// a DataSet. Single quotes in the name are doubled so the name stays one SQL string
			// literal.
			sSQL += " Where name='" + (name == null ? null : name.Replace("'", "''")) + "'";

			try
			{
				dtResult = dbAccess.RunSQLReturnDataTable(sSQL);
			}
			catch (Exception ex)
			{
				appResultSet.success = false;
				appResultSet.message = ex.Message;
			}
			return dtResult;
		}

		public DataSet getAttribute(ref AppResultSet appResultSet, int id, int attributeID)
		{
			appResultSet.success = true;

			// create dataset
			DataSet dsResult = new DataSet();

			// create class instance
			DBAccess dbAccess = new DBAccess();

			// build sql
			string sSQL = "";
			sSQL = "Select Id,[Name],CreatedOn,ModifiedOn";
			sSQL += " From DiamondAttribute";
			// Selects the DiamondAttribute rows whose Attributeid column matches, ordered by Name.
			sSQL += " Where Attributeid=" + attributeID;
			sSQL += " ORDER BY Name";

			try 
			{
				dsResult = dbAccess.RunSQLReturnDS(sSQL);
			}
			catch (Exception ex)
			{
				appResultSet.success = false;
				appResultSet.message = ex.Message;
			}
			return dsResult;
		}

		public void deleteAttribute(string id, ref AppResultSet appResultSet)
		{
			appResultSet.success = true;

			long attributeId;
			// The id arrives as a string and must parse as a long before any SQL runs. Example:
			// "12" produces DELETE FROM DiamondAttribute WHERE Id =12, while "12a" or null stops
			// here with the message "Invalid id." and the database is never called.
			if (!long.TryParse(id, out attributeId))
			{
				appResultSet.success = false;
				appResultSet.message = "Invalid id.";
				return;
			}
			
			// build SQL
			string sSQL = "DELETE FROM DiamondAttribute WHERE Id =" + attributeId;

			// create class instance
			DBAccess dbAccess = new DBAccess();
			try
			{
				dbAccess.RunSQL(sSQL);
			}
			catch (Exception ex)
			{
				appResultSet.success = false;
				appResultSet.message = ex.Message;
			}
		}

		//Structure to save Attribute name and call for its saving and updating
		public struct StructAttribute
		{
			public string Name;
			public int Call_Type;
			public int AttributeID;
			public int UserId;
			public int ID;
		}
    }
}
