/*
 * Builds and edits navigation entries in memory without touching a repository. CreateAsync makes
 * an entry with a new id, store and client, then passes it to the shared Set helper, which
 * UpdateAsync also uses. This keeps creation and full update in step, field for field.
 * UpdateParentIdAsync changes only the parent, and every method returns an already completed task.
 */
using Volo.Abp.Domain.Services;

namespace QuaviNia.XTime.Store.Application.Manager;

/// <summary>
/// Builds and changes navigation entries; the caller inserts or saves them.
/// </summary>
public class NavigationsManager : DomainService
{
    public virtual Task<Navigations> CreateAsync(Guid storeId, Guid applicationClientId, Guid? parentId, string title, string code,
        string ico, string url, string parameter, string permission, string pageFilePath, string targetType, bool isShow,
        bool isRecommend, bool highlight, string meta, string metaUrl, string seoTitle, string seoDescription, string seoKeywords, int sort)
    {
        // The id comes from the ABP GuidGenerator. Store and client are fixed here, and Set never
        // changes them, so an update cannot move an entry to another store or client.
        var navigation = new Navigations(GuidGenerator.Create(), storeId, applicationClientId);
        Set(navigation, title, code, ico, url, parameter, permission, pageFilePath, parentId, targetType, isShow, isRecommend, highlight,
            meta, metaUrl, seoTitle, seoDescription, seoKeywords, sort);
        // No awaited work happens, so the entry is wrapped in a finished task.
        return Task.FromResult(navigation);
    }

    public virtual Task<Navigations> UpdateAsync(Navigations navigation, string title, string code, string ico, string url,
        string parameter, string permission, string pageFilePath, Guid? parentId, string targetType, bool isShow, bool isRecommend,
        bool highlight, string meta, string metaUrl, string seoTitle, string seoDescription, string seoKeywords, int sort)
    {
        Set(navigation, title, code, ico, url, parameter, permission, pageFilePath, parentId, targetType, isShow, isRecommend, highlight,
            meta, metaUrl, seoTitle, seoDescription, seoKeywords, sort);
        return Task.FromResult(navigation);
    }

    /// <summary>
    /// Moves the entry under another parent, or to top level when null, leaving every other field
    /// as it is.
    /// </summary>
    public virtual Task<Navigations> UpdateParentIdAsync(Navigations navigation, Guid? parentId)
    {
        navigation.ParentId = parentId;
        return Task.FromResult(navigation);
    }

    /// <summary>
    /// Overwrites every editable field, nulls included, so callers must pass all current values and
    /// not just the changed ones. Here parentId comes after pageFilePath, unlike in CreateAsync, so
    /// take care when adding parameters.
    /// </summary>
    private static void Set(Navigations navigation, string title, string code, string ico, string url, string parameter, string permission,
        string pageFilePath, Guid? parentId, string targetType, bool isShow, bool isRecommend, bool highlight, string meta, string metaUrl,
        string seoTitle, string seoDescription, string seoKeywords, int sort)
    {
        navigation.ParentId = parentId;
        navigation.Title = title;
        navigation.Code = code;
        navigation.ICO = ico;
        navigation.Url = url;
        navigation.Parameter = parameter;
        navigation.Permission = permission;
        navigation.PageFilePath = pageFilePath;
        navigation.TargetType = targetType;
        navigation.IsShow = isShow;
        navigation.IsRecommend = isRecommend;
        navigation.Highlight = highlight;
        navigation.Meta = meta;
        navigation.MetaUrl = metaUrl;
        navigation.SEOTitle = seoTitle;
        navigation.SEODescription = seoDescription;
        navigation.SEOKeywords = seoKeywords;
        // Sort is set through SetSort, which only assigns it.
        navigation.SetSort(sort);
    }
}
