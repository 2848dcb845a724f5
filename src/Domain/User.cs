using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;
using Volo.Abp.MultiTenancy;

namespace QuaviNia.XTime.Store.User;

/// <summary>
/// A staff member of a store (a technician or other employee shown to customers). UserId links the
/// staff member to a sign-in user, PersonageId to a personage; State 0 marks a live row.
/// </summary>
public class StaffInfos : AggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public Guid StoreId { get; set; }
    public Guid? UserId { get; set; }
    public Guid? PersonageId { get; set; }
    public string Name { get; set; }
    public string Position { get; set; }
    public string Avatar { get; set; }
    public string Synopsis { get; set; }
    public string Desctription { get; set; }
    public int Sort { get; set; }
    public bool IsShow { get; set; }
    public int State { get; set; }

    protected StaffInfos() { }

    public StaffInfos(Guid id, Guid storeId, Guid? userId, Guid? personageId, string name, string position, string avatar,
        string synopsis, string desctription, int sort, bool isShow) : base(id)
    {
        StoreId = storeId;
        UserId = userId;
        PersonageId = personageId;
        Name = name;
        Position = position;
        Avatar = avatar;
        Synopsis = synopsis;
        Desctription = desctription;
        Sort = sort;
        IsShow = isShow;
    }
}

/// <summary>Repository of the staff rows.</summary>
public interface IStaffInfosRepository : IRepository<StaffInfos, Guid>
{
}

/// <summary>The identity users (sign-in accounts), as the store module reads them.</summary>
public interface IUsersRepository : IRepository<IdentityUser, Guid>
{
}

/// <summary>
/// The users' NickName and MobileNumber extra properties, kept in columns of their own as well so
/// that queries can filter on them.
/// </summary>
public class IdentityUserExtraColumnsConfiguration : Microsoft.EntityFrameworkCore.IEntityTypeConfiguration<IdentityUser>
{
    public void Configure(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder<IdentityUser> builder)
    {
        builder.Property<string>("NickName");
        builder.Property<string>("MobileNumber");
    }
}
