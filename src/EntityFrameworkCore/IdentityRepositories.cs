/*
 * Provides EF Core repositories for identity users and roles, both working on XTimeDbContext. The
 * user repository adds one list query: it narrows DbSet by whichever optional criteria are given,
 * optionally loads each user's role and organization-unit links, orders the rows, then cuts one
 * page. The role repository adds nothing and relies on the base repository alone.
 */
using System.Linq.Dynamic.Core;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.Identity;

namespace QuaviNia.XTime.Store.EntityFrameworkCore;

/// <summary>The identity users kept in the product's database.</summary>
public class IdentityUserRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, IdentityUser, Guid>(dbContext, serviceProvider), IIdentityUserRepository
{
    /// <summary>
    /// A criterion counts only when given: a non-blank string, a nullable with a value, or, for
    /// isLockedOut and notActive, exactly true. Passing false or null for those two applies no
    /// filter. Passing false for emailConfirmed does filter, and keeps only unconfirmed users.
    /// </summary>
    public async Task<List<IdentityUser>> GetListAsync(string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, string filter = null,
        bool includeDetails = false, Guid? roleId = null, Guid? organizationUnitId = null, string userName = null, string phoneNumber = null,
        string emailAddress = null, string name = null, string surname = null, bool? isLockedOut = null, bool? notActive = null,
        bool? emailConfirmed = null, bool? isExternal = null, DateTime? maxCreationTime = null, DateTime? minCreationTime = null,
        DateTime? maxModifitionTime = null, DateTime? minModifitionTime = null, CancellationToken cancellationToken = default)
    {
        // WhereIf adds its predicate only when its condition is true, and the added predicates are
        // ANDed together. So filter "ann" with roleId set keeps users in that role whose user
        // name, email, name, surname or phone contains "ann". The time bounds are inclusive at
        // both ends.
        var query = DbSet.AsQueryable()
            .WhereIf(!string.IsNullOrWhiteSpace(filter), u => u.UserName.Contains(filter) || u.Email.Contains(filter) || u.Name.Contains(filter) || u.Surname.Contains(filter) || u.PhoneNumber.Contains(filter))
            .WhereIf(roleId.HasValue, u => u.Roles.Any(r => r.RoleId == roleId))
            .WhereIf(organizationUnitId.HasValue, u => u.OrganizationUnits.Any(o => o.OrganizationUnitId == organizationUnitId))
            .WhereIf(!string.IsNullOrWhiteSpace(userName), u => u.UserName == userName)
            .WhereIf(!string.IsNullOrWhiteSpace(phoneNumber), u => u.PhoneNumber == phoneNumber)
            .WhereIf(!string.IsNullOrWhiteSpace(emailAddress), u => u.Email == emailAddress)
            .WhereIf(!string.IsNullOrWhiteSpace(name), u => u.Name == name)
            .WhereIf(!string.IsNullOrWhiteSpace(surname), u => u.Surname == surname)
            .WhereIf(isLockedOut == true, u => u.LockoutEnabled && u.LockoutEnd != null)
            .WhereIf(notActive == true, u => !u.IsActive)
            .WhereIf(emailConfirmed.HasValue, u => u.EmailConfirmed == emailConfirmed)
            .WhereIf(isExternal.HasValue, u => u.IsExternal == isExternal)
            .WhereIf(maxCreationTime.HasValue, u => u.CreationTime <= maxCreationTime)
            .WhereIf(minCreationTime.HasValue, u => u.CreationTime >= minCreationTime)
            .WhereIf(maxModifitionTime.HasValue, u => u.LastModificationTime <= maxModifitionTime)
            .WhereIf(minModifitionTime.HasValue, u => u.LastModificationTime >= minModifitionTime);
        // Without includeDetails, Roles and OrganizationUnits are not loaded on the returned
        // users.
        if (includeDetails) query = query.Include(u => u.Roles).Include(u => u.OrganizationUnits);
        // A non-blank sorting string is parsed by System.Linq.Dynamic.Core, for example "UserName
        // desc". Otherwise the rows are ordered by CreationTime ascending, so Skip and Take always
        // page an ordered query.
        query = string.IsNullOrWhiteSpace(sorting) ? query.OrderBy(u => u.CreationTime) : query.OrderBy(sorting);
        // With skipCount 20 and maxResultCount 10 this returns rows 21 to 30 of the ordered
        // result. The defaults, 0 and int.MaxValue, return every match.
        return await query.Skip(skipCount).Take(maxResultCount).ToListAsync(cancellationToken);
    }
}

/// <summary>The identity roles kept in the product's database.</summary>
public class IdentityRoleRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, IdentityRole, Guid>(dbContext, serviceProvider), IIdentityRoleRepository;
