namespace FrameworkBase.MultiOrg.Domain.ValueObjects
{
    public class SysUserStaffVO { }
    public class SysDutyStaffVO { }
    public class SysUserVO { }
    public class SfxmYpSelectResultVO { }
    public class SysWardVO { }
}

namespace FrameworkBase.MultiOrg.Domain.DTO
{
    public class StaffSearchReusltDTO { }
    public class SelectSfxmYpFilterDTO { }
}
