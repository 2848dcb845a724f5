// Stand-in for ABP's Identity module (Volo.Abp.Identity.*, not served): users, roles and
// organization units kept in the product's database, with the members the files call.
using Microsoft.AspNetCore.Identity;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.Identity
{
    /// <summary>A user.</summary>
    public class IdentityUser : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; protected set; }
        public virtual string UserName { get; protected internal set; }
        public virtual string NormalizedUserName { get; protected internal set; }
        public virtual string Name { get; set; }
        public virtual string Surname { get; set; }
        public virtual string Email { get; protected internal set; }
        public virtual string NormalizedEmail { get; protected internal set; }
        public virtual bool EmailConfirmed { get; protected internal set; }
        public virtual string PasswordHash { get; protected internal set; }
        public virtual string SecurityStamp { get; protected internal set; }
        public virtual bool IsExternal { get; set; }
        public virtual string PhoneNumber { get; protected internal set; }
        public virtual bool PhoneNumberConfirmed { get; protected internal set; }
        public virtual bool IsActive { get; protected internal set; } = true;
        public virtual bool TwoFactorEnabled { get; protected internal set; }
        public virtual DateTimeOffset? LockoutEnd { get; protected internal set; }
        public virtual bool LockoutEnabled { get; protected internal set; }
        public virtual int AccessFailedCount { get; protected internal set; }
        public virtual ICollection<IdentityUserRole> Roles { get; protected set; } = new List<IdentityUserRole>();
        public virtual ICollection<IdentityUserOrganizationUnit> OrganizationUnits { get; protected set; } = new List<IdentityUserOrganizationUnit>();

        protected IdentityUser() { }

        /// <summary>
        /// A null user name or email is accepted here and gives null normalized values, whereas
        /// ABP's constructor rejects both.
        /// </summary>
        public IdentityUser(Guid id, string userName, string email, Guid? tenantId = null) : base(id)
        {
            TenantId = tenantId;
            UserName = userName;
            NormalizedUserName = userName?.ToUpperInvariant();
            Email = email;
            NormalizedEmail = email?.ToUpperInvariant();
            SecurityStamp = Guid.NewGuid().ToString();
        }

        public virtual void SetPhoneNumber(string phoneNumber, bool confirmed)
        {
            PhoneNumber = phoneNumber;
            PhoneNumberConfirmed = !string.IsNullOrWhiteSpace(phoneNumber) && confirmed;
        }

        public virtual void SetIsActive(bool isActive) => IsActive = isActive;

        public virtual void AddRole(Guid roleId)
        {
            if (Roles.Any(r => r.RoleId == roleId)) return;
            Roles.Add(new IdentityUserRole(Id, roleId, TenantId));
        }

        public virtual bool IsInOrganizationUnit(Guid organizationUnitId) => OrganizationUnits.Any(ou => ou.OrganizationUnitId == organizationUnitId);

        public virtual void AddOrganizationUnit(Guid organizationUnitId)
        {
            if (IsInOrganizationUnit(organizationUnitId)) return;
            OrganizationUnits.Add(new IdentityUserOrganizationUnit(Id, organizationUnitId, TenantId));
        }
    }

    /// <summary>A user's role.</summary>
    public class IdentityUserRole : Entity, IMultiTenant
    {
        public virtual Guid? TenantId { get; protected set; }
        public virtual Guid UserId { get; protected set; }
        public virtual Guid RoleId { get; protected set; }
        protected IdentityUserRole() { }
        protected internal IdentityUserRole(Guid userId, Guid roleId, Guid? tenantId) { UserId = userId; RoleId = roleId; TenantId = tenantId; }
        public override object[] GetKeys() => new object[] { UserId, RoleId };
    }

    /// <summary>A user's organization unit.</summary>
    public class IdentityUserOrganizationUnit : CreationAuditedEntity, IMultiTenant
    {
        public virtual Guid? TenantId { get; protected set; }
        public virtual Guid UserId { get; protected set; }
        public virtual Guid OrganizationUnitId { get; protected set; }
        protected IdentityUserOrganizationUnit() { }
        protected internal IdentityUserOrganizationUnit(Guid userId, Guid organizationUnitId, Guid? tenantId) { UserId = userId; OrganizationUnitId = organizationUnitId; TenantId = tenantId; }
        public override object[] GetKeys() => new object[] { UserId, OrganizationUnitId };
    }

    /// <summary>A role.</summary>
    public class IdentityRole : AggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; protected set; }
        public virtual string Name { get; protected internal set; }
        public virtual string NormalizedName { get; protected internal set; }
        public virtual bool IsDefault { get; set; }
        public virtual bool IsStatic { get; set; }
        public virtual bool IsPublic { get; set; }
        protected IdentityRole() { }
        public IdentityRole(Guid id, string name, Guid? tenantId = null) : base(id) { Name = name; NormalizedName = name?.ToUpperInvariant(); TenantId = tenantId; }
    }

    /// <summary>An organization unit.</summary>
    public class OrganizationUnit : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; protected set; }
        public virtual Guid? ParentId { get; internal set; }
        public virtual string Code { get; internal set; }
        public virtual string DisplayName { get; set; }
        protected OrganizationUnit() { }
        public OrganizationUnit(Guid id, string displayName, Guid? parentId = null, Guid? tenantId = null) : base(id) { DisplayName = displayName; ParentId = parentId; TenantId = tenantId; }
    }

    /// <summary>The users' repository.</summary>
    public interface IIdentityUserRepository : IBasicRepository<IdentityUser, Guid>
    {
        Task<List<IdentityUser>> GetListAsync(string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, string filter = null,
            bool includeDetails = false, Guid? roleId = null, Guid? organizationUnitId = null, string userName = null, string phoneNumber = null,
            string emailAddress = null, string name = null, string surname = null, bool? isLockedOut = null, bool? notActive = null,
            bool? emailConfirmed = null, bool? isExternal = null, DateTime? maxCreationTime = null, DateTime? minCreationTime = null,
            DateTime? maxModifitionTime = null, DateTime? minModifitionTime = null, CancellationToken cancellationToken = default);
    }

    /// <summary>The roles' repository.</summary>
    public interface IIdentityRoleRepository : IBasicRepository<IdentityRole, Guid> { }

    /// <summary>Creates and changes users.</summary>
    public class IdentityUserManager(IIdentityUserRepository userRepository, IIdentityRoleRepository roleRepository, IRepository<OrganizationUnit, Guid> organizationUnitRepository) : DomainService
    {
        private static readonly PasswordHasher<IdentityUser> Hasher = new();

        public virtual async Task<IdentityResult> CreateAsync(IdentityUser user, string password)
        {
            // Only the password length and a duplicate user name are checked. ABP's manager runs
            // ASP.NET Core Identity's configured password and user validators, which by default
            // also demand digits, upper- and lowercase letters and a symbol, and it checks the
            // email.
            if (string.IsNullOrEmpty(password) || password.Length < 6)
                return IdentityResult.Failed(new IdentityError { Code = "PasswordTooShort", Description = "Passwords must be at least 6 characters." });
            if ((await userRepository.GetListAsync(x => x.NormalizedUserName == user.NormalizedUserName)).Count > 0)
                return IdentityResult.Failed(new IdentityError { Code = "DuplicateUserName", Description = $"Username '{user.UserName}' is already taken." });
            user.PasswordHash = Hasher.HashPassword(user, password);
            await userRepository.InsertAsync(user, autoSave: true);
            return IdentityResult.Success;
        }

        public virtual async Task<IdentityResult> CreateAsync(IdentityUser user)
        {
            // This overload inserts without running any user validation.
            await userRepository.InsertAsync(user, autoSave: true);
            return IdentityResult.Success;
        }

        public virtual bool CheckPassword(IdentityUser user, string password)
            => user.PasswordHash != null && Hasher.VerifyHashedPassword(user, user.PasswordHash, password) != PasswordVerificationResult.Failed;

        /// <summary>
        /// The security stamp is not renewed and the address is not validated, unlike ASP.NET Core
        /// Identity's SetEmailAsync.
        /// </summary>
        public virtual async Task<IdentityResult> SetEmailAsync(IdentityUser user, string email)
        {
            user.Email = email;
            user.NormalizedEmail = email?.ToUpperInvariant();
            user.EmailConfirmed = false;
            await userRepository.UpdateAsync(user, autoSave: true);
            return IdentityResult.Success;
        }

        /// <summary>Gives the user every role marked default.</summary>
        public virtual async Task<IdentityResult> AddDefaultRolesAsync(IdentityUser user)
        {
            foreach (var role in await roleRepository.GetListAsync(r => r.IsDefault)) user.AddRole(role.Id);
            await userRepository.UpdateAsync(user, autoSave: true);
            return IdentityResult.Success;
        }

        public virtual async Task AddToOrganizationUnitAsync(Guid userId, Guid ouId)
        {
            var user = await (await userRepository.WithDetailsAsync(u => u.OrganizationUnits)).FirstOrDefaultAsyncSafe(u => u.Id == userId)
                ?? throw new EntityNotFoundException(typeof(IdentityUser), userId);
            _ = await organizationUnitRepository.GetAsync(ouId);
            user.AddOrganizationUnit(ouId);
            await userRepository.UpdateAsync(user);
        }

        public virtual Task<IdentityUser> FindByIdAsync(string userId) => userRepository.FindAsync(Guid.Parse(userId));
    }

    internal static class QueryableHelper
    {
        public static Task<T> FirstOrDefaultAsyncSafe<T>(this IQueryable<T> query, System.Linq.Expressions.Expression<Func<T, bool>> predicate)
            => Microsoft.EntityFrameworkCore.EntityFrameworkQueryableExtensions.FirstOrDefaultAsync(query, predicate);
    }

    /// <summary>Checks identity results.</summary>
    public static class AbpIdentityResultExtensions
    {
        public static void CheckErrors(this IdentityResult identityResult)
        {
            if (identityResult.Succeeded) return;
            // ABP throws its AbpIdentityResultException, a business exception with localized
            // messages. This stub throws a UserFriendlyException that joins the descriptions and
            // carries the first error's code.
            throw new UserFriendlyException(string.Join(", ", identityResult.Errors.Select(e => e.Description)), identityResult.Errors.First().Code);
        }
    }

    /// <summary>A user as the identity API gives it.</summary>
    public class IdentityUserDto : ExtensibleFullAuditedEntityDto<Guid>
    {
        public Guid? TenantId { get; set; }
        public string UserName { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public bool EmailConfirmed { get; set; }
        public string PhoneNumber { get; set; }
        public bool PhoneNumberConfirmed { get; set; }
        public bool IsActive { get; set; }
        public bool LockoutEnabled { get; set; }
        public DateTimeOffset? LockoutEnd { get; set; }
        public string ConcurrencyStamp { get; set; }
    }

    /// <summary>ABP's identity domain module.</summary>
    public class AbpIdentityDomainModule : AbpModule { }

    /// <summary>ABP's identity application contracts module.</summary>
    public class AbpIdentityApplicationContractsModule : AbpModule { }
}
