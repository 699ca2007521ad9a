-- Catalogue stored procedures (products, images, stock and variants, categories, listing, search,
-- inventory), in MariaDB's dialect. Parameters keep the names the library sends; columns are
-- qualified so that they are not taken for parameters of the same name.
SET sql_mode = '';
DELIMITER $$

-- Item i (from 1) of a comma list, or NULL past its end.
CREATE FUNCTION ListItem(list TEXT, i INT) RETURNS TEXT DETERMINISTIC
BEGIN
  IF i > 1 + LENGTH(list) - LENGTH(REPLACE(list, ',', '')) THEN
    RETURN NULL;
  END IF;
  RETURN TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(list, ',', i), ',', -1));
END$$

CREATE PROCEDURE sp_MasterPopulated(IN CallType INT)
BEGIN
  SELECT c.Id, c.Name AS CategoryName FROM Category c ORDER BY c.Name;
END$$

CREATE PROCEDURE FetchProductDetails(IN ProductId BIGINT, IN CategoryId BIGINT, IN UserId BIGINT, IN Size BIGINT)
BEGIN
  SELECT p.Id, p.Code, p.Name, p.Description, p.Price, p.SettingType, p.Metal, p.Size, p.CurrentStock,
    (SELECT i.Name FROM ProductImage i WHERE i.ProductId = p.Id ORDER BY i.IsPrimary = 'Y' DESC, i.Id LIMIT 1) AS ImageName,
    IF(EXISTS (SELECT 1 FROM CustWishList w WHERE w.ProductId = p.Id AND w.UserId = UserId), 'Y', 'N') AS InWishList
  FROM Product p
  WHERE (IFNULL(ProductId, 0) = 0 OR p.Id = ProductId)
    AND (IFNULL(CategoryId, 0) = 0 OR EXISTS (SELECT 1 FROM ProductCategory pc WHERE pc.ProductId = p.Id AND pc.CategoryId = CategoryId))
    AND (IFNULL(Size, 0) = 0 OR EXISTS (SELECT 1 FROM ProductMetalSizeDetails d WHERE d.ProductId = p.Id AND d.SizeId = Size))
  ORDER BY p.Name, p.Id;
END$$

CREATE PROCEDURE FetchProductDetails_New(IN ProductId BIGINT, IN CategoryId BIGINT, IN UserId BIGINT, IN PageIndex BIGINT,
  IN PageSize INT, IN Size BIGINT, IN Style VARCHAR(200))
BEGIN
  DECLARE skipped BIGINT DEFAULT (GREATEST(IFNULL(PageIndex, 1), 1) - 1) * PageSize;
  SELECT p.Id, p.Code, p.Name, p.Description, p.Price, p.SettingType,
    (SELECT i.Name FROM ProductImage i WHERE i.ProductId = p.Id ORDER BY i.IsPrimary = 'Y' DESC, i.Id LIMIT 1) AS ImageName,
    IF(EXISTS (SELECT 1 FROM CustWishList w WHERE w.ProductId = p.Id AND w.UserId = UserId), 'Y', 'N') AS InWishList
  FROM Product p
  WHERE (IFNULL(ProductId, 0) = 0 OR p.Id = ProductId)
    AND (IFNULL(CategoryId, 0) = 0 OR EXISTS (SELECT 1 FROM ProductCategory pc WHERE pc.ProductId = p.Id AND pc.CategoryId = CategoryId))
    AND (IFNULL(Size, 0) = 0 OR EXISTS (SELECT 1 FROM ProductMetalSizeDetails d WHERE d.ProductId = p.Id AND d.SizeId = Size))
    AND (IFNULL(Style, '') = '' OR p.SettingType = Style)
  ORDER BY p.Name, p.Id
  LIMIT PageSize OFFSET skipped;
END$$

