-- Customer-site stored procedures (orders, stock, wishlist, checkout, feedback, enquiries, tracking,
-- call for price, login), in MariaDB's dialect. Parameters keep the names the library sends; columns
-- are qualified so that they are not taken for parameters of the same name.
SET sql_mode = '';
DELIMITER $$

CREATE PROCEDURE FetchPdtQtyForOrder(IN Ids VARCHAR(500))
BEGIN
  SELECT d.Id, d.Quantity FROM ProductMetalSizeDetails d WHERE FIND_IN_SET(d.Id, REPLACE(Ids, ' ', '')) > 0;
END$$

CREATE PROCEDURE InsUpdOrder(IN Call_Type INT, IN Id BIGINT, IN UserId BIGINT, IN TotalPrice DOUBLE,
  IN ShippingId BIGINT, IN CreditCardId BIGINT, OUT OrderNo VARCHAR(50), IN deliveryDate VARCHAR(50),
  IN Total DOUBLE, IN Discount DOUBLE, IN Tax DOUBLE)
BEGIN
  DECLARE newId BIGINT DEFAULT Id;
  IF Call_Type = 2 THEN
    INSERT INTO `Order` (UserId, Total, Discount, Tax, TotalPrice, ShippingId, CreditCardId, DeliveryDate, OrderStatus)
    VALUES (UserId, Total, Discount, Tax, TotalPrice, ShippingId, CreditCardId, STR_TO_DATE(deliveryDate, '%m/%d/%Y'), 'Pending');
    SET newId = LAST_INSERT_ID();
    UPDATE `Order` o SET o.OrderNo = CONCAT('RE', newId) WHERE o.Id = newId;
  ELSE
    UPDATE `Order` o SET o.UserId = UserId, o.Total = Total, o.Discount = Discount, o.Tax = Tax, o.TotalPrice = TotalPrice,
      o.ShippingId = ShippingId, o.CreditCardId = CreditCardId, o.DeliveryDate = STR_TO_DATE(deliveryDate, '%m/%d/%Y'),
      o.ModifiedOn = NOW()
    WHERE o.Id = Id;
  END IF;
  SET OrderNo = (SELECT o.OrderNo FROM `Order` o WHERE o.Id = newId);
END$$

CREATE PROCEDURE InsUpdOrderDetails(IN Call_Type INT, IN Id BIGINT, IN OrderId BIGINT, IN ProductId BIGINT,
  IN Quantity INT, IN UnitPrice DOUBLE, IN TotalPrice DOUBLE, IN RealPrice DOUBLE, IN Discount DOUBLE, IN AttributeId BIGINT)
BEGIN
  IF Call_Type = 2 THEN
    INSERT INTO OrderDetails (OrderId, ProductId, AttributeId, Quantity, UnitPrice, TotalPrice, RealPrice, Discount)
    VALUES (OrderId, ProductId, AttributeId, Quantity, UnitPrice, TotalPrice, RealPrice, Discount);
    UPDATE ProductMetalSizeDetails m SET m.Quantity = m.Quantity - Quantity WHERE m.Id = AttributeId;
  ELSE
    UPDATE OrderDetails d SET d.OrderId = OrderId, d.ProductId = ProductId, d.AttributeId = AttributeId, d.Quantity = Quantity,
      d.UnitPrice = UnitPrice, d.TotalPrice = TotalPrice, d.RealPrice = RealPrice, d.Discount = Discount
    WHERE d.Id = Id;
  END IF;
END$$

CREATE PROCEDURE InsDelCustWishList(IN Call_Type INT, IN Id BIGINT, IN UserId BIGINT, IN ProductId BIGINT, OUT AlreadyExists CHAR(1))
BEGIN
  SET AlreadyExists = 'N';
  IF Call_Type = 1 THEN
    DELETE w FROM CustWishList w WHERE w.Id = Id;
  ELSEIF EXISTS (SELECT 1 FROM CustWishList w WHERE w.UserId = UserId AND w.ProductId = ProductId) THEN
    SET AlreadyExists = 'Y';
  ELSE
    INSERT INTO CustWishList (UserId, ProductId) VALUES (UserId, ProductId);
  END IF;
END$$

CREATE PROCEDURE FetchWishList(IN UserId BIGINT)
BEGIN
  SELECT w.Id, w.ProductId, p.Code, p.Name, p.Price, w.CreatedOn
  FROM CustWishList w INNER JOIN Product p ON p.Id = w.ProductId
  WHERE w.UserId = UserId ORDER BY w.Id;
END$$

CREATE PROCEDURE CountWishList(IN UserId BIGINT)
BEGIN
  SELECT COUNT(*) AS WishListCount FROM CustWishList w WHERE w.UserId = UserId;
END$$

