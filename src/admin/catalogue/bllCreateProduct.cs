/*
 * Admin catalogue product storage: each public method turns its arguments, or one of the nested
 * structs, into SqlParameter arrays or SQL text and runs them through a new DBAccess instance for
 * SQL Server procedures and queries on products, categories, images, stock, metal/size rows,
 * shipping and call-for-price requests. The class holds no fields, so no call depends on an
 * earlier one through shared state. Each method sets appResultSet.success to true first; an
 * exception inside its try block sets it to false and copies the exception text into message
 * instead of propagating. Callers must check appResultSet after each call. saveProduct returns the
 * product id, and the other save methods take a product id as an argument.
 */
using System;
using System.Data;
using DataAccess;
using System.Data.SqlClient;
using static DORROVIA.OBDEREL.BusinessLogicLayer.Common;

namespace DORROVIA.OBDEREL.BusinessLogicLayer.admin.catalogue
{
    public class bllCreateProduct
    {
        /// <summary>
        /// Members are numbered from 0 and count up by one, so Cut is 1, Color 2, Clarity 3,
        /// Symmetry 4, Polish 5 and Fluorescence 6.
        /// </summary>
        private enum DiamondAttribute
        {
            DiamondType = 0,
            Cut,
            Color,
            Clarity,
            Symmetry,
            Polish,
            Fluorescence
        }

        public struct structProduct
        {
            public int CallType;
            public int mode;
            public Int32 CategoryId;
            public Int32 Id;
            public string Name;
            public string Code;
            public string Description;
            public string Component;
            public string DiamondType;
            /// <summary>
            /// Stored as text and sent as VarChar(50), so the weight is passed as the caller
            /// formatted it, not as a number.
            /// </summary>
            public string CaratWeight;
            /// <summary>
            /// The cut, clarity, polish, symmetry and fluorescence grades are ints sent as Int
            /// parameters, while color is text (VarChar(50)).
            /// </summary>
            public int cut;
            public string color;
            public int clarity;
            public int polish;
            public int symmetry;
            public int fluorescence;
            public string CenterStoneDiamondType;
            public string CenterStoneCaratWeight;
            public int CenterStonecut;
            public string CenterStonecolor;
            public int CenterStoneclarity;
            public int CenterStonepolish;
            public int CenterStonesymmetry;
            public int CenterStonefluorescence;
            public string IsSideStone;
            public string CenterStoneShape;
            public string Shape;
            public string SettingType;
            public string metal;
            public string size;
            public string MetaKeyword;
            public string MetaTitle;
            public string MetaDescription;
            /// <summary>
            /// Price and CostPrice are sent as Decimal parameters with no precision or scale set
            /// here.
            /// </summary>
            public decimal Price;
            public decimal CostPrice;
            /// <summary>
            /// Sent as VarChar(2); DiscountStackable uses the same width.
            /// </summary>
            public string DiscountOverwrite;
            public decimal ApplicableDiscount;
            /// <summary>
            /// Sent as a one-character Char parameter.
            /// </summary>
            public string ApplicableDiscountType;
            public string DiscountStackable;
            public string HandlingInstruction;
            public string AvailableDiscount;
            public int DiscountId;
            public Int32 UserId;
            public Int32 Product_no;

        }

        public struct structProductImages
        {
            public int CallType;
            public Int32 Id;
            public string Name;
            public Int32 ProductId;
            public string IsPrimary;
            public string ImageType;
        }

        /// <summary>
        /// Input for saveProductShipping. Id selects the product row and ShippingInstruction is
        /// sent as VarChar(500).
        /// </summary>
        public struct structProductShipping
        {
            public int CallType;
            public Int32 Id;
            public string ShippingInstruction;
        }

        public struct structProductStock
        {
            public int CallType;
            public Int32 Id;
            public int CurrentStock;
            public int MinimumStock;
            public int MinimumQuantityAction;
            public string AdminEmail;
            public string Visibility;
            /// <summary>
            /// A char here, sent as Char(1).
            /// </summary>
            public char Warranty;
            public string WarrantyDetails;
            public string Price;
            public string CostPrice;
            public string Quantity;
            public string Metal;
            public string Size;
            public string Length;
            public int Rcount;
            public decimal ApplicableDiscount;
            public string ApplicableDiscountType;
            public string Default;
            public string HidePrice;
            public string Description;
        }

