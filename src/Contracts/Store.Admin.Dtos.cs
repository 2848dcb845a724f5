using QuaviNia.XTime.Site.User.App.Dtos;
using QuaviNia.XTime.Store.Enum.Store;
using Volo.Abp.Application.Dtos;

namespace QuaviNia.XTime.Store.Store.Admin.Dtos;

/// <summary>
/// A store with its descriptions and categories (admin).
/// </summary>
public class StoresDto : StoresCreateResponseDto
{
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
/// Filters of the admin store list: page number (from 1), page size, channel and optional filters.
/// </summary>
public class StoresPageRequestDto
{
    public int PageIndex { get; set; } = 1;
    public int PageSize { get; set; } = 10;
    public Guid? ChannelId { get; set; }
    public Guid? ProvinceId { get; set; }
    public Guid? CityId { get; set; }
    public Guid? CountyId { get; set; }
    public StoreStatus? Status { get; set; }
    public bool? IsTop { get; set; }
    public bool? IsHot { get; set; }
    public PrincipalCertStatus? PrincipalCertStatus { get; set; }
    public int? PrincipalType { get; set; }
    /// <summary>Part of the store name.</summary>
    public string Keyword { get; set; }
    /// <summary>A site category the store is listed under.</summary>
    public Guid? CategoryId { get; set; }

    /// <summary>Rows before the page: (PageIndex - 1) * PageSize.</summary>
    public int GetSkipCount() => Math.Max(PageIndex - 1, 0) * PageSize;
}

/// <summary>The hot flag of a store.</summary>
public class StoresIsHotUpdateDto
{
    public bool IsHot { get; set; }
}

/// <summary>The pinned flag of a store.</summary>
public class StoresIsTopUpdateDto
{
    public bool IsTop { get; set; }
}

/// <summary>A created store invite code.</summary>
public class StoreInviteCodeCreateResponseDto
{
    public string Code { get; set; }
}

/// <summary>
/// Filters of the store users list: page number (from 1), page size and optional filters.
/// </summary>
public class StoreUsersPageRequestDto
{
    public int PageIndex { get; set; } = 1;
    public int PageSize { get; set; } = 10;
    public Guid? StoreId { get; set; }
    public string StaffNo { get; set; }
    public string StaffName { get; set; }
    /// <summary>The identity user's phone number.</summary>
    public string PhoneNumber { get; set; }
    public UserStatus? Status { get; set; }
    public DateTime? StartCreateDate { get; set; }
    public DateTime? EndCreateDate { get; set; }

