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
}

/// <summary>
/// A site, as far as the Store module uses it. WholesalerAttributionType: 1 wholesale orders
/// belong to the cashier, 2 to the referee inviter, other values to neither.
/// </summary>
public class Sites : AggregateRoot<Guid>
{
    public virtual string Code { get; set; }
    public virtual int WholesalerAttributionType { get; set; }

    protected Sites() { }

    public Sites(Guid id, string code, int wholesalerAttributionType = 0) : base(id)
    {
        Code = code;
        WholesalerAttributionType = wholesalerAttributionType;
    }
}

/// <summary>A sales channel of a site, as far as the Store module uses it.</summary>
public class Channels : AggregateRoot<Guid>
{
    public virtual string Code { get; set; }
    /// <summary>Kind of channel (a ChannelType value).</summary>
    public virtual int Type { get; set; }

    protected Channels() { }

    public Channels(Guid id, string code, int type = 0) : base(id)
    {
        Code = code;
        Type = type;
    }
}

/// <summary>The sites.</summary>
public interface ISitesRepository : Volo.Abp.Domain.Repositories.IRepository<Sites, Guid> { }

/// <summary>The channels.</summary>
public interface IChannelsRepository : Volo.Abp.Domain.Repositories.IRepository<Channels, Guid> { }

/// <summary>Kinds of channel.</summary>
public enum ChannelType
{
    /// <summary>The site sells to consumers itself.</summary>
    B2C = 0,
    /// <summary>Suppliers sell to consumers through the site's stores.</summary>
    B2B2C = 1
}
