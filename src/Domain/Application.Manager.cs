using QuaviNia.XTime.Site.Exceptions;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;

namespace QuaviNia.XTime.Store.Application.Manager;

/// <summary>
/// Builds and changes navigation entries; the caller inserts or saves them. A parent must be an
/// entry of the same store and application client, and an entry can't sit under itself or under
/// one of its own children.
/// </summary>
public class NavigationsManager(INavigationsRepository navigationsRepository) : DomainService
{
    public virtual async Task<Navigations> CreateAsync(Guid storeId, Guid applicationClientId, Guid? parentId, string title, string code,
        string ico, string url, string parameter, string permission, string pageFilePath, string targetType, bool isShow,
        bool isRecommend, bool highlight, string meta, string metaUrl, string seoTitle, string seoDescription, string seoKeywords, int sort)
    {
        var navigation = new Navigations(GuidGenerator.Create(), storeId, applicationClientId);
        await CheckParentAsync(navigation, parentId).ConfigureAwait(false);
        Set(navigation, title, code, ico, url, parameter, permission, pageFilePath, parentId, targetType, isShow, isRecommend, highlight,
            meta, metaUrl, seoTitle, seoDescription, seoKeywords, sort);
        return navigation;
    }

    public virtual async Task<Navigations> UpdateAsync(Navigations navigation, string title, string code, string ico, string url,
        string parameter, string permission, string pageFilePath, Guid? parentId, string targetType, bool isShow, bool isRecommend,
        bool highlight, string meta, string metaUrl, string seoTitle, string seoDescription, string seoKeywords, int sort)
    {
        await CheckParentAsync(navigation, parentId).ConfigureAwait(false);
        Set(navigation, title, code, ico, url, parameter, permission, pageFilePath, parentId, targetType, isShow, isRecommend, highlight,
            meta, metaUrl, seoTitle, seoDescription, seoKeywords, sort);
        return navigation;
    }

    public virtual async Task<Navigations> UpdateParentIdAsync(Navigations navigation, Guid? parentId)
    {
        await CheckParentAsync(navigation, parentId).ConfigureAwait(false);
        navigation.ParentId = parentId;
        return navigation;
    }

    private async Task CheckParentAsync(Navigations navigation, Guid? parentId)
    {
        // Walks up from the new parent; meeting the entry itself on the way would make a loop.
        var ancestorId = parentId;
        while (ancestorId != null)
        {
            if (ancestorId == navigation.Id)
            {
                throw new ParameterValueErrorException("ParentId");
            }
            var id = ancestorId.Value;
            var ancestor = await navigationsRepository.FirstOrDefaultAsync(x => x.Id == id && x.StoreId == navigation.StoreId
                && x.ApplicationClientId == navigation.ApplicationClientId).ConfigureAwait(false);
            if (ancestor == null)
            {
                throw new DataNotExistsErrorException("ParentId");
            }
            ancestorId = ancestor.ParentId;
        }
    }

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
        navigation.SetSort(sort);
    }
}
