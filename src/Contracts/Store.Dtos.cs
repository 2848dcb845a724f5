using QuaviNia.XTime.Store.Enum.Store;
using QuaviNia.XTime.Store.Store.Admin.Dtos;

namespace QuaviNia.XTime.Store.Store.Dtos;

/// <summary>
/// The changed fields of a store; a non-empty Categories replaces its category links.
/// </summary>
public class StoresUpdateDto
{
    /// <summary>Not read; named in the store side's refusals.</summary>
    public Guid Id { get; set; }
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
    public int VirtualViewCount { get; set; }
    public int VirtualShareCount { get; set; }
    public int VirtualFavoriteCount { get; set; }
    public decimal MinPrice { get; set; }
    public decimal MaxPrice { get; set; }
    public int CarryingCapacity { get; set; }
    public int Sort { get; set; }
    /// <summary>Ids of the site categories; on update, empty keeps the store's links.</summary>
    public List<Guid> Categories { get; set; } = new();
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
}

/// <summary>
/// A new store with its category links and descriptions (admin create and store application).
/// </summary>
public class StoresCreateDto : StoresUpdateDto
{
    public Guid ChannelId { get; set; }
}

/// <summary>
/// The category links a store gets in place of its old ones.
/// </summary>
public class StoreCategoriesCreateDto
{
    public Guid StoreId { get; set; }
    /// <summary>Ids of the site categories.</summary>
    public List<Guid> Categories { get; set; } = new();
}

/// <summary>
/// Key of a store's pin-to-top details: the store.
/// </summary>
public class StoreTopDetailsKey
{
    public Guid StoreId { get; set; }
}

/// <summary>
/// A store's pin-to-top details.
/// </summary>
public class StoreTopDetailsDto
{
    public Guid StoreId { get; set; }
    public bool IsPublished { get; set; }
    /// <summary>JSON text of the details.</summary>
    public string Details { get; set; }
}

/// <summary>
/// New pin-to-top details of a store.
/// </summary>
public class StoreTopDetailsCreateDto
{
    public Guid StoreId { get; set; }
    public bool IsPublished { get; set; }
    /// <summary>JSON text of the details.</summary>
    public string Details { get; set; }
}

/// <summary>
/// Changed pin-to-top details of a store.
/// </summary>
public class StoreTopDetailsUpdateDto
{
    public bool IsPublished { get; set; }
    /// <summary>JSON text of the details.</summary>
    public string Details { get; set; }
}

