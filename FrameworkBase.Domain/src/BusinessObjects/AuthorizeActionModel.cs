namespace FrameworkBase.Domain.BusinessObjects
{
    /// <summary>
    /// An action URL that a grant allows, with the module it belongs to.
    /// </summary>
    public class AuthorizeActionModel
    {
        public string authorizeurl { get; set; }
        public string moduleid { get; set; }
    }
}