        /// <summary>
        /// Sends one image record to InsUpdProductImage. CallType is passed through, so the
        /// procedure decides between insert and update. There is no return value, so success shows
        /// only in appResultSet.
        /// </summary>
        public void saveProductImage(structProductImages structImage, ref AppResultSet appResultSet)
        {
            // Set before the try so it stays true unless something inside the try throws.
            appResultSet.success = true;
            try
            {
                DBAccess objDb = new DBAccess();
                // Values below are assigned by array index, so this order must match the index
                // assignments that follow.
                SqlParameter[] sqlparam = {new SqlParameter("@Call_Type",SqlDbType.Int),
                                           new SqlParameter("@Id",SqlDbType.BigInt),
                                           new SqlParameter("@Product_Id",SqlDbType.BigInt),
                                           new SqlParameter("@File_Name",SqlDbType.VarChar,100),
                                           new SqlParameter("@IS_Primary",SqlDbType.VarChar,1),
                                            new SqlParameter("@Image_Type",SqlDbType.VarChar,10)
                                          };
                sqlparam[0].Value = structImage.CallType;
                sqlparam[1].Value = structImage.Id;
                sqlparam[2].Value = structImage.ProductId;
                sqlparam[3].Value = structImage.Name;
                sqlparam[4].Value = structImage.IsPrimary;
                 sqlparam[5].Value = structImage.ImageType;
                objDb.RunSP("InsUpdProductImage", sqlparam);
            }
            catch (Exception exp)
            {
                appResultSet.success = false;
                appResultSet.message = exp.Message;
            }
        }

