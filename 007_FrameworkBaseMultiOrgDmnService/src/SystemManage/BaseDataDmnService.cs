using FrameworkBase.MultiOrg.Domain.DTO;
using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IDomainServices;
using Newtouch.Core.Common;
using System.Collections.Generic;
using FrameworkBase.MultiOrg.Domain.ValueObjects;

namespace FrameworkBase.MultiOrg.DmnService.SystemManage
{
    /// <summary>
    /// 基础数据领域服务
    /// </summary>
    public class BaseDataDmnService : DmnServiceBase,IBaseDataDmnService
    {
        /// <summary>
        /// 收费项目或药品列表
        /// </summary>
        /// <returns></returns>
        public IList<SfxmYpSelectResultVO> SelectSfxmYp(SelectSfxmYpFilterDTO reqDto)
        {
            return null;
        }

        /// <summary>
        /// 通过所属科室代码、员工工号获取病区列表
        /// </summary>
        /// <returns></returns>
        public IList<SysWardVO> GetWardListByStaffGh(string gh, string orgId)
        {
            return null;
        }

        /// <summary>
        /// 医嘱用法列表
        /// </summary>
        /// <returns></returns>
        public IList<SysMedicineUsageVEntity> GetMediUsageList()
        {
            return null;
        }

        /// <summary>
        /// 药品剂型下医嘱用法列表
        /// </summary>
        /// <returns></returns>
        public IList<SysMedicineFormulationUsageVEntity> GetMediFormlUsageList()
        {
            return null;
        }

        /// <summary>
        /// 医嘱频次列表
        /// </summary>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public IList<SysMedicalOrderFrequencyVEntity> GetOrderFrequencyList(string orgId)
        {
            // An empty list, not null, is returned here, so callers can enumerate the result
            // without a null check.
            var defaultList = new List<SysMedicalOrderFrequencyVEntity>();

            return defaultList;
        }

        /// <summary>
        /// 根据收费项目code获取执行科室
        /// </summary>
        /// <returns></returns>
        public IList<SysDepartmentVEntity> GetSfxmZxksList(string orgId, string sfxmCode)
        {
            return null;
        }

        /// <summary>
        /// 获取药品的详细信息
        /// </summary>
        public SysMedicineComplexVEntity GetYpDetails(string orgId, string ypCode)
        {
            return null;
        }

        /// <summary>
        /// 民族信息
        /// </summary>
        /// <returns></returns>
        public IList<SysNationVEntity> GetmzList()
        {
            return null;
        }

        /// <summary>
        /// 查询收费大类列表
        /// </summary>
        public IList<SysChargeCategoryVEntity> SelectSfdl(string organizeId)
        {
            return null;
        }

        /// <summary>
        /// 查询收费某大类下的项目
        /// </summary>
        public IList<SysChargeItemVEntity> SelectSfxm(string sfdlCode, string organizeId)
        {
            return null;
        }
    }
}
