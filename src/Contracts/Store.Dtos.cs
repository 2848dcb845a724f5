namespace QuaviNia.XTime.Store.Store.Dtos;

/// <summary>
/// The categories a store is to be listed under; they replace its current ones.
/// </summary>
public class StoreCategoriesCreateDto
{
    public Guid StoreId { get; set; }
    public List<Guid> Categories { get; set; } = new();
}
