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
        return new CategoriesDto { Id = category.Id, ChannelId = category.ChannelId, Title = category.Title, Sort = category.Sort };
    }

    public virtual async Task<CategoriesCreateResponseDto> InsertAsync(CategoriesCreateDto input)
    {
        var category = new Categories(GuidGenerator.Create(), input.ChannelId, input.Title, input.Sort);
        await repository.InsertAsync(category, autoSave: true).ConfigureAwait(false);
        return new CategoriesCreateResponseDto { Id = category.Id };
    }

    public virtual async Task<CategoriesUpdateResponseDto> UpdateAsync(Guid id, CategoriesUpdateDto input)
    {
        var category = await FindAsync(id).ConfigureAwait(false);
        category.ChannelId = input.ChannelId;
        category.Title = input.Title;
        category.Sort = input.Sort;
        await repository.UpdateAsync(category, autoSave: true).ConfigureAwait(false);
        return new CategoriesUpdateResponseDto { Id = category.Id, ChannelId = category.ChannelId, Title = category.Title, Sort = category.Sort };
    }

    public virtual async Task DeleteAsync(Guid id)
    {
        var category = await FindAsync(id).ConfigureAwait(false);
        await repository.DeleteAsync(category, autoSave: true).ConfigureAwait(false);
    }

    private async Task<Categories> FindAsync(Guid id)
        => await repository.FindAsync(id).ConfigureAwait(false) ?? throw new DataNotExistsErrorException("Categories");
}
