using System;
using System.Data;
using DataAccess;
using DORROVIA.OBDEREL.BusinessLogicLayer;

/// <summary>Test helper: sets rows up and reads them back through DBAccess, as the library does.</summary>
public static class Db
{
    public const string Problem = "It seems some problem has occurred! Please contact Administrator!";

    public static void Exec(string sql) { new DBAccess().RunSQL(sql); }

    public static DataTable Rows(string sql) { return new DBAccess().RunSQLReturnDataTable(sql); }

    public static object Scalar(string sql) { return Rows(sql).Rows[0][0]; }

    public static long LastId(string table) { return Convert.ToInt64(Scalar("SELECT MAX(Id) FROM " + table)); }

    public static Common.AppResultSet Result() { return new Common.AppResultSet(); }
}
