using FrameworkBase.MultiOrg.Domain.Entity;
using FrameworkBase.MultiOrg.Domain.IDomainServices;
using System.Collections.Generic;

namespace FrameworkBase.MultiOrg.DmnService
{
    /// <summary>
    /// 机构服务
    /// </summary>
    public sealed class SysOrganizeDmnService : DmnServiceBase, ISysOrganizeDmnService
    {
        /// <summary>
        /// 根据父级机构ID查询下级的所有机构
        /// </summary>
        /// <param name="parentOrgId">父级机构ID</param>
        /// <param name="containsSelf">是否包含自己</param>
        /// <returns></returns>
        public List<SysOrganizeVEntity> GetValidListByParentOrg(string parentOrgId, bool? containsSelf = true)
        {
            return null;
        }

        /// <summary>
        /// 获取机构名称通过机构ID
        /// </summary>
        public string GetNameByOrgId(string orgId)
        {
            return null;
        }

        /// <summary>
        /// 获取当前账户可查看或操作的医疗机构列表
        /// </summary>
        /// <param name="userId">当前登录账户userId</param>
        public IList<SysOrganizeVEntity> GetMedicalOrganizeListByUserId(string userId)
        {
            return null;
        }

        public IList<SysOrganizeVEntity> GetMedicalOrganizeList()
        {
            return null;
        }

        /// <summary>
        /// 是否医院？
        /// </summary>
        public bool IsHospital(string orgId)
        {
            return true;
        }

        /// <summary>
        /// 是否诊所？
        /// </summary>
        public bool IsClinic(string orgId)
        {
            return true;
        }

        /// <summary>
        /// 是否“医疗机构”
        /// </summary>
        public bool IsMedicalOrganize(string orgId)
        {
            return true;
        }

        /// <summary>
        /// 获取Code通过机构ID
        /// </summary>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public string GetCodeByOrgId(string orgId)
        {
            return null;
        }

    }
}
