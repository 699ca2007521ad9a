/*
 * Reads customer order data for the admin views from the sp_CustomerInfo procedure. Call type 4
 * lists one customer's orders under search filters, and call type 7 returns a single order. Both
 * methods set appResultSet.success to true, turn it false with the exception message on a failure,
 * and return the DataSet either way.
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
    public class bllViewCustomerDetails
    {
        private DataAccess.DBAccess objData;
        private DataSet returnDs;

        public DataSet getCustomerOrderDetails(ref Common.AppResultSet appResultSet, String strSearchOrderId, String strSearchDateForm
                                             , String strSearchDateTo, String strSearchOrderStatus, String strSearchCategory
                                             , String CustomerId)
        {

            objData = new DBAccess();
            returnDs = new DataSet();
            appResultSet.success = true;

            try
            {
                // Every filter is sent as a string, including the dates and the category, so
                // parsing and handling of empty values are left to the procedure.
                // strSearchDateForm feeds @DateFrom.
                returnDs = objData.RunSPReturnDataSet("sp_CustomerInfo"
                                                    , new SqlParameter("@CallType",4)
                                                    , new SqlParameter("@CustomerId",CustomerId)
                                                    , new SqlParameter("@OrderId",strSearchOrderId)
                                                    , new SqlParameter("@DateFrom",strSearchDateForm)
                                                    , new SqlParameter("@DateTo",strSearchDateTo)
                                                    , new SqlParameter("@OrderStatus",strSearchOrderStatus)
                                                    , new SqlParameter("@CategoryId",strSearchCategory)
                                                    );
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return returnDs;
        }

        public DataSet getOrderDetails(ref Common.AppResultSet appResultSet, String strOrderId)
        {
            objData = new DBAccess();
            returnDs = new DataSet();
            appResultSet.success = true;

            try
            {
                // Only @CallType and @OrderId are sent. When the call throws, the empty DataSet
                // created above is returned with success false.
                returnDs = objData.RunSPReturnDataSet("sp_CustomerInfo"
                                                    , new SqlParameter("@CallType",7)
                                                    , new SqlParameter("@OrderId", strOrderId)
                                                    );
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return returnDs;
        }
    }
}
