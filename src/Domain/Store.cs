using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using QuaviNia.XTime.Store.Enum.Store;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace QuaviNia.XTime.Store.Store;

/// <summary>
/// A store. Phone, Email and BusinessHours hold JSON text written by the store services.
/// </summary>
public class Stores : AggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid ChannelId { get; internal set; }
    public virtual Guid SiteId { get; internal set; }
    public virtual Guid CategoryId { get; internal set; }
    public virtual bool IsOnce { get; internal set; }
    public virtual string Code { get; internal set; }
    public virtual string Name { get; internal set; }
    public virtual string Epithet { get; internal set; }
    public virtual string Logo { get; internal set; }
    public virtual string Thumb { get; internal set; }
    public virtual string Image { get; internal set; }
    /// <summary>JSON list of phone entries.</summary>
    public virtual string Phone { get; internal set; }
    /// <summary>JSON list of e-mail entries.</summary>
    public virtual string Email { get; internal set; }
    public virtual Guid? ProvinceId { get; internal set; }
    public virtual Guid? CityId { get; internal set; }
    public virtual Guid? CountyId { get; internal set; }
    public virtual decimal Longitude { get; internal set; }
    public virtual decimal Latitude { get; internal set; }
    public virtual string Synopsis { get; internal set; }
    public virtual StoreStatus Status { get; internal set; }
    /// <summary>JSON object of the opening hours.</summary>
    public virtual string BusinessHours { get; internal set; }
    public virtual string Address { get; internal set; }
    public virtual int PrincipalType { get; internal set; }
    public virtual PrincipalCertStatus PrincipalCertStatus { get; internal set; }
    public virtual string PrincipalName { get; internal set; }
    public virtual string PrincipalPhone { get; internal set; }
    public virtual string PrincipalCertName { get; internal set; }
    public virtual string SEOTitle { get; internal set; }
    public virtual string SEOKeywords { get; internal set; }
    public virtual string SEODescription { get; internal set; }
    public virtual DateTime? EstablishmentTime { get; internal set; }
    public virtual string Advantage { get; internal set; }
    public virtual bool IsTop { get; internal set; }
    public virtual bool IsHot { get; internal set; }
    public virtual decimal Score { get; internal set; }
    public virtual int ViewCount { get; internal set; }
    public virtual int ShareCount { get; internal set; }
    public virtual int FavoriteCount { get; internal set; }
    public virtual int VirtualViewCount { get; internal set; }
    public virtual int VirtualShareCount { get; internal set; }
    public virtual int VirtualFavoriteCount { get; internal set; }
    public virtual decimal MinPrice { get; internal set; }
    public virtual decimal MaxPrice { get; internal set; }
    public virtual int CarryingCapacity { get; internal set; }
    public virtual int Sort { get; internal set; }
    /// <summary>Image paths joined by '|'.</summary>
    public virtual string MainImages { get; internal set; }
    /// <summary>Licence image paths joined by '|'.</summary>
    public virtual string LicenseImages { get; internal set; }
    public virtual string BusinessStartTime { get; internal set; }
    public virtual string BusinessEndTime { get; internal set; }

    protected Stores() { }

    public Stores(Guid id, Guid channelId, string code, string name) : base(id)
    {
        ChannelId = channelId;
        Code = code;
        Name = name;
        MainImages = LicenseImages = string.Empty;
    }

    public virtual void SetImage(string image) => Image = image;

    public virtual void SetThumb(string thumb) => Thumb = thumb;

    /// <summary>Who holds the store (shown as its tenant's name).</summary>
    public virtual string Holder { get; internal set; }
    public virtual Guid? TenantId { get; set; }
    /// <summary>0 marks a live row.</summary>
    public virtual int State { get; set; }
}

