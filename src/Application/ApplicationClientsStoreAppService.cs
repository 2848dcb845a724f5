/*
 * Given one application client id, returns every client that belongs to the same application. The
 * client is loaded first to learn its ApplicationId. All clients with that ApplicationId are then
 * fetched and mapped to response DTOs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Uow;
using QuaviNia.XTime.Store.Store;
using QuaviNia.XTime.Site.Application;
using QuaviNia.XTime.Store.Application.Store.Dtos;
namespace QuaviNia.XTime.Store.Application
{
    /// <summary>
    /// 商城应用客户端表AppService
    /// </summary>
    public class ApplicationClientsStoreAppService : StoreAppService, IApplicationClientsStoreAppService
    {
        /// <summary>
        /// 仓储
        /// </summary>
        private readonly IStoreUsersRepository _storeUsersRepository;
        private readonly IApplicationClientsRepository _applicationClientsRepository;
        #region 构造函数
        public ApplicationClientsStoreAppService(IStoreUsersRepository storeUsersRepository, IApplicationClientsRepository applicationClientsRepository)
        {
            _storeUsersRepository = storeUsersRepository;
            _applicationClientsRepository = applicationClientsRepository;
        }
        #endregion
        /// <summary>
        /// 获取列表
        /// </summary>
        [UnitOfWork]
        public async Task<List<ApplicationClientsPageResponseDto>> GetListAsync(Guid applicationClientId)
        {
            QuaviNia.XTime.Site.Application.ApplicationClients applicationClient = await _applicationClientsRepository.FirstOrDefaultAsync(x =>
                x.Id == applicationClientId).ConfigureAwait(false);
            // An unknown id stops here with a BusinessException coded "applicationClient" rather
            // than returning an empty list.
            if (applicationClient is null)
            {
                throw new BusinessException("applicationClient");
            }
            // The result includes the requested client itself, since it shares its own
            // ApplicationId; an application with three clients gives a three-item list whichever
            // of them is asked for.
            List<QuaviNia.XTime.Site.Application.ApplicationClients> applicationClents = await _applicationClientsRepository.GetListAsync(x => x.ApplicationId == applicationClient.ApplicationId).ConfigureAwait(false);
            var clients = ObjectMapper.Map<List<QuaviNia.XTime.Site.Application.ApplicationClients>, List<ApplicationClientsPageResponseDto>>(applicationClents);
            return clients;
        }
    }
}
