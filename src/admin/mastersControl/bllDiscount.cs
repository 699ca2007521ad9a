/*
 * Lists, reads, deletes and saves rows of the Discount table for the admin screens. The reads
 * build SQL text and return a DataSet, the delete runs a plain statement, and the save sends a
 * structDiscount through the InsUpdDiscount procedure. Each method starts the ref AppResultSet at
 * success and sets it false with the exception message when the database call throws.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DataAccess;
using static DORROVIA.OBDEREL.BusinessLogicLayer.Common;

namespace DORROVIA.OBDEREL.BusinessLogicLayer.admin.mastersControl
{

    public class bllDiscount 
    {

        # region "Methods"

        public DataSet getAllDiscount(string isActive, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            DataSet dsDiscount = new DataSet();
            DataAccess.DBAccess objData = new DBAccess();
            string strSQL = "";

            // Discount appears twice: the raw value as discountValue and a display text as
            // Discount. Type 'F' gets a '$' prefix and any other type a '%' suffix, so a value of
            // 10 shows as "$10" or "10%".
            strSQL = "Select Id,Description,MinValue,MaxValue,CreatedOn,ModifiedOn,Discount AS discountValue,DiscountType,";
            strSQL += @"     CASE WHEN DiscountType = 'F' THEN '$' + CAST(Discount AS VARCHAR)";
	        strSQL += @" 	    ELSE CAST(Discount AS VARCHAR) + '%'";
	        strSQL += @" 	END AS Discount";
            strSQL += " From Discount";
            // Any non-blank isActive, whatever its text, limits the list to IsActive='Y', and a
            // blank string lists all rows. The Trim runs before the try, so a null isActive throws
            // to the caller instead of filling appResultSet.
            if (isActive.Trim() != "")
                strSQL += " Where IsActive='Y'";
            strSQL += " ORDER BY MinValue";

            try
            {
                dsDiscount = objData.RunSQLReturnDS(strSQL);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return dsDiscount;
        }

        public DataSet getDiscount(int id, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            DataSet dsDiscount = new DataSet();
            DataAccess.DBAccess objData = new DBAccess();

            string strSQL = "";

            strSQL = "Select Id,Description,MinValue,MaxValue,Discount,DiscountType";
            strSQL += " From Discount";
            // Only active rows are returned, so an inactive or unknown id yields an empty table
            // with success still true.
            strSQL += " Where IsActive='Y' AND id=" + id;
            strSQL += " ORDER BY MinValue";

            try
            {
                dsDiscount = objData.RunSQLReturnDS(strSQL);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return dsDiscount;
        }

        public void deleteDiscount(int id, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;

            // Removes the row whatever its active state. A DELETE that matches no row raises no
            // SQL error, so success stays true for an unknown id.
            string strDel = "DELETE FROM Discount WHERE Id =" + id;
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


        public void saveDiscount(structDiscount stDiscount, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;

            try
            {

                DataAccess.DBAccess objData = new DBAccess();
                SqlParameter[] spParamters = {new SqlParameter("@Call_Type",  SqlDbType.BigInt,1000),
                    new SqlParameter("@Id",SqlDbType.BigInt,100),
                    new SqlParameter("@UserId",SqlDbType.BigInt,100),
                    new SqlParameter("@MinValue",SqlDbType.Float,100),
                    new SqlParameter("@MaxValue",SqlDbType.Float,100),
                    new SqlParameter("@Discount",SqlDbType.Float,1),
                    new SqlParameter("@DiscountType",SqlDbType.Char,1),
                    new SqlParameter("@Description",SqlDbType.VarChar,200)};


                // The id is sent in both cases, so an update carries the row's own id and an
                // insert carries 0.
                if (stDiscount.id == 0)
                    spParamters[0].Value = 2;       // Insert
                else
                    spParamters[0].Value = 3;       // Update

                spParamters[1].Value = stDiscount.id;
                spParamters[2].Value = stDiscount.userId;
                spParamters[3].Value = stDiscount.minValue;
                spParamters[4].Value = stDiscount.maxValue;
                spParamters[5].Value = stDiscount.discount;
                spParamters[6].Value = stDiscount.discountType;
                spParamters[7].Value = stDiscount.description;

                objData.RunSP("InsUpdDiscount", spParamters);

            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }

        }

        #endregion

        # region "Structure"

        /// <summary>
        /// Carries one discount row for saveDiscount. The decimal amounts go into Float parameters,
        /// and discountType goes into a one-character Char parameter.
        /// </summary>
        public struct structDiscount
        {
            public int id;
            public int userId;
            public decimal minValue;
            public decimal maxValue;
            public string discountType;
            public decimal discount;
            public string description;
        }
        # endregion
    }

}
