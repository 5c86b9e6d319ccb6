/*
 * Publishes Turno, Jornada, TiempoJor, calendar, TurnoRotativo and CierreTurno operations over
 * HTTP, all delegated to TurnoDA. Every action follows one pattern: create a TurnoDA from the
 * stored configuration, call a single method, return its result with status 200, and turn any
 * exception into a 409 whose body is the exception message. No state is kept between calls,
 * because each request gets its own data-access object. Queries that need an employee and a date
 * range take a TiempoConsulta body on POST, while lookups by id or period take query-string values
 * on GET.
 */
using lanbeTor.DataAccess;
using lanbeTor.Entidades;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;

namespace lanbeTor.Controllers
{
    public class TurnosController : ControllerBase
    {
        #region Constructores
        /// <summary>
        /// Injected configuration and the only state the controller holds; it is handed unchanged
        /// to every TurnoDA the actions create.
        /// </summary>
        private IConfiguration _configuration;

        public TurnosController(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        #endregion

        #region JSON

        #region Turnos

        /// <summary>
        /// Returns the whole list that TurnoDA.LeerTurnos produces; no filtering or paging happens
        /// here.
        /// </summary>
        [HttpGet]
        public IActionResult LeerTurnos()
        {
            try
            {
                TurnoDA dA = new TurnoDA(_configuration);
                List<Turno> res = dA.LeerTurnos();

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                // Because the catch takes Exception, errors raised inside the action, including
                // while building TurnoDA, all come back as a 409 carrying only the message text,
                // with no stack trace.
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        /// <summary>
        /// idTurno binds from the query string; a missing value binds as 0 and is passed on as is,
        /// so the response for it depends entirely on TurnoDA.
        /// </summary>
        [HttpGet]
        public IActionResult LeerTurnoXId(int idTurno)
        {
            try
            {
                TurnoDA dA = new TurnoDA(_configuration);
                Turno res = dA.LeerTurnoXId(idTurno);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        /// <summary>
        /// Sends the posted Turno to ProcesarTurno and replies with the object that call returns
        /// rather than with the posted one.
        /// </summary>
        [HttpPost]
        public IActionResult ProcesarTurno([FromBody] Turno turno)
        {
            try
            {
                TurnoDA dA = new TurnoDA(_configuration);
                Turno res = dA.ProcesarTurno(turno);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }
        #endregion

        #region Jornadas

        /// <summary>
        /// Jornada data is served by the same TurnoDA as Turno; this region mirrors the Turnos
        /// actions one for one.
        /// </summary>
        [HttpGet]
        public IActionResult LeerJornadas()
        {
            try
            {
                TurnoDA dA = new TurnoDA(_configuration);
                List<Jornada> res = dA.LeerJornadas();

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        /// <summary>
        /// Same contract as LeerTurnoXId but for a single Jornada: a missing idJornada binds as 0.
        /// </summary>
        [HttpGet]
        public IActionResult LeerJornadaXId(int idJornada)
        {
            try
            {
                TurnoDA dA = new TurnoDA(_configuration);
                Jornada res = dA.LeerJornadaXId(idJornada);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        /// <summary>
        /// Forwards the posted Jornada unchanged and returns the Jornada that TurnoDA gives back.
        /// </summary>
        [HttpPost]
        public IActionResult ProcesarJornada([FromBody] Jornada jornada)
        {
            try
            {
                TurnoDA dA = new TurnoDA(_configuration);
                Jornada res = dA.ProcesarJornada(jornada);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }
        #endregion

        #region Tiempos

        /// <summary>
        /// Unpacks the TiempoConsulta body into employee id, start date and end date, in that
        /// order, for the data call. If the body arrives null, reading consul.IdEmpleado throws,
        /// and the catch returns that message as a 409.
        /// </summary>
        [HttpPost]
        public IActionResult LeerTiemposXFechaIdEmpleado([FromBody] TiempoConsulta consul)
        {
            try
            {
                TurnoDA dA = new TurnoDA(_configuration);
                List<TiempoJor> res = dA.LeerTiemposXFechaIdEmpleado(consul.IdEmpleado, consul.FechaInicio, consul.FechaFin);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        /// <summary>
        /// Takes the same three values as the per-employee read but routes them to
        /// LeerTiemposXFecha; any difference between the two results lives entirely in TurnoDA.
        /// </summary>
        [HttpPost]
        public IActionResult LeerTiemposXFecha([FromBody] TiempoConsulta consul)
        {
            try
            {
                TurnoDA dA = new TurnoDA(_configuration);
                List<TiempoJor> res = dA.LeerTiemposXFecha(consul.IdEmpleado, consul.FechaInicio, consul.FechaFin);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        /// <summary>
        /// Passes one posted time record to ProcesarTiempo and returns what that call yields.
        /// </summary>
        [HttpPost]
        public IActionResult ProcesarTiempo([FromBody] TiempoJor tiempo)
        {
            try
            {
                TurnoDA dA = new TurnoDA(_configuration);
                TiempoJor res = dA.ProcesarTiempo(tiempo);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }
        /// <summary>
        /// Processes a whole list in one TurnoDA call and returns no data: success is a 200 with a
        /// null body, failure a 409 with the message. Whether earlier items stay applied when a
        /// later one fails is decided inside TurnoDA.
        /// </summary>
        [HttpPost]
        public IActionResult TiempoList_ActualizarLoc([FromBody] List<TiempoJor> tiempos)
        {
            try
            {
                TurnoDA dA = new TurnoDA(_configuration);
                dA.TiempoList_ActualizarLoc(tiempos);

                return new ObjectResult(null) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        #endregion

        #region CalendarioJornada

        /// <summary>
        /// Uses only FechaInicio and FechaFin from the body; any IdEmpleado sent is ignored.
        /// </summary>
        [HttpPost]
        public IActionResult LeerSemanasAno([FromBody] TiempoConsulta consul)
        {
            try
            {
                TurnoDA dA = new TurnoDA(_configuration);
                List<SemanaAno> res = dA.LeerSemanasAno(consul.FechaInicio, consul.FechaFin);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        /// <summary>
        /// The three calendar reads share one shape: employee id plus date range in, a list of
        /// DatosCalendarioJornada out. They differ only in which TurnoDA method builds the list.
        /// </summary>
        [HttpPost]
        public IActionResult LeerCalendarioJornada([FromBody] TiempoConsulta consul)
        {
            try
            {
                TurnoDA dA = new TurnoDA(_configuration);
                List<DatosCalendarioJornada> res = dA.LeerCalendarioJornada(consul.IdEmpleado, consul.FechaInicio, consul.FechaFin);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        [HttpPost]
        public IActionResult LeerCalendarioJornadaRotativo([FromBody] TiempoConsulta consul)
        {
            try
            {
                TurnoDA dA = new TurnoDA(_configuration);
                List<DatosCalendarioJornada> res = dA.LeerCalendarioJornadaRotativo(consul.IdEmpleado, consul.FechaInicio, consul.FechaFin);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        [HttpPost]
        public IActionResult LeerCalendarioJornadaRotativoEmpleado([FromBody] TiempoConsulta consul)
        {
            try
            {
                TurnoDA dA = new TurnoDA(_configuration);
                // This per-employee rotating variant receives exactly the same arguments as
                // LeerCalendarioJornadaRotativo; only the TurnoDA method differs.
                List<DatosCalendarioJornada> res = dA.LeerCalendarioJornadaRotativoEmpleado(consul.IdEmpleado, consul.FechaInicio, consul.FechaFin);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        #endregion

        #region TurnosRotativo

        /// <summary>
        /// idDepartamento, idCentro and nPeriodo are nullable, so leaving them out of the query
        /// passes null to TurnoDA, while ano is not nullable and binds as 0 when missing. periodo
        /// is forwarded as raw text with no validation here.
        /// </summary>
        [HttpGet]
        public IActionResult LeerTurnosRotativosXIdDepartamentoYCentroEnPeriodo(int? idDepartamento, int? idCentro, string periodo, int? nPeriodo, int ano)
        {
            try
            {
                TurnoDA dA = new TurnoDA(_configuration);
                List<TurnoRotativo> res = dA.LeerTurnosRotativosXIdDepartamentoYCentroEnPeriodo(idDepartamento, idCentro, periodo, nPeriodo, ano);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        /// <summary>
        /// Despite the plural name, this returns a single TurnoRotativo for one employee;
        /// idEmpleado and ano bind as 0 when absent.
        /// </summary>
        [HttpGet]
        public IActionResult LeerTurnosRotativosXIdEmpleadoEnPeriodo(int idEmpleado, string periodo, int? nPeriodo, int ano)
        {
            try
            {
                TurnoDA dA = new TurnoDA(_configuration);
                TurnoRotativo res = dA.LeerTurnosRotativosXIdEmpleadoEnPeriodo(idEmpleado, periodo, nPeriodo, ano);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        /// <summary>
        /// Passes the posted rotating shift to ProcesarTurnoRotativo and returns its result.
        /// </summary>
        [HttpPost]
        public IActionResult ProcesarTurnoRotativo([FromBody] TurnoRotativo turno)
        {
            try
            {
                TurnoDA dA = new TurnoDA(_configuration);
                TurnoRotativo res = dA.ProcesarTurnoRotativo(turno);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        #endregion

        #region CierreTurno

        /// <summary>
        /// Returns the list from TurnoDA.LeerCierres unchanged.
        /// </summary>
        [HttpGet]
        public IActionResult LeerCierres()
        {
            try
            {
                TurnoDA dA = new TurnoDA(_configuration);
                List<CierreTurno> res = dA.LeerCierres();

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        /// <summary>
        /// Hands the posted closing to ProcesarCierre; the response carries the returned
        /// CierreTurno.
        /// </summary>
        [HttpPost]
        public IActionResult ProcesarCierre([FromBody] CierreTurno cierre)
        {
            try
            {
                TurnoDA dA = new TurnoDA(_configuration);
                CierreTurno res = dA.ProcesarCierre(cierre);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        /// <summary>
        /// Spreads the ParametrosCierreTurno body into five positional arguments: IdCierreTurno,
        /// Descripcion, Fecha, NDescripcion and NFecha. That order must match the parameters of
        /// TurnoDA.CerrarCierreTurno, since swapping the two descriptions or the two dates would
        /// still compile. A null body makes the first field access throw, which is reported as a
        /// 409.
        /// </summary>
        [HttpPost]
        public IActionResult CerrarCierreTurno([FromBody] ParametrosCierreTurno param)
        {
            try
            {
                TurnoDA dA = new TurnoDA(_configuration);
                CierreTurno res = dA.CerrarCierreTurno(param.IdCierreTurno, param.Descripcion, param.Fecha, param.NDescripcion, param.NFecha);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        /// <summary>
        /// Takes a full CierreTurno body rather than an id; the object goes as is to
        /// BorrarUltimoCierre, and the returned closing is sent back.
        /// </summary>
        [HttpPost]
        public IActionResult BorrarUltimoCierre([FromBody] CierreTurno cierre)
        {
            try
            {
                TurnoDA dA = new TurnoDA(_configuration);
                CierreTurno res = dA.BorrarUltimoCierre(cierre);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        /// <summary>
        /// Returns a single CierreTurno from LeerCierreActivo; which closing counts as active is
        /// decided in TurnoDA.
        /// </summary>
        [HttpGet]
        public IActionResult LeerCierreActivo()
        {
            try
            {
                TurnoDA dA = new TurnoDA(_configuration);
                CierreTurno res = dA.LeerCierreActivo();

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
