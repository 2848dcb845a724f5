/*
 * Defines the appointment model: bookable SKUs of a store, attribute categories and attributes per
 * channel, link rows tying SKUs to attributes and to categories, per-SKU detail rows, and
 * customers' orders, each with a repository interface. A SKU carries its StoreId and ChannelId,
 * and the other rows point to it by SKUId. The two link entities have composite keys, declared
 * both in GetKeys and in their EF Core configurations, and the two must name the same properties
 * in the same order. Orders copy the SKU's StoreId when AppointmentOrdersManager builds them.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;
using QuaviNia.XTime.Store.Enum.Appointment;

namespace QuaviNia.XTime.Store.Appointment;

/// <summary>
/// A bookable service variant of a store. Code joins the codes of its spec attributes; Status 1
/// means enabled (see AppointmentSKUStatus).
/// </summary>
public class AppointmentSKUs : AggregateRoot<Guid>
{
    /// <summary>
    /// Set only through the public constructor's arguments; AppointmentSKUsManager takes both from
    /// the store it loads, so a SKU sits in its store's channel.
    /// </summary>
    public Guid StoreId { get; set; }
    public Guid ChannelId { get; set; }
    public string Title { get; set; }
    public string Synopsis { get; set; }
    public string Code { get; set; }
    public string BarCode { get; set; }
    public decimal Price { get; set; }
    public decimal MarketPrice { get; set; }
    public string Thumb { get; set; }
    public string Images { get; set; }
    public bool IsTop { get; set; }
    public bool IsHot { get; set; }
    public int Sort { get; set; }
    /// <summary>
    /// Kept as int, not the enum: AppointmentOrdersManager compares it with
    /// (int)AppointmentSKUStatus.Enabled, so only 1 lets orders be built and 0 or any other number
    /// refuses them.
    /// </summary>
    public int Status { get; set; }
    public bool IsDefault { get; set; }
    public bool IsActive { get; set; }
    public bool IsVisable { get; set; }
    public int OrdersCount { get; set; }
    /// <summary>
    /// AppointmentSKUsManager.CreateAsync sets none of Stock, TimeStart and TimeEnd, so a new SKU
    /// has 0, null and null here.
    /// </summary>
    public int Stock { get; set; }
    public DateTime? TimeStart { get; set; }
    public DateTime? TimeEnd { get; set; }
    public string SEOTitle { get; set; }
    public string SEODescription { get; set; }
    public string SEOKeywords { get; set; }

    /// <summary>
    /// Parameterless constructor for EF Core to materialise rows.
    /// </summary>
    protected AppointmentSKUs() { }

    /// <summary>
    /// The id comes from the caller's GuidGenerator, so links and detail rows can name the SKU
    /// before it is inserted.
    /// </summary>
    public AppointmentSKUs(Guid id, Guid storeId, Guid channelId) : base(id)
    {
        StoreId = storeId;
        ChannelId = channelId;
    }

    /// <summary>
    /// These setters change the entity only; saving it is the caller's part.
    /// </summary>
    public void SetIsHot(bool isHot) => IsHot = isHot;

    public void SetIsTop(bool isTop) => IsTop = isTop;

    public void SetSort(int sort) => Sort = sort;
}

/// <summary>An attribute category of a channel (for example "duration"); Status 1 means enabled.</summary>
public class AppointmentCategories : AggregateRoot<Guid>
{
    public Guid ChannelId { get; set; }
    public string Name { get; set; }
    public int Sort { get; set; }
    public int Status { get; set; }
    /// <summary>
    /// BaseAttribute (0) or Spec (1); only Spec attributes make up the SKU's Code.
    /// </summary>
    public AppointmentCategoriesType Type { get; set; }

    protected AppointmentCategories() { }

    public AppointmentCategories(Guid id, Guid channelId, string name, AppointmentCategoriesType type, int status, int sort) : base(id)
    {
        ChannelId = channelId;
        Name = name;
        Type = type;
        Status = status;
        Sort = sort;
    }
}

/// <summary>An attribute value under a category (for example "60 minutes", code "60").</summary>
public class AppointmentAttributes : AggregateRoot<Guid>
{
    public Guid ChannelId { get; set; }
    /// <summary>
    /// The category this value belongs to; the attribute's ChannelId is stored separately from it.
    /// </summary>
    public Guid CategoryId { get; set; }
    public string Code { get; set; }
    public string Name { get; set; }
    public int Sort { get; set; }

    protected AppointmentAttributes() { }

    public AppointmentAttributes(Guid id, Guid channelId, Guid categoryId, string code, string name, int sort) : base(id)
    {
        ChannelId = channelId;
        CategoryId = categoryId;
        Code = code;
        Name = name;
        Sort = sort;
    }
}

/// <summary>The link of a SKU to one of its attributes (key SKUId + AttributeId).</summary>
public class AppointmentSKUAttributes : Entity, IMultiTenant
{
    /// <summary>
    /// With IMultiTenant, ABP's data filter limits queries to the current tenant's rows.
    /// </summary>
    public Guid? TenantId { get; set; }
    public Guid StoreId { get; set; }
    public Guid SKUId { get; set; }
    public Guid AttributeId { get; set; }

    protected AppointmentSKUAttributes() { }

    public AppointmentSKUAttributes(Guid? tenantId, Guid storeId, Guid skuId, Guid attributeId)
    {
        TenantId = tenantId;
        StoreId = storeId;
        SKUId = skuId;
        AttributeId = attributeId;
    }

    /// <summary>
    /// Must list the same properties in the same order as the HasKey call below, or ABP key lookups
    /// and EF Core's key disagree.
    /// </summary>
    public override object[] GetKeys() => new object[] { SKUId, AttributeId };
}

/// <summary>The key of AppointmentSKUAttributes.</summary>
public class AppointmentSKUAttributesConfiguration : IEntityTypeConfiguration<AppointmentSKUAttributes>
{
    /// <summary>
    /// One row per SKU and attribute pair; a second row for the same pair breaks the primary key.
    /// </summary>
    public void Configure(EntityTypeBuilder<AppointmentSKUAttributes> builder) => builder.HasKey(x => new { x.SKUId, x.AttributeId });
}

/// <summary>The details of a SKU: description, SEO texts and the booking rules.</summary>
public class AppointmentSKUInfos : Entity<Guid>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public Guid StoreId { get; set; }
    public Guid ChannelId { get; set; }
    public Guid SKUId { get; set; }
    public string Description { get; set; }
    public string SEOTitle { get; set; }
    public string SEODescription { get; set; }
    public string SEOKeywords { get; set; }
    /// <summary>
    /// None of these booking fields is set by the constructor, so a new row has 0 minutes, zero
    /// prices, null times and 0 days until they are assigned.
    /// </summary>
    public int DurationMinutes { get; set; }
    public decimal PriceMin { get; set; }
    public decimal PriceMax { get; set; }
    public TimeSpan? AppointmentStartTime { get; set; }
    public TimeSpan? AppointmentEndTime { get; set; }
    public int AadvanceAppointmentDays { get; set; }

    protected AppointmentSKUInfos() { }

    public AppointmentSKUInfos(Guid id, Guid? tenantId, Guid storeId, Guid channelId, Guid skuId, string description) : base(id)
    {
        TenantId = tenantId;
        StoreId = storeId;
        ChannelId = channelId;
        SKUId = skuId;
        Description = description;
    }
}

/// <summary>The key of an AppointmentSKUCategories row.</summary>
public class AppointmentSKUCategoriesKey
{
    /// <summary>
    /// Holds the same pair that AppointmentSKUCategories uses as its key.
    /// </summary>
    public Guid SKUId { get; set; }
    public Guid CategoryId { get; set; }
}

/// <summary>The link of a SKU to a general category (key SKUId + CategoryId).</summary>
public class AppointmentSKUCategories : Entity, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public Guid StoreId { get; set; }
    public Guid SKUId { get; set; }
    public Guid CategoryId { get; set; }

    protected AppointmentSKUCategories() { }

    public AppointmentSKUCategories(Guid? tenantId, Guid storeId, Guid skuId, Guid categoryId)
    {
        TenantId = tenantId;
        StoreId = storeId;
        SKUId = skuId;
        CategoryId = categoryId;
    }

    /// <summary>
    /// Same order as the HasKey call in AppointmentSKUCategoriesConfiguration.
    /// </summary>
    public override object[] GetKeys() => new object[] { SKUId, CategoryId };
}

/// <summary>The key of AppointmentSKUCategories.</summary>
public class AppointmentSKUCategoriesConfiguration : IEntityTypeConfiguration<AppointmentSKUCategories>
{
    /// <summary>
    /// One row per SKU and category pair.
    /// </summary>
    public void Configure(EntityTypeBuilder<AppointmentSKUCategories> builder) => builder.HasKey(x => new { x.SKUId, x.CategoryId });
}

/// <summary>
/// A customer's booking of a SKU for a time range. CreatorId is the customer; Config and
/// Attributes are JSON texts.
/// </summary>
public class AppointmentOrders : CreationAuditedAggregateRoot<Guid>
{
    /// <summary>
    /// Copied from the SKU by AppointmentOrdersManager, not chosen by the customer.
    /// </summary>
    public Guid StoreId { get; set; }
    public Guid SKUId { get; set; }
    public string UserName { get; set; }
    /// <summary>
    /// The manager requires the end to be after the start and the start to be no earlier than
    /// Clock.Now. For example, a start of 10:00 and an end of 10:00 is refused as an end-time
    /// error.
    /// </summary>
    public DateTime AppointmentStartDateTime { get; set; }
    public DateTime AppointmentEndDateTime { get; set; }
    public string AppointmentPhone { get; set; }
    public string Message { get; set; }
    public string Config { get; set; }
    /// <summary>
    /// Not set by AppointmentOrdersManager, so a new order has null here.
    /// </summary>
    public string Attributes { get; set; }
    /// <summary>
    /// Pending (0) on a new order built by the manager.
    /// </summary>
    public OrderStatus Status { get; set; }
    public string Remark { get; set; }

    protected AppointmentOrders() { }

    public AppointmentOrders(Guid id, Guid storeId, Guid skuId) : base(id)
    {
        StoreId = storeId;
        SKUId = skuId;
    }

    /// <summary>
    /// Stores the value as given, without looking at the current status; saving is up to the
    /// caller.
    /// </summary>
    public void ChangeStatus(OrderStatus status) => Status = status;

    public void ChangeRemark(string remark) => Remark = remark;
}

/// <summary>Repository of the SKUs.</summary>
public interface IAppointmentSKUsRepository : IRepository<AppointmentSKUs, Guid>
{
}

/// <summary>Repository of the attribute categories.</summary>
public interface IAppointmentCategoriesRepository : IRepository<AppointmentCategories, Guid>
{
}

/// <summary>Repository of the attributes.</summary>
public interface IAppointmentAttributesRepository : IRepository<AppointmentAttributes, Guid>
{
}

/// <summary>Repository of the SKU-attribute links.</summary>
public interface IAppointmentSKUAttributesRepository : IRepository<AppointmentSKUAttributes>
{
}

/// <summary>Repository of the SKU details.</summary>
public interface IAppointmentSKUInfosRepository : IRepository<AppointmentSKUInfos, Guid>
{
}

/// <summary>Repository of the SKU-category links.</summary>
public interface IAppointmentSKUCategoriesRepository : IRepository<AppointmentSKUCategories>
{
}

/// <summary>Repository of the appointment orders.</summary>
public interface IAppointmentOrdersRepository : IRepository<AppointmentOrders, Guid>
{
}
