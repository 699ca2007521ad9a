/*
 * Reads and writes user accounts in SQL Server through DBAccess, for user administration and login
 * checks. Inserts, updates and some lookups call stored procedures with SqlParameter arrays, while
 * other queries are inline SQL built by concatenation, with string inputs passed through EscapeSql
 * and integer ids appended as numbers. Every public method sets appResultSet.success to true
 * first, catches any exception, sets it false and copies the message, so callers must check the
 * flag because the return value silently keeps its initial value. The login checks share one
 * filter: login id, optional password, status=1 and, except in isAuthenticate, locked='false'.
 */
using System;
using System.Data;
using DataAccess;
using System.Data.SqlClient;

namespace DORROVIA.OBDEREL.BusinessLogicLayer.admin.UserManagement
{
    public class bllCreateUser
    {

        /// <summary>
        /// Carries every value saveUser passes to InsUpdUser; UpdateUserLoginInfo reads only Id,
        /// CallType, LoggedIn and LastLoggedIn. Because this is a struct, DateTime fields left
        /// unset hold DateTime.MinValue.
        /// </summary>
        public struct structUser
        {
            public int Id;
            public int CallType;
            public string UserTitle;
            public string FirstName;
            public string LastName;
            public string LoginID;
            public string Password;
            public string AddressLine1;
            public string AddressLine2;
            public string AddressLine3;
            public string City;
            public string Postal;
            public string Country;
            public string State;
            public string PrimaryPhone;
            public string PrimaryExt;
            public string SecondaryPhone;
            public string SecondaryExt;
            public string Email;
            public int RoleId;
            public int Status;
            public int LoggedIn;
            public int Locked;
            public DateTime LastLoggedIn;
            public DateTime LogoutTime;
            public int UserID;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted T-SQL literal, for
        /// example O'Neil becomes O''Neil, and null becomes an empty literal. Only string inputs go
        /// through here; int ids are appended directly because they cannot carry quotes.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Runs the generic CommonSelection procedure with a table name and a raw condition string,
        /// so only roles whose id is in the listed set come back. On failure the empty DataTable
        /// created below is returned, so an empty table alone does not signal an error.
        /// </summary>
        public DataTable getAllRoles(ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            SqlParameter[] arrParam = new SqlParameter[2];
            arrParam[0] = new SqlParameter("@TblName", "UserRoles");

            arrParam[1] = new SqlParameter("@StrCondition", "id in(1000,1026)");


            DBAccess objGen = new DBAccess();
            DataTable dtRoles = new DataTable();
            try
            {
                dtRoles = objGen.RunSPReturnDataTable("CommonSelection", arrParam);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return dtRoles;
        }
        public void saveUser(structUser structUser, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            try
            {
                DBAccess objGen = new DBAccess();
                // Values are assigned by index below, so this order must match those assignments;
                // @State is last here although State sits after Country in the struct.
                SqlParameter[] arrParam ={
			        new SqlParameter("@Id",SqlDbType.BigInt, 1000),
			        new SqlParameter("@Call_Type",SqlDbType.Int),
			        new SqlParameter("@User_Title",SqlDbType.VarChar,10),
			        new SqlParameter("@First_Name",SqlDbType.VarChar,100),
			        new SqlParameter("@Last_Name",SqlDbType.VarChar,100),
			        new SqlParameter("@Login_Id",SqlDbType.VarChar,100),
			         new SqlParameter("@Password",SqlDbType.VarChar,100),
			        new SqlParameter("@Address_Line1",SqlDbType.VarChar,100) ,
			        new SqlParameter("@Address_Line2",SqlDbType.VarChar,100),
			        new SqlParameter("@Address_Line3",SqlDbType.VarChar,100),
			        new SqlParameter("@City",SqlDbType.VarChar,100),
			        new SqlParameter("@Postal",SqlDbType.VarChar,100),
			        new SqlParameter("@Country",SqlDbType.VarChar,100),
			        new SqlParameter("@Primary_Phone",SqlDbType.VarChar,100),
			        new SqlParameter("@Primary_Extension",SqlDbType.VarChar,100),
			        new SqlParameter("@Secondary_Phone",SqlDbType.VarChar,100),
			        new SqlParameter("@Secondary_Extension",SqlDbType.VarChar,100),
			        new SqlParameter("@Email",SqlDbType.VarChar,100),
			        new SqlParameter("@RoleID",SqlDbType.Int),
			        new SqlParameter("@Status",SqlDbType.Int),
			        new SqlParameter("@Logged_In",SqlDbType.Int),
			        new SqlParameter("@Locked",SqlDbType.Int),
			        new SqlParameter("@Last_Login",SqlDbType.DateTime),
			        new SqlParameter("@Logout_time",SqlDbType.DateTime),
			        new SqlParameter("@User_Id",SqlDbType.BigInt,1000),
			        new SqlParameter("@State",SqlDbType.VarChar,100)};
                arrParam[0].Value = structUser.Id;
                arrParam[1].Value = structUser.CallType;
                arrParam[2].Value = structUser.UserTitle;
                arrParam[3].Value = structUser.FirstName;
                arrParam[4].Value = structUser.LastName;
                arrParam[5].Value = structUser.LoginID;
                arrParam[6].Value = structUser.Password;
                arrParam[7].Value = structUser.AddressLine1;
                arrParam[8].Value = structUser.AddressLine2;
                arrParam[9].Value = structUser.AddressLine3;
                arrParam[10].Value = structUser.City;
                arrParam[11].Value = structUser.Postal;
                arrParam[12].Value = structUser.Country;
                arrParam[13].Value = structUser.PrimaryPhone;
                arrParam[14].Value = structUser.PrimaryExt;
                arrParam[15].Value = structUser.SecondaryPhone;
                arrParam[16].Value = structUser.SecondaryExt;
                arrParam[17].Value = structUser.Email;
                arrParam[18].Value = structUser.RoleId;
                arrParam[19].Value = structUser.Status;
                arrParam[20].Value = structUser.LoggedIn;
                arrParam[21].Value = structUser.Locked;
                arrParam[22].Value = structUser.LastLoggedIn;
                arrParam[23].Value = structUser.LogoutTime;
                arrParam[24].Value = structUser.UserID;
                arrParam[25].Value = structUser.State;
                // Nothing in this method chooses between insert and update; every value, including
                // Id and CallType, goes to InsUpdUser as given.
                objGen.RunSP("InsUpdUser", arrParam);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
        }

        /// <summary>
        /// Sends only the login-tracking values to InsUpdLoggedInfo, so a caller needs to fill only
        /// Id, CallType, LoggedIn and LastLoggedIn.
        /// </summary>
        public void UpdateUserLoginInfo(structUser structUser, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            try
            {
                DBAccess objGen = new DBAccess();
                SqlParameter[] arrParam ={
			        new SqlParameter("@Id",SqlDbType.BigInt, 1000),
			        new SqlParameter("@Call_Type",SqlDbType.Int),
			        new SqlParameter("@Logged_In",SqlDbType.Int),
			        new SqlParameter("@Last_Login",SqlDbType.DateTime)
                    };
                arrParam[0].Value = structUser.Id;
                arrParam[1].Value = structUser.CallType;
                arrParam[2].Value = structUser.LoggedIn;
                arrParam[3].Value = structUser.LastLoggedIn;
                objGen.RunSP("InsUpdLoggedInfo", arrParam);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
        }
        /// <summary>
        /// Looks a user up by numeric id through FetchDetailUser; the string overload below looks
        /// up by login id with inline SQL instead.
        /// </summary>
        public DataTable getUserDetails(int id, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            SqlParameter[] arrParam = { 
                                          new SqlParameter("@ID", id)};
            DBAccess objGen = new DBAccess();
            DataTable dt = new DataTable();

            try
            {
                dt = objGen.RunSPReturnDataTable("FetchDetailUser", arrParam);

            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return dt;
        }

        public DataTable getUserDetails(string _UID, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            DBAccess objGen = new DBAccess();
            string strSQL = "";
            DataTable dt = new DataTable();
            // The inner join means a user whose RoleId has no matching userRoles row returns no
            // rows at all, and TOP 1 keeps at most one row if several accounts share a login id.
            // The role name comes back in the column Role.
            strSQL = "Select top 1 usr.ID,FirstName,LastName,usr.LoginId,usr.AddressLine1,usr.AddressLine2,usr.AddressLine3,usr.City,"
                + " usr.State,usr.Postal, usr.Country, usr.EmailAddress,usr.LastLogin,userRoles.[name] as Role from [User] usr"
                + " inner join userRoles on (usr.Roleid=userRoles.Id) where LoginId='" + EscapeSql(_UID) + "'";
            try
            {
                dt = objGen.RunSQLReturnDataTable(strSQL);

            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return dt;
        }

        public DataTable getLastOrderDetails(int userId, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            DBAccess objGen = new DBAccess();
            string strSQL = "";
            DataTable dt = new DataTable();
            // Style 101 formats CreatedOn as mm/dd/yyyy, and the CASE turns the one literal it
            // compares against into an empty string. ORDER BY createdon DESC with TOP 1 picks the
            // newest order; a user with no orders gives an empty table, not an error. The column
            // is unnamed, so callers read it by index.
            strSQL = "Select top 1 CASE CONVERT(varchar(10), CreatedOn, 101) WHEN '01/01/1900' THEN '' ELSE CONVERT(varchar(10),CreatedOn, 101) END from [order] "
                + "where UserId=" + userId + " order by createdon desc";
            try
            {
                dt = objGen.RunSQLReturnDataTable(strSQL);

            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return dt;
        }

        public DataTable getLastProfileupdate(int userId, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            DBAccess objGen = new DBAccess();
            string strSQL = "";
            DataTable dt = new DataTable();
            // Same date formatting as getLastOrderDetails, applied to the user's ModifiedOn, with
            // one unnamed column read by index; an unknown id gives an empty table.
            strSQL = "Select CASE CONVERT(varchar(10), ModifiedOn, 101) WHEN '01/01/1900' THEN '' ELSE CONVERT(varchar(10),ModifiedOn, 101) END from [user] "
                + "where Id=" + userId;
            try
            {
                dt = objGen.RunSQLReturnDataTable(strSQL);

            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return dt;
        }

        public DataTable getWishListcount(int userId, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            DataTable dt = new DataTable();
            try
            {
                DBAccess objGen = new DBAccess();
                // The int id is passed as a BigInt parameter, which always holds it, and whatever
                // table CountWishList produces is returned unchanged.
                SqlParameter[] arrParam ={
			        new SqlParameter("@UserId",SqlDbType.BigInt, 1000)
			        };
                arrParam[0].Value = userId;
                dt = objGen.RunSPReturnDataTable("CountWishList", arrParam);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return dt;
        }


        /// <summary>
        /// Returns true when at least one row matches the login id, also the password when
        /// CheckforPWD is true, status=1 and locked='false'; with CheckforPWD false only the
        /// account's existence and state are checked. On a database error the result stays false,
        /// so false alone does not tell a wrong password from a failure.
        /// </summary>
        public bool isAuthenticateOnlyUser(string _UID, string _PWD, bool CheckforPWD, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            string strSQL = "";
            bool resultSet = false;
            
            if (CheckforPWD)
            {
                strSQL = "Select id from [User] where loginid='" + EscapeSql(_UID) + "' and Password='" + EscapeSql(_PWD) + "' and status=1 and locked='false' ";
            }
            else
            {
                strSQL = "Select id from [User] where loginid='" + EscapeSql(_UID) + "' and status=1 and locked='false' ";
            }
            DBAccess objGen = new DBAccess();
            try
            {
                SqlDataReader _sdr = objGen.RunSQLReturnDR(strSQL);
                // HasRows is read without calling Read, so only whether any row matched counts,
                // not how many.
                if (_sdr.HasRows == true)
                {
                    resultSet = true;
                }
                else
                {
                    resultSet = false;
                }
                _sdr.Close();
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return resultSet;


        }

        /// <summary>
        /// Same check as isAuthenticateOnlyUser without the locked filter, so a locked but active
        /// account with the right password still returns true; isLocked can then tell the two cases
        /// apart.
        /// </summary>
        public bool isAuthenticate(string _UID, string _PWD, bool CheckforPWD, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            string strSQL = "";
            bool resultSet = false;
            if (CheckforPWD)
            {
                strSQL = "Select id from [User] where loginid='" + EscapeSql(_UID) + "' and Password='" + EscapeSql(_PWD) + "' and status=1 ";
            }
            else
            {
                strSQL = "Select id from [User] where loginid='" + EscapeSql(_UID) + "' and status=1 ";
            }
            DBAccess objGen = new DBAccess();
            try
            {
                SqlDataReader _sdr = objGen.RunSQLReturnDR(strSQL);
                if (_sdr.HasRows == true)
                {
                    resultSet = true;
                }
                else
                {
                    resultSet = false;
                }
                _sdr.Close();
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return resultSet;


        }

        /// <summary>
        /// Runs the same query as isAuthenticateOnlyUser and inverts the answer: true means no
        /// active unlocked row matched, which also happens for an unknown login or, with
        /// CheckforPwd, a wrong password. The result starts as true, so a database error also
        /// reports locked.
        /// </summary>
        public bool isLocked(string _UID, string _PWD, bool CheckforPwd, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            string strSQL = "";
            bool resultSet = true;

            if (CheckforPwd)
            {
                strSQL = "Select id from [User] where loginid='" + EscapeSql(_UID) + "' and Password='" + EscapeSql(_PWD) + "' and status=1 and locked='false'";
            }
            else
            {
                strSQL = "Select id from [User] where loginid='" + EscapeSql(_UID) + "' and status=1 and locked='false'";
            }
            DBAccess objGen = new DBAccess();
            try
            {
                SqlDataReader _sdr = objGen.RunSQLReturnDR(strSQL);
                if (_sdr.HasRows == true)
                {
                    resultSet = false;
                }
                else
                {
                    resultSet = true;
                }
                _sdr.Close();
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return resultSet;

        }

        /// <summary>
        /// Reads BadTrial from the first matching active, unlocked row and returns true only above
        /// 3: a count of 4 gives true, 3 gives false. With no matching row, Rows[0] throws, the
        /// catch sets success false and the result stays at its initial true.
        /// </summary>
        public bool isBadTrial(string _UID, string _PWD, bool CheckforPWD, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            string strSQL = "";
            bool resultSet = true;
            if (CheckforPWD)
            {
                strSQL = "Select id,BadTrial from [User] where loginid='" + EscapeSql(_UID) + "' and Password='" + EscapeSql(_PWD) + "' and status=1 and locked='false'";
            }
            else
            {
                strSQL = "Select id,BadTrial from [User] where loginid='" + EscapeSql(_UID) + "' and status=1 and locked='false'";
            }
            DBAccess objGen = new DBAccess();
            DataTable dt;
            try
            {
                dt = objGen.RunSQLReturnDataTable(strSQL);
                    // A NULL BadTrial becomes an empty string through ToString, which
                    // Convert.ToInt32 rejects, so that case also ends in the catch with a true
                    // result.
                    if (Convert.ToInt32(dt.Rows[0]["BadTrial"].ToString()) > 3)
                    {
                        resultSet = true;
                    }
                    else
                    {
                        resultSet = false;
                    }
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return resultSet;

        }
        /// <summary>
        /// Returns the raw BadTrial count from the first row under the same filter as isBadTrial.
        /// With no matching row or a NULL count the catch runs and 0 is returned, so check success
        /// before trusting a 0.
        /// </summary>
        public int CountBadTrial(string _UID, string _PWD, bool CheckforPWD, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            string strSQL = "";
            int _CountBadTrial=0;
            if (CheckforPWD)
            {
                strSQL = "Select id,BadTrial from [User] where loginid='" + EscapeSql(_UID) + "' and Password='" + EscapeSql(_PWD) + "' and status=1 and locked='false'";
            }
            else
            {
                strSQL = "Select id,BadTrial from [User] where loginid='" + EscapeSql(_UID) + "' and status=1 and locked='false'";
            }
            DBAccess objGen = new DBAccess();
            DataTable dt;
            try
            {
                dt = objGen.RunSQLReturnDataTable(strSQL);
                _CountBadTrial =Convert.ToInt32(dt.Rows[0]["BadTrial"].ToString());
                              
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
            return _CountBadTrial;

        }

        /// <summary>
        /// Increment true adds one to BadTrial; Increment false sets locked to true and leaves
        /// BadTrial unchanged. Either way, rows are matched by login id alone, so every row with
        /// that login id is updated.
        /// </summary>
        public void UpdateUserBadTrial(string _UID, string _PWD, bool Increment, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            string strSQL = "";
            try
            {
                if (Increment)
                {
                    // BadTrial+1 is evaluated by the server within the one statement, so two calls
                    // each add one instead of overwriting each other; a NULL BadTrial stays NULL,
                    // since NULL+1 is NULL in T-SQL.
                    strSQL = "update [user] set BadTrial=BadTrial+1 where loginid='" + EscapeSql(_UID) + "'";
                }
                else
                {
                    strSQL = "Update [user] set locked='true' where loginid='" + EscapeSql(_UID) + "'";
                }
                DBAccess objGen = new DBAccess();
                objGen.RunSQL(strSQL);
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
        }


    }
}
