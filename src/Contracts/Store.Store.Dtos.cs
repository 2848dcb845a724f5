using QuaviNia.XTime.Store.Enum.Store;
using Volo.Abp.Application.Dtos;

namespace QuaviNia.XTime.Store.Store.Store.Dtos;

/// <summary>
/// The caller's store with its categories (store side).
/// </summary>
public class StoresDto : StoresCreateResponseDto
{
    /// <summary>The categories the store is listed under; unset when it has none.</summary>
    public List<StoresDtoCategory> Categories { get; set; }
}

/// <summary>
/// The store just applied for (store side).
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
/// The store just changed (store side).
/// </summary>
public class StoresUpdateResponseDto : StoresCreateResponseDto
{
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
/// The store of a store user (store side).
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
/// The caller's link to a store, with the store; Store is unset when the caller has none.
/// </summary>
public class StoreUsersCurrentDto : EntityDto<Guid>
{
    public Guid UserId { get; set; }
    public Guid StoreId { get; set; }
    public UserStatus Status { get; set; }
    public DateTime CreateDate { get; set; }
    public string StaffName { get; set; }
    public string StaffNo { get; set; }
    public string StaffPhone { get; set; }
    public StoreUsersStoreDto Store { get; set; }
}

/// <summary>
/// A user's link to a store (store side).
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
}

/// <summary>
/// A changed link of a user to a store (store side).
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
}

/// <summary>
/// The store an invite code leads to.
/// </summary>
public class StoreInviteCodeInfo : EntityDto<Guid>
{
    public string Code { get; set; }
    public string Name { get; set; }
    public string Logo { get; set; }
}

/// <summary>
/// A customer to bind to a store.
/// </summary>
public class StoreCustomersCreateDto
{
    public Guid UserId { get; set; }
    public Guid StoreId { get; set; }
    public string CustomerName { get; set; }
    public string CustomerNo { get; set; }
}

/// <summary>
/// Changes to a store's customer.
/// </summary>
public class StoreCustomersUpdateDto
{
    public Guid ChannelId { get; set; }
    public string CustomerName { get; set; }
    public string CustomerNo { get; set; }
}

/// <summary>
/// A changed customer of a store.
/// </summary>
public class StoreCustomersUpdateResponseDto : EntityDto<Guid>
{
    public Guid UserId { get; set; }
    public Guid StoreId { get; set; }
    public string CustomerName { get; set; }
    public string CustomerNo { get; set; }
    public DateTime CreateDate { get; set; }
}

/// <summary>
/// A customer of the caller's store, with the store, the user and the user's inviters.
/// </summary>
public class StoreCustomersDto : EntityDto<Guid>
{
    public Guid UserId { get; set; }
    public Guid StoreId { get; set; }
    public string CustomerName { get; set; }
    public string CustomerNo { get; set; }
    public DateTime CreateDate { get; set; }
    public StoreCustomersStoreDto Store { get; set; }
    public StoreCustomerUserDto User { get; set; }
    /// <summary>The users who invited the customer; unset when none is found.</summary>
    public List<StoreCustomerInviteUserDto> inviters { get; set; }
}

/// <summary>
/// The store of a customer.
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
/// A user who invited a customer.
/// </summary>
public class StoreCustomerInviteUserDto : EntityDto<Guid>
{
    public string Avatar { get; set; }
    public string Name { get; set; }
    /// <summary>Distance of the inviter in the invite chain; 0 when unknown.</summary>
    public int Layer { get; set; }
}

/// <summary>
/// Which customer of the caller's store to read.
/// </summary>
public class StoreCustomersRequestDto
{
    public Guid ChannelId { get; set; }
    public Guid UserId { get; set; }
}

/// <summary>
/// Filters of the caller's store's customer list.
/// </summary>
public class StoreCustomersPageRequestDto
{
    public Guid ChannelId { get; set; }
    public string CustomerNo { get; set; }
    public string PhoneNumber { get; set; }
    public DateTime? StartCreateDate { get; set; }
    public DateTime? EndCreateDate { get; set; }
    public string CustomerName { get; set; }
    /// <summary>Page number, from 1.</summary>
    public int PageIndex { get; set; } = 1;
    public int PageSize { get; set; } = 10;
    /// <summary>Rows before the page: (PageIndex - 1) * PageSize.</summary>
    public int GetSkipCount() => (Math.Max(PageIndex, 1) - 1) * PageSize;
}

/// <summary>
/// A customer in the caller's store's customer list; Id is the user's id.
/// </summary>
public class StoreCustomersPageResponseDto : EntityDto<Guid>
{
    public DateTime CreateDate { get; set; }
    public DateTime CreationTime { get; set; }
    public string CustomerName { get; set; }
    public string CustomerNo { get; set; }
    public string Phone { get; set; }
}

/// <summary>
/// A site category of the caller's store.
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
/// A store invite code made for the caller's store.
/// </summary>
public class StoreInviteCodeCreateResponseDto
{
    public string Code { get; set; }
}

/// Filters of the caller's store's category list, and the page.
/// </summary>
public class CategoriesPageRequestDto
{
    public Guid ChannelId { get; set; }
    /// <summary>Part of the title.</summary>
    public string Keyword { get; set; }
    /// <summary>Page number, from 1.</summary>
    public int PageIndex { get; set; } = 1;
    public int PageSize { get; set; } = 10;
    /// <summary>Rows before the page: (PageIndex - 1) * PageSize.</summary>
    public int GetSkipCount() => (Math.Max(PageIndex, 1) - 1) * PageSize;
}
