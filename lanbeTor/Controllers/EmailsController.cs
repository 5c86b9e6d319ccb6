/*
 * Handles HR messages between employees. The read actions pass ids, date strings and paging values
 * straight to EmailDA and return its lists or PaginaEmail pages. ProcesarEmail stores a posted
 * message, while EnviarEmail first mails the posted message to each listed employee and then
 * stores it the same way. Every action builds a new data-access object per request and maps any
 * exception to a 409 Conflict carrying only the message text.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;
using dsCore.Tipos;
using dsCore.Comun;

namespace lanbeTor.Controllers
{
    public class EmailsController : ControllerBase
    {
        private readonly IConfiguration _configuration;
        public EmailsController(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        [HttpGet]
        public IActionResult LeerEmailsXIdEmpleado(int idEmpleado)
        {
            try
            {
                DataAccess.EmailDA emailDA = new DataAccess.EmailDA(_configuration);
                List<Entidades.EmailRRHH> emailList = emailDA.LeerEmailsXIdEmpleado(idEmpleado);
                return new ObjectResult(emailList) { StatusCode = StatusCodes.Status200OK };
            }
            catch (System.Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }

        [HttpGet]
        public IActionResult LeerEmailsRecibidosSinVerXIdEmpleado(int idEmpleado)
        {
            try
            {
                DataAccess.EmailDA emailDA = new DataAccess.EmailDA(_configuration);
                List<Entidades.EmailRRHH> emailList = emailDA.LeerEmailsRecibidosSinVerXIdEmpleado(idEmpleado);
                return new ObjectResult(emailList) { StatusCode = StatusCodes.Status200OK };
            }
            catch (System.Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }

        [HttpGet]
        public IActionResult LeerBandejaEntradaEmailsPaginada(int idEmpleado, string fechaInicio, string fechaFin, int pagina, int tampag, string empleados, bool vistos)
        {
            try
            {
                DataAccess.EmailDA emailDA = new DataAccess.EmailDA(_configuration);
                Entidades.PaginaEmail email = emailDA.LeerBandejaEntradaEmailsPaginada(idEmpleado, fechaInicio, fechaFin, pagina, tampag, empleados, vistos);
                return new ObjectResult(email) { StatusCode = StatusCodes.Status200OK };
            }
            catch (System.Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }


        [HttpGet]
        public IActionResult LeerEmailsXIdEmpleadoPaginado(int idEmpleado, string fechaInicio, string fechaFin, int pagina, int tampag)
        {
            try
            {
                DataAccess.EmailDA emailDA = new DataAccess.EmailDA(_configuration);
                Entidades.PaginaEmail email = emailDA.LeerEmailsXIdEmpleadoPaginado(idEmpleado, fechaInicio, fechaFin, pagina, tampag);
                return new ObjectResult(email) { StatusCode = StatusCodes.Status200OK };
            }
            catch (System.Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }
        [HttpGet]
        public IActionResult LeerEmailXId(int idEmail)
        {
            try
            {
                DataAccess.EmailDA emailDA = new DataAccess.EmailDA(_configuration);
                Entidades.EmailRRHH email = emailDA.LeerEmailXId(idEmail);
                return new ObjectResult(email) { StatusCode = StatusCodes.Status200OK };
            }
            catch (System.Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }

        /// <summary>
        /// Stores the posted message without sending any mail; EnviarEmail ends with this same
        /// call.
        /// </summary>
        [HttpPost]
        public IActionResult ProcesarEmail([FromBody] Entidades.EmailRRHH mail)
        {
            try
            {
                DataAccess.EmailDA emailDA = new DataAccess.EmailDA(_configuration);
                Entidades.EmailRRHH email = emailDA.ProcesarEmail(mail);
                return new ObjectResult(email) { StatusCode = StatusCodes.Status200OK };
            }
            catch (System.Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }

        /// <summary>
        /// Sends one mail per entry in mail.Empleados using the generic account and body template,
        /// then records the message through EmailDA.ProcesarEmail. Because sending comes first, a
        /// failure partway through leaves earlier recipients already mailed, the message unrecorded
        /// and a 409 returned.
        /// </summary>
        [HttpPost]
        public IActionResult EnviarEmail([FromBody] Entidades.EmailRRHH mail)
        {
            try
            {
                DataAccess.GenericoDA genericoDA = new DataAccess.GenericoDA(_configuration);

                DatosEmail datosEmail;
                string cuerpoMensaje;
                // Reads the shared sending account and the body template in one call; both are
                // required and are checked just below.
                Cuenta cuenta = genericoDA.LeerEnviarEmailGenerico(out datosEmail, out cuerpoMensaje);

                if (cuenta == null)
                {
                    throw new System.Exception("No se ha configurado ninguna cuenta de correo");
                }

                if (string.IsNullOrEmpty(cuerpoMensaje))
                {
                    throw new System.Exception("No se ha configurado ningún cuerpo de email");
                }

                // The untouched template is kept so each recipient starts from it; replacing in
                // place would leave no placeholder for the second recipient.
                string cuerpoOriginal = cuerpoMensaje;

                // A null Empleados list throws here and becomes a 409 before anything is sent or
                // stored.
                foreach (var item in mail.Empleados)
                {
                    cuerpoMensaje = cuerpoOriginal;
                    // Only the #%Contenido%# placeholder is filled. For example, a template of
                    // <p>#%Contenido%#</p> with Mensaje "Hola" gives <p>Hola</p>, and a null
                    // Mensaje simply removes the placeholder.
                    cuerpoMensaje = cuerpoMensaje.Replace("#%Contenido%#", mail.Mensaje);

                    // Each mail goes from the account's user to one recipient, with no
                    // attachments, and with an empty subject when Asunto is null.
                    MailEnvio mailEnvio = new MailEnvio
                    {
                        Cuenta = cuenta,

                        Mail = new Mail()
                        {
                            Destinatario = item.Email,
                            Texto = cuerpoMensaje,
                            Remitente = cuenta.Usuario,
                            ListaAdjuntos = new List<AdjuntoMail>(),
                            Asunto = mail.Asunto ?? ""
                        },
                    };

                    // Employees without an email address are skipped silently rather than failing
                    // the whole send.
                    if (mailEnvio != null && mailEnvio.Mail != null && !string.IsNullOrEmpty(mailEnvio.Mail.Destinatario))
                    {
                        dsMail.EnviarEmail(mailEnvio);
                    }
                }
                // Runs only after every recipient has been handled; the response is whatever
                // ProcesarEmail returns.
                DataAccess.EmailDA emailDA = new DataAccess.EmailDA(_configuration);
                Entidades.EmailRRHH email = emailDA.ProcesarEmail(mail);
                return new ObjectResult(email) { StatusCode = StatusCodes.Status200OK };
            }
            catch (System.Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }
    }
}
