/*
 * Exposes departments over HTTP: listing all, reading one by id, and processing one sent in the
 * body. Each action builds a new DepartamentoDA from the injected configuration, returns its
 * result with 200, and turns any exception into a 409 carrying the message.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using lanbeTor.DataAccess;
using lanbeTor.Entidades;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Http.Headers;
using dsCore.Seguridad;

namespace lanbeTor.Controllers
{
    /// <summary>
    /// Unlike ComunController, no JSON content type is forced, so replies use the default
    /// formatting.
    /// </summary>
    public class DepartamentosController : ControllerBase
    {
        private readonly IConfiguration _configuration;

        public DepartamentosController(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// Returns the whole list the data layer reads.
        /// </summary>
        [HttpGet]
        public IActionResult LeerDepartamentos()
        {
            ObjectResult objetoRetorno;

            try
            {
                DepartamentoDA acceso = new DepartamentoDA(_configuration);
                List<Departamento> registros = acceso.LeerDepartamentos();

                objetoRetorno = new ObjectResult(registros) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                objetoRetorno = new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

            return objetoRetorno;
        }

        /// <summary>
        /// The id binds from the query string or route; the record returned is whatever
        /// LeerDepartamentoXId gives back.
        /// </summary>
        [HttpGet]
        public IActionResult LeerDepartamentoXId(int idDepartamento)
        {
            ObjectResult objetoRetorno;

            try
            {
                DepartamentoDA acceso = new DepartamentoDA(_configuration);
                Departamento registro = acceso.LeerDepartamentoXId(idDepartamento);
                objetoRetorno = new ObjectResult(registro) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                objetoRetorno = new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

            return objetoRetorno;
        }

        /// <summary>
        /// The reply holds the department returned by the data layer after processing, not the one
        /// that was sent.
        /// </summary>
        [HttpPost]
        public IActionResult ProcesarDepartamento([FromBody] Departamento departamento)
        {
            ObjectResult objetoRetorno;

            try
            {
                DepartamentoDA acceso = new DepartamentoDA(_configuration);
                Departamento registro = acceso.ProcesarDepartamento(departamento);
                objetoRetorno = new ObjectResult(registro) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                objetoRetorno = new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

            return objetoRetorno;
        }
    }
}
