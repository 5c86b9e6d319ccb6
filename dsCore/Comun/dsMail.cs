/*
 * Sends one HTML, UTF-8 message over SMTP, with content from Mail and server, security and
 * credentials from Cuenta.
 */
using dsCore.Tipos;
using System;
using System.Net;
using System.Net.Mail;
using System.Text;

namespace dsCore.Comun
{
    public static class dsMail
    {
        /// <summary>
        /// Envía el correo por SMTP con el servidor, puerto, seguridad (TipoSegS: SSL/TLS) y
        /// credenciales de la cuenta; el remitente es el de la cuenta si el correo no trae otro.
        /// </summary>
        public static void EnviarEmail(MailEnvio envio)
        {
            Cuenta cuenta = envio.Cuenta;
            Mail mail = envio.Mail;
            // Message and client are disposed even when Send throws; a null PuertoCorreoSal falls
            // back to port 25.
            using (MailMessage mensaje = new MailMessage())
            using (SmtpClient cliente = new SmtpClient(cuenta.ServCorreoSal, cuenta.PuertoCorreoSal ?? 25))
            {
                mensaje.From = new MailAddress(string.IsNullOrEmpty(mail.Remitente) ? cuenta.Usuario : mail.Remitente);
                Direcciones(mensaje.To, mail.Destinatario);
                Direcciones(mensaje.CC, mail.CC);
                Direcciones(mensaje.Bcc, mail.CCO);
                mensaje.Subject = mail.Asunto;
                mensaje.Body = mail.Texto;
                mensaje.IsBodyHtml = true;
                mensaje.BodyEncoding = mensaje.SubjectEncoding = Encoding.UTF8;
                string seguridad = cuenta.TipoSegS ?? string.Empty;
                // Any TipoSegS containing SSL or TLS in any letter case, such as STARTTLS, enables
                // SSL; null or anything else leaves it off.
                cliente.EnableSsl = seguridad.Contains("SSL", StringComparison.OrdinalIgnoreCase) || seguridad.Contains("TLS", StringComparison.OrdinalIgnoreCase);
                // The SMTP user and key each override the account's own separately; with no user
                // at all, no credentials are set.
                string usuario = string.IsNullOrEmpty(cuenta.UsuarioSMTP) ? cuenta.Usuario : cuenta.UsuarioSMTP;
                if (!string.IsNullOrEmpty(usuario))
                    cliente.Credentials = new NetworkCredential(usuario, string.IsNullOrEmpty(cuenta.ClaveSMTP) ? cuenta.Clave : cuenta.ClaveSMTP);
                cliente.Send(mensaje);
            }
        }

        private static void Direcciones(MailAddressCollection lista, string direcciones)
        {
            // Splits on ';' or ',', drops empty pieces and trims each, so "x ; ,y" adds "x" and
            // "y" while null adds nothing.
            foreach (string direccion in (direcciones ?? string.Empty).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                lista.Add(direccion.Trim());
        }
    }
}
