/*
 * Reads department rows with raw SQL and saves a department form through the repository base.
 * SubmitForm chooses between editing and inserting by whether keyValue is empty. Both paths refuse
 * a Code already held by another row before anything is written.
 */
using FrameworkBase.Domain.Entity;
using FrameworkBase.Domain.IRepository;
using FrameworkBase.Infrastructure;
using Newtouch.Core.Common;
using Newtouch.Core.Common.Exceptions;
using Newtouch.Infrastructure.EF;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace FrameworkBase.Repository
{
    public sealed class SysDepartmentRepo : RepositoryBase<SysDepartmentEntity>, ISysDepartmentRepo
    {
        public SysDepartmentRepo(IDefaultDatabaseFactory databaseFactory)
            : base(databaseFactory)
        {
        }

        /// <summary>
        /// 获取部门列表
        /// </summary>
        /// <param name="keyword">关键词</param>
        /// <returns></returns>
        public IList<SysDepartmentEntity> GetList(string keyword = null)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("SELECT * FROM RS_SysDepartment");

            List<SqlParameter> parameter = null;
            // parameter stays null, so the null-conditional passes a null array and the query runs
            // with no parameters.
            return FindList<SysDepartmentEntity>(strSql.ToString(), parameter?.ToArray());
        }

        /// <summary>
        /// 获取有效部门列表
        /// </summary>
        /// <param name="keyword">关键词</param>
        /// <returns></returns>
        public IList<SysDepartmentEntity> GetValidList(string keyword = null)
        {
            StringBuilder strSql = new StringBuilder();
            // Only rows whose Status equals 1 are returned.
            strSql.Append(@"SELECT * FROM F_SysDepartment WHERE Status =1");
            List<SqlParameter> parameter = null;
            return FindList<SysDepartmentEntity>(strSql.ToString(), parameter?.ToArray());
        }

        /// <summary>
        /// 提交 表单
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="keyValue"></param>
        public void SubmitForm(SysDepartmentEntity entity, string keyValue)
        {
            // A non-empty keyValue is the Id of an existing row to edit. Null or empty means a new
            // department.
            if (!string.IsNullOrEmpty(keyValue))
            {
                //编辑
                if (IQueryable().Any(t => t.Code == entity.Code && t.Id != keyValue))
                {
                    // The edit check leaves out the row's own Id, so keeping its current Code
                    // passes. For example, row A saved again with Code 01 fails only if some other
                    // row also has 01.
                    throw new FailedException("该部门编码已存在，更新失败！");
                }

                // Only these six fields are copied onto the loaded row, so its other columns keep
                // their stored values.
                var theModel = FindEntity(keyValue);
                theModel.F_EnCode = entity.F_EnCode;
                theModel.F_Code = entity.F_Code;
                theModel.F_Name = entity.F_Name;
                theModel.F_Nature = entity.F_Nature;
                theModel.F_Manager = entity.F_Manager;
                theModel.F_Status = entity.F_Status;
              
                // Modify runs on the loaded row before Update writes it.
                theModel.Modify(keyValue);
                this.Update(theModel);

            }
            else
            {
                //新增

                if (IQueryable().Any(t => t.Code == entity.Code )){
                    throw new FailedException("该部门编码已存在，创建失败！");
                }
              
                // Create runs on the new entity before Insert, as Modify does on the edit path.
                entity.Create();
                base.Insert(entity);
            }
        }

        /// <summary>
        /// 通过部门编码查询部门名称
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public string GetNameByCode(string code)
        {
            string strSQL = "SELECT F_Name FROM RS_SysDepartment WHERE F_EnCode=@F_EnCode";

            // The code is bound as the @F_EnCode parameter rather than joined into the SQL text.
            // FirstOrDefault returns the F_Name of the first matching row.
            return FirstOrDefault<string>(strSQL, new SqlParameter("@F_EnCode", code));
        }
    }
}
