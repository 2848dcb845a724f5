using Volo.Abp.Application.Dtos;
using QuaviNia.XTime.Store.Enum.Appointment;

namespace QuaviNia.XTime.Store.Appointment.Admin.Dtos;

/// <summary>A batch of SKUs to create for one store, one per attribute combination.</summary>
public class AppointmentSKUsCreateDto
{
    public Guid StoreId { get; set; }
    public List<AppointmentSKUsCreateDtoData> Data { get; set; }
}

/// <summary>One SKU of a create batch: its attributes, categories and fields.</summary>
public class AppointmentSKUsCreateDtoData
{
    public List<Guid> Attributes { get; set; } = new();
    public List<Guid> Categories { get; set; } = new();
    public string Title { get; set; }
    public string Synopsis { get; set; }
    public string BarCode { get; set; }
    public decimal Price { get; set; }
    public decimal MarketPrice { get; set; }
    public string Thumb { get; set; }
    public string Images { get; set; }
    public bool IsTop { get; set; }
    public bool IsHot { get; set; }
    public int Sort { get; set; }
    public int Status { get; set; }
    public bool IsDefault { get; set; }
    public string SEOTitle { get; set; }
    public string SEODescription { get; set; }
    public string SEOKeywords { get; set; }
    public string Description { get; set; }
}

/// <summary>A page request for SKUs of a channel: page number (from 1), page size, filters.</summary>
public class AppointmentSKUsPageRequestDto
{
    public int PageIndex { get; set; } = 1;
    public int PageSize { get; set; } = 10;
    public Guid ChannelId { get; set; }
    public Guid? StoreId { get; set; }
    public List<Guid> Attributes { get; set; }
    public Guid? CategoryId { get; set; }
    public string Keyword { get; set; }

    /// <summary>The number of rows before the requested page.</summary>
    public int GetSkipCount() => Math.Max(PageIndex - 1, 0) * PageSize;
}

/// <summary>A SKU in a page, with its store.</summary>
public class AppointmentSKUsPageResponseDto : EntityDto<Guid>
{
    public string Code { get; set; }
    public string Title { get; set; }
    public string Synopsis { get; set; }
    public string Thumb { get; set; }
    public string Images { get; set; }
    public decimal Price { get; set; }
    public decimal MarketPrice { get; set; }
    public bool IsDefault { get; set; }
    public bool IsHot { get; set; }
    public bool IsTop { get; set; }
    public int Sort { get; set; }
    public AppointmentSKUsPageResponseDtoStore Store { get; set; }
}

/// <summary>The store of a SKU in a page.</summary>
public class AppointmentSKUsPageResponseDtoStore : EntityDto<Guid>
{
    public string Name { get; set; }
}

/// <summary>A SKU with its store facts, details and attributes grouped by category.</summary>
public class AppointmentSKUsDto : EntityDto<Guid>
{
    public Guid? CategoryId { get; set; }
    public Guid? ChannelId { get; set; }
    public bool IsOnce { get; set; }
    public string Code { get; set; }
    public string Title { get; set; }
    public string Synopsis { get; set; }
    public string Thumb { get; set; }
    public string Images { get; set; }
    public decimal Price { get; set; }
    public decimal MarketPrice { get; set; }
    public bool IsActive { get; set; }
    public bool IsDefault { get; set; }
    public bool IsHot { get; set; }
    public bool IsTop { get; set; }
    public bool IsVisable { get; set; }
    public int OrderCount { get; set; }
    public int Stock { get; set; }
    public int Sort { get; set; }
    public DateTime? TimeStart { get; set; }
    public DateTime? TimeEnd { get; set; }
    public string Description { get; set; }
    public string SEOTitle { get; set; }
    public string SEODescription { get; set; }
    public string SEOKeywords { get; set; }
    public List<AppointmentSKUsDtoCategory> Attributes { get; set; } = new();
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

/// <summary>The store of a SKU.</summary>
public class AppointmentSKUsDtoStore : EntityDto<Guid>
{
    public string Name { get; set; }
    public string Address { get; set; }
    public List<QuaviNia.XTime.Store.Store.Admin.Dtos.StorePhoneConfigDto> Phone { get; set; } = new();
}

/// <summary>Sets a SKU's hot flag.</summary>
public class UpdateIsHotRequestDto
{
    public Guid Id { get; set; }
    public bool IsHot { get; set; }
}

/// <summary>Sets a SKU's top flag.</summary>
public class UpdateIsTopRequestDto
{
    public Guid Id { get; set; }
    public bool IsTop { get; set; }
}

/// <summary>Sets a SKU's sort value.</summary>
public class UpdateSortRequestDto
{
    public Guid Id { get; set; }
    public int Sort { get; set; }
}
