/*
 * xUnit tests for the admin save paths: diamond attributes, discounts, roles, admin users, rights,
 * order status and customer records. Saves that take a call type insert with 2 and, with 3, update
 * the row named by the struct's id; discounts instead update when an id is set. Each test creates
 * a row, saves a change and reads it back through a listing method or raw SQL. Customer adds a
 * role-1 customer with Status 1 for the order and customer tests. Failure cases check that success
 * turns false, and some compare the message to Db.Problem.
 */
using System;
using System.Data;
using System.Linq;
using DORROVIA.OBDEREL.BusinessLogicLayer.admin.Customers;
using DORROVIA.OBDEREL.BusinessLogicLayer.admin.mastersControl;
using DORROVIA.OBDEREL.BusinessLogicLayer.admin.Sales;
using DORROVIA.OBDEREL.BusinessLogicLayer.admin.UserManagement;
using Xunit;

public class AdminTests
{
    /// <summary>
    /// The login is stored as both LoginId and EmailAddress, so callers pass an email-like value;
    /// the id of the new row is returned.
    /// </summary>
    private static long Customer(string login)
    {
        Db.Exec("INSERT INTO [User] (FirstName, LastName, LoginId, EmailAddress, PrimaryPhone, Country, RoleId, Status) VALUES ('Kim', 'Client', '" + login + "', '" + login + "', '555-0199', 'US', 1, 1)");
        return Db.LastId("[User]");
    }

    [Fact]
    public void DiamondAttributesSave()
    {
        var attributes = new bllDiamondAttribute();
        var result = Db.Result();
        // Call type 2 inserts; the new row is then found by filtering on group 31, and Single
        // assumes no other attribute in that group.
        attributes.saveAttribute(new bllDiamondAttribute.StructAttribute { Call_Type = 2, Name = "Oval", AttributeID = 31, UserId = 1000 }, ref result);
        DataRow saved = attributes.getAttribute(ref result, 0, 31).Tables[0].Rows.Cast<DataRow>().Single();
        int id = Convert.ToInt32(saved["Id"]);
        // Call type 3 renames the row whose ID is given.
        attributes.saveAttribute(new bllDiamondAttribute.StructAttribute { Call_Type = 3, ID = id, Name = "Oval brilliant", AttributeID = 31, UserId = 1000 }, ref result);
        Assert.True(result.success);
        Assert.Equal("Oval brilliant", attributes.getAttribute(ref result, id).Tables[0].Rows[0]["Name"]);
        // No attribute named Metal is added here, so exactly one must already exist in the
        // database.
        Assert.Single(attributes.getAttributeID(ref result, "Metal").Rows);
    }

    [Fact]
    public void DiscountsSave()
    {
        // Emptied at the start and again at the end, so the listing holds only what this test
        // saves.
        Db.Exec("DELETE FROM Discount");
        var discounts = new bllDiscount();
        var result = Db.Result();
        // Without an id saveDiscount inserts; the saved rows show up in the Y listing, so they are
        // stored as active.
        discounts.saveDiscount(new bllDiscount.structDiscount { minValue = 0, maxValue = 100, discount = 10, discountType = "F", description = "Flat" }, ref result);
        discounts.saveDiscount(new bllDiscount.structDiscount { minValue = 100, maxValue = 200, discount = 5, discountType = "P", description = "Five" }, ref result);
        int id = (int)Db.LastId("Discount");
        // With the id of the second row the call updates it instead: range 100–500, 10 percent.
        discounts.saveDiscount(new bllDiscount.structDiscount { id = id, minValue = 100, maxValue = 500, discount = 10, discountType = "P", description = "Ten" }, ref result);
        Assert.True(result.success);
        DataTable all = discounts.getAllDiscount("Y", ref result).Tables[0];
        // Not sorted here, so the flat row must come first; type F formats as $10.00 and type P as
        // 10.00%.
        Assert.Equal(new[] { "$10.00", "10.00%" }, all.Rows.Cast<DataRow>().Select(r => r["Discount"].ToString()));
        // MaxValue comes back as a decimal, hence 500m.
        Assert.Equal(500m, discounts.getDiscount(id, ref result).Tables[0].Rows[0]["MaxValue"]);
        Db.Exec("DELETE FROM Discount");
    }

