/*
 * Serves employee records over HTTP: reading the whole list or one employee, changing the linked
 * user id and the PIN, saving one employee or a list, deleting one, and a reload call. Each action
 * delegates to a fresh EmpleadoDA built from the injected configuration. The controller adds no
 * checks of its own: it returns whatever EmpleadoDA gives back with 200 OK and maps any exception
 * to 409 Conflict, with the message as body.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;

namespace lanbeTor.Controllers
{
    public class EmpleadosController : ControllerBase
    {
        /// <summary>
        /// Used by every action only as the argument for new EmpleadoDA instances.
        /// </summary>
        private readonly IConfiguration _configuration;
        public EmpleadosController(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        [HttpGet]
        public IActionResult LeerEmpleados()
        {
            try
            {
                DataAccess.EmpleadoDA empleadoDA = new DataAccess.EmpleadoDA(_configuration);
                List<Entidades.Empleado> empleadoList = empleadoDA.LeerEmpleados();
                return new ObjectResult(empleadoList) { StatusCode = StatusCodes.Status200OK };
            }
            catch (System.Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }

        [HttpGet]
        public IActionResult LeerEmpleadoXId(int idEmpleado)
        {
            try
            {
                DataAccess.EmpleadoDA empleadoDA = new DataAccess.EmpleadoDA(_configuration);
                Entidades.Empleado empleado = empleadoDA.LeerEmpleadoXId(idEmpleado);
                return new ObjectResult(empleado) { StatusCode = StatusCodes.Status200OK };
            }
            catch (System.Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }

        /// <summary>
        /// Although it changes data, this action answers GET. idUsuario comes from the query string
        /// and is passed on as given, and the response is the employee object EmpleadoDA returns.
        /// </summary>
        [HttpGet]
        public IActionResult CambiarIdUsuarioXIdEmp(int idEmpleado, string idUsuario)
        {
            try
            {
                DataAccess.EmpleadoDA empleadoDA = new DataAccess.EmpleadoDA(_configuration);
                Entidades.Empleado empleado = empleadoDA.CambiarIdUsuarioXIdEmp(idEmpleado, idUsuario);
                return new ObjectResult(empleado) { StatusCode = StatusCodes.Status200OK };
            }
            catch (System.Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }
        /// <summary>
        /// Both the old and the new PIN arrive as query values. The result is a text answer from
        /// EmpleadoDA, so a rejected old PIN may come back either as that text with 200 or as a
        /// 409, depending on whether EmpleadoDA throws.
        /// </summary>
        [HttpGet]
        public IActionResult CambiarPIN(int idEmpleado, string pinAnterior, string pinNuevo)
        {
            try
            {
                DataAccess.EmpleadoDA empleadoDA = new DataAccess.EmpleadoDA(_configuration);
                string respuesta = empleadoDA.CambiarPIN(idEmpleado, pinAnterior, pinNuevo);
                return new ObjectResult(respuesta) { StatusCode = StatusCodes.Status200OK };
            }
            catch (System.Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }
        /// <summary>
        /// Takes no input and returns EmpleadoDA's text reply; what gets reloaded is decided
        /// entirely there.
        /// </summary>
        [HttpGet]
        public IActionResult RecargarPswdConfigGreetings()
        {
            try
            {
                DataAccess.EmpleadoDA empleadoDA = new DataAccess.EmpleadoDA(_configuration);
                string respuesta = empleadoDA.RecargarPswdConfigGreetings();
                return new ObjectResult(respuesta) { StatusCode = StatusCodes.Status200OK };
            }
            catch (System.Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }
        /// <summary>
        /// The whole posted list is handed over in one call, and the list EmpleadoDA returns is
        /// sent back, which may differ from the posted one.
        /// </summary>
        [HttpPost]
        public IActionResult ProcesarEmpleadoList([FromBody] List<Entidades.Empleado> empleadoList)
        {
            try
            {
                DataAccess.EmpleadoDA empleadoDA = new DataAccess.EmpleadoDA(_configuration);
                List<Entidades.Empleado> empleadoListAux = empleadoDA.ProcesarEmpleadoList(empleadoList);
                return new ObjectResult(empleadoListAux) { StatusCode = StatusCodes.Status200OK };
            }
            catch (System.Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }
        /// <summary>
        /// The reply is the object EmpleadoDA returns, not the posted one, so callers should take
        /// the result from the response rather than reuse what they sent.
        /// </summary>
        [HttpPost]
        public IActionResult ProcesarEmpleado([FromBody] Entidades.Empleado empleado)
        {
            try
            {
                DataAccess.EmpleadoDA empleadoDA = new DataAccess.EmpleadoDA(_configuration);
                Entidades.Empleado empleadoAux = empleadoDA.ProcesarEmpleado(empleado);
                return new ObjectResult(empleadoAux) { StatusCode = StatusCodes.Status200OK };
            }
            catch (System.Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }

        /// <summary>
        /// Deletion is reached with GET and replies with the employee object EmpleadoDA returns; an
        /// unknown id is reported as an error only if EmpleadoDA throws.
        /// </summary>
        [HttpGet]
        public IActionResult BorrarEmpleado(int idEmpleado)
        {
            try
            {
                DataAccess.EmpleadoDA empleadoDA = new DataAccess.EmpleadoDA(_configuration);
                Entidades.Empleado empleadoAux = empleadoDA.BorrarEmpleado(idEmpleado);
                return new ObjectResult(empleadoAux) { StatusCode = StatusCodes.Status200OK };
            }
            catch (System.Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }
    }
}
