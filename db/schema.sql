-- The shop's tables in MariaDB's dialect (the server runs with lower_case_table_names=1).
SET sql_mode = '';

CREATE TABLE UserRoles (
  Id INT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(100), Description VARCHAR(200), Status INT DEFAULT 1,
  CreatedBy BIGINT, CreatedOn DATETIME DEFAULT CURRENT_TIMESTAMP, ModifiedBy BIGINT, ModifiedOn DATETIME);

CREATE TABLE `User` (
  Id BIGINT AUTO_INCREMENT PRIMARY KEY, Title VARCHAR(10), FirstName VARCHAR(100), LastName VARCHAR(100),
  LoginId VARCHAR(100), Password VARCHAR(100), AddressLine1 VARCHAR(200), AddressLine2 VARCHAR(200),
  AddressLine3 VARCHAR(200), City VARCHAR(100), State VARCHAR(100), Postal VARCHAR(50), Country VARCHAR(100),
  PrimaryPhone VARCHAR(100), PrimaryExtension VARCHAR(100), SecondaryPhone VARCHAR(100), SecondaryExtension VARCHAR(100),
  EmailAddress VARCHAR(100), RoleId INT, Status INT DEFAULT 1, LoggedIn TINYINT(1) DEFAULT 0, Locked TINYINT(1) DEFAULT 0,
  BadTrial INT DEFAULT 0, LastLogin DATETIME, LogoutTime DATETIME, IsGuest CHAR(1) DEFAULT 'N',
  CreatedBy BIGINT, CreatedOn DATETIME DEFAULT CURRENT_TIMESTAMP, ModifiedBy BIGINT, ModifiedOn DATETIME);

CREATE TABLE `Order` (
  Id BIGINT AUTO_INCREMENT PRIMARY KEY, OrderNo VARCHAR(50), UserId BIGINT, Total DECIMAL(18,2), Discount DECIMAL(18,2),
  Tax DECIMAL(18,2), TotalPrice DECIMAL(18,2), ShippingId BIGINT, CreditCardId BIGINT, OrderStatus VARCHAR(50),
  TransactionId VARCHAR(50), DeliveryDate DATETIME, CreatedOn DATETIME DEFAULT CURRENT_TIMESTAMP, ModifiedOn DATETIME);

CREATE TABLE OrderDetails (
  Id BIGINT AUTO_INCREMENT PRIMARY KEY, OrderId BIGINT, ProductId BIGINT, AttributeId BIGINT, Quantity INT,
  UnitPrice DECIMAL(18,2), TotalPrice DECIMAL(18,2), RealPrice DECIMAL(18,2), Discount DECIMAL(18,2),
  CreatedOn DATETIME DEFAULT CURRENT_TIMESTAMP);

CREATE TABLE OrderStatusHistory (
  Id BIGINT AUTO_INCREMENT PRIMARY KEY, OrderId BIGINT, Status VARCHAR(50), `Date` DATETIME, Description VARCHAR(500),
  CreatedBy BIGINT, CreatedOn DATETIME DEFAULT CURRENT_TIMESTAMP);

CREATE TABLE Product (
  Id BIGINT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(100), Code VARCHAR(100), Description VARCHAR(200), Component VARCHAR(200),
  MetaTitle VARCHAR(100), MetaKeyword VARCHAR(100), MetaDescription VARCHAR(100), Price DECIMAL(18,2), CostPrice DECIMAL(18,2),
  DiscountOverwrite VARCHAR(2), ApplicableDiscount DECIMAL(18,2), ApplicableDiscountType CHAR(1), DiscountStackable VARCHAR(2),
  DiscountId BIGINT, DiamondType VARCHAR(50), CaratWeight VARCHAR(50), Cut INT, Color VARCHAR(50), Clarity INT, Symmetry INT,
  Polish INT, Fluorescence INT, AvailableDiscount VARCHAR(100), HandlingInstruction VARCHAR(250), Metal VARCHAR(250),
  Size VARCHAR(250), CenterCaratWeight VARCHAR(50), CenterCut INT, CenterColor VARCHAR(50), CenterClarity INT,
  CenterSymmetry INT, CenterPolish INT, CenterFluorescence INT, CenterDiamondType VARCHAR(50), CenterShape VARCHAR(200),
  Shape VARCHAR(200), SettingType VARCHAR(200), IsSideStone CHAR(1), CurrentStock BIGINT, MinimumStock BIGINT,
  MinimumQuantityAction VARCHAR(100), AdminEmail VARCHAR(100), Visibility VARCHAR(100), Warranty CHAR(1),
  WarrantyDetails VARCHAR(500), ShippingInstruction VARCHAR(500),
  CreatedBy BIGINT, CreatedOn DATETIME DEFAULT CURRENT_TIMESTAMP, ModifiedBy BIGINT, ModifiedOn DATETIME);