    [Fact]
    public void Roles()
    {
        var result = Db.Result();
        // Call type 2 creates the role, which starts with Status 1.
        new bllCreateRole().saveRole(new bllCreateRole.structRole { CallType = 2, Name = "Auditor", Description = "Reads reports", UserID = 1000 }, ref result);
        // This getAllRoles returns a DataTable rather than a DataSet, and Single needs exactly one
        // role named Auditor.
        DataRow role = new bllCreateRole().getAllRoles(ref result).Rows.Cast<DataRow>().Single(r => r["Name"].ToString() == "Auditor");
        Assert.Equal(1, role["Status"]);
        // Call type 3 with the role's id rewrites the description, checked straight in UserRoles.
        new bllCreateRole().saveRole(new bllCreateRole.structRole { Id = Convert.ToInt32(role["Id"]), CallType = 3, Name = "Auditor", Description = "Audits", UserID = 1000 }, ref result);
        Assert.Equal("Audits", Db.Scalar("SELECT Description FROM UserRoles WHERE Id=" + role["Id"]));
    }

    [Fact]
    public void AdminUsers()
    {
        var users = new bllCreateUser();
        var result = Db.Result();
        // The ids are sorted before the compare, so only the set of 1000 and 1026 matters, not
        // their order.
        Assert.Equal(new long[] { 1000, 1026 }, users.getAllRoles(ref result).Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r["Id"])).OrderBy(x => x));
        var user = new bllCreateUser.structUser { CallType = 2, FirstName = "Max", LastName = "Manager", LoginID = "max.manager", Password = "pw", RoleId = 1026, Status = 1, LastLoggedIn = DateTime.Now, LogoutTime = DateTime.Now, UserID = 1000 };
        users.saveUser(user, ref result);
        Assert.True(result.success);
        // The same struct, given the new row's id and call type 3, makes the second save an update
        // of the last name.
        user.Id = (int)Db.LastId("[User]");
        user.CallType = 3;
        user.LastName = "Director";
        users.saveUser(user, ref result);
        // The listing shows the update as Max Director, with role 1026 named Manager.
        Assert.Contains(new bllUserListing().getAllUsers(ref result).Tables[0].Rows.Cast<DataRow>(), r => r["Name"].ToString() == "Max Director" && r["Role"].ToString() == "Manager");
    }

    [Fact]
    public void Rights()
    {
        // One role, two rights (Orders and Returns, both in Sales) and one user, Rhea, who holds
        // the role.
        Db.Exec("INSERT INTO UserRoles (Name, Status) VALUES ('Rights role', 1)");
        int role = (int)Db.LastId("UserRoles");
        Db.Exec("INSERT INTO ActionRights (Name, PageName, RightCategory, IsActive) VALUES ('Orders', 'orders.aspx', 'Sales', 1)");
        long right = Db.LastId("ActionRights");
        Db.Exec("INSERT INTO ActionRights (Name, PageName, RightCategory, IsActive) VALUES ('Returns', 'returns.aspx', 'Sales', 1)");
        long other = Db.LastId("ActionRights");
        Db.Exec("INSERT INTO [User] (FirstName, LoginId, RoleId) VALUES ('Rhea', 'rhea', " + role + ")");
        int userId = (int)Db.LastId("[User]");
        var rights = new bllApplyRights();
        var result = Db.Result();
        DataRow[] actions = rights.getAllAction(ref result).Tables[0].Rows.Cast<DataRow>().ToArray();
        // Add and Edit must already exist among the actions; their ids are passed as
        // comma-separated lists below.
        string add = actions.Single(r => r["Name"].ToString() == "Add")["Id"].ToString(), edit = actions.Single(r => r["Name"].ToString() == "Edit")["Id"].ToString();
        // One right with two actions grants both actions on it, so the page orders.aspx lists Add
        // and Edit.
        rights.saveRoleRights(role, right.ToString(), add + "," + edit, 1000, ref result);
        Assert.True(result.success);
        DataRow[] granted = rights.FetchAllRights(role, "R", "orders.aspx", ref result).Tables[0].Rows.Cast<DataRow>().ToArray();
        Assert.Equal(new[] { "Add", "Edit" }, granted.Select(r => r["ActionName"].ToString()));
        // Type A gives nothing for the role.
        Assert.Empty(rights.getUserRoleRights(role, "A", ref result).Tables[0].Rows);
        // Rhea has no rights of her own yet, and fetching her as U returns her role's Add and
        // Edit.
        Assert.Equal(new[] { "Add", "Edit" }, rights.FetchAllRights(userId, "U", "", ref result).Tables[0].Rows.Cast<DataRow>().Select(r => r["ActionName"].ToString()));
        // A new right has ParentRightsId 0; the Admin category must already hold seven rights,
        // since this test adds none there.
        Assert.Contains(rights.getAllRights("Sales", ref result).Tables[0].Rows.Cast<DataRow>(), r => r["Name"].ToString() == "Orders" && Convert.ToInt64(r["ParentRightsId"]) == 0);
        Assert.Equal(7, rights.getAllRights("Admin", ref result).Tables[0].Rows.Count);
        Assert.Contains(rights.getAllRoles(ref result).Tables[0].Rows.Cast<DataRow>(), r => r["Name"].ToString() == "Rights role");

        // getAllRoles with a user id gives that user's role.
        Assert.Equal("Rights role", rights.getAllRoles(userId, ref result).Tables[0].Rows[0]["Name"]);
        rights.DeleteRoleRights(userId, "U", ref result);
        rights.saveUserRights(userId, right.ToString(), edit, ref result);
        // Once the user has a right of her own, only that is returned: one row, not the role's
        // two.
        Assert.Single(rights.FetchAllRights(userId, "U", "", ref result).Tables[0].Rows);

        rights.DeleteRoleRights(userId, "U", ref result);
        // Two rights with two actions pair by position rather than in every combination: Orders
        // gets Add and Returns gets Edit, two rows rather than four.
        rights.saveUserRights(userId, right + "," + other, add + "," + edit, ref result);
        Assert.Equal(new[] { "Orders/Add", "Returns/Edit" }, rights.FetchAllRights(userId, "U", "", ref result).Tables[0].Rows.Cast<DataRow>().Select(r => r["RightsName"] + "/" + r["ActionName"]));
        rights.DeleteRoleRights(role, "R", ref result);
        // Reversing the action list swaps the pairs to Orders/Edit and Returns/Add, which confirms
        // the pairing by position.
        rights.saveRoleRights(role, right + "," + other, edit + "," + add, 1000, ref result);
        Assert.Equal(new[] { "Orders/Edit", "Returns/Add" }, rights.FetchAllRights(role, "R", "", ref result).Tables[0].Rows.Cast<DataRow>().Select(r => r["RightsName"] + "/" + r["ActionName"]));

        // Type R clears the role's rights and type U the user's, and both listings end empty.
        rights.DeleteRoleRights(role, "R", ref result);
        Assert.Empty(rights.getUserRoleRights(role, "R", ref result).Tables[0].Rows);
        rights.DeleteRoleRights(userId, "U", ref result);
        Assert.Empty(rights.getUserRoleRights(userId, "U", ref result).Tables[0].Rows);
        Assert.True(result.success);
    }

    [Fact]
    public void OrderStatus()
    {
        Db.Exec("INSERT INTO [Order] (OrderNo, UserId, OrderStatus) VALUES ('RE-S', " + Customer("status@example.com") + ", 'Pending')");
        int orderId = (int)Db.LastId("[Order]");
        var orders = new bllOrderListing();
        var result = Db.Result();
        // The date is passed as day/month/year, 25/12/2023, and the history shows 12/25/2023; the
        // order's own OrderStatus becomes Shipped as well.
        orders.UpdateOrderStatus(orderId, "Shipped", "25/12/2023", "By courier", 1000, "TX-1", ref result);
        Assert.True(result.success);
        Assert.Equal("12/25/2023", orders.getOrderHistory(orderId, ref result).Tables[0].Rows[0]["Date"]);
        Assert.Equal("Shipped", Db.Scalar("SELECT OrderStatus FROM [Order] WHERE Id=" + orderId));
        // A date without a day, 12/2023, makes the update fail.
        orders.UpdateOrderStatus(orderId, "Delivered", "12/2023", "", 1000, "", ref result);
        Assert.False(result.success);
    }

    [Fact]
    public void CustomersAdmin()
    {
        long id = Customer("kim.listed@example.com");
        var customers = new bllCustomersListing();
        var result = Db.Result();
        // The partial text kim.listed in the second filter finds exactly this customer, and
        // CustomerName joins first and last name.
        DataRow listed = customers.getCustomersList(ref result, "", "kim.listed", "", "", "", "", "").Tables[0].Rows.Cast<DataRow>().Single();
        Assert.Equal("Kim Client", listed["CustomerName"]);
        // The toggle takes Status from 1 to 0.
        customers.setActiveInactiveCustomer(ref result, (int)id);
        Assert.True(result.success);
        Assert.Equal(0, Db.Scalar("SELECT Status FROM [User] WHERE Id=" + id));
        Db.ClosesItsConnections(() => customers.setActiveInactiveCustomer(ref result, (int)id));
        customers.DeleteCustomer(ref result, (int)id);
        Assert.Empty(Db.Rows("SELECT Id FROM [User] WHERE Id=" + id).Rows);

        var fresh = new bllCustomersListing();
        // A new instance with a negative id: the delete fails and the message equals Db.Problem.
        fresh.DeleteCustomer(ref result, -5);
        Assert.False(result.success);
        Assert.Equal(Db.Problem, result.message);
        Db.ClosesItsConnections(() => fresh.DeleteCustomer(ref result, -5));
    }

    [Fact]
    public void CustomerOrdersAndAccount()
    {
        long id = Customer("kim.orders@example.com");
        Db.Exec("INSERT INTO Product (Name, Code) VALUES ('Account ring', 'AR')");
        long productId = Db.LastId("Product");
        // Two orders: RE-A, pending, dated January 10, and RE-B, shipped, dated March 10.
        Db.Exec("INSERT INTO [Order] (OrderNo, UserId, OrderStatus, CreatedOn) VALUES ('RE-A', " + id + ", 'Pending', '2024-01-10'), ('RE-B', " + id + ", 'Shipped', '2024-03-10')");
        long orderId = Db.LastId("[Order]");
        Db.Exec("INSERT INTO OrderDetails (OrderId, ProductId, Quantity) VALUES (" + orderId + ", " + productId + ", 2)");
        var details = new bllViewCustomerDetails();
        var result = Db.Result();
        // With empty filters both of the customer's orders come back.
        Assert.Equal(2, details.getCustomerOrderDetails(ref result, "", "", "", "", "", id.ToString()).Tables[0].Rows.Count);
        // Dates are month/day/year; February 1 to March 31 with status Shipped keeps only RE-B,
        // dated March 10.
        Assert.Equal("RE-B", details.getCustomerOrderDetails(ref result, "", "02/01/2024", "03/31/2024", "Shipped", "", id.ToString()).Tables[0].Rows.Cast<DataRow>().Single()["OrderNo"]);
        Assert.Equal("Account ring", details.getOrderDetails(ref result, orderId.ToString()).Tables[0].Rows[0]["Name"]);

        // The account object carries the new values as properties, and setCustomerAccountDetails
        // saves them for the user id given.
        var account = new bllViewCustomerDetailsAccount { FirstName = "Kimberly", LastName = "Client", City = "Athens", Email = "kim.orders@example.com" };
        account.setCustomerAccountDetails(ref result, id.ToString());
        Assert.True(result.success);
        DataRow row = account.getCustomerAccountDetails(ref result, id.ToString()).Tables[0].Rows[0];
        Assert.Equal("Kimberly", row["FirstName"]);
        Assert.Equal("Athens", row["City"]);
        // An id of -1 makes the save fail.
        account.setCustomerAccountDetails(ref result, "-1");
        Assert.False(result.success);
        Db.ClosesItsConnections(() => account.setCustomerAccountDetails(ref result, id.ToString()));
    }
}
