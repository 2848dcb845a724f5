using QuaviNia.XTime.Store.Exceptions;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;

namespace QuaviNia.XTime.Store.Store.Manager;

/// <summary>
/// Binds users to stores as customers and changes their customer name and number.
/// </summary>
public class StoreCustomersManager(IStoreCustomersRepository repository) : DomainService
{
    /// <summary>
    /// The user's customer row of the store: the existing one when the user is a customer of the
    /// store already, else a new one added to the repository (saved with the unit of work).
    /// </summary>
    public virtual async Task<Customers> CreateAsync(Guid userId, Guid storeId, string customerName, string customerNo)
    {
        var existing = await repository.FirstOrDefaultAsync(x => x.UserId == userId && x.StoreId == storeId).ConfigureAwait(false);
        if (existing != null)
        {
            return existing;
        }

        var customer = new Customers(GuidGenerator.Create(), userId, storeId, customerName, customerNo, Clock.Now);
        return await repository.InsertAsync(customer).ConfigureAwait(false);
    }

    /// <summary>
    /// Changes the name and number of the user's customer row of the store and saves it.
    /// </summary>
    public virtual async Task<Customers> UpdateAsync(Guid userId, Guid storeId, string customerName, string customerNo)
    {
        var customer = await repository.FirstOrDefaultAsync(x => x.UserId == userId && x.StoreId == storeId).ConfigureAwait(false)
            ?? throw new UserNotStoreCustomerErrorException(nameof(userId));
        customer.CustomerName = customerName;
        customer.CustomerNo = customerNo;
        return await repository.UpdateAsync(customer, autoSave: true).ConfigureAwait(false);
    }
}