CREATE PROCEDURE FetchUnCompleteProducts(IN Call_Type INT)
BEGIN
  IF Call_Type = 2 THEN
    SELECT p.Id, p.Code, p.Name, p.Price, p.CreatedOn FROM Product p ORDER BY p.CreatedOn DESC, p.Id DESC LIMIT 10;
  ELSE
    SELECT p.Id, p.Code, p.Name, p.Price, p.CreatedOn FROM Product p
    WHERE NOT EXISTS (SELECT 1 FROM ProductCategory pc WHERE pc.ProductId = p.Id)
       OR NOT EXISTS (SELECT 1 FROM ProductImage i WHERE i.ProductId = p.Id)
       OR NOT EXISTS (SELECT 1 FROM ProductMetalSizeDetails d WHERE d.ProductId = p.Id)
    ORDER BY p.Name, p.Id;
  END IF;
END$$

CREATE PROCEDURE FetchDetailProductSearch(IN Name VARCHAR(200))
BEGIN
  SELECT p.Id, p.Code, p.Name, p.Description, p.Price FROM Product p
  WHERE p.Name LIKE CONCAT('%', Name, '%') OR p.Code LIKE CONCAT('%', Name, '%')
  ORDER BY p.Name, p.Id;
END$$

CREATE PROCEDURE FetchAttributesDetails(IN ProductId BIGINT, IN attributeId BIGINT)
BEGIN
  SELECT d.*, m.Name AS Metal, s.Name AS Size, l.Name AS Length
  FROM ProductMetalSizeDetails d
  LEFT JOIN DiamondAttribute m ON m.Id = d.MetalId
  LEFT JOIN DiamondAttribute s ON s.Id = d.SizeId
  LEFT JOIN DiamondAttribute l ON l.Id = d.LengthId
  WHERE d.ProductId = ProductId AND (IFNULL(attributeId, 0) = 0 OR d.Id = attributeId)
  ORDER BY d.Id;
END$$

CREATE PROCEDURE DeleteProduct(IN productId BIGINT, IN categoryId BIGINT)
BEGIN
  DELETE pc FROM ProductCategory pc WHERE pc.ProductId = productId AND pc.CategoryId = categoryId;
END$$

CREATE PROCEDURE InventoryReport()
BEGIN
  SELECT p.Id, p.Code, p.Name, p.CurrentStock, p.MinimumStock, IFNULL(SUM(d.Quantity), 0) AS VariantQuantity
  FROM Product p LEFT JOIN ProductMetalSizeDetails d ON d.ProductId = p.Id
  GROUP BY p.Id, p.Code, p.Name, p.CurrentStock, p.MinimumStock
  ORDER BY p.Name, p.Id;
END$$

CREATE PROCEDURE FetchBredcumm(IN Category_id BIGINT)
BEGIN
  WITH RECURSIVE chain AS (
    SELECT c.Id, c.Name, c.ParentCategoryId, 0 AS Depth FROM Category c WHERE c.Id = Category_id
    UNION ALL
    SELECT p.Id, p.Name, p.ParentCategoryId, chain.Depth + 1 FROM Category p INNER JOIN chain ON p.Id = chain.ParentCategoryId
    WHERE chain.Depth < 20)
  SELECT chain.Id, chain.Name, chain.ParentCategoryId FROM chain ORDER BY chain.Depth DESC;
END$$

CREATE PROCEDURE DeleteCategory(IN Id BIGINT)
BEGIN
  DELETE c FROM Category c WHERE c.Id = Id;
END$$

CREATE PROCEDURE InsertUpdateCategory(IN Id BIGINT, IN Name VARCHAR(50), IN Description VARCHAR(500), IN Note VARCHAR(500),
  IN Category_Type VARCHAR(50), IN Parent_Category_Id BIGINT, IN Category_Level VARCHAR(100), IN User_Id BIGINT,
  OUT Category_Id BIGINT, IN LargeImage VARCHAR(100), IN SmallImage VARCHAR(100), IN LinkImage VARCHAR(100),
  IN LinkHoverImage VARCHAR(100), IN CategoryNameImage VARCHAR(100))
