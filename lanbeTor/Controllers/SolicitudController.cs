/*
 * Exposes HTTP endpoints for leave and absence requests ("solicitudes") over the SolicitudDA data
 * layer and sends the notifications that go with each change. Every read action creates its own
 * SolicitudDA from the injected configuration, returns the result with status 200, and turns any
 * exception into a 409 that carries only the exception message. ProcesarSolicitud saves, updates
 * or deletes a request. Depending on whether the request is new, resolved, seen or deleted, it
 * loads recipients, templates and channel settings through GenericoDA. It then fills "#%Name%#"
 * placeholders for email sent through dsMail and posts WhatsApp template messages through the
 * three EnviarTemplate helpers, which share the injected HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using lanbeTor.Entidades;
using lanbeTor.DataAccess;
using dsCore.Tipos;
using dsCore.Comun;
using System.Text;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Web;

namespace lanbeTor.Controllers
{
    /// <summary>
    /// Controller with no state of its own beyond the two injected services; every action creates
    /// new data-access objects, so nothing persists between calls except what the HttpClient keeps.
    /// </summary>
    public class SolicitudController : ControllerBase
    {
        /// <summary>
        /// Passed to every SolicitudDA, GenericoDA and EmpleadoDA this controller creates. It is
        /// also read directly for "Configuracion:RutaAplicacion" and "WhatsApp:Url".
        /// </summary>
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Shared by all three WhatsApp helpers; each helper overwrites its default Authorization
        /// header before posting.
        /// </summary>
        private readonly HttpClient _httpClient;
        public SolicitudController(IConfiguration configuration, HttpClient httpClient)
        {
            _configuration = configuration;
            _httpClient = httpClient;
        }
        /// <summary>
        /// Returns one request by its id. Like every read action below, a failure in the data layer
        /// is reported as 409 with ex.Message rather than 500.
        /// </summary>
        [HttpGet]
        public IActionResult LeerSolicitudXId(int idSolicitud)
        {
            try
            {
                // A new data-access object per call, built from configuration; no instance is kept
                // on the controller.
                SolicitudDA da = new(_configuration);
                Entidades.Solicitud solicitud = da.LeerSolicitudXId(idSolicitud);
                return new ObjectResult(solicitud)
                {
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message)
                {
                    StatusCode = StatusCodes.Status409Conflict
                };
            }
        }
        /// <summary>
        /// Same pattern as LeerSolicitudXId, but looks up the single request linked to an absence
        /// id.
        /// </summary>
        [HttpGet]
        public IActionResult LeerSolicitudXIdAusencia(int idAusencia)
        {
            try
            {
                SolicitudDA da = new(_configuration);
                Entidades.Solicitud solicitud = da.LeerSolicitudXIdAusencia(idAusencia);
                return new ObjectResult(solicitud)
                {
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message)
                {
                    StatusCode = StatusCodes.Status409Conflict
                };
            }
        }
        /// <summary>
        /// Returns a single Solicitud for a department id; the data layer decides which one when
        /// several exist.
        /// </summary>
        [HttpGet]
        public IActionResult LeerSolicitudXIdDepartamento(int idDepartamento)
        {
            try
            {
                SolicitudDA da = new(_configuration);
                Entidades.Solicitud solicitud = da.LeerSolicitudXIdDepartamento(idDepartamento);
                return new ObjectResult(solicitud)
                {
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message)
                {
                    StatusCode = StatusCodes.Status409Conflict
                };
            }
        }
        /// <summary>
        /// Returns a single Solicitud for a role id, chosen by the data layer.
        /// </summary>
        [HttpGet]
        public IActionResult LeerSolicitudXIdRol(int idRol)
        {
            try
            {
                SolicitudDA da = new(_configuration);
                Entidades.Solicitud solicitud = da.LeerSolicitudXIdRol(idRol);
                return new ObjectResult(solicitud)
                {
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message)
                {
                    StatusCode = StatusCodes.Status409Conflict
                };
            }
        }
        /// <summary>
        /// Returns every request of one employee as a list, serialized as a JSON array.
        /// </summary>
        [HttpGet]
        public IActionResult LeerSolicitudesXIdEmpleado(int idEmpleado)
        {
            try
            {
                SolicitudDA da = new(_configuration);
                List<Entidades.Solicitud> solicitud = da.LeerSolicitudesXIdEmpleado(idEmpleado);
                return new ObjectResult(solicitud)
                {
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message)
                {
                    StatusCode = StatusCodes.Status409Conflict
                };
            }
        }
        /// <summary>
        /// Returns the list of inbox requests for the employee that the data layer marks as not yet
        /// seen.
        /// </summary>
        [HttpGet]
        public IActionResult LeerBandejaEntradaSinVer(int idEmpleado)
        {
            try
            {
                SolicitudDA da = new(_configuration);
                List<Entidades.Solicitud> solicitud = da.LeerBandejaEntradaSinVer(idEmpleado);
                return new ObjectResult(solicitud)
                {
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message)
                {
                    StatusCode = StatusCodes.Status409Conflict
                };
            }
        }
        /// <summary>
        /// Returns one request for a request-type id, chosen by the data layer.
        /// </summary>
        [HttpGet]
        public IActionResult LeerSolicitudXIdTipoSolicitud(int idTipo)
        {
            try
            {
                SolicitudDA da = new(_configuration);
                Entidades.Solicitud solicitud = da.LeerSolicitudXIdTipoSolicitud(idTipo);
                return new ObjectResult(solicitud)
                {
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message)
                {
                    StatusCode = StatusCodes.Status409Conflict
                };
            }
        }
        /// <summary>
        /// Returns the employee's most recent pending requests as a list; how many and which state
        /// counts as pending are decided in SolicitudDA.
        /// </summary>
        [HttpGet]
        public IActionResult LeerSolicitudesXIdEmpleadoUltimosPendientes(int idEmpleado)
        {
            try
            {
                SolicitudDA da = new(_configuration);
                List<Entidades.Solicitud> solicitud = da.LeerSolicitudesXIdEmpleadoUltimosPendientes(idEmpleado);
                return new ObjectResult(solicitud)
                {
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message)
                {
                    StatusCode = StatusCodes.Status409Conflict
                };
            }
        }
        /// <summary>
        /// Dates bind as DateTime, so a value that cannot be parsed fails model binding before the
        /// try block runs.
        /// </summary>
        [HttpGet]
        public IActionResult LeerSolicitudesXIdEmpleadoEntreFechas(int idEmpleado, DateTime fechaInicio, DateTime fechaFin)
        {
            try
            {
                SolicitudDA da = new(_configuration);
                List<Entidades.Solicitud> solicitud = da.LeerSolicitudesXIdEmpleadoEntreFechas(idEmpleado, fechaInicio, fechaFin);
                return new ObjectResult(solicitud)
                {
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message)
                {
                    StatusCode = StatusCodes.Status409Conflict
                };
            }
        }
        /// <summary>
        /// Filters arrive as raw strings and are passed through unparsed: dates, plus tipos,
        /// departamentos and estados lists in whatever format SolicitudDA expects. The result is a
        /// PaginaSolicitud for page pagina of size tampag.
        /// </summary>
        [HttpGet]
        public IActionResult LeerSolicitudesEmpleadoPaginado(int idEmpleado, string fechaInicio, string fechaFin, int pagina, int tampag, string tipos, string departamentos, string estados)
        {
            try
            {
                SolicitudDA da = new(_configuration);
                Entidades.PaginaSolicitud solicitud = da.LeerSolicitudesEmpleadoPaginado(idEmpleado, fechaInicio, fechaFin, pagina, tampag, tipos, departamentos, estados);
                return new ObjectResult(solicitud)
                {
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message)
                {
                    StatusCode = StatusCodes.Status409Conflict
                };
            }
        }
        /// <summary>
        /// Paged inbox view for an approver. It takes the same string filters as the employee view,
        /// plus an empleados filter instead of departamentos.
        /// </summary>
        [HttpGet]
        public IActionResult LeerBandejaEntradaPaginada(int idEmpleado, string fechaInicio, string fechaFin, int pagina, int tampag, string tipos, string estados, string empleados)
        {
            try
            {
                SolicitudDA da = new(_configuration);
                Entidades.PaginaSolicitud solicitud = da.LeerBandejaEntradaPaginada(idEmpleado, fechaInicio, fechaFin, pagina, tampag, tipos, estados, empleados);
                return new ObjectResult(solicitud)
                {
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message)
                {
                    StatusCode = StatusCodes.Status409Conflict
                };
            }
        }
        /// <summary>
        /// Returns requests of the employee inside a DateTime range for calendar display.
        /// </summary>
        [HttpGet]
        public IActionResult LeerSolicitudesCalendario(int idEmpleado, DateTime fechaInicio, DateTime fechaFin)
        {
            try
            {
                SolicitudDA da = new(_configuration);
                List<Entidades.Solicitud> solicitud = da.LeerSolicitudesCalendario(idEmpleado, fechaInicio, fechaFin);
                return new ObjectResult(solicitud)
                {
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message)
                {
                    StatusCode = StatusCodes.Status409Conflict
                };
            }
        }
        /// <summary>
        /// Returns the list of requests the data layer considers visible to this employee.
        /// </summary>
        [HttpGet]
        public IActionResult LeerSolicitudesVisiblesEmpleado(int idEmpleado)
        {
            try
            {
                SolicitudDA da = new(_configuration);
                List<Entidades.Solicitud> solicitud = da.LeerSolicitudesVisiblesEmpleado(idEmpleado);
                return new ObjectResult(solicitud)
                {
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message)
                {
                    StatusCode = StatusCodes.Status409Conflict
                };
            }
        }
        /// <summary>
        /// Saves or deletes the posted request and sends notifications. Any exception, including
        /// one from a notification step, returns 409 with ex.Message. On the save path the change
        /// is already stored when notifications run. On the delete path notifications run first, so
        /// a failure there leaves the request undeleted.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ProcesarSolicitud([FromBody] Entidades.Solicitud soli)
        {
            
            try
            {
                SolicitudDA da = new(_configuration);
                // Only assigned on the save path before branching, or at the very end of the
                // delete path.
                Entidades.Solicitud res;

                // Every TipoTrans value other than Borrado goes through the save path, inserts and
                // updates alike.
                if (soli.TipoTrans != TTipoTransaccion.Borrado)
                {
                    //Create
                    res = da.ProcesarSolicitud(soli);
                    // The branch depends on the incoming id, not on res. An id of 0 in the posted
                    // body means the request was just created, so approvers are notified.
                    // Otherwise the stored state in res selects the branch.
                    if (soli.IDSolicitud == 0)
                    {
                        //se manda email
                        GenericoDA genDa = new(_configuration);
                        // Two independent switches: mand gates email, mandWhatsapp gates WhatsApp.
                        // Each check below can only clear them, never set them back.
                        bool mand = true;
                        bool mandWhatsapp = true;

                        List<Entidades.Empleado> empsDestinatarios;
                        Entidades.Empleado empSol;
                        string textoMail;
                        string template;
                        TipoSolicitud tipoSol;
                        bool activo;

                        string tokenWhatsapp;
                        string idTelWhatsapp;

                        // A single lookup by the saved request's id. It returns the mail account,
                        // plus, through out parameters, candidate recipients, the requesting
                        // employee, the mail body template, the request type, whether WhatsApp is
                        // active, and the WhatsApp token and phone-number id.
                        Cuenta cuentaMail = genDa.LeerEmpleadosEnviarEmailSolicitud(res.IDSolicitud, out empsDestinatarios, out empSol, out DatosEmail datosEmail, out textoMail, out tipoSol, out activo, out tokenWhatsapp, out idTelWhatsapp);
                        template = textoMail;
                        // Keeps candidates whose comma-separated Roles contains the request's role
                        // id, or who are its supervisor. For example, Roles "2,5" with IdRol 5
                        // matches. Parts are not trimmed, so "2, 5" yields " 5" and does not
                        // match.
                        empsDestinatarios = empsDestinatarios.FindAll(f => f.Roles.Split(",").ToList().Exists(e => e == res.IdRol.ToString()) || f.IDEmpleado == res.IdSupervisor).ToList();
                        // Without a requesting employee neither channel can be sent.
                        if (empSol == null || empSol.IDEmpleado == 0)
                        {
                            mand = false;
                            mandWhatsapp = false;
                        }
                        if (!activo)
                        {
                            mandWhatsapp = false;
                        }

                        // WhatsApp goes out before the email checks, so it is sent even when no
                        // mail account or template exists.
                        if (mandWhatsapp)
                        {

                            // The full name is built once and reused as the second template
                            // parameter for every recipient.
                            string nombreEmp = empSol.Nombre + " " + empSol.Apellido1 + " " + empSol.Apellido2;
                            string fecha = res.FechaInicio.ToShortDateString() + " a " + res.FechaFin.ToShortDateString();
                            string tipo = tipoSol.Descripcion;
                            foreach (Entidades.Empleado emp in empsDestinatarios)
                            {
                                if (!string.IsNullOrEmpty(emp.Telefono))
                                {
                                    // The button parameter is "idSolicitud/idUsuario". For
                                    // example, request 42 and user 7 give "42/7", the same path
                                    // tail used by the email link. The returned message id is not
                                    // used.
                                    string iden = await EnviarTemplateSolicitud(emp.Nombre, nombreEmp, tipo, fecha, emp.Telefono, string.Format("{0}/{1}", res.IDSolicitud, emp.IdUsuario), tokenWhatsapp, idTelWhatsapp);
                                }
                            }

                        }
                        // Email also needs a mail account and a non-empty body template.
                        if (cuentaMail == null)
                        {
                            mand = false;
                        }
                        if (string.IsNullOrEmpty(template))
                        {
                            mand = false;
                        }
                        if (mand)
                        {
                            foreach (Entidades.Empleado emp in empsDestinatarios)
                            {
                                // Restarts from the untouched template for each recipient, because
                                // Replace returns a new string and the previous recipient's values
                                // would otherwise remain.
                                template = textoMail;
                                string nom = emp.Nombre;
                                string nomsol = empSol.Nombre + " " + empSol.Apellido1 + " " + empSol.Apellido2;
                                template = template.Replace("#%Empleado%#", nom);
                                template = template.Replace("#%Empleado2%#", nomsol);
                                template = template.Replace("#%Fecha%#", res.FechaCreacion.ToShortDateString());
                                string tipostr = "";
                                tipostr = tipoSol.Descripcion;
                                template = template.Replace("#%Tipo%#", tipostr);
                                // For Libre requests the #%Dias%# placeholder is removed instead
                                // of filled with the date range and day count.
                                if (!res.Libre)
                                {
                                    template = template.Replace("#%Dias%#", "<p>La solicitud tiene fecha de inicio " + res.FechaInicio.ToShortDateString() + " y termina el " + res.FechaFin.ToShortDateString() + " ,durando " + res.Dias.ToString() + "dias</p>");
                                }
                                else
                                {
                                    template = template.Replace("#%Dias%#", "");
                                }
                                if (res.Descripcion != "")
                                {
                                    // Only the free-text description is HTML-encoded before it is
                                    // placed inside the HTML body.
                                    template = template.Replace("#%Comentario%#", "<p>" + System.Net.WebUtility.HtmlEncode(res.Descripcion) + "</p>");
                                }
                                else
                                {
                                    template = template.Replace("#%Comentario%#", "");
                                }

                                // Link is RutaAplicacion followed by
                                // "MainVerificar/{idSolicitud}/{idUsuario}", so RutaAplicacion
                                // must end with a slash. With id 42 and user 7 the tail is
                                // "MainVerificar/42/7".
                                template = template.Replace("#%Enlace%#", _configuration.GetSection("Configuracion")["RutaAplicacion"] + "MainVerificar/" + res.IDSolicitud + "/" + emp.IdUsuario);
                                MailEnvio mail = new()
                                {
                                    Cuenta = cuentaMail,
                                    Mail = new Mail()
                                    {
                                        Destinatario = emp.Email,
                                        Texto = template,
                                        Remitente = cuentaMail.Usuario,
                                        ListaAdjuntos = new List<AdjuntoMail>(),
                                        Asunto = "Nueva solicitud de " + empSol.Nombre + " " + empSol.Apellido1 + " " + empSol.Apellido2
                                    }
                                };
                                if (mail is not null)
                                {
                                    // Recipients without an email address are skipped silently;
                                    // the loop continues with the next one.
                                    if (!string.IsNullOrEmpty(mail.Mail?.Destinatario))
                                    {
                                        dsMail.EnviarEmail(mail);
                                    }
                                }
                            }
                        }

                    }
                        //envía email al solicitante (Validado/rechazado)
                    else if ((res.Estado == "F" || res.Estado == "R"))
                    {
                        // Estado "F" or "R" on an existing request: only the requester is
                        // notified, through the single-employee lookup.
                        GenericoDA genDa = new(_configuration);
                        bool mand = true;
                        bool mandWhatsapp = true;
                        string textoMail;

                        Entidades.Empleado emp;
                        TipoSolicitud tipo;
                        bool enviarWhatsapp;
                        string tokenWhatsapp;
                        string idTelWhatsapp;
                        // Returns the requester as emp and a flag for whether WhatsApp is enabled.
                        // The body template and the mail account come from the same call.
                        Cuenta cuentaMail = genDa.LeerEmpleEnviarEmailSolicitud(res.IDSolicitud, out emp, out DatosEmail datosEmail, out textoMail, out tipo, out enviarWhatsapp, out tokenWhatsapp, out idTelWhatsapp);
                        if (emp == null || emp.IDEmpleado == 0)
                        {
                            mand = false;
                            mandWhatsapp = false;
                        }
                        if (!enviarWhatsapp)
                        {
                            mandWhatsapp = false;
                        }
                        // WhatsApp is skipped when the requester has no phone number, but email
                        // still proceeds.
                        if (mandWhatsapp)
                        {
                            if (!string.IsNullOrEmpty(emp.Telefono))
                            {
                                string fecha = res.FechaInicio.ToShortDateString() + " a " + res.FechaFin.ToShortDateString();
                                string descripcionTipo = tipo.Descripcion;
                                string estado = "";
                                string nombreEmp = emp.Nombre + " " + emp.Apellido1 + " " + emp.Apellido2;
                                // The state text becomes the fourth WhatsApp parameter. The
                                // rejection reason goes in raw here, and JSON escaping happens in
                                // the helper.
                                if (res.Estado == "F")
                                {
                                    estado = "aprovada";
                                }

                                if (res.Estado == "R")
                                {
                                    estado = "rechazada por la razon: " + res.RazonDenegado;
                                }
                                string identificador = await EnviarTemplateRespuesta(nombreEmp, descripcionTipo, fecha, estado, emp.Telefono, tokenWhatsapp, idTelWhatsapp);
                            }
                        }
                        if (cuentaMail == null)
                        {
                            mand = false;
                        }
                        if (string.IsNullOrEmpty(textoMail))
                        {
                            mand = false;
                        }
                        // Null-conditional because emp may be null; mand is already false in that
                        // case, so the body below never dereferences a null emp.
                        if (string.IsNullOrEmpty(emp?.Email))
                        {
                            mand = false;
                        }
                        if (mand)
                        {
                            string nom = emp.Nombre;
                            textoMail = textoMail.Replace("#%Empleado%#", nom);
                            string tipostr = "";
                            tipostr = tipo.Descripcion;
                            textoMail = textoMail.Replace("#%Tipo%#", tipostr);
                            textoMail = textoMail.Replace("#%Fecha%#", res.FechaCreacion.ToShortDateString());
                            string estado = "";
                            string asunto = "";
                            // The else arm covers "R", since only "F" and "R" reach this branch.
                            // The rejection reason is HTML-encoded here because it lands in the
                            // email body.
                            if (res.Estado == "F")
                            {
                                asunto = "Tu solicitud ha sido validada";
                                estado = "Sido validada";
                            }
                            else
                            {
                                asunto = "Tu solicitud ha sido rechazada";
                                estado = "Sido rechazada por la siguiente razon: " + System.Net.WebUtility.HtmlEncode(res.RazonDenegado);
                            }
                            textoMail = textoMail.Replace("#%Estado%#", estado);
                            MailEnvio mail = new()
                            {
                                Cuenta = cuentaMail,
                                Mail = new Mail()
                                {
                                    Destinatario = emp.Email,
                                    Texto = textoMail,
                                    Remitente = cuentaMail.Usuario,
                                    ListaAdjuntos = new List<AdjuntoMail>(),
                                    Asunto = asunto
                                }
                            };
                            // Unlike the new-request branch, this send also requires the account's
                            // IDCuenta to be non-zero.
                            if (mail is not null && mail.Cuenta.IDCuenta != 0)
                            {
                                if (!string.IsNullOrEmpty(mail.Mail?.Destinatario))
                                {
                                    dsMail.EnviarEmail(mail);
                                }
                            }
                        }
                    }
                    else if (res.Estado == "I" && res.EmailInformativo)
                    {
                        // Estado "I" with EmailInformativo set: tells the requester that someone
                        // has seen the request. This state is not notified otherwise.
                        GenericoDA genDa = new(_configuration);
                        bool mand = true;
                        bool mandWhatsapp = true;
                        string textoMail;

                        // Starts as an empty employee so that the IDEmpleado == 0 checks below
                        // load the viewer only when a channel actually needs the name. When
                        // WhatsApp loads it first, the email step can reuse it.
                        Entidades.Empleado emp = new Entidades.Empleado();
                        TipoSolicitud tipo;
                        bool enviarWhatsapp;
                        string tokenWhatsapp;
                        string idTelWhatsapp;
                        // Same lookup as the F/R branch, but here the out employee is the
                        // requester (empSol), while emp holds the viewer.
                        Cuenta cuentaMail = genDa.LeerEmpleEnviarEmailSolicitud(res.IDSolicitud, out Entidades.Empleado empSol, out DatosEmail datosEmail, out textoMail, out tipo, out enviarWhatsapp, out tokenWhatsapp, out idTelWhatsapp);
                        if (empSol == null || empSol.IDEmpleado == 0)
                        {
                            mand = false;
                            mandWhatsapp = false;
                        }
                        if (!enviarWhatsapp)
                        {
                            mandWhatsapp = false;
                        }
                        if (mandWhatsapp)
                        {
                            if (!string.IsNullOrEmpty(empSol.Telefono))
                            {
                                string fecha = res.FechaInicio.ToShortDateString() + " a " + res.FechaFin.ToShortDateString();
                                string descripcionTipo = tipo.Descripcion;
                                string estado = "";
                                string nombreEmp = empSol.Nombre + " " + empSol.Apellido1 + " " + empSol.Apellido2;
                                if (emp.IDEmpleado == 0)
                                {
                                    EmpleadoDA eda = new(_configuration);
                                    // The viewer is the last id in EmpleadosIdLista. An empty list
                                    // gives index -1, ElementAt throws, and the caller gets 409
                                    // even though the save has already happened.
                                    emp = eda.LeerEmpleadoXId(res.EmpleadosIdLista.ElementAt(res.EmpleadosIdLista.Count - 1));
                                }
                                string nombreAsignado = emp.Nombre + " " + emp.Apellido1 + " " + emp.Apellido2;
                                estado = "confirmada como vista por : " + nombreAsignado;
                                string identificador = await EnviarTemplateRespuesta(nombreEmp, descripcionTipo, fecha, estado, empSol.Telefono, tokenWhatsapp, idTelWhatsapp);
                            }
                        }
                        if (cuentaMail == null)
                        {
                            mand = false;
                        }
                        if (string.IsNullOrEmpty(textoMail))
                        {
                            mand = false;
                        }
                        if (string.IsNullOrEmpty(empSol?.Email))
                        {
                            mand = false;
                        }
                        if (mand)
                        {
                            // Unlike the F/R branch, the greeting uses the requester's full name
                            // rather than just the first name.
                            string nom = empSol.Nombre + " " + empSol.Apellido1 + " " + empSol.Apellido2;
                            textoMail = textoMail.Replace("#%Empleado%#", nom);
                            string tipostr = "";
                            tipostr = tipo.Descripcion;
                            textoMail = textoMail.Replace("#%Tipo%#", tipostr);
                            textoMail = textoMail.Replace("#%Fecha%#", res.FechaCreacion.ToShortDateString());
                            string estado = "";
                            string asunto = "";
                            if (emp.IDEmpleado == 0)
                            {
                                EmpleadoDA eda = new(_configuration);
                                emp = eda.LeerEmpleadoXId(res.EmpleadosIdLista.ElementAt(res.EmpleadosIdLista.Count - 1));
                            }
                            string nombreAsignado = emp.Nombre + " " + emp.Apellido1 + " " + emp.Apellido2;
                            estado = "";
                            // The same sentence is used both as subject and as the #%Estado%#
                            // text, naming the employee who saw the request.
                            asunto = "Tu solicitud ha sido confirmada como vista por " + nombreAsignado;
                            estado = asunto;
                            textoMail = textoMail.Replace("#%Estado%#", estado);

                            MailEnvio mail = new()
                            {
                                Cuenta = cuentaMail,
                                Mail = new Mail()
                                {
                                    Destinatario = empSol.Email,
                                    Texto = textoMail,
                                    Remitente = cuentaMail.Usuario,
                                    ListaAdjuntos = new List<AdjuntoMail>(),
                                    Asunto = asunto
                                }
                            };
                            if (mail is not null && mail.Cuenta.IDCuenta != 0)
                            {
                                if (!string.IsNullOrEmpty(mail.Mail?.Destinatario))
                                {
                                    dsMail.EnviarEmail(mail);
                                }
                            }
                        }
                    }
                }//create
                else //Delete
                {
                    //se manda email
                    GenericoDA genDa = new(_configuration);
                    // Delete path: values come from the posted soli, not from a stored result,
                    // because nothing is saved until the end of this block.
                    bool mand = true;
                    bool mandWhatsapp = true;

                    List<Entidades.Empleado> empsDestinatarios;
                    Entidades.Empleado empSol;
                    string textoMail;
                    TipoSolicitud tipoSol;
                    bool activo;

                    string tokenWhatsapp;
                    string idTelWhatsapp;

                    // Cancellation lookup, keyed by the posted id. It returns the same set of
                    // outputs as the creation lookup, with its own template.
                    Cuenta cuentaMail = genDa.LeerEmpleadosEnviarEmailSolicitudCancelada(soli.IDSolicitud, out empsDestinatarios, out empSol, out DatosEmail datosEmail, out textoMail, out tipoSol, out activo, out tokenWhatsapp, out idTelWhatsapp);
                    string template = textoMail;
                    // Same role-or-supervisor filter as creation, but it uses IdRol and
                    // IdSupervisor from the request body.
                    empsDestinatarios = empsDestinatarios.FindAll(f => f.Roles.Split(",").ToList().Exists(e => e == soli.IdRol.ToString()) || f.IDEmpleado == soli.IdSupervisor).ToList();
                    if (empSol == null || empSol.IDEmpleado == 0)
                    {
                        mand = false;
                        mandWhatsapp = false;
                    }
                    if (!activo)
                    {
                        mandWhatsapp = false;
                    }

                    // The WhatsApp notice goes only to the requester's phone, not to the filtered
                    // recipients, with the creation date as the date parameter.
                    if (mandWhatsapp)
                    {


                        string fecha = soli.FechaCreacion.ToShortDateString();
                        string tipo = tipoSol.Descripcion;
                        string nombreEmp = empSol.Nombre + " " + empSol.Apellido1 + " " + empSol.Apellido2;
                        if (!string.IsNullOrEmpty(empSol.Telefono))
                        {
                           string iden = await EnviarTemplateEliminarSoli(nombreEmp, tipo, fecha, empSol.Telefono, tokenWhatsapp, idTelWhatsapp);
                        }

                    }
                    if (cuentaMail == null)
                    {
                        mand = false;
                    }
                    if (string.IsNullOrEmpty(textoMail))
                    {
                        mand = false;
                    }
                    if (mand)
                    {
                        foreach (Entidades.Empleado emp in empsDestinatarios)
                        {
                            // Restores the unfilled template from the saved copy before filling it
                            // for this recipient.
                            textoMail = template;

                            textoMail = textoMail.Replace("#%Empleado%#", emp.Nombre);
                            textoMail = textoMail.Replace("#%Empleado2%#", empSol.Nombre + " " + empSol.Apellido1 + " " + empSol.Apellido2);
                            textoMail = textoMail.Replace("#%Fecha%#", soli.FechaCreacion.ToShortDateString());
                            string tipostr = "";
                            tipostr = tipoSol.Descripcion;
                            textoMail = textoMail.Replace("#%Tipo%#", tipostr);
                            // The day-range paragraph uses the dates and day count from the posted
                            // body.
                            if (!soli.Libre)
                            {
                                textoMail = textoMail.Replace("#%Dias%#", "<p>La solicitud tiene fecha de inicio " + soli.FechaInicio.ToShortDateString() + " y termina el " + soli.FechaFin.ToShortDateString() + " ,durando " + soli.Dias.ToString() + "dias</p>");
                            }
                            else
                            {
                                textoMail = textoMail.Replace("#%Dias%#", "");
                            }
                            MailEnvio mail = new()
                            {
                                Cuenta = cuentaMail,
                                Mail = new Mail()
                                {
                                    Destinatario = emp.Email,
                                    Texto = textoMail,
                                    Remitente = cuentaMail.Usuario,
                                    ListaAdjuntos = new List<AdjuntoMail>(),
                                    Asunto = "Nueva solicitud de " + empSol.Nombre + " " + empSol.Apellido1 + " " + empSol.Apellido2
                                }
                            };
                            if (mail is not null)
                            {
                                if (!string.IsNullOrEmpty(mail.Mail?.Destinatario))
                                {
                                    dsMail.EnviarEmail(mail);
                                }
                            }
                        }
                    }
                    // The delete is stored only after all notifications have been attempted; its
                    // return value becomes the response body.
                    res = da.ProcesarSolicitud(soli);

                }
                return new ObjectResult(res)
                {
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message)
                {
                    StatusCode = StatusCodes.Status409Conflict
                };
            }

        }
        /// <summary>
        /// Collects documents from the folder identified by folderDocs, attaches them to the
        /// request, and returns the reloaded request so the client sees the new document list.
        /// </summary>
        [HttpGet]
        public IActionResult ProcesarDocumentosSoli(int idSolicitud, Guid folderDocs)
        {
            try
            {
                SolicitudDA da = new(_configuration);
                List<DocuSoli> docusNuevos = da.ProcesarDocumentosExternos(folderDocs);
                // Inserts whatever ProcesarDocumentosExternos returned; an empty list still leads
                // to the re-read below.
                da.InsertarDocumentosSoli(idSolicitud, docusNuevos);
                // The re-read goes through a second SolicitudDA instance rather than the one used
                // for the insert.
                da = new SolicitudDA(_configuration);
                Entidades.Solicitud sol = da.LeerSolicitudXId(idSolicitud);
                return new ObjectResult(sol)
                {
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message)
                {
                    StatusCode = StatusCodes.Status409Conflict
                };
            }
        }
        /// <summary>
        /// Same flow as ProcesarDocumentosSoli, but the documents are given explicitly in the body
        /// instead of being found by folder.
        /// </summary>
        [HttpPost]
        public IActionResult ProcesarDocumentosSoliEspecificos(int idSolicitud, [FromBody] List<DocuSoli> docus)
        {
            try
            {
                SolicitudDA da = new(_configuration);
                List<DocuSoli> docusNuevos = da.ProcesarDocumentosExternosEspecificos(docus);
                da.InsertarDocumentosSoli(idSolicitud, docusNuevos);
                da = new SolicitudDA(_configuration);
                Entidades.Solicitud sol = da.LeerSolicitudXId(idSolicitud);
                return new ObjectResult(sol)
                {
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message)
                {
                    StatusCode = StatusCodes.Status409Conflict
                };
            }
        }

        /// <summary>
        /// Posts the "solicitud_rrhh" WhatsApp template with four body texts in this order:
        /// recipient name, requester name, request type, date range. It also sends one URL-button
        /// text, the path tail for the link. Positional template parameters must keep this order.
        /// Returns the first message id on success and null on any non-success status.
        /// </summary>
        async Task<String> EnviarTemplateSolicitud(string nombre, string nombreemp,string solicitud, string fecha, string numtel, string enlace, string tokenWhatsapp, string idTelWhatsapp)
        {
            // Base URL comes from "WhatsApp:Url" with a built-in default, followed by the
            // phone-number id and "/messages"; the configured value must end with a slash.
            string URL = (_configuration["WhatsApp:Url"] ?? "https://graph.facebook.com/v22.0/") + idTelWhatsapp + "/messages";
            string numtelf = "";
            // A "+" anywhere keeps the number as given; otherwise the fixed prefix "+34" is
            // prepended, so "600111222" becomes "+34600111222".
            if (numtel.Contains("+"))
            {
                numtelf = numtel;
            }
            else
            {
                numtelf = "+34" + numtel;
            }
            // The JSON is built by concatenation, so every inserted value goes through
            // JavaScriptStringEncode to escape quotes and backslashes that would otherwise break
            // the document.
            string json = "{\"messaging_product\":\"whatsapp\",\"to\":\"" + HttpUtility.JavaScriptStringEncode(numtelf) + "\",\"type\":\"template\",\"template\":{\"name\":\"solicitud_rrhh\",\"language\":{\"code\":\"es_ES\"},\"components\":[{\"type\":\"body\",\"parameters\":[" +
                "{\"type\":\"text\", \"text\":\"" + HttpUtility.JavaScriptStringEncode(nombre) + "\"}" +
                ",{\"type\":\"text\", \"text\":\"" + HttpUtility.JavaScriptStringEncode(nombreemp) + "\"},{\"type\":\"text\",\"text\":\"" + HttpUtility.JavaScriptStringEncode(solicitud) + "\"}" +
                ",{\"type\":\"text\",\"text\":\"" + HttpUtility.JavaScriptStringEncode(fecha) + "\"}" +
                "]},{\"type\":\"button\",\"sub_type\":\"url\",\"index\":0,\"parameters\":[" +
                "{\"type\":\"text\", \"text\":\"" + HttpUtility.JavaScriptStringEncode(enlace) + "\"}" +
                "]}]}}";
            var httpContent = new StringContent(json, Encoding.UTF8, "application/json");
            // Sets the bearer token on the shared client's default headers, so it applies to this
            // post and stays on the client afterwards.
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokenWhatsapp);
            var response = await _httpClient.PostAsync(URL, httpContent);
            if (response.IsSuccessStatusCode)
            {
                string res = await response.Content.ReadAsStringAsync();
                MensajeWhatsapp mensaje = JsonConvert.DeserializeObject<MensajeWhatsapp>(res);
                // Expects at least one entry in messages; the first id identifies the sent
                // message.
                return mensaje.messages.ElementAt(0).id;
            }
            return null;
        }
        /// <summary>
        /// Posts the "respuesta_rrhh" template with four body texts: employee name, request type,
        /// date range and state text. It has no button, and its return follows the same rules as
        /// EnviarTemplateSolicitud.
        /// </summary>
        async Task<String> EnviarTemplateRespuesta(string nombre, string solicitud, string fecha, string estado, string numtel, string tokenWhatsapp, string idTelWhatsapp)
        {
            string URL = (_configuration["WhatsApp:Url"] ?? "https://graph.facebook.com/v22.0/") + idTelWhatsapp + "/messages";
            string numtelf = "";
            if (numtel.Contains("+"))
            {
                numtelf = numtel;
            }
            else
            {
                // Same phone rule as the other helpers: without "+", the "+34" prefix is added.
                numtelf = "+34" + numtel;
            }
            // Escapes each value before concatenation; a reason containing quotes stays valid
            // JSON.
            string json = "{\"messaging_product\":\"whatsapp\",\"to\":\"" + HttpUtility.JavaScriptStringEncode(numtelf) + "\",\"type\":\"template\",\"template\":{\"name\":\"respuesta_rrhh\",\"language\":{\"code\":\"es_ES\"},\"components\":[{\"type\":\"body\",\"parameters\":[" +
                "{\"type\":\"text\", \"text\":\"" + HttpUtility.JavaScriptStringEncode(nombre) + "\"}" +
                ",{\"type\":\"text\",\"text\":\"" + HttpUtility.JavaScriptStringEncode(solicitud) + "\"}" +
                ",{\"type\":\"text\",\"text\":\"" + HttpUtility.JavaScriptStringEncode(fecha) + "\"}" +
                ",{\"type\":\"text\",\"text\":\"" + HttpUtility.JavaScriptStringEncode(estado) + "\"}" +
                "]}]}}";
            var httpContent = new StringContent(json, Encoding.UTF8, "application/json");
            // Token is supplied per call because it comes from the data lookup, not from
            // configuration.
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokenWhatsapp);
            var response = await _httpClient.PostAsync(URL, httpContent);
            if (response.IsSuccessStatusCode)
            {
                string res = await response.Content.ReadAsStringAsync();
                MensajeWhatsapp mensaje = JsonConvert.DeserializeObject<MensajeWhatsapp>(res);
                // On success returns the first message id; callers in this controller store it in
                // a local that is not used.
                return mensaje.messages.ElementAt(0).id;
            }
            return null;
        }

        /// <summary>
        /// Posts the "elimina_solicitud_rrhh" template with three body texts: requester name,
        /// request type and creation date. Same URL, phone and token handling as the other helpers.
        /// </summary>
        async Task<String> EnviarTemplateEliminarSoli(string nombre, string solicitud, string fecha, string numtel, string tokenWhatsapp, string idTelWhatsapp)
        {
            string URL = (_configuration["WhatsApp:Url"] ?? "https://graph.facebook.com/v22.0/") + idTelWhatsapp + "/messages";
            string numtelf = "";
            if (numtel.Contains("+"))
            {
                numtelf = numtel;
            }
            else
            {
                numtelf = "+34" + numtel;
            }
            // Only three body parameters; the template must declare exactly three placeholders in
            // this order.
            string json = "{\"messaging_product\":\"whatsapp\",\"to\":\"" + HttpUtility.JavaScriptStringEncode(numtelf) + "\",\"type\":\"template\",\"template\":{\"name\":\"elimina_solicitud_rrhh\",\"language\":{\"code\":\"es_ES\"},\"components\":[{\"type\":\"body\",\"parameters\":[" +
                "{\"type\":\"text\", \"text\":\"" + HttpUtility.JavaScriptStringEncode(nombre) + "\"}" +
                ",{\"type\":\"text\",\"text\":\"" + HttpUtility.JavaScriptStringEncode(solicitud) + "\"}" +
                ",{\"type\":\"text\",\"text\":\"" + HttpUtility.JavaScriptStringEncode(fecha) + "\"}" +
                "]}]}}";
            var httpContent = new StringContent(json, Encoding.UTF8, "application/json");
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokenWhatsapp);
            // A non-success status is not thrown; the method returns null and the deletion
            // continues.
            var response = await _httpClient.PostAsync(URL, httpContent);
            if (response.IsSuccessStatusCode)
            {
                string res = await response.Content.ReadAsStringAsync();
                MensajeWhatsapp mensaje = JsonConvert.DeserializeObject<MensajeWhatsapp>(res);
                // Reads messages[0].id from the deserialized response body.
                return mensaje.messages.ElementAt(0).id;
            }
            return null;
        }

    }
}
