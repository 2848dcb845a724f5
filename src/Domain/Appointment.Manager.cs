using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Store.Enum.Appointment;
using QuaviNia.XTime.Store.Store;

namespace QuaviNia.XTime.Store.Appointment.Manager;

/// <summary>Builds appointment orders: the SKU must exist and be enabled, the slot must lie ahead.</summary>
public class AppointmentOrdersManager(IAppointmentSKUsRepository skusRepository) : DomainService
{
    /// <summary>
    /// A pending order of the customer for the SKU and time range, in the SKU's store; not inserted.
    /// </summary>
    public async Task<AppointmentOrders> CreateAsync(Guid userId, Guid skuId, string userName,
        DateTime appointmentStartDateTime, DateTime appointmentEndDateTime, string appointmentPhone,
        string message, string config)
    {
        var sku = await skusRepository.FirstOrDefaultAsync(x => x.Id == skuId).ConfigureAwait(false);
        if (sku is null || sku.Status != (int)AppointmentSKUStatus.Enabled)
            throw new DataNotExistsErrorException(nameof(skuId));
        if (appointmentEndDateTime <= appointmentStartDateTime)
            throw new ParameterValueErrorException(nameof(appointmentEndDateTime));
        if (appointmentStartDateTime < Clock.Now)
            throw new ParameterValueErrorException(nameof(appointmentStartDateTime));

        return new AppointmentOrders(GuidGenerator.Create(), sku.StoreId, sku.Id)
        {
            CreatorId = userId,
            UserName = userName,
            AppointmentStartDateTime = appointmentStartDateTime,
            AppointmentEndDateTime = appointmentEndDateTime,
            AppointmentPhone = appointmentPhone,
            Message = message,
            Config = config,
            Status = OrderStatus.Pending
        };
    }
}

/// <summary>Builds SKUs of a store.</summary>
public class AppointmentSKUsManager(IStoresRepository storesRepository) : DomainService
{
    /// <summary>
    /// A SKU of the store (in the store's channel) with its id already set, so links can name it
    /// before it is inserted; not inserted.
    /// </summary>
    public async Task<AppointmentSKUs> CreateAsync(Guid storeId, string title, string synopsis, string code,
        string barCode, decimal price, decimal marketPrice, string thumb, string images, bool isTop, bool isHot,
        int sort, int status, bool isDefault, string seoTitle, string seoDescription, string seoKeywords,
        bool isActive, bool isVisable, int ordersCount)
    {
        var store = await storesRepository.GetAsync(storeId).ConfigureAwait(false);
        return new AppointmentSKUs(GuidGenerator.Create(), store.Id, store.ChannelId)
        {
            Title = title,
            Synopsis = synopsis,
            Code = code,
            BarCode = barCode,
            Price = price,
            MarketPrice = marketPrice,
            Thumb = thumb,
            Images = images,
            IsTop = isTop,
            IsHot = isHot,
            Sort = sort,
            Status = status,
            IsDefault = isDefault,
            SEOTitle = seoTitle,
            SEODescription = seoDescription,
            SEOKeywords = seoKeywords,
            IsActive = isActive,
            IsVisable = isVisable,
            OrdersCount = ordersCount
        };
    }
}

/// <summary>Builds the links of SKUs to their attributes.</summary>
public class AppointmentSKUAttributesManager : DomainService
{
    /// <summary>The link of the SKU to the attribute; not inserted.</summary>
    public Task<AppointmentSKUAttributes> Create(Guid? tenantId, Guid storeId, Guid skuId, Guid attributeId)
        => Task.FromResult(new AppointmentSKUAttributes(tenantId, storeId, skuId, attributeId));
}

/// <summary>Builds the detail rows of SKUs.</summary>
public class AppointmentSKUInfosManager : DomainService
{
    /// <summary>
    /// The details of the SKU; not inserted. <paramref name="ownerStoreId"/> is the store that
    /// writes them, which the one caller passes as the SKU's own store.
    /// </summary>
    public Task<AppointmentSKUInfos> CreateAsync(Guid? tenantId, Guid storeId, Guid channelId, Guid ownerStoreId,
        Guid skuId, string description)
        => Task.FromResult(new AppointmentSKUInfos(GuidGenerator.Create(), tenantId, storeId, channelId, skuId, description));
}
