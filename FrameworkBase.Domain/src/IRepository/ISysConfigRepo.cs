/*
 * Declares config lookups by code on top of the generic repository. A lookup can return the whole
 * entity, its raw string value, or an int or bool value.
 */
using System.Collections.Generic;
using FrameworkBase.Domain.Entity;
using Newtouch.Infrastructure.EF;

namespace FrameworkBase.Domain.IRepository
{
    public interface ISysConfigRepo : IRepositoryBase<SysConfigEntity>
    {
        SysConfigEntity GetByCode(string code);
        string GetValueByCode(string code);
        int GetIntValueByCode(string code, int defaultValue = 0);
        /// <summary>
        /// defaultValue is null unless given, and the result type is bool?, so an unset value can
        /// stay apart from false.
        /// </summary>
        bool? GetBoolValueByCode(string code, bool? defaultValue = null);
        IList<SysConfigEntity> GetList(string keyword);
        void SubmitForm(SysConfigEntity entity, string keyValue);
    }
}