CREATE PROCEDURE InsUpdUser_ForUser(IN Call_Type INT, IN call_Mode INT, IN Id BIGINT, IN First_Name VARCHAR(100),
  IN Last_Name VARCHAR(100), IN Email VARCHAR(100), IN Password VARCHAR(20), IN Address_Line1 VARCHAR(200),
  IN Address_Line2 VARCHAR(200), IN City VARCHAR(100), IN Postal VARCHAR(50), IN State VARCHAR(100),
  IN Country VARCHAR(100), IN Primary_Phone VARCHAR(20), OUT UserId BIGINT, IN LoginId VARCHAR(100))
BEGIN
  IF Call_Type = 3 THEN
    UPDATE `User` u SET u.FirstName = First_Name, u.LastName = Last_Name, u.EmailAddress = Email,
      u.LoginId = IFNULL(NULLIF(LoginId, ''), u.LoginId),
      u.Password = IF(IFNULL(Password, '') = '', u.Password, Password), u.AddressLine1 = Address_Line1,
      u.AddressLine2 = Address_Line2, u.City = City, u.Postal = Postal, u.State = State, u.Country = Country,
      u.PrimaryPhone = Primary_Phone, u.ModifiedOn = NOW()
    WHERE u.Id = Id;
    SET UserId = Id;
  ELSE
    INSERT INTO `User` (FirstName, LastName, EmailAddress, LoginId, Password, AddressLine1, AddressLine2, City, Postal,
      State, Country, PrimaryPhone, RoleId, Status, IsGuest)
    VALUES (First_Name, Last_Name, Email, IFNULL(NULLIF(LoginId, ''), Email), Password, Address_Line1, Address_Line2, City,
      Postal, State, Country, Primary_Phone, 1, 1, IF(Call_Type = 4, 'Y', 'N'));
    SET UserId = LAST_INSERT_ID();
  END IF;
END$$

CREATE PROCEDURE InsUpdShippingAddress(IN Call_Type INT, IN Id BIGINT, IN First_Name VARCHAR(100), IN Last_Name VARCHAR(100),
  IN Address_Line1 VARCHAR(200), IN Address_Line2 VARCHAR(200), IN City VARCHAR(100), IN Postal VARCHAR(50),
  IN State VARCHAR(100), IN Country VARCHAR(100), IN UserId BIGINT, OUT ShippingId BIGINT, IN SameAsBillingAddress CHAR(10))
BEGIN
  IF Call_Type = 3 THEN
    UPDATE ShippingAddress s SET s.FirstName = First_Name, s.LastName = Last_Name, s.AddressLine1 = Address_Line1,
      s.AddressLine2 = Address_Line2, s.City = City, s.Postal = Postal, s.State = State, s.Country = Country,
      s.UserId = UserId, s.SameAsBillingAddress = SameAsBillingAddress, s.ModifiedOn = NOW()
    WHERE s.Id = Id;
    SET ShippingId = Id;
  ELSE
    INSERT INTO ShippingAddress (UserId, FirstName, LastName, AddressLine1, AddressLine2, City, Postal, State, Country, SameAsBillingAddress)
    VALUES (UserId, First_Name, Last_Name, Address_Line1, Address_Line2, City, Postal, State, Country, SameAsBillingAddress);
    SET ShippingId = LAST_INSERT_ID();
  END IF;
END$$

CREATE PROCEDURE InsUpdCreditCard(IN Call_Type INT, IN Id BIGINT, IN CardHolderName VARCHAR(100), IN CardType VARCHAR(100),
  IN CardNumber VARCHAR(200), IN ExpirationMonth VARCHAR(100), IN ExpirationYear VARCHAR(100), IN CVVCode VARCHAR(50),
  IN UserId BIGINT, OUT CreditCardId BIGINT)
BEGIN
  IF Call_Type = 3 THEN
    UPDATE CreditCard c SET c.CardHolderName = CardHolderName, c.CardType = CardType, c.CardNumber = CardNumber,
      c.ExpirationMonth = ExpirationMonth, c.ExpirationYear = ExpirationYear, c.CVVCode = CVVCode, c.UserId = UserId,
      c.ModifiedOn = NOW()
    WHERE c.Id = Id;
    SET CreditCardId = Id;
  ELSE
    INSERT INTO CreditCard (UserId, CardHolderName, CardType, CardNumber, ExpirationMonth, ExpirationYear, CVVCode)
    VALUES (UserId, CardHolderName, CardType, CardNumber, ExpirationMonth, ExpirationYear, CVVCode);
    SET CreditCardId = LAST_INSERT_ID();
  END IF;
END$$

