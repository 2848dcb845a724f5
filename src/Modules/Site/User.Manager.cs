using QuaviNia.XTime.Site.Common;
using QuaviNia.XTime.Site.Enum.User;
using QuaviNia.XTime.Site.Exceptions;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;

namespace QuaviNia.XTime.Site.User.Manager;

/// <summary>
/// Records who invited a user.
/// </summary>
public class UserRelationshipsManager(IUserRelationshipsRepository repository, IMysteryCodesRepository mysteryCodesRepository) : DomainService
{
    /// <summary>
    /// Links the user to the owner of the invite code (layer 1) and to that owner's own inviters
    /// one layer further up; the rows are saved here.
    /// </summary>
    public virtual async Task<UserRelationships> CreateAsync(Guid userId, string inviterCode, UserRelationshipStatus status)
    {
        var code = await mysteryCodesRepository.FirstOrDefaultAsync(x => x.Code == inviterCode).ConfigureAwait(false);
        if (code?.UserId == null || code.UserId == userId)
        {
            throw new DataNotExistsErrorException(nameof(inviterCode));
        }

        var direct = new UserRelationships(GuidGenerator.Create(), CurrentTenant.Id, userId, code.UserId.Value, 1, status);
        var uplines = await repository.GetListAsync(x => x.UserId == code.UserId.Value).ConfigureAwait(false);
        await repository.InsertAsync(direct).ConfigureAwait(false);
        await repository.InsertManyAsync(uplines.Select(x => new UserRelationships(GuidGenerator.Create(), CurrentTenant.Id, userId, x.InviterId, x.Layer + 1, status)), autoSave: true).ConfigureAwait(false);
        return direct;
    }
}
