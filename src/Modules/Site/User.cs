using QuaviNia.XTime.Site.Enum.User;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Users;

namespace QuaviNia.XTime.Site.User;

/// <summary>
/// An inviter relationship: <see cref="UserId"/> was invited by <see cref="InviterId"/>,
/// <see cref="Layer"/> levels up.
/// </summary>
public class UserRelationships : CreationAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; protected set; }

    public virtual Guid UserId { get; protected set; }

    public virtual Guid InviterId { get; protected set; }

    public virtual int Layer { get; protected set; }

    public virtual UserRelationshipStatus Status { get; protected set; }

    protected UserRelationships()
    {
    }

    public UserRelationships(Guid id, Guid? tenantId, Guid userId, Guid inviterId, int layer, UserRelationshipStatus status)
        : base(id)
    {
        TenantId = tenantId;
        UserId = userId;
        InviterId = inviterId;
        Layer = layer;
        Status = status;
    }
}

/// <summary>
/// The inviter relationships.
/// </summary>
public interface IUserRelationshipsRepository : IRepository<UserRelationships, Guid>
{
}

/// <summary>
/// The signed-in user's account.
/// </summary>
public interface IUsersAppService : Volo.Abp.Application.Services.IApplicationService
{
    Task<App.Dtos.CurrentUserDto> GetCurrentUserAsync();
}

/// <summary>
/// Reads the caller's identity user.
/// </summary>
public class UsersAppService(Volo.Abp.Identity.IIdentityUserRepository userRepository) : Volo.Abp.Application.Services.ApplicationService, IUsersAppService
{
    /// <summary>
    /// The caller as <see cref="App.Dtos.CurrentUserDto"/>; an anonymous caller or a user with no
    /// account is refused.
    /// </summary>
    public virtual async Task<App.Dtos.CurrentUserDto> GetCurrentUserAsync()
    {
        var user = await userRepository.GetAsync(CurrentUser.GetId()).ConfigureAwait(false);
        return ObjectMapper.Map<Volo.Abp.Identity.IdentityUser, App.Dtos.CurrentUserDto>(user);
    }
}