CREATE TABLE ProductImage (
  Id BIGINT AUTO_INCREMENT PRIMARY KEY, ProductId BIGINT, Name VARCHAR(100), IsPrimary VARCHAR(1), ImageType VARCHAR(10),
  CreatedOn DATETIME DEFAULT CURRENT_TIMESTAMP);

CREATE TABLE ProductCategory (
  Id BIGINT AUTO_INCREMENT PRIMARY KEY, ProductId BIGINT, CategoryId BIGINT, CreatedBy BIGINT,
  CreatedOn DATETIME DEFAULT CURRENT_TIMESTAMP);

CREATE TABLE ProductMetalSizeDetails (
  Id BIGINT AUTO_INCREMENT PRIMARY KEY, ProductId BIGINT, MetalId BIGINT, SizeId BIGINT, LengthId BIGINT,
  Price DECIMAL(18,2), CostPrice DECIMAL(18,2), Quantity INT, ApplicableDiscount DECIMAL(18,2),
  ApplicableDiscountType CHAR(1), IsDefault VARCHAR(10), Description VARCHAR(2000), HidePrice VARCHAR(10),
  CreatedOn DATETIME DEFAULT CURRENT_TIMESTAMP);

CREATE TABLE Category (
  Id BIGINT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(50), Description VARCHAR(500), Note VARCHAR(500),
  CategoryType VARCHAR(50), ParentCategoryId BIGINT, CategoryLevel VARCHAR(100), LargeImage VARCHAR(100),
  SmallImage VARCHAR(100), LinkImage VARCHAR(100), LinkHoverImage VARCHAR(100), CategoryNameImage VARCHAR(100),
  CreatedBy BIGINT, CreatedOn DATETIME DEFAULT CURRENT_TIMESTAMP, ModifiedBy BIGINT, ModifiedOn DATETIME);

CREATE TABLE CustomerFeedback (
  Id BIGINT AUTO_INCREMENT PRIMARY KEY, ProductId BIGINT, Rating VARCHAR(50), Heading VARCHAR(100), Feedback VARCHAR(500),
  CreatedById BIGINT, CreatedOn DATETIME DEFAULT CURRENT_TIMESTAMP, IsApproved CHAR(1) DEFAULT 'N', ApprovalDate DATETIME);

CREATE TABLE Enquiry (
  EnquiryID BIGINT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(100), Enquiry VARCHAR(1000), ContactNumber VARCHAR(100),
  Email VARCHAR(100), Dateposted DATETIME DEFAULT CURRENT_TIMESTAMP);

CREATE TABLE Discount (
  Id BIGINT AUTO_INCREMENT PRIMARY KEY, Description VARCHAR(200), MinValue DECIMAL(18,2), `MaxValue` DECIMAL(18,2),
  Discount DECIMAL(18,2), DiscountType CHAR(1), IsActive CHAR(1) DEFAULT 'Y',
  CreatedBy BIGINT, CreatedOn DATETIME DEFAULT CURRENT_TIMESTAMP, ModifiedBy BIGINT, ModifiedOn DATETIME);

CREATE TABLE Attribute (Id BIGINT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(100));

CREATE TABLE DiamondAttribute (
  Id BIGINT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(100), AttributeId BIGINT,
  CreatedBy BIGINT, CreatedOn DATETIME DEFAULT CURRENT_TIMESTAMP, ModifiedBy BIGINT, ModifiedOn DATETIME);