/// <summary>
/// A store's long descriptions, one row per store.
/// </summary>
public class StoreInfos : AggregateRoot<Guid>, IMultiTenant, ISoftDelete
{
    public virtual Guid? TenantId { get; protected set; }
    public virtual Guid StoreId { get; protected set; }
    public virtual string Description { get; internal set; }
    public virtual string Description1 { get; internal set; }
    public virtual string Description2 { get; internal set; }
    public virtual string Description3 { get; internal set; }
    public virtual string Description4 { get; internal set; }
    public virtual string Description5 { get; internal set; }
    public virtual string Description6 { get; internal set; }
    public virtual string Description7 { get; internal set; }
    public virtual string Description8 { get; internal set; }
    public virtual string Description9 { get; internal set; }
    public virtual string Description10 { get; internal set; }
    public virtual int ResidualTimes { get; internal set; }
    public virtual bool IsDeleted { get; set; }

    protected StoreInfos() { }

    public StoreInfos(Guid id, Guid? tenantId, Guid storeId) : base(id)
    {
        TenantId = tenantId;
        StoreId = storeId;
    }
}

/// <summary>
/// A user's link to a store (staff or owner), with its review status.
/// </summary>
public class Users : AggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid UserId { get; protected set; }
    public virtual Guid StoreId { get; protected set; }
    /// <summary>The channel of the linked store.</summary>
    public virtual Guid ChannelId { get; internal set; }
    public virtual UserStatus Status { get; internal set; }
    public virtual DateTime CreateDate { get; protected set; }
    public virtual string StaffName { get; internal set; }
    public virtual string StaffNo { get; internal set; }
    public virtual string StaffPhone { get; internal set; }

    protected Users() { }

    public Users(Guid id, Guid userId, Guid storeId, string staffName, string staffNo, string staffPhone, UserStatus status, DateTime createDate) : base(id)
    {
        UserId = userId;
        StoreId = storeId;
        StaffName = staffName;
        StaffNo = staffNo;
        StaffPhone = staffPhone;
        Status = status;
        CreateDate = createDate;
    }

    public virtual Guid? TenantId { get; set; }
    /// <summary>The personage this user is shown as, if any.</summary>
    public virtual Guid? PersonageId { get; set; }
    /// <summary>0 marks a live row.</summary>
    public virtual int State { get; set; }
    /// <summary>Whether the user is the store's own account rather than a staff member.</summary>
    public virtual bool IsStore { get; set; }
}

/// <summary>
/// A customer bound to a store.
/// </summary>
public class Customers : AggregateRoot<Guid>
{
    public virtual Guid UserId { get; set; }
    public virtual Guid StoreId { get; set; }
    public virtual string CustomerName { get; set; }
    public virtual string CustomerNo { get; set; }
    public virtual DateTime CreateDate { get; set; }

    protected Customers() { }

    public Customers(Guid id, Guid userId, Guid storeId, string customerName, string customerNo, DateTime createDate) : base(id)
    {
        UserId = userId;
        StoreId = storeId;
        CustomerName = customerName;
        CustomerNo = customerNo;
        CreateDate = createDate;
    }
}

/// <summary>
/// A store's own link to a site category, with the number of contents filed under it.
/// </summary>
public class Categories : Entity, IMultiTenant
{
    public virtual Guid? TenantId { get; protected set; }
    public virtual Guid StoreId { get; protected set; }
    public virtual Guid CategoryId { get; protected set; }
    public virtual int ContentQuantity { get; set; }

    protected Categories() { }

    public Categories(Guid? tenantId, Guid storeId, Guid categoryId, int contentQuantity)
    {
        TenantId = tenantId;
        StoreId = storeId;
        CategoryId = categoryId;
        ContentQuantity = contentQuantity;
    }

    public override object[] GetKeys() => new object[] { StoreId, CategoryId };
}

/// <summary>
/// The categories a store is listed under.
/// </summary>
public class StoreCategories : Entity, IMultiTenant
{
    public virtual Guid? TenantId { get; protected set; }
    public virtual Guid StoreId { get; protected set; }
    public virtual Guid CategoryId { get; protected set; }

    protected StoreCategories() { }

    public StoreCategories(Guid? tenantId, Guid storeId, Guid categoryId)
    {
        TenantId = tenantId;
        StoreId = storeId;
        CategoryId = categoryId;
    }

    public override object[] GetKeys() => new object[] { StoreId, CategoryId };
}

