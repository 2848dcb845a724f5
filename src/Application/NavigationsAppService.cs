/*
 * Application service for navigation items that holds the injected repository and defines no
 * operations of its own.
 */
namespace QuaviNia.XTime.Store.Application
{
    /// <summary>
    /// 导航栏表AppService
    /// </summary>
    public class NavigationsAppService: StoreAppService, INavigationsAppService
    {
        /// <summary>
        /// 仓储
        /// </summary>
        private readonly INavigationsRepository _repository;
        #region 构造函数
        public NavigationsAppService(INavigationsRepository repository)
        {
            _repository = repository;
        }
        #endregion
    }
}