        /// <summary>
        /// Writes a product through InsUpdProduct and returns its id. For Id 0 the id comes from
        /// the procedure's output parameter; otherwise the given Id is echoed back. A return of 0
        /// together with success false means the save or the id read failed.
        /// </summary>
        public int saveProduct(structProduct structProduct, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            // Stays 0 if an exception occurs before assignment, and that 0 is what the caller
            // receives.
            int productId = 0;
            try
                {
                    DBAccess objDb = new DBAccess();
                    // Builds 44 parameters at indexes 0 to 43. The assignments below address them
                    // by position, so inserting a parameter here shifts every later index and
                    // requires renumbering those lines.
                    SqlParameter[] sqlparam = {new SqlParameter("@Call_Type",SqlDbType.Int),
                                           new SqlParameter("@Mode",SqlDbType.Int),
                                           new SqlParameter("@Id",SqlDbType.BigInt),
                                           new SqlParameter("@Product_Name",SqlDbType.VarChar,100),
                                           new SqlParameter("@Code",SqlDbType.VarChar,100),
                                           new SqlParameter("@Description",SqlDbType.VarChar,200),
                                           new SqlParameter("@Component",SqlDbType.VarChar,200),
                                           new SqlParameter("@Meta_Title",SqlDbType.VarChar,100),
                                           new SqlParameter("@Meta_Keyword",SqlDbType.VarChar,100),
                                           new SqlParameter("@Meta_Description",SqlDbType.VarChar,100),
                                           new SqlParameter("@Price",SqlDbType.Decimal),
                                           new SqlParameter("@Cost_Price",SqlDbType.Decimal),
                                           new SqlParameter("@Discount_Overwrite",SqlDbType.VarChar,2),
                                           new SqlParameter("@Applicable_Discount",SqlDbType.Decimal),
                                           new SqlParameter("@Discount_Stackable",SqlDbType.VarChar,2),
                                           new SqlParameter("@Discount_Id",SqlDbType.BigInt),
                                           new SqlParameter("@CreatedBy_Id",SqlDbType.BigInt),
                                           new SqlParameter("@Diamond_Type",SqlDbType.VarChar,50),
                                           new SqlParameter("@Product_Id",SqlDbType.BigInt),
                                           new SqlParameter("@Applicable_Discount_Type",SqlDbType.Char,1),
                                           new SqlParameter("@Carat_Weight",SqlDbType.VarChar,50),
                                           new SqlParameter("@Cut",SqlDbType.Int),
                                           new SqlParameter("@Color",SqlDbType.VarChar,50),
                                           new SqlParameter("@Clarity",SqlDbType.Int),
                                           new SqlParameter("@Symmetry",SqlDbType.Int),
                                           new SqlParameter("@Polish",SqlDbType.Int),
                                           new SqlParameter("@Fluorescence",SqlDbType.Int),
                                           
                                           new SqlParameter("@Available_Discount",SqlDbType.VarChar,100),
                                           new SqlParameter("@Handling_Instruction",SqlDbType.VarChar,250),
                                           new SqlParameter("@Metal",SqlDbType.VarChar,250),
                                           new SqlParameter("@Size",SqlDbType.VarChar,250),
                                           new SqlParameter("@categoryId",SqlDbType.Int),

                                           new SqlParameter("@Center_Carat_Weight",SqlDbType.VarChar,50),
                                           new SqlParameter("@Center_Cut",SqlDbType.Int),
                                           new SqlParameter("@Center_Color",SqlDbType.VarChar,50),
                                           new SqlParameter("@Center_Clarity",SqlDbType.Int),
                                           new SqlParameter("@Center_Symmetry",SqlDbType.Int),
                                           new SqlParameter("@Center_Polish",SqlDbType.Int),
                                           new SqlParameter("@Center_Fluorescence",SqlDbType.Int),
                                           new SqlParameter("@Center_Diamond_Type",SqlDbType.VarChar,50),

                                           new SqlParameter("@Center_Shape",SqlDbType.VarChar,200),
                                           new SqlParameter("@Shape",SqlDbType.VarChar,200),
                                           new SqlParameter("@Setting_Type",SqlDbType.VarChar,200),
                                           new SqlParameter("@IsSideStone",SqlDbType.Char,1),
                                          };
                sqlparam[0].Value = structProduct.CallType;
                sqlparam[1].Value = structProduct.mode;
                sqlparam[2].Value = structProduct.Id;
                sqlparam[3].Value = structProduct.Name;
                sqlparam[4].Value = structProduct.Code;
                sqlparam[5].Value = structProduct.Description;
                sqlparam[6].Value = structProduct.Component;
                sqlparam[7].Value = structProduct.MetaTitle;
                sqlparam[8].Value = structProduct.MetaKeyword;
                sqlparam[9].Value = structProduct.MetaDescription;
                sqlparam[10].Value = structProduct.Price;
                sqlparam[11].Value = structProduct.CostPrice;
                sqlparam[12].Value = structProduct.DiscountOverwrite;
                sqlparam[13].Value = structProduct.ApplicableDiscount;
                sqlparam[14].Value = structProduct.DiscountStackable;
                sqlparam[15].Value = structProduct.DiscountId;
                sqlparam[16].Value = structProduct.UserId;
                sqlparam[17].Value = structProduct.DiamondType;
                // @Product_Id is output only: no value is given, and after RunSP it holds whatever
                // the procedure wrote.
                sqlparam[18].Direction = ParameterDirection.Output;
                sqlparam[19].Value = structProduct.ApplicableDiscountType;
                sqlparam[20].Value = structProduct.CaratWeight;
                sqlparam[21].Value = structProduct.cut;
                sqlparam[22].Value = structProduct.color;
                sqlparam[23].Value = structProduct.clarity;
                sqlparam[24].Value = structProduct.symmetry;
                sqlparam[25].Value = structProduct.polish;
                sqlparam[26].Value = structProduct.fluorescence;
                // Assigned out of order, but index 28 is @Handling_Instruction and index 27 is
                // @Available_Discount, so each value still lands on its matching name.
                sqlparam[28].Value = structProduct.HandlingInstruction;
                sqlparam[27].Value = structProduct.AvailableDiscount;
                sqlparam[29].Value = structProduct.metal;
                sqlparam[30].Value = structProduct.size;
                sqlparam[31].Value = structProduct.CategoryId;
                sqlparam[32].Value = structProduct.CenterStoneCaratWeight;
                sqlparam[33].Value = structProduct.CenterStonecut;
                sqlparam[34].Value = structProduct.CenterStonecolor;
                sqlparam[35].Value = structProduct.CenterStoneclarity;
                sqlparam[36].Value = structProduct.CenterStonesymmetry;
                sqlparam[37].Value = structProduct.CenterStonepolish;
                sqlparam[38].Value = structProduct.CenterStonefluorescence;
                sqlparam[39].Value = structProduct.CenterStoneDiamondType;
                sqlparam[40].Value = structProduct.CenterStoneShape;
                sqlparam[41].Value = structProduct.Shape;
                sqlparam[42].Value = structProduct.SettingType;
                sqlparam[43].Value = structProduct.IsSideStone; 
                // RunSP must finish before the output parameter at index 18 is read below.
                objDb.RunSP("InsUpdProduct", sqlparam);
                // Example: with Id 0, if the procedure sets @Product_Id to 57, then 57 is
                // returned; with Id 12, 12 is returned and the output is not read.
                if (structProduct.Id == 0)
                {
                    // If the procedure leaves @Product_Id unset, its value is DBNull, ToString
                    // gives an empty string and Convert.ToInt32 throws a FormatException. The
                    // catch then reports failure and the method returns 0.
                    productId = Convert.ToInt32(sqlparam[18].Value.ToString());
                }
                else
                {
                    productId = structProduct.Id;
                }
            }
            catch (Exception exp)
            {
                appResultSet.success = false;
                appResultSet.message = exp.Message;
            }
            return productId;
        }

