/*
 * Reads and writes role and user rights for the user-management admin screens. Each read method
 * builds a SQL string or a parameter set, runs it through a new DataAccess.DBAccess and returns
 * the resulting DataSet. Each write method calls a stored procedure once per entry. No state is
 * kept between calls. Every method first sets appResultSet.success to true and, if any exception
 * is caught, sets it to false and copies the exception message. Read methods then return the empty
 * DataSet they started with, so callers must check success rather than rely on the DataSet.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

namespace DORROVIA.OBDEREL.BusinessLogicLayer.admin.UserManagement
{
    public class bllApplyRights
    {
        // To fetch roles
        public DataSet getAllRoles(ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;

            // Only roles whose Status is 1 are returned, sorted by name for display.
            string strSQL = "SELECT Id,Name FROM UserRoles";
            strSQL = strSQL + " WHERE Status = 1";
            strSQL = strSQL + " ORDER BY Name";

            DataAccess.DBAccess objDBA = new DataAccess.DBAccess();
            DataSet myDataSet = new DataSet();

            try
            {
                myDataSet = objDBA.RunSQLReturnDS(strSQL);
            }
            catch (Exception err)
            {
                appResultSet.success = false;
                appResultSet.message = err.Message;
            }
            return myDataSet;
        }

        public DataSet getAllRoles(int Userid, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;

            // The subquery gives a null Name when the user's role is missing or its Status is not
            // 1. The outer query yields one row per matching user and no rows for an unknown id.
            string strSQL = "SELECT RoleID,(select name from UserRoles where id=[User].RoleId and Status = 1) as Name FROM [User]";
            // Userid is an int, so only its digits are appended to the query.
            strSQL = strSQL + " WHERE  [user].id=" + Userid;           

            DataAccess.DBAccess objDBA = new DataAccess.DBAccess();
            DataSet myDataSet = new DataSet();

            try
            {
                myDataSet = objDBA.RunSQLReturnDS(strSQL);
            }
            catch (Exception err)
            {
                appResultSet.success = false;
                appResultSet.message = err.Message;
            }
            return myDataSet;
        }

        public DataSet FetchAllRights(int UserRoleid, string Type, string Page, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;

            DataAccess.DBAccess objDBA = new DataAccess.DBAccess();
            DataSet myDataSet = new DataSet();

            SqlParameter[] arParms = new SqlParameter[] {
				new SqlParameter("@Call_Type",SqlDbType.BigInt,1000),
                new SqlParameter("@User_Role_Id",SqlDbType.BigInt,100),
                new SqlParameter("@Rights_Type",SqlDbType.Char,1),
                new SqlParameter("@Page",SqlDbType.VarChar,100)
            };

            // Call_Type is always 2 here. Type and Page go to FetchRights unchanged, and Type is
            // declared as a single Char.
            arParms[0].Value = 2;
            arParms[1].Value = UserRoleid;
            arParms[2].Value = Type;
            arParms[3].Value = Page;

            try
            {
                myDataSet = objDBA.RunSPReturnDataSet("FetchRights", arParms);
            }
            catch (Exception err)
            {
                appResultSet.success = false;
                appResultSet.message = err.Message;
            }
            return myDataSet;
        }

        public DataSet getAllRights(string Category, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;

            // A null Category is treated as an empty string, and single quotes are doubled, so
            // O'Brien becomes 'O''Brien'. ISNULL maps a null ParentId to 0, giving top-level
            // rights a ParentRightsId of 0.
            string strSQL = "SELECT Id,Name,ISNULL(ParentId,0) AS ParentRightsId FROM ActionRights where IsActive=1 and Rightcategory='" + (Category ?? "").Replace("'", "''") + "'";
            strSQL = strSQL + " ORDER BY Name";

            DataAccess.DBAccess objDBA = new DataAccess.DBAccess();
            DataSet myDataSet = new DataSet();

            try
            {
                myDataSet = objDBA.RunSQLReturnDS(strSQL);
            }
            catch (Exception err)
            {
                appResultSet.success = false;
                appResultSet.message = err.Message;
            }
            return myDataSet;
        }

        public DataSet getAllAction(ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;

            // Only actions with IsActive = 1 are listed, ordered by name.
            string strSQL = "SELECT Id,Name FROM Action where IsActive=1";
            strSQL = strSQL + " ORDER BY Name";

            DataAccess.DBAccess objDBA = new DataAccess.DBAccess();
            DataSet myDataSet = new DataSet();

            try
            {
                myDataSet = objDBA.RunSQLReturnDS(strSQL);
            }
            catch (Exception err)
            {
                appResultSet.success = false;
                appResultSet.message = err.Message;
            }
            return myDataSet;
        }

        public DataSet getUserRoleRights(int id, string rightsType,ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;

            string strSQL = "SELECT * FROM UserActionRights";
          
                // The int id is written inside quotes as a string literal. A null rightsType
                // becomes an empty string, and its quotes are doubled as in getAllRights.
                strSQL = strSQL + " WHERE UserRoleId='" + id + "' AND  Type='" + (rightsType ?? "").Replace("'", "''") + "'";
           
            

            DataAccess.DBAccess objDBA = new DataAccess.DBAccess();
            DataSet myDataSet = new DataSet();

            try
            {
                myDataSet = objDBA.RunSQLReturnDS(strSQL);
            }
            catch (Exception err)
            {
                appResultSet.success = false;
                appResultSet.message = err.Message;
            }
            return myDataSet;
        }

        public void DeleteRoleRights(int RoleID, string Type, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            try
            {
                DataAccess.DBAccess objDBA = new DataAccess.DBAccess();
                SqlParameter[] arParms = new SqlParameter[] {
					new SqlParameter("@Call_Type",SqlDbType.BigInt,1000),
                    new SqlParameter("@Role_Id",SqlDbType.BigInt,100)
		        };

                // The comparison is exact and case-sensitive. Only "R" gives Call_Type 0, while
                // any other value, including null or "r", gives 1.
                if (Type == "R")
                {
                    arParms[0].Value = 0;
                }
                else {
                    arParms[0].Value = 1;
                }
                arParms[1].Value = RoleID;

                // Nothing is returned. The effect of the call is seen only through appResultSet.
                objDBA.RunSP("DeleteRights", arParms);
            }
            catch (Exception err)
            {
                appResultSet.success = false;
                appResultSet.message = err.Message;
            }
        }

        /// <summary>
        /// Every call in this method goes through InsUpdUserRoleRights with Call_Type 2 and the
        /// acting userid.
        /// </summary>
        public void saveRoleRights(int RoleId, string rightsIds, string ActionIds, int userid, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            try
            {
                DataAccess.DBAccess objDBA = new DataAccess.DBAccess();
                // A null ActionIds or rightsIds throws here, and the catch below records the
                // failure before any procedure call runs. An empty string splits into one empty
                // element.
                string[] strActionIds = ActionIds.Split(',');
                string[] rights = rightsIds.Split(',');
                // The number of calls follows the action list, so extra right ids are ignored.
                // Example: rightsIds "5,7" and ActionIds "1,2" send (5,1) then (7,2). rightsIds
                // "5" with ActionIds "1,2,3" sends 5 with each action. If there are two or more
                // rights but fewer than actions, rights[i] throws once the rights run out, and the
                // calls already made for earlier indexes are not repeated or reversed here.
                for (int i = 0; i < strActionIds.Length; i++)
                {
                    SqlParameter[] arParms = new SqlParameter[] {
					    new SqlParameter("@Call_Type",SqlDbType.BigInt,1000),
                        new SqlParameter("@User_Role_Id",SqlDbType.BigInt,100),                    
                        new SqlParameter("@Rights_Id",SqlDbType.BigInt,100),
                        new SqlParameter("@Action_Id",SqlDbType.BigInt,100),
                        new SqlParameter("@Rights_Type",SqlDbType.Char,1),
                        new SqlParameter("@UserId",SqlDbType.BigInt,100)
		            };
                    arParms[0].Value = 2;
                    arParms[1].Value = RoleId;
                    // The i-th right goes with the i-th action; a single right goes with every action.
                    arParms[2].Value = rights.Length > 1 ? rights[i] : rightsIds;
                    arParms[3].Value = strActionIds[i];
                    // Loop rows for a role are written with rights type 'R'.
                    arParms[4].Value = 'R';
                    arParms[5].Value = userid;
                    objDBA.RunSP("InsUpdUserRoleRights", arParms);
                  
                }

                 // One extra call follows the loop, with rights id 0, action id 0 and type 'A'. It
                 // runs only if every loop call succeeded, because any exception jumps straight to
                 // the catch.
                 SqlParameter[] brParms = new SqlParameter[] {
					    new SqlParameter("@Call_Type",SqlDbType.BigInt,1000),
                        new SqlParameter("@User_Role_Id",SqlDbType.BigInt,100),                    
                        new SqlParameter("@Rights_Id",SqlDbType.BigInt,100),
                        new SqlParameter("@Action_Id",SqlDbType.BigInt,100),
                        new SqlParameter("@Rights_Type",SqlDbType.Char,1),
                        new SqlParameter("@UserId",SqlDbType.BigInt,100)
		              };
                    brParms[0].Value = 2;
                    brParms[1].Value = RoleId;
                    brParms[2].Value = 0;
                    brParms[3].Value = 0;
                    brParms[4].Value = 'A';
                    brParms[5].Value = userid;
                    objDBA.RunSP("InsUpdUserRoleRights", brParms);
            }
            catch (Exception err)
            {
                appResultSet.success = false;
                appResultSet.message = err.Message;
            }
        }

        /// <summary>
        /// Uses the same pairing rule as saveRoleRights, but writes type 'U' and makes no trailing
        /// 'A' call.
        /// </summary>
        public void saveUserRights(int UserId, string rightsIds, string ActionIds, ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            try
            {
                DataAccess.DBAccess objDBA = new DataAccess.DBAccess();
                string[] strActionIds = ActionIds.Split(',');
                string[] rights = rightsIds.Split(',');
                for (int i = 0; i < strActionIds.Length; i++)
                {
                    SqlParameter[] arParms = new SqlParameter[] {
					    new SqlParameter("@Call_Type",SqlDbType.BigInt,1000),
                        new SqlParameter("@User_Role_Id",SqlDbType.BigInt,100),                    
                        new SqlParameter("@Rights_Id",SqlDbType.BigInt,100),
                        new SqlParameter("@Action_Id",SqlDbType.BigInt,100),
                        new SqlParameter("@Rights_Type",SqlDbType.Char,1),
                        new SqlParameter("@UserId",SqlDbType.BigInt,100)
		            };
                    arParms[0].Value = 2;
                    // The user id goes into @User_Role_Id and is also sent as @UserId, so the
                    // acting user recorded is the user being edited.
                    arParms[1].Value = UserId;
                    arParms[2].Value = rights.Length > 1 ? rights[i] : rightsIds;
                    arParms[3].Value = strActionIds[i];
                    arParms[4].Value = 'U';
                    arParms[5].Value = UserId;
                    objDBA.RunSP("InsUpdUserRoleRights", arParms);
                }                  
            }
            catch (Exception err)
            {
                // A failure partway through the loop leaves the calls before it in place. The
                // caller learns only the message of the exception that stopped the loop.
                appResultSet.success = false;
                appResultSet.message = err.Message;
            }
        }
    }
}
