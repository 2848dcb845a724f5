namespace QuaviNia.XTime.Enum;

/// <summary>
/// Outcome of a call answered as <see cref="Helper.ResponseData{T}"/>.
/// </summary>
public enum ResponseStatus
{
    /// <summary>Done.</summary>
    Success = 0,

    /// <summary>Failed.</summary>
    Failed = 1,

    /// <summary>The store (or its client) does not exist.</summary>
    ShopNotExist = 2,

    /// <summary>The store already has a BaoFu account application.</summary>
    AlreadyBfAccountRegister = 3,

    /// <summary>No BaoFu account configuration was found.</summary>
    NotFoundConfigFailed = 4,

    /// <summary>Already a partner.</summary>
    ALREADYPARTNER = 5
}
