/*
 * Reads and deletes catalogue products through stored procedures and SQL text, returns DataSets to
 * the caller and reports failures through a ref AppResultSet. getAllProducts, getAllProducts_New
 * and getProductDetails all send FetchProductDetails or FetchProductDetails_New the same
 * @ProductId, @CategoryId and @UserId trio. They differ only in which filters carry a value and in
 * the added paging, size and style parameters. The user id comes from the session and is 0 when
 * nothing is stored there. A method that returns a DataSet returns an empty one, not null, when
 * the call inside its try block throws.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data.SqlClient;
using DataAccess;


/// <summary>
/// Summary description for bllProductListing
/// </summary>
namespace DORROVIA.OBDEREL.BusinessLogicLayer.admin.catalogue
{
    public class bllProductListing
    {
        #region Methods

        public DataSet getAllProducts(ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;

            // The session value is read before the try block. A stored value that Convert.ToInt32
            // cannot parse, such as "abc", throws FormatException to the caller instead of setting
            // success false. A missing value leaves userId at 0.
            int userId = 0;
            if (HttpContext.Current.Session["DORROVIA.DIAMOND.ID"] != null)
                userId = Convert.ToInt32(HttpContext.Current.Session["DORROVIA.DIAMOND.ID"].ToString());

            string proc = "FetchProductDetails";
            SqlParameter[] arr = new SqlParameter[3];
            arr[0] = new SqlParameter("@ProductId", SqlDbType.BigInt, 1000);
            arr[1] = new SqlParameter("@CategoryId", SqlDbType.BigInt, 1000);
            arr[2] = new SqlParameter("@UserId", SqlDbType.BigInt, 1000);
            // Both filters are sent as 0 here. The overloads below put a real value into
            // @CategoryId, and getProductDetails puts one into @ProductId.
            arr[0].Value = 0;
            arr[1].Value = 0;
            arr[2].Value = userId;
            DBAccess db = new DBAccess();
            DataSet ds = new DataSet();
            try
            {
                ds = db.RunSPReturnDataSet(proc, arr);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return ds;
        }

        public DataSet getAllProducts(int categoryId, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;

            int userId = 0;
            if (HttpContext.Current.Session["DORROVIA.DIAMOND.ID"] != null)
                userId = Convert.ToInt32(HttpContext.Current.Session["DORROVIA.DIAMOND.ID"].ToString());

            string proc = "FetchProductDetails";
            SqlParameter[] arr = new SqlParameter[3];
            arr[0] = new SqlParameter("@ProductId", SqlDbType.BigInt, 1000);
            arr[1] = new SqlParameter("@CategoryId", SqlDbType.BigInt, 1000);
            arr[2] = new SqlParameter("@UserId", SqlDbType.BigInt, 1000);
            arr[0].Value = 0;
            arr[1].Value = categoryId;
            arr[2].Value = userId;
            DBAccess db = new DBAccess();
            DataSet ds = new DataSet();
            try
            {
                ds = db.RunSPReturnDataSet(proc, arr);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return ds;
        }

        public DataSet getAllProducts(int categoryId, int size, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;

            int userId = 0;
            if (HttpContext.Current.Session["DORROVIA.DIAMOND.ID"] != null)
                userId = Convert.ToInt32(HttpContext.Current.Session["DORROVIA.DIAMOND.ID"].ToString());

            string proc = "FetchProductDetails";
            SqlParameter[] arr = new SqlParameter[4];
            arr[0] = new SqlParameter("@ProductId", SqlDbType.BigInt, 1000);
            arr[1] = new SqlParameter("@CategoryId", SqlDbType.BigInt, 1000);
            arr[2] = new SqlParameter("@UserId", SqlDbType.BigInt, 1000);
            arr[3] = new SqlParameter("@Size", SqlDbType.BigInt, 1000);
            arr[0].Value = 0;
            arr[1].Value = categoryId;
            arr[2].Value = userId;
            arr[3].Value = size;
            DBAccess db = new DBAccess();
            DataSet ds = new DataSet();
            try
            {
                ds = db.RunSPReturnDataSet(proc, arr);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return ds;
        }

        public DataSet getAllProducts_New(int categoryId, ref Common.AppResultSet appResultSet, int pageIndex,int pageSize,string strStyle)
        {
            appResultSet.success = true;

            int userId = 0;
            if (HttpContext.Current.Session["DORROVIA.DIAMOND.ID"] != null)
                userId = Convert.ToInt32(HttpContext.Current.Session["DORROVIA.DIAMOND.ID"].ToString());

            string proc = "FetchProductDetails_New";
            SqlParameter[] arr = new SqlParameter[6];
            arr[0] = new SqlParameter("@ProductId", SqlDbType.BigInt, 1000);
            arr[1] = new SqlParameter("@CategoryId", SqlDbType.BigInt, 1000);
            arr[2] = new SqlParameter("@UserId", SqlDbType.BigInt, 1000);
            arr[3] = new SqlParameter("@PageIndex", SqlDbType.BigInt, 1000);
            arr[4] = new SqlParameter("@PageSize", SqlDbType.Int, 1000);
            arr[5] = new SqlParameter("@Style", SqlDbType.VarChar, 200);
            arr[0].Value = 0;
            arr[1].Value = categoryId;
            arr[2].Value = userId;
            arr[3].Value = pageIndex;
            arr[4].Value = pageSize;
            arr[5].Value = strStyle;
            DBAccess db = new DBAccess();
            DataSet ds = new DataSet();
            try
            {
                ds = db.RunSPReturnDataSet(proc, arr);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return ds;
        }

        public DataSet getAllProducts_New(int categoryId, ref Common.AppResultSet appResultSet, int pageIndex, int pageSize, int size, string strStyle)
        {
            appResultSet.success = true;

            int userId = 0;
            if (HttpContext.Current.Session["DORROVIA.DIAMOND.ID"] != null)
                userId = Convert.ToInt32(HttpContext.Current.Session["DORROVIA.DIAMOND.ID"].ToString());

            string proc = "FetchProductDetails_New";
            SqlParameter[] arr = new SqlParameter[7];
            arr[0] = new SqlParameter("@ProductId", SqlDbType.BigInt, 1000);
            arr[1] = new SqlParameter("@CategoryId", SqlDbType.BigInt, 1000);
            arr[2] = new SqlParameter("@UserId", SqlDbType.BigInt, 1000);
            arr[3] = new SqlParameter("@PageIndex", SqlDbType.BigInt, 1000);
            arr[4] = new SqlParameter("@PageSize", SqlDbType.Int, 1000);
            arr[5] = new SqlParameter("@Size", SqlDbType.BigInt, 1000);
            arr[6] = new SqlParameter("@Style", SqlDbType.VarChar, 200);
            arr[0].Value = 0;
            arr[1].Value = categoryId;
            arr[2].Value = userId;
            arr[3].Value = pageIndex;
            arr[4].Value = pageSize;
            arr[5].Value = size;
            arr[6].Value = strStyle;
            DBAccess db = new DBAccess();
            DataSet ds = new DataSet();
            try
            {
                ds = db.RunSPReturnDataSet(proc, arr);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return ds;
        }

        public DataSet getAllUCProducts(ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            string proc = "FetchUnCompleteProducts";
            DBAccess db = new DBAccess();
            DataSet ds = new DataSet();
            try
            {
                ds = db.RunSPReturnDataSet(proc, new SqlParameter[0]);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return ds;
        }

        public DataSet getAllNewInfo(ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            string proc = "FetchUnCompleteProducts";
            SqlParameter[] arr = new SqlParameter[1];
            arr[0] = new SqlParameter("@Call_Type", SqlDbType.Int, 1000);
            arr[0].Value = 2;
            DBAccess db = new DBAccess();
            DataSet ds = new DataSet();
            try
            {
                ds = db.RunSPReturnDataSet(proc, arr);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return ds;
        }

        public DataSet getProductDetails(int Id, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;

            int userId = 0;
            if (HttpContext.Current.Session["DORROVIA.DIAMOND.ID"] != null)
                userId = Convert.ToInt32(HttpContext.Current.Session["DORROVIA.DIAMOND.ID"].ToString());

            string proc = "FetchProductDetails";
            SqlParameter[] arr = new SqlParameter[3];
            arr[0] = new SqlParameter("@ProductId", SqlDbType.BigInt, 1000);
            arr[1] = new SqlParameter("@CategoryId", SqlDbType.BigInt, 1000);
            arr[2] = new SqlParameter("@UserId", SqlDbType.BigInt, 1000);
            arr[0].Value = Id;
            arr[1].Value = 0;
            arr[2].Value = userId;
            DBAccess db = new DBAccess();
            DataSet ds = new DataSet();
            try
            {
                ds = db.RunSPReturnDataSet(proc, arr);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return ds;
        }

        /// <summary>
        /// IsImageId chooses the filter column: true matches the ProductImage row's own Id, and
        /// false matches every image of product Id. For Id 7 and IsImageId false, the query ends
        /// WHERE ProductId=7. Because Id is an int, only digits and a sign reach the SQL text.
        /// </summary>
        public DataSet getProductImages(int Id, ref Common.AppResultSet appResultSet,bool IsImageId)
        {
            appResultSet.success = true;
            string strSQL = "SELECT Name,IsPrimary,ImageType ";
            strSQL += " FROM ProductImage";

            if (IsImageId)
            {
                strSQL += " WHERE Id=" + Id;
            }
            else {
                strSQL += " WHERE ProductId=" + Id;
            }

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

        /// <summary>
        /// Takes the id as text and parses it with long.TryParse, returning with success false if
        /// that fails. Only a parsed number is placed into the three DELETE statements.
        /// </summary>
        public void deleteProduct(string id, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            long productId;
            if (!long.TryParse(id, out productId))
            {
                appResultSet.success = false;
                appResultSet.message = "Invalid id";
                return;
            }
            // ProductImage and ProductCategory rows are removed before the Product row whose id
            // they carry, and the three statements go to RunSQLInTransaction in that order.
            // Reordering them would delete the Product row while rows holding its ProductId still
            // exist.
            string strSQLImage = "DELETE FROM ProductImage WHERE ProductId =" + productId;
            string strSQLCate = "DELETE FROM ProductCategory WHERE ProductId =" + productId;
            string strSQL = "DELETE FROM Product WHERE Id =" + productId;

            DBAccess db = new DBAccess();
            try
            {
                db.RunSQLInTransaction(strSQLImage, strSQLCate, strSQL);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
        }

        /// <summary>
        /// This overload leaves the work to the DeleteProduct procedure, passing both ids. The
        /// SqlParameter types are inferred from the int values, so no parsing is needed.
        /// </summary>
        public void deleteProduct(int productId, int categoryId, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
           
          
            DBAccess db = new DBAccess();
            try
            {
                SqlParameter[] arr = new SqlParameter[2];
                arr[0] = new SqlParameter("@productId", productId);
                arr[1] = new SqlParameter("@categoryId", categoryId);

                db.RunSP("DeleteProduct", arr);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
        }

        public DataSet getAllSearchProducts(string SearchKeyWord, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            SqlParameter[] arr = new SqlParameter[1];
            // The keyword travels as the @Name parameter value, so quotes in it need no doubling,
            // unlike the value handled in Common.IsExistRecord.
            arr[0] = new SqlParameter("@Name", SearchKeyWord);
            DBAccess db = new DBAccess();
            DataSet ds = new DataSet();
            try
            {
                ds = db.RunSPReturnDataSet("FetchDetailProductSearch", arr);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return ds;
        }
        public DataSet getAttributesDetails(int Id, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            string proc = "FetchAttributesDetails";
            SqlParameter[] arr = new SqlParameter[1];
            arr[0] = new SqlParameter("@ProductId", SqlDbType.BigInt, 1000);
            arr[0].Value = Id;
            DBAccess db = new DBAccess();
            DataSet ds = new DataSet();
            try
            {
                ds = db.RunSPReturnDataSet(proc, arr);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return ds;
        }

        public DataSet getAttribute(int attributeId, int productId, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            string proc = "FetchAttributesDetails";
            SqlParameter[] arr = new SqlParameter[2];
            arr[0] = new SqlParameter("@ProductId", SqlDbType.BigInt, 1000);
            arr[1] = new SqlParameter("@attributeId", SqlDbType.BigInt, 1000);

            arr[0].Value = productId;
            arr[1].Value = attributeId;
            DBAccess db = new DBAccess();
            DataSet ds = new DataSet();
            try
            {
                ds = db.RunSPReturnDataSet(proc, arr);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return ds;
        }


        #endregion
    }
}
