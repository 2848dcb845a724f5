namespace QuaviNia.XTime.CMS.Enum.Article;

/// <summary>
/// Publication status of an article.
/// </summary>
public enum ArticleStatus
{
    /// <summary>Not published yet.</summary>
    Draft = 0,

    /// <summary>Published.</summary>
    Published = 1,
}
