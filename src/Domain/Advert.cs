using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace QuaviNia.XTime.Store.Advert;

/// <summary>
/// Links a site advert to the store that owns it.
/// </summary>
public class Adverts : Entity, IMultiTenant
{
    /// <summary>Tenant of the row.</summary>
    public Guid? TenantId { get; protected set; }

    /// <summary>Owning store.</summary>
    public Guid StoreId { get; protected set; }

    /// <summary>The site advert (<see cref="QuaviNia.XTime.Site.Advert.Adverts"/>).</summary>
    public Guid AdvertId { get; protected set; }

    /// <summary>For EF Core.</summary>
    protected Adverts()
    {
    }

    /// <summary>Links an advert to a store.</summary>
    public Adverts(Guid? tenantId, Guid storeId, Guid advertId)
    {
        TenantId = tenantId;
        StoreId = storeId;
        AdvertId = advertId;
    }

    /// <inheritdoc />
    public override object[] GetKeys() => [StoreId, AdvertId];
}

/// <summary>
/// Key and table of the store-advert link rows.
/// </summary>
public class AdvertsConfiguration : IEntityTypeConfiguration<Adverts>
{
    /// <inheritdoc />
    public void Configure(EntityTypeBuilder<Adverts> builder)
    {
        builder.ToTable("StoreAdverts");
        builder.HasKey(x => new { x.StoreId, x.AdvertId });
    }
}

/// <summary>Store-advert link rows.</summary>
public interface IStoreAdvertsRepository : IRepository<Adverts>
{
}

/// <summary>The site adverts, as the Store module reads them.</summary>
public interface IAdvertsRepository : IRepository<QuaviNia.XTime.Site.Advert.Adverts, Guid>
{
}

/// <summary>The site advert spaces, as the Store module reads them.</summary>
public interface IAdvertSpacesRepository : IRepository<QuaviNia.XTime.Site.Advert.AdvertSpaces, Guid>
{
}