BEGIN
  IF IFNULL(Id, 0) = 0 THEN
    INSERT INTO Category (Name, Description, Note, CategoryType, ParentCategoryId, CategoryLevel, LargeImage, SmallImage,
      LinkImage, LinkHoverImage, CategoryNameImage, CreatedBy)
    VALUES (Name, Description, Note, Category_Type, NULLIF(Parent_Category_Id, 0), Category_Level, LargeImage, SmallImage,
      LinkImage, LinkHoverImage, CategoryNameImage, User_Id);
    SET Category_Id = LAST_INSERT_ID();
  ELSE
    UPDATE Category c SET c.Name = Name, c.Description = Description, c.Note = Note, c.CategoryType = Category_Type,
      c.ParentCategoryId = NULLIF(Parent_Category_Id, 0), c.CategoryLevel = Category_Level, c.LargeImage = LargeImage,
      c.SmallImage = SmallImage, c.LinkImage = LinkImage, c.LinkHoverImage = LinkHoverImage,
      c.CategoryNameImage = CategoryNameImage, c.ModifiedBy = User_Id, c.ModifiedOn = NOW()
    WHERE c.Id = Id;
    SET Category_Id = Id;
  END IF;
END$$

CREATE PROCEDURE Test(IN CallType INT, IN Id VARCHAR(100))
BEGIN
  IF CallType = 1 THEN
    INSERT INTO Test (Id) VALUES (Id);
    SELECT COUNT(*) AS Stored FROM Test;
  ELSE
    SELECT t.Id, t.CreatedOn FROM Test t ORDER BY t.CreatedOn, t.Id;
  END IF;
END$$

CREATE PROCEDURE InsUpdProduct(IN Call_Type INT, IN Mode INT, IN Id BIGINT, IN Product_Name VARCHAR(100), IN Code VARCHAR(100),
  IN Description VARCHAR(200), IN Component VARCHAR(200), IN Meta_Title VARCHAR(100), IN Meta_Keyword VARCHAR(100),
  IN Meta_Description VARCHAR(100), IN Price DECIMAL(18,2), IN Cost_Price DECIMAL(18,2), IN Discount_Overwrite VARCHAR(2),
  IN Applicable_Discount DECIMAL(18,2), IN Discount_Stackable VARCHAR(2), IN Discount_Id BIGINT, IN CreatedBy_Id BIGINT,
  IN Diamond_Type VARCHAR(50), OUT Product_Id BIGINT, IN Applicable_Discount_Type CHAR(1), IN Carat_Weight VARCHAR(50),
  IN Cut INT, IN Color VARCHAR(50), IN Clarity INT, IN Symmetry INT, IN Polish INT, IN Fluorescence INT,
  IN Available_Discount VARCHAR(100), IN Handling_Instruction VARCHAR(250), IN Metal VARCHAR(250), IN Size VARCHAR(250),
  IN categoryId INT, IN Center_Carat_Weight VARCHAR(50), IN Center_Cut INT, IN Center_Color VARCHAR(50),
  IN Center_Clarity INT, IN Center_Symmetry INT, IN Center_Polish INT, IN Center_Fluorescence INT,
  IN Center_Diamond_Type VARCHAR(50), IN Center_Shape VARCHAR(200), IN Shape VARCHAR(200), IN Setting_Type VARCHAR(200),
  IN IsSideStone CHAR(1))
