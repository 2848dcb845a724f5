using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;

namespace QuaviNia.XTime.Company.User;

/// <summary>
/// Admin side of the company's users.
/// </summary>
public interface IUsersAdminAppService : IApplicationService
{
    /// <summary>Ids of the organization units the user is in.</summary>
    Task<List<Guid>> GetCurrentUserOrganizationAsync(Guid userId);
}

/// <summary>
/// Reads the users' organization units.
/// </summary>
public class UsersAdminAppService(IRepository<IdentityUserOrganizationUnit> userOrganizationUnitRepository) : ApplicationService, IUsersAdminAppService
{
    public virtual async Task<List<Guid>> GetCurrentUserOrganizationAsync(Guid userId)
    {
        var links = await userOrganizationUnitRepository.GetListAsync(x => x.UserId == userId).ConfigureAwait(false);
        return links.Select(x => x.OrganizationUnitId).ToList();
    }
}