    /// <summary>Rows before the page: (PageIndex - 1) * PageSize.</summary>
    public int GetSkipCount() => Math.Max(PageIndex - 1, 0) * PageSize;
}

/// <summary>
/// A store user in the list; Id is the identity user's id.
/// </summary>
public class StoreUsersPageResponseDto : EntityDto<Guid>
{
    public Guid StoreId { get; set; }
    public DateTime CreateDate { get; set; }
    public string StaffName { get; set; }
    public string StaffNo { get; set; }
    public string StaffPhone { get; set; }
    public UserStatus Status { get; set; }
}

/// <summary>The store a user's link is asked for.</summary>
public class StoreUsersRequest
{
    public Guid StoreId { get; set; }
}

/// <summary>
/// A review of a user's link to a store, with the organization units to add the user to.
/// </summary>
public class StoreUsersUpdateDto
{
    public Guid StoreId { get; set; }
    public UserStatus Status { get; set; }
    public List<Guid> Organizations { get; set; } = new();
}

/// <summary>A store's BaoFu account application for one application client.</summary>
public class StoreBfAccountCreateRequestDto
{
    public Guid StoreId { get; set; }
    public Guid ClientId { get; set; }
    public string OrgNo { get; set; }
    public string TerminalNo { get; set; }
    public string LoginNo { get; set; }
    public string Email { get; set; }
    public string ContactMobile { get; set; }
    public string MerchantName { get; set; }
    public string CorporateName { get; set; }
    public string CorporateIdCard { get; set; }
    public string RegNo { get; set; }
}

/// <summary>The store's application record id.</summary>
public class StoreBfAccountCreateResponseDto
{
    public Guid RegisterId { get; set; }
}

/// <summary>Changed applicant details of a store's application (its record id).</summary>
public class StoreBfAccountModifyRequestDto
{
    public Guid RegisterId { get; set; }
    public string Email { get; set; }
    public string ContactMobile { get; set; }
    public string MerchantName { get; set; }
    public string CorporateName { get; set; }
    public string CorporateIdCard { get; set; }
    public string RegNo { get; set; }
}

/// <summary>Filters of the store application page: Guid.Empty and Audit mean no filter.</summary>
public class StoreBfAccountRegisterPageRequestDto : PagedAndSortedResultRequestDto
{
    public Guid StoreTenantId { get; set; }
    public Guid StoreId { get; set; }
    public Guid ApplicationClientId { get; set; }
    public BfAccountRegisterStatus BfAccountRegisterStatus { get; set; }
}

/// <summary>A store application with its store and client names.</summary>
public class StoreBfAccountRegisterPageResponseDto : EntityDto<Guid>
{
    public Guid? TenantId { get; set; }
    public string TenantName { get; set; }
    public Guid StoreId { get; set; }
    public string StoreCode { get; set; }
    public string StoreName { get; set; }
    public Guid ApplicationClientId { get; set; }
    public string ApplicationClientName { get; set; }
    public Guid RegisterId { get; set; }
    public Guid PaymentChannelId { get; set; }
    public BfAccountRegisterStatus Status { get; set; }
    public DateTime CreationTime { get; set; }
}

/// <summary>The provider application behind a store's application.</summary>
public class StoreBfAccountDto : EntityDto<Guid>
{
    public string OrgNo { get; set; }
    public string MerchantNo { get; set; }
    public string TerminalNo { get; set; }
    public string LoginNo { get; set; }
    public string Email { get; set; }
    public string ContactMobile { get; set; }
    public string MerchantName { get; set; }
    public string ApplyNo { get; set; }
    public string CorporateName { get; set; }
    public string CorporateIdCard { get; set; }
    public string RegNo { get; set; }
    public string ContractNo { get; set; }
    public bool IsOpenAccount { get; set; }
    public bool IsUpload { get; set; }
    public bool AuthResult { get; set; }
    public bool PayResult { get; set; }
    public DateTime CreationTime { get; set; }
}

/// <summary>A merchant's BaoFu account application.</summary>
public class StoreBfMerchantCreateRequestDto
{
    public string OrgNo { get; set; }
    public string TerminalNo { get; set; }
    public string LoginNo { get; set; }
    public string Email { get; set; }
    public string ContactMobile { get; set; }
    public string MerchantName { get; set; }
    public string CorporateName { get; set; }
    public string CorporateIdCard { get; set; }
    public string RegNo { get; set; }
}

/// <summary>An accepted application and its register id.</summary>
public class StoreBfMerchantCreateResponseDto
{
    public bool Result { get; set; }
    public Guid RegisterId { get; set; }
}

/// <summary>The application's documents (form uploads): licence, ID card front and back.</summary>
public class StoreBfMerchantCreateUploadRequestDto
{
    public Guid RegisterId { get; set; }
    public string Email { get; set; }
    public Microsoft.AspNetCore.Http.IFormFile BusinessLicense { get; set; }
    public Microsoft.AspNetCore.Http.IFormFile LegalPersonIdCardFront { get; set; }
    public Microsoft.AspNetCore.Http.IFormFile LegalPersonIdCardBack { get; set; }
}

/// <summary>Whether the documents were taken.</summary>
public class StoreBfMerchantCreateUploadResponseDto
{
    public bool Result { get; set; }
}

/// <summary>A merchant filing: the register and the filed content.</summary>
public class StoreBfMerchantReportRequestDto
{
    public Guid RegisterId { get; set; }
    public string BizContent { get; set; }
}

/// <summary>The filing's state, SimId and report id.</summary>
public class StoreBfMerchantReportResponseDto
{
    public bool Result { get; set; }
    public string State { get; set; }
    public string SimId { get; set; }
    public Guid ReportId { get; set; }
}

/// <summary>Binds a mini-program (AuthContent: its app id) to a filing.</summary>
public class StoreBfMerchantAuthBindRequestDto
{
    public Guid ReportId { get; set; }
    public string AuthContent { get; set; }
}

/// <summary>Whether the binding was taken.</summary>
public class StoreBfMerchantAuthBindResponseDto
{
    public bool Result { get; set; }
}

/// <summary>The BaoFu settings (BfAccountConfig.Config): key, certificate and the provider's endpoint URLs.</summary>
public class BfPaymentConfigDto
{
    public string PfxFileName { get; set; }
    public string PrivatePW { get; set; }
    public string CerFileName { get; set; }
    /// <summary>Account application.</summary>
    public string AORurl { get; set; }
    /// <summary>Document upload.</summary>
    public string AOUurl { get; set; }
    /// <summary>Merchant filing.</summary>
    public string MRCurl { get; set; }
    /// <summary>Authorisation binding.</summary>
    public string RABurl { get; set; }
    /// <summary>Filing query.</summary>
    public string MRQurl { get; set; }
}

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
