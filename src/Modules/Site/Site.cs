using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Site.Site.Admin.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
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
    /// <summary>Short texts of the category, joined by ','.</summary>
    public virtual string Contents { get; set; }
}

/// <summary>
/// Admin side of the site categories: read, create, change and delete one.
/// </summary>
public class CategoriesAdminAppService(IRepository<Categories, Guid> repository) : ApplicationService
{
    public virtual async Task<CategoriesDto> GetAsync(Guid id)
    {
        var category = await FindAsync(id).ConfigureAwait(false);
        return new CategoriesDto { Id = category.Id, ChannelId = category.ChannelId, Title = category.Title, Sort = category.Sort, Contents = category.Contents };
    }

    public virtual async Task<CategoriesCreateResponseDto> InsertAsync(CategoriesCreateDto input)
    {
        var category = new Categories(GuidGenerator.Create(), input.ChannelId, input.Title, input.Sort) { Contents = input.Contents };
        await repository.InsertAsync(category, autoSave: true).ConfigureAwait(false);
        return new CategoriesCreateResponseDto { Id = category.Id };
    }

    public virtual async Task<CategoriesUpdateResponseDto> UpdateAsync(Guid id, CategoriesUpdateDto input)
    {
        var category = await FindAsync(id).ConfigureAwait(false);
        category.ChannelId = input.ChannelId;
        category.Title = input.Title;
        category.Sort = input.Sort;
        category.Contents = input.Contents;
        await repository.UpdateAsync(category, autoSave: true).ConfigureAwait(false);
        return new CategoriesUpdateResponseDto { Id = category.Id, ChannelId = category.ChannelId, Title = category.Title, Sort = category.Sort, Contents = category.Contents };
    }

    public virtual async Task DeleteAsync(Guid id)
    {
        var category = await FindAsync(id).ConfigureAwait(false);
        await repository.DeleteAsync(category, autoSave: true).ConfigureAwait(false);
    }

    private async Task<Categories> FindAsync(Guid id)
        => await repository.FindAsync(id).ConfigureAwait(false) ?? throw new DataNotExistsErrorException("Categories");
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
    /// <summary>The site the channel sells on.</summary>
    public virtual Guid SiteId { get; set; }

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