        /// <summary>
        /// Replaces a product's category links. It parses a comma-separated id list, deletes every
        /// existing ProductCategory row for the product, then inserts one row per id through
        /// InsertUpdateProductCategory with call type 2.
        /// </summary>
        public void saveProductCategory(int productId, string categoryIds, int userId, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            try
            {
                DBAccess objDb = new DBAccess();

                // Split never returns an empty array: an empty string yields one empty element,
                // and Convert.ToInt32 on it throws, which sends control to the catch. A null
                // categoryIds also throws here.
                string[] category = categoryIds.Split(',');
                // Parsing happens before the delete, so a bad id such as "3,x" aborts before any
                // existing link is removed. Example: "3, 7" gives [3, 7], because surrounding
                // spaces are accepted by Int32 parsing.
                int[] categoryId = Array.ConvertAll(category, id => Convert.ToInt32(id));

                if (category.Length > 0)
                {
                    // The delete removes all current links, so the loop below replaces the
                    // category set rather than adding to it. productId is an int, so only digits
                    // and a sign reach the SQL text.
                    string strSql = "DELETE FROM ProductCategory WHERE ProductId=" + productId;
                    objDb.RunSQL(strSql);
                }
                // Each id is a separate procedure call. An exception partway ends the loop in the
                // catch, so ids after the failing one are not inserted.
                for (int i = 0; i < category.Length; i++)
                {
                    SqlParameter[] sqlparam = {new SqlParameter("@Call_Type",SqlDbType.Int),
                                               new SqlParameter("@Product_Id",SqlDbType.BigInt,100),
                                               new SqlParameter("@Category_Id",SqlDbType.BigInt,100),
                                               new SqlParameter("@User_Id",SqlDbType.BigInt,100)};
                    sqlparam[0].Value = 2;
                    sqlparam[1].Value = productId;
                    sqlparam[2].Value = categoryId[i];
                    sqlparam[3].Value = userId;
                    objDb.RunSP("InsertUpdateProductCategory", sqlparam);
                }
            }
            catch (Exception exp)
            {
                appResultSet.success = false;
                appResultSet.message = exp.Message;
            }
        }

        /// <summary>
        /// Returns a DataSet whose table holds the CategoryId values linked to productId.
        /// </summary>
        public DataSet getProductCategory(int productId, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            // Created before the try, so on failure the caller gets an empty DataSet, not null.
            DataSet ds = new DataSet();
            try
            {
                DBAccess objDb = new DBAccess();
                string strSql = "SELECT CategoryId FROM ProductCategory WHERE ProductId=" + productId;
                ds = objDb.RunSQLReturnDS(strSql);
            }
            catch (Exception exp)
            {
                appResultSet.success = false;
                appResultSet.message = exp.Message;
            }
            return ds;
        }

        

        /// <summary>
        /// Runs FetchDetailProduct with the product id and a screen value. The value-taking
        /// SqlParameter constructors infer the SQL types from the arguments: Int for id and
        /// NVarChar for screen.
        /// </summary>
        public DataSet getProductDetails(int id, ref AppResultSet appResultSet, string screen)
        {
            appResultSet.success = true;
            SqlParameter[] sqlparam = { new SqlParameter("@ID", id),new SqlParameter("@screen", screen) }; 
            DBAccess objDb = new DBAccess();
            DataSet ds = new DataSet();
            try
            {
                ds = objDb.RunSPReturnDataSet("FetchDetailProduct", sqlparam);
            }
            catch (Exception exp)
            {
                appResultSet.success = false;
                appResultSet.message = exp.Message;
            }
            return ds;
        }

