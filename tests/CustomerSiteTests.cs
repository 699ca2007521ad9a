/*
 * Exercises the customer-facing shop flows against a live database: stock checks, placing orders,
 * wishlists, checkout accounts and addresses, feedback, price requests, order tracking and login.
 * Rows are seeded with raw SQL through `Db`, and new ids are read back as the table's largest Id.
 * Most tests then call the business classes and compare the stored or returned rows. Order placing
 * first needs `Host.Session`, which places the user id in the HTTP session before the order is
 * generated.
 */
using System;
using System.Data;
using System.Linq;
using BusinessLogicLayer.admin.Sales;
using DORROVIA.OBDEREL.BusinessLogicLayer;
using DORROVIA.OBDEREL.BusinessLogicLayer.Checkout;
using DORROVIA.OBDEREL.BusinessLogicLayer.admin.catalogue;
using DORROVIA.OBDEREL.BusinessLogicLayer.admin.Feedback;
using DORROVIA.OBDEREL.BusinessLogicLayer.admin.Sales;
using DORROVIA.OBDEREL.BusinessLogicLayer.admin.UserManagement;
using Xunit;

public class CustomerSiteTests
{
    /// <summary>
    /// Inserts a customer whose login and email are both the given login, with role 1 and status 1,
    /// and returns the new user's Id. Feedback rows later show this user as "Cora Buyer".
    /// </summary>
    private static long Customer(string login, string password = "secret")
    {
        Db.Exec("INSERT INTO [User] (FirstName, LastName, LoginId, EmailAddress, Password, RoleId, Status) VALUES ('Cora', 'Buyer', '" + login + "', '" + login + "', '" + password + "', 1, 1)");
        return Db.LastId("[User]");
    }

    /// <summary>
    /// Creates a product and one size/metal variant of it with the given price and stock quantity.
    /// The variant is tied to the product through the product table's largest Id, and the variant's
    /// own Id is returned.
    /// </summary>
    private static long Variant(string name, decimal price, int quantity)
    {
        Db.Exec("INSERT INTO Product (Name, Code, Price) VALUES ('" + name + "', 'C-" + name + "', " + price + ")");
        Db.Exec("INSERT INTO ProductMetalSizeDetails (ProductId, Description, Price, Quantity) VALUES (" + Db.LastId("Product") + ", '" + name + " 18K', " + price + ", " + quantity + ")");
        return Db.LastId("ProductMetalSizeDetails");
    }

    /// <summary>
    /// Builds a cart table through `ShoppingCart`, adding one line per variant. Each line's product
    /// id is looked up from the variant, and each line is named "Ring &lt;variant id&gt;" so that
    /// stock messages can be matched exactly.
    /// </summary>
    private static DataTable Cart(params (long Variant, int Quantity, decimal Price)[] lines)
    {
        var cart = new ShoppingCart();
        DataTable table = cart.createCartTable();
        foreach (var line in lines)
        {
            long productId = Convert.ToInt64(Db.Scalar("SELECT ProductId FROM ProductMetalSizeDetails WHERE Id=" + line.Variant));
            cart.addItem(table, new ShoppingCart.shoppingCartItem { productId = (int)productId, attributeId = (int)line.Variant, quantity = line.Quantity, price = line.Price, RealPrice = line.Price, productName = "Ring " + line.Variant });
        }
        return table;
    }

    [Fact]
    public void StockCheck()
    {
        // The stock is 3, so a cart asking for 5 gets a message naming the line, while asking for
        // exactly 3 gets an empty string.
        long variant = Variant("Stock ring", 100m, 3);
        var cart = new ShoppingCart();
        Assert.Equal("You can buy only 3 quantity of Ring " + variant + ".\n", cart.checkAvailableQuantities(Cart((variant, 5, 100m))));
        Assert.Equal("", cart.checkAvailableQuantities(Cart((variant, 3, 100m))));
        // The overload that takes a variant id and a quantity uses a generic wording, and asking
        // for 2 of 3 passes.
        Assert.Equal("You can buy only 3 quantity of this product.\n", cart.checkAvailableQuantities(variant.ToString(), 4));
        Assert.Equal("", cart.checkAvailableQuantities(variant.ToString(), 2));
    }

