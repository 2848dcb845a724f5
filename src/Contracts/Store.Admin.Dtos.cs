using QuaviNia.XTime.Site.User.App.Dtos;
using QuaviNia.XTime.Store.Enum.Store;
using Volo.Abp.Application.Dtos;

namespace QuaviNia.XTime.Store.Store.Admin.Dtos;

/// <summary>
/// A store with its descriptions and categories (admin).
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
    public string Description { get; set; }
    public string Description1 { get; set; }
    public string Description2 { get; set; }
    public string Description3 { get; set; }
    public string Description4 { get; set; }
    public string Description5 { get; set; }
    public string Description6 { get; set; }
    public string Description7 { get; set; }
    public string Description8 { get; set; }
    public string Description9 { get; set; }
    public string Description10 { get; set; }
    /// <summary>The categories the store is listed under; unset when it has none.</summary>
    public List<StoresDtoCategory> Categories { get; set; }
}

/// <summary>
/// A store in the admin store list.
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
    public int PrincipalType { get; set; }
    public PrincipalCertStatus PrincipalCertStatus { get; set; }
    public string PrincipalName { get; set; }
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
/// The store just created (admin).
/// </summary>
public class StoresCreateResponseDto : EntityDto<Guid>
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
/// The store just changed (admin).
/// </summary>
public class StoresUpdateResponseDto : EntityDto<Guid>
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
/// A category a store is listed under.
/// </summary>
public class StoresDtoCategory
{
    public Guid Id { get; set; }
    public string Title { get; set; }
}

/// <summary>
/// The store of a store user (admin).
/// </summary>
public class StoreUsersStoreDto : EntityDto<Guid>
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
/// A user's link to a store, with the user, the store and the user's organization units (admin).
/// </summary>
public class StoreUsersDto : EntityDto<Guid>
{
    public Guid UserId { get; set; }
    public Guid StoreId { get; set; }
    public UserStatus Status { get; set; }
    public DateTime CreateDate { get; set; }
    public string StaffName { get; set; }
    public string StaffNo { get; set; }
    public string StaffPhone { get; set; }
    public CurrentUserDto User { get; set; }
    public StoreUsersStoreDto Store { get; set; }
    /// <summary>Ids of the user's organization units.</summary>
    public List<Guid> OrganizationUnits { get; set; }
}

/// <summary>
/// A reviewed link of a user to a store (admin).
/// </summary>
public class StoreUsersUpdateResponseDto : EntityDto<Guid>
{
    public Guid UserId { get; set; }
    public Guid StoreId { get; set; }
    public UserStatus Status { get; set; }
    public DateTime CreateDate { get; set; }
    public string StaffName { get; set; }
    public string StaffNo { get; set; }
    public string StaffPhone { get; set; }
    /// <summary>Ids of the organization units the user was added to.</summary>
    public List<Guid> Organizations { get; set; }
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
