using Volo.Abp.Application.Dtos;

namespace QuaviNia.XTime.Store.Appointment.Dtos;

/// <summary>A link of a SKU to a category.</summary>
public class AppointmentSKUCategoriesDto : EntityDto
{
    public Guid? TenantId { get; set; }
    public Guid StoreId { get; set; }
    public Guid SKUId { get; set; }
    public Guid CategoryId { get; set; }
}

/// <summary>A new link of a SKU to a category.</summary>
public class AppointmentSKUCategoriesCreateDto
{
    public Guid StoreId { get; set; }
    public Guid SKUId { get; set; }
    public Guid CategoryId { get; set; }
}

/// <summary>The changeable part of a link (its key parts stay).</summary>
public class AppointmentSKUCategoriesUpdateDto
{
    public Guid StoreId { get; set; }
}
