/*
 * Exposes TipoSolicitud records over HTTP as thin wrappers around TipoSolicitudDA. Each action
 * builds a fresh data-access object from the injected configuration, calls one matching method and
 * wraps the result in a 200 response. Any exception is caught and only its message is returned,
 * with status 409, so callers see data-layer failures as conflicts rather than server errors.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using lanbeTor.Entidades;
using lanbeTor.DataAccess;

namespace lanbeTor.Controllers
{
    public class TiposSolicitudController : ControllerBase
    {
        #region Constructores
        /// <summary>
        /// Held only to pass into each new TipoSolicitudDA; the actions share no other state.
        /// </summary>
        private readonly IConfiguration _configuration;

        public TiposSolicitudController(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        #endregion

        #region JSON

        #region TipoSolicitudJSON

        [HttpGet]
        public IActionResult LeerTiposSolicitud()
        {
            try
            {
                TipoSolicitudDA dA = new TipoSolicitudDA(_configuration);

                List<TipoSolicitud> res = dA.LeerTiposSolicitud();

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        /// <summary>
        /// idTipoSolicitud is bound from the request; if it is absent it binds as 0, and that value
        /// goes to the data layer unchanged.
        /// </summary>
        [HttpGet]
        public IActionResult LeerTipoSolicitudXId(int idTipoSolicitud)
        {
            try
            {
                TipoSolicitudDA dA = new TipoSolicitudDA(_configuration);

                TipoSolicitud res = dA.LeerTipoSolicitudXId(idTipoSolicitud);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        /// <summary>
        /// The response carries whatever object ProcesarTipoSolicitud returns, not the posted one.
        /// </summary>
        [HttpPost]
        public IActionResult ProcesarTipoSolicitud([FromBody] TipoSolicitud tipo)
        {
            try
            {
                TipoSolicitudDA dA = new TipoSolicitudDA(_configuration);

                TipoSolicitud res = dA.ProcesarTipoSolicitud(tipo);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        #endregion

        #endregion
    }
}
