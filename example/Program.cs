// Uses the library as the shop's pages do: a category and a product with one variant, a customer
// registered at checkout, a cart, the stock check and the order, then the order as the admin sees it.
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using DORROVIA.OBDEREL.BusinessLogicLayer;
using DORROVIA.OBDEREL.BusinessLogicLayer.Checkout;
using DORROVIA.OBDEREL.BusinessLogicLayer.admin.catalogue;
using DORROVIA.OBDEREL.BusinessLogicLayer.admin.Sales;

public static class Program
{
    public static int Main()
    {
        // StartSession runs before any library object is built, so HttpContext.Current and its
        // session already exist when the first call below is made.
        StartSession();
        // One result object is passed by ref through every call, and Main reads its success flag
        // only after the stock check and after the order, not after each setup step.
        var result = new Common.AppResultSet();

        var categories = new bllCreateCategory();
        categories.saveCategory(new bllCreateCategory.structCategory { Name = "Rings", CategoryType = "Jewellery" }, ref result, out int categoryId);
        var products = new bllCreateProduct();
        int productId = products.saveProduct(new bllCreateProduct.structProduct { CallType = 2, Name = "Solitaire ring", Code = "SR-1", Price = 617.25m }, ref result);
        products.saveProductCategory(productId, categoryId.ToString(), 1000, ref result);
        // The cart below orders 2 of the 5 units stocked here.
        products.saveProductStock(new bllCreateProduct.structProductStock { CallType = 2, Id = productId, CurrentStock = 5, Rcount = 1, Metal = "1", Size = "7", Length = "0", Price = "617.25", CostPrice = "400", Quantity = "5", Default = "Y", Description = "18K gold, size 7", HidePrice = "N" }, ref result);
        // The first row of the first table is taken as the variant, so an empty result throws
        // IndexOutOfRangeException here rather than giving a readable message.
        DataRow variant = new bllProductListing().getAttributesDetails(productId, ref result).Tables[0].Rows[0];

        var customer = new bllCheckOut.structUser { firstName = "Ada", LastName = "Lovelace", EmailAddress = "ada@example.com", Password = "secret", City = "Atlanta", State = "GA", Country = "US" };
        new bllCheckOut().saveUser(customer, ref result, out int userId);

        var cart = new ShoppingCart();
        DataTable table = cart.createCartTable();
        cart.addItem(table, new ShoppingCart.shoppingCartItem { categoryId = categoryId, productId = productId, attributeId = Convert.ToInt32(variant["Id"]), productCode = "SR-1", productName = "Solitaire ring", attribute = variant["Description"].ToString(), quantity = 2, price = 617.25m, RealPrice = 617.25m, userId = userId });
        string stock = cart.checkAvailableQuantities(table);
        // An empty string from the stock check counts as all items available and a non-empty one
        // is printed as it is; only when it is empty does a failed result give the setup message.
        if (stock != "" || !result.success)
        {
            Console.WriteLine(stock == "" ? "The shop could not be set up." : stock);
            return 1;
        }

        // The state code passed here is the same as the customer's State.
        cart.generateOrder(table, "GA", ref result, out string orderNo);
        if (!result.success)
        {
            Console.WriteLine("The order could not be placed.");
            return 1;
        }
        // Every "RE" is removed and the rest parsed, so "RE42" reads order 42, while any other
        // non-digit text makes Convert.ToInt32 throw FormatException.
        DataRow order = new bllOrderListing().getOrderDetails(Convert.ToInt32(orderNo.Replace("RE", "")), ref result).Tables[0].Rows[0];
        Console.WriteLine("Order number: " + orderNo);
        Console.WriteLine("Customer:     " + order["UserName"] + " <" + order["emailAddress"] + ">");
        Console.WriteLine("Total:        " + order["Total"]);
        Console.WriteLine("Discount:     " + order["Discount"]);
        Console.WriteLine("Tax:          " + order["Tax"]);
        Console.WriteLine("Total price:  " + order["TotalPrice"]);
        return 0;
    }

    /// <summary>
    /// The host's part: ASP.NET gives each page HttpContext.Current with a session. Mono's System.Web
    /// swaps in a web configuration system that needs a hosting environment, so the program's own
    /// App.config is put back in force.
    /// </summary>
    private static void StartSession()
    {
        // Reads ConfigurationManager's private static configSystem field; GetField gives null if
        // the runtime's class has no field of that name, and GetValue then throws
        // NullReferenceException.
        var configSystem = typeof(System.Configuration.ConfigurationManager).GetField("configSystem", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        object programConfig = configSystem.GetValue(null);
        var context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new System.IO.StringWriter()));
        // The session has id "example", a 20-minute timeout, is marked new, uses cookies, is
        // in-process and is writable.
        SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("example", new SessionStateItemCollection(),
            new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
        HttpContext.Current = context;
        // Puts back the value saved before any System.Web object was built, once the context is in
        // place.
        configSystem.SetValue(null, programConfig);
    }
}
