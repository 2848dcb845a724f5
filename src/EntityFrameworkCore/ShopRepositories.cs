using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using QuaviNia.XTime.Shop.Coupon;
using QuaviNia.XTime.Shop.Goods;
using QuaviNia.XTime.Shop.Marketing;
using QuaviNia.XTime.Shop.Order;

namespace QuaviNia.XTime.Store.EntityFrameworkCore;

/// <summary>The shop goods.</summary>
public class GoodsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, QuaviNia.XTime.Shop.Goods.Goods, Guid>(dbContext, serviceProvider), IGoodsRepository;

/// <summary>The goods SKUs.</summary>
public class GoodsSkuRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, GoodsSku, Guid>(dbContext, serviceProvider), IGoodsSkuRepository;

/// <summary>The goods' category rows.</summary>
public class GoodsCategoriesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, GoodsCategories>(dbContext, serviceProvider), IGoodsCategoriesRepository;

/// <summary>The equity cards.</summary>
public class EquityCardsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, EquityCards, Guid>(dbContext, serviceProvider), IEquityCardsRepository;

/// <summary>The SKU reviews.</summary>
public class GoodsReviewsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, GoodsReviews, Guid>(dbContext, serviceProvider), IGoodsReviewsRepository;

/// <summary>The coupons.</summary>
public class CouponsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, Coupons, Guid>(dbContext, serviceProvider), ICouponsRepository;

/// <summary>The coupons' SKU lists.</summary>
public class CouponsGoodsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, CouponsGoods>(dbContext, serviceProvider), ICouponsGoodsRepository;

/// <summary>The marketing activities.</summary>
public class MarketingRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, QuaviNia.XTime.Shop.Marketing.Marketing, Guid>(dbContext, serviceProvider), IMarketingRepository;

/// <summary>The activities' goods rows.</summary>
public class MarketingActivityGoodsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, MarketingActivityGoods, Guid>(dbContext, serviceProvider), IMarketingActivityGoodsRepository;

/// <summary>The orders' goods lines.</summary>
public class OrderGoodsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, OrderGoods, Guid>(dbContext, serviceProvider), IOrderGoodsRepository;

/// <summary>The orders.</summary>
public class OrdersRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, Orders, Guid>(dbContext, serviceProvider), IOrdersRepository;

/// <summary>The total orders.</summary>
public class TotalOrdersRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, TotalOrders, Guid>(dbContext, serviceProvider), ITotalOrdersRepository;

/// <summary>The orders' consignees.</summary>
public class OrderAddressesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, OrderAddresses, Guid>(dbContext, serviceProvider), IOrderAddressesRepository;

/// <summary>The orders' parcels.</summary>
public class OrderLogisticsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, OrderLogistics, Guid>(dbContext, serviceProvider), IOrderLogisticsRepository;

/// <summary>The after-sales orders.</summary>
public class AfterSalesOrdersRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, AfterSalesOrders, Guid>(dbContext, serviceProvider), IAfterSalesOrdersRepository;

/// <summary>The refunds handed to the payment provider.</summary>
public class OrderPaySplitRefundApplyRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, OrderPaySplitRefundApply, Guid>(dbContext, serviceProvider), IOrderPaySplitRefundApplyRepository;
