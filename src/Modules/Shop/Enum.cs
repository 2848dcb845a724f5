namespace QuaviNia.XTime.Shop.Enum;

/// <summary>Order of a goods SKU listing.</summary>
public enum GoodsSortType
{
    /// <summary>By the SKU's sort number.</summary>
    SortAsc = 0,
    /// <summary>Best sellers first.</summary>
    SalesDesc = 1,
    /// <summary>Cheapest first.</summary>
    PriceAsc = 2,
    /// <summary>Dearest first.</summary>
    PriceDesc = 3
}

/// <summary>Which goods a coupon applies to.</summary>
public enum ShopGoodsCouponsType
{
    /// <summary>All goods.</summary>
    AllShopGoods = 0,
    /// <summary>Only the listed SKUs.</summary>
    SpecifiedGoods = 1,
    /// <summary>All but the listed SKUs.</summary>
    ExcludeGoods = 2
}

/// <summary>State of a marketing activity.</summary>
public enum MarketingStatus
{
    /// <summary>Not yet started.</summary>
    NotStarted = 0,
    /// <summary>Running.</summary>
    Ongoing = 1,
    /// <summary>Over or stopped.</summary>
    Ended = 2
}

/// <summary>How goods join a marketing activity.</summary>
public enum ShopMarketingGoodsJoinType
{
    /// <summary>Only the goods listed for the activity.</summary>
    Goods = 0,
    /// <summary>Every goods of the store.</summary>
    Store = 1
}

/// <summary>What one activity goods row covers.</summary>
public enum ShopMarketingGoodType
{
    /// <summary>The one SKU named by the row.</summary>
    Specified = 0,
    /// <summary>All SKUs of the goods, with the activity's own stock.</summary>
    All = 1
}

/// <summary>Kind of marketing activity.</summary>
public enum ShopMarketingType
{
    /// <summary>Flash sale, with its own stock.</summary>
    Flash = 0,
    /// <summary>Limited discount.</summary>
    Limited = 1
}
