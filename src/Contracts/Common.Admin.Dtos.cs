namespace QuaviNia.XTime.Store.Common.Admin.Dtos;

/// <summary>
/// Tags a new content of a store carries in a channel: each counts one more.
/// </summary>
public class ChannelTagsCreateDto
{
    public Guid? TenantId { get; set; }
    public Guid ChannelId { get; set; }
    public Guid StoreId { get; set; }
    public List<ChannelTagsCreateDtoTag> Tags { get; set; } = new();
}

/// <summary>
/// A tag of <see cref="ChannelTagsCreateDto"/>.
/// </summary>
public class ChannelTagsCreateDtoTag
{
    public Guid Id { get; set; }
    public string Name { get; set; }
}

/// <summary>
/// Tags a removed content of a store carried in a channel: each counts one less.
/// </summary>
public class ChannelTagsDeleteDto
{
    public Guid? TenantId { get; set; }
    public Guid ChannelId { get; set; }
    public Guid StoreId { get; set; }
    public List<ChannelTagsDeleteDtoTag> Tags { get; set; } = new();
}

/// <summary>
/// A tag of <see cref="ChannelTagsDeleteDto"/>.
/// </summary>
public class ChannelTagsDeleteDtoTag
{
    public Guid Id { get; set; }
    public string Name { get; set; }
}
