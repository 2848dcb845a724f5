using QuaviNia.XTime.Store.Enum.Store;
using Volo.Abp.Application.Dtos;

namespace QuaviNia.XTime.Store.Store.App.Dtos;

/// <summary>
/// The signed-in customer: the user, the stores the user is a customer of and the user's own code.
/// </summary>
public class StoreCustomersDto
{
    public StoreCustomerUserDto User { get; set; }
    public List<StoreCustomersStoreDto> Stores { get; set; }
    public string UserCode { get; set; }
}

/// <summary>
/// The user account of a customer.
/// </summary>
public class StoreCustomerUserDto : EntityDto<Guid>
{
    public string UserName { get; set; }
    public string Name { get; set; }
    public string PhoneNumber { get; set; }
    public string Email { get; set; }
}

/// <summary>
/// A store the customer belongs to.
/// </summary>
public class StoreCustomersStoreDto : EntityDto<Guid>
{
    public Guid ChannelId { get; set; }
    public string Code { get; set; }
    public string Name { get; set; }
    public string Epithet { get; set; }
    public string Logo { get; set; }
    public string Thumb { get; set; }
    public string Image { get; set; }
    public List<StorePhoneConfigDto> Phone { get; set; }
    public List<StoreEmailConfigDto> Email { get; set; }
    public Guid? ProvinceId { get; set; }
    public Guid? CityId { get; set; }
    public Guid? CountyId { get; set; }
    public decimal Longitude { get; set; }
    public decimal Latitude { get; set; }
    public string Synopsis { get; set; }
    public StoreStatus Status { get; set; }
    public StoreBusinessHoursDto BusinessHours { get; set; }
    public string Address { get; set; }
    public int PrincipalType { get; set; }
    public PrincipalCertStatus PrincipalCertStatus { get; set; }
    public string PrincipalName { get; set; }
    public string PrincipalPhone { get; set; }
    public string PrincipalCertName { get; set; }
    public string SEOTitle { get; set; }
    public string SEOKeywords { get; set; }
    public string SEODescription { get; set; }
    public DateTime? EstablishmentTime { get; set; }
    public string Advantage { get; set; }
    public bool IsTop { get; set; }
    public bool IsHot { get; set; }
    public decimal Score { get; set; }
    public int ViewCount { get; set; }
    public int ShareCount { get; set; }
    public int FavoriteCount { get; set; }
    public int VirtualViewCount { get; set; }
    public int VirtualShareCount { get; set; }
    public int VirtualFavoriteCount { get; set; }
    public decimal MinPrice { get; set; }
    public decimal MaxPrice { get; set; }
    public int CarryingCapacity { get; set; }
    public int Sort { get; set; }
}

/// <summary>
/// A store's opening hours, stored as JSON on the store.
/// </summary>
public class StoreBusinessHoursDto
{
    /// <summary>Open days of the week, 0 = Sunday .. 6 = Saturday.</summary>
    public List<int> Weekdays { get; set; }
    /// <summary>Opening time, e.g. "09:00".</summary>
    public string StartTime { get; set; }
    /// <summary>Closing time, e.g. "21:00".</summary>
    public string EndTime { get; set; }
}

/// <summary>
/// One of a store's phone numbers, stored in a JSON list on the store.
/// </summary>
public class StorePhoneConfigDto
{
    public string Name { get; set; }
    public string Phone { get; set; }
}

/// <summary>
/// One of a store's e-mail addresses, stored in a JSON list on the store.
/// </summary>
public class StoreEmailConfigDto
{
    public string Name { get; set; }
    public string Email { get; set; }
}

/// <summary>A store payment channel's settings (PaymentChannels.Config).</summary>
public class StorePaymentChannelsConfigDto
{
    public string ApiUrl { get; set; }
    public string MerId { get; set; }
    public string TerId { get; set; }
    public string PfxFileName { get; set; }
    public string PrivatePw { get; set; }
    public string CerFileName { get; set; }
    public string SubMchId { get; set; }
    public string SharingMerId { get; set; }
}

/// <summary>
/// A store's category counters to move: the content leaves the old categories and joins the new ones.
/// </summary>
public class CategoryUpdateDto
{
    public Guid? TenantId { get; set; }
    public Guid StoreId { get; set; }
    public List<Guid> OldCategoryIds { get; set; } = new();
    public List<Guid> NewCategoryIds { get; set; } = new();
}

/// <summary>
/// A store's category counters to raise for new content.
/// </summary>
public class CategoryCreateDto
{
    public Guid? TenantId { get; set; }
    public Guid StoreId { get; set; }
    public List<Guid> NewCategoryIds { get; set; } = new();
}

/// <summary>
/// A store's category counters to lower for removed content.
/// </summary>
public class CategoryDeleteDto
{
    public Guid? TenantId { get; set; }
    public Guid StoreId { get; set; }
    public List<Guid> OldCategoryIds { get; set; } = new();
}
