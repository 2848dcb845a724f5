using Volo.Abp.Domain.Entities;

namespace QuaviNia.XTime.Site.Site;

/// <summary>
/// A site category (the master list that stores link to), as far as the Store module uses it.
/// </summary>
public class Categories : AggregateRoot<Guid>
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

    /// <summary>Short texts of the category, joined by ','.</summary>
    public virtual string Contents { get; set; }
}
