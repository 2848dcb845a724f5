namespace QuaviNia.XTime.Store.Enum.Store;

/// <summary>
/// Review state of a store.
/// </summary>
public enum StoreStatus
{
    /// <summary>Applied for, waiting for review.</summary>
    PendingReview = 0,
    /// <summary>Reviewed and open.</summary>
    Pass = 1,
    /// <summary>Refused on review.</summary>
    Fail = 2
}

/// <summary>
/// Real-name certification state of a store's principal.
/// </summary>
public enum PrincipalCertStatus
{
    /// <summary>Waiting for review.</summary>
    PendingReview = 0,
    /// <summary>Certified; the principal's fields are locked.</summary>
    Audit = 1,
    /// <summary>Certification refused.</summary>
    Fail = 2
}

/// <summary>
/// Review state of a user's link to a store (<see cref="QuaviNia.XTime.Store.Store.Users.Status"/>).
/// </summary>
public enum UserStatus
{
    /// <summary>Applied for, waiting for review.</summary>
    PendingReview = 0,
    /// <summary>Reviewed and passed: the user belongs to the store.</summary>
    Pass = 1,
    /// <summary>Refused on review.</summary>
    Fail = 2
}

/// <summary>State of a store's BaoFu account application.</summary>
public enum BfAccountRegisterStatus
{
    /// <summary>Applied, waiting for the provider.</summary>
    Audit = 0,

    /// <summary>Account opened.</summary>
    Success = 1,

    /// <summary>Refused by the provider.</summary>
    Failure = 2
}

/// <summary>State of a store's payment channel.</summary>
public enum PaymentChannelStatus
{
    /// <summary>Not in use.</summary>
    Invalid = 0,

    /// <summary>In use.</summary>
    Effective = 1
}
