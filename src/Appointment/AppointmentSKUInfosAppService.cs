/*
 * Wraps the appointment SKU infos repository in a store application service; the class defines no
 * operations beyond storing it.
 */
using Volo.Abp.Application.Dtos;
using QuaviNia.XTime.Store.Appointment.Dtos;

namespace QuaviNia.XTime.Store.Appointment
{
    public class AppointmentSKUInfosAppService : StoreAppService, IAppointmentSKUInfosAppService
    {
        private readonly IAppointmentSKUInfosRepository _repository;
        public AppointmentSKUInfosAppService(IAppointmentSKUInfosRepository repository)
        {
            _repository = repository;
        }
    }
}
