/*
 * xUnit tests that run the admin listing classes for roles, discounts, diamond attributes, users
 * and orders. Each test writes its own rows in raw SQL, calls the business-logic methods and
 * checks the returned DataSets, and sometimes the table values, afterwards. One result object is
 * passed by ref to every call in a test, and its success flag and message are read after the calls
 * that are meant to fail. Toggle methods are called twice to show that they flip a value and then
 * flip it back.
 */
using System.Data;
using System.Linq;
using DORROVIA.OBDEREL.BusinessLogicLayer;
using DORROVIA.OBDEREL.BusinessLogicLayer.admin.Sales;
using DORROVIA.OBDEREL.BusinessLogicLayer.admin.mastersControl;
using DORROVIA.OBDEREL.BusinessLogicLayer.admin.UserManagement;
using Xunit;

public class AdminListingTests
{
    [Fact]
    public void RolesListing()
    {
        // The fixed id 5001 lets later calls name the role directly; Status is stored as 1, which
        // the listing must show as the text Active.
        Db.Exec("INSERT INTO UserRoles (Id, Name, Description, Status) VALUES (5001, 'Packer', 'Packs orders', 1)");
        var roles = new bllRolesListing();
        var result = Db.Result();
        Assert.Contains(roles.getAllRoles(ref result).Tables[0].Rows.Cast<DataRow>(), r => r["Name"].ToString() == "Packer" && r["Status"].ToString() == "Active");
        Assert.Equal("Packs orders", roles.getRolesDetails(5001, ref result).Tables[0].Rows[0]["Description"]);

        // Each call flips Status: 1 becomes 0 here, and the second call brings it back to 1.
        roles.activeDeactiveRoles("5001", ref result);
        Assert.Equal(0, Db.Scalar("SELECT Status FROM UserRoles WHERE Id=5001"));
        roles.activeDeactiveRoles("5001", ref result);
        Assert.Equal(1, Db.Scalar("SELECT Status FROM UserRoles WHERE Id=5001"));

        roles.deleteRoles("5001", ref result);
        Assert.True(result.success);
        // After the delete, the details query must give an empty table rather than fail.
        Assert.Empty(roles.getRolesDetails(5001, ref result).Tables[0].Rows);

        // An id that is not a number makes the delete fail, with success false and the message
        // equal to Db.Problem.
        roles.deleteRoles("x1", ref result);
        Assert.False(result.success);
        Assert.Equal(Db.Problem, result.message);
    }

    [Fact]
    public void DiscountsReadAndDelete()
    {
        // The table is emptied first, so every count and every cart discount below depends only on
        // the three rows inserted next.
        Db.Exec("DELETE FROM Discount");
        Db.Exec("INSERT INTO Discount (Description, MinValue, `MaxValue`, Discount, DiscountType, IsActive) VALUES ('Ten off', 0, 1000, 10, 'F', 'Y'), ('Ten percent', 100, 500, 10, 'P', 'Y'), ('Old', 0, 50, 5, 'P', 'N')");
        var discounts = new bllDiscount();
        var result = Db.Result();
        // With Y only the two active rows come back, and Discount is text: type F shows as $10.00
        // and type P as 10.00%; sorting before the compare makes row order irrelevant.
        DataTable active = discounts.getAllDiscount("Y", ref result).Tables[0];
        Assert.Equal(new[] { "$10.00", "10.00%" }, active.Rows.Cast<DataRow>().Select(r => r["Discount"].ToString()).OrderBy(s => s));
        // A blank filter lists all three rows, the inactive Old row included.
        Assert.Equal(3, discounts.getAllDiscount(" ", ref result).Tables[0].Rows.Count);
        Assert.Empty(discounts.getDiscount((int)Db.LastId("Discount"), ref result).Tables[0].Rows);

        var cart = new ShoppingCart();
        DataTable table = cart.createCartTable();
        cart.addItem(table, new ShoppingCart.shoppingCartItem { productId = 1, attributeId = 1, quantity = 2, price = 100m });
        // The line is 2 × 100 = 200, inside both active ranges (0–1000 and 100–500), and the
        // expected 30 matches the flat 10 plus 10% of 200.
        Assert.Equal(30m, cart.getDiscount(table));
        table.Rows[0]["quantity"] = 6;
        // At quantity 6 the total is 600, beyond the 100–500 percent range, so only the flat 10 is
        // expected; the inactive Old row never counts.
        Assert.Equal(10m, cart.getDiscount(table));

        discounts.deleteDiscount((int)Db.LastId("Discount"), ref result);
        // One of the three rows is gone from the unfiltered listing.
        Assert.Equal(2, discounts.getAllDiscount(" ", ref result).Tables[0].Rows.Count);
    }

