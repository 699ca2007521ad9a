/*
 * Wraps the single stored procedure InsUpdCallforPrice. Every method sends a different @Call_Type
 * value, runs the call on a new DBAccess, and reports the outcome through the caller's
 * AppResultSet. Each method first sets success to true. It sets success to false and copies the
 * exception message only when the database call throws, so no exception reaches the caller. The
 * read methods then return an empty DataSet, so callers must check success rather than the result.
 * Nothing is kept between calls.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBAccess = DataAccess.DBAccess;
using DORROVIA.OBDEREL.BusinessLogicLayer;
using static DORROVIA.OBDEREL.BusinessLogicLayer.Common; 

namespace BusinessLogicLayer.admin.Sales
{
    public class bllCallforPrice
    {
        public DataSet getCallforprice(ref AppResultSet appResultSet)
		{
			appResultSet.success = true;
			DBAccess dba = new DBAccess();
			DataSet ds = new DataSet();
			SqlParameter[] sqlParams = {
									   new SqlParameter("@Call_Type",4)
								   };
			try
			{
				ds = dba.RunSPReturnDataSet("InsUpdCallforPrice", sqlParams);
			}
			catch (Exception ex)
			{
				appResultSet.success = false;
				appResultSet.message = ex.Message;
			}
			return ds;
		}
		public DataSet getCallforprice(int id, ref AppResultSet appResultSet)
		{
			appResultSet.success = true;
			DBAccess dba = new DBAccess();
			DataSet ds = new DataSet();
			SqlParameter[] sqlParams = {
									   new SqlParameter("@Call_Type",5),
                                        new SqlParameter("@ID",id)
								   };
			try
			{
				ds = dba.RunSPReturnDataSet("InsUpdCallforPrice", sqlParams);
			}
			catch (Exception ex)
			{
				appResultSet.success = false;
				appResultSet.message = ex.Message;
			}
			return ds;
		}

        public DataSet getMailConfiguration(int id, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            DBAccess dba = new DBAccess();
            DataSet ds = new DataSet();
            SqlParameter[] sqlParams = {
									   new SqlParameter("@Call_Type",6),
                                        new SqlParameter("@ID",id)
								   };
            try
            {
                ds = dba.RunSPReturnDataSet("InsUpdCallforPrice", sqlParams);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return ds;
        }

		public void UpdateOrderStatus(int id, string Content, int userId, ref AppResultSet appResultSet)
		{
			appResultSet.success = true;
			try
			{
				DBAccess dba = new DBAccess();
				// @Call_Type is created from its type alone, so it has no value until the
				// assignment right below.
				SqlParameter[] sqlParams = { new SqlParameter("@Call_Type", SqlDbType.Int), 
											new SqlParameter("@Id", id),											
											new SqlParameter("@ReplyContent", Content),                                   
                                            new SqlParameter("@USER_ID", userId),
								};
				sqlParams[0].Value = 3;

				dba.RunSP("[INSUPDCALLFORPRICE]", sqlParams);
			}
			catch (Exception ex)
			{
				appResultSet.success = false;
				appResultSet.message = ex.Message;
			}
		}

        public void UpdateMailConfiguration(int id, string Content, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            try
            {
                DBAccess dba = new DBAccess();
                SqlParameter[] sqlParams = { new SqlParameter("@Call_Type", SqlDbType.Int), 
											new SqlParameter("@Id", id),											
											new SqlParameter("@ReplyContent", Content)};
                sqlParams[0].Value = 7;

                dba.RunSP("[INSUPDCALLFORPRICE]", sqlParams);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
        }
    }
}
