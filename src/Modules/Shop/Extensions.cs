namespace QuaviNia.XTime.Shop.Extensions;

/// <summary>Paging of queries.</summary>
public static class QueryableExtensions
{
    /// <summary>The rows after <paramref name="skip"/> (none: 0), at most <paramref name="take"/> of them (none: all).</summary>
    public static IQueryable<T> Row<T>(this IQueryable<T> query, int? skip, int? take)
    {
        query = query.Skip(skip ?? 0);
        return take.HasValue ? query.Take(take.Value) : query;
    }
}
