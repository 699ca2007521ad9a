using System;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Net.NetworkInformation;
using DataAccess;
using DORROVIA.OBDEREL.BusinessLogicLayer;
using Xunit;

/// <summary>Test helper: sets rows up and reads them back through DBAccess, as the library does.</summary>
public static class Db
{
    public const string Problem = "It seems some problem has occurred! Please contact Administrator!";

    public static void Exec(string sql) { new DBAccess().RunSQL(sql); }

    public static DataTable Rows(string sql) { return new DBAccess().RunSQLReturnDataTable(sql); }

    public static object Scalar(string sql) { return Rows(sql).Rows[0][0]; }

    public static long LastId(string table) { return Convert.ToInt64(Scalar("SELECT MAX(Id) FROM " + table)); }

    public static Common.AppResultSet Result() { return new Common.AppResultSet(); }

    /// <summary>Runs the call three times and fails when it leaves connections to the server open.</summary>
    public static void ClosesItsConnections(Action call)
    {
        GC.Collect();
        GC.WaitForPendingFinalizers();
        int before = Connections();
        for (int i = 0; i < 3; i++)
            call();
        int after = Connections();
        Assert.True(after <= before, (after - before) + " connection(s) left open");
    }

    /// <summary>This program's open connections to the server (the port of its connection string).</summary>
    private static int Connections()
    {
        string server = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString).DataSource;
        int port = int.Parse(server.Substring(server.IndexOf(',') + 1));
        return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections().Count(c => c.RemoteEndPoint.Port == port && c.State == TcpState.Established);
    }
}

/// <summary>Test helper: the host's part, HttpContext.Current with a session, as ASP.NET sets it for a page.</summary>
public static class Host
{
    public static void Session(object userId)
    {
        // Mono's System.Web swaps in a web configuration system that needs a hosting environment;
        // outside one the program's own config (App.config) stays in force.
        var configSystem = typeof(System.Configuration.ConfigurationManager).GetField("configSystem", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        object programConfig = configSystem.GetValue(null);
        var context = new System.Web.HttpContext(new System.Web.HttpRequest("", "http://localhost/", ""), new System.Web.HttpResponse(new System.IO.StringWriter()));
        var session = new System.Web.SessionState.HttpSessionStateContainer("test", new System.Web.SessionState.SessionStateItemCollection(),
            new System.Web.HttpStaticObjectsCollection(), 20, true, System.Web.HttpCookieMode.UseCookies, System.Web.SessionState.SessionStateMode.InProc, false);
        System.Web.SessionState.SessionStateUtility.AddHttpSessionStateToContext(context, session);
        context.Session["DORROVIA.DIAMOND.ID"] = userId;
        System.Web.HttpContext.Current = context;
        configSystem.SetValue(null, programConfig);
    }
}
