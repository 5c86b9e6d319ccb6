/*
 * Provides start-up endpoints. LeerP answers with a fixed text confirming that the service is
 * running. The other actions read the start values, read the B2B user linked to an employee and
 * save the start values, each through a fresh InicioDA built from the configuration. These data
 * actions map any exception to 409 Conflict, with the message as body.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;

namespace lanbeTor.Controllers
{
    public class InicioController : ControllerBase
    {
        private readonly IConfiguration _configuration;
        public InicioController(IConfiguration configuration)
        {
            _configuration = configuration;

        }
        /// <summary>
        /// Has no HTTP verb attribute. It touches neither the configuration nor the database, so
        /// its reply shows only that the app answers requests.
        /// </summary>
        public IActionResult LeerP(int id)
        {
            try
            {
                

                return Content("lanbeTor se ha inicializado correctamente");
            }
            catch (Exception error)
            {
                // This error path differs from the other actions: the body is the whole exception,
                // and its message is also copied into a dsError response header.
                ObjectResult objectResult = new ObjectResult(error) { StatusCode = StatusCodes.Status409Conflict };
                Request.HttpContext.Response.Headers.Add("dsError", error.Message);
                return objectResult;
            }
        }

        [HttpGet]
        public IActionResult LeerValoresInicio()
        {
            try
            {
                DataAccess.InicioDA inicioDA = new DataAccess.InicioDA(_configuration);
                Entidades.ValoresInicio valores = inicioDA.LeerValoresInicio();
                return new ObjectResult(valores) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }
        /// <summary>
        /// The reply is whatever UserDataB2B InicioDA returns for the employee; a missing user is
        /// reported as an error only if InicioDA throws.
        /// </summary>
        [HttpGet]
        public IActionResult LeerUsuarioB2BPorIdEmpleado(int idEmpleado)
        {
            try
            {
                DataAccess.InicioDA inicioDA = new DataAccess.InicioDA(_configuration);
                Entidades.UserDataB2B usuario = inicioDA.LeerUsuarioB2BPorIdEmpleado(idEmpleado);
                return new ObjectResult(usuario) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }

        [HttpPost]
        public IActionResult ProcesarValoresInicio([FromBody] Entidades.ValoresInicio valores)
        {
            try
            {
                DataAccess.InicioDA inicioDA = new DataAccess.InicioDA(_configuration);
                Entidades.ValoresInicio valoresAux = inicioDA.ProcesarValoresInicio(valores);
                return new ObjectResult(valoresAux) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }
    }
}
