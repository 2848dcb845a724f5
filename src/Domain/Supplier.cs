using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Store.Supplier;

/// <summary>A supplier of goods, as far as order lists show it.</summary>
public class Supplier : AggregateRoot<Guid>
{
    public virtual string Name { get; set; }

    protected Supplier() { }

    public Supplier(Guid id, string name) : base(id) => Name = name;
}

/// <summary>The suppliers.</summary>
public interface ISupplierRepository : IRepository<Supplier, Guid> { }