BEGIN
  IF Call_Type = 2 THEN
    INSERT INTO Product (Name, Code, Description, Component, MetaTitle, MetaKeyword, MetaDescription, Price, CostPrice,
      DiscountOverwrite, ApplicableDiscount, ApplicableDiscountType, DiscountStackable, DiscountId, DiamondType, CaratWeight,
      Cut, Color, Clarity, Symmetry, Polish, Fluorescence, AvailableDiscount, HandlingInstruction, Metal, Size,
      CenterCaratWeight, CenterCut, CenterColor, CenterClarity, CenterSymmetry, CenterPolish, CenterFluorescence,
      CenterDiamondType, CenterShape, Shape, SettingType, IsSideStone, CreatedBy)
    VALUES (Product_Name, Code, Description, Component, Meta_Title, Meta_Keyword, Meta_Description, Price, Cost_Price,
      Discount_Overwrite, Applicable_Discount, Applicable_Discount_Type, Discount_Stackable, Discount_Id, Diamond_Type, Carat_Weight,
      Cut, Color, Clarity, Symmetry, Polish, Fluorescence, Available_Discount, Handling_Instruction, Metal, Size,
      Center_Carat_Weight, Center_Cut, Center_Color, Center_Clarity, Center_Symmetry, Center_Polish, Center_Fluorescence,
      Center_Diamond_Type, Center_Shape, Shape, Setting_Type, IsSideStone, CreatedBy_Id);
    SET Product_Id = LAST_INSERT_ID();
    IF IFNULL(categoryId, 0) <> 0 THEN
      INSERT INTO ProductCategory (ProductId, CategoryId, CreatedBy) VALUES (Product_Id, categoryId, CreatedBy_Id);
    END IF;
  ELSE
    UPDATE Product p SET p.Name = Product_Name, p.Code = Code, p.Description = Description, p.Component = Component,
      p.MetaTitle = Meta_Title, p.MetaKeyword = Meta_Keyword, p.MetaDescription = Meta_Description, p.Price = Price,
      p.CostPrice = Cost_Price, p.DiscountOverwrite = Discount_Overwrite, p.ApplicableDiscount = Applicable_Discount,
      p.ApplicableDiscountType = Applicable_Discount_Type, p.DiscountStackable = Discount_Stackable, p.DiscountId = Discount_Id,
      p.DiamondType = Diamond_Type, p.CaratWeight = Carat_Weight, p.Cut = Cut, p.Color = Color, p.Clarity = Clarity,
      p.Symmetry = Symmetry, p.Polish = Polish, p.Fluorescence = Fluorescence, p.AvailableDiscount = Available_Discount,
      p.HandlingInstruction = Handling_Instruction, p.Metal = Metal, p.Size = Size, p.CenterCaratWeight = Center_Carat_Weight,
      p.CenterCut = Center_Cut, p.CenterColor = Center_Color, p.CenterClarity = Center_Clarity,
      p.CenterSymmetry = Center_Symmetry, p.CenterPolish = Center_Polish, p.CenterFluorescence = Center_Fluorescence,
      p.CenterDiamondType = Center_Diamond_Type, p.CenterShape = Center_Shape, p.Shape = Shape, p.SettingType = Setting_Type,
      p.IsSideStone = IsSideStone, p.ModifiedBy = CreatedBy_Id, p.ModifiedOn = NOW()
    WHERE p.Id = Id;
    SET Product_Id = Id;
  END IF;
END$$

CREATE PROCEDURE InsertUpdateProductCategory(IN Call_Type INT, IN Product_Id BIGINT, IN Category_Id BIGINT, IN User_Id BIGINT)
BEGIN
  INSERT INTO ProductCategory (ProductId, CategoryId, CreatedBy) VALUES (Product_Id, Category_Id, User_Id);
END$$

CREATE PROCEDURE FetchDetailProduct(IN ID BIGINT, IN screen VARCHAR(100))
BEGIN
  SELECT p.* FROM Product p WHERE p.Id = ID;
  SELECT pc.CategoryId, c.Name AS CategoryName FROM ProductCategory pc LEFT JOIN Category c ON c.Id = pc.CategoryId WHERE pc.ProductId = ID;
  SELECT i.Id, i.Name, i.IsPrimary, i.ImageType FROM ProductImage i WHERE i.ProductId = ID ORDER BY i.Id;
