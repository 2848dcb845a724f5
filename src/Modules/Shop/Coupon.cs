using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using QuaviNia.XTime.Shop.Enum;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Shop.Coupon;

/// <summary>A coupon, as far as goods listings read it: which goods it applies to.</summary>
public class Coupons : AggregateRoot<Guid>
{
    public virtual ShopGoodsCouponsType ShopGoodsCouponsType { get; set; }

    protected Coupons() { }

    public Coupons(Guid id, ShopGoodsCouponsType shopGoodsCouponsType) : base(id) => ShopGoodsCouponsType = shopGoodsCouponsType;
}

/// <summary>A SKU listed for a coupon (taken in or left out, after the coupon's type).</summary>
public class CouponsGoods : Entity
{
    public virtual Guid CouponsId { get; protected set; }
    public virtual Guid SkuId { get; protected set; }

    protected CouponsGoods() { }

    public CouponsGoods(Guid couponsId, Guid skuId)
    {
        CouponsId = couponsId;
        SkuId = skuId;
    }

    public override object[] GetKeys() => new object[] { CouponsId, SkuId };
}

/// <summary>Key of <see cref="CouponsGoods"/>: one row per coupon and SKU.</summary>
public class CouponsGoodsConfiguration : IEntityTypeConfiguration<CouponsGoods>
{
    public void Configure(EntityTypeBuilder<CouponsGoods> builder) => builder.HasKey(x => new { x.CouponsId, x.SkuId });
}

/// <summary>The coupons.</summary>
public interface ICouponsRepository : IRepository<Coupons, Guid> { }

/// <summary>The coupons' SKU lists.</summary>
public interface ICouponsGoodsRepository : IRepository<CouponsGoods> { }
