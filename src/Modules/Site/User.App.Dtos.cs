using Volo.Abp.Application.Dtos;

namespace QuaviNia.XTime.Site.User.App.Dtos;

/// <summary>
/// The signed-in user, as the site's user service gives it.
/// </summary>
public class CurrentUserDto : EntityDto<Guid>
{
    public Guid? TenantId { get; set; }
    public string UserName { get; set; }
    public string Name { get; set; }
    public string Surname { get; set; }
    public string Email { get; set; }
    public string PhoneNumber { get; set; }
    public bool PhoneNumberConfirmed { get; set; }
    public DateTime CreationTime { get; set; }
}