    [Fact]
    public void DiamondAttributesReadAndDelete()
    {
        Db.Exec("INSERT INTO Attribute (Name) VALUES ('Shape')");
        long attributeId = Db.LastId("Attribute");
        Db.Exec("INSERT INTO DiamondAttribute (Name, AttributeId) VALUES ('VS1', " + attributeId + ")");
        long id = Db.LastId("DiamondAttribute");
        var attributes = new bllDiamondAttribute();
        var result = Db.Result();
        // getAttributeID looks up the group by name and returns a DataTable directly, while the
        // other getters return DataSets.
        Assert.Equal(attributeId, attributes.getAttributeID(ref result, "Shape").Rows[0]["Id"]);
        Assert.Equal("VS1", attributes.getAttribute(ref result, (int)id).Tables[0].Rows[0]["Name"]);
        // With 0 as the id and the group id second, exactly one row is expected, since VS1 is the
        // only attribute in the new group.
        Assert.Single(attributes.getAttribute(ref result, 0, (int)attributeId).Tables[0].Rows);
        Assert.Contains(attributes.getAttribute(ref result).Tables[0].Rows.Cast<DataRow>(), r => r["Name"].ToString() == "VS1");

        attributes.deleteAttribute(id.ToString(), ref result);
        Assert.True(result.success);
        Assert.Empty(attributes.getAttribute(ref result, (int)id).Tables[0].Rows);
    }

    [Fact]
    public void AdminUsersListing()
    {
        // Ann has role 1000, Status 1, is logged in and has three bad tries; the calls below
        // change each of these columns in turn.
        Db.Exec("INSERT INTO [User] (FirstName, LastName, LoginId, RoleId, Status, Locked, LoggedIn, BadTrial) VALUES ('Ann', 'Admin', 'ann.admin', 1000, 1, 0, 1, 3)");
        long id = Db.LastId("[User]");
        // This user has role 1, and the listing is expected to leave her out.
        Db.Exec("INSERT INTO [User] (FirstName, LastName, LoginId, RoleId) VALUES ('Carl', 'Customer', 'carl.listing', 1)");
        var users = new bllUserListing();
        var result = Db.Result();
        DataRow[] listed = users.getAllUsers(ref result).Tables[0].Rows.Cast<DataRow>().ToArray();
        // Name is first and last name joined by a space, role 1000 shows as Administrator and
        // Status 1 as Active, while LoggedIn stays a boolean.
        Assert.Contains(listed, r => r["Name"].ToString() == "Ann Admin" && r["Role"].ToString() == "Administrator" && r["Status"].ToString() == "Active" && (bool)r["LoggedIn"]);
        Assert.DoesNotContain(listed, r => r["LoginId"].ToString() == "carl.listing");

        users.activeDeactiveUser(id.ToString(), ref result);
        Assert.Equal(0, Db.Scalar("SELECT Status FROM [User] WHERE Id=" + id));
        // Locking sets Locked to true and resets BadTrial from 3 to 0; the second call unlocks.
        users.lockUnlockUser(id.ToString(), ref result);
        Assert.Equal(true, Db.Scalar("SELECT Locked FROM [User] WHERE Id=" + id));
        Assert.Equal(0, Db.Scalar("SELECT BadTrial FROM [User] WHERE Id=" + id));
        users.lockUnlockUser(id.ToString(), ref result);
        Assert.Equal(false, Db.Scalar("SELECT Locked FROM [User] WHERE Id=" + id));
        // Ending the session sets LoggedIn to false and fills LogoutTime.
        users.endUserSession(id.ToString(), ref result);
        Assert.Equal(false, Db.Scalar("SELECT LoggedIn FROM [User] WHERE Id=" + id));
        Assert.NotEqual(System.DBNull.Value, Db.Scalar("SELECT LogoutTime FROM [User] WHERE Id=" + id));

        users.deleteUser(id.ToString(), ref result);
        Assert.Empty(Db.Rows("SELECT Id FROM [User] WHERE Id=" + id).Rows);
        // An empty id makes the delete fail.
        users.deleteUser("", ref result);
        Assert.False(result.success);
    }

