/*
 * Serves Equipo records: a GET for the full list, a GET for one record and a POST that saves one.
 * Each action works through a new EquipoDA built from the injected configuration. Any exception
 * becomes a 409 Conflict whose body is the exception message.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;

namespace lanbeTor.Controllers
{
    public class EquiposController : ControllerBase
    {
        /// <summary>
        /// Kept only to build EquipoDA instances.
        /// </summary>
        private readonly IConfiguration _configuration;
        public EquiposController(IConfiguration configuration)
        {
            _configuration = configuration;

        }

        [HttpGet]
        public IActionResult LeerEquipos()
        {
            try
            {
                DataAccess.EquipoDA equipoDA = new DataAccess.EquipoDA(_configuration);
                List<Entidades.Equipo> equipoList = equipoDA.LeerEquipos();
                return new ObjectResult(equipoList) { StatusCode = StatusCodes.Status200OK };
            }
            catch (System.Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }

        /// <summary>
        /// The query parameter is named idCentro, so callers must send that name; its value is what
        /// LeerEquipoXId receives as the lookup id.
        /// </summary>
        [HttpGet]
        public IActionResult LeerEquipoXId(int idCentro)
        {
            try
            {
                DataAccess.EquipoDA equipoDA = new DataAccess.EquipoDA(_configuration);
                Entidades.Equipo equipo = equipoDA.LeerEquipoXId(idCentro);
                return new ObjectResult(equipo) { StatusCode = StatusCodes.Status200OK };
            }
            catch (System.Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }

        /// <summary>
        /// The action is named ProcesarEquipos but saves a single posted Equipo through
        /// ProcesarEquipo, and it returns the object that call gives back.
        /// </summary>
        [HttpPost]
        public IActionResult ProcesarEquipos([FromBody] Entidades.Equipo equipo)
        {
            try
            {
                DataAccess.EquipoDA equipoDA = new DataAccess.EquipoDA(_configuration);
                Entidades.Equipo equipoAux = equipoDA.ProcesarEquipo(equipo);
                return new ObjectResult(equipoAux) { StatusCode = StatusCodes.Status200OK };
            }
            catch (System.Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }
    }
}
