-- Grid layouts of Weldetra.DeveloperExpress.EnhancedGridControl: the table and its procedures.
-- Batches are separated by GO lines.
CREATE TABLE Layouts (
	LayoutID int IDENTITY(1,1) PRIMARY KEY,
	LayoutTitle nvarchar(100) NOT NULL,
	LayoutKey nvarchar(255) NOT NULL,
	UserKey nvarchar(100) NULL,
	MachineKey nvarchar(100) NULL,
	DefaultLayout bit NOT NULL DEFAULT 0,
	LayoutData varbinary(max) NULL,
	DateCreated datetime NULL,
	CreatedBy nvarchar(100) NULL,
	UpdatedBy nvarchar(100) NULL
)
GO
-- The layouts of a grid, without their data; a key left NULL does not narrow the search.
CREATE PROCEDURE LayoutsLookup @LayoutKey nvarchar(255), @UserKey nvarchar(100) = NULL, @MachineKey nvarchar(100) = NULL AS
SELECT LayoutID, LayoutTitle, LayoutKey, UserKey, MachineKey, DefaultLayout, DateCreated, CreatedBy, UpdatedBy
FROM Layouts WITH (NOLOCK)
WHERE LayoutKey = @LayoutKey AND (@UserKey IS NULL OR UserKey = @UserKey) AND (@MachineKey IS NULL OR MachineKey = @MachineKey)
ORDER BY LayoutTitle
GO
CREATE PROCEDURE LayoutsLoad @LayoutID int AS
SELECT LayoutID, LayoutTitle, LayoutKey, UserKey, MachineKey, DefaultLayout, LayoutData, DateCreated, CreatedBy, UpdatedBy
FROM Layouts WITH (NOLOCK)
WHERE LayoutID = @LayoutID
GO
-- A new default layout takes the flag from the others of its grid, user and machine.
-- Returns the new LayoutID.
CREATE PROCEDURE LayoutsInsert @LayoutID int OUTPUT, @LayoutTitle nvarchar(100), @LayoutKey nvarchar(255), @UserKey nvarchar(100), @MachineKey nvarchar(100),
	@DefaultLayout bit, @LayoutData varbinary(max), @DateCreated datetime, @CreatedBy nvarchar(100), @UpdatedBy nvarchar(100) AS
IF @DefaultLayout = 1 UPDATE Layouts SET DefaultLayout = 0 WHERE LayoutKey = @LayoutKey AND ISNULL(UserKey, '') = ISNULL(@UserKey, '') AND ISNULL(MachineKey, '') = ISNULL(@MachineKey, '');
INSERT INTO Layouts (LayoutTitle, LayoutKey, UserKey, MachineKey, DefaultLayout, LayoutData, DateCreated, CreatedBy, UpdatedBy)
VALUES (@LayoutTitle, @LayoutKey, @UserKey, @MachineKey, @DefaultLayout, @LayoutData, @DateCreated, @CreatedBy, @UpdatedBy);
SET @LayoutID = SCOPE_IDENTITY();
RETURN @LayoutID
GO
-- Returns the LayoutID, or -1 when no layout has it.
CREATE PROCEDURE LayoutsUpdate @LayoutID int, @LayoutTitle nvarchar(100), @LayoutKey nvarchar(255), @UserKey nvarchar(100), @MachineKey nvarchar(100),
	@DefaultLayout bit, @LayoutData varbinary(max), @UpdatedBy nvarchar(100) AS
IF @DefaultLayout = 1 UPDATE Layouts SET DefaultLayout = 0 WHERE LayoutID <> @LayoutID AND LayoutKey = @LayoutKey AND ISNULL(UserKey, '') = ISNULL(@UserKey, '') AND ISNULL(MachineKey, '') = ISNULL(@MachineKey, '');
UPDATE Layouts SET LayoutTitle = @LayoutTitle, LayoutKey = @LayoutKey, UserKey = @UserKey, MachineKey = @MachineKey,
	DefaultLayout = @DefaultLayout, LayoutData = @LayoutData, UpdatedBy = @UpdatedBy
WHERE LayoutID = @LayoutID;
IF @@ROWCOUNT = 0 RETURN -1;
RETURN @LayoutID
GO
-- Returns 0, or -1 when no layout has the LayoutID.
CREATE PROCEDURE LayoutsDelete @LayoutID int AS
DELETE FROM Layouts WHERE LayoutID = @LayoutID;
IF @@ROWCOUNT = 0 RETURN -1;
RETURN 0
GO
