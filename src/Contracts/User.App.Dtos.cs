namespace QuaviNia.XTime.Store.User.App.Dtos;

/// <summary>
/// A store customer's sign-up: phone, password, the SMS code sent to the phone, the store and an
/// optional inviter's code.
/// </summary>
public class RegisterStoreCustomerRequestDto
{
    public string Phone { get; set; }
    public string Password { get; set; }
    public string Code { get; set; }
    public Guid StoreId { get; set; }
    public string Inviter { get; set; }
}

/// <summary>
/// The signed-up customer's user id.
/// </summary>
public class RegisterStoreCustomerResponseDto
{
    public Guid Id { get; set; }
}
