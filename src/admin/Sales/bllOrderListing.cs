/*
 * Admin order queries and updates. Most reads build SQL text over the Order, USER, UserRoles,
 * OrderDetails, Product, ProductMetalSizeDetails and OrderStatusHistory tables and run it through
 * DBAccess.RunSQLReturnDS. Status updates and tracking lookups go through the UpdOrderStatus and
 * AuthOrderTrackDetails procedures. Each method sets the ref AppResultSet to success first and, on
 * an exception, sets it false with the exception message instead of throwing. The methods that
 * return a DataSet hand back the one they hold at that point. The id-based queries take int
 * values, and deleteOrder parses its string id to a long before building its statement.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DataAccess;
using static DORROVIA.OBDEREL.BusinessLogicLayer.Common;

namespace DORROVIA.OBDEREL.BusinessLogicLayer.admin.Sales
{

    public class bllOrderListing
    {

        # region "Methods"

        public DataSet getAllOrders(ref AppResultSet appResultSet)
        {
            appResultSet.success = true;

            string strSQL = "SELECT O.Id,O.OrderNo";

            // Casting to money and converting with style 1 gives text with thousands separators
            // and two decimals. For example, 1234.5 becomes "1,234.50", so TotalPrice comes back
            // as a string, not a number.
            strSQL += ",convert(varchar,cast(O.TotalPrice as money),1) AS TotalPrice";

            strSQL += ",O.OrderStatus,O.CreatedOn,OrderStatus";
            strSQL += ",(U.FirstName + ' ' + U.LastName) As UserName,U.emailAddress,U.PrimaryPhone,U.LastLogin";
            strSQL += ",R.Name as Type";
            strSQL += " FROM [Order] O";
            // The inner joins keep only orders whose user exists and whose user's role exists in
            // UserRoles. The newest CreatedOn comes first.
            strSQL += " INNER JOIN [USER] U ON  O.UserId=U.Id";
            strSQL += " INNER JOIN [UserRoles] R ON  R.Id=U.RoleId";
            strSQL += " ORDER BY CreatedOn DESC";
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

        /// <summary>
        /// Holds the search inputs for orders. The two amount bounds are decimals; the dates and
        /// every other field are strings.
        /// </summary>
        public struct structOrderSearch
        {
            public string customerName;
            public string EmailAddress;
            public string OrderNo;
            public string Phone;
            public decimal TotalAmountFrom;
            public decimal TotalAmountTo;
            public string orderDateFrom;
            public string orderDateTo;
            public string Country;
            public string orderStatus;
        }

        /// <summary>
        /// Builds the same newest-first listing as the parameterless overload but without the
        /// UserRoles join. So there is no Type column, and orders are kept even when the user's
        /// role has no row.
        /// </summary>
        public DataSet getAllOrders(structOrderSearch stOrder, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;

            string strSQL = "SELECT O.Id,O.OrderNo";

            strSQL += ",convert(varchar,cast(O.TotalPrice as money),1) AS TotalPrice";

            strSQL += ",O.OrderStatus,O.CreatedOn,OrderStatus";
            strSQL += ",(U.FirstName + ' ' + U.LastName) As UserName,U.emailAddress,U.PrimaryPhone,U.LastLogin";
            strSQL += " FROM [Order] O";
            strSQL += " INNER JOIN [USER] U ON  O.UserId=U.Id";
            strSQL += " ORDER BY CreatedOn DESC";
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

        public DataSet getOrderDetails(int orderId, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;

            string strSQL = "SELECT O.Id,O.OrderNo";
            strSQL += ",convert(varchar,cast(O.TotalPrice as money),1) AS TotalPrice";
            // Total, Discount and Tax get the same money style 1 text format as TotalPrice.
            strSQL += ",convert(varchar,cast(O.Total as money),1) AS Total";
            strSQL += ",convert(varchar,cast(O.Discount as money),1) AS Discount";
            strSQL += ",convert(varchar,cast(O.Tax as money),1) AS Tax";
            strSQL += ",O.OrderStatus,O.CreatedOn,OrderStatus";
            strSQL += ",(U.FirstName + ' ' + U.LastName) As UserName,U.emailAddress,U.PrimaryPhone,U.LastLogin";
            strSQL += ",U.AddressLine1,U.AddressLine2,U.City,U.State,U.Country,U.Postal";
            strSQL += " FROM [Order] O";
            strSQL += " INNER JOIN [USER] U ON  O.UserId=U.Id";
            // The int orderId selects one order. With no match, or when the order's user row is
            // absent, the table is empty and success stays true.
            strSQL += " WHERE O.Id=" + orderId;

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

        public DataSet getOrderHistory(int orderId, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;

            // Date style 101 yields mm/dd/yyyy text that fits the CHAR(10), and the history lists
            // the highest Id first.
            string strSQL = "SELECT Id,OrderId,CONVERT(CHAR(10),[Date],101) AS Date, Status,Description,CreatedOn FROM OrderStatusHistory ";
            strSQL += " WHERE OrderId=" + orderId;
            strSQL += " ORDER BY Id DESC";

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

        public DataSet getOrderProducts(int orderId, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;

            string strSQL = "SELECT convert(varchar,cast(OD.UnitPrice as money),1) AS UnitPrice,convert(varchar,cast(OD.TotalPrice as money),1) AS TotalPrice";
            strSQL += ",OD.*,P.Code,P.Name,P.Description,AttributeId,PMSD.Description AS Attribute ";
            strSQL += " FROM OrderDetails OD";
            strSQL += " INNER JOIN Product P ON OD.ProductId=P.Id";
            // Each order line must match both a product and the size-details row that has the same
            // product and AttributeId; lines with no such row are left out. PMSD.Description is
            // returned as Attribute, and rows are sorted by product Name.
            strSQL += " INNER JOIN ProductMetalSizeDetails PMSD On PMSD.productId=OD.productId  AND PMSD.Id = OD.AttributeId ";

            strSQL += " WHERE OrderId=" + orderId;
            strSQL += " ORDER BY Name ASC";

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

        public void UpdateOrderStatus(int id,string Status,string Date,string Desc,
            int userId, string transactionId,ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            string[] arrDate;

            try
            {
                DataAccess.DBAccess objData = new DBAccess();
                // The seven parameters are filled by position below, so their order here must stay
                // in step with the index assignments.
                SqlParameter[] spParamters = {new SqlParameter("@Call_Type", SqlDbType.Int,1000),
                    new SqlParameter("@Id",SqlDbType.BigInt,1000),
                    new SqlParameter("@Status",SqlDbType.VarChar,50),
                    new SqlParameter("@Date",SqlDbType.VarChar,100),
                    new SqlParameter("@Description",SqlDbType.VarChar,500),
                    new SqlParameter("@UserId",SqlDbType.BigInt,1000),
                    new SqlParameter("@TransactionId",SqlDbType.VarChar,50)
                };


                // An id of 0 sends call type 2 and any other id sends 3, so one procedure serves
                // both cases.
                if (id == 0)
                    spParamters[0].Value = 2;
                else
                    spParamters[0].Value = 3;

                spParamters[1].Value = id;
                spParamters[2].Value = Status;
                if (Date != "")
                {
                    // The first two '/'-separated parts swap places: input 1/2/3 is sent as 2/1/3.
                    // A value with fewer than three parts throws IndexOutOfRangeException, which
                    // the catch turns into success false. An empty string sends DBNull instead.
                    arrDate = Date.Split('/');
                    spParamters[3].Value = arrDate[1] + "/" + arrDate[0] + "/" + arrDate[2];
                }
                else
                    spParamters[3].Value = System.DBNull.Value; ;
 
                spParamters[4].Value = Desc;
                spParamters[5].Value = userId;
                spParamters[6].Value = transactionId;

                objData.RunSP("UpdOrderStatus", spParamters);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
        }

        public void deleteOrder(string id, ref AppResultSet appResultSet)
        {

            appResultSet.success = true;

            long lngId;
            // A non-numeric id such as "12a" fails here and returns "Invalid Id" without touching
            // the database.
            if (!long.TryParse(id, out lngId))
            {
                appResultSet.success = false;
                appResultSet.message = "Invalid Id";
                return;
            }

            // Only the parsed lngId goes into the statement, not the original string.
            string strDel = "DELETE FROM [Order] WHERE Id =" + lngId;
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

        public DataSet authorizeOrderForTracking(String orderNo, String email, ref Common.AppResultSet appResultSet)
        {

            appResultSet.success = true;
           DataSet dsCustomer = new DataSet();

            try
            {

                DataAccess.DBAccess objData = new DBAccess();
                // The order number and email are both sent as VarChar(100) values, and whatever
                // DataSet the procedure produces is returned as is.
                SqlParameter[] spParamters = {new SqlParameter("@OrderNo", SqlDbType.VarChar,100),
                    new SqlParameter("@Email",SqlDbType.VarChar,100)};


                spParamters[0].Value = orderNo;
                spParamters[1].Value = email;

                dsCustomer = objData.RunSPReturnDataSet("AuthOrderTrackDetails", spParamters);


            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return dsCustomer;
        }



        #endregion
    }

}
