using QuaviNia.XTime.Helper;
using QuaviNia.XTime.Store.Store.Admin.Dtos;

namespace QuaviNia.XTime.Store;

/// <summary>
/// Reads the JSON text that the store services write into Stores.BusinessHours, Phone and Email
/// (JsonHelper.SerializeObject) back into the admin DTO shapes. A missing value, or the text
/// "null" written for an absent input, gives an empty object or list; malformed text throws.
/// </summary>
public partial class StoreAdminApplicationAutoMapperProfile
{
    private static StoreBusinessHoursDto GetBusinessTimes(string businessHours)
        => JsonHelper.Deserialize<StoreBusinessHoursDto>(businessHours) ?? new StoreBusinessHoursDto();

    private static List<StorePhoneConfigDto> GetPhoneList(string phone)
        => JsonHelper.Deserialize<List<StorePhoneConfigDto>>(phone) ?? new List<StorePhoneConfigDto>();

    private static List<StoreEmailConfigDto> GetEmailList(string email)
        => JsonHelper.Deserialize<List<StoreEmailConfigDto>>(email) ?? new List<StoreEmailConfigDto>();
}