        public DataSet fillProductAttributes(int AttributeId, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            DataSet ds = new DataSet();
            try
            {
                DBAccess objDb = new DBAccess();
                // Only @TblName is supplied; AttributeId does not appear in the parameter list.
                SqlParameter[] sqlparam = {new SqlParameter("@TblName","DiamondAttribute")};
                ds = objDb.RunSPReturnDataSet("CommonSelection", sqlparam);
            }
            catch (Exception exp)
            {
                appResultSet.success = false;
                appResultSet.message = exp.Message;
            }
            return ds;
        }
        
        public DataSet fillAttributes(int AttributeId, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            DataSet ds = new DataSet();
            try
            {
                DBAccess objDb = new DBAccess();
                SqlParameter[] sqlparam = {new SqlParameter("@TblName","DiamondAttribute"),
                                           new SqlParameter("@StrCondition","AttributeID="+AttributeId)};
                ds = objDb.RunSPReturnDataSet("CommonSelection", sqlparam);
            }
            catch (Exception exp)
            {
                appResultSet.success = false;
                appResultSet.message = exp.Message;
            }
            return ds;
        }

        /// <summary>
        /// Reads the stock and warranty columns of one Product row with a concatenated SELECT and
        /// returns them in a DataSet. It is empty if the id matches no row or the query fails.
        /// </summary>
        public DataSet getProductDetailsForStock(int Id, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            // ISNULL substitutes '0' for a null MinimumQuantityAction (and Visibility below) and
            // 'N' for a null Warranty. Callers therefore see no nulls in those three columns;
            // CurrentStock, MinimumStock, AdminEmail and WarrantyDetails can still be null.
            string strSql = "SELECT Id,Code,Name,CurrentStock,MinimumStock,ISNULL(MinimumQuantityAction,'0') AS MinimumQuantityAction,AdminEmail";
            // Each appended piece starts with a comma or space so the concatenated text stays
            // valid SQL.
            strSql = strSql + ",ISNULL(Visibility,'0') AS Visibility,ISNULL(Warranty,'N') AS Warranty,WarrantyDetails,CreatedOn,ModifiedOn ";
            strSql = strSql + " FROM Product";
            // Id is an int, so the WHERE clause contains only a number.
            strSql = strSql + " WHERE Id=" + Id;
            DBAccess objDb = new DBAccess();
            DataSet ds = new DataSet();
            try
            {
                ds = objDb.RunSQLReturnDS(strSql);
            }
            catch (Exception exp)
            {
                appResultSet.success = false;
                appResultSet.message = exp.Message;
            }
            return ds;
        }

        /// <summary>
        /// Runs FetchMetalSize with call type 2, the product id and the screen value, and returns
        /// the result. The DataSet is empty if the call throws.
        /// </summary>
        public DataSet getProductMetalSizeDetail(int Id, string screen, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            SqlParameter[] sqlparam = {new SqlParameter("@Call_Type",2),
                                       new SqlParameter("@Product_Id",Id),
                                       new SqlParameter("@screen",screen)
            }; 
            DBAccess objDb = new DBAccess();
            DataSet ds = new DataSet();
            try
            {
                ds = objDb.RunSPReturnDataSet("FetchMetalSize", sqlparam);
            }
            catch (Exception exp)
            {
                appResultSet.success = false;
                appResultSet.message = exp.Message;
            }
            return ds;
        }

