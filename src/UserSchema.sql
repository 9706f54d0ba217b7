CREATE TABLE IF NOT EXISTS "UserEntity" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "CreationTime" TEXT,
    "Username" TEXT,
    "Dicname" TEXT,
    "Password" TEXT,
    "UserCard" TEXT,
    "MachineGroup" TEXT,
    "Remark" TEXT,
    "UserLogViewer" INTEGER NOT NULL DEFAULT 0,
    "PasswordChange" TEXT NOT NULL,
    "LastLogin" TEXT NOT NULL,
    "LastLogout" TEXT NOT NULL
);

CREATE TABLE IF NOT EXISTS "UserModifyLog" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "CreationTime" TEXT,
    "UserName" TEXT,
    "DicName" TEXT,
    "TargetUser" TEXT,
    "UserModify" INTEGER NOT NULL DEFAULT 0,
    "ModifyItems" TEXT
);

CREATE TABLE IF NOT EXISTS "UserOperationLog" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "CreationTime" TEXT,
    "UserName" TEXT,
    "DicName" TEXT,
    "Role" TEXT,
    "OperateMachine" TEXT,
    "UserOperation" TEXT
);
