-- The MercadoLibre database for MariaDB 10.11: tables, the stored procedures the site and the
-- .asmx call (Site/DataAccessLogic/DBUtility.cs binds their parameters by name),
-- and the seed. scripts/db-setup.sh loads it into an empty database `mercadolibre`.

CREATE TABLE Users (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    UserName VARCHAR(100) NOT NULL UNIQUE,
    Password VARCHAR(100) NOT NULL
);

CREATE TABLE SystemFlag (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    SystemFlagName VARCHAR(100) NOT NULL,
    Title VARCHAR(200) NOT NULL DEFAULT '',
    FlagGroupID INT NOT NULL DEFAULT 1,
    Value LONGTEXT NOT NULL DEFAULT '',
    DefaultValue LONGTEXT NOT NULL DEFAULT '',
    DisplayOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    IsDelete TINYINT(1) NOT NULL DEFAULT 0,
    CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    ModifiedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- The imported categories: a tree of three levels at most.
CREATE TABLE Category (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    CategoryCode VARCHAR(50) NOT NULL UNIQUE,
    CategoryName VARCHAR(255) NOT NULL,
    ParentCategoryID INT NULL,
    Permalink VARCHAR(1000) NULL,
    XTimes SMALLINT NULL,
    CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    ModifiedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    FOREIGN KEY (ParentCategoryID) REFERENCES Category (ID)
);

-- ID is the seller's MercadoLibre id. WaitsForCrawl: seen by a crawl, not yet handed to the seller crawl.
CREATE TABLE Seller (
    ID BIGINT PRIMARY KEY,
    SellerName VARCHAR(255) NULL,
    NickName VARCHAR(255) NULL,
    AddressLine VARCHAR(500) NULL,
    ZipCode VARCHAR(50) NULL,
    Latitude VARCHAR(50) NULL,
    Longitude VARCHAR(50) NULL,
    Comment TEXT NULL,
    Status VARCHAR(50) NULL,
    WaitsForCrawl TINYINT(1) NOT NULL DEFAULT 1,
    CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    ModifiedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- WaitsForCrawl: found by the category crawl, not yet handed to the item crawl.
CREATE TABLE Product (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    ProductCode VARCHAR(50) NOT NULL UNIQUE,
    ParentProductCode VARCHAR(50) NULL,
    CategoryID INT NULL,
    SellerID BIGINT NULL,
    ProductName VARCHAR(500) NULL,
    Price DECIMAL(18,2) NULL,
    BuyingMode VARCHAR(50) NULL,
    PermaLink VARCHAR(1000) NULL,
    StateName VARCHAR(255) NULL,
    CityName VARCHAR(255) NULL,
    Status VARCHAR(50) NULL,
    WaitsForCrawl TINYINT(1) NOT NULL DEFAULT 1,
    CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    ModifiedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    FOREIGN KEY (CategoryID) REFERENCES Category (ID),
    FOREIGN KEY (SellerID) REFERENCES Seller (ID)
);

-- The sold quantity the crawls recorded, the last one of each week. Weeks as the report page counts
-- them: they start on Monday and week 1 holds 1 January.
CREATE TABLE ProductSale (
    ProductID INT NOT NULL,
    SaleYear SMALLINT NOT NULL,
    SaleWeek TINYINT NOT NULL,
    SoldQuantity INT NOT NULL,
    RecordedDate DATETIME NOT NULL,
    PRIMARY KEY (ProductID, SaleYear, SaleWeek),
    FOREIGN KEY (ProductID) REFERENCES Product (ID)
);

-- The report's row source: one row per product and recorded week.
-- CategoryLevel0/1/2: the category at that depth of the product's category path (its own below that).
CREATE VIEW ReportSource AS
SELECT p.ProductCode, p.ProductName, p.PermaLink AS ProductPermaLink, p.Price, p.BuyingMode, p.Status,
       p.StateName, p.CityName, p.SellerID, s.SellerName, s.NickName,
       p.CategoryID, c.CategoryCode, c.CategoryName, c.Permalink AS CategoryPermalink,
       COALESCE(g.CategoryName, m.CategoryName, c.CategoryName) AS CategoryLevel0,
       IF(g.ID IS NULL, c.CategoryName, m.CategoryName) AS CategoryLevel1,
       c.CategoryName AS CategoryLevel2,
       ps.SaleYear, ps.SaleWeek, ps.SoldQuantity
FROM ProductSale ps
JOIN Product p ON p.ID = ps.ProductID
LEFT JOIN Seller s ON s.ID = p.SellerID
LEFT JOIN Category c ON c.ID = p.CategoryID
LEFT JOIN Category m ON m.ID = c.ParentCategoryID
LEFT JOIN Category g ON g.ID = m.ParentCategoryID;

DELIMITER //

-- ExtractValue leaves entities as they are; this decodes the five XML ones.
CREATE FUNCTION XmlValue(Xml LONGTEXT, Path VARCHAR(255)) RETURNS LONGTEXT DETERMINISTIC
RETURN REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(ExtractValue(Xml, Path),
    '&lt;', '<'), '&gt;', '>'), '&quot;', '"'), '&apos;', ''''), '&amp;', '&')//

CREATE FUNCTION ToPrice(Value VARCHAR(100)) RETURNS DECIMAL(18,2) DETERMINISTIC
RETURN IF(Value REGEXP '^[0-9]+([.,][0-9]+)?$', CAST(REPLACE(Value, ',', '.') AS DECIMAL(18,2)), NULL)//

CREATE PROCEDURE RecordSoldQuantity(IN _ProductCode VARCHAR(50), IN _SoldQuantity INT)
INSERT INTO ProductSale (ProductID, SaleYear, SaleWeek, SoldQuantity, RecordedDate)
SELECT ID, YEAR(CURDATE()), FLOOR((DAYOFYEAR(CURDATE()) + WEEKDAY(MAKEDATE(YEAR(CURDATE()), 1)) - 1) / 7) + 1,
       _SoldQuantity, NOW()
FROM Product WHERE ProductCode = _ProductCode
ON DUPLICATE KEY UPDATE SoldQuantity = VALUES(SoldQuantity), RecordedDate = VALUES(RecordedDate)//

-- Login and settings ------------------------------------------------------------------------------

CREATE PROCEDURE VALIDATE_USER(IN _UserName TEXT, IN _Password TEXT, OUT Result TINYINT)
SET Result = EXISTS (SELECT 1 FROM Users WHERE UserName = _UserName AND BINARY Password = BINARY _Password)//

CREATE PROCEDURE GET_LOGIN_DETAILS(IN _UserName TEXT)
SELECT UserName, Password FROM Users WHERE UserName = _UserName//

CREATE PROCEDURE UPDATE_USER_NAME(IN _UserName TEXT, IN _CurrentUserName TEXT)
UPDATE Users SET UserName = _UserName WHERE UserName = _CurrentUserName//

CREATE PROCEDURE UPDATE_USER_PASSWORD(IN _Password TEXT, IN _CurrentUserName TEXT)
UPDATE Users SET Password = _Password WHERE UserName = _CurrentUserName//

-- System flags ------------------------------------------------------------------------------------

CREATE PROCEDURE GetSystemFlags()
SELECT ID, SystemFlagName, Title, FlagGroupID, Value, DefaultValue, DisplayOrder, IsActive, IsDelete,
       CreatedDate, ModifiedDate
FROM SystemFlag WHERE IsDelete = 0 ORDER BY DisplayOrder, ID//

CREATE PROCEDURE UpdateSystemFlag(IN _ID INT, IN _SystemFlagName VARCHAR(100), IN _Title VARCHAR(200),
    IN _FlagGroupID INT, IN _Value LONGTEXT, IN _DefaultValue LONGTEXT, IN _DisplayOrder INT,
    IN _IsActive TINYINT, IN _IsDelete TINYINT)
UPDATE SystemFlag
SET SystemFlagName = _SystemFlagName, Title = _Title, FlagGroupID = _FlagGroupID, Value = _Value,
    DefaultValue = _DefaultValue, DisplayOrder = _DisplayOrder, IsActive = _IsActive, IsDelete = _IsDelete,
    ModifiedDate = NOW()
WHERE ID = _ID//

-- Categories --------------------------------------------------------------------------------------

-- xmlDoc: <VendorParts><Part><CategoryCode/><CategoryName/><ParentCategoryCode/><XTimes/></Part>...
-- (CsvToXml.GetXml of the uploaded CSV). Stores each Part, returns the rejected ones with the reason.
CREATE PROCEDURE Import_category_Data(IN xmlDoc LONGTEXT)
BEGIN
    DECLARE i INT DEFAULT 1;
    DECLARE n INT DEFAULT ExtractValue(xmlDoc, 'count(/VendorParts/Part)');
    DECLARE vPart VARCHAR(100);
    DECLARE vCode, vName, vParentCode, vXTimes, vReason VARCHAR(500);
    DECLARE vParentID, vParentDepth INT;
    DROP TEMPORARY TABLE IF EXISTS RejectedCategory;
    CREATE TEMPORARY TABLE RejectedCategory (CategoryCode VARCHAR(500), CategoryName VARCHAR(500),
        ParentCategoryCode VARCHAR(500), XTimes VARCHAR(500), Reason VARCHAR(100));
    WHILE i <= n DO
        SET vPart = CONCAT('/VendorParts/Part[', i, ']/');
        SET vCode = TRIM(XmlValue(xmlDoc, CONCAT(vPart, 'CategoryCode')));
        SET vName = TRIM(XmlValue(xmlDoc, CONCAT(vPart, 'CategoryName')));
        SET vParentCode = TRIM(XmlValue(xmlDoc, CONCAT(vPart, 'ParentCategoryCode')));
        SET vXTimes = TRIM(XmlValue(xmlDoc, CONCAT(vPart, 'XTimes')));
        SET vParentID = (SELECT ID FROM Category WHERE CategoryCode = vParentCode);
        SET vParentDepth = (SELECT (c.ParentCategoryID IS NOT NULL) + (m.ParentCategoryID IS NOT NULL)
                            FROM Category c LEFT JOIN Category m ON m.ID = c.ParentCategoryID WHERE c.ID = vParentID);
        SET vReason = CASE
            WHEN vCode = '' THEN 'Category code is missing'
            WHEN vName = '' THEN 'Category name is missing'
            WHEN vParentCode <> '' AND vParentID IS NULL THEN 'Parent category not found'
            WHEN vParentCode = vCode THEN 'Category is its own parent'
            WHEN vParentDepth >= 2 THEN 'Categories go three levels deep only'
            WHEN vXTimes NOT REGEXP '^[0-9]{0,4}$' THEN 'XTimes is not a whole number'
        END;
        IF vReason IS NULL THEN
            INSERT INTO Category (CategoryCode, CategoryName, ParentCategoryID, XTimes)
            VALUES (vCode, vName, vParentID, NULLIF(vXTimes, ''))
            ON DUPLICATE KEY UPDATE CategoryName = VALUES(CategoryName), ParentCategoryID = VALUES(ParentCategoryID),
                XTimes = VALUES(XTimes), ModifiedDate = NOW();
        ELSE
            INSERT INTO RejectedCategory VALUES (vCode, vName, vParentCode, vXTimes, vReason);
        END IF;
        SET i = i + 1;
    END WHILE;
    SELECT * FROM RejectedCategory;
    DROP TEMPORARY TABLE RejectedCategory;
END//

CREATE PROCEDURE UPDATE_PERMALINK_OF_CATEGORY_BY_CATEGORY_CODE(IN _CategoryCode TEXT, IN _Permalink TEXT)
UPDATE Category SET Permalink = _Permalink, ModifiedDate = NOW() WHERE CategoryCode = _CategoryCode//

CREATE PROCEDURE GET_CATEGORY_DETAILS_OF_IMPORT_CATEGORY()
SELECT c.ID, c.CategoryCode, c.CategoryName, m.CategoryCode AS ParentCategoryCode,
       m.CategoryName AS ParentCategoryName, c.XTimes, c.Permalink, c.CreatedDate, c.ModifiedDate
FROM Category c LEFT JOIN Category m ON m.ID = c.ParentCategoryID
ORDER BY c.ID//

CREATE PROCEDURE GET_CATEGORY_DETAILS()
SELECT ID, ParentCategoryID, CategoryName FROM Category ORDER BY CategoryName//

CREATE PROCEDURE GetCategoryData()
SELECT c.ID, c.CategoryCode, c.CategoryName, c.ParentCategoryID, m.CategoryName AS ParentCategoryName,
       c.Permalink AS CategoryURL, c.XTimes, c.CreatedDate, c.ModifiedDate
FROM Category c LEFT JOIN Category m ON m.ID = c.ParentCategoryID
ORDER BY c.ID//

CREATE PROCEDURE CheckCategoryExistsByCategoryCode(IN _CategoryCode VARCHAR(50), OUT Result TINYINT)
SET Result = EXISTS (SELECT 1 FROM Category WHERE CategoryCode = _CategoryCode)//

-- Crawl results -----------------------------------------------------------------------------------

-- xmldata: <ProductDetail><PGI><PC/><PN/><P/><SQ/><BM/><PL/><SN/><CN/><SID/><CID/></PGI>... from the
-- category crawl (SN state, CN city, CID the crawled category code). Stores the products, records
-- their sold quantity, puts them and their sellers in line for the item and seller crawls.
-- Returns the rejected rows.
CREATE PROCEDURE AddProductDetails(IN xmldata LONGTEXT)
BEGIN
    DECLARE i INT DEFAULT 1;
    DECLARE n INT DEFAULT ExtractValue(xmldata, 'count(/ProductDetail/PGI)');
    DECLARE vRow VARCHAR(100);
    DECLARE vCode, vPrice, vSold, vSeller, vCategoryCode, vReason VARCHAR(500);
    DECLARE vCategoryID INT;
    DROP TEMPORARY TABLE IF EXISTS RejectedProduct;
    CREATE TEMPORARY TABLE RejectedProduct (ProductCode VARCHAR(500), CategoryCode VARCHAR(500), Reason VARCHAR(100));
    WHILE i <= n DO
        SET vRow = CONCAT('/ProductDetail/PGI[', i, ']/');
        SET vCode = XmlValue(xmldata, CONCAT(vRow, 'PC'));
        SET vPrice = XmlValue(xmldata, CONCAT(vRow, 'P'));
        SET vSold = XmlValue(xmldata, CONCAT(vRow, 'SQ'));
        SET vSeller = XmlValue(xmldata, CONCAT(vRow, 'SID'));
        SET vCategoryCode = XmlValue(xmldata, CONCAT(vRow, 'CID'));
        SET vCategoryID = (SELECT ID FROM Category WHERE CategoryCode = vCategoryCode);
        SET vReason = CASE
            WHEN vCode = '' THEN 'Product code is missing'
            WHEN vCategoryID IS NULL THEN 'Category not found'
            WHEN vSold NOT REGEXP '^[0-9]{0,9}$' THEN 'Sold quantity is not a whole number'
            WHEN vPrice <> '' AND ToPrice(vPrice) IS NULL THEN 'Price is not a number'
            WHEN vSeller NOT REGEXP '^[0-9]{0,18}$' THEN 'Seller id is not a number'
        END;
        IF vReason IS NULL THEN
            IF vSeller <> '' THEN
                INSERT INTO Seller (ID) VALUES (vSeller)
                ON DUPLICATE KEY UPDATE WaitsForCrawl = 1, ModifiedDate = NOW();
            END IF;
            INSERT INTO Product (ProductCode, CategoryID, SellerID, ProductName, Price, BuyingMode, PermaLink,
                StateName, CityName)
            VALUES (vCode, vCategoryID, NULLIF(vSeller, ''), XmlValue(xmldata, CONCAT(vRow, 'PN')), ToPrice(vPrice),
                NULLIF(XmlValue(xmldata, CONCAT(vRow, 'BM')), ''), NULLIF(XmlValue(xmldata, CONCAT(vRow, 'PL')), ''),
                NULLIF(XmlValue(xmldata, CONCAT(vRow, 'SN')), ''), NULLIF(XmlValue(xmldata, CONCAT(vRow, 'CN')), ''))
            ON DUPLICATE KEY UPDATE CategoryID = VALUES(CategoryID), SellerID = COALESCE(VALUES(SellerID), SellerID),
                ProductName = VALUES(ProductName), Price = VALUES(Price), BuyingMode = VALUES(BuyingMode),
                PermaLink = VALUES(PermaLink), StateName = VALUES(StateName), CityName = VALUES(CityName),
                WaitsForCrawl = 1, ModifiedDate = NOW();
            IF vSold <> '' THEN
                CALL RecordSoldQuantity(vCode, vSold);
            END IF;
        ELSE
            INSERT INTO RejectedProduct VALUES (vCode, vCategoryCode, vReason);
        END IF;
        SET i = i + 1;
    END WHILE;
    SELECT * FROM RejectedProduct;
    DROP TEMPORARY TABLE RejectedProduct;
END//

-- xmldata: <ProductDetail><Product><ProductCode/><ParentProductID/><CategoryID/><SellerID/><ProductName/>
-- <BuyingMode/><Price/><SoldQuantity/><PermaLink/><Status/></Product>... from the item crawl
-- (CategoryID is a category code, ParentProductID "-1" for none). Result = 1 when every row was stored.
CREATE PROCEDURE SYNC_ITEM_DETAILS(IN xmldata LONGTEXT, OUT Result TINYINT)
BEGIN
    DECLARE i INT DEFAULT 1;
    DECLARE n INT DEFAULT ExtractValue(xmldata, 'count(/ProductDetail/Product)');
    DECLARE vRow VARCHAR(100);
    DECLARE vCode, vParent, vSeller, vSold VARCHAR(500);
    SET Result = n > 0;
    WHILE i <= n DO
        SET vRow = CONCAT('/ProductDetail/Product[', i, ']/');
        SET vCode = XmlValue(xmldata, CONCAT(vRow, 'ProductCode'));
        SET vParent = XmlValue(xmldata, CONCAT(vRow, 'ParentProductID'));
        SET vSeller = XmlValue(xmldata, CONCAT(vRow, 'SellerID'));
        SET vSold = XmlValue(xmldata, CONCAT(vRow, 'SoldQuantity'));
        IF vCode = '' OR vSeller NOT REGEXP '^[0-9]{0,18}$' OR vSold NOT REGEXP '^[0-9]{0,9}$' THEN
            SET Result = 0;
        ELSE
            IF vSeller <> '' THEN
                INSERT IGNORE INTO Seller (ID) VALUES (vSeller);
            END IF;
            INSERT INTO Product (ProductCode, ParentProductCode, CategoryID, SellerID, ProductName, Price, BuyingMode,
                PermaLink, Status, WaitsForCrawl)
            VALUES (vCode, IF(vParent IN ('', '-1'), NULL, vParent),
                (SELECT ID FROM Category WHERE CategoryCode = XmlValue(xmldata, CONCAT(vRow, 'CategoryID'))),
                NULLIF(vSeller, ''), XmlValue(xmldata, CONCAT(vRow, 'ProductName')),
                ToPrice(XmlValue(xmldata, CONCAT(vRow, 'Price'))), NULLIF(XmlValue(xmldata, CONCAT(vRow, 'BuyingMode')), ''),
                NULLIF(XmlValue(xmldata, CONCAT(vRow, 'PermaLink')), ''), NULLIF(XmlValue(xmldata, CONCAT(vRow, 'Status')), ''), 0)
            ON DUPLICATE KEY UPDATE ParentProductCode = VALUES(ParentProductCode),
                CategoryID = COALESCE(CategoryID, VALUES(CategoryID)), SellerID = COALESCE(VALUES(SellerID), SellerID),
                ProductName = VALUES(ProductName), Price = VALUES(Price), BuyingMode = VALUES(BuyingMode),
                PermaLink = VALUES(PermaLink), Status = VALUES(Status), WaitsForCrawl = 0, ModifiedDate = NOW();
            IF vSold <> '' THEN
                CALL RecordSoldQuantity(vCode, vSold);
            END IF;
        END IF;
        SET i = i + 1;
    END WHILE;
END//

-- xmldata: <SellerDetail><Seller><id/><SellerName/><NickName/><address_line/><zip_code/><latitude/>
-- <longitude/><comment/><Status/></Seller></SellerDetail> from the seller crawl. Result = 1 when stored.
CREATE PROCEDURE SYNC_SellerDetails(IN xmldata LONGTEXT, OUT Result TINYINT)
BEGIN
    DECLARE i INT DEFAULT 1;
    DECLARE n INT DEFAULT ExtractValue(xmldata, 'count(/SellerDetail/Seller)');
    DECLARE vRow VARCHAR(100);
    DECLARE vID VARCHAR(500);
    SET Result = n > 0;
    WHILE i <= n DO
        SET vRow = CONCAT('/SellerDetail/Seller[', i, ']/');
        SET vID = XmlValue(xmldata, CONCAT(vRow, 'id'));
        IF vID NOT REGEXP '^[0-9]{1,18}$' THEN
            SET Result = 0;
        ELSE
            INSERT INTO Seller (ID, SellerName, NickName, AddressLine, ZipCode, Latitude, Longitude, Comment, Status,
                WaitsForCrawl)
            VALUES (vID, NULLIF(XmlValue(xmldata, CONCAT(vRow, 'SellerName')), ''),
                NULLIF(XmlValue(xmldata, CONCAT(vRow, 'NickName')), ''), NULLIF(XmlValue(xmldata, CONCAT(vRow, 'address_line')), ''),
                NULLIF(XmlValue(xmldata, CONCAT(vRow, 'zip_code')), ''), NULLIF(XmlValue(xmldata, CONCAT(vRow, 'latitude')), ''),
                NULLIF(XmlValue(xmldata, CONCAT(vRow, 'longitude')), ''), NULLIF(XmlValue(xmldata, CONCAT(vRow, 'comment')), ''),
                NULLIF(XmlValue(xmldata, CONCAT(vRow, 'Status')), ''), 0)
            ON DUPLICATE KEY UPDATE SellerName = VALUES(SellerName), NickName = VALUES(NickName),
                AddressLine = VALUES(AddressLine), ZipCode = VALUES(ZipCode), Latitude = VALUES(Latitude),
                Longitude = VALUES(Longitude), Comment = VALUES(Comment), Status = VALUES(Status), WaitsForCrawl = 0,
                ModifiedDate = NOW();
        END IF;
        SET i = i + 1;
    END WHILE;
END//

-- The item crawl's work list: skips StartIndex waiting products, hands out the next EndIndex of them
-- (they stop waiting), so the crawl ends once a page comes back empty.
CREATE PROCEDURE GetProductCodes(IN StartIndex INT, IN EndIndex INT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS ProductPage;
    CREATE TEMPORARY TABLE ProductPage
        SELECT ID, ProductCode FROM Product WHERE WaitsForCrawl = 1 ORDER BY ID LIMIT StartIndex, EndIndex;
    UPDATE Product SET WaitsForCrawl = 0 WHERE ID IN (SELECT ID FROM ProductPage);
    SELECT ProductCode FROM ProductPage ORDER BY ID;
    DROP TEMPORARY TABLE ProductPage;
END//

-- The seller crawl's work list, as GetProductCodes.
CREATE PROCEDURE GetSellerCodes(IN StartIndex INT, IN EndIndex INT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS SellerPage;
    CREATE TEMPORARY TABLE SellerPage
        SELECT ID FROM Seller WHERE WaitsForCrawl = 1 ORDER BY ID LIMIT StartIndex, EndIndex;
    UPDATE Seller SET WaitsForCrawl = 0 WHERE ID IN (SELECT ID FROM SellerPage);
    SELECT ID FROM SellerPage ORDER BY ID;
    DROP TEMPORARY TABLE SellerPage;
END//

CREATE PROCEDURE CheckProductExistsByProductCode(IN _ProductCode VARCHAR(50), OUT Result TINYINT)
SET Result = EXISTS (SELECT 1 FROM Product WHERE ProductCode = _ProductCode)//

CREATE PROCEDURE CheckNewItemFound(OUT Result TINYINT)
SET Result = EXISTS (SELECT 1 FROM Product WHERE WaitsForCrawl = 1)//

CREATE PROCEDURE CheckNewSellerFound(OUT Result TINYINT)
SET Result = EXISTS (SELECT 1 FROM Seller WHERE WaitsForCrawl = 1)//

-- Report ------------------------------------------------------------------------------------------

-- ColumnList: ReportSource columns joined by ","; a "0"/"1"/"2" in it (= CategoryDepth) stands for
-- CategoryLevel0/1/2. WeekList: "W_YYYY" tokens. WhereClause: " and ..." fragments on ReportSource.
-- StartIndex/EndIndex: rows to skip / rows to return ("" = all). Returns the rows (the columns, then
-- one column per week with the sold quantity recorded in it) and one row Total (the row count).
CREATE PROCEDURE GET_WEEKLY_REPORT(IN ColumnList TEXT, IN WeekList TEXT, IN CategoryDepth TEXT, IN WhereClause TEXT,
    IN StartIndex TEXT, IN EndIndex TEXT, IN SortColumn TEXT, IN SortDirection TEXT)
BEGIN
    DECLARE vColumns TEXT DEFAULT ColumnList;
    DECLARE vWeekColumns TEXT DEFAULT '';
    DECLARE vWeeks TEXT DEFAULT CONCAT(WeekList, ',');
    DECLARE vToken VARCHAR(500);
    DECLARE vPosition INT DEFAULT 0;
    IF CategoryDepth IN ('0', '1', '2') THEN
        SET vColumns = TRIM(BOTH ',' FROM REPLACE(CONCAT(',', vColumns, ','), CONCAT(',', CategoryDepth, ','),
            CONCAT(',CategoryLevel', CategoryDepth, ',')));
    END IF;
    IF FIND_IN_SET('ProductName', vColumns) > 0 THEN
        SET vColumns = CONCAT(vColumns, ',ProductPermaLink');
    END IF;
    IF FIND_IN_SET('CategoryName', vColumns) > 0 THEN
        SET vColumns = CONCAT(vColumns, ',CategoryPermalink');
    END IF;
    DROP TEMPORARY TABLE IF EXISTS ReportWeek;
    CREATE TEMPORARY TABLE ReportWeek (Position INT PRIMARY KEY, WeekNumber INT NOT NULL, WeekYear INT NOT NULL);
    WHILE vWeeks <> '' DO
        SET vToken = TRIM(SUBSTRING_INDEX(vWeeks, ',', 1));
        SET vWeeks = SUBSTRING(vWeeks, CHAR_LENGTH(SUBSTRING_INDEX(vWeeks, ',', 1)) + 2);
        IF vToken REGEXP '^[0-9]{1,2}_[0-9]{4}$' THEN
            SET vPosition = vPosition + 1;
            INSERT INTO ReportWeek VALUES (vPosition, SUBSTRING_INDEX(vToken, '_', 1), SUBSTRING_INDEX(vToken, '_', -1));
            SET vWeekColumns = CONCAT(vWeekColumns, ', SUM(IF(r.Position = ', vPosition, ', r.SoldQuantity, 0)) AS `', vToken, '`');
        END IF;
    END WHILE;
    SET @ReportSql = CONCAT('SELECT ', vColumns, vWeekColumns,
        ' FROM (SELECT v.*, w.Position FROM ReportSource v JOIN ReportWeek w ON w.WeekYear = v.SaleYear AND w.WeekNumber = v.SaleWeek) r',
        ' WHERE 1 = 1', IFNULL(WhereClause, ''), ' GROUP BY ', vColumns);
    SET @TotalSql = CONCAT('SELECT COUNT(*) AS Total FROM (', @ReportSql, ') t');
    SET @ReportSql = CONCAT(@ReportSql, ' ORDER BY ', IF(IFNULL(SortColumn, '') = '', vColumns,
        CONCAT('`', REPLACE(SortColumn, '`', '``'), '`', IF(SortDirection = 'desc', ' DESC', ' ASC'))));
    IF IFNULL(StartIndex, '') <> '' AND IFNULL(EndIndex, '') <> '' THEN
        SET @ReportSql = CONCAT(@ReportSql, ' LIMIT ?, ?');
        SET @ReportStart = CAST(StartIndex AS UNSIGNED), @ReportCount = CAST(EndIndex AS UNSIGNED);
        PREPARE ReportStatement FROM @ReportSql;
        EXECUTE ReportStatement USING @ReportStart, @ReportCount;
    ELSE
        PREPARE ReportStatement FROM @ReportSql;
        EXECUTE ReportStatement;
    END IF;
    DEALLOCATE PREPARE ReportStatement;
    PREPARE TotalStatement FROM @TotalSql;
    EXECUTE TotalStatement;
    DEALLOCATE PREPARE TotalStatement;
    DROP TEMPORARY TABLE ReportWeek;
END//

-- The report's seller picker: skips StartIndex, returns EndIndex rows (NULL = all) whose name holds Filter.
CREATE PROCEDURE GET_SELLER_DETAILS(IN StartIndex TEXT, IN EndIndex TEXT, IN Filter TEXT)
BEGIN
    DECLARE vSkip BIGINT DEFAULT IFNULL(StartIndex, 0);
    DECLARE vTake BIGINT DEFAULT IFNULL(EndIndex, 1000000000);
    SELECT ID, COALESCE(SellerName, NickName, ID) AS SellerName FROM Seller
    WHERE COALESCE(SellerName, NickName, ID) LIKE CONCAT('%', IFNULL(Filter, ''), '%')
    ORDER BY SellerName, ID LIMIT vSkip, vTake;
END//

-- The report's city picker (a NULL city is the products without one), paged as GET_SELLER_DETAILS.
CREATE PROCEDURE GET_LOCATION_DETAILS(IN StartIndex TEXT, IN EndIndex TEXT, IN Filter TEXT)
BEGIN
    DECLARE vSkip BIGINT DEFAULT IFNULL(StartIndex, 0);
    DECLARE vTake BIGINT DEFAULT IFNULL(EndIndex, 1000000000);
    SELECT DISTINCT CityName FROM Product
    WHERE IFNULL(CityName, '') LIKE CONCAT('%', IFNULL(Filter, ''), '%')
    ORDER BY CityName LIMIT vSkip, vTake;
END//

DELIMITER ;

-- Seed --------------------------------------------------------------------------------------------

INSERT INTO Users (UserName, Password) VALUES ('admin', 'admin');

-- FlagGroupID: 1 settings, 2 schedule, 3 all routines, 4 category, 5 item, 6 seller.
INSERT INTO SystemFlag (SystemFlagName, Title, FlagGroupID, Value, DefaultValue, DisplayOrder) VALUES
('SysLogFilePath', 'Log file folder', 1, '/var/lib/mercadolibre/logs', '/var/lib/mercadolibre/logs', 1),
('SysWindowServiceSettingThreadCallTime', 'Service polling period (minutes)', 1, '0.16', '0.16', 2),
('SysIsFirstTime', 'First category crawl', 1, 'False', 'False', 3),
('SysCategoryProductLimit', 'Products per search page', 1, '50', '50', 4),
('SysGetItemLimitFromOurDatabese', 'Product codes per item crawl page', 1, '1000', '1000', 5),
('SysGetSellerLimitFromOurDatabese', 'Seller codes per seller crawl page', 1, '1000', '1000', 6),
('SysScheduleIsActive', 'Schedule active', 2, 'False', 'False', 10),
('SysScheduleRoutineDuration', 'Schedule duration', 2, 'Daily', 'Daily', 11),
('SysScheduleRoutineStartTime', 'Schedule start time', 2, '02:00', '02:00', 12),
('SysScheduleWeekDay', 'Schedule week day', 2, '', '', 13),
('SysScheduleMonthDay', 'Schedule month day', 2, '', '', 14),
('SysScheduleOriginalDate', 'Schedule next run', 2, '', '', 15),
('SysScheduleLastSyncCompletedDatetime', 'Schedule next due time', 2, '', '', 16),
('SysScheduleLastSyncDatetime', 'Schedule last run start', 2, '', '', 17),
('SysScheduleRoutineCurrentStatus', 'Schedule status', 2, 'Stopped', 'Stopped', 18),
('SysAllThreadCurrentStatus', 'All routines status', 3, 'Stopped', 'Stopped', 20),
('SysManuallyAllThreadOperation', 'All routines operation', 3, 'Stopped', 'Stopped', 21),
('SysCategoryScheduleRoutineCurrentStatus', 'Category routine status', 4, 'Stopped', 'Stopped', 30),
('SysManuallyCategoryThreadOperation', 'Category routine operation', 4, '', '', 31),
('SysNumberOfCategoryThread', 'Category threads', 4, '1', '1', 32),
('SysNumberOfCategoryThreadJson', 'Category threads (JSON)', 4,
 '[{"ThreadName":"CT1","ThreadCaption":"CT1","NumberOfTime":"1","CurrentUrl":"","CurrentStatus":"Stopped","CurrentThreadOperation":""}]',
 '[{"ThreadName":"CT1","ThreadCaption":"CT1","NumberOfTime":"1","CurrentUrl":"","CurrentStatus":"Stopped","CurrentThreadOperation":""}]', 33),
('SysManuallyCategoryLastSyncDatetime', 'Category manual run start', 4, '', '', 34),
('SysManuallyCategoryLastSyncCompletedDatetime', 'Category manual run end', 4, '', '', 35),
('SysCategoryScheduleIsActive', 'Category schedule active', 4, '', '', 36),
('SysCategoryScheduleOriginalDate', 'Category schedule next run', 4, '', '', 37),
('SysCategoryScheduleRoutineStartTime', 'Category schedule start time', 4, '', '', 38),
('SysCategoryScheduleRoutineDuration', 'Category schedule duration', 4, '', '', 39),
('SysCategoryScheduleLastSyncDatetime', 'Category schedule last run start', 4, '', '', 40),
('SysCategoryScheduleLastSyncCompletedDatetime', 'Category schedule last run end', 4, '', '', 41),
('SysItemScheduleRoutineCurrentStatus', 'Item routine status', 5, 'Stopped', 'Stopped', 50),
('SysManuallyItemThreadOperation', 'Item routine operation', 5, '', '', 51),
('SysNumberOfItemThread', 'Item threads', 5, '1', '1', 52),
('SysNumberOfItemThreadJson', 'Item threads (JSON)', 5,
 '[{"ThreadName":"IT1","ThreadCaption":"IT1","NumberOfTime":"1","CurrentUrl":"","CurrentStatus":"Stopped","CurrentThreadOperation":""}]',
 '[{"ThreadName":"IT1","ThreadCaption":"IT1","NumberOfTime":"1","CurrentUrl":"","CurrentStatus":"Stopped","CurrentThreadOperation":""}]', 53),
('SysManuallyItemLastSyncDatetime', 'Item manual run start', 5, '', '', 54),
('SysManuallyItemLastSyncCompletedDatetime', 'Item manual run end', 5, '', '', 55),
('SysItemScheduleIsActive', 'Item schedule active', 5, '', '', 56),
('SysItemScheduleOriginalDate', 'Item schedule next run', 5, '', '', 57),
('SysItemScheduleRoutineStartTime', 'Item schedule start time', 5, '', '', 58),
('SysItemScheduleRoutineDuration', 'Item schedule duration', 5, '', '', 59),
('SysItemScheduleLastSyncDatetime', 'Item schedule last run start', 5, '', '', 60),
('SysItemScheduleLastSyncCompletedDatetime', 'Item schedule last run end', 5, '', '', 61),
('SysSellerScheduleRoutineCurrentStatus', 'Seller routine status', 6, 'Stopped', 'Stopped', 70),
('SysManuallySellerThreadOperation', 'Seller routine operation', 6, '', '', 71),
('SysNumberOfSellerThread', 'Seller threads', 6, '1', '1', 72),
('SysNumberOfSellerThreadJson', 'Seller threads (JSON)', 6,
 '[{"ThreadName":"ST1","ThreadCaption":"ST1","NumberOfTime":"1","CurrentUrl":"","CurrentStatus":"Stopped","CurrentThreadOperation":""}]',
 '[{"ThreadName":"ST1","ThreadCaption":"ST1","NumberOfTime":"1","CurrentUrl":"","CurrentStatus":"Stopped","CurrentThreadOperation":""}]', 73),
('SysManuallySellerLastSyncDatetime', 'Seller manual run start', 6, '', '', 74),
('SysManuallySellerLastSyncCompletedDatetime', 'Seller manual run end', 6, '', '', 75),
('SysSellerScheduleIsActive', 'Seller schedule active', 6, '', '', 76),
('SysSellerScheduleOriginalDate', 'Seller schedule next run', 6, '', '', 77),
('SysSellerScheduleRoutineStartTime', 'Seller schedule start time', 6, '', '', 78),
('SysSellerScheduleRoutineDuration', 'Seller schedule duration', 6, '', '', 79),
('SysSellerScheduleLastSyncDatetime', 'Seller schedule last run start', 6, '', '', 80),
('SysSellerScheduleLastSyncCompletedDatetime', 'Seller schedule last run end', 6, '', '', 81);
