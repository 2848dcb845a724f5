using Volo.Abp;

namespace QuaviNia.XTime.Store.Exceptions;

/// <summary>
/// The user is not in the given store; answered as 400.
/// </summary>
public class UserNotInTheStoreErrorException(string name)
    : BusinessException("XTime:UserNotInTheStore", $"User is not in the store: {name}");

/// <summary>
/// The user belongs to no store; answered as 400.
/// </summary>
public class UserNotInAnyStoreErrorException(string name)
    : BusinessException("XTime:UserNotInAnyStore", $"User is not in any store: {name}");

/// <summary>
/// The user is not a customer of the store; answered as 400.
/// </summary>
public class UserNotStoreCustomerErrorException(string name)
    : BusinessException("XTime:UserNotStoreCustomer", $"User is not a customer of the store: {name}");
