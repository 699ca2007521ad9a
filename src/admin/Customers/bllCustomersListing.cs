/*
 * Admin customer operations, each a call to the sp_CustomerInfo procedure with a different
 * @CallType: 1 feeds the search, 2 is sent by setActiveInactiveCustomer and 3 by DeleteCustomer.
 * Results go back through a ref AppResultSet whose success starts true and turns false with a
 * message on an exception or when the procedure's first value is "0". The two update methods keep
 * the DBAccess object, the reader and the result text in instance fields, so every call overwrites
 * the values the previous call left.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DataAccess;

namespace DORROVIA.OBDEREL.BusinessLogicLayer.admin.Customers
{
    public class bllCustomersListing
    {

        /// <summary>
        /// The first value the last call's procedure returned; each call starts it at "0".
        /// </summary>
        private String Sucess = "0";


        private DataAccess.DBAccess objData;

        private DataSet returnDs;
        private SqlDataReader dr;

        /// <summary>
        /// Passes all seven filters through as given and leaves the matching rules to the
        /// procedure. On an exception it returns the empty DataSet created before the try, so
        /// callers must check appResultSet.success rather than the DataSet.
        /// </summary>
        public DataSet getCustomersList(ref Common.AppResultSet appResultSet, String strSearchName
                                                                            , String strSearchEmail
                                                                            , String strSearchLoginId
                                                                            , String strSearchPhoneNo
                                                                            , String strSearchZipCode
                                                                            , String strSearchCountry
                                                                            , String strSearchStatus)
        {

            objData = new DBAccess();
            returnDs = new DataSet();
            appResultSet.success = true;

            try
            {
                returnDs = objData.RunSPReturnDataSet("sp_CustomerInfo"
                                                    , new SqlParameter("@CallType", 1)
                                                    , new SqlParameter("@CustomerName", strSearchName)
                                                    , new SqlParameter("@Email", strSearchEmail)
                                                    , new SqlParameter("@LoginId", strSearchLoginId)
                                                    , new SqlParameter("@PhoneNo", strSearchPhoneNo)
                                                    , new SqlParameter("@ZipCode", strSearchZipCode)
                                                    , new SqlParameter("@Country", strSearchCountry)
                                                    , new SqlParameter("@Status", strSearchStatus)
                                                    );
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return returnDs;
        }

        /// <summary>
        /// Call type 2 toggles or sets the customer's active state in the procedure; the first
        /// column of the first row decides success, where "0" or no row means failure.
        /// </summary>
        public void setActiveInactiveCustomer(ref Common.AppResultSet appResultSet, Int32 Id)
        {
            try
            {
                objData = new DBAccess();
                appResultSet.success = true;
                // Reset on each call because the field keeps the previous call's value. Without
                // it, an empty result after an earlier non-"0" result would be reported as a
                // success.
                Sucess = "0";
                dr = objData.RunSPReturnDR("sp_CustomerInfo"
                                                    , new SqlParameter("@CallType", 2)
                                                    , new SqlParameter("@CustomerId", Id)
                                                    );

                if (dr.HasRows)
                {
                    if (dr.Read())
                    {
                        // ToString makes the comparison textual: 1 gives "1" and passes, and a
                        // DBNull gives "" and also passes, since only the exact text "0" fails.
                        Sucess = dr[0].ToString();
                    }
                }

                if (Sucess == "0")
                {
                    appResultSet.success = false;
                    appResultSet.message = "Some problem has occur in database";
                }
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            finally
            {
                // Closes the reader on both the normal and the exception path; the null check
                // covers a field that was never assigned.
                if (dr != null) dr.Close();
            }
        }

        public void DeleteCustomer(ref Common.AppResultSet appResultSet, Int32 Id)
        {
            try
            {
                objData = new DBAccess();
                appResultSet.success = true;
                Sucess = "0";

                dr = objData.RunSPReturnDR("sp_CustomerInfo"
                                                    , new SqlParameter("@CallType", 3)
                                                    , new SqlParameter("@CustomerId", Id)
                                                    );

                if (dr.HasRows)
                {
                    if (dr.Read())
                    {
                        Sucess = dr[0].ToString();
                    }
                }

                if (Sucess == "0")
                {
                    appResultSet.success = false;
                    appResultSet.message = "Some problem has occur in database";
                }
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            finally
            {
                if (dr != null) dr.Close();
            }
        }

    }
}
