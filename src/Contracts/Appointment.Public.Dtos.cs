using Volo.Abp.Application.Dtos;
using QuaviNia.XTime.Store.Enum.Appointment;

namespace QuaviNia.XTime.Store.Appointment.Public.Dtos;

/// <summary>What a store offers for booking: the attribute categories in use and the enabled SKUs.</summary>
public class AppointmentSKUsListDto
{
    public List<AppointmentSKUsListDtoCategory> Categories { get; set; } = new();
    public List<AppointmentSKUsListDtoSKU> SKUs { get; set; } = new();
}

/// <summary>An attribute category with the attributes the store's SKUs use.</summary>
public class AppointmentSKUsListDtoCategory : EntityDto<Guid>
{
    public string Name { get; set; }
    public int Sort { get; set; }
    public List<AppointmentSKUsListDtoAttribute> Attributes { get; set; } = new();
}

/// <summary>An attribute of a category.</summary>
public class AppointmentSKUsListDtoAttribute : EntityDto<Guid>
{
    public Guid CategoryId { get; set; }
    public string Code { get; set; }
    public string Name { get; set; }
    public int Sort { get; set; }
}

/// <summary>A SKU of the store; Code joins its spec attribute codes.</summary>
public class AppointmentSKUsListDtoSKU : EntityDto<Guid>
{
    public string Code { get; set; }
    public string Title { get; set; }
    public string Thumb { get; set; }
    public decimal Price { get; set; }
    public decimal MarketPrice { get; set; }
    public int Sort { get; set; }
}

/// <summary>A page request for the SKUs of a channel.</summary>
public class AppointmentSKUsPageRequestDto : PagedAndSortedResultRequestDto
{
    public Guid ChannelId { get; set; }
}

/// <summary>A SKU in a page, with its store and categories.</summary>
public class AppointmentSKUsPageResponseDto : EntityDto<Guid>
{
    public string SKUName { get; set; }
    public string SKUImageUrl { get; set; }
    public decimal SKUPriceMin { get; set; }
    public decimal SKUPriceMax { get; set; }
    public string StoreName { get; set; }
    public int StoreResidualTimes { get; set; }
    public int UserResidualTimes { get; set; }
    public List<AppointmentSKUsPageResponseSKUCategory> Categories { get; set; } = new();
}

/// <summary>A general category of a SKU in a page.</summary>
public class AppointmentSKUsPageResponseSKUCategory : EntityDto<Guid>
{
    public string Title { get; set; }
    public string[] Contents { get; set; }
}

/// <summary>A SKU with its store, booking rules, attributes and categories.</summary>
public class AppointmentSKUsDto : EntityDto<Guid>
{
    public Guid StoreId { get; set; }
    public Guid ChannelId { get; set; }
    public string Code { get; set; }
    public string Title { get; set; }
    public string Synopsis { get; set; }
    public string Thumb { get; set; }
    public string Images { get; set; }
    public decimal Price { get; set; }
    public decimal MarketPrice { get; set; }
    public bool IsHot { get; set; }
    public bool IsTop { get; set; }
    public int Stock { get; set; }
    public DateTime? TimeStart { get; set; }
    public DateTime? TimeEnd { get; set; }
    public AppointmentSKUsDtoStore Store { get; set; }
    public AppointmentSKUsDtoSKUInfos SKUInfos { get; set; } = new();
    public List<AppointmentSKUsDtoCategory> Attributes { get; set; } = new();
    public List<AppointmentSKUsDtoSKUCategory> Categories { get; set; } = new();
}

/// <summary>The store of a SKU.</summary>
public class AppointmentSKUsDtoStore : EntityDto<Guid>
{
    public string Name { get; set; }
    public string Address { get; set; }
    public string BusinessStartTime { get; set; }
    public string BusinessEndTime { get; set; }
    public List<string> MainImages { get; set; } = new();
    public List<string> LicenseImages { get; set; } = new();
    public int Status { get; set; }
    public int ResidualTimes { get; set; }
    public QuaviNia.XTime.Store.Store.Public.Dtos.StoreBusinessHoursDto BusinessHours { get; set; }
    public List<QuaviNia.XTime.Store.Store.Public.Dtos.StorePhoneConfigDto> Phone { get; set; } = new();
    public List<QuaviNia.XTime.Store.Store.Public.Dtos.StoreEmailConfigDto> Email { get; set; } = new();
}

/// <summary>The booking rules of a SKU, as texts.</summary>
public class AppointmentSKUsDtoSKUInfos
{
    public string DurationMinutes { get; set; }
    public string PriceMin { get; set; }
    public string PriceMax { get; set; }
    public TimeSpan? AppointmentStartTime { get; set; }
    public TimeSpan? AppointmentEndTime { get; set; }
    public string AadvanceAppointmentDays { get; set; }
}

/// <summary>An attribute category of a SKU with the SKU's attributes in it.</summary>
public class AppointmentSKUsDtoCategory : EntityDto<Guid>
{
    public string Name { get; set; }
    public AppointmentCategoriesType type { get; set; }
    public List<AppointmentSKUsDtoAttribute> Attributes { get; set; } = new();
}

/// <summary>An attribute of a SKU.</summary>
public class AppointmentSKUsDtoAttribute : EntityDto<Guid>
{
    public string Code { get; set; }
    public string Name { get; set; }
}

/// <summary>A general category a SKU belongs to.</summary>
public class AppointmentSKUsDtoSKUCategory : EntityDto<Guid>
{
    public string Title { get; set; }
}

/// <summary>Asks for the attribute categories of a channel.</summary>
public class AppointmentAttributesListRequestDto
{
    public Guid ChannelId { get; set; }
}

/// <summary>An attribute category with its attributes.</summary>
public class AppointmentAttributesListDto : EntityDto<Guid>
{
    public string Name { get; set; }
    public AppointmentCategoriesType type { get; set; }
    public List<AppointmentAttributesListDtoAttribute> Attributes { get; set; } = new();
}

/// <summary>An attribute in a category.</summary>
public class AppointmentAttributesListDtoAttribute : EntityDto<Guid>
{
    public string Code { get; set; }
    public string Name { get; set; }
}
