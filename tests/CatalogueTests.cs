/*
 * xUnit tests for categories, products, images, stock variants, product listings and the inventory
 * report. The helpers Category and Product save through the business layer, assert success and
 * return the new id, while Attribute adds a diamond attribute in group 9 in raw SQL and Names
 * reads the Name column of the first table. The tests that rename, create or drop a table do so
 * inside try/finally, so the schema is restored even when an assertion fails.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.UI.WebControls;
using DORROVIA.OBDEREL.BusinessLogicLayer;
using DORROVIA.OBDEREL.BusinessLogicLayer.admin.catalogue;
using DORROVIA.OBDEREL.BusinessLogicLayer.admin.Reports;
using Xunit;

public class CatalogueTests
{
    private static int Category(string name, int parent = 0)
    {
        var result = Db.Result();
        // A category saved without an Id is inserted, and its id comes back through the out
        // parameter.
        new bllCreateCategory().saveCategory(new bllCreateCategory.structCategory { Name = name, ParentCategoryId = parent, CategoryType = "Jewellery" }, ref result, out int id);
        Assert.True(result.success);
        return id;
    }

    private static int Product(string name, decimal price, int categoryId = 0, string setting = "Prong")
    {
        var result = Db.Result();
        // Call type 2 inserts and returns the new product id; the code is C- followed by the name.
        int id = new bllCreateProduct().saveProduct(new bllCreateProduct.structProduct { CallType = 2, Name = name, Code = "C-" + name, Price = price, SettingType = setting, CategoryId = categoryId, AvailableDiscount = "Y", HandlingInstruction = "Fragile" }, ref result);
        Assert.True(result.success);
        return id;
    }

    private static long Attribute(string name)
    {
        Db.Exec("INSERT INTO DiamondAttribute (Name, AttributeId) VALUES ('" + name + "', 9)");
        return Db.LastId("DiamondAttribute");
    }

    private static string[] Names(DataSet ds) { return ds.Tables[0].Rows.Cast<DataRow>().Select(r => r["Name"].ToString()).ToArray(); }

    [Fact]
    public void CategoryDropDown()
    {
        Category("Anklets");
        var list = new DropDownList();
        new MasterPopulate().populateCategory(list);
        // The list opens with a placeholder, text Category and value 0, ahead of the real
        // categories.
        Assert.Equal("Category", list.Items[0].Text);
        Assert.Equal("0", list.Items[0].Value);
        Assert.Contains(list.Items.Cast<ListItem>(), i => i.Text == "Anklets");

        // With the table renamed, populateCategory must throw rather than return an empty list,
        // and finally renames it back.
        Db.Exec("RENAME TABLE Category TO CategoryAway");
        try { Assert.ThrowsAny<Exception>(() => new MasterPopulate().populateCategory(new DropDownList())); }
        finally { Db.Exec("RENAME TABLE CategoryAway TO Category"); }
    }

    [Fact]
    public void ProductBrowsingAndSearch()
    {
        Host.Session(null);
        int category = Category("Browse rings");
        int first = Product("Browse Alpha", 10m, category);
        Product("Browse Beta", 20m, category, "Bezel");
        Product("Browse Gamma", 30m, category);
        long size = Attribute("Size 7");
        // Only Alpha gets a variant, of size Size 7 with quantity 4.
        Db.Exec("INSERT INTO ProductMetalSizeDetails (ProductId, SizeId, Quantity) VALUES (" + first + ", " + size + ", 4)");
        long variant = Db.LastId("ProductMetalSizeDetails");
        var listing = new bllProductListing();
        var result = Db.Result();
        Assert.Contains("Browse Beta", Names(listing.getAllProducts(ref result)));
        Assert.Equal(new[] { "Browse Alpha", "Browse Beta", "Browse Gamma" }, Names(listing.getAllProducts(category, ref result)));
        // Filtering by that size keeps only Alpha, the one product with such a variant.
        Assert.Equal(new[] { "Browse Alpha" }, Names(listing.getAllProducts(category, (int)size, ref result)));
        // The page number comes first and then the page size: page 1 of size 2 holds Alpha and
        // Beta, and page 2 holds Gamma.
        Assert.Equal(new[] { "Browse Alpha", "Browse Beta" }, Names(listing.getAllProducts_New(category, ref result, 1, 2, "")));
        Assert.Equal(new[] { "Browse Gamma" }, Names(listing.getAllProducts_New(category, ref result, 2, 2, "")));
        // The Prong setting leaves Alpha and Gamma, and page 2 of size 1 is Gamma; Beta, set to
        // Bezel, drops out.
        Assert.Equal(new[] { "Browse Gamma" }, Names(listing.getAllProducts_New(category, ref result, 2, 1, 0, "Prong")));
        Assert.Equal(new[] { "Browse Alpha" }, Names(listing.getProductDetails(first, ref result)));
        Assert.Equal(4, listing.getAttributesDetails(first, ref result).Tables[0].Rows[0]["Quantity"]);
        Assert.Equal("Size 7", listing.getAttribute((int)variant, first, ref result).Tables[0].Rows[0]["Size"]);
        // Search matches text inside a name: wse Be finds Browse Beta only.
        Assert.Equal(new[] { "Browse Beta" }, Names(listing.getAllSearchProducts("wse Be", ref result)));
        Assert.True(result.success);
    }

    [Fact]
    public void Breadcrumb()
    {
        int top = Category("Crumb top");
        int middle = Category("Crumb middle", top);
        int leaf = Category("Crumb leaf", middle);
        var result = Db.Result();
        // Starting from the leaf, the path comes back root first.
        Assert.Equal(new[] { "Crumb top", "Crumb middle", "Crumb leaf" }, Names(new bllCreateCategory().getBredCum(leaf, ref result)));
    }

    [Fact]
    public void ProductCreateAndEdit()
    {
        var products = new bllCreateProduct();
        var result = Db.Result();
        int id = Product("Edit ring", 99.5m);
        // Call type 3 updates the product by Id; the raw row must hold exactly the four new
        // values, the price as decimal 120.
        products.saveProduct(new bllCreateProduct.structProduct { CallType = 3, Id = id, Name = "Edited ring", Code = "ER", Price = 120m, AvailableDiscount = "N", HandlingInstruction = "Gift box" }, ref result);
        DataRow row = Db.Rows("SELECT Name, Price, AvailableDiscount, HandlingInstruction FROM Product WHERE Id=" + id).Rows[0];
        Assert.Equal(new object[] { "Edited ring", 120m, "N", "Gift box" }, row.ItemArray);

        int a = Category("Edit A"), b = Category("Edit B");
        // Categories are passed as a comma-separated list of ids.
        products.saveProductCategory(id, a + "," + b, 1000, ref result);
        Assert.Equal(new long[] { a, b }, products.getProductCategory(id, ref result).Tables[0].Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r[0])).OrderBy(x => x));
        // A list with a non-numeric entry fails and leaves the earlier two categories in place,
        // not just a.
        products.saveProductCategory(id, a + ",x", 1000, ref result);
        Assert.False(result.success);
        Assert.Equal(new long[] { a, b }, products.getProductCategory(id, ref result).Tables[0].Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r[0])).OrderBy(x => x));
        // With General the details come back as two tables: the product row, then its two category
        // rows.
        DataSet details = products.getProductDetails(id, ref result, "General");
        Assert.Equal("Edited ring", details.Tables[0].Rows[0]["Name"]);
        Assert.Equal(2, details.Tables[1].Rows.Count);

        long attribute = Attribute("Princess");
        Assert.Contains(products.fillProductAttributes(0, ref result).Tables[0].Rows.Cast<DataRow>(), r => r["Name"].ToString() == "Princess");
        Db.Exec("INSERT INTO DiamondAttribute (Name, AttributeId) VALUES ('Other', 8)");
        // fillAttributes returns only attributes of the group given, so Other in group 8 is left
        // out.
        Assert.All(products.fillAttributes(9, ref result).Tables[0].Rows.Cast<DataRow>(), r => Assert.Equal(9L, r["AttributeId"]));
        Assert.True(result.success);
    }

    [Fact]
    public void ProductImagesAndShipping()
    {
        var products = new bllCreateProduct();
        var result = Db.Result();
        int id = Product("Pictured ring", 5m);
        products.saveProductImage(new bllCreateProduct.structProductImages { CallType = 2, ProductId = id, Name = "front.jpg", IsPrimary = "Y", ImageType = "L" }, ref result);
        products.saveProductImage(new bllCreateProduct.structProductImages { CallType = 2, ProductId = id, Name = "side.jpg", IsPrimary = "N", ImageType = "L" }, ref result);
        var listing = new bllProductListing();
        // With false the first argument is a product id, and both images come back.
        Assert.Equal(new[] { "front.jpg", "side.jpg" }, Names(listing.getProductImages(id, ref result, false)));
        // With true the first argument is matched as an image id: the id of the last ProductImage
        // row gives only side.jpg.
        Assert.Equal(new[] { "side.jpg" }, Names(listing.getProductImages((int)Db.LastId("ProductImage"), ref result, true)));

        products.saveProductShipping(new bllCreateProduct.structProductShipping { CallType = 3, Id = id, ShippingInstruction = "Insured" }, ref result);
        Assert.Equal("Insured", products.getProductDetailsForShipping(id, ref result).Tables[0].Rows[0]["ShippingInstruction"]);
    }

    [Fact]
    public void StockAndVariants()
    {
        var products = new bllCreateProduct();
        var result = Db.Result();
        int id = Product("Stocked ring", 50m);
        long gold = Attribute("Gold"), silver = Attribute("Silver"), s6 = Attribute("6"), s7 = Attribute("7"), l1 = Attribute("Short");
        // Rcount 2 variants are packed as comma-separated lists read by position: the first
        // entries make Gold/6, price 50, quantity 4, and the second Silver/7, price 60, quantity
        // 5.
        products.saveProductStock(new bllCreateProduct.structProductStock { CallType = 2, Id = id, CurrentStock = 10, MinimumStock = 2, AdminEmail = "stock@example.com", Warranty = 'Y',
            Rcount = 2, Metal = gold + "," + silver, Size = s6 + "," + s7, Length = l1 + "," + l1, Price = "50,60", CostPrice = "30,35", Quantity = "4,5", Default = "Y,N", Description = "Gold 6,Silver 7", HidePrice = "N,N" }, ref result);
        Assert.True(result.success);
        DataRow stock = products.getProductDetailsForStock(id, ref result).Tables[0].Rows[0];
        Assert.Equal(10L, stock["CurrentStock"]);
        // Warranty is passed as the char Y and read back as the string Y.
        Assert.Equal("Y", stock["Warranty"]);
        DataRow[] variants = products.getProductMetalSizeDetail(id, "Stock", ref result).Tables[0].Rows.Cast<DataRow>().ToArray();
        Assert.Equal(new[] { "Gold/6/4", "Silver/7/5" }, variants.Select(v => v["Metal"] + "/" + v["Size"] + "/" + v["Quantity"]));

        // Adds a third combination, Gold/7/Short.
        products.saveProductMetalSize(id, gold.ToString(), s7.ToString(), l1.ToString(), 1, ref result);
        Assert.Single(products.IsExistRecord(id, (int)gold, (int)s7, (int)l1, ref result).Tables[0].Rows);
        // The update moves Gold/7/Short to Silver/6/Short, so the old key no longer exists.
        products.UpdateMetalSize(id, (int)gold, (int)s7, (int)l1, (int)silver, (int)s6, (int)l1, ref result);
        Assert.Empty(products.IsExistRecord(id, (int)gold, (int)s7, (int)l1, ref result).Tables[0].Rows);
        products.DeleteMetalSize(id, (int)silver, (int)s6, (int)l1, ref result);
        Assert.Empty(products.IsExistRecord(id, (int)silver, (int)s6, (int)l1, ref result).Tables[0].Rows);
        // Two variants to start, plus the one added (the update moves it and adds nothing), minus
        // the one deleted, leave 2.
        Assert.Equal(2, products.getProductMetalSizeDetail(id, "Stock", ref result).Tables[0].Rows.Count);
        Assert.True(result.success);
    }

    [Fact]
    public void ProductAdminListingAndInventory()
    {
        Host.Session(null);
        int category = Category("Admin list");
        int bare = Product("Bare ring", 1m, category);
        var listing = new bllProductListing();
        var result = Db.Result();
        Assert.Contains("Bare ring", Names(listing.getAllUCProducts(ref result)));
        Assert.Contains("Bare ring", Names(listing.getAllNewInfo(ref result)));
        Db.Exec("UPDATE Product SET CurrentStock=7, MinimumStock=1 WHERE Id=" + bare);
        Db.Exec("INSERT INTO ProductMetalSizeDetails (ProductId, Quantity) VALUES (" + bare + ", 3), (" + bare + ", 2)");
        // The report shows CurrentStock 7 and VariantQuantity 5, the sum of the variant quantities
        // 3 + 2.
        DataRow report = new bllInventoryRpt().getAllProducts(ref result).Tables[0].Rows.Cast<DataRow>().Single(r => r["Name"].ToString() == "Bare ring");
        Assert.Equal(7L, report["CurrentStock"]);
        Assert.Equal(5m, Convert.ToDecimal(report["VariantQuantity"]));

        int ordered = Product("Ordered ring", 1m);
        Db.Exec("INSERT INTO ProductImage (ProductId, Name) VALUES (" + ordered + ", 'ordered.jpg')");
        // A table whose foreign key points at the product makes the delete fail; finally drops it
        // again.
        Db.Exec("CREATE TABLE ProductReference (ProductId BIGINT, FOREIGN KEY (ProductId) REFERENCES Product(Id))");
        try
        {
            Db.Exec("INSERT INTO ProductReference VALUES (" + ordered + ")");
            listing.deleteProduct(ordered.ToString(), ref result);
        }
        finally { Db.Exec("DROP TABLE ProductReference"); }
        Assert.False(result.success);
        // The image row is still there, so the failed delete leaves the product's images
        // untouched.
        Assert.Single(Db.Rows("SELECT Id FROM ProductImage WHERE ProductId=" + ordered).Rows);

        // With a category, deleteProduct only takes the product out of that category; the row
        // stays until the string overload deletes it.
        listing.deleteProduct(bare, category, ref result);
        Assert.Empty(listing.getAllProducts(category, ref result).Tables[0].Rows);
        listing.deleteProduct(bare.ToString(), ref result);
        Assert.True(result.success);
        Assert.Empty(Db.Rows("SELECT Id FROM Product WHERE Id=" + bare).Rows);
        // A non-numeric id fails.
        listing.deleteProduct("ring", ref result);
        Assert.False(result.success);
    }

    [Fact]
    public void CategoryAdmin()
    {
        var categories = new bllCreateCategory();
        var result = Db.Result();
        int id = Category("Admin bangles");
        // An Id makes saveCategory update, and the out value is that same id.
        categories.saveCategory(new bllCreateCategory.structCategory { Id = id, Name = "Admin bracelets", Note = "Renamed" }, ref result, out int same);
        Assert.Equal(id, same);
        Assert.Equal("Renamed", categories.getCategoryDetails(id, ref result).Tables[0].Rows[0]["Note"]);
        Assert.Contains("Admin bracelets", Names(categories.getAllCategories(ref result)));

        // A category as its own parent is refused: success false, the Db.Problem message and 0
        // from the out parameter.
        categories.saveCategory(new bllCreateCategory.structCategory { Id = id, ParentCategoryId = id, Name = "Loop" }, ref result, out int none);
        Assert.False(result.success);
        Assert.Equal(Db.Problem, result.message);
        Assert.Equal(0, none);

        int other = Category("Admin spare");
        result = Db.Result();
        // Both ids go in one comma-separated list, and both categories disappear.
        categories.deleteCategories(id + "," + other, ref result);
        Assert.Empty(categories.getCategoryDetails(other, ref result).Tables[0].Rows);
        Assert.DoesNotContain("Admin bracelets", Names(categories.getAllCategories(ref result)));

        // Insert returns consecutive numbers, one more per call, while Show lists the passed text
        // as Id.
        int stored = categories.Insert("T-1");
        Assert.Equal(stored + 1, categories.Insert("T-2"));
        Assert.Contains(categories.Show().Rows.Cast<DataRow>(), r => r["Id"].ToString() == "T-2");
    }
}
