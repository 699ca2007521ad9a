/*
 * Reads and writes customer product feedback and site enquiries. Listing, existence checks and
 * deletion build SQL text by concatenation and run it through DBAccess's RunSQL helpers. Approval
 * and inserts go through the InsUpdCustFeedback and InsertEnquiry stored procedures, with a
 * @Call_Type value and typed parameters. Most methods set AppResultSet.success to true, then set
 * it false with the exception message if the call throws, and return an empty DataSet in that
 * case. isProdFeedbackPosted is the exception: it lets errors reach its caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using DBAccess = DataAccess.DBAccess;

using Common = DORROVIA.OBDEREL.BusinessLogicLayer.Common;

namespace DORROVIA.OBDEREL.BusinessLogicLayer.admin.Feedback
{
	public class bllFeedbackListing
	{
		/// <summary>
		/// Lists feedback joined to its author and product, newest first. A NoOfRows above 0 adds
		/// TOP n, while 0 or less returns every row. A productId of 0 covers all products, and a
		/// blank isApproved applies no approval filter. For example, 10, 7 and "Y" give SELECT TOP
		/// 10 CF.id,... WHERE 1=1 AND IsApproved='Y' AND ProductId=7 ORDER BY CF.CreatedOn DESC.
		/// </summary>
		public DataSet getAllFeedbacks(int NoOfRows, int productId, string isApproved, ref Common.AppResultSet appResultSet)
		{
			appResultSet.success = true;
			string sql = "SELECT ";
			if (NoOfRows > 0)
				sql = "SELECT TOP " + NoOfRows;

            // Style 101 turns CreatedOn into CHAR(10) text in mm/dd/yyyy form. The ORDER BY uses
            // the CF-qualified column, so sorting still follows the real date rather than this
            // text.
            sql += " CF.id,Rating,Heading,Feedback,(U.FirstName + ' ' + U.LastName) AS [Name],Convert(CHAR(10)"+
                    ",CF.CreatedOn,101) AS CreatedOn"+
                   ",P.[Name] AS ProdName,IsApproved,ApprovalDate";
			sql += " FROM CustomerFeedback CF";
			sql += " INNER JOIN [User] U ON CF.CreatedById=U.Id";
			sql += " INNER JOIN Product P ON P.Id=CF.ProductId";
			// The always-true 1=1 lets each optional filter be appended with a leading AND,
			// whether or not another filter came first.
			sql += " WHERE 1=1";
            // isApproved must not be null. Trim runs before the try, so a null throws to the
            // caller instead of being recorded in appResultSet. Quotes are doubled so the value
            // stays inside the literal; for example, Y'N becomes 'Y''N'.
            if (isApproved.Trim() != "")
                sql += " AND IsApproved='"+ isApproved.Replace("'", "''") +"'";
			if (productId != 0)
			{
				sql += " AND ProductId=" + productId;
			}
			sql += " ORDER BY CF.CreatedOn DESC";
			
			DBAccess dba = new DBAccess();
			DataSet ds = new DataSet();

			try
			{
				ds = dba.RunSQLReturnDS(sql);
			}
			catch (Exception ex)
			{
				appResultSet.success = false;
				appResultSet.message = ex.Message;
			}
			return ds;
		}
        /// <summary>
        /// Returns every Enquiry row ordered by Name, then by newest Dateposted. The columns are
        /// renamed to Id, topic, Comment and email, and a constant empty encryptid column is added.
        /// </summary>
        public DataSet getAllSiteFeedbacks(ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            string sql = "SELECT ";

            sql += " EnquiryID as Id,Name as topic,Enquiry as Comment,email,'' as encryptid";            
            sql += " FROM Enquiry";
            
            sql += " order by Name,Dateposted Desc";
            
            DBAccess dba = new DBAccess();
            DataSet ds = new DataSet();

            try
            {
                ds = dba.RunSQLReturnDS(sql);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return ds;
        }
		/// <summary>
		/// Same query and column names as the parameterless overload, limited to one EnquiryID. The
		/// ORDER BY only matters if several rows share that id.
		/// </summary>
		public DataSet getAllSiteFeedbacks(int feedbackid, ref Common.AppResultSet appResultSet)
		{
			appResultSet.success = true;
			string sql = "SELECT ";

			sql += " EnquiryID as Id,Name as topic,Enquiry as Comment,email,'' as encryptid";
			sql += " FROM Enquiry";
            sql += " Where EnquiryID="+ feedbackid;

			sql += " order by Name,Dateposted Desc";

			DBAccess dba = new DBAccess();
			DataSet ds = new DataSet();

			try
			{
				ds = dba.RunSQLReturnDS(sql);
			}
			catch (Exception ex)
			{
				appResultSet.success = false;
				appResultSet.message = ex.Message;
			}
			return ds;
		}
        /// <summary>
        /// Reports whether any row matches. ExceptCondition is inserted as raw SQL and must be a
        /// complete predicate. A null or empty value tests only that predicate. For example,
        /// Product, Name, A'B and Id&lt;&gt;5 give Select Name From Product Where Name='A''B' and
        /// Id&lt;&gt;5.
        /// </summary>
        public bool IsExistRecordForSingleColumn(string Table, string column, string value, ref Common.AppResultSet appResultSet, string ExceptCondition)
        {
            appResultSet.success = true;

            SqlDataReader dr;
            DBAccess dba = new DBAccess();
            String sql;
            bool isRecordExist = false;



            if (value == null || value == "")
                sql = "Select " + column + " From " + Table + " Where " + ExceptCondition;
            else
                sql = "Select " + column + " From " + Table + " Where " + column + "='" + value.Replace("'", "''") + "' and " + ExceptCondition;


            try
            {
                // An empty ExceptCondition leaves the WHERE clause incomplete. The resulting error
                // is caught below, and the method returns false.
                dr = dba.RunSQLReturnDR(sql);

                if (dr.HasRows)
                {
                    isRecordExist = true;
                }
                else
                    isRecordExist = false;
                dr.Close();
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            // False is returned for both "no row" and a failed query, so callers must check
            // success to tell them apart.
            return isRecordExist;
        }

        /// <summary>
        /// Returns true if the user has any feedback row for the product. The catch only rethrows,
        /// so database errors reach the caller and no AppResultSet is involved.
        /// </summary>
        public bool isProdFeedbackPosted(int productId, int userId)
        {
            string sql = "SELECT * FROM CustomerFeedback WHERE ProductId=" + productId +
                        " AND CreatedById=" + userId;
            
            DBAccess dba = new DBAccess();
            DataSet ds = new DataSet();

            try
            {
                ds = dba.RunSQLReturnDS(sql);
                // Tables[0] assumes the query produced at least one table; the null check covers
                // only the DataSet itself.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                    return true;
            }
            catch (Exception)
            {
                throw;
            }

            return false;
        }

        public void ApproveCustFeedback(int Id, string IsApproved, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            try
            {
                DBAccess dba = new DBAccess();
                SqlParameter[] sqlParams = { new SqlParameter("@Call_Type", SqlDbType.Int, 1000),
                                             new SqlParameter("@Id", SqlDbType.BigInt, 1000), 
                                             new SqlParameter("@IsApproved", SqlDbType.VarChar, 1)
                                           };
                sqlParams[0].Value = 3;
                sqlParams[1].Value = Id;
                sqlParams[2].Value = IsApproved;
                dba.RunSP("InsUpdCustFeedback", sqlParams);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
        }

        public void insertCustomerFeedback(int productId, int Rating, string Heading, string Comment, int userId, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            try
            {
                DBAccess dba = new DBAccess();
                SqlParameter[] sqlParams = { new SqlParameter("@Call_Type", SqlDbType.Int, 1000),
                                             new SqlParameter("@Id", SqlDbType.BigInt, 1000), 
                                             new SqlParameter("@Rating", SqlDbType.VarChar, 50),
                                             new SqlParameter("@Heading", SqlDbType.VarChar, 100), 
                                             new SqlParameter("@Feedback", SqlDbType.VarChar, 500),
                                             new SqlParameter("@UserId", SqlDbType.BigInt, 1000),
                                             new SqlParameter("@productId", SqlDbType.BigInt, 1000)
                                           };
                sqlParams[0].Value = 2;
                sqlParams[1].Value = 0;
                sqlParams[2].Value = Rating;
                sqlParams[3].Value = Heading;
                sqlParams[4].Value = Comment;
                sqlParams[5].Value = userId;
                sqlParams[6].Value = productId;
                dba.RunSP("InsUpdCustFeedback", sqlParams);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
        }

        public void insertGeneralFeedback(string Topic, string Comment, string email, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            try
            {
                DBAccess dba = new DBAccess();
                SqlParameter[] sqlParams = { new SqlParameter("@Call_Type", SqlDbType.Int, 1000),
                                             new SqlParameter("@Mode", SqlDbType.BigInt, 1000),
                                             new SqlParameter("@Id", SqlDbType.BigInt, 1000),                                              
                                             new SqlParameter("@Heading", SqlDbType.VarChar, 50), 
                                             new SqlParameter("@Feedback", SqlDbType.VarChar, 250),
                                             new SqlParameter("@email", SqlDbType.VarChar, 100)                                             
                                           };
                sqlParams[0].Value = 2;
                sqlParams[1].Value = 1;
                sqlParams[2].Value = 0;                
                sqlParams[3].Value = Topic;
                sqlParams[4].Value = Comment;
                sqlParams[5].Value = email;
                dba.RunSP("InsUpdCustFeedback", sqlParams);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
        }


        public void deleteFeedback(string id, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;

            long feedbackId;
            // Only a string that parses as a long reaches the SQL. For example, "12a" fails here
            // with a message and no statement runs, while "-5" parses and is used.
            if (!long.TryParse(id, out feedbackId))
            {
                appResultSet.success = false;
                appResultSet.message = "Invalid feedback id.";
                return;
            }

            // Deletes the CustomerFeedback row by Id directly, without going through
            // InsUpdCustFeedback.
            string sql = "DELETE FROM [CustomerFeedback] WHERE Id =" + feedbackId;
            DBAccess dba = new DBAccess();
            try
            {
                dba.RunSQL(sql);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
           
        }
        public void insertEnquiry(string Name, string Enquiry, string ContactNumber, string Email, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            try
            {
                DBAccess dba = new DBAccess();
                SqlParameter[] sqlParams = { new SqlParameter("@Call_Type", SqlDbType.Int, 1000),                                             
                                             new SqlParameter("@Name", SqlDbType.VarChar, 100), 
                                             new SqlParameter("@Enquiry", SqlDbType.VarChar, 1000),
                                             new SqlParameter("@ContactNumber", SqlDbType.VarChar, 100), 
                                             new SqlParameter("@Email", SqlDbType.VarChar, 100)                                
                                           };
                sqlParams[0].Value = 1;               
                sqlParams[1].Value = Name;
                sqlParams[2].Value = Enquiry;
                sqlParams[3].Value = ContactNumber;
                sqlParams[4].Value = Email;
                dba.RunSP("InsertEnquiry", sqlParams);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
        }               
	}
}
