-- Contact table and the stored procedures named on ContactEntity's SPNames attribute.
CREATE TABLE IF NOT EXISTS Contact (
    id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Title VARCHAR(20) NOT NULL,
    FirstName VARCHAR(50) NOT NULL,
    LastName VARCHAR(50) NOT NULL,
    EmailAddress VARCHAR(100) NULL
);

DROP PROCEDURE IF EXISTS pContactSelect;
DROP PROCEDURE IF EXISTS pContactList;
DROP PROCEDURE IF EXISTS pContactSave;
DROP PROCEDURE IF EXISTS pContactDelete;

DELIMITER //

CREATE PROCEDURE pContactSelect(IN ID INT)
BEGIN
    SELECT c.id, c.Title, c.FirstName, c.LastName, c.EmailAddress FROM Contact c WHERE c.id = ID;
END //

-- Without PageSize: the rows, at most top when it is given.
-- With PageSize: one row BeginRec, EndRec, TotalRec, then page PageIndex (from 0) of the rows.
-- Rows come by id, or first by the column SortField names, in SortDirection ASC or DESC.
CREATE PROCEDURE pContactList(IN top INT, IN PageIndex INT, IN PageSize INT,
    IN SortField VARCHAR(50), IN SortDirection VARCHAR(4), OUT ReturnMessage VARCHAR(100))
BEGIN
    DECLARE BeginRec INT;
    DECLARE EndRec INT;
    DECLARE TotalRec INT;
    DECLARE Skipped INT DEFAULT 0;
    DECLARE Taken INT DEFAULT IFNULL(top, 2147483647);
    SELECT COUNT(*) INTO TotalRec FROM Contact;
    IF PageSize IS NOT NULL THEN
        SET Skipped = IFNULL(PageIndex, 0) * PageSize;
        SET Taken = PageSize;
        SET BeginRec = Skipped + 1;
        SET EndRec = LEAST(Skipped + PageSize, TotalRec);
        SELECT BeginRec, EndRec, TotalRec;
    END IF;
    SELECT c.id, c.Title, c.FirstName, c.LastName, c.EmailAddress FROM Contact c
    ORDER BY
        CASE WHEN SortDirection = 'DESC' THEN NULL
            ELSE ELT(FIELD(SortField, 'Title', 'FirstName', 'LastName', 'EmailAddress'), c.Title, c.FirstName, c.LastName, c.EmailAddress) END,
        CASE WHEN SortDirection = 'DESC'
            THEN ELT(FIELD(SortField, 'Title', 'FirstName', 'LastName', 'EmailAddress'), c.Title, c.FirstName, c.LastName, c.EmailAddress) END DESC,
        c.id
    LIMIT Skipped, Taken;
    SET ReturnMessage = CONCAT(TotalRec, ' contacts');
END //

-- Inserts when ID is 0 or NULL and gives back the new id through ID, else updates that row.
CREATE PROCEDURE pContactSave(INOUT ID INT, IN Title VARCHAR(20), IN FirstName VARCHAR(50),
    IN LastName VARCHAR(50), IN EmailAddress VARCHAR(100), OUT ReturnMessage VARCHAR(100))
BEGIN
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO Contact (Title, FirstName, LastName, EmailAddress)
        VALUES (Title, FirstName, LastName, EmailAddress);
        SET ID = LAST_INSERT_ID();
        SET ReturnMessage = 'Contact added';
    ELSE
        UPDATE Contact c SET c.Title = Title, c.FirstName = FirstName, c.LastName = LastName,
            c.EmailAddress = EmailAddress WHERE c.id = ID;
        SET ReturnMessage = 'Contact updated';
    END IF;
END //

CREATE PROCEDURE pContactDelete(IN ID INT)
BEGIN
    DELETE FROM Contact WHERE Contact.id = ID;
END //

DELIMITER ;
