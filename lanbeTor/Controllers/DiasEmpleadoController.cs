/*
 * Serves employee-day records over HTTP. One GET reads a record by id, and one POST hands a posted
 * record to the data-access layer. Each action builds a fresh DiaEmpleadoDA from the injected
 * configuration. Both actions turn any exception into a 409 Conflict whose body is only the
 * exception message, so callers cannot tell a missing record from a database failure by status
 * code.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;

namespace lanbeTor.Controllers
{
    public class DiasEmpleadoController : ControllerBase
    {
        /// <summary>
        /// Held only to pass to each new DiaEmpleadoDA; the controller keeps no other state.
        /// </summary>
        private readonly IConfiguration _configuration;
        public DiasEmpleadoController(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        [HttpGet]
        public IActionResult LeerDiaEmpleadoXId(int idDiaEmpleado)
        {
            try
            {
                DataAccess.DiaEmpleadoDA diaEmpleadoDA = new DataAccess.DiaEmpleadoDA(_configuration);
                Entidades.DiaEmpleado diaEmpleado = diaEmpleadoDA.LeerDiaEmpleadoXId(idDiaEmpleado);
                return new ObjectResult(diaEmpleado) { StatusCode = StatusCodes.Status200OK };
            }
            catch (System.Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }

        [HttpPost]
        public IActionResult ProcesarDiaEmpleado([FromBody] Entidades.DiaEmpleado diaEmpleado)
        {
            try
            {
                DataAccess.DiaEmpleadoDA diaEmpleadoDA = new DataAccess.DiaEmpleadoDA(_configuration);
                Entidades.DiaEmpleado diaEmpleadoAux = diaEmpleadoDA.ProcesarDiaEmpleado(diaEmpleado);
                return new ObjectResult(diaEmpleadoAux) { StatusCode = StatusCodes.Status200OK };
            }
            catch (System.Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }
    }
}
