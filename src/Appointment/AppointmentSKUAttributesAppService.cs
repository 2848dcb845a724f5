/*
 * Wraps the appointment SKU attributes repository in a store application service; the class adds
 * no operations beyond storing it.
 */
using Volo.Abp.Application.Dtos;
using QuaviNia.XTime.Store.Appointment.Dtos;

namespace QuaviNia.XTime.Store.Appointment
{
    public class AppointmentSKUAttributesAppService : StoreAppService, IAppointmentSKUAttributesAppService
    {
        private readonly IAppointmentSKUAttributesRepository _repository;
        public AppointmentSKUAttributesAppService(IAppointmentSKUAttributesRepository repository)
        {
            _repository = repository;
        }
    }
}
