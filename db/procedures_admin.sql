-- Admin stored procedures (customers, order status, attributes, discounts, roles, users, rights), in
-- MariaDB's dialect. Parameters keep the names the library sends; columns are qualified so that they
-- are not taken for parameters of the same name.
SET sql_mode = '';
DELIMITER $$

-- Customers are the users of role 1. Blank filters match all; 2, 3 and 6 answer 0 when there is no
-- such customer, else 1.
CREATE PROCEDURE sp_CustomerInfo(IN CallType INT, IN CustomerId VARCHAR(50), IN CustomerName VARCHAR(200),
  IN Email VARCHAR(100), IN LoginId VARCHAR(100), IN PhoneNo VARCHAR(100), IN ZipCode VARCHAR(50), IN Country VARCHAR(100),
  IN Status VARCHAR(10), IN OrderId VARCHAR(50), IN DateFrom VARCHAR(20), IN DateTo VARCHAR(20), IN OrderStatus VARCHAR(50),
  IN CategoryId VARCHAR(50), IN Title VARCHAR(10), IN FirstName VARCHAR(100), IN LastName VARCHAR(100),
  IN AddressLine1 VARCHAR(200), IN AddressLine2 VARCHAR(200), IN AddressLine3 VARCHAR(200), IN City VARCHAR(100),
  IN Postal VARCHAR(50), IN State VARCHAR(100), IN PrimaryPhone VARCHAR(100), IN SecondaryPhone VARCHAR(100),
  IN EmailAddress VARCHAR(100))
BEGIN
  DECLARE found INT DEFAULT (SELECT COUNT(*) FROM `User` u WHERE u.Id = CustomerId AND u.RoleId = 1);
  CASE CallType
    WHEN 1 THEN
      SELECT u.Id AS CustomerId, CONCAT_WS(' ', u.FirstName, u.LastName) AS CustomerName, u.EmailAddress, u.LoginId,
        u.PrimaryPhone, u.Postal, u.Country, IF(u.Status = 1, 'Active', 'Inactive') AS Status, u.CreatedOn
      FROM `User` u
      WHERE u.RoleId = 1
        AND (IFNULL(CustomerName, '') = '' OR CONCAT_WS(' ', u.FirstName, u.LastName) LIKE CONCAT('%', CustomerName, '%'))
        AND (IFNULL(Email, '') = '' OR u.EmailAddress LIKE CONCAT('%', Email, '%'))
        AND (IFNULL(LoginId, '') = '' OR u.LoginId LIKE CONCAT('%', LoginId, '%'))
        AND (IFNULL(PhoneNo, '') = '' OR u.PrimaryPhone LIKE CONCAT('%', PhoneNo, '%'))
        AND (IFNULL(ZipCode, '') = '' OR u.Postal = ZipCode)
        AND (IFNULL(Country, '') = '' OR u.Country = Country)
        AND (IFNULL(Status, '') = '' OR u.Status = Status)
      ORDER BY u.FirstName, u.LastName, u.Id;
    WHEN 2 THEN
      UPDATE `User` u SET u.Status = IF(u.Status = 1, 0, 1), u.ModifiedOn = NOW() WHERE u.Id = CustomerId AND u.RoleId = 1;
      SELECT found AS Result;
    WHEN 3 THEN
      DELETE u FROM `User` u WHERE u.Id = CustomerId AND u.RoleId = 1;
      SELECT found AS Result;
    WHEN 4 THEN
      SELECT o.Id, o.OrderNo, o.CreatedOn, o.OrderStatus, o.Total, o.Discount, o.Tax, o.TotalPrice
      FROM `Order` o
      WHERE o.UserId = CustomerId
        AND (IFNULL(OrderId, '') = '' OR o.OrderNo = OrderId OR o.Id = OrderId)
        AND (IFNULL(DateFrom, '') = '' OR o.CreatedOn >= STR_TO_DATE(DateFrom, '%m/%d/%Y'))
        AND (IFNULL(DateTo, '') = '' OR o.CreatedOn < STR_TO_DATE(DateTo, '%m/%d/%Y') + INTERVAL 1 DAY)
        AND (IFNULL(OrderStatus, '') = '' OR o.OrderStatus = OrderStatus)
        AND (IFNULL(CategoryId, '') = '' OR CategoryId = '0' OR EXISTS (SELECT 1 FROM OrderDetails d
          INNER JOIN ProductCategory pc ON pc.ProductId = d.ProductId WHERE d.OrderId = o.Id AND pc.CategoryId = CategoryId))
      ORDER BY o.CreatedOn DESC, o.Id DESC;
    WHEN 5 THEN
      SELECT u.Id, u.Title, u.FirstName, u.LastName, u.AddressLine1, u.AddressLine2, u.AddressLine3, u.City, u.State, u.Postal,
        u.Country, u.PrimaryPhone, u.SecondaryPhone, u.EmailAddress, u.LoginId
      FROM `User` u WHERE u.Id = CustomerId AND u.RoleId = 1;
      SELECT s.* FROM ShippingAddress s WHERE s.UserId = CustomerId ORDER BY s.Id DESC LIMIT 1;
    WHEN 6 THEN
      UPDATE `User` u SET u.Title = Title, u.FirstName = FirstName, u.LastName = LastName, u.AddressLine1 = AddressLine1,
        u.AddressLine2 = AddressLine2, u.AddressLine3 = AddressLine3, u.City = City, u.Postal = Postal, u.State = State,
        u.Country = Country, u.PrimaryPhone = PrimaryPhone, u.SecondaryPhone = SecondaryPhone, u.EmailAddress = EmailAddress,
        u.ModifiedOn = NOW()
      WHERE u.Id = CustomerId AND u.RoleId = 1;
      SELECT found AS Result;
    WHEN 7 THEN
      SELECT d.Id, d.OrderId, d.ProductId, p.Code, p.Name, d.AttributeId, d.Quantity, d.UnitPrice, d.TotalPrice, d.Discount
      FROM OrderDetails d LEFT JOIN Product p ON p.Id = d.ProductId
      WHERE d.OrderId = OrderId ORDER BY d.Id;
  END CASE;
