using Volo.Abp.Application.Dtos;
using QuaviNia.XTime.Store.Enum.Appointment;

namespace QuaviNia.XTime.Store.Appointment.App.Dtos;

/// <summary>A booking of a SKU for a time range; Config is stored as JSON text.</summary>
public class AppointmentOrdersCreateDto
{
    public Guid SKUId { get; set; }
    public string UserName { get; set; }
    public DateTime AppointmentStartDateTime { get; set; }
    public DateTime AppointmentEndDateTime { get; set; }
    public string AppointmentPhone { get; set; }
    public string Message { get; set; }
    public Dictionary<string, string> Config { get; set; }
}

/// <summary>The booked order.</summary>
public class AppointmentOrdersCreateResponseDto : EntityDto<Guid>
{
    public Guid StoreId { get; set; }
    public Guid SKUId { get; set; }
    public DateTime AppointmentStartDateTime { get; set; }
    public DateTime AppointmentEndDateTime { get; set; }
    public OrderStatus Status { get; set; }
}

/// <summary>A page request for the caller's orders.</summary>
public class AppointmentOrdersPageRequestDto : PagedResultRequestDto
{
}

/// <summary>One of the caller's orders in a page, with its store.</summary>
public class AppointmentOrdersPageResponseDto : EntityDto<Guid>
{
    public Guid StoreId { get; set; }
    public Guid SKUId { get; set; }
    public DateTime CreationTime { get; set; }
    public string UserName { get; set; }
    public DateTime AppointmentStartDateTime { get; set; }
    public DateTime AppointmentEndDateTime { get; set; }
    public string AppointmentPhone { get; set; }
    public OrderStatus Status { get; set; }
    public string Remark { get; set; }
    public AppointmentOrdersDtoStore Store { get; set; }
}

/// <summary>One of the caller's orders, with its store.</summary>
public class AppointmentOrdersDto : EntityDto<Guid>
{
    public Guid StoreId { get; set; }
    public Guid SKUId { get; set; }
    public DateTime CreationTime { get; set; }
    public string UserName { get; set; }
    public DateTime AppointmentStartDateTime { get; set; }
    public DateTime AppointmentEndDateTime { get; set; }
    public string AppointmentPhone { get; set; }
    public string Message { get; set; }
    public string Config { get; set; }
    public string Attributes { get; set; }
    public OrderStatus Status { get; set; }
    public string Remark { get; set; }
    public AppointmentOrdersDtoStore Store { get; set; }
}

/// <summary>The store of an order.</summary>
public class AppointmentOrdersDtoStore : EntityDto<Guid>
{
    public string Name { get; set; }
    public string Address { get; set; }
}