/// <summary>
/// Key of <see cref="Categories"/>: one row per store and category; its own table, apart from the
/// site's Categories.
/// </summary>
public class CategoriesConfiguration : IEntityTypeConfiguration<Categories>
{
    public void Configure(EntityTypeBuilder<Categories> builder)
        => builder.ToTable("StoreContentCategories").HasKey(x => new { x.StoreId, x.CategoryId });
}

/// <summary>Table of <see cref="Users"/>, named after its repository, apart from other modules' users.</summary>
public class UsersConfiguration : IEntityTypeConfiguration<Users>
{
    public void Configure(EntityTypeBuilder<Users> builder) => builder.ToTable("StoreUsers");
}

/// <summary>Table of <see cref="Customers"/>, named after its repository.</summary>
public class CustomersConfiguration : IEntityTypeConfiguration<Customers>
{
    public void Configure(EntityTypeBuilder<Customers> builder) => builder.ToTable("StoreCustomers");
}

/// <summary>Key of <see cref="StoreCategories"/>: one row per store and category.</summary>
public class StoreCategoriesConfiguration : IEntityTypeConfiguration<StoreCategories>
{
    public void Configure(EntityTypeBuilder<StoreCategories> builder) => builder.HasKey(x => new { x.StoreId, x.CategoryId });
}

/// <summary>The stores.</summary>
public interface IStoresRepository : IRepository<Stores, Guid> { }

/// <summary>The stores' descriptions.</summary>
public interface IStoreInfosRepository : IRepository<StoreInfos, Guid> { }

/// <summary>The users' links to stores.</summary>
public interface IStoreUsersRepository : IRepository<Users, Guid> { }

/// <summary>The store customers.</summary>
public interface IStoreCustomersRepository : IRepository<Customers, Guid> { }

/// <summary>The stores' own category links with their content counts.</summary>
public interface ICategoriesRepository : IRepository<Categories> { }

/// <summary>The categories stores are listed under.</summary>
public interface IStoreCategoriesRepository : IRepository<StoreCategories> { }

/// <summary>
/// A store's pin-to-top details (JSON text), one row per store.
/// </summary>
public class StoreTopDetails : Entity, IMultiTenant
{
    public virtual Guid? TenantId { get; protected set; }
    public virtual Guid StoreId { get; set; }
    public virtual bool IsPublished { get; set; }
    /// <summary>JSON text of the details.</summary>
    public virtual string Details { get; set; }

    protected StoreTopDetails() { }

    public StoreTopDetails(Guid? tenantId, Guid storeId, bool isPublished, string details)
    {
        TenantId = tenantId;
        StoreId = storeId;
        IsPublished = isPublished;
        Details = details;
    }

    public override object[] GetKeys() => new object[] { StoreId };
}

/// <summary>Key of <see cref="StoreTopDetails"/>: the store.</summary>
public class StoreTopDetailsConfiguration : IEntityTypeConfiguration<StoreTopDetails>
{
    public void Configure(EntityTypeBuilder<StoreTopDetails> builder) => builder.HasKey(x => x.StoreId);
}

/// <summary>A store's custom attribute (no members read yet).</summary>
public class StoreAttributes : AggregateRoot<Guid>
{
    protected StoreAttributes() { }
}

/// <summary>A store's bank card (no members read yet).</summary>
public class StoreBankCards : AggregateRoot<Guid>
{
    protected StoreBankCards() { }
}

/// <summary>An attribute (no members read yet).</summary>
public class Attributes : AggregateRoot<Guid>
{
    protected Attributes() { }
}

/// <summary>The stores' pin-to-top details.</summary>
public interface IStoreTopDetailsRepository : IRepository<StoreTopDetails> { }

/// <summary>The stores' custom attributes.</summary>
public interface IStoreAttributesRepository : IRepository<StoreAttributes, Guid> { }

/// <summary>The stores' bank cards.</summary>
public interface IStoreBankCardsRepository : IRepository<StoreBankCards, Guid> { }

/// <summary>The attributes.</summary>
public interface IAttributesRepository : IRepository<Attributes, Guid> { }