END$$

CREATE PROCEDURE CommonSelection(IN TblName VARCHAR(100), IN StrCondition VARCHAR(1000))
BEGIN
  SET @commonSelection = CONCAT('SELECT * FROM `', REPLACE(TblName, '`', ''), '`',
    IF(IFNULL(StrCondition, '') = '', '', CONCAT(' WHERE ', StrCondition)));
  PREPARE selection FROM @commonSelection;
  EXECUTE selection;
  DEALLOCATE PREPARE selection;
END$$

CREATE PROCEDURE FetchMetalSize(IN Call_Type INT, IN Product_Id BIGINT, IN screen VARCHAR(100))
BEGIN
  SELECT d.Id, d.ProductId, d.MetalId, m.Name AS Metal, d.SizeId, s.Name AS Size, d.LengthId, l.Name AS Length,
    d.Price, d.CostPrice, d.Quantity, d.ApplicableDiscount, d.ApplicableDiscountType, d.IsDefault, d.Description, d.HidePrice
  FROM ProductMetalSizeDetails d
  LEFT JOIN DiamondAttribute m ON m.Id = d.MetalId
  LEFT JOIN DiamondAttribute s ON s.Id = d.SizeId
  LEFT JOIN DiamondAttribute l ON l.Id = d.LengthId
  WHERE d.ProductId = Product_Id ORDER BY d.Id;
END$$

CREATE PROCEDURE InsertUpdateProductMetalSize(IN Call_Type INT, IN Id BIGINT, IN Current_Stock BIGINT, IN Minimum_Stock BIGINT,
  IN Minimum_Quantity_Action VARCHAR(100), IN Admin_Email VARCHAR(100), IN Visibility VARCHAR(100), IN Warranty CHAR(1),
  IN Warranty_Details VARCHAR(500), IN Price VARCHAR(1000), IN Cost_Price VARCHAR(1000), IN Current_Quantity VARCHAR(1000),
  IN Grid_Row_Count INT, IN Metal VARCHAR(1000), IN Size VARCHAR(1000), IN Length VARCHAR(1000),
  IN Applicable_Discount DECIMAL(18,2), IN Applicable_Discount_Type CHAR(1), IN `Default` VARCHAR(1000),
  IN Description VARCHAR(2000), IN HidePrice VARCHAR(1000))
BEGIN
  DECLARE i INT DEFAULT 1;
  UPDATE Product p SET p.CurrentStock = Current_Stock, p.MinimumStock = Minimum_Stock,
    p.MinimumQuantityAction = Minimum_Quantity_Action, p.AdminEmail = Admin_Email, p.Visibility = Visibility,
    p.Warranty = Warranty, p.WarrantyDetails = Warranty_Details, p.ModifiedOn = NOW()
  WHERE p.Id = Id;
  WHILE i <= Grid_Row_Count DO
    UPDATE ProductMetalSizeDetails d SET d.Price = ListItem(Price, i), d.CostPrice = ListItem(Cost_Price, i),
      d.Quantity = ListItem(Current_Quantity, i), d.ApplicableDiscount = Applicable_Discount,
      d.ApplicableDiscountType = Applicable_Discount_Type, d.IsDefault = ListItem(`Default`, i),
      d.Description = ListItem(Description, i), d.HidePrice = ListItem(HidePrice, i)
    WHERE d.ProductId = Id AND d.MetalId = ListItem(Metal, i) AND d.SizeId = ListItem(Size, i) AND d.LengthId = ListItem(Length, i);
    IF ROW_COUNT() = 0 THEN
      INSERT INTO ProductMetalSizeDetails (ProductId, MetalId, SizeId, LengthId, Price, CostPrice, Quantity,
        ApplicableDiscount, ApplicableDiscountType, IsDefault, Description, HidePrice)
      VALUES (Id, ListItem(Metal, i), ListItem(Size, i), ListItem(Length, i), ListItem(Price, i), ListItem(Cost_Price, i),
        ListItem(Current_Quantity, i), Applicable_Discount, Applicable_Discount_Type, ListItem(`Default`, i),
        ListItem(Description, i), ListItem(HidePrice, i));
    END IF;
    SET i = i + 1;
  END WHILE;
