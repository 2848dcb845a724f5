using QuaviNia.XTime.Store.Enum.Store;
using Volo.Abp.Application.Dtos;

namespace QuaviNia.XTime.Store.Store.Public.Dtos;

/// <summary>
/// A store in the public store list; the counters include the virtual counts.
/// </summary>
public class StoresPageDto : EntityDto<Guid>
{
    public Guid ChannelId { get; set; }
    public string Code { get; set; }
    public string Name { get; set; }
    public string Epithet { get; set; }
    public string Logo { get; set; }
    public string Thumb { get; set; }
    public string Image { get; set; }
    public Guid? ProvinceId { get; set; }
    public Guid? CityId { get; set; }
    public Guid? CountyId { get; set; }
    public decimal Longitude { get; set; }
    public decimal Latitude { get; set; }
    public string Synopsis { get; set; }
    public StoreStatus Status { get; set; }
    public string Address { get; set; }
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
    public decimal MinPrice { get; set; }
    public decimal MaxPrice { get; set; }
    public int CarryingCapacity { get; set; }
    public int Sort { get; set; }
}

/// <summary>
/// A store's public details; the counters include the virtual counts.
/// </summary>
public class StoresDto : EntityDto<Guid>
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
    public decimal MinPrice { get; set; }
    public decimal MaxPrice { get; set; }
    public int CarryingCapacity { get; set; }
    public int Sort { get; set; }
}

/// <summary>
/// A site category a store is listed under.
/// </summary>
public class CategoriesPageDto : EntityDto<Guid>
{
    public Guid ChannelId { get; set; }
    public string Title { get; set; }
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

/// <summary>
/// Which store's categories to list, in one channel, and the page.
/// </summary>
public class CategoriesPageRequestDto
{
    public Guid StoreId { get; set; }
    public Guid ChannelId { get; set; }
    /// <summary>Page number, from 1.</summary>
    public int PageIndex { get; set; } = 1;
    public int PageSize { get; set; } = 10;
    /// <summary>Rows before the page: (PageIndex - 1) * PageSize.</summary>
    public int GetSkipCount() => (Math.Max(PageIndex, 1) - 1) * PageSize;
}
