/*
 * Gives the admin catalogue its category data: it lists all categories, loads one category,
 * fetches a breadcrumb set, deletes categories from a comma-separated id list, and inserts or
 * updates one category. Each method creates its own DBAccess, so calls share no state. Most
 * methods follow one pattern: they set appResultSet.success to true, run the query or stored
 * procedure, and on an exception set success to false and copy the message instead of throwing.
 * Show and Insert take no appResultSet, so their exceptions reach the caller.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Data.SqlClient;
using DataAccess;

using static DORROVIA.OBDEREL.BusinessLogicLayer.Common;

using System.Data.SqlTypes;

namespace DORROVIA.OBDEREL.BusinessLogicLayer.admin.catalogue
{
    public class bllCreateCategory
    {
        /// <summary>
        /// ISNULL turns a missing parent or level into 0, so top-level categories come back with
        /// ParentCategoryId 0; rows are sorted by Name.
        /// </summary>
        public DataSet getAllCategories(ref AppResultSet appResultSet)
        {
            // The ref object may be reused across calls, so success is reset first and only the
            // catch path leaves it false.
            appResultSet.success = true;
            string sql;

            sql = "SELECT Id,Name,Description,Note,CategoryType,ISNULL(ParentCategoryId,0) AS ParentCategoryId,ISNULL(CategoryLevel,0) AS CategoryLevel,LargeImage,SmallImage FROM Category";
            sql = sql + " ORDER BY Name";

            DBAccess dbAccess = new DBAccess();
            // Starting with an empty DataSet means a failed query returns an empty set, not null;
            // callers must check appResultSet.success to tell failure from no rows.
            DataSet ds = new DataSet();

            try
            {
                ds = dbAccess.RunSQLReturnDS(sql);
            }
            catch (Exception exc)
            {
                appResultSet.success = false;
                appResultSet.message = exc.Message;
            }

            return ds;
            
        }

        public DataSet getBredCum(int id, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            SqlParameter[] sqlParamArray = new SqlParameter[1];
            sqlParamArray[0] = new SqlParameter("@Category_id", id);

            DBAccess dbAccess = new DBAccess();
            DataSet ds = new DataSet();

            try
            {
                ds = dbAccess.RunSPReturnDataSet("FetchBredcumm", sqlParamArray);
            }
            catch (Exception exc)
            {
                appResultSet.success = false;
                appResultSet.message = exc.Message;
            }

            return ds;

        }





        public DataSet getCategoryDetails(int id, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            string sql;

            sql = "SELECT Id,Name,Note,Description,Note,CategoryType,ISNULL(ParentCategoryId,0) AS ParentCategoryId,LargeImage,SmallImage,LinkImage,LinkHoverImage,CategoryNameImage FROM Category";
            // The int id is appended as text, so id 12 gives "WHERE id=12".
            sql = sql + " WHERE id=" + id;

            DBAccess dbAccess = new DBAccess();
            DataSet ds = new DataSet();

            try
            {
                // An id with no matching row is not an exception, so success stays true and the
                // caller sees an empty result.
                ds = dbAccess.RunSQLReturnDS(sql);
            }
            catch (Exception exc)
            {
                appResultSet.success = false;
                appResultSet.message = exc.Message;
            }

            return ds;            
        }


        /// <summary>
        /// Each non-blank entry gets its own DeleteCategory call; for "3,,9" Split gives "3", ""
        /// and "9", and the middle entry is skipped.
        /// </summary>
        public void deleteCategories(string ids, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            DBAccess dbAccess = new DBAccess();


            // Blank or whitespace-only input returns at once with success still true and no
            // database call.
            if (ids.Trim() == "")            
                return;            

            string[] idsArr;
            idsArr = ids.Split(',');

            for ( int x = 0; x < idsArr.Length; x++)
            {
                // After the first failed delete, success is false and every later id is skipped,
                // but deletions already done stay done.
                if ((idsArr[x].Trim() != "") && (appResultSet.success == true))
                {
                    try
                    {
                        SqlParameter[] sqlParamArray = new SqlParameter[1];
                        sqlParamArray[0] = new SqlParameter("@Id", SqlDbType.BigInt, 1000);
                        // The string entry, spaces included, is assigned as is, and it is
                        // converted to BigInt only when the procedure runs; a non-numeric entry
                        // then throws and is reported through the catch.
                        sqlParamArray[0].Value = idsArr[x];

                        dbAccess.RunSP("DeleteCategory", sqlParamArray);
                    }
                    catch (Exception exc)
                    {
                        appResultSet.success = false;
                        appResultSet.message = exc.Message;
                    }
                }
            }
        }



        public void saveCategory(structCategory structCat, ref AppResultSet appResultSet, out int categoryId)
        {
            appResultSet.success = true;
            int id = 0;

            // A category cannot be its own parent: Id 5 with ParentCategoryId 5 is rejected before
            // any database work. Id 0 passes this check whatever the parent value is.
            if ((structCat.Id != 0) && ((structCat.Id == structCat.ParentCategoryId)))
            {
                appResultSet.success = false;
                appResultSet.message = "Category and Parent Category can not be same.";
                // The out parameter must be set on every path, so this early return gives 0.
                categoryId = id;
                return;
            }

            try
            {
                DBAccess dbAccess = new DBAccess();

                // Values are assigned by index below, so this array order must match those
                // assignments; index 8 is the output @Category_Id.
                SqlParameter[] sqlParamArray = new SqlParameter[14];
                sqlParamArray[0] = new SqlParameter("@Id", SqlDbType.BigInt, 1000);
                sqlParamArray[1] = new SqlParameter("@Name", SqlDbType.VarChar, 50);
                sqlParamArray[2] = new SqlParameter("@Description", SqlDbType.VarChar, 500);
                sqlParamArray[3] = new SqlParameter("@Note", SqlDbType.VarChar, 500);
                sqlParamArray[4] = new SqlParameter("@Category_Type", SqlDbType.VarChar, 50);
                sqlParamArray[5] = new SqlParameter("@Parent_Category_Id", SqlDbType.BigInt, 1000);
                sqlParamArray[6] = new SqlParameter("@Category_Level", SqlDbType.VarChar, 100);
                sqlParamArray[7] = new SqlParameter("@User_Id", SqlDbType.BigInt, 1000);
                sqlParamArray[8] = new SqlParameter("@Category_Id", SqlDbType.BigInt, 1000);
                sqlParamArray[9] = new SqlParameter("@LargeImage", SqlDbType.VarChar, 100);
                sqlParamArray[10] = new SqlParameter("@SmallImage", SqlDbType.VarChar, 100);
                sqlParamArray[11] = new SqlParameter("@LinkImage", SqlDbType.VarChar, 100);
                sqlParamArray[12] = new SqlParameter("@LinkHoverImage", SqlDbType.VarChar, 100);
                sqlParamArray[13] = new SqlParameter("@CategoryNameImage", SqlDbType.VarChar, 100);               

                sqlParamArray[0].Value = structCat.Id;
                sqlParamArray[1].Value = structCat.Name;
                sqlParamArray[2].Value = structCat.Description;
                sqlParamArray[3].Value = structCat.Note;
                sqlParamArray[4].Value = structCat.CategoryType;
                sqlParamArray[5].Value = structCat.ParentCategoryId;
                sqlParamArray[6].Value = structCat.CategoryLevel;
                sqlParamArray[7].Value = structCat.UserId;
                sqlParamArray[8].Direction = ParameterDirection.Output;
                sqlParamArray[9].Value = structCat.LargeImage;
                sqlParamArray[10].Value = structCat.SmallImage;
                sqlParamArray[11].Value = structCat.LinkImage;
                sqlParamArray[12].Value = structCat.LinkHoverImage;
                sqlParamArray[13].Value = structCat.CategoryNameImage;
         
                dbAccess.RunSP("InsertUpdateCategory", sqlParamArray);
                // The output value is read only after RunSP returns; a value that does not parse
                // as int throws and is caught, leaving id at 0.
                id = Convert.ToInt32(sqlParamArray[8].Value.ToString());

            }
            catch (Exception exc)
            {
                appResultSet.success = false;
                appResultSet.message = exc.Message;
            }
            // categoryId is 0 whenever the save failed.
            categoryId = id;
        }

        public DataTable Show()
        {
            DBAccess dbAccess = new DBAccess();

            SqlParameter[] sqlParamArray = new SqlParameter[1];
            sqlParamArray[0] = new SqlParameter("@CallType", 2);

            return dbAccess.RunSPReturnDataTable("Test", sqlParamArray);
        }

        public int Insert(string Id)
        {
            DBAccess dbAccess = new DBAccess();

            SqlParameter[] sqlParamArray = new SqlParameter[2];
            sqlParamArray[0] = new SqlParameter("@Id", Id);
            sqlParamArray[1] = new SqlParameter("@CallType", 1);

            return dbAccess.RunSPReturnInteger("Test", sqlParamArray);
        }

        /// <summary>
        /// Holds the input for saveCategory; each field goes to the stored-procedure parameter of
        /// the same meaning, and CategoryLevel is a string because it is sent as VarChar.
        /// </summary>
        public struct structCategory
        {
            public int Id;
            public string Name;
            public string Description;
            public string Note;

            public string LargeImage;
            public string SmallImage;                                    
            public string LinkImage;
            public string LinkHoverImage;
            public string CategoryNameImage;

            public string CategoryType;
            public int ParentCategoryId;
            public string CategoryLevel;
            public int UserId;
        }

    }
}