        /// <summary>
        /// Sends one stock and metal/size record to InsertUpdateProductMetalSize. CallType comes
        /// from the struct, so the procedure decides what the call does.
        /// </summary>
        public void saveProductStock(structProductStock structStock, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            try
            {
                DBAccess objDb = new DBAccess();
                // Builds 21 parameters at indexes 0 to 20, assigned by position below;
                // @Minimum_Stock is BigInt although the struct field is int.
                SqlParameter[] sqlparam = {new SqlParameter("@Call_Type",SqlDbType.Int),
                                           new SqlParameter("@Id",SqlDbType.BigInt),
                                           new SqlParameter("@Current_Stock", SqlDbType.BigInt),
                                           new SqlParameter("@Minimum_Stock", SqlDbType.BigInt,100),
                                           new SqlParameter("@Minimum_Quantity_Action",SqlDbType.VarChar,100),
                                           new SqlParameter("@Admin_Email",SqlDbType.VarChar,100),
                                           new SqlParameter("@Visibility",SqlDbType.VarChar,100),
                                           new SqlParameter("@Warranty",SqlDbType.Char,1),
                                           new SqlParameter("@Warranty_Details",SqlDbType.VarChar,500),

                                           new SqlParameter("@Price",SqlDbType.VarChar,1000),
                                           new SqlParameter("@Cost_Price",SqlDbType.VarChar,1000),
                                           new SqlParameter("@Current_Quantity",SqlDbType.VarChar,1000),
                                           new SqlParameter("@Grid_Row_Count",SqlDbType.Int),
                                           new SqlParameter("@Metal",SqlDbType.VarChar,1000),
                                           new SqlParameter("@Size",SqlDbType.VarChar,1000),
                                           new SqlParameter("@Length",SqlDbType.VarChar,1000),
                                           new SqlParameter("@Applicable_Discount",SqlDbType.Decimal),
                                           new SqlParameter("@Applicable_Discount_Type",SqlDbType.Char,1),
                                           new SqlParameter("@Default",SqlDbType.VarChar,1000),
                                           new SqlParameter("@Description",SqlDbType.VarChar,2000),
                                           new SqlParameter("@HidePrice",SqlDbType.VarChar,1000)
                                          };
                sqlparam[0].Value = structStock.CallType;
                sqlparam[1].Value = structStock.Id;
                sqlparam[2].Value = structStock.CurrentStock;
                sqlparam[3].Value = structStock.MinimumStock;
                sqlparam[4].Value = structStock.MinimumQuantityAction;
                sqlparam[5].Value = structStock.AdminEmail;
                sqlparam[6].Value = structStock.Visibility;
                sqlparam[7].Value = structStock.Warranty;
                sqlparam[8].Value = structStock.WarrantyDetails;
                sqlparam[9].Value = structStock.Price;
                sqlparam[10].Value = structStock.CostPrice;
                sqlparam[11].Value = structStock.Quantity;
                // Rcount goes to @Grid_Row_Count at index 12, between Quantity and Metal,
                // following the parameter order above rather than the struct's field order.
                sqlparam[12].Value = structStock.Rcount;
                sqlparam[13].Value = structStock.Metal;
                sqlparam[14].Value = structStock.Size;
                sqlparam[15].Value = structStock.Length;
                sqlparam[16].Value = structStock.ApplicableDiscount;
                sqlparam[17].Value = structStock.ApplicableDiscountType;
                sqlparam[18].Value = structStock.Default;
                sqlparam[19].Value = structStock.Description;
                sqlparam[20].Value = structStock.HidePrice;
                objDb.RunSP("InsertUpdateProductMetalSize", sqlparam);
            }
            catch (Exception exp)
            {
                appResultSet.success = false;
                appResultSet.message = exp.Message;
            }
        }


        public void saveProductMetalSize(int Productid, string Metalid, string Sizeid, string lengthid, int rcount, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            try
            {
                DBAccess objDb = new DBAccess();
                SqlParameter[] sqlparam = {new SqlParameter("@Call_Type",SqlDbType.Int),
                                           new SqlParameter("@Id",SqlDbType.BigInt),
                                           new SqlParameter("@Metal",SqlDbType.VarChar,500),
                                           new SqlParameter("@Size",SqlDbType.VarChar,500),
                                           new SqlParameter("@length",SqlDbType.VarChar,500),
                                           new SqlParameter("@Row_Count", SqlDbType.Int)
                                          };
                sqlparam[0].Value = 2;
                sqlparam[1].Value = Productid;
                sqlparam[2].Value = Metalid;
                sqlparam[3].Value = Sizeid;
                sqlparam[4].Value = lengthid;
                sqlparam[5].Value = rcount;
                objDb.RunSP("InsertUpdateProductMetalDetail", sqlparam);
                
            }
            catch (Exception exp)
            {
                appResultSet.success = false;
                appResultSet.message = exp.Message;
            }
        }


