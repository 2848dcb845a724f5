/*
 * Data shapes for the store side of appointments: full and paged order forms, an order update, SKU
 * list and detail forms, and attribute categories holding their attributes. Orders nest a trimmed
 * store object, with Name and Address in the full form and only Name in the paged form. The paged
 * order request adds an optional status filter on top of the inherited skip and max-count paging.
 */
using Volo.Abp.Application.Dtos;
using QuaviNia.XTime.Store.Enum.Appointment;

namespace QuaviNia.XTime.Store.Appointment.Store.Dtos;

/// <summary>An appointment order with its store.</summary>
public class AppointmentOrdersDto : EntityDto<Guid>
{
    /// <summary>
    /// StoreId is a plain value, and the store also comes as the nested Store object; nothing in
    /// this type ties the two together.
    /// </summary>
    public Guid StoreId { get; set; }
    public Guid SKUId { get; set; }
    /// <summary>
    /// Nullable, so an order may have no creator recorded, and readers must handle null.
    /// </summary>
    public Guid? CreatorId { get; set; }
    public DateTime CreationTime { get; set; }
    public string UserName { get; set; }
    /// <summary>
    /// Plain DateTime values with no offset; nothing here requires the end to fall after the start.
    /// </summary>
    public DateTime AppointmentStartDateTime { get; set; }
    public DateTime AppointmentEndDateTime { get; set; }
    public string AppointmentPhone { get; set; }
    public string Message { get; set; }
    /// <summary>
    /// Config and Attributes arrive as raw strings, not as parsed structures.
    /// </summary>
    public string Config { get; set; }
    public string Attributes { get; set; }
    public OrderStatus Status { get; set; }
    public string Remark { get; set; }
    public AppointmentOrdersDtoStore Store { get; set; }
}

/// <summary>The store of an appointment order.</summary>
public class AppointmentOrdersDtoStore : EntityDto<Guid>
{
    public string Name { get; set; }
    public string Address { get; set; }
}

/// <summary>A page request for the orders of the caller's store, optionally of one status.</summary>
public class AppointmentOrdersPageRequestDto : PagedResultRequestDto
{
    /// <summary>
    /// Nullable, so leaving it out sends no status at all, as opposed to a default enum value.
    /// </summary>
    public OrderStatus? Status { get; set; }
}

/// <summary>An appointment order in a page.</summary>
public class AppointmentOrdersPageResponseDto : EntityDto<Guid>
{
    public Guid StoreId { get; set; }
    public Guid SKUId { get; set; }
    public Guid? CreatorId { get; set; }
    public DateTime CreationTime { get; set; }
    public string UserName { get; set; }
    public DateTime AppointmentStartDateTime { get; set; }
    public DateTime AppointmentEndDateTime { get; set; }
    public string AppointmentPhone { get; set; }
    public OrderStatus Status { get; set; }
    public string Remark { get; set; }
    /// <summary>
    /// Uses the lighter store type holding only Name, unlike the full order's store, which also has
    /// Address.
    /// </summary>
    public AppointmentOrdersPageResponseDtoStore Store { get; set; }
}

/// <summary>The store of an order in a page.</summary>
public class AppointmentOrdersPageResponseDtoStore : EntityDto<Guid>
{
    public string Name { get; set; }
}

/// <summary>The new status and remark of an order.</summary>
public class AppointmentOrdersUpdateDto
{
    /// <summary>
    /// Carries no id, since the order is named apart from this object; Status is not nullable, so
    /// every update sets a status.
    /// </summary>
    public OrderStatus Status { get; set; }
    public string Remark { get; set; }
}

/// <summary>A SKU in a list.</summary>
public class AppointmentSKUsListDto : EntityDto<Guid>
{
    public Guid StoreId { get; set; }
    public string Code { get; set; }
    public string Title { get; set; }
    public string Thumb { get; set; }
    public decimal Price { get; set; }
    public decimal MarketPrice { get; set; }
    public int Sort { get; set; }
    /// <summary>
    /// A SKU status is a plain int, unlike orders, which use the OrderStatus enum.
    /// </summary>
    public int Status { get; set; }
}

/// <summary>A SKU.</summary>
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
    public bool IsDefault { get; set; }
    public bool IsHot { get; set; }
    public bool IsTop { get; set; }
    public int Sort { get; set; }
    public int Status { get; set; }
    public int Stock { get; set; }
    /// <summary>
    /// Nullable, so a SKU may have no start or end time.
    /// </summary>
    public DateTime? TimeStart { get; set; }
    public DateTime? TimeEnd { get; set; }
}

/// <summary>An attribute category with its attributes.</summary>
public class AppointmentAttributesListDto : EntityDto<Guid>
{
    public string Name { get; set; }
    public AppointmentCategoriesType type { get; set; }
    /// <summary>
    /// Starts as an empty list, so a new object never holds null here.
    /// </summary>
    public List<AppointmentAttributesListDtoAttribute> Attributes { get; set; } = new();
}

/// <summary>An attribute in a category.</summary>
public class AppointmentAttributesListDtoAttribute : EntityDto<Guid>
{
    public string Code { get; set; }
    public string Name { get; set; }
}
