/*
 * Serves absence records, absence types and absence blocks over HTTP. For the create and
 * correction actions it also tells the affected employee by email and by a WhatsApp template
 * message. Each action builds a new AusenciaDA from the injected configuration and passes its
 * arguments on unchanged. A result is wrapped in a 200 response, and any exception becomes a 409
 * response whose body is only the exception message. The three notifying actions get the employee,
 * absence type, mail account, mail template and WhatsApp credentials back through out parameters
 * of one data call, fill the template tokens, and then send. Those actions share one helper,
 * EnviarTemplateAusencia, which posts through the injected HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using lanbeTor.DataAccess;
using lanbeTor.Entidades;
using dsCore.Tipos;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;

namespace lanbeTor.Controllers
{
    /// <summary>
    /// Derives from ControllerBase, so actions return data results rather than views. Every public
    /// action has the same try/catch shape, so a client tells a result from an error text only by
    /// the status code, 200 or 409.
    /// </summary>
    public class AusenciasController : ControllerBase
    {
        /// <summary>
        /// Passed to every AusenciaDA built in this controller. It is also read directly for the
        /// WhatsApp base address key in EnviarTemplateAusencia.
        /// </summary>
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Only EnviarTemplateAusencia uses this client. The bearer token it sets goes into this
        /// instance's DefaultRequestHeaders, so the header stays on the instance for any later
        /// request made through it until it is replaced.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Both dependencies come from the container and are only stored. Data access objects are
        /// created per action call rather than kept in a field.
        /// </summary>
        public AusenciasController(IConfiguration configuration, HttpClient httpClient)
        {
            _configuration = configuration;
            _httpClient = httpClient;
        }

        /// <summary>
        /// Reads one employee's absences between fecha and fecha2. Both dates are bound as
        /// DateTime, and the way the range is applied, including a fecha2 earlier than fecha, is
        /// left to AusenciaDA.
        /// </summary>
        [HttpGet]
        public IActionResult LeerAusencias(int idEmpleado, DateTime fecha, DateTime fecha2)
        {
            // Any failure inside AusenciaDA, such as a connection or query error, is caught here
            // and returned as a 409 whose body holds only ex.Message, not the stack trace.
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                var respuesta = ausenciaDA.LeerAusencias(idEmpleado, fecha, fecha2);
                return new ObjectResult(respuesta)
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
        /// Same pass-through shape as LeerAusencias, but it calls the calendar read of AusenciaDA.
        /// The returned object is serialized as it comes.
        /// </summary>
        [HttpGet]
        public IActionResult LeerCalendarioAusencias(int idEmpleado, DateTime fecha, DateTime fecha2)
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                var respuesta = ausenciaDA.LeerCalendarioAusencias(idEmpleado, fecha, fecha2);
                return new ObjectResult(respuesta)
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
        /// Calendar read for a single employee. idEmpleado and the two dates reach AusenciaDA
        /// unchanged, with no range check in this action.
        /// </summary>
        [HttpGet]
        public IActionResult LeerCalendarioAusenciasUnEmpleado(int idEmpleado, DateTime fecha, DateTime fecha2)
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                var respuesta = ausenciaDA.LeerCalendarioAusenciasUnEmpleado(idEmpleado, fecha, fecha2);
                return new ObjectResult(respuesta)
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
        /// Paged read. fecha and fecha2 arrive as strings rather than DateTime and are forwarded
        /// without parsing, and tipos and empleados are also raw strings that AusenciaDA splits or
        /// filters. An omitted int query value binds as 0 and an omitted string as null, and both
        /// are forwarded as such.
        /// </summary>
        [HttpGet]
        public IActionResult LeerAusenciasPaginadas(int idEmpleado, string fecha, string fecha2, int pagina, int tampag, string tipos, string empleados)
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                var respuesta = ausenciaDA.LeerAusenciasPaginadas(idEmpleado, fecha, fecha2, pagina, tampag, tipos, empleados);
                return new ObjectResult(respuesta)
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
        /// Paged read of the same kind as LeerAusenciasPaginadas but without the empleados filter.
        /// The string dates, pagina, tampag and tipos pass straight through.
        /// </summary>
        [HttpGet]
        public IActionResult LeerAusenciasSinSolicitudXIdEmpleadoPaginadas(int idEmpleado, string fecha, string fecha2, int pagina, int tampag, string tipos)
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                var respuesta = ausenciaDA.LeerAusenciasSinSolicitudXIdEmpleadoPaginadas(idEmpleado, fecha, fecha2, pagina, tampag, tipos);
                return new ObjectResult(respuesta)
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
        /// Forwards the flags verTodo and verSubs as given, and flags absent from the request bind
        /// as false. AusenciaDA decides which day counts as today, not this action.
        /// </summary>
        [HttpGet]
        public IActionResult LeerAusenciasHoyXEmpleado(int idEmpleado, bool verTodo, bool verSubs)
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                var respuesta = ausenciaDA.LeerAusenciasHoyXEmpleado(idEmpleado, verTodo, verSubs);
                return new ObjectResult(respuesta)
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
        /// Combines the two flags of LeerAusenciasHoyXEmpleado with a date range. All five
        /// arguments reach AusenciaDA in the same order they are declared here.
        /// </summary>
        [HttpGet]
        public IActionResult LeerAusenciasXEmpleadoCalendario(int idEmpleado, bool verTodo, bool verSubs, DateTime fecha, DateTime fecha2)
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                var respuesta = ausenciaDA.LeerAusenciasXEmpleadoCalendario(idEmpleado, verTodo, verSubs, fecha, fecha2);
                return new ObjectResult(respuesta)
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
        /// POST action whose query object comes from the JSON body. If the body is missing or
        /// unreadable, tiempo may be null and is still passed on, and whatever AusenciaDA then
        /// throws comes back as a 409.
        /// </summary>
        [HttpPost]
        public IActionResult LeerAusenciasXIdEmpleadoFecha([FromBody] TiempoConsulta tiempo)
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                var respuesta = ausenciaDA.LeerAusenciasXIdEmpleadoFecha(tiempo);
                return new ObjectResult(respuesta)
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
        /// Reads one absence by key. When nothing matches, the client gets whatever AusenciaDA
        /// returns for that case, still with status 200 unless it throws.
        /// </summary>
        [HttpGet]
        public IActionResult LeerAusenciaXId(int idAusencia)
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                var respuesta = ausenciaDA.LeerAusenciaXId(idAusencia);
                return new ObjectResult(respuesta)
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
        /// Reads absences by employee key and returns the data result directly.
        /// </summary>
        [HttpGet]
        public IActionResult LeerAusenciaXIdEmpleado(int idEmpleado)
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                var respuesta = ausenciaDA.LeerAusenciaXIdEmpleado(idEmpleado);
                return new ObjectResult(respuesta)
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
        /// Reads the absences that belong to one absence type, chosen by idTipo.
        /// </summary>
        [HttpGet]
        public IActionResult LeerAusenciaXIdTipoAusencia(int idTipo)
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                var respuesta = ausenciaDA.LeerAusenciaXIdTipoAusencia(idTipo);
                return new ObjectResult(respuesta)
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
        /// Differs from LeerAusenciaXIdEmpleado only in the AusenciaDA method it calls, so the two
        /// can return different shapes for the same employee key.
        /// </summary>
        [HttpGet]
        public IActionResult LeerAusenciasEmpleado(int idEmpleado)
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                var respuesta = ausenciaDA.LeerAusenciasEmpleado(idEmpleado);
                return new ObjectResult(respuesta)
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
        /// Writes one posted absence. Unlike CrearAusencia, CrearAusencia2 and CorregirDias, this
        /// path sends no email and no WhatsApp message.
        /// </summary>
        [HttpPost]
        public IActionResult ProcesarAusencia([FromBody] Ausencia ausencia)
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                var respuesta = ausenciaDA.ProcesarAusencia(ausencia);
                return new ObjectResult(respuesta)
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
        /// Lists the absence types. It takes no arguments, so any filtering is inside AusenciaDA.
        /// </summary>
        [HttpGet]
        public IActionResult LeerTiposAusencia()
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                var respuesta = ausenciaDA.LeerTiposAusencia();
                return new ObjectResult(respuesta)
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
        /// Reads a single absence type by its key.
        /// </summary>
        [HttpGet]
        public IActionResult LeerTipoAusenciaXId(int idTipoAusencia)
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                var respuesta = ausenciaDA.LeerTipoAusenciaXId(idTipoAusencia);
                return new ObjectResult(respuesta)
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
        /// Writes an absence type. The parameter named ausencia holds a TipoAusencia, whose
        /// Comunicable and Whatsapp flags are what the notifying actions in this controller test.
        /// </summary>
        [HttpPost]
        public IActionResult ProcesarTipoAusencia([FromBody] TipoAusencia ausencia)
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                var respuesta = ausenciaDA.ProcesarTipoAusencia(ausencia);
                return new ObjectResult(respuesta)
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
        /// Writes a list of absences in one data call. No notifications are sent, and an empty list
        /// is forwarded as is.
        /// </summary>
        [HttpPost]
        public IActionResult ProcesarAusenciaList([FromBody] List<Ausencia> ausenciaList)
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                var respuesta = ausenciaDA.ProcesarAusenciaList(ausenciaList);
                return new ObjectResult(respuesta)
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
        /// Writes an absence through AusenciaDA.CrearAusencia and then notifies the employee. idDia
        /// and dias are simple values bound outside the JSON body and passed on untouched. The
        /// email branch depends on tipoAusencia.Comunicable and the transaction type. The WhatsApp
        /// branch depends on tipoAusencia.Whatsapp, a non-empty phone and notificar, so each
        /// channel is decided on its own.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> CrearAusencia([FromBody] Ausencia ausencia, int idDia, int dias)
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                // These starting values are always overwritten, because C# requires the called
                // method to assign every out parameter before it returns.
                lanbeTor.Entidades.Empleado empleado = null;
                lanbeTor.Entidades.TipoAusencia tipoAusencia = null;
                DatosEmail datosemail = null;
                string cuerpo = "";
                Cuenta cuenta = null;
                bool notificar = false;
                // Every value the notifications need comes back through out parameters of this one
                // call. respuesta is the record returned by the write, and its dates feed the
                // insertion messages.
                var respuesta = ausenciaDA.CrearAusencia(ausencia, idDia, dias, out empleado, out tipoAusencia, out datosemail, out cuerpo, out cuenta, out notificar, out string tokenWhatsapp, out string idTelWhatsapp);
                // Only types marked Comunicable produce an email. Even for such types, a
                // transaction type other than insertion or deletion gets no email.
                if (tipoAusencia.Comunicable)
                {
                    // Insertion path. The mail dates are taken from respuesta, the record returned
                    // by AusenciaDA, not from the posted ausencia.
                    if (ausencia.TipoTrans == TTipoTransaccion.Insercion)
                    {
                        // Both configuration checks run before the recipient check. A missing mail
                        // account or empty template therefore fails the whole request with 409,
                        // even for an employee who has no email address.
                        if (cuenta == null)
                        {
                            throw new Exception("No se ha configurado ninguna cuenta de correo");
                        }

                        if (string.IsNullOrEmpty(cuerpo))
                        {
                            throw new Exception("No se ha configurado ningún cuerpo de email");
                        }

                        // Each Replace returns a new string with every occurrence of its token
                        // replaced, and a token missing from the template leaves the text as it
                        // was. The #%comen%# text ends in a space, which separates it from a
                        // #%tipo%# token placed right after it.
                        cuerpo = cuerpo.Replace("#%Empleado%#", empleado.Nombre);
                        cuerpo = cuerpo.Replace("#%comen%#", "Se te ha asignado una ausencia del tipo ");
                        cuerpo = cuerpo.Replace("#%tipo%#", tipoAusencia.Descripcion);
                        // ToShortDateString formats with the current thread culture, so the date
                        // text in the mail follows the server's culture settings.
                        cuerpo = cuerpo.Replace("#%fechaIni%#", respuesta.FechaIni.ToShortDateString());
                        cuerpo = cuerpo.Replace("#%fechaFin%#", respuesta.FechaFin.ToShortDateString());
                        // The sender is the account's Usuario, the subject is fixed, and the
                        // attachment list is empty but not null.
                        var email = new MailEnvio()
                        {
                            Cuenta = cuenta,
                            Mail = new Mail()
                            {
                                Destinatario = empleado.Email,
                                Texto = cuerpo,
                                Remitente = cuenta.Usuario,
                                ListaAdjuntos = new List<AdjuntoMail>(),
                                Asunto = "Nueva ausencia"
                            }
                        };
                        // When the employee's Email is null or empty, sending is skipped without
                        // an error and the request still succeeds.
                        if (!string.IsNullOrEmpty(email?.Mail?.Destinatario))
                        {
                            // The send is synchronous. If it throws, the response becomes 409 even
                            // though ausenciaDA.CrearAusencia has already returned.
                            dsCore.Comun.dsMail.EnviarEmail(email);
                        }
                    }
                    else if (ausencia.TipoTrans == TTipoTransaccion.Borrado)
                    {
                        // Deletion path. It runs the same two configuration checks and the same
                        // tokens, with a removal sentence and its own subject.
                        if (cuenta == null)
                        {
                            throw new Exception("No se ha configurado ninguna cuenta de correo");
                        }

                        if (string.IsNullOrEmpty(cuerpo))
                        {
                            throw new Exception("No se ha configurado ningún cuerpo de email");
                        }

                        cuerpo = cuerpo.Replace("#%Empleado%#", empleado.Nombre);
                        cuerpo = cuerpo.Replace("#%comen%#", "Se te ha eliminado tu ausencia del tipo ");
                        cuerpo = cuerpo.Replace("#%tipo%#", tipoAusencia.Descripcion);
                        // Deletion fills the dates from the posted ausencia, not from respuesta,
                        // so they are the values the client sent.
                        cuerpo = cuerpo.Replace("#%fechaIni%#", ausencia.FechaIni.ToShortDateString());
                        cuerpo = cuerpo.Replace("#%fechaFin%#", ausencia.FechaFin.ToShortDateString());
                        var email = new MailEnvio()
                        {
                            Cuenta = cuenta,
                            Mail = new Mail()
                            {
                                Destinatario = empleado.Email,
                                Texto = cuerpo,
                                Remitente = cuenta.Usuario,
                                ListaAdjuntos = new List<AdjuntoMail>(),
                                Asunto = "Ausencia Eliminada"
                            }
                        };
                        // As on the insertion path, an empty recipient skips sending without
                        // failing the request.
                        if (!string.IsNullOrEmpty(email?.Mail?.Destinatario))
                        {
                            dsCore.Comun.dsMail.EnviarEmail(email);
                        }
                    }                    
                }

                // Runs after the email branch and apart from it, so a type can send WhatsApp
                // messages without being Comunicable. notificar is supplied by AusenciaDA, and all
                // three conditions must hold.
                if (tipoAusencia.Whatsapp && !string.IsNullOrEmpty(empleado.Telefono) && notificar)
                {                    
                    string fechas;
                    string accion;
                    // String concatenation treats a null surname as empty. With Apellido2 null,
                    // the name is Nombre, a space, Apellido1 and a trailing space.
                    string nombre = empleado.Nombre+" "+empleado.Apellido1+" "+empleado.Apellido2;
                    // Any transaction type other than insertion goes out with the word ELIMINADO
                    // and the posted dates, including types that got no email above.
                    if (ausencia.TipoTrans == TTipoTransaccion.Insercion)
                    {
                        // The two short dates are joined with " a " between them into one text
                        // parameter of the template.
                        fechas = respuesta.FechaIni.ToShortDateString() + " a " + respuesta.FechaFin.ToShortDateString();
                        accion = "ASIGNADO";
                    }
                    else
                    {                        
                        fechas = ausencia.FechaIni.ToShortDateString() + " a " + ausencia.FechaFin.ToShortDateString();
                        accion = "ELIMINADO";
                    }
                    // An HTTP error status from the WhatsApp endpoint makes the helper return null
                    // and does not fail the request. An exception during the send is caught below
                    // and turns the response into a 409.
                    var mensaje = await EnviarTemplateAusencia(nombre, accion, tipoAusencia.Descripcion, fechas, empleado.Telefono, tokenWhatsapp, idTelWhatsapp);
                }

                // The 200 body is respuesta, the stored absence, and carries nothing about whether
                // the notifications were delivered.
                return new ObjectResult(respuesta)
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
        /// Same flow as CrearAusencia, but it calls AusenciaDA.CrearAusencia2 with a second pair of
        /// values, idDia2 and dias2. The tokens, checks and channel conditions match CrearAusencia;
        /// the deletion subject text is the one shown below.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> CrearAusencia2([FromBody] Ausencia ausencia, int idDia, int dias, int idDia2, int dias2)
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                lanbeTor.Entidades.Empleado empleado = null;
                lanbeTor.Entidades.TipoAusencia tipoAusencia = null;
                DatosEmail datosemail = null;
                string cuerpo = "";
                Cuenta cuenta = null;
                bool notificar = false;
                // Same out-parameter contract as CrearAusencia, so respuesta again supplies the
                // insertion dates and the other outputs feed the notifications.
                var respuesta = ausenciaDA.CrearAusencia2(ausencia, idDia, dias, idDia2, dias2, out empleado, out tipoAusencia, out datosemail, out cuerpo, out cuenta, out notificar, out string tokenWhatsapp, out string idTelWhatsapp);
                // The email is sent only for Comunicable types, and only for insertion or deletion
                // transactions.
                if (tipoAusencia.Comunicable)
                {
                    if (ausencia.TipoTrans == TTipoTransaccion.Insercion)
                    {
                        // Checked before any text is built. A missing account or template fails
                        // the request with 409 even though the write call has already returned.
                        if (cuenta == null)
                        {
                            throw new Exception("No se ha configurado ninguna cuenta de correo");
                        }

                        if (string.IsNullOrEmpty(cuerpo))
                        {
                            throw new Exception("No se ha configurado ningún cuerpo de email");
                        }

                        cuerpo = cuerpo.Replace("#%Empleado%#", empleado.Nombre);
                        cuerpo = cuerpo.Replace("#%comen%#", "Se te ha asignado una ausencia del tipo ");
                        cuerpo = cuerpo.Replace("#%tipo%#", tipoAusencia.Descripcion);
                        // Insertion dates come from the returned record, so any change AusenciaDA
                        // made to the dates shows up in the mail.
                        cuerpo = cuerpo.Replace("#%fechaIni%#", respuesta.FechaIni.ToShortDateString());
                        cuerpo = cuerpo.Replace("#%fechaFin%#", respuesta.FechaFin.ToShortDateString());
                        var email = new MailEnvio()
                        {
                            Cuenta = cuenta,
                            Mail = new Mail()
                            {
                                Destinatario = empleado.Email,
                                Texto = cuerpo,
                                Remitente = cuenta.Usuario,
                                ListaAdjuntos = new List<AdjuntoMail>(),
                                Asunto = "Nueva ausencia"
                            }
                        };
                        // A missing employee email skips the send quietly, as in CrearAusencia.
                        if (!string.IsNullOrEmpty(email?.Mail?.Destinatario))
                        {
                            dsCore.Comun.dsMail.EnviarEmail(email);
                        }
                    }
                    else if (ausencia.TipoTrans == TTipoTransaccion.Borrado)
                    {
                        // Deletion path, with the same configuration checks as the insertion path.
                        if (cuenta == null)
                        {
                            throw new Exception("No se ha configurado ninguna cuenta de correo");
                        }

                        if (string.IsNullOrEmpty(cuerpo))
                        {
                            throw new Exception("No se ha configurado ningún cuerpo de email");
                        }

                        cuerpo = cuerpo.Replace("#%Empleado%#", empleado.Nombre);
                        cuerpo = cuerpo.Replace("#%comen%#", "Se te ha eliminado tu ausencia del tipo ");
                        cuerpo = cuerpo.Replace("#%tipo%#", tipoAusencia.Descripcion);
                        // Deletion dates come from the posted ausencia rather than from respuesta.
                        cuerpo = cuerpo.Replace("#%fechaIni%#", ausencia.FechaIni.ToShortDateString());
                        cuerpo = cuerpo.Replace("#%fechaFin%#", ausencia.FechaFin.ToShortDateString());
                        var email = new MailEnvio()
                        {
                            Cuenta = cuenta,
                            Mail = new Mail()
                            {
                                Destinatario = empleado.Email,
                                Texto = cuerpo,
                                Remitente = cuenta.Usuario,
                                ListaAdjuntos = new List<AdjuntoMail>(),
                                Asunto = "Ausencia Eliminado"
                            }
                        };
                        if (!string.IsNullOrEmpty(email?.Mail?.Destinatario))
                        {
                            dsCore.Comun.dsMail.EnviarEmail(email);
                        }
                    }
                }

                // Needs the type's Whatsapp flag, a non-empty phone and notificar from AusenciaDA,
                // whatever the email outcome was.
                if (tipoAusencia.Whatsapp && !string.IsNullOrEmpty(empleado.Telefono) && notificar)
                {
                    string fechas = "";
                    string accion = "";
                    // A null surname becomes an empty string in the concatenation, which can leave
                    // a trailing space.
                    string nombre = empleado.Nombre + " " + empleado.Apellido1 + " " + empleado.Apellido2;
                    // Only insertion is worded ASIGNADO. Every other transaction type is sent as
                    // ELIMINADO with the posted dates.
                    if (ausencia.TipoTrans == TTipoTransaccion.Insercion)
                    {
                        fechas = respuesta.FechaIni.ToShortDateString() + " a " + respuesta.FechaFin.ToShortDateString();
                        accion = "ASIGNADO";
                    }
                    else
                    {
                        fechas = ausencia.FechaIni.ToShortDateString() + " a " + ausencia.FechaFin.ToShortDateString();
                        accion = "ELIMINADO";
                    }
                    // An HTTP error status returns null without stopping the request, while an
                    // exception from the send ends in a 409.
                    var mensaje = await EnviarTemplateAusencia(nombre, accion, tipoAusencia.Descripcion, fechas, empleado.Telefono, tokenWhatsapp, idTelWhatsapp);
                }
                // Responds with the record returned by CrearAusencia2.
                return new ObjectResult(respuesta)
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
        /// Lists absence blocks, with no arguments.
        /// </summary>
        [HttpGet]
        public IActionResult LeerBloquesAusencias()
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                var respuesta = ausenciaDA.LeerBloquesAusencias();
                return new ObjectResult(respuesta)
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
        /// Reads absence blocks between two DateTime bounds. The range is interpreted by
        /// AusenciaDA.
        /// </summary>
        [HttpGet]
        public IActionResult LeerBloquesAusenciasFechas(DateTime fecha, DateTime fecha2)
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                var respuesta = ausenciaDA.LeerBloquesAusenciasFechas(fecha, fecha2);
                return new ObjectResult(respuesta)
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
        /// Paged block read with the same string dates, paging values and filters as
        /// LeerAusenciasPaginadas, all forwarded unparsed.
        /// </summary>
        [HttpGet]
        public IActionResult LeerBloquesAusenciasPaginadas(int idEmpleado, string fecha, string fecha2, int pagina, int tampag, string tipos, string empleados)
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                var respuesta = ausenciaDA.LeerBloquesAusenciasPaginadas(idEmpleado, fecha, fecha2, pagina, tampag, tipos, empleados);
                return new ObjectResult(respuesta)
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
        /// Reads one absence block by its key.
        /// </summary>
        [HttpGet]
        public IActionResult LeerBloqueAusenciaXId(int idBloque)
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                var respuesta = ausenciaDA.LeerBloqueAusenciaXId(idBloque);
                return new ObjectResult(respuesta)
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
        /// Writes one posted absence block. No notifications are sent from this path.
        /// </summary>
        [HttpPost]
        public IActionResult ProcesarBloqueAusencia([FromBody] BloqueAusencia bloque)
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                var respuesta = ausenciaDA.ProcesarBloqueAusencia(bloque);
                return new ObjectResult(respuesta)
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
        /// Corrects an absence through AusenciaDA.CorregirDias, then tells the employee about the
        /// removed absence and the new one. The old absence is described only by desc, fechaIni and
        /// fechaFin, which the caller supplies in the query. The four idDia and dias pairs go to
        /// AusenciaDA unchanged.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> CorregirDias([FromBody] Ausencia ausencia, int idDia, int dias, int idDia2, int dias2, int idDiaEdit, int diasEdit, int idDia2Edit, int dias2Edit, DateTime fechaIni, DateTime fechaFin, string desc)
        {
            try
            {
                AusenciaDA ausenciaDA = new AusenciaDA(_configuration);
                lanbeTor.Entidades.Empleado empleado = null;
                lanbeTor.Entidades.TipoAusencia tipoAusencia = null;
                DatosEmail datosemail = null;
                string cuerpo = "";
                Cuenta cuenta = null;
                bool notificar = false;
                // Assigned here and overwritten by the out arguments of the next call.
                string tokenWhatsapp="", idTelWhatsapp="";
                // Returns the corrected record as respuesta, together with the same notification
                // outputs as CrearAusencia.
                var respuesta = ausenciaDA.CorregirDias(ausencia, idDia, dias, idDia2, dias2, idDiaEdit, diasEdit, idDia2Edit, dias2Edit, out empleado, out tipoAusencia, out datosemail, out cuerpo, out cuenta, out notificar, out tokenWhatsapp, out idTelWhatsapp);

                // There is no transaction-type check here. Every correction of a Comunicable type
                // sends a removal mail and then an assignment mail.
                if (tipoAusencia.Comunicable)
                {                    
                    // Keeps the untouched template, because the first Replace chain consumes its
                    // tokens. Without restoring it, the second mail would repeat the first mail's
                    // text.
                    string cuerpoOriginal = cuerpo;
                    // Both configuration checks apply to both mails, and they run before any mail
                    // is sent.
                    if (cuenta == null)
                    {
                        throw new Exception("No se ha configurado ninguna cuenta de correo");
                    }

                    if (string.IsNullOrEmpty(cuerpo))
                    {
                        throw new Exception("No se ha configurado ningún cuerpo de email");
                    }

                    cuerpo = cuerpo.Replace("#%Empleado%#", empleado.Nombre);
                    cuerpo = cuerpo.Replace("#%comen%#", "Se te ha eliminado tu ausencia del tipo ");
                    // The removal mail takes its type text from desc and its dates from fechaIni
                    // and fechaFin, all values sent by the caller rather than read back from
                    // storage.
                    cuerpo = cuerpo.Replace("#%tipo%#", desc);
                    cuerpo = cuerpo.Replace("#%fechaIni%#", fechaIni.ToShortDateString());
                    cuerpo = cuerpo.Replace("#%fechaFin%#", fechaFin.ToShortDateString());
                    var email = new MailEnvio()
                    {
                        Cuenta = cuenta,
                        Mail = new Mail()
                        {
                            Destinatario = empleado.Email,
                            Texto = cuerpo,
                            Remitente = cuenta.Usuario,
                            ListaAdjuntos = new List<AdjuntoMail>(),
                            Asunto = "Ausencia Eliminado"
                        }
                    };

                    // Each of the two sends is skipped on its own when the employee has no email
                    // address.
                    if (!string.IsNullOrEmpty(email?.Mail?.Destinatario))
                    {
                        dsCore.Comun.dsMail.EnviarEmail(email);
                    }

                    // Restarts from the saved template so that every token is still present for
                    // the assignment mail.
                    cuerpo = cuerpoOriginal;
                    cuerpo = cuerpo.Replace("#%Empleado%#", empleado.Nombre);
                    cuerpo = cuerpo.Replace("#%comen%#", "Se te ha asignado una ausencia del tipo ");
                    cuerpo = cuerpo.Replace("#%tipo%#", tipoAusencia.Descripcion);
                    // The assignment mail uses the type description and the dates of the corrected
                    // record returned by AusenciaDA.
                    cuerpo = cuerpo.Replace("#%fechaIni%#", respuesta.FechaIni.ToShortDateString());
                    cuerpo = cuerpo.Replace("#%fechaFin%#", respuesta.FechaFin.ToShortDateString());
                    email = new MailEnvio()
                    {
                        Cuenta = cuenta,
                        Mail = new Mail()
                        {
                            Destinatario = empleado.Email,
                            Texto = cuerpo,
                            Remitente = cuenta.Usuario,
                            ListaAdjuntos = new List<AdjuntoMail>(),
                            Asunto = "Nueva ausencia"
                        }
                    };

                    // If the first send threw, execution never reaches this second send, and the
                    // request returns 409.
                    if (!string.IsNullOrEmpty(email?.Mail?.Destinatario))
                    {
                        dsCore.Comun.dsMail.EnviarEmail(email);
                    }
                }

                // Sends two WhatsApp messages, ELIMINADO for the old absence and then ASIGNADO for
                // the new one. The second request starts only after the first has completed.
                if (tipoAusencia.Whatsapp && !string.IsNullOrEmpty(empleado.Telefono) && notificar)
                {                    
                    // Dates of the removed absence, taken from the query values and joined with "
                    // a ".
                    string fechas = fechaIni.ToShortDateString()+" a "+fechaFin.ToShortDateString();
                    string nombre = empleado.Nombre + " " + empleado.Apellido1 + " " + empleado.Apellido2;
                    var mensaje = await EnviarTemplateAusencia(nombre, "ELIMINADO", desc, fechas, empleado.Telefono, tokenWhatsapp, idTelWhatsapp);

                    // The variable is reused for the corrected dates from respuesta before the
                    // second message.
                    fechas = respuesta.FechaIni.ToShortDateString() + " a " + respuesta.FechaFin.ToShortDateString();
                    mensaje = await EnviarTemplateAusencia(nombre, "ASIGNADO", tipoAusencia.Descripcion, fechas, empleado.Telefono, tokenWhatsapp, idTelWhatsapp);
                }
                return new ObjectResult(respuesta)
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
        /// Sends the fixed absence template to one phone number through the WhatsApp messaging
        /// endpoint. It returns the id of the first message the API reports, or null when the
        /// response status is not a success. The caller's name, action word, absence text and date
        /// text become the template's body parameters.
        /// </summary>
        private async Task<string> EnviarTemplateAusencia(string nombre, string accion, string ausencia, string fecha, string numtel, string tokenWhatsapp, string idTelWhatsapp)
        {
            // Uses the configured WhatsApp:Url, or the built-in base address when that key is
            // absent. idTelWhatsapp and "/messages" are appended without adding a separator, so
            // the configured base must end with "/".
            var url = (_configuration["WhatsApp:Url"] ?? "https://graph.facebook.com/v22.0/")+idTelWhatsapp+"/messages";
            var numtelefono = "";
            // Checks Contains rather than StartsWith, so a "+" anywhere keeps the number
            // unchanged. For example, "600111222" becomes "+34600111222", while "+34600111222"
            // stays as is.
            if (numtel.Contains("+"))
            {
                numtelefono = numtel;
            }
            else
            {
                numtelefono = "+34" + numtel;
            }
            
            // Builds an anonymous object that Json.NET serializes with its property names as
            // written, which gives the snake_case keys the API expects.
            var templateRequest = JsonConvert.SerializeObject(new
            {
                messaging_product = "whatsapp",
                to = numtelefono,
                type = "template",
                template = new
                {
                    name = "asigna_ausencia_rrhh",
                    language = new { code = "es_ES" },
                    components = new[]
                    {
                        new
                        {
                            // Body parameters fill the template's placeholders by position. Their
                            // order must stay name, action, absence, dates.
                            type = "body",
                            parameters = new[]
                            {
                                new { type = "text", text = nombre },
                                new { type = "text", text = accion },
                                new { type = "text", text = ausencia },
                                new { type = "text", text = fecha }
                            }
                        }
                    }
                }
            });
            // The JSON text is sent as UTF-8 with the application/json content type.
            var content = new StringContent(templateRequest, Encoding.UTF8, "application/json");
            // The token is written to the shared client's default headers rather than to this
            // single request, so it applies to every later request through the same instance.
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokenWhatsapp);            
            // PostAsync does not throw on an HTTP error status. It throws only on transport
            // failures, and those reach the calling action's catch.
            var response = await _httpClient.PostAsync(url, content);
            // Only a success status leads to reading and deserializing the response body.
            if (response.IsSuccessStatusCode) {
                string responseContent = await response.Content.ReadAsStringAsync();
                MensajeWhatsapp res = JsonConvert.DeserializeObject<MensajeWhatsapp>(responseContent);
                // Returns the id of the first entry in the messages collection of the API
                // response. This request always names a single recipient.
                return res.messages.ElementAt(0).id;
            }
            else
            {
                // On an error status the response body is not read, and the caller gets null with
                // no error details.
                return null;
            }
        }
    }
}
