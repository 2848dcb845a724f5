/*
 * Application service for appointment categories. It only stores a category repository received
 * through its constructor and defines no operations of its own.
 */
using Volo.Abp.Domain.Repositories;
using QuaviNia.XTime.Store.Appointment;
using QuaviNia.XTime.Store.Store;

namespace QuaviNia.XTime.Store.Appointment;

public class AppointmentCategoriesAppService : StoreAppService,
    IAppointmentCategoriesAppService {
    private readonly IAppointmentCategoriesRepository _repository;

    public AppointmentCategoriesAppService(IAppointmentCategoriesRepository repository) {
        this._repository = repository;
    }

}