CREATE PROCEDURE FetchBillingUserDetails(IN Id BIGINT, IN ShippingId BIGINT, IN crediCardId BIGINT)
BEGIN
  SELECT u.Id, u.FirstName, u.LastName, u.EmailAddress, u.PrimaryPhone, u.AddressLine1, u.AddressLine2, u.City,
    u.Postal, u.State, u.Country
  FROM `User` u WHERE u.Id = Id;
  SELECT s.* FROM ShippingAddress s WHERE s.Id = ShippingId;
  SELECT c.* FROM CreditCard c WHERE c.Id = crediCardId;
END$$

CREATE PROCEDURE InsUpdCustFeedback(IN Call_Type INT, IN Mode BIGINT, IN Id BIGINT, IN Rating VARCHAR(50),
  IN Heading VARCHAR(100), IN Feedback VARCHAR(500), IN UserId BIGINT, IN productId BIGINT, IN email VARCHAR(100),
  IN IsApproved VARCHAR(1))
BEGIN
  IF Call_Type = 2 AND Mode = 1 THEN
    INSERT INTO Enquiry (Name, Enquiry, Email) VALUES (Heading, Feedback, email);
  ELSEIF Call_Type = 2 THEN
    INSERT INTO CustomerFeedback (ProductId, Rating, Heading, Feedback, CreatedById, IsApproved)
    VALUES (productId, Rating, Heading, Feedback, UserId, 'N');
  ELSEIF Call_Type = 3 THEN
    UPDATE CustomerFeedback f SET f.IsApproved = IsApproved, f.ApprovalDate = NOW() WHERE f.Id = Id;
  END IF;
END$$

CREATE PROCEDURE InsertEnquiry(IN Call_Type INT, IN Name VARCHAR(100), IN Enquiry VARCHAR(1000), IN ContactNumber VARCHAR(100), IN Email VARCHAR(100))
BEGIN
  INSERT INTO Enquiry (Name, Enquiry, ContactNumber, Email) VALUES (Name, Enquiry, ContactNumber, Email);
END$$

CREATE PROCEDURE AuthOrderTrackDetails(IN OrderNo VARCHAR(100), IN Email VARCHAR(100))
BEGIN
  SELECT o.Id, o.OrderNo, o.OrderStatus, o.Total, o.Discount, o.Tax, o.TotalPrice, o.CreatedOn, o.DeliveryDate,
    u.FirstName, u.LastName, u.EmailAddress
  FROM `Order` o INNER JOIN `User` u ON u.Id = o.UserId
  WHERE o.OrderNo = OrderNo AND u.EmailAddress = Email;
END$$

CREATE PROCEDURE InsUpdCallForPrice(IN Call_Type INT, IN Id BIGINT, IN Product_Id BIGINT, IN Name VARCHAR(100),
  IN email VARCHAR(100), IN Comment VARCHAR(500), IN ReplyContent TEXT, IN USER_ID BIGINT)
BEGIN
  CASE Call_Type
    WHEN 2 THEN
      INSERT INTO CallForPrice (ProductId, Name, Email, Comment) VALUES (Product_Id, Name, email, Comment);
    WHEN 3 THEN
      UPDATE CallForPrice c SET c.ReplyContent = ReplyContent, c.RepliedBy = USER_ID, c.RepliedOn = NOW() WHERE c.Id = Id;
    WHEN 4 THEN
      SELECT c.Id, c.ProductId, p.Name AS ProductName, p.Code, c.Name, c.Email, c.Comment, c.ReplyContent, c.RepliedOn, c.CreatedOn
      FROM CallForPrice c LEFT JOIN Product p ON p.Id = c.ProductId ORDER BY c.CreatedOn DESC, c.Id DESC;
    WHEN 5 THEN
      SELECT c.Id, c.ProductId, p.Name AS ProductName, p.Code, c.Name, c.Email, c.Comment, c.ReplyContent, c.RepliedOn, c.CreatedOn
      FROM CallForPrice c LEFT JOIN Product p ON p.Id = c.ProductId WHERE c.Id = Id;
    WHEN 6 THEN
      SELECT m.Id, m.Name, m.Content FROM MailTemplate m WHERE m.Id = Id;
    WHEN 7 THEN
      UPDATE MailTemplate m SET m.Content = ReplyContent, m.ModifiedOn = NOW() WHERE m.Id = Id;
  END CASE;
END$$

CREATE PROCEDURE InsUpdLoggedInfo(IN Id BIGINT, IN Call_Type INT, IN Logged_In INT, IN Last_Login DATETIME)
BEGIN
  UPDATE `User` u SET u.LoggedIn = Logged_In, u.LastLogin = Last_Login WHERE u.Id = Id;
END$$

CREATE PROCEDURE FetchDetailUser(IN ID BIGINT)
BEGIN
  SELECT u.*, r.Name AS Role FROM `User` u LEFT JOIN UserRoles r ON r.Id = u.RoleId WHERE u.Id = ID;
END$$

DELIMITER ;
