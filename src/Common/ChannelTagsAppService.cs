/*
 * Holds the channel tag repository for the general channel tag service and defines no operations
 * of its own beyond those of its base service.
 */
using Microsoft.Extensions.Logging;
using Volo.Abp.Application.Services;
using Microsoft.AspNetCore.Authorization;

namespace QuaviNia.XTime.Store.Common
{
    /// <summary>
    /// 栏目标签
    /// </summary>
    public class ChannelTagsAppService: StoreAppService, IChannelTagsAppService
    {
        private readonly IChannelTagsRepository _repository;

        public ChannelTagsAppService(IChannelTagsRepository repository) 
        {
            _repository = repository;
        }
    }
}
