/*
 * One xUnit test adds, merges, updates and removes cart rows and sets shipping fields on them;
 * every line built by Item is priced at 100.
 */
using System;
using System.Data;
using DORROVIA.OBDEREL.BusinessLogicLayer;
using Xunit;

public class CartTests
{
    private static ShoppingCart.shoppingCartItem Item(int productId, int attributeId, int quantity)
    {
        return new ShoppingCart.shoppingCartItem { productId = productId, attributeId = attributeId, quantity = quantity, productName = "Ring", price = 100m };
    }

    [Fact]
    public void CartEditing()
    {
        ShoppingCart cart = new ShoppingCart();
        DataTable table = cart.createCartTable();
        cart.addItem(table, Item(1, 10, 2));
        // The same product and attribute merge, so 2 + 3 gives one row of 5; attribute 11 and
        // product 2 get rows of their own, three in all.
        cart.addItem(table, Item(1, 10, 3));
        cart.addItem(table, Item(1, 11, 1));
        cart.addItem(table, Item(2, 20, 1));
        Assert.Equal(3, table.Rows.Count);
        Assert.Equal(5, table.Rows[0]["quantity"]);
        Assert.Equal("", table.Rows[0]["categoryName"]);

        cart.updateItem(table, 2, 4);
        Assert.Equal(4, table.Rows[2]["quantity"]);
        // Quantity 0 for product 1 removes both of its rows (attributes 10 and 11) and leaves
        // product 2 alone.
        cart.updateItem(table, 1, 0);
        Assert.Single(table.Rows);

        cart.addShippingAndCreditCard(table, 5, 6, 7, "");
        Assert.Equal(DBNull.Value, table.Rows[0]["deliveryDate"]);
        // An empty date left deliveryDate as DBNull; a date string is stored as given, and 7 lands
        // in userId.
        cart.addShippingAndCreditCard(table, 5, 6, 7, "25/12/2030");
        Assert.Equal("25/12/2030", table.Rows[0]["deliveryDate"]);
        Assert.Equal(7, table.Rows[0]["userId"]);

        cart.deleteItem(table, 2);
        Assert.Empty(table.Rows);
    }
}
