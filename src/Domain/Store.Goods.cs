using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Store.Store;

/// <summary>
/// A store's goods: the link of a store to shop goods, with the store's own settings in Config
/// (JSON of StoreGoodsConfigDto: revenue sharing per SKU).
/// </summary>
public class Goods : Entity
{
    public virtual Guid StoreId { get; protected set; }
    public virtual Guid GoodsId { get; protected set; }
    public virtual string Config { get; set; }

    protected Goods() { }

    public Goods(Guid storeId, Guid goodsId, string config)
    {
        StoreId = storeId;
        GoodsId = goodsId;
        Config = config;
    }

    public override object[] GetKeys() => new object[] { StoreId, GoodsId };
}

/// <summary>Key of <see cref="Goods"/>: one row per store and goods; table named after its repository.</summary>
public class GoodsConfiguration : IEntityTypeConfiguration<Goods>
{
    public void Configure(EntityTypeBuilder<Goods> builder) => builder.ToTable("StoreGoods").HasKey(x => new { x.StoreId, x.GoodsId });
}

/// <summary>The stores' goods links.</summary>
public interface IStoreGoodsRepository : IRepository<Goods> { }