END$$

CREATE PROCEDURE InsertUpdateProductMetalDetail(IN Call_Type INT, IN Id BIGINT, IN Metal VARCHAR(500), IN Size VARCHAR(500),
  IN length VARCHAR(500), IN Row_Count INT)
BEGIN
  DECLARE i INT DEFAULT 1;
  WHILE i <= Row_Count DO
    IF NOT EXISTS (SELECT 1 FROM ProductMetalSizeDetails d WHERE d.ProductId = Id AND d.MetalId = ListItem(Metal, i)
        AND d.SizeId = ListItem(Size, i) AND d.LengthId = ListItem(length, i)) THEN
      INSERT INTO ProductMetalSizeDetails (ProductId, MetalId, SizeId, LengthId)
      VALUES (Id, ListItem(Metal, i), ListItem(Size, i), ListItem(length, i));
    END IF;
    SET i = i + 1;
  END WHILE;
END$$

CREATE PROCEDURE DeleteMetalSize(IN Call_Type INT, IN Product_Id BIGINT, IN Metal_Id BIGINT, IN Size_Id BIGINT, IN Length_Id BIGINT)
BEGIN
  IF Call_Type = 4 THEN
    DELETE d FROM ProductMetalSizeDetails d
    WHERE d.ProductId = Product_Id AND d.MetalId = Metal_Id AND d.SizeId = Size_Id AND d.LengthId = Length_Id;
  ELSE
    SELECT d.* FROM ProductMetalSizeDetails d
    WHERE d.ProductId = Product_Id AND d.MetalId = Metal_Id AND d.SizeId = Size_Id AND d.LengthId = Length_Id;
  END IF;
END$$

CREATE PROCEDURE UpdateMetalSize(IN Call_Type INT, IN Product_Id BIGINT, IN Metal_Id BIGINT, IN Size_Id BIGINT, IN Length_Id BIGINT,
  IN Old_Metal_Id BIGINT, IN Old_Size_Id BIGINT, IN Old_Length_Id BIGINT)
BEGIN
  UPDATE ProductMetalSizeDetails d SET d.MetalId = Metal_Id, d.SizeId = Size_Id, d.LengthId = Length_Id
  WHERE d.ProductId = Product_Id AND d.MetalId = Old_Metal_Id AND d.SizeId = Old_Size_Id AND d.LengthId = Old_Length_Id;
END$$

CREATE PROCEDURE InsUpdProductShipping(IN Call_Type INT, IN Id BIGINT, IN Shipping_Instruction VARCHAR(500))
BEGIN
  UPDATE Product p SET p.ShippingInstruction = Shipping_Instruction, p.ModifiedOn = NOW() WHERE p.Id = Id;
END$$

CREATE PROCEDURE InsUpdProductImage(IN Call_Type INT, IN Id BIGINT, IN Product_Id BIGINT, IN File_Name VARCHAR(100),
  IN IS_Primary VARCHAR(1), IN Image_Type VARCHAR(10))
BEGIN
  IF Call_Type = 2 THEN
    INSERT INTO ProductImage (ProductId, Name, IsPrimary, ImageType) VALUES (Product_Id, File_Name, IS_Primary, Image_Type);
  ELSE
    UPDATE ProductImage i SET i.ProductId = Product_Id, i.Name = File_Name, i.IsPrimary = IS_Primary, i.ImageType = Image_Type
    WHERE i.Id = Id;
  END IF;
END$$

DELIMITER ;
