/*
 * Declares a controller that receives IConfiguration through its constructor and keeps it in a
 * field; the class defines no actions and never reads that field.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using lanbeTor.Entidades;
using lanbeTor.DataAccess;

namespace lanbeTor.Controllers
{
    public class StoreController : ControllerBase
    {
        #region Constructores
        private readonly IConfiguration _configuration;

        public StoreController(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        #endregion
    }
}