END$$

CREATE PROCEDURE UpdOrderStatus(IN Call_Type INT, IN Id BIGINT, IN Status VARCHAR(50), IN `Date` VARCHAR(100),
  IN Description VARCHAR(500), IN UserId BIGINT, IN TransactionId VARCHAR(50))
BEGIN
  UPDATE `Order` o SET o.OrderStatus = Status, o.TransactionId = IFNULL(NULLIF(TransactionId, ''), o.TransactionId),
    o.ModifiedOn = NOW()
  WHERE o.Id = Id;
  INSERT INTO OrderStatusHistory (OrderId, Status, `Date`, Description, CreatedBy)
  VALUES (Id, Status, STR_TO_DATE(`Date`, '%m/%d/%Y'), Description, UserId);
END$$

CREATE PROCEDURE InsUpdAttribute(IN Call_Type INT, IN ID BIGINT, IN User_ID BIGINT, IN Name VARCHAR(100), IN Attribute_ID BIGINT)
BEGIN
  IF Call_Type = 2 THEN
    INSERT INTO DiamondAttribute (Name, AttributeId, CreatedBy) VALUES (Name, Attribute_ID, User_ID);
  ELSE
    UPDATE DiamondAttribute a SET a.Name = Name, a.AttributeId = Attribute_ID, a.ModifiedBy = User_ID, a.ModifiedOn = NOW()
    WHERE a.Id = ID;
  END IF;
END$$

CREATE PROCEDURE InsUpdDiscount(IN Call_Type BIGINT, IN Id BIGINT, IN UserId BIGINT, IN MinValue DOUBLE, IN `MaxValue` DOUBLE,
  IN Discount DOUBLE, IN DiscountType CHAR(1), IN Description VARCHAR(200))
BEGIN
  IF Call_Type = 2 THEN
    INSERT INTO Discount (Description, MinValue, `MaxValue`, Discount, DiscountType, IsActive, CreatedBy)
    VALUES (Description, MinValue, `MaxValue`, Discount, DiscountType, 'Y', UserId);
  ELSE
    UPDATE Discount d SET d.Description = Description, d.MinValue = MinValue, d.`MaxValue` = `MaxValue`, d.Discount = Discount,
      d.DiscountType = DiscountType, d.IsActive = 'Y', d.ModifiedBy = UserId, d.ModifiedOn = NOW()
    WHERE d.Id = Id;
  END IF;
END$$

CREATE PROCEDURE FetchRights(IN Call_Type BIGINT, IN User_Role_Id BIGINT, IN Rights_Type CHAR(1), IN Page VARCHAR(100))
BEGIN
  SELECT r.Id, r.UserRoleId, r.RightsId, ar.Name AS RightsName, ar.PageName, r.ActionId, a.Name AS ActionName, r.Type
  FROM UserActionRights r
  LEFT JOIN ActionRights ar ON ar.Id = r.RightsId
  LEFT JOIN Action a ON a.Id = r.ActionId
  WHERE r.UserRoleId = User_Role_Id AND r.Type = Rights_Type AND (IFNULL(Page, '') = '' OR ar.PageName = Page)
  ORDER BY r.Id;
END$$

CREATE PROCEDURE DeleteRights(IN Call_Type BIGINT, IN Role_Id BIGINT)
BEGIN
  DELETE r FROM UserActionRights r WHERE r.UserRoleId = Role_Id AND r.Type = IF(Call_Type = 0, 'R', 'U');
