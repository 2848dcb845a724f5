using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace QuaviNia.XTime.Store.Common;

/// <summary>
/// A tag used by a store's contents in a channel, with the number of contents carrying it.
/// </summary>
public class ChannelTags : Entity, IMultiTenant
{
    public virtual Guid? TenantId { get; protected set; }
    public virtual Guid ChannelId { get; protected set; }
    public virtual Guid StoreId { get; protected set; }
    public virtual Guid TagId { get; protected set; }
    public virtual string TagName { get; set; }
    public virtual int ContentQuantity { get; set; }
    public virtual int Sort { get; set; }
    public virtual bool IsTop { get; set; }

    protected ChannelTags() { }

    public ChannelTags(Guid? tenantId, Guid channelId, Guid storeId, Guid tagId, string tagName, int contentQuantity, int sort, bool isTop)
    {
        TenantId = tenantId;
        ChannelId = channelId;
        StoreId = storeId;
        TagId = tagId;
        TagName = tagName;
        ContentQuantity = contentQuantity;
        Sort = sort;
        IsTop = isTop;
    }

    public override object[] GetKeys() => new object[] { ChannelId, StoreId, TagId };
}

/// <summary>Key of <see cref="ChannelTags"/>: one row per channel, store and tag.</summary>
public class ChannelTagsConfiguration : IEntityTypeConfiguration<ChannelTags>
{
    public void Configure(EntityTypeBuilder<ChannelTags> builder) => builder.HasKey(x => new { x.ChannelId, x.StoreId, x.TagId });
}

/// <summary>The channel tags.</summary>
public interface IChannelTagsRepository : IRepository<ChannelTags> { }