    [Fact]
    public void OrdersAdminReads()
    {
        Db.Exec("INSERT INTO [User] (FirstName, LastName, LoginId, EmailAddress, RoleId) VALUES ('Olga', 'Orders', 'olga', 'olga@example.com', 1)");
        long userId = Db.LastId("[User]");
        Db.Exec("INSERT INTO Product (Name, Code, Price) VALUES ('Gold ring', 'GR-1', 617.25)");
        long productId = Db.LastId("Product");
        Db.Exec("INSERT INTO ProductMetalSizeDetails (ProductId, Description, Quantity) VALUES (" + productId + ", '18K, size 7', 5)");
        long attributeId = Db.LastId("ProductMetalSizeDetails");
        Db.Exec("INSERT INTO [Order] (OrderNo, UserId, Total, Discount, Tax, TotalPrice, OrderStatus) VALUES ('RE900', " + userId + ", 1234.5, 0, 0, 1234.5, 'Pending')");
        int orderId = (int)Db.LastId("[Order]");
        // The order line points at the variant row through AttributeId, which the product query
        // turns into its Description.
        Db.Exec("INSERT INTO OrderDetails (OrderId, ProductId, AttributeId, Quantity, UnitPrice, TotalPrice) VALUES (" + orderId + ", " + productId + ", " + attributeId + ", 2, 617.25, 1234.5)");
        Db.Exec("INSERT INTO OrderStatusHistory (OrderId, Status, [Date]) VALUES (" + orderId + ", 'Shipped', '2023-12-25')");

        var orders = new bllOrderListing();
        var result = Db.Result();
        // An order placed by this role-1 user is labelled Customer.
        Assert.Contains(orders.getAllOrders(ref result).Tables[0].Rows.Cast<DataRow>(), r => r["OrderNo"].ToString() == "RE900" && r["Type"].ToString() == "Customer");
        DataRow order = orders.getOrderDetails(orderId, ref result).Tables[0].Rows[0];
        // Money comes back as text: 1234.5 becomes 1,234.50, with a thousands separator and two
        // decimals.
        Assert.Equal("1,234.50", order["TotalPrice"]);
        // UserName joins the buyer's first and last name.
        Assert.Equal("Olga Orders", order["UserName"]);
        DataRow line = orders.getOrderProducts(orderId, ref result).Tables[0].Rows[0];
        Assert.Equal("617.25", line["UnitPrice"]);
        Assert.Equal("18K, size 7", line["Attribute"]);
        // The history date stored as 2023-12-25 is shown as month/day/year.
        Assert.Equal("12/25/2023", orders.getOrderHistory(orderId, ref result).Tables[0].Rows[0]["Date"]);

        orders.deleteOrder(orderId.ToString(), ref result);
        Assert.True(result.success);
        // After deleteOrder the details query gives no rows.
        Assert.Empty(orders.getOrderDetails(orderId, ref result).Tables[0].Rows);
    }
}