    [Fact]
    public void OrderPlacing()
    {
        // All discount rows are cleared so that only the flat 10 discount below applies, valid for
        // totals from 0 to 10000.
        Db.Exec("DELETE FROM Discount");
        Db.Exec("INSERT INTO Discount (Description, MinValue, `MaxValue`, Discount, DiscountType, IsActive) VALUES ('Ten off', 0, 10000, 10, 'F', 'Y')");
        long userId = Customer("order.placer@example.com");
        // `generateOrder` is expected to store this user's id on the order, and the test gets it
        // there through the session set here.
        Host.Session(userId);
        var cart = new ShoppingCart();
        long ring = Variant("Order ring", 100m, 9);
        // Worked totals: 2 × 100 + 1 × 50 = 250, minus the discount of 10 leaves 240. The asserted
        // tax of 19.20 equals 8% of 240, and 240 + 19.20 = 259.20.
        DataTable table = Cart((ring, 2, 100m), (Variant("Order pin", 50m, 9), 1, 50m));
        // The delivery date string is given day first, and the assertion below expects 25 December
        // 2030.
        cart.addShippingAndCreditCard(table, 0, 0, 0, "25/12/2030");
        var result = Db.Result();
        cart.generateOrder(table, "GA", ref result, out string orderNo);
        Assert.True(result.success);
        Assert.StartsWith("RE", orderNo);
        DataRow order = Db.Rows("SELECT * FROM [Order] WHERE OrderNo='" + orderNo + "'").Rows[0];
        // The order number is "RE" followed by the order row's own Id.
        Assert.Equal("RE" + order["Id"], orderNo);
        Assert.Equal(userId, order["UserId"]);
        Assert.Equal(new[] { 250m, 10m, 19.20m, 259.20m }, new[] { order["Total"], order["Discount"], order["Tax"], order["TotalPrice"] }.Select(Convert.ToDecimal));
        Assert.Equal(new DateTime(2030, 12, 25), order["DeliveryDate"]);
        Assert.Equal(2, Db.Rows("SELECT * FROM OrderDetails WHERE OrderId=" + order["Id"]).Rows.Count);
        // The order took 2 of the ring's 9 units, so 7 remain, and asking for 8 is refused.
        Assert.Equal("You can buy only 7 quantity of this product.\n", cart.checkAvailableQuantities(ring.ToString(), 8));

        long orders = Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM [Order]"));
        // An empty cart yields an empty order number and adds no order row.
        cart.generateOrder(cart.createCartTable(), "GA", ref result, out orderNo);
        Assert.Equal("", orderNo);
        Assert.Equal(orders, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM [Order]")));
        // Discounts are cleared again so that later tests are not affected.
        Db.Exec("DELETE FROM Discount");
    }

    [Fact]
    public void Wishlist()
    {
        long userId = Customer("wisher@example.com");
        Variant("Wish ring", 80m, 1);
        int productId = (int)Db.LastId("Product");
        var wishlist = new Wishlist();
        var result = Db.Result();
        wishlist.addInWishList((int)userId, productId, ref result, out string message);
        Assert.Equal("", message);
        // Adding the same product a second time gives a message instead of a second row; the
        // single row is checked below.
        wishlist.addInWishList((int)userId, productId, ref result, out message);
        Assert.Equal("This Product is already in your wishlist.", message);
        DataRow row = wishlist.getWishList((int)userId, ref result).Tables[0].Rows.Cast<DataRow>().Single();
        Assert.Equal("Wish ring", row["Name"]);
        // The count comes back as a 64-bit integer, so the test compares it with 1L.
        Assert.Equal(1L, new bllCreateUser().getWishListcount((int)userId, ref result).Rows[0][0]);
        // Deletion takes the wishlist row's Id, not the product id.
        wishlist.deleteFromWishList(Convert.ToInt32(row["Id"]), ref result);
        Assert.Empty(wishlist.getWishList((int)userId, ref result).Tables[0].Rows);
    }

    [Fact]
    public void CheckoutCustomerShippingAndCard()
    {
        var checkout = new bllCheckOut();
        var result = Db.Result();
        var user = new bllCheckOut.structUser { firstName = "Nina", LastName = "New", EmailAddress = "nina@example.com", Password = "pw", City = "Atlanta", State = "GA" };
        checkout.saveUser(user, ref result, out int userId);
        Assert.True(userId > 0);
        // The second argument is an id to leave out. Excluding Nina's own id finds no clash, while
        // 0 or any other id counts her email as taken.
        Assert.False(checkout.isEmailExists("nina@example.com", userId, ref result));
        Assert.True(checkout.isEmailExists("nina@example.com", 0, ref result));
        Assert.True(checkout.isEmailExists("nina@example.com", userId + 1, ref result));
        // Once Id is set, `saveUser` updates the existing row and returns the same id instead of
        // inserting a new one.
        user.Id = userId;
        user.City = "Savannah";
        user.EmailAddress = user.LoginId = "nina.new@example.com";
        // The backslash in the new password must survive saving, so that the login check below
        // succeeds with it.
        user.Password = "Snow\\flake9";
        checkout.saveUser(user, ref result, out int same);
        Assert.Equal(userId, same);
        var users = new bllCreateUser();
        Assert.True(users.isAuthenticate("nina.new@example.com", "Snow\\flake9", true, ref result));
        Assert.False(users.isAuthenticate("nina.new@example.com", "false", true, ref result));
        Assert.Equal("Savannah", checkout.getUserDetails(userId, ref result).Tables[0].Rows[0]["City"]);
        // The overload with true marks the saved user as a guest, stored as 'Y' in IsGuest.
        checkout.saveUser(new bllCheckOut.structUser { firstName = "Gus", EmailAddress = "guest@example.com" }, true, ref result, out int guestId);
        Assert.Equal("Y", Db.Scalar("SELECT IsGuest FROM [User] WHERE Id=" + guestId));

        var address = new bllCheckOut.structUser { firstName = "Nina", LastName = "New", AddressLine1 = "1 Peach St", City = "Macon", UserId = userId };
        // Passing false here stores 'N' in SameAsBillingAddress. The check below trims the value,
        // since it may come back padded.
        checkout.saveShippingAddress(address, false, ref result, out int shippingId);
        checkout.saveCreditCard(new bllCheckOut.structCreditCard { CardHolderName = "NINA NEW", CardNumber = "4111", CVVCode = "123", UserId = userId }, ref result, out int cardId);
        Assert.True(result.success);
        // The CVV given to `saveCreditCard` is not kept: the stored column is NULL.
        Assert.Equal(DBNull.Value, Db.Scalar("SELECT CVVCode FROM CreditCard WHERE Id=" + cardId));
        // The billing data set holds three tables in order: user, shipping address and credit
        // card.
        DataSet billing = checkout.getUserDetailsForBilling(userId, shippingId, cardId, ref result);
        Assert.Equal("Nina", billing.Tables[0].Rows[0]["FirstName"]);
        Assert.Equal("Macon", billing.Tables[1].Rows[0]["City"]);
        Assert.Equal("N", billing.Tables[1].Rows[0]["SameAsBillingAddress"].ToString().Trim());
        Assert.Equal("NINA NEW", billing.Tables[2].Rows[0]["CardHolderName"]);
    }

    [Fact]
    public void ProductFeedback()
    {
        long userId = Customer("critic@example.com");
        Variant("Reviewed ring", 10m, 1);
        int productId = (int)Db.LastId("Product");
        var feedback = new bllFeedbackListing();
        var result = Db.Result();
        feedback.insertCustomerFeedback(productId, 5, "Lovely", "Shines", (int)userId, ref result);
        // The second text has non-ASCII characters and is read back unchanged further down.
        feedback.insertCustomerFeedback(productId, 3, "Fine", "Small – worth €845", (int)userId, ref result);
        Assert.True(feedback.isProdFeedbackPosted(productId, (int)userId));
        // User 0 has posted nothing, so only the real author is reported.
        Assert.False(feedback.isProdFeedbackPosted(productId, 0));
        Assert.True(feedback.IsExistRecordForSingleColumn("CustomerFeedback", "Heading", "Fine", ref result, "ProductId=" + productId));
        Assert.False(feedback.IsExistRecordForSingleColumn("CustomerFeedback", "Heading", "Fine", ref result, "ProductId=0"));
        Db.ClosesItsConnections(() => feedback.IsExistRecordForSingleColumn("CustomerFeedback", "Heading", "Fine", ref result, "1=1"));
        // Fixed creation dates make the order and format below predictable: the newer entry comes
        // first, written month/day/year.
        Db.Exec("UPDATE CustomerFeedback SET CreatedOn='2023-12-01' WHERE Heading='Lovely' AND ProductId=" + productId);
        Db.Exec("UPDATE CustomerFeedback SET CreatedOn='2024-01-05' WHERE Heading='Fine' AND ProductId=" + productId);
        Assert.Equal(new[] { "01/05/2024", "12/01/2023" }, feedback.getAllFeedbacks(0, productId, "N", ref result).Tables[0].Rows.Cast<DataRow>().Select(r => r["CreatedOn"].ToString()));
        // With 1 as the first argument and an empty status, the test expects a single row.
        Assert.Single(feedback.getAllFeedbacks(1, productId, "", ref result).Tables[0].Rows);

        // The largest Id is the "Fine" entry, the second one inserted, and it is the one approved.
        long id = Db.LastId("CustomerFeedback");
        feedback.ApproveCustFeedback((int)id, "Y", ref result);
        DataRow approved = feedback.getAllFeedbacks(0, productId, "Y", ref result).Tables[0].Rows.Cast<DataRow>().Single();
        // The approved row shows the author's first and last name from the user table.
        Assert.Equal("Cora Buyer", approved["Name"]);
        Assert.Equal("Small – worth €845", approved["Feedback"]);
        Assert.Equal("01/05/2024", approved["CreatedOn"]);

        feedback.deleteFeedback(id.ToString(), ref result);
        Assert.Single(feedback.getAllFeedbacks(0, productId, "", ref result).Tables[0].Rows);
        // An id that is not a number fails inside the call, which sets success to false and the
        // generic message.
        feedback.deleteFeedback("one", ref result);
        Assert.False(result.success);
        Assert.Equal(Db.Problem, result.message);
    }

    [Fact]
    public void SiteFeedbackAndEnquiries()
    {
        var feedback = new bllFeedbackListing();
        var result = Db.Result();
        feedback.insertGeneralFeedback("Delivery", "Fast", "happy@example.com", ref result);
        feedback.insertEnquiry("Ed", "Do you resize?", "555-0100", "ed@example.com", ref result);
        // General feedback and enquiries come back from one listing. An enquiry's sender name
        // appears in the topic column, which is how it is found below.
        DataRow[] all = feedback.getAllSiteFeedbacks(ref result).Tables[0].Rows.Cast<DataRow>().ToArray();
        Assert.Contains(all, r => r["topic"].ToString() == "Delivery" && r["Comment"].ToString() == "Fast");
        DataRow enquiry = all.Single(r => r["topic"].ToString() == "Ed");
        // The overload taking an Id returns that entry alone, including the sender's email.
        Assert.Equal("ed@example.com", feedback.getAllSiteFeedbacks(Convert.ToInt32(enquiry["Id"]), ref result).Tables[0].Rows[0]["email"]);
    }

    [Fact]
    public void CallForPriceAndMailTemplate()
    {
        // A price of 0 sets up a product whose price is requested rather than shown.
        Variant("Secret ring", 0m, 1);
        int productId = (int)Db.LastId("Product");
        var result = Db.Result();
        new bllCreateProduct().saveCallForPriceInfo(productId, "Vic", "vic@example.com", "Price please", ref result);
        var calls = new bllCallforPrice();
        DataRow request = calls.getCallforprice(ref result).Tables[0].Rows.Cast<DataRow>().First(r => r["Email"].ToString() == "vic@example.com");
        Assert.Equal("Secret ring", request["ProductName"]);
        int id = Convert.ToInt32(request["Id"]);
        // The reply text given here is read back as ReplyContent for the request.
        calls.UpdateOrderStatus(id, "It is 900", 1000, ref result);
        Assert.Equal("It is 900", calls.getCallforprice(id, ref result).Tables[0].Rows[0]["ReplyContent"]);

        // Stores a template for mail configuration 1 and reads its content back unchanged.
        calls.UpdateMailConfiguration(1, "Dear {Name}", ref result);
        Assert.True(result.success);
        Assert.Equal("Dear {Name}", calls.getMailConfiguration(1, ref result).Tables[0].Rows[0]["Content"]);
    }

    [Fact]
    public void OrderTracking()
    {
        long userId = Customer("tracker@example.com");
        Db.Exec("INSERT INTO [Order] (OrderNo, UserId, OrderStatus) VALUES ('RE777', " + userId + ", 'Shipped')");
        var orders = new bllOrderListing();
        var result = Db.Result();
        // Tracking needs the order number and the owner's email together.
        Assert.Equal("Shipped", orders.authorizeOrderForTracking("RE777", "tracker@example.com", ref result).Tables[0].Rows[0]["OrderStatus"]);
        // A wrong email returns an empty table, not an error.
        Assert.Empty(orders.authorizeOrderForTracking("RE777", "someone@example.com", ref result).Tables[0].Rows);
    }

    [Fact]
    public void Login()
    {
        long id = Customer("login@example.com", "right");
        var users = new bllCreateUser();
        var result = Db.Result();
        Assert.True(users.isAuthenticate("login@example.com", "right", true, ref result));
        Assert.False(users.isAuthenticate("login@example.com", "wrong", true, ref result));
        Assert.True(users.isAuthenticateOnlyUser("login@example.com", "right", true, ref result));
        Assert.False(users.isLocked("login@example.com", "right", true, ref result));
        // `isLocked` returns true for a wrong password and false for the right one, as asserted.
        Assert.True(users.isLocked("login@example.com", "wrong", true, ref result));
        Db.ClosesItsConnections(() => users.isAuthenticate("login@example.com", "right", true, ref result));
        Db.ClosesItsConnections(() => users.isAuthenticateOnlyUser("login@example.com", "right", true, ref result));
        Db.ClosesItsConnections(() => users.isLocked("login@example.com", "right", true, ref result));

        // Four failed attempts are recorded for the login before counting.
        for (int i = 0; i < 4; i++)
            users.UpdateUserBadTrial("login@example.com", "", true, ref result);
        Assert.Equal(4, users.CountBadTrial("login@example.com", "", false, ref result));
        Assert.True(users.isBadTrial("login@example.com", "", false, ref result));
        // One more failed attempt, made with false, leaves the account locked, so even the right
        // password is refused below.
        users.UpdateUserBadTrial("login@example.com", "", false, ref result);
        Assert.True(users.isLocked("login@example.com", "right", true, ref result));
        Assert.False(users.isAuthenticateOnlyUser("login@example.com", "right", true, ref result));

        var login = new DateTime(2024, 5, 6, 7, 8, 9);
        // CallType 1 with LoggedIn 1 writes the login time and the logged-in flag, both read back
        // from the user row.
        users.UpdateUserLoginInfo(new bllCreateUser.structUser { Id = (int)id, CallType = 1, LoggedIn = 1, LastLoggedIn = login }, ref result);
        Assert.Equal(login, Db.Scalar("SELECT LastLogin FROM [User] WHERE Id=" + id));
        Assert.Equal(true, Db.Scalar("SELECT LoggedIn FROM [User] WHERE Id=" + id));
    }

    [Fact]
    public void UserDashboard()
    {
        long id = Customer("dash@example.com");
        var users = new bllCreateUser();
        var result = Db.Result();
        // A user created with role 1 is reported under the role name "Customer".
        Assert.Equal("Customer", users.getUserDetails("dash@example.com", ref result).Rows[0]["Role"]);
        Assert.Equal("dash@example.com", users.getUserDetails((int)id, ref result).Rows[0]["LoginId"]);
        Db.Exec("INSERT INTO [Order] (OrderNo, UserId, CreatedOn) VALUES ('RE1', " + id + ", '2024-02-03')");
        // Dates come back as month/day/year strings.
        Assert.Equal("02/03/2024", users.getLastOrderDetails((int)id, ref result).Rows[0][0]);
        Db.Exec("UPDATE [User] SET ModifiedOn='2024-04-05' WHERE Id=" + id);
        Assert.Equal("04/05/2024", users.getLastProfileupdate((int)id, ref result).Rows[0][0]);
    }
}
