/*
 * Declares the multi-organization domain service contracts, and a nested SystemManage namespace
 * adds the config service. They cover modules and menus, organizations, users and staff, TT
 * catalogue comparisons, user roles, base data and item details. Many methods take an organization
 * id, and keyword and zt parameters default to null.
 */
using FrameworkBase.MultiOrg.Domain.DTO;
using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.ValueObjects;
using Newtouch.Common.Model;
using Newtouch.Core.Common;
using System.Collections.Generic;

namespace FrameworkBase.MultiOrg.Domain.IDomainServices
{
    public interface ISysModuleDmnService
    {
        IList<SysModuleEntity> GetMenuListByOrg(string orgId);
        void SubmitForm(SysModuleEntity moduleEntity, string keyValue);
        /// <summary>
        /// isRoot and isAdministrator both default to false, and the organization id comes before
        /// the role ids.
        /// </summary>
        IList<SysModuleEntity> GetMenuList(string orgId, IList<string> roleIdList, bool isRoot = false, bool isAdministrator = false);
        void DeleteModule(string moduleId);
    }

    public interface ISysOrganizeDmnService
    {
        /// <summary>
        /// containsSelf is a nullable bool that defaults to true, so leaving it out and passing
        /// null are different calls.
        /// </summary>
        List<SysOrganizeVEntity> GetValidListByParentOrg(string parentOrgId, bool? containsSelf = true);
        string GetNameByOrgId(string orgId);
        IList<SysOrganizeVEntity> GetMedicalOrganizeListByUserId(string userId);
        IList<SysOrganizeVEntity> GetMedicalOrganizeList();
        bool IsHospital(string orgId);
        bool IsClinic(string orgId);
        bool IsMedicalOrganize(string orgId);
        string GetCodeByOrgId(string orgId);
    }

    public interface ISysUserDmnService
    {
        SysUserVEntity CheckLogin(string username, string password);
        bool CheckStaffIsBelongDuty(string staffId, string dutyCode);
        string GetLanguageTypeByUserId(string userId);
        /// <summary>
        /// Both lookups take an organization and an optional keyword but return different shapes:
        /// user-staff pairs here, and staff search hits below.
        /// </summary>
        IList<SysUserStaffVO> GetSatffVOListByOrg(string orgId, string keyword = null);
        IList<StaffSearchReusltDTO> GetSatffList(string orgId, string keyword = null);
        /// <summary>
        /// Every parameter in these overloads is a string. A call with two arguments, such as
        /// GetStaffByDutyCode(orgId, "x"), binds to the second overload, because C# prefers the
        /// candidate that needs no default filled in. "x" then arrives as keyword, so pass three
        /// arguments to reach the dutyCode overload.
        /// </summary>
        List<SysDutyStaffVO> GetStaffByDutyCode(string orgId, string dutyCode, string keyword = null);
        List<SysDutyStaffVO> GetStaffByDutyCode(string orgId, string keyword = null);
        IList<SysStaffDutyComplexVEntity> GetStaffDutyListByOrganizeId(string orgId, string staffId = null);
        List<string> GetStaffIdListByDutyAndParentOrg(string parentOrgId, string dutyCode);
        IList<SysStaffVEntity> GetStaffListByOrg(string orgId);
        IList<SysStaffVEntity> GetStaffListByUserId(string userId);
        /// <summary>
        /// The password comes first and the userId second; both are strings, so swapped arguments
        /// still compile.
        /// </summary>
        void RevisePassword(string userPassword, string userId);
        IList<SysUserVO> GetPagintionUserList(Pagination pagination, string organizeId, string keyword = null);
        string GetNameByAccount(string account, string orgId);
        List<SysDepartmentVEntity> SelectUserDepartment(string userCode, string organizeId);
        SysUserVEntity MsSsoLogin(string msEmaile, string organizeId);
        SysUserVEntity MsSso(string account, string pwd);
    }

    public interface ITTCataloguesComparisonDmnService
    {
        /// <summary>
        /// With itemCode this returns one FirstSecondThird; the shorter overload drops itemCode,
        /// keeps TTMark last and returns detail entities.
        /// </summary>
        FirstSecondThird GetTTItem(string orgId, string code, string itemCode, string TTMark);
        List<TTCataloguesComparisonDetailEntity> GetTTItem(string orgId, string code, string TTMark);
        IList<TTCataloguesComparisonMainEntity> GetValidMainList(string orgId);
        IList<TTCataloguesComparisonDetailEntity> GetDetailListByOrgId(string orgId);
    }

    public interface IUserRoleAuthDmnService
    {
        IList<SysRoleEntity> GetUserRoleList(string userId, string orgId);
        void SubmitRole(SysRoleEntity roleEntity, string[] permissionIds, string keyValue);
        void DeleteRole(string roleId);
        /// <summary>
        /// GetCurUserIdListByRoleId returns IList while this method takes a List, so a list that is
        /// read back needs ToList() before it can be saved.
        /// </summary>
        void SubmitRoleUser(string roleId, List<FirstSecond> userList);
        IList<FirstSecond> GetCurUserIdListByRoleId(string roleId);
        void UpdateUserRole(string userId, string orgId, string[] roleIdList);
    }

    public interface IBaseDataDmnService
    {
        IList<SfxmYpSelectResultVO> SelectSfxmYp(SelectSfxmYpFilterDTO reqDto);
        /// <summary>
        /// gh comes before orgId, as sfdlCode does in SelectSfxm, while GetSfxmZxksList and
        /// GetYpDetails put orgId first.
        /// </summary>
        IList<SysWardVO> GetWardListByStaffGh(string gh, string orgId);
        IList<SysMedicineUsageVEntity> GetMediUsageList();
        IList<SysMedicineFormulationUsageVEntity> GetMediFormlUsageList();
        IList<SysMedicalOrderFrequencyVEntity> GetOrderFrequencyList(string orgId);
        IList<SysDepartmentVEntity> GetSfxmZxksList(string orgId, string sfxmCode);
        SysMedicineComplexVEntity GetYpDetails(string orgId, string ypCode);
        IList<SysNationVEntity> GetmzList();
        IList<SysChargeCategoryVEntity> SelectSfdl(string organizeId);
        IList<SysChargeItemVEntity> SelectSfxm(string sfdlCode, string organizeId);
    }

    public interface IItemDmnService
    {
        /// <summary>
        /// These four item-detail lookups work by top organization or by organization, each with or
        /// without an item code, and zt defaults to null in all four.
        /// </summary>
        IList<SysItemsDetailVEntity> GetItemsDetailListByTopOrg(string topOrgId, string zt = null);
        IList<SysItemsDetailVEntity> GetItemsDetailListByTopOrgAndItemCode(string topOrgId, string code, string zt = null);
        IList<SysItemsDetailVEntity> GetItemsDetailListByOrgId(string orgId, string zt = null);
        IList<SysItemsDetailVEntity> GetItemsDetailListByOrgIdAndItemCode(string orgId, string code, string zt = null);
        IList<SysItemsVEntity> GetValidItemTypeList();
    }
}

namespace FrameworkBase.MultiOrg.Domain.IDomainServices.SystemManage
{
    public interface ISysConfigDmnService
    {
        IList<SysConfigEntity> GetAllConfigs(string keyword, string orgId);
        /// <summary>
        /// GetConfigForm takes a single configId yet returns a list.
        /// </summary>
        IList<SysConfigEntity> GetConfigForm(string configId);
    }
}