        /// <summary>
        /// Calls the DeleteMetalSize procedure with call type 4 for one product, metal, size and
        /// length combination.
        /// </summary>
        public void DeleteMetalSize(int productId, int metal, int size, int length, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            try
            {
                DBAccess objDb = new DBAccess();
                SqlParameter[] sqlparam = {new SqlParameter("@Call_Type",SqlDbType.Int),
                                           new SqlParameter("@Product_Id",SqlDbType.BigInt,100),
                                           new SqlParameter("@Metal_Id",SqlDbType.BigInt,100),
                                           new SqlParameter("@Size_Id",SqlDbType.BigInt,100),
                                           new SqlParameter("@Length_Id", SqlDbType.BigInt,100)
                                          };
                sqlparam[0].Value = 4;
                sqlparam[1].Value = productId;
                sqlparam[2].Value = metal;
                sqlparam[3].Value = size;
                sqlparam[4].Value = length;
                objDb.RunSP("DeleteMetalSize", sqlparam);
            }
            catch (Exception exp)
            {
                appResultSet.success = false;
                appResultSet.message = exp.Message;
            }
        }

        public void UpdateMetalSize(int productId, int oldMetal, int oldSize, int oldLength, int metal, int size, int length, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            try
            {
                DBAccess objDb = new DBAccess();
                SqlParameter[] sqlparam = {new SqlParameter("@Call_Type",SqlDbType.Int),
                                           new SqlParameter("@Product_Id",SqlDbType.BigInt,100),
                                           new SqlParameter("@Metal_Id",SqlDbType.BigInt,100),
                                           new SqlParameter("@Size_Id",SqlDbType.BigInt,100),
                                           new SqlParameter("@Length_Id", SqlDbType.BigInt,100),
                                           new SqlParameter("@Old_Metal_Id",SqlDbType.BigInt,100),
                                           new SqlParameter("@Old_Size_Id",SqlDbType.BigInt,100),
                                           new SqlParameter("@Old_Length_Id", SqlDbType.BigInt,100)
                                          };
                sqlparam[0].Value = 4;
                sqlparam[1].Value = productId;
                sqlparam[2].Value = metal;
                sqlparam[3].Value = size;
                sqlparam[4].Value = length;
                sqlparam[5].Value = oldMetal;
                sqlparam[6].Value = oldSize;
                sqlparam[7].Value = oldLength;
                objDb.RunSP("UpdateMetalSize", sqlparam);
            }
            catch (Exception exp)
            {
                appResultSet.success = false;
                appResultSet.message = exp.Message;
            }
        }

        /// <summary>
        /// Reuses the DeleteMetalSize procedure with call type 1 instead of 4 and returns the
        /// resulting DataSet. Callers judge existence from its rows; it is empty if the call fails.
        /// </summary>
        public DataSet IsExistRecord(int productId, int metal, int size, int length, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            DataSet ds = new DataSet();
            DBAccess objDb = new DBAccess();
            SqlParameter[] sqlparam = {new SqlParameter("@Call_Type",SqlDbType.Int),
                                           new SqlParameter("@Product_Id",SqlDbType.BigInt,100),
                                           new SqlParameter("@Metal_Id",SqlDbType.BigInt,100),
                                           new SqlParameter("@Size_Id",SqlDbType.BigInt,100),
                                           new SqlParameter("@Length_Id", SqlDbType.BigInt,100)
                                          };
            // Call type 1 is what separates this lookup from the delete call, which passes 4 to
            // the same procedure.
            sqlparam[0].Value = 1;
            sqlparam[1].Value = productId;
            sqlparam[2].Value = metal;
            sqlparam[3].Value = size;
            sqlparam[4].Value = length;
            try
            {
                ds = objDb.RunSPReturnDataSet("DeleteMetalSize", sqlparam);
            }
            catch (Exception exp)
            {
                appResultSet.success = false;
                appResultSet.message = exp.Message;
            }
            return ds;
        }

        /// <summary>
        /// Reports whether any row of Table has column equal to value. It builds a SELECT text,
        /// checks HasRows on the returned reader, and closes it.
        /// </summary>
        public Boolean IsExistRecordForSingleColumn(string Table, string column, string value, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            SqlDataReader objDr;
            DBAccess objDb = new DBAccess();

            string strSql;
            Boolean IsExist = false;
            // Doubles each single quote so a quote inside the value stays part of the string
            // literal. A null value is compared as an empty string.
            string safeValue = (value ?? string.Empty).Replace("'", "''");
            // Example: Table "Product", column "Code", value "A'1" gives: Select Code From Product
            // Where Code='A''1'. Table and column are inserted exactly as given.
            strSql = "Select " + column + " From " + Table + " Where "+ column +"='"+ safeValue +"'";
            try
            {
                objDr = objDb.RunSQLReturnDR(strSql);
                if (objDr.HasRows)
                    IsExist = true;
                else
                    IsExist = false;
                // Closed right after HasRows, since only the presence of rows is needed.
                objDr.Close();

            }
            catch (Exception exp)
            {
                appResultSet.success = false;
                appResultSet.message = exp.Message;
            }
            // False is returned both when no row matches and when the query failed; only
            // appResultSet.success tells these cases apart.
            return IsExist;
        }

