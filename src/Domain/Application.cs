/*
 * A store's navigation menu entries, each tied to one application client. ParentId links the
 * entries into a tree, and INavigationsRepository persists them.
 */
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Store.Application;

/// <summary>
/// A navigation entry of a store's application client (menu item); ParentId null is top level,
/// higher Sort comes first.
/// </summary>
public class Navigations : AggregateRoot<Guid>
{
    public Guid StoreId { get; set; }
    public Guid ApplicationClientId { get; set; }
    public Guid? ParentId { get; set; }
    public string Title { get; set; }
    public string Code { get; set; }
    public string ICO { get; set; }
    public string Url { get; set; }
    public string Parameter { get; set; }
    public string Permission { get; set; }
    public string PageFilePath { get; set; }
    public string TargetType { get; set; }
    public bool IsShow { get; set; }
    public bool IsRecommend { get; set; }
    public bool Highlight { get; set; }
    public string Meta { get; set; }
    public string MetaUrl { get; set; }
    public string SEOTitle { get; set; }
    public string SEODescription { get; set; }
    public string SEOKeywords { get; set; }
    public int Sort { get; set; }

    protected Navigations() { }

    /// <summary>
    /// Only the id, store and client are set here. The other strings stay null, the flags false and
    /// Sort 0 until NavigationsManager fills them in.
    /// </summary>
    public Navigations(Guid id, Guid storeId, Guid applicationClientId) : base(id)
    {
        StoreId = storeId;
        ApplicationClientId = applicationClientId;
    }

    /// <summary>
    /// This only assigns, and Sort also has a public setter, so both ways give the same result.
    /// </summary>
    public void SetSort(int sort) => Sort = sort;
}

/// <summary>Repository of the navigation entries.</summary>
public interface INavigationsRepository : IRepository<Navigations, Guid>
{
}
