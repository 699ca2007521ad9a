/*
 * Keeps a shopping cart as an in-memory DataTable and turns it into a saved order through stored
 * procedures. The cart is built by createCartTable, then changed by addItem, updateItem and
 * deleteItem, which each edit the passed table in place and also return it.
 * addShippingAndCreditCard then writes the user, shipping, card and delivery values onto every
 * row. generateOrder reads those values from the first row, prices the whole cart with getDiscount
 * and an optional tax, saves one header with saveOrder and then one detail per row with
 * saveOrderDetails. Errors are not thrown to the caller; they are reported through the success and
 * message fields of the AppResultSet passed by reference.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.Hosting;

using static DORROVIA.OBDEREL.BusinessLogicLayer.Common;
using DataAccess;
using System.Web;
using DORROVIA.OBDEREL.BusinessLogicLayer.admin.mastersControl;

namespace DORROVIA.OBDEREL.BusinessLogicLayer
{
    /// <summary>
    /// Has no fields, so an instance holds no state between calls; all cart state lives in the
    /// DataTable the caller keeps and passes back in.
    /// </summary>
    public class ShoppingCart
    {
        #region Struct
        /// <summary>
        /// Carries one line for addItem; RealPrice and Discount go into the lower-case realPrice
        /// and discount columns, and shoppingCartId is not copied, so new rows keep the column
        /// default of 0.
        /// </summary>
        public struct shoppingCartItem
        {
            public int shoppingCartId;
            public int categoryId;
            public string categoryName;
            public int productId;
            public int attributeId;
            public string productCode;
            public string productName;
            public string attribute;
            public int quantity;
            public decimal price;
            public decimal RealPrice;
            public decimal Discount;
            public int userId;
        }
        /// <summary>
        /// Holds the order header values and the values of one detail line at once; generateOrder
        /// fills the header part, then overwrites the detail part and Discount and TotalPrice for
        /// each cart row.
        /// </summary>
        private struct structOrder
        {
            public int Id;
            public string OrderNo;
            public int UserId;
            public decimal Total;
            public decimal Discount;
            public decimal Tax;
            public decimal TotalPrice;
            public int ShippingId;
            public int CreditCardId;
            public int ProductId;
            public int attributeId;
            public int Quantity;
            public decimal UnitPrice;
            public decimal RealPrice;
            public string deliveryDate;
        }
        #endregion

        #region Constructor
        public ShoppingCart() { }
        #endregion

        #region Methods
        #region Customer Site Cart Process
        /// <summary>
        /// Builds an empty cart table with 17 typed columns; the other methods read and write these
        /// columns by name, so a renamed column here must be renamed in them too.
        /// </summary>
        public DataTable createCartTable()
        {
            //create shopping cart table with single product
            DataTable shoppingCartTable = new DataTable();

            DataColumn detailDataColumn = new DataColumn();
            detailDataColumn.DataType = System.Type.GetType("System.Int32");
            detailDataColumn.ColumnName = "shoppingCartId";
            // Defaults let NewRow produce 0, "" or 0m for any column addItem does not set, so a
            // row built by addItem reads back as shoppingCartId 0.
            detailDataColumn.DefaultValue = 0;
            shoppingCartTable.Columns.Add(detailDataColumn);

            detailDataColumn = new DataColumn();
            detailDataColumn.DataType = System.Type.GetType("System.Int32");
            detailDataColumn.ColumnName = "categoryId";
            detailDataColumn.DefaultValue = 0;
            shoppingCartTable.Columns.Add(detailDataColumn);

            detailDataColumn = new DataColumn();
            detailDataColumn.DataType = System.Type.GetType("System.String");
            detailDataColumn.ColumnName = "categoryName";
            detailDataColumn.DefaultValue = "";
            shoppingCartTable.Columns.Add(detailDataColumn);

            detailDataColumn = new DataColumn();
            detailDataColumn.DataType = System.Type.GetType("System.Int32");
            detailDataColumn.ColumnName = "productId";
            detailDataColumn.DefaultValue = 0;
            shoppingCartTable.Columns.Add(detailDataColumn);

            detailDataColumn = new DataColumn();
            detailDataColumn.DataType = System.Type.GetType("System.Int32");
            detailDataColumn.ColumnName = "attributeId";
            detailDataColumn.DefaultValue = 0;
            shoppingCartTable.Columns.Add(detailDataColumn);

            detailDataColumn = new DataColumn();
            detailDataColumn.DataType = System.Type.GetType("System.String");
            detailDataColumn.ColumnName = "productCode";
            detailDataColumn.DefaultValue = "";
            shoppingCartTable.Columns.Add(detailDataColumn);

            detailDataColumn = new DataColumn();
            detailDataColumn.DataType = System.Type.GetType("System.String");
            detailDataColumn.ColumnName = "productName";
            detailDataColumn.DefaultValue = "";
            shoppingCartTable.Columns.Add(detailDataColumn);

            detailDataColumn = new DataColumn();
            detailDataColumn.DataType = System.Type.GetType("System.String");
            detailDataColumn.ColumnName = "attribute";
            detailDataColumn.DefaultValue = "";
            shoppingCartTable.Columns.Add(detailDataColumn);

            detailDataColumn = new DataColumn();
            detailDataColumn.DataType = System.Type.GetType("System.Int32");
            detailDataColumn.ColumnName = "quantity";
            detailDataColumn.DefaultValue = 0;
            shoppingCartTable.Columns.Add(detailDataColumn);

            detailDataColumn = new DataColumn();
            detailDataColumn.DataType = System.Type.GetType("System.Decimal");
            detailDataColumn.ColumnName = "price";
            detailDataColumn.DefaultValue = 0m;
            shoppingCartTable.Columns.Add(detailDataColumn);

            detailDataColumn = new DataColumn();
            detailDataColumn.DataType = System.Type.GetType("System.Decimal");
            detailDataColumn.ColumnName = "realPrice";
            detailDataColumn.DefaultValue = 0m;
            shoppingCartTable.Columns.Add(detailDataColumn);

            detailDataColumn = new DataColumn();
            detailDataColumn.DataType = System.Type.GetType("System.Decimal");
            detailDataColumn.ColumnName = "discount";
            detailDataColumn.DefaultValue = 0m;
            shoppingCartTable.Columns.Add(detailDataColumn);

            detailDataColumn = new DataColumn();
            detailDataColumn.DataType = System.Type.GetType("System.Int32");
            detailDataColumn.ColumnName = "userId";
            detailDataColumn.DefaultValue = 0;
            shoppingCartTable.Columns.Add(detailDataColumn);

            detailDataColumn = new DataColumn();
            // Has no default, so a row holds DBNull here until a value is assigned.
            detailDataColumn.DataType = System.Type.GetType("System.DateTime");
            detailDataColumn.ColumnName = "shoppingTime";
            shoppingCartTable.Columns.Add(detailDataColumn);

            detailDataColumn = new DataColumn();
            detailDataColumn.DataType = System.Type.GetType("System.Int32");
            detailDataColumn.ColumnName = "shippingId";
            detailDataColumn.DefaultValue = 0;
            shoppingCartTable.Columns.Add(detailDataColumn);

            detailDataColumn = new DataColumn();
            detailDataColumn.DataType = System.Type.GetType("System.Int32");
            detailDataColumn.ColumnName = "creditCardId";
            detailDataColumn.DefaultValue = 0;
            shoppingCartTable.Columns.Add(detailDataColumn);

            // Typed as string rather than DateTime and without a default; generateOrder splits
            // this text on '/' before sending it on.
            detailDataColumn = new DataColumn();
            detailDataColumn.DataType = System.Type.GetType("System.String");
            detailDataColumn.ColumnName = "deliveryDate";
            shoppingCartTable.Columns.Add(detailDataColumn);

            return shoppingCartTable;
        }

        /// <summary>
        /// A row matches only when both productId and attributeId are equal, compared as strings; a
        /// match gets its quantity increased, otherwise one new row is appended.
        /// </summary>
        public DataTable addItem(DataTable shoppingCartTable, shoppingCartItem cartItem)
        {
            bool isExist = false;

            // if product is already in cart then add quantity
            for (int i = 0; i < shoppingCartTable.Rows.Count; i++)
            {
                // Every matching row is updated, not just the first, because the loop does not
                // stop after a match.
                if (shoppingCartTable.Rows[i]["productId"].ToString() == cartItem.productId.ToString() && shoppingCartTable.Rows[i]["attributeId"].ToString() == cartItem.attributeId.ToString())
                {
                    isExist = true;
                    // Adds to the stored count, e.g. 2 in the cart plus an item quantity of 3
                    // gives 5.
                    shoppingCartTable.Rows[i]["quantity"] = Convert.ToInt32(shoppingCartTable.Rows[i]["quantity"].ToString()) + cartItem.quantity;
                }
            }

            // if product is not in cart then add product
            if (!isExist)
            {
                // NewRow only creates a detached row with the column defaults; it becomes part of
                // the cart when Rows.Add runs below.
                DataRow newShoppingCart = shoppingCartTable.NewRow();

                newShoppingCart["categoryId"] = cartItem.categoryId;
                // A null category name is stored as "", so the string column never holds null from
                // this line.
                newShoppingCart["categoryName"] = cartItem.categoryName == null ? "" : cartItem.categoryName;
                newShoppingCart["productId"] = cartItem.productId;
                newShoppingCart["attributeId"] = cartItem.attributeId;
                newShoppingCart["productCode"] = cartItem.productCode;
                newShoppingCart["productName"] = cartItem.productName;
                newShoppingCart["attribute"] = cartItem.attribute;
                newShoppingCart["quantity"] = cartItem.quantity;
                newShoppingCart["price"] = cartItem.price;
                newShoppingCart["realPrice"] = cartItem.RealPrice;
                newShoppingCart["discount"] = cartItem.Discount;
                newShoppingCart["userId"] = cartItem.userId;
                // The current time is written as text into a DateTime column, so the DataRow has
                // to convert it back from its string form.
                newShoppingCart["shoppingTime"] = DateTime.Now.ToString();

                shoppingCartTable.Rows.Add(newShoppingCart);
            }

            return shoppingCartTable;
        }

        /// <summary>
        /// Matches on productId alone, so every row of that product is changed whatever its
        /// attributeId; a quantity of 0 removes those rows, and any other value, negative included,
        /// replaces the count.
        /// </summary>
        public DataTable updateItem(DataTable shoppingCartTable, int productId,int quantity)
        {
            for (int i = 0; i < shoppingCartTable.Rows.Count; i++)
            {
                if (shoppingCartTable.Rows[i]["productId"].ToString() == productId.ToString())
                {
                    if (quantity == 0)
                    {
                        shoppingCartTable.Rows.RemoveAt(i);
                        // Removing a row shifts the next one down into index i, so stepping i back
                        // makes the loop test that row instead of skipping it.
                        i--;
                    }
                    else
                    {
                        shoppingCartTable.Rows[i]["quantity"] = quantity;
                    }
                }
            }

            return shoppingCartTable;
        }

        /// <summary>
        /// Removes all rows with this productId, across every attributeId; an unknown id leaves the
        /// table unchanged.
        /// </summary>
        public DataTable deleteItem(DataTable shoppingCartTable, int productId)
        {
            for (int i = 0; i < shoppingCartTable.Rows.Count; i++)
            {
                if (shoppingCartTable.Rows[i]["productId"].ToString() == productId.ToString())
                {
                    shoppingCartTable.Rows.RemoveAt(i);
                    // Same index step back as in updateItem, so two adjacent matching rows are
                    // both removed.
                    i--;
                }
            }

            return shoppingCartTable;
        }

        /// <summary>
        /// Writes the same user, shipping, card and delivery values onto every row; generateOrder
        /// later reads these values only from the first row.
        /// </summary>
        public DataTable addShippingAndCreditCard(DataTable shoppingCartTable, int shippingId, int creditCardId, int userId, string deliveryDate)
        {
            for (int i = 0; i < shoppingCartTable.Rows.Count; i++)
            {
                shoppingCartTable.Rows[i]["userId"] = userId;
                shoppingCartTable.Rows[i]["shippingId"] = shippingId;
                shoppingCartTable.Rows[i]["creditCardId"] = creditCardId;

                // An empty string is stored as DBNull, which generateOrder reads back as ""
                // through ToString and which saveOrder then sends as a database null.
                if (deliveryDate != "")
                {
                    shoppingCartTable.Rows[i]["deliveryDate"] = deliveryDate;
                }
                else
                {
                    shoppingCartTable.Rows[i]["deliveryDate"] = DBNull.Value;
                }
            }

            return shoppingCartTable;
        }

        /// <summary>
        /// success is set true at the start and only set false by a failure, so the caller reads it
        /// together with orderNo; for an empty cart nothing is saved and orderNo comes back as an
        /// empty string.
        /// </summary>
        public void generateOrder(DataTable shoppingCartTable, string state, ref AppResultSet appResultSet, out string orderNo)
        {
            appResultSet.success = true;
            structOrder Order = new structOrder();
            string myOrderNo = string.Empty;
            if (shoppingCartTable.Rows.Count > 0)
            {
                // ToString on a DBNull cell gives "", which is mapped to "0" before conversion; an
                // Id of 0 makes saveOrder and saveOrderDetails use call type 2 rather than 3.
                Order.Id = Convert.ToInt32(shoppingCartTable.Rows[0]["shoppingCartId"].ToString() != "" ? shoppingCartTable.Rows[0]["shoppingCartId"].ToString() : "0");
                Order.UserId = Convert.ToInt32(shoppingCartTable.Rows[0]["userId"].ToString() != "" ? shoppingCartTable.Rows[0]["userId"].ToString() : "0");
                // When the cart carries no user, the user id kept in the session under this key is
                // used instead, if the session holds one.
                if (Order.UserId == 0 && HttpContext.Current.Session["DORROVIA.DIAMOND.ID"] != null)
                {
                    Order.UserId = Convert.ToInt32(HttpContext.Current.Session["DORROVIA.DIAMOND.ID"].ToString());
                }
                Order.TotalPrice = 0;

                for (int i = 0; i < shoppingCartTable.Rows.Count; i++)
                {
                    // Total starts at 0 as a struct default and adds price times quantity per row;
                    // "Quantity" finds the lower-case column because DataTable column lookup falls
                    // back to a case-insensitive match.
                    Order.Total = Order.Total + (Convert.ToDecimal(shoppingCartTable.Rows[i]["price"].ToString()) * Convert.ToInt32(shoppingCartTable.Rows[i]["Quantity"].ToString()));
                }

                // Uses the same price times quantity sum as above to choose the discount tier, so
                // both values come from the same cart contents.
                Order.Discount = getDiscount(shoppingCartTable);
                if (state.ToUpper() == "GA")
                {
                    // Tax is 8 percent of the discounted total only for state GA, in any letter
                    // case; e.g. total 100 and discount 10 give (90 * 8 / 100) = 7.20, and any
                    // other state leaves Tax at 0.
                    Order.Tax = ((Order.Total - Order.Discount) * 8 / 100);
                    Order.Tax = Math.Round(Order.Tax, 2);
                }

                // Continuing the example, 100 + 7.20 - 10 gives a total price of 97.20.
                Order.TotalPrice = Order.Total + Order.Tax - Order.Discount;

                Order.ShippingId = Convert.ToInt32(shoppingCartTable.Rows[0]["shippingId"].ToString() != "" ? shoppingCartTable.Rows[0]["shippingId"].ToString() : "0");
                Order.CreditCardId = Convert.ToInt32(shoppingCartTable.Rows[0]["creditCardId"].ToString() != "" ? shoppingCartTable.Rows[0]["creditCardId"].ToString() : "0");
                if (shoppingCartTable.Rows[0]["deliveryDate"].ToString().Trim() != "")
                {
                    string[] strDeliveryDate = shoppingCartTable.Rows[0]["deliveryDate"].ToString().Split('/');
                    // Swaps the first two parts of the text, so a value written as a/b/c is sent
                    // as b/a/c; the text must have at least three '/'-separated parts for this
                    // line to succeed.
                    Order.deliveryDate = strDeliveryDate[1] + "/" + strDeliveryDate[0] + "/" + strDeliveryDate[2];
                }
                else
                {
                    Order.deliveryDate = shoppingCartTable.Rows[0]["deliveryDate"].ToString();
                }

                try
                {
                    #region Save Master Order
                    // Runs before any detail is saved because the details need the order number
                    // that this call returns through its output parameter.
                    saveOrder(Order, ref appResultSet, out myOrderNo);
                    #endregion

                    #region Save Details Order
                    // Details are only written when the header save reported success; a failure
                    // there leaves the order number at "0" and skips them.
                    if (appResultSet.success)
                    {
                        for (int i = 0; i < shoppingCartTable.Rows.Count; i++)
                        {
                            // The number returned by the header save has "RE" removed and is then
                            // sent as the detail rows' @OrderId.
                            Order.OrderNo = myOrderNo.Replace("RE", "");
                            Order.ProductId = Convert.ToInt32(shoppingCartTable.Rows[i]["productId"].ToString() != "" ? shoppingCartTable.Rows[i]["productId"].ToString() : "0");
                            Order.attributeId = Convert.ToInt32(shoppingCartTable.Rows[i]["attributeId"].ToString() != "" ? shoppingCartTable.Rows[i]["attributeId"].ToString() : "0");
                            Order.Quantity = Convert.ToInt32(shoppingCartTable.Rows[i]["Quantity"].ToString());
                            Order.UnitPrice = Convert.ToDecimal(shoppingCartTable.Rows[i]["price"].ToString());
                            Order.RealPrice = Convert.ToDecimal(shoppingCartTable.Rows[i]["realPrice"].ToString());
                            // Header Discount and TotalPrice are overwritten here with the row's
                            // own discount and line total, since the header was already saved.
                            Order.Discount = Convert.ToDecimal(shoppingCartTable.Rows[i]["discount"].ToString());
                            Order.TotalPrice = Convert.ToDecimal(shoppingCartTable.Rows[i]["price"].ToString()) * (Convert.ToInt32(shoppingCartTable.Rows[i]["Quantity"].ToString()));
                            // A detail failure sets success false, but the loop does not check it,
                            // so the remaining rows are still sent.
                            saveOrderDetails(Order, ref appResultSet);
                        }
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    appResultSet.success = false;
                    appResultSet.message = ex.Message;
                    orderNo = myOrderNo;
                }
            }

            // The out parameter must be set on every path; this line covers the empty cart and the
            // normal path, and it repeats the value set in the catch.
            orderNo = myOrderNo;
        }

        private void saveOrder(structOrder order, ref AppResultSet appResultSet, out string orderNo)
        {
            string myOrderNo = "0";
            try
            {
                DBAccess dbAccessCMS = new DBAccess();
                SqlParameter[] parameters = { 
                    new SqlParameter("@Call_Type",SqlDbType.Int,1000),
                    new SqlParameter("@Id",SqlDbType.BigInt,1000),
                    new SqlParameter("@UserId",SqlDbType.BigInt,1000),
                    new SqlParameter("@TotalPrice",SqlDbType.Float,100),
                    new SqlParameter("@ShippingId",SqlDbType.BigInt,100),
                    new SqlParameter("@CreditCardId",SqlDbType.BigInt,100),
                    new SqlParameter("@OrderNo",SqlDbType.VarChar,50),
                    new SqlParameter("@deliveryDate",SqlDbType.VarChar,50),
                    new SqlParameter("@Total",SqlDbType.Float,100),
                    new SqlParameter("@Discount",SqlDbType.Float,100),
                    new SqlParameter("@Tax",SqlDbType.Float,100)
                };

                // Id 0 selects call type 2 and any other Id selects 3; the procedure reads the
                // value in @Call_Type.
                if (order.Id == 0)
                {
                    parameters[0].Value = 2;
                }
                else
                {
                    parameters[0].Value = 3;
                }

                parameters[1].Value = order.Id;
                parameters[2].Value = order.UserId;
                parameters[3].Value = order.TotalPrice;
                parameters[4].Value = order.ShippingId;
                parameters[5].Value = order.CreditCardId;
                // Only @OrderNo is an output parameter; every other parameter is input and is set
                // by its index, so the array order above must match these indexes.
                parameters[6].Direction = ParameterDirection.Output;
                // An empty delivery date goes to the database as null rather than as an empty
                // string.
                if (order.deliveryDate != "")
                    parameters[7].Value = order.deliveryDate;
                else
                    parameters[7].Value = DBNull.Value;
                parameters[8].Value = order.Total;
                parameters[9].Value = order.Discount;
                parameters[10].Value = order.Tax;

                dbAccessCMS.RunSP("InsUpdOrder", parameters);

                // Read only after RunSP returns, when the procedure has filled the output value.
                myOrderNo = parameters[6].Value.ToString();
            }
            catch (Exception ex)
            {
                // Errors are recorded rather than thrown, so generateOrder sees the failure only
                // through appResultSet.success.
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }

            orderNo = myOrderNo;
        }

        /// <summary>
        /// Writes one order line through InsUpdOrderDetails; like saveOrder, it records failures in
        /// appResultSet instead of throwing.
        /// </summary>
        private void saveOrderDetails(structOrder order, ref AppResultSet appResultSet)
        {
            try
            {
                DBAccess dbAccessCMS = new DBAccess();

                SqlParameter[] parameters = { 
                    new SqlParameter("@Call_Type",SqlDbType.Int,1000),
                    new SqlParameter("@Id",SqlDbType.BigInt,1000),
                    new SqlParameter("@OrderId",SqlDbType.BigInt,1000),
                    new SqlParameter("@ProductId",SqlDbType.BigInt,100),
                    new SqlParameter("@Quantity",SqlDbType.Int,100),
                    new SqlParameter("@UnitPrice",SqlDbType.Float,100),
                    new SqlParameter("@TotalPrice",SqlDbType.Float,50),
                    new SqlParameter("@RealPrice",SqlDbType.Float,50),
                    new SqlParameter("@Discount",SqlDbType.Float,50),
                    new SqlParameter("@AttributeId",SqlDbType.BigInt,100)
                };

                // The call type is chosen from the header Id carried in the same struct, so all
                // lines of one order get the same call type.
                if (order.Id == 0)
                {
                    parameters[0].Value = 2;
                }
                else
                {
                    parameters[0].Value = 3;
                }

                parameters[1].Value = order.Id;
                // Sends the order number string into the parameter declared as BigInt.
                parameters[2].Value = order.OrderNo;
                parameters[3].Value = order.ProductId;
                parameters[4].Value = order.Quantity;
                parameters[5].Value = order.UnitPrice;
                parameters[6].Value = order.TotalPrice;
                parameters[7].Value = order.RealPrice;
                parameters[8].Value = order.Discount;
                parameters[9].Value = order.attributeId;

                dbAccessCMS.RunSP("InsUpdOrderDetails", parameters);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
        }

        /// <summary>
        /// Returns the sum of all discounts whose range holds the cart total; with no match, or
        /// when loading the discounts fails, it returns 0.
        /// </summary>
        public decimal getDiscount(DataTable shoppingCartTable)
        {
            decimal discountValue = 0;
            decimal totalAmount = 0;

            for (int j = 0; j < shoppingCartTable.Rows.Count; j++)
            {
                // The cart total here is price times quantity, with no tax and no earlier discount
                // applied.
                totalAmount += Convert.ToDecimal(shoppingCartTable.Rows[j]["price"].ToString()) * (Convert.ToInt32(shoppingCartTable.Rows[j]["Quantity"].ToString()));
            }

            bllDiscount bllDiscountObj = new bllDiscount();
            AppResultSet appResultSetDiscount = new AppResultSet();
            // Loads the discount rules, passing "Y" as the filter; the result is used only when
            // both the call succeeds and a DataSet comes back.
            DataSet dsDiscount = bllDiscountObj.getAllDiscount("Y", ref appResultSetDiscount);

            if (appResultSetDiscount.success && dsDiscount != null)
            {
                decimal minValue;
                decimal maxValue;
                for (int i = 0; i < dsDiscount.Tables[0].Rows.Count; i++)
                {
                    minValue = Convert.ToDecimal(dsDiscount.Tables[0].Rows[i]["minValue"].ToString());
                    maxValue = Convert.ToDecimal(dsDiscount.Tables[0].Rows[i]["maxValue"].ToString());

                    // Both bounds are inclusive and every matching row is applied, so overlapping
                    // ranges add their discounts together.
                    if (totalAmount >= minValue && totalAmount <= maxValue)
                    {
                        string discountType = dsDiscount.Tables[0].Rows[i]["DiscountType"].ToString();
                        decimal discountV = Convert.ToDecimal(dsDiscount.Tables[0].Rows[i]["discountValue"].ToString());
                        // Type P is a percentage of the total rounded to 2 places, e.g. 10 on a
                        // total of 250 gives 25.00; any other type adds discountValue as a fixed
                        // amount.
                        if (discountType == "P")
                        {
                            discountValue += Math.Round((totalAmount * discountV) / 100, 2);
                        }
                        else
                            discountValue += discountV;
                    }
                }
            }

            return discountValue;
        }

        /// <summary>
        /// Checks a single id against stock: it returns a message when the wanted quantity is
        /// higher than the stored one, and "" when stock is enough or the lookup gives nothing
        /// usable.
        /// </summary>
        public string checkAvailableQuantities(string productIds, int Quantity)
        {
            string myStr = string.Empty;
            AppResultSet appResultSet = new AppResultSet();
            DataSet ds;
            ds = getAvailableQuantity(productIds, ref appResultSet);
            if (appResultSet.success && ds != null)
            {
                // Only a result of exactly one row is checked, so a list of several ids or an
                // unknown id gives no message.
                if (ds.Tables[0].Rows.Count == 1)
                {
                    int pQty = Convert.ToInt32(ds.Tables[0].Rows[0]["Quantity"].ToString());
                    int Id = Convert.ToInt32(ds.Tables[0].Rows[0]["Id"].ToString());

                    // The returned Id must equal the passed string exactly, so a value such as
                    // "07" does not match the Id 7.
                    if (productIds == Id.ToString())
                    {
                        if (Quantity > pQty)
                        {
                            myStr += "You can buy only " + pQty + " quantity of this product.\n";
                        }
                    }
                }
            }
            return myStr;
        }

        /// <summary>
        /// Checks every cart row against stock by attributeId and returns one message line per row
        /// whose quantity is too high, or "" when all fit.
        /// </summary>
        public string checkAvailableQuantities(DataTable shoppingCartTable)
        {
            string myStr = string.Empty;

            string attributeIds = string.Empty;

            // Builds a comma-separated list such as "4,9,12" from the rows' attributeIds; an empty
            // cart gives "".
            for (int i = 0; i < shoppingCartTable.Rows.Count; i++)
            {
                if (i == 0)
                    attributeIds = shoppingCartTable.Rows[i]["attributeId"].ToString();
                else
                    attributeIds = attributeIds + "," + shoppingCartTable.Rows[i]["attributeId"].ToString();
            }


            AppResultSet appResultSet = new AppResultSet();
            DataSet ds;
            // The attribute list is passed in the same @Ids parameter that the single-id overload
            // uses for product ids.
            ds = getAvailableQuantity(attributeIds, ref appResultSet);

            if (appResultSet.success && ds != null)
            {
                // Each returned stock row is compared with every cart row, so two cart rows with
                // the same attributeId can each add a message.
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    int pQty = Convert.ToInt32(ds.Tables[0].Rows[i]["Quantity"].ToString());
                    int Id = Convert.ToInt32(ds.Tables[0].Rows[i]["Id"].ToString());

                    for (int j = 0; j < shoppingCartTable.Rows.Count; j++)
                    {
                        // Matching uses the attributeId, and the message uses the productName
                        // column, found through the case-insensitive column lookup.
                        if (shoppingCartTable.Rows[j]["attributeId"].ToString() == Id.ToString())
                        {
                            int Quantity = Convert.ToInt32(shoppingCartTable.Rows[j]["Quantity"].ToString());
                            string ProductName = shoppingCartTable.Rows[j]["ProductName"].ToString();
                            if (Quantity > pQty)
                            {
                                myStr += "You can buy only " + pQty + " quantity of " + ProductName + ".\n";
                            }
                        }
                    }
                }
            }
            return myStr;
        }

        public DataSet getAvailableQuantity(string ids, ref AppResultSet appResultSet)
        {
            // success starts as true and is set false only if the procedure call throws, which
            // lets callers trust the returned DataSet's first table only when success is still
            // true.
            appResultSet.success = true;
            DataSet ds = new DataSet();
            try
            {
                SqlParameter[] parameters = {
                                                new SqlParameter("@Ids",SqlDbType.VarChar,500)
                                            };

                parameters[0].Value = ids;

                DBAccess dBAccess = new DBAccess();
                try
                {
                    // On failure ds keeps the empty DataSet created above, which has no tables, so
                    // the callers' success check is what keeps them from reading Tables[0].
                    ds = dBAccess.RunSPReturnDataSet("FetchPdtQtyForOrder", parameters);
                }
                catch (Exception ex)
                {
                    appResultSet.success = false;
                    appResultSet.message = ex.Message;
                }
            }
            catch (Exception)
            {
            }
            // Never returns null: it returns either the procedure's result or an empty DataSet.
            return ds;
        }

        #endregion
        #endregion
  

    }
}
