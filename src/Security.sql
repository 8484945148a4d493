-- Schema and seed of the information-security database; safe to load again.
CREATE TABLE IF NOT EXISTS Categories (
	ID bigserial PRIMARY KEY,
	ParentID bigint REFERENCES Categories (ID) ON DELETE CASCADE,
	Name text NOT NULL,
	Caption text
);

CREATE TABLE IF NOT EXISTS Permissions (
	ID bigserial PRIMARY KEY,
	CategoryID bigint NOT NULL REFERENCES Categories (ID) ON DELETE CASCADE,
	Name text NOT NULL UNIQUE,
	Caption text
);

CREATE TABLE IF NOT EXISTS Users (
	ID bigserial PRIMARY KEY,
	Name text NOT NULL UNIQUE,
	FirstName text,
	LastName text,
	Password text NOT NULL DEFAULT '',
	IsActive boolean NOT NULL DEFAULT true
);

CREATE TABLE IF NOT EXISTS Roles (
	ID bigserial PRIMARY KEY,
	Name text NOT NULL,
	Caption text
);

CREATE TABLE IF NOT EXISTS UserRoles (
	UserID bigint REFERENCES Users (ID) ON DELETE CASCADE,
	RoleID bigint REFERENCES Roles (ID) ON DELETE CASCADE,
	PRIMARY KEY (UserID, RoleID)
);

CREATE TABLE IF NOT EXISTS UserPermissions (
	UserID bigint REFERENCES Users (ID) ON DELETE CASCADE,
	PermissionID bigint REFERENCES Permissions (ID) ON DELETE CASCADE,
	IsGranted boolean NOT NULL,
	IsInherited boolean NOT NULL,
	PRIMARY KEY (UserID, PermissionID)
);

CREATE TABLE IF NOT EXISTS RolePermissions (
	RoleID bigint REFERENCES Roles (ID) ON DELETE CASCADE,
	PermissionID bigint REFERENCES Permissions (ID) ON DELETE CASCADE,
	IsGranted boolean NOT NULL,
	PRIMARY KEY (RoleID, PermissionID)
);

INSERT INTO Users (Name, FirstName, LastName) VALUES ('ADMIN', 'مدير', 'سيستم')
	ON CONFLICT (Name) DO NOTHING;

INSERT INTO Categories (Name, Caption)
	SELECT 'SECURITY', 'سيستم امنيت اطلاعات'
	WHERE NOT EXISTS (SELECT 1 FROM Permissions WHERE Name = 'SYS_ENTRY_SECURITY');

INSERT INTO Permissions (CategoryID, Name, Caption)
	SELECT max(ID), 'SYS_ENTRY_SECURITY', 'ورود به سيستم امنيت اطلاعات' FROM Categories WHERE Name = 'SECURITY'
	ON CONFLICT (Name) DO NOTHING;

INSERT INTO UserPermissions (UserID, PermissionID, IsGranted, IsInherited)
	SELECT u.ID, p.ID, true, false FROM Users u, Permissions p
	WHERE u.Name = 'ADMIN' AND p.Name = 'SYS_ENTRY_SECURITY'
	ON CONFLICT DO NOTHING;