CREATE TABLE ActionRights (
  Id BIGINT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(100), ParentId BIGINT, PageName VARCHAR(100),
  RightCategory VARCHAR(50), IsActive INT DEFAULT 1);

CREATE TABLE Action (Id BIGINT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(100), IsActive INT DEFAULT 1);

CREATE TABLE UserActionRights (
  Id BIGINT AUTO_INCREMENT PRIMARY KEY, UserRoleId BIGINT, RightsId BIGINT, ActionId BIGINT, Type CHAR(1),
  CreatedBy BIGINT, CreatedOn DATETIME DEFAULT CURRENT_TIMESTAMP);

CREATE TABLE CustWishList (
  Id BIGINT AUTO_INCREMENT PRIMARY KEY, UserId BIGINT, ProductId BIGINT, CreatedOn DATETIME DEFAULT CURRENT_TIMESTAMP);

CREATE TABLE ShippingAddress (
  Id BIGINT AUTO_INCREMENT PRIMARY KEY, UserId BIGINT, FirstName VARCHAR(100), LastName VARCHAR(100),
  AddressLine1 VARCHAR(200), AddressLine2 VARCHAR(200), City VARCHAR(100), Postal VARCHAR(50), State VARCHAR(100),
  Country VARCHAR(100), SameAsBillingAddress CHAR(1), CreatedOn DATETIME DEFAULT CURRENT_TIMESTAMP, ModifiedOn DATETIME);

CREATE TABLE CreditCard (
  Id BIGINT AUTO_INCREMENT PRIMARY KEY, UserId BIGINT, CardHolderName VARCHAR(100), CardType VARCHAR(100),
  CardNumber VARCHAR(200), ExpirationMonth VARCHAR(100), ExpirationYear VARCHAR(100), CVVCode VARCHAR(50),
  CreatedOn DATETIME DEFAULT CURRENT_TIMESTAMP, ModifiedOn DATETIME);

CREATE TABLE CallForPrice (
  Id BIGINT AUTO_INCREMENT PRIMARY KEY, ProductId BIGINT, Name VARCHAR(100), Email VARCHAR(100), Comment VARCHAR(500),
  ReplyContent TEXT, RepliedBy BIGINT, RepliedOn DATETIME, CreatedOn DATETIME DEFAULT CURRENT_TIMESTAMP);

CREATE TABLE MailTemplate (Id BIGINT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(100), Content TEXT, ModifiedOn DATETIME);

CREATE TABLE Test (Id VARCHAR(100), CreatedOn DATETIME DEFAULT CURRENT_TIMESTAMP);

-- The roles the code names by id (admin users are those of roles 1000 and 1026), and the customers' role.
INSERT INTO UserRoles (Id, Name, Description, Status) VALUES
  (1, 'Customer', 'Shop customers', 1), (1000, 'Administrator', 'Full access', 1), (1026, 'Manager', 'Shop manager', 1);

-- The product attributes (the diamond attributes and the variants' metal, size and length), the actions
-- and one right per admin area, which the admin screens list and nothing in the library writes.
INSERT INTO Attribute (Name) VALUES ('DiamondType'), ('Cut'), ('Color'), ('Clarity'), ('Symmetry'), ('Polish'),
  ('Fluorescence'), ('Metal'), ('Size'), ('Length');
INSERT INTO Action (Name, IsActive) VALUES ('View', 1), ('Add', 1), ('Edit', 1), ('Delete', 1);
INSERT INTO ActionRights (Name, RightCategory, IsActive) VALUES ('Catalogue', 'Admin', 1), ('Sales', 'Admin', 1),
  ('Customers', 'Admin', 1), ('Feedback', 'Admin', 1), ('Reports', 'Admin', 1), ('User management', 'Admin', 1),
  ('Masters', 'Admin', 1);

-- The call-for-price reply template that the mail configuration screen edits.
INSERT INTO MailTemplate (Id, Name, Content) VALUES (1, 'Call for price reply', 'Dear customer, the price of the product is ...');
