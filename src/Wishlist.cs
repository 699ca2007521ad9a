/*
 * Adds, lists and removes one user's wishlist entries through two stored procedures.
 * InsDelCustWishList serves both insert and delete, told apart by the @Call_Type value, and
 * FetchWishList returns a user's list. Each method resets the caller's AppResultSet to success,
 * then marks it failed with the exception text if the database call throws. A duplicate add is not
 * treated as a failure: the procedure's @AlreadyExists output is turned into a message returned
 * through the out parameter.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common = DORROVIA.OBDEREL.BusinessLogicLayer.Common;
using DBAccess = DataAccess.DBAccess;

namespace DORROVIA.OBDEREL.BusinessLogicLayer
{
    public class Wishlist
    {
        public void addInWishList(int userId, int productId, ref Common.AppResultSet appResultSet,out string message)
        {
		  // An out parameter must be assigned on every path, including the catch. An empty string
		  // therefore means either no duplicate or a failure, and success tells the two apart.
		  message = "";
            appResultSet.success = true;
            try
            {
                DBAccess dba = new DBAccess();
                // The sizes on the Int and BigInt parameters have no effect on those fixed-size
                // types. Only the Char size of 1 matters, because it fixes the width of the
                // returned flag.
                SqlParameter[] sqlParams = { new SqlParameter("@Call_Type", SqlDbType.Int, 1000),
                                             new SqlParameter("@Id", SqlDbType.BigInt, 1000), 
                                             new SqlParameter("@UserId", SqlDbType.BigInt, 1000),
                                             new SqlParameter("@ProductId", SqlDbType.BigInt, 100),
                                             new SqlParameter("@AlreadyExists", SqlDbType.Char, 1)
                                           };
                sqlParams[0].Value = 2;
                // @Id is always 0 on this path; only deleteFromWishList sends a real entry id.
                sqlParams[1].Value = 0;
                sqlParams[2].Value = userId;
                sqlParams[3].Value = productId;
                
                sqlParams[4].Direction = ParameterDirection.Output;
                dba.RunSP("InsDelCustWishList", sqlParams);
                // If the procedure leaves the output NULL, Value is DBNull.Value, whose ToString
                // is "". The test then fails and message stays empty.
                if (sqlParams[4].Value.ToString() == "Y")
                {
                    message = "This Product is already in your wishlist.";
                }
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
        }

        /// <summary>
        /// On failure the empty DataSet created above is returned, so callers must read success
        /// before binding the result.
        /// </summary>
        public DataSet getWishList(int userId, ref Common.AppResultSet appResultSet) 
        {
            appResultSet.success = true;
            DataSet ds = new DataSet();
            try
            {
                DBAccess dba = new DBAccess();
                SqlParameter[] sqlParams = { new SqlParameter("@UserId", SqlDbType.BigInt, 1000)
                                           };
                sqlParams[0].Value = userId;
                ds = dba.RunSPReturnDataSet("FetchWishList", sqlParams);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return ds;
        }

        public void deleteFromWishList(int Id, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            try
            {
                DBAccess dba = new DBAccess();
                SqlParameter[] sqlParams = { new SqlParameter("@Call_Type", SqlDbType.Int, 1000),
                                             new SqlParameter("@Id", SqlDbType.BigInt, 1000), 
                                             new SqlParameter("@AlreadyExists", SqlDbType.Char, 1)
                                           };
                sqlParams[0].Value = 1;
                sqlParams[1].Value = Id;
                sqlParams[2].Direction = ParameterDirection.Output;
                dba.RunSP("InsDelCustWishList", sqlParams);             
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
        }

    }

}