        /// <summary>
        /// Same check as the overload above, with ExceptCondition added after " and " as raw SQL.
        /// </summary>
        public Boolean IsExistRecordForSingleColumn(string Table, string column, string value, ref AppResultSet appResultSet, string ExceptCondition)
        {
            appResultSet.success = true;
            SqlDataReader objDr;
            DBAccess objDb = new DBAccess();

            string strSql;
            Boolean IsExist = false;
            string safeValue = (value ?? string.Empty).Replace("'", "''");
            // Example: ExceptCondition "Id<>5" gives ... Where Code='X' and Id<>5. An empty
            // ExceptCondition leaves a dangling "and", the query throws, and the method returns
            // false with success false.
            strSql = "Select " + column + " From " + Table + " Where " + column + "='" + safeValue + "' and "+ ExceptCondition;
            try
            {
                objDr = objDb.RunSQLReturnDR(strSql);
                if (objDr.HasRows)
                    IsExist = true;
                else
                    IsExist = false;
                objDr.Close();

            }
            catch (Exception exp)
            {
                appResultSet.success = false;
                appResultSet.message = exp.Message;
            }
            return IsExist;
        }

        /// <summary>
        /// Sends the shipping instruction for product Id to InsUpdProductShipping, with CallType
        /// passed through.
        /// </summary>
        public void saveProductShipping(structProductShipping structShipping, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            try
            {
                DBAccess objDb = new DBAccess();
                SqlParameter[] sqlparam = {new SqlParameter("@Call_Type",SqlDbType.Int),
                                           new SqlParameter("@Id",SqlDbType.BigInt),
                                           new SqlParameter("@Shipping_Instruction",SqlDbType.VarChar,500)
                                          };
                sqlparam[0].Value = structShipping.CallType;
                sqlparam[1].Value = structShipping.Id;
                sqlparam[2].Value = structShipping.ShippingInstruction;
                objDb.RunSP("InsUpdProductShipping", sqlparam);
            }
            catch (Exception exp)
            {
                appResultSet.success = false;
                appResultSet.message = exp.Message;
            }
        }

        /// <summary>
        /// Reads Id, Code, Name, ShippingInstruction and the timestamps of one Product row. The
        /// returned DataSet is empty if nothing matches or the query throws.
        /// </summary>
        public DataSet getProductDetailsForShipping(int Id, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            string strSql = "SELECT Id,Code,Name,ShippingInstruction,CreatedOn,ModifiedOn";
            strSql = strSql + " FROM Product";
            strSql = strSql + " WHERE Id=" + Id;
            DBAccess objDb = new DBAccess();
            DataSet ds = new DataSet();
            try
            {
                ds = objDb.RunSQLReturnDS(strSql);
            }
            catch (Exception exp)
            {
                appResultSet.success = false;
                appResultSet.message = exp.Message;
            }
            return ds;
        }

        /// <summary>
        /// Stores a call-for-price request (name, email, comment) for a product through
        /// InsUpdCallForPrice with call type 2.
        /// </summary>
        public void saveCallForPriceInfo(int productId,string name,string email,string comment, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;
            try
            {
                DBAccess objDb = new DBAccess();
                // Name and email are limited to VarChar(100) and comment to VarChar(500).
                SqlParameter[] sqlparam = {new SqlParameter("@Call_Type",SqlDbType.Int),
                                           new SqlParameter("@Product_Id",SqlDbType.BigInt,100),
                                           new SqlParameter("@Name",SqlDbType.VarChar,100),
                                           new SqlParameter("@email",SqlDbType.VarChar,100),
                                           new SqlParameter("@Comment", SqlDbType.VarChar,500)
                                          };
                sqlparam[0].Value = 2;
                sqlparam[1].Value = productId;
                sqlparam[2].Value = name;
                sqlparam[3].Value = email;
                sqlparam[4].Value = comment;
                objDb.RunSP("InsUpdCallForPrice", sqlparam);

            }
            catch (Exception exp)
            {
                appResultSet.success = false;
                appResultSet.message = exp.Message;
            }
        }



    }
}
