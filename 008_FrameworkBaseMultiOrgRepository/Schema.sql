-- MultiOrg database (SQL Server), run through SQLite: one table per mapped entity, and a view
-- where the given SQL names the same rows under another name.
CREATE TABLE SysDepartmentV (BMDM TEXT, BMMC TEXT, ZT TEXT, ZXSJ TEXT, SortCode TEXT, orgId TEXT, QDDM TEXT, QDMC TEXT, OrgName TEXT);
CREATE VIEW sysDepartment AS SELECT * FROM SysDepartmentV;
CREATE TABLE SysDiagnosisV (zddm TEXT, zdmc TEXT, pym TEXT, ICD10 TEXT, synxzd TEXT, ybnhlx TEXT, orgId TEXT);
CREATE TABLE SysRole (Id TEXT PRIMARY KEY, OrganizeId TEXT, Code TEXT, Name TEXT, Sort INTEGER);
CREATE TABLE V_Sys_StaffInfo (OrganizeId TEXT, gh TEXT, Name TEXT);
CREATE VIEW T_SYS_USER AS SELECT OrganizeId, gh AS EnCode, Name AS FullName FROM V_Sys_StaffInfo;
CREATE TABLE V_SYSTCMSYNDROME (OrganizeId TEXT, EnCode TEXT, FullName TEXT);
CREATE TABLE SysModule (ModuleId TEXT PRIMARY KEY, OrganizeId TEXT, EnCode TEXT, zt TEXT);
CREATE TABLE SysRoleAuthorize (RoleId TEXT, ItemId TEXT, zt TEXT);
