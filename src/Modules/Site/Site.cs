using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace QuaviNia.XTime.Site.Site;

/// <summary>
/// A site category (the master list that stores link to), as far as the Store module uses it.
/// </summary>
public class Categories : AggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid ChannelId { get; set; }
    public virtual string Title { get; set; }
    public virtual int Sort { get; set; }

    protected Categories() { }

    public Categories(Guid id, Guid channelId, string title, int sort) : base(id)
    {
        ChannelId = channelId;
        Title = title;
        Sort = sort;
    }

    public virtual Guid? TenantId { get; set; }
    /// <summary>0 marks a live row.</summary>
    public virtual int State { get; set; }
}
