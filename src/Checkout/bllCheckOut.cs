/*
 * Reads and writes the customer data a checkout needs: the user record, the shipping address, the
 * credit card, and a combined billing lookup. Reads either build a SELECT string for
 * DBAccess.RunSQLReturnDS or call a stored procedure, and they return the DataSet. Writes fill a
 * fixed-position SqlParameter array, run a stored procedure and hand back an id read from an
 * output parameter through an out argument. Every public method first marks the caller's
 * AppResultSet as successful; on an exception it sets success to false and copies the message, so
 * callers must check appResultSet.success rather than expect an exception.
 * getUserDetailsForBilling takes the same three kinds of id that the save methods return.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using static DORROVIA.OBDEREL.BusinessLogicLayer.Common;
using DataAccess;

namespace DORROVIA.OBDEREL.BusinessLogicLayer.Checkout
{
    /// <summary>
    /// Has no fields, and each method creates its own DBAccess, so an instance carries no state
    /// between calls.
    /// </summary>
    public class bllCheckOut
    {
        /// <summary>
        /// Returns the profile and address columns from [User] for one id. On failure the caller
        /// gets the empty DataSet created below, which has no tables, so appResultSet.success
        /// should be checked before reading Tables[0].
        /// </summary>
        public DataSet getUserDetails(int id, ref AppResultSet appResultSet)
        {
            // Reset to true so that a failure left on the same AppResultSet by an earlier call
            // does not carry over; only the catch below sets it back to false.
            appResultSet.success = true;

            // build SQL
            string sSQL = "SELECT Id,FirstName,LastName,EmailAddress,Password,PrimaryPhone" ;
            sSQL += " ,AddressLine1,AddressLine2,City,Postal,State,Country ";
            sSQL += " FROM [User]";

            sSQL += " WHERE id=" + id;
            DBAccess dbAccess = new DBAccess();
            // If RunSQLReturnDS throws, this empty DataSet is what the caller receives.
            DataSet dsResult = new DataSet();
            try
            {
                dsResult = dbAccess.RunSQLReturnDS(sSQL);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;                
            }
            return dsResult;
        }

        /// <summary>
        /// Fetches billing details through the FetchBillingUserDetails stored procedure, passing
        /// the user, shipping and credit card ids as BigInt parameters; which tables and rows come
        /// back is decided by the procedure.
        /// </summary>
        public DataSet getUserDetailsForBilling(int id, int shippingId, int creditCardId, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;

            string SP_Name = "FetchBillingUserDetails";

            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@Id", SqlDbType.BigInt, 1000),
                new SqlParameter("@ShippingId", SqlDbType.BigInt, 1000),
                new SqlParameter("@crediCardId", SqlDbType.BigInt, 1000)
            };

            // Values are set by array position, so they must stay in the same order as the
            // parameters declared above. Each name, including @crediCardId exactly as written, has
            // to match the procedure's own parameter name.
            parameters[0].Value = id;
            parameters[1].Value = shippingId;
            parameters[2].Value = creditCardId;

            DBAccess dbAccess = new DBAccess();
            DataSet dsResult = new DataSet();

            try
            {
                dsResult = dbAccess.RunSPReturnDataSet(SP_Name, parameters);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;                
            }
            return dsResult;
        }

        /// <summary>
        /// Reports whether a LoginId equal to the given email belongs to a different user, so the
        /// current user's own address does not count as taken. Example: a found row with Id 7 and
        /// userId 5 gives true; a row with Id 5, or no row at all, gives false.
        /// </summary>
        public bool isEmailExists(string emailAddress, int userId, ref AppResultSet appResultSet)
        {
            appResultSet.success = true;

            // build SQL
            string sSQL = "SELECT Id,EmailAddress ";
            sSQL += " FROM [User]";
            // Single quotes in the email are doubled so that a value containing an apostrophe
            // stays inside one SQL string literal.
            sSQL += " WHERE [LoginId]='" + (emailAddress == null ? null : emailAddress.Replace("'", "''")) + "'";

            DBAccess dbAccess = new DBAccess();
            DataSet dsResult = new DataSet();
            try
            {
                dsResult = dbAccess.RunSQLReturnDS(sSQL);
                // Only the first matching row is compared. Both Ids are compared as strings, which
                // for plain integers gives the same answer as a numeric comparison.
                if (dsResult != null && dsResult.Tables[0].Rows.Count > 0)
                {
                    if (dsResult.Tables[0].Rows[0]["Id"].ToString() != userId.ToString())
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
                // A failed query also returns false, the same as "not taken", so the caller must
                // check appResultSet.success to tell the two apart.
                return false;
            }
            return false;
        }

        public void saveUser(structUser stUser, ref AppResultSet appResultSet, out int userId)
        {
            appResultSet.success = true;
            int _userId = 0;//output param.

            try
            {
                DBAccess dbAccess = new DBAccess();

                // Values below are assigned by index: index 14 is the output @UserId and index 15
                // is @LoginId. Adding or reordering entries means renumbering every assignment.
                SqlParameter[] sqlParameters = new SqlParameter[]
                {
                    new SqlParameter("@Call_Type", SqlDbType.Int, 1000),
                    new SqlParameter("@call_Mode", SqlDbType.Int, 1000),
                    new SqlParameter("@Id", SqlDbType.BigInt, 1000),
                    new SqlParameter("@First_Name", SqlDbType.VarChar, 100),
                    new SqlParameter("@Last_Name", SqlDbType.VarChar, 100),
                    new SqlParameter("@Email", SqlDbType.VarChar, 100),
                    new SqlParameter("@Password", SqlDbType.VarChar, 20),
                    new SqlParameter("@Address_Line1", SqlDbType.VarChar, 200),
                    new SqlParameter("@Address_Line2", SqlDbType.VarChar, 200),
                    new SqlParameter("@City", SqlDbType.VarChar, 100),
                    new SqlParameter("@Postal", SqlDbType.VarChar, 50),
                    new SqlParameter("@State", SqlDbType.VarChar, 100),
                    new SqlParameter("@Country", SqlDbType.VarChar, 100),
                    new SqlParameter("@Primary_Phone", SqlDbType.VarChar, 20),
                    new SqlParameter("@UserId", SqlDbType.BigInt, 1000),
                    new SqlParameter("@LoginId", SqlDbType.VarChar, 100)
                };

                
                //Out Parameter
                sqlParameters[14].Direction = ParameterDirection.Output;

                // Call_Type is 2 when the struct's Id is 0 and 3 otherwise; what each value does
                // is decided inside the stored procedure.
                if (stUser.Id == 0)
                {
                    sqlParameters[0].Value = 2;
                }
                else
                {
                    sqlParameters[0].Value = 3;
                }
                sqlParameters[1].Value = stUser.forScreen;
                sqlParameters[2].Value = stUser.Id;
                sqlParameters[3].Value = stUser.firstName;
                sqlParameters[4].Value = stUser.LastName;
                sqlParameters[5].Value = stUser.EmailAddress;
                sqlParameters[6].Value = stUser.Password;
                sqlParameters[7].Value = stUser.AddressLine1;
                sqlParameters[8].Value = stUser.AddressLine2;
                sqlParameters[9].Value = stUser.City;
                sqlParameters[10].Value = stUser.PostalCode;
                sqlParameters[11].Value = stUser.State;
                sqlParameters[12].Value = stUser.Country;
                sqlParameters[13].Value = stUser.PrimaryPhone;
                sqlParameters[15].Value = stUser.LoginId;

                dbAccess.RunSP("InsUpdUser_ForUser", sqlParameters);
                // The output is converted through ToString. If the procedure leaves it as DBNull,
                // the empty string makes Convert.ToInt32 throw FormatException, and a value above
                // int.MaxValue throws OverflowException. Either one lands in the catch and leaves
                // userId at 0.
                _userId = Convert.ToInt32(sqlParameters[14].Value.ToString());

            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }

            userId = _userId;
        }

        /// <summary>
        /// for guest User..
        /// </summary>
        /// <param name="stUser"></param>
        /// <param name="appResultSet"></param>
        public void saveUser(structUser stUser, bool IsGuest, ref AppResultSet appResultSet, out int userId)
        {
            appResultSet.success = true;
            int _userId = 0;//output param.

            try
            {
                DBAccess dbAccess = new DBAccess();

                SqlParameter[] sqlParameters = new SqlParameter[]
                {
                    new SqlParameter("@Call_Type", SqlDbType.Int, 1000),
                    new SqlParameter("@call_Mode", SqlDbType.Int, 1000),
                    new SqlParameter("@Id", SqlDbType.BigInt, 1000),
                    new SqlParameter("@First_Name", SqlDbType.VarChar, 100),
                    new SqlParameter("@Last_Name", SqlDbType.VarChar, 100),
                    new SqlParameter("@Email", SqlDbType.VarChar, 100),
                    new SqlParameter("@Password", SqlDbType.VarChar, 20),
                    new SqlParameter("@Address_Line1", SqlDbType.VarChar, 200),
                    new SqlParameter("@Address_Line2", SqlDbType.VarChar, 200),
                    new SqlParameter("@City", SqlDbType.VarChar, 100),
                    new SqlParameter("@Postal", SqlDbType.VarChar, 50),
                    new SqlParameter("@State", SqlDbType.VarChar, 100),
                    new SqlParameter("@Country", SqlDbType.VarChar, 100),
                    new SqlParameter("@Primary_Phone", SqlDbType.VarChar, 20),
                    new SqlParameter("@UserId", SqlDbType.BigInt, 1000),
                    new SqlParameter("@LoginId", SqlDbType.VarChar, 100)
                };


                //Out Parameter
                sqlParameters[14].Direction = ParameterDirection.Output;

                // IsGuest takes precedence: a guest always gets Call_Type 4 whatever its Id, while
                // a non-guest gets 2 or 3 by the same Id rule as the other overload. The rest of
                // the body matches that overload parameter for parameter.
                if (IsGuest)
                {
                    sqlParameters[0].Value = 4;
                }
                else
                {
                    if (stUser.Id == 0)
                    { sqlParameters[0].Value = 2; }
                    else { sqlParameters[0].Value = 3; }
                }

                sqlParameters[1].Value = stUser.forScreen;
                sqlParameters[2].Value = stUser.Id;
                sqlParameters[3].Value = stUser.firstName;
                sqlParameters[4].Value = stUser.LastName;
                sqlParameters[5].Value = stUser.EmailAddress;
                sqlParameters[6].Value = stUser.Password;
                sqlParameters[7].Value = stUser.AddressLine1;
                sqlParameters[8].Value = stUser.AddressLine2;
                sqlParameters[9].Value = stUser.City;
                sqlParameters[10].Value = stUser.PostalCode;
                sqlParameters[11].Value = stUser.State;
                sqlParameters[12].Value = stUser.Country;
                sqlParameters[13].Value = stUser.PrimaryPhone;
                sqlParameters[15].Value = stUser.LoginId;

                dbAccess.RunSP("InsUpdUser_ForUser", sqlParameters);
                // As in the other overload, a DBNull or out-of-range output fails into the catch
                // and userId comes back as 0.
                _userId = Convert.ToInt32(sqlParameters[14].Value.ToString());

            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }

            userId = _userId;
        }

        /// <summary>
        /// Saves a shipping address through InsUpdShippingAddress, reusing structUser for the
        /// address fields and taking the owning user from stSAddress.UserId. The id comes back in
        /// shippingId, or 0 on failure.
        /// </summary>
        public void saveShippingAddress(structUser stSAddress, bool SameAsBillingAddress, ref AppResultSet appResultSet, out int shippingId)
        {
            appResultSet.success = true;
            int _shippingId = 0;//output var.

            try
            {
                DBAccess dbAccess = new DBAccess();

                SqlParameter[] sqlParameters = new SqlParameter[] 
                { 
                    new SqlParameter("@Call_Type", SqlDbType.Int, 1000),
                    new SqlParameter("@Id", SqlDbType.BigInt, 1000),
                    new SqlParameter("@First_Name", SqlDbType.VarChar, 100),
                    new SqlParameter("@Last_Name", SqlDbType.VarChar, 100),
                    new SqlParameter("@Address_Line1", SqlDbType.VarChar, 200),
                    new SqlParameter("@Address_Line2", SqlDbType.VarChar, 200),
                    new SqlParameter("@City", SqlDbType.VarChar, 100),
                    new SqlParameter("@Postal", SqlDbType.VarChar, 50),
                    new SqlParameter("@State", SqlDbType.VarChar, 100),
                    new SqlParameter("@Country", SqlDbType.VarChar, 100),
                    new SqlParameter("@UserId", SqlDbType.BigInt, 1000),
                    new SqlParameter("@ShippingId", SqlDbType.BigInt, 1000),
                    new SqlParameter("@SameAsBillingAddress", SqlDbType.Char, 10),
                };

                // Same Call_Type rule as saveUser: 2 for Id 0, and 3 otherwise.
                if (stSAddress.Id  == 0)
                { sqlParameters[0].Value = 2; }
                else { sqlParameters[0].Value = 3; }
                
                sqlParameters[1].Value = stSAddress.Id;
                sqlParameters[2].Value = stSAddress.firstName;
                sqlParameters[3].Value = stSAddress.LastName;
                sqlParameters[4].Value = stSAddress.AddressLine1;
                sqlParameters[5].Value = stSAddress.AddressLine2;
                sqlParameters[6].Value = stSAddress.City;
                sqlParameters[7].Value = stSAddress.PostalCode;
                sqlParameters[8].Value = stSAddress.State;
                sqlParameters[9].Value = stSAddress.Country;
                sqlParameters[10].Value = stSAddress.UserId;
                // Here the output direction is set after the values are filled; it only has to be
                // set before RunSP executes.
                sqlParameters[11].Direction = ParameterDirection.Output;
                // The flag reaches the Char(10) parameter as the single character 'Y' or 'N'.
                sqlParameters[12].Value = (SameAsBillingAddress) ? 'Y' : 'N';

                dbAccess.RunSP("InsUpdShippingAddress", sqlParameters);
                // Convert.ToInt32 is applied to the raw value, so a DBNull output throws
                // InvalidCastException instead of FormatException; either way the catch runs and
                // shippingId stays 0.
                _shippingId = Convert.ToInt32(sqlParameters[11].Value);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }

            shippingId = _shippingId;
        }

        /// <summary>
        /// Saves a card through InsUpdCreditCard and returns its id in creditCardId, or 0 on
        /// failure. The expiry month and year are passed as the strings held in the struct.
        /// </summary>
        public void saveCreditCard(structCreditCard stCC, ref AppResultSet appResultSet, out int creditCardId)
        {
            appResultSet.success = true;
            int _creditCardId = 0;//output var.

            try
            {
                DBAccess dbAccess = new DBAccess();

                SqlParameter[] sqlParameters = new SqlParameter[] 
                { 
                    new SqlParameter("@Call_Type", SqlDbType.Int, 1000),
                    new SqlParameter("@Id", SqlDbType.BigInt, 1000),
                    new SqlParameter("@CardHolderName", SqlDbType.VarChar, 100),
                    new SqlParameter("@CardType", SqlDbType.VarChar, 100),
                    new SqlParameter("@CardNumber", SqlDbType.VarChar, 200),
                    new SqlParameter("@ExpirationMonth", SqlDbType.VarChar, 100),
                    new SqlParameter("@ExpirationYear", SqlDbType.VarChar, 100),
                    new SqlParameter("@CVVCode", SqlDbType.VarChar, 50),
                    new SqlParameter("@UserId", SqlDbType.BigInt, 1000),
                    new SqlParameter("@CreditCardId", SqlDbType.BigInt, 1000)
                };

                if (stCC.Id == 0)
                {
                    sqlParameters[0].Value = 2;
                }
                else
                {
                    sqlParameters[0].Value = 3;
                }

                sqlParameters[1].Value = stCC.Id;
                sqlParameters[2].Value = stCC.CardHolderName;
                sqlParameters[3].Value = stCC.CardType;
                sqlParameters[4].Value = stCC.CardNumber;
                sqlParameters[5].Value = stCC.ExpirationMonth;
                sqlParameters[6].Value = stCC.ExpirationYear;
                sqlParameters[7].Value = DBNull.Value; // the security code is never stored
                sqlParameters[8].Value = stCC.UserId;
                // The output @CreditCardId at index 9 is read after RunSP returns, so the
                // procedure must assign it for the conversion below to succeed.
                sqlParameters[9].Direction = ParameterDirection.Output;

                dbAccess.RunSP("InsUpdCreditCard", sqlParameters);
                _creditCardId = Convert.ToInt32(sqlParameters[9].Value);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }

            creditCardId = _creditCardId;
        }
        /// <summary>
        /// Carries both user records and shipping addresses. saveUser reads Id and the name,
        /// contact, address, forScreen and LoginId fields, while saveShippingAddress reads Id, the
        /// name and address fields, and UserId. As a struct it is passed by value, so each save
        /// method works on its own copy.
        /// </summary>
        public struct structUser
        {
            public int Id;
            public string firstName;
            public string LastName;
            public string EmailAddress;
            public string Password;
            public string PrimaryPhone;
            public string AddressLine1;
            public string AddressLine2;
            public string City;
            public string State;
            public string PostalCode;
            public string Country;

            public int forScreen;

            public string LoginId;

            public int UserId;
        }

        /// <summary>
        /// Input for saveCreditCard: Id 0 selects Call_Type 2 and any other value selects 3, and
        /// UserId links the card to its owner.
        /// </summary>
        public struct structCreditCard
        {
            public int Id;
            public string CardHolderName;
            public string CardType;
            public string CardNumber;
            public string ExpirationMonth;
            public string ExpirationYear;
            public string CVVCode;
            public int UserId;
        }
    }
}
