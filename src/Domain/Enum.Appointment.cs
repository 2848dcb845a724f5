namespace QuaviNia.XTime.Store.Enum.Appointment;

/// <summary>
/// The kind of an appointment attribute category: base attributes describe a service, spec
/// attributes make up its variant code.
/// </summary>
public enum AppointmentCategoriesType
{
    BaseAttribute = 0,
    Spec = 1
}

/// <summary>The state of a bookable service (SKU.Status holds it as a number).</summary>
public enum AppointmentSKUStatus
{
    Disabled = 0,
    Enabled = 1
}

/// <summary>The state of an appointment order.</summary>
public enum OrderStatus
{
    Pending = 0,
    Confirmed = 1,
    Completed = 2,
    Cancel = 3
}