END$$

CREATE PROCEDURE InsUpdUserRoleRights(IN Call_Type BIGINT, IN User_Role_Id BIGINT, IN Rights_Id BIGINT, IN Action_Id BIGINT,
  IN Rights_Type CHAR(1), IN UserId BIGINT)
BEGIN
  -- 'A' closes a role's save: the role's users get copies of its 'R' rows in place of their 'U' rows.
  IF Rights_Type = 'A' THEN
    DELETE r FROM UserActionRights r INNER JOIN `User` u ON u.Id = r.UserRoleId WHERE u.RoleId = User_Role_Id AND r.Type = 'U';
    INSERT INTO UserActionRights (UserRoleId, RightsId, ActionId, Type, CreatedBy)
    SELECT u.Id, r.RightsId, r.ActionId, 'U', UserId
    FROM `User` u INNER JOIN UserActionRights r ON r.UserRoleId = User_Role_Id AND r.Type = 'R'
    WHERE u.RoleId = User_Role_Id;
  ELSE
    INSERT INTO UserActionRights (UserRoleId, RightsId, ActionId, Type, CreatedBy)
    VALUES (User_Role_Id, Rights_Id, Action_Id, Rights_Type, UserId);
  END IF;
END$$

CREATE PROCEDURE InsUpdUserRole(IN Id BIGINT, IN Call_Type INT, IN Name VARCHAR(100), IN Description VARCHAR(100), IN User_Id BIGINT)
BEGIN
  IF Call_Type = 2 THEN
    INSERT INTO UserRoles (Name, Description, Status, CreatedBy) VALUES (Name, Description, 1, User_Id);
  ELSE
    UPDATE UserRoles r SET r.Name = Name, r.Description = Description, r.ModifiedBy = User_Id, r.ModifiedOn = NOW()
    WHERE r.Id = Id;
  END IF;
END$$

CREATE PROCEDURE InsUpdUser(IN Id BIGINT, IN Call_Type INT, IN User_Title VARCHAR(10), IN First_Name VARCHAR(100),
  IN Last_Name VARCHAR(100), IN Login_Id VARCHAR(100), IN Password VARCHAR(100), IN Address_Line1 VARCHAR(100),
  IN Address_Line2 VARCHAR(100), IN Address_Line3 VARCHAR(100), IN City VARCHAR(100), IN Postal VARCHAR(100),
  IN Country VARCHAR(100), IN Primary_Phone VARCHAR(100), IN Primary_Extension VARCHAR(100), IN Secondary_Phone VARCHAR(100),
  IN Secondary_Extension VARCHAR(100), IN Email VARCHAR(100), IN RoleID INT, IN Status INT, IN Logged_In INT, IN Locked INT,
  IN Last_Login DATETIME, IN Logout_time DATETIME, IN User_Id BIGINT, IN State VARCHAR(100))
BEGIN
  IF Call_Type = 2 THEN
    INSERT INTO `User` (Title, FirstName, LastName, LoginId, Password, AddressLine1, AddressLine2, AddressLine3, City, Postal,
      Country, PrimaryPhone, PrimaryExtension, SecondaryPhone, SecondaryExtension, EmailAddress, RoleId, Status, LoggedIn,
      Locked, LastLogin, LogoutTime, CreatedBy, State)
    VALUES (User_Title, First_Name, Last_Name, Login_Id, Password, Address_Line1, Address_Line2, Address_Line3, City, Postal,
      Country, Primary_Phone, Primary_Extension, Secondary_Phone, Secondary_Extension, Email, RoleID, Status, Logged_In,
      Locked, Last_Login, Logout_time, User_Id, State);
  ELSE
    UPDATE `User` u SET u.Title = User_Title, u.FirstName = First_Name, u.LastName = Last_Name, u.LoginId = Login_Id,
      u.Password = Password, u.AddressLine1 = Address_Line1, u.AddressLine2 = Address_Line2, u.AddressLine3 = Address_Line3,
      u.City = City, u.Postal = Postal, u.Country = Country, u.PrimaryPhone = Primary_Phone,
      u.PrimaryExtension = Primary_Extension, u.SecondaryPhone = Secondary_Phone, u.SecondaryExtension = Secondary_Extension,
      u.EmailAddress = Email, u.RoleId = RoleID, u.Status = Status, u.LoggedIn = Logged_In, u.Locked = Locked,
      u.LastLogin = Last_Login, u.LogoutTime = Logout_time, u.ModifiedBy = User_Id, u.ModifiedOn = NOW(), u.State = State
    WHERE u.Id = Id;
  END IF;
END$$

DELIMITER ;
